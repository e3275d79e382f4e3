/*
 * Drives a slime tile on the match-three board, drawn as four quarter pieces and four corner
 * pieces around the base tile. Initialize fills all eight pieces from a sprite list, sets the draw
 * priority and subscribes the tile's events. DestroyQuarters clears the pieces and unsubscribes,
 * undoing Initialize.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Level.MatchThree;
using UnityEngine;
using DG.Tweening;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles
{
    public class TileSlime : MatchThreeTile
    {
        [SerializeField]
        private SpriteRenderer m_quarter1;
        [SerializeField]
        private SpriteRenderer m_quarter2;
        [SerializeField]
        private SpriteRenderer m_quarter3;
        [SerializeField]
        private SpriteRenderer m_quarter4;
        [SerializeField]
        private SpriteRenderer m_angle1;
        [SerializeField]
        private SpriteRenderer m_angle2;
        [SerializeField]
        private SpriteRenderer m_angle3;
        [SerializeField]
        private SpriteRenderer m_angle4;

        /// <summary>
        /// Expects at least eight sprites. Even indices 0, 2, 4 and 6 go to the quarters and odd
        /// indices 1, 3, 5 and 7 to the corners, the same layout the ore tile uses.
        /// </summary>
        public void Initialize(List<Sprite> spriteList)
        {
            m_quarter1.sprite = spriteList[0];
            m_quarter2.sprite = spriteList[2];
            m_quarter3.sprite = spriteList[4];
            m_quarter4.sprite = spriteList[6];
            m_angle1.sprite = spriteList[1];
            m_angle2.sprite = spriteList[3];
            m_angle3.sprite = spriteList[5];
            m_angle4.sprite = spriteList[7];

            // Takes its priority from the clouds constant rather than a slime-specific one.
            Priority = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_CLOUDS_PRIORITY;

            InitEvents();
        }

        /// <summary>
        /// Does not call the base click, so clicking this tile only writes a log line and none of
        /// the base click handling runs.
        /// </summary>
        public override void OnClick()
        {
            Debug.Log("click!");
        }

        public override void OnMouseEnter()
        {
            base.OnMouseEnter();
        }

        public override void OnMouseExit()
        {
            base.OnMouseExit();
        }

        /// <summary>
        /// Leaves the base sprite renderer as it is and clears only the eight overlay pieces.
        /// </summary>
        public void DestroyQuarters()
        {
            m_quarter1.sprite = null;
            m_quarter2.sprite = null;
            m_quarter3.sprite = null;
            m_quarter4.sprite = null;
            m_angle1.sprite = null;
            m_angle2.sprite = null;
            m_angle3.sprite = null;
            m_angle4.sprite = null;
            UnInitEvents();
        }

        protected override void InitEvents()
        {
            base.InitEvents();
        }

        protected override void UnInitEvents()
        {
            base.UnInitEvents();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
