/*
 * A draggable puzzle tile built on LevelItem that reports each release to the callback given to
 * InitializePuzzle. InitializePuzzle must run before the tile is used, since it stores the
 * callback and the drag state and works out the collider's bounds.
 */
using Assets.Scripts.Core.Level;
using Assets.Scripts.System.Application;
using System;
using UnityEngine;

namespace Assets.Scripts.Core.Puzzle
{
    internal class AssemblyPuzzleItem : LevelItem
    {
        [SerializeField]
        private PolygonCollider2D m_collider;

        [SerializeField]
        private Vector3 m_truePosition = Vector3.zero;
        private int m_index = -1;
        private Action<AssemblyPuzzleItem> m_onPlaceAction;

        public bool IsPlased { get; set; }
        public bool IsDragable
        {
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
        /// StartPosition is taken before a placed tile is snapped, so it holds the position the
        /// prefab gave the tile. The bounds start at the opposite extremes so that the first
        /// collider point sets both: points (-1, 0), (1, 2) and (0, -1) give min (-1, -1) and max
        /// (1, 2).
        /// </summary>
        public void InitializePuzzle(bool isPlaced, bool isDragable, Action<AssemblyPuzzleItem> onPlacedAction)
        {
            IsPlased = isPlaced;

            StartPosition = transform.localPosition;


            if (isPlaced)
                transform.localPosition = m_truePosition;

            m_onPlaceAction = onPlacedAction;
            m_isDruggable = isDragable;
            m_dragNDropMargin = new Vector2(1f, 0);

            m_shapeMinBorder = new Vector2(float.MaxValue, float.MaxValue);
            m_shapeMaxBorder = new Vector2(float.MinValue, float.MinValue);

            foreach (Vector2 point in m_collider.points)
            {
                if (point.x > m_shapeMaxBorder.x)
                    m_shapeMaxBorder.x = point.x;
                if (point.x < m_shapeMinBorder.x)
                    m_shapeMinBorder.x = point.x;
                if (point.y > m_shapeMaxBorder.y)
                    m_shapeMaxBorder.y = point.y;
                if (point.y < m_shapeMinBorder.y)
                    m_shapeMinBorder.y = point.y;

            }

        }

        /// <summary>
        /// A draggable tile shifts by -2 on z while held and loses its placed mark, so it must be
        /// placed again on release.
        /// </summary>
        public override void OnMouseDown()
        {
            base.OnMouseDown();
            if (!m_isDruggable)
                return;
            transform.localPosition += new Vector3(0, 0, -2);
            transform.localScale = Vector3.one;
            IsPlased = false;
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("puzzle/Drag_Puzzle");
        }
        /// <summary>
        /// The z shift is undone before the callback, which then compares only x and y with the
        /// true position.
        /// </summary>
        public override void OnMouseUp()
        {
            base.OnMouseUp();

            if (!m_isDruggable)
                return;
            transform.localPosition -= new Vector3(0, 0, -2);
            m_onPlaceAction.Invoke(this);
        }

        /// <summary>
        /// Called from the data's context menu: the tile's current local position becomes its true
        /// position.
        /// </summary>
        public void SetTruePositionInInspector()
        {
            m_truePosition = transform.localPosition;
        }
    }
}
