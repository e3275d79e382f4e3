/*
 * A clickable board element that adds match-three flags on top of LevelItem: whether it matches,
 * whether neighbours or bombs can destroy it, whether it can destroy neighbours, and whether it
 * still exists. Initialize sizes its collider and subscribes three handlers to the global event
 * holder. Through these handlers, the erase-ready, erase-pending and mouse-down states are
 * broadcast to every live element at once rather than set one by one. OnDestroy removes those
 * handlers. InitAnchor turns the element into a fixed piece that does not match.
 */
using System;

using Assets.Scripts.Core.Level.MatchThree;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.Tools;
using DG.Tweening;
using UnityEngine;

using Random = UnityEngine.Random;


namespace Assets.Scripts.Core.Level.MatchThree
{
	public class MatchThreeElement : LevelItem
	{
		private bool m_readyForErase;
		private bool m_erasePending;
		private bool m_isMouseDown;
		/// <summary>
		/// Defaults to false, while the bomb, neighbour and exist flags below default to true, so a
		/// fresh element is not matchable until something sets it.
		/// </summary>
		private bool m_isMatchable;
		private bool m_isDestroyByNeighbour;
		private int m_iceLevel;
		private bool m_isDarknessTarget;
		private MatchThreeCell m_currentCell;
		private MatchThreeElementType m_currentMatchThreeType = MatchThreeElementType.M3_None;

		private MatchItemColor _isItemColor;
		private bool m_isDestroyByBomb = true;
		private bool m_isCanDestroyNeighbor = true;
		private bool _isExist = true;


		public bool IsActive
		{
			get { return m_isActive; }
			set { m_isActive = value; }
		}

		public bool IsReadyForErase
		{
			get { return m_readyForErase; }
			set { m_readyForErase = value; }
		}

		public bool ErasePending
		{
			get { return m_erasePending; }
			set { m_erasePending = value; }
		}

		public MatchThreeElementType CurrentMatchThreeType
		{
			get { return m_currentMatchThreeType; }
			set { m_currentMatchThreeType = value; }
		}

		public bool IsMouseDown
		{
			get { return m_isMouseDown; }
			set { m_isMouseDown = value; }
		}

		public bool IsDestroyByNeighbour
		{
			get { return m_isDestroyByNeighbour; }
			set { m_isDestroyByNeighbour = value; }
		}

		public bool IsMatchable
		{
			get { return m_isMatchable; }
			set { m_isMatchable = value; }
		}

		public bool IsDestroyByBomb
		{
			get { return m_isDestroyByBomb; }
			set { m_isDestroyByBomb = value; }
		}

		public int IceLevel
		{
			get { return m_iceLevel; }
			set { m_iceLevel = value; }
		}

		public bool IsDarknessTarget
		{
			get { return m_isDarknessTarget; }
			set { m_isDarknessTarget = value; }
		}

		public bool IsCanDestroyNeighbor
		{
			get { return m_isCanDestroyNeighbor; }
			set { m_isCanDestroyNeighbor = value; }
		}

		public MatchThreeCell CurrentCell
		{
			get { return m_currentCell; }
			set { m_currentCell = value; }
		}

		public MatchItemColor IsItemColor
		{
			get { return _isItemColor; }
			set { _isItemColor = value; }
		}

		public bool IsExist
		{
			get { return _isExist; }
			set { _isExist = value; }
		}


		public override void Initialize(Sprite sprite)
		{
			base.Initialize(sprite);
			// The collider lives on the sprite renderer's object, not this one, and becomes a
			// square of CHIP_COLLIDER_SIZE per side; a missing BoxCollider2D there makes this line
			// throw.
			m_spriteRenderer.gameObject.GetComponent<BoxCollider2D>().size = new Vector2(ApplicationContainer.Instance.GlobalConst.CHIP_COLLIDER_SIZE, ApplicationContainer.Instance.GlobalConst.CHIP_COLLIDER_SIZE);
			// Each Initialize call subscribes the three handlers again, while OnDestroy removes
			// one set.
			InitEvents();
		}

		protected virtual void InitEvents()
		{
			ApplicationContainer.Instance.EventHolder.OnEraseChangeEvent += ChangeEraseState;
			ApplicationContainer.Instance.EventHolder.OnActionPendingEvent += ChangeErasePending;
			ApplicationContainer.Instance.EventHolder.OnMouseDownActionEvent += SetIsMouseDown;
		}

		protected virtual void UnInitEvents()
		{
			ApplicationContainer.Instance.EventHolder.OnEraseChangeEvent -= ChangeEraseState;
			ApplicationContainer.Instance.EventHolder.OnActionPendingEvent -= ChangeErasePending;
			ApplicationContainer.Instance.EventHolder.OnMouseDownActionEvent -= SetIsMouseDown;
		}

		private void OnDestroy()
		{
			// Without this the event holder would keep calling the handlers of destroyed elements.
			UnInitEvents();
		}

		public override void OnClick()
		{
		}

		public override void OnMouseDown()
		{
			// The press is reported to the event holder before OnClick runs.
			ApplicationContainer.Instance.EventHolder.OnMouseDownAction(true);
			// The press is the tap: it selects, swaps or erases through OnClick, and a drag that
			// enters a neighbour while the button is held then swaps with this selected piece.
			OnClick();
		}

		public override void OnMouseUp()
		{
			ApplicationContainer.Instance.EventHolder.OnMouseDownAction(false);
		}

		private void ChangeEraseState(bool currentState)
		{
			m_readyForErase = currentState;
		}

		private void ChangeErasePending(bool currentState)
		{
			m_erasePending = currentState;
		}

		private void SetIsMouseDown(bool isDown)
		{
			IsMouseDown = isDown;
		}

		public void InitAnchor()
		{
			// Clears every interaction flag, so the anchor neither matches, nor is destroyed by
			// bombs or neighbours, nor destroys neighbours; IsExist and the color are left as they
			// were.
			m_currentMatchThreeType = MatchThreeElementType.M3_Anchor;
			m_isMatchable = false;
			m_isDestroyByNeighbour = false;
			m_isDestroyByBomb = false;
			m_isCanDestroyNeighbor = false;
		}
	}
}
