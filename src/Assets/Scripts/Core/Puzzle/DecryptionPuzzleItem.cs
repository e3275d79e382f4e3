/*
 * A draggable puzzle tile: the player lifts it with the mouse and drops it, and on release the
 * tile hands itself to a placement callback. InitializePuzzle must run before any drag. It stores
 * the callback, enables dragging and computes the shape's bounding box from the collider points
 * into fields inherited from LevelItem. OnMouseDown lifts the tile, clears its placed flag and may
 * advance the tutorial. OnMouseUp passes the tile to the callback, and TruePosition, StartPosition
 * and ShapePath are the data the tile exposes to it.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Level;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.Core.Puzzle
{
    public class DecryptionPuzzleItem : LevelItem
    {
        [SerializeField] private PolygonCollider2D m_collider;
        [SerializeField] private List<Vector2> m_shapePath;
        /// <summary>
        /// Target local position for this tile, filled by SetTruePositionInInspector from wherever
        /// the tile currently sits.
        /// </summary>
        [SerializeField] Vector3 m_truePosition = Vector3.zero;
        
        private Action<DecryptionPuzzleItem> m_onPlaceAction;
        

        private int m_index = -1;

        public bool IsPlased { get; set; }
        public bool IsInArea { get; set; }
        public bool IsDragable { 
            get
            {
                return m_isDruggable;    
            } 
            set
            {
                m_isDruggable = value;
            } 
        }

        public bool RelocationInProgress { get; set; }
        public Vector3 TruePosition 
        {
            get
            {
                return m_truePosition;
            }
        }
        public Vector3 StartPosition { get; private set; }

        /// <summary>
        /// ToArray returns a new copy on each call, so callers cannot change the serialized path
        /// through it.
        /// </summary>
        public Vector2[] ShapePath 
        {
            get
            {
                return m_shapePath.ToArray();
            }
        }
        
        public void InitializePuzzle(bool isPlaced, Action<DecryptionPuzzleItem> onPlacedAction, Vector3 gridShift)
        {
            IsPlased = isPlaced;
            m_onPlaceAction = onPlacedAction;

            m_isDruggable = true;
            m_dragNDropMargin = new Vector2(1, 0);
            

            // Starting at the extreme float values lets the first collider point set both corners.
            // Example: points (0,0), (2,1) and (1,3) give min (0,0) and max (2,3). With no points
            // the box stays inverted, with min above max.
            m_shapeMinBorder = new Vector2(float.MaxValue, float.MaxValue);
            m_shapeMaxBorder = new Vector2(float.MinValue, float.MinValue);

            foreach (var point in m_collider.points)
            {
                if (point.x > m_shapeMaxBorder.x) m_shapeMaxBorder.x = point.x;
                if (point.x < m_shapeMinBorder.x) m_shapeMinBorder.x = point.x;
                if (point.y > m_shapeMaxBorder.y) m_shapeMaxBorder.y = point.y;
                if (point.y < m_shapeMinBorder.y) m_shapeMinBorder.y = point.y;
            }
            
            // StartPosition is the local position at initialization time, before any drag.
            StartPosition = transform.localPosition;   
        }


        #region IDruggable implementation

        public override void OnMouseDown()
        {
            base.OnMouseDown();
            
            // The base handler runs even for tiles that cannot be dragged; only the lift below is
            // skipped.
            if (!m_isDruggable) return;
            
            ApplicationContainer.Instance.AudioController.PlaySound("decryption/DecryptManuscript_tileUp");
            // The -2 z offset is added on every press, so it accumulates unless localPosition is
            // reset between presses.
            transform.localPosition += new Vector3(0, 0, -2f);
            transform.localScale = Vector3.one;
            IsPlased = false;

            // The key is written before the events fire, so this tutorial step runs only while the
            // key is absent from game state.
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 24))
            {
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(
                    ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 24, 1);
                ApplicationContainer.Instance.EventHolder.OnCloseStep();
                ApplicationContainer.Instance.EventHolder.OnShowDecryptionPuzzleTutorial();
            }
                

            
        }
        
        public override void OnMouseUp()
        {
            base.OnMouseUp();
            if (!m_isDruggable) return;
			// Throws NullReferenceException if InitializePuzzle has not supplied the callback.
			m_onPlaceAction(this);
        }        
        
        #endregion

        public void SetTruePositionInInspector()
        {
            m_truePosition = transform.localPosition;
        }
    }
}
