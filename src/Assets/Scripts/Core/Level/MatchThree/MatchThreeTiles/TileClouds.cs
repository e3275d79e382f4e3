/*
 * Cloud tile drawn from eight sprite pieces, four quarters and four angles, all set from a list in
 * one call. DestroyQuarters blanks the pieces and drops the destroy-event subscription. Clicks
 * only log and never enter the erase flow.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles {
    public class TileClouds : MatchThreeTile {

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
        /// Does not call base.Initialize, so it sets the priority and subscribes itself. The list
        /// needs at least eight sprites: even indices 0, 2, 4 and 6 go to quarters 1 to 4, and odd
        /// indices 1, 3, 5 and 7 go to angles 1 to 4. Fewer sprites throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void Initialize(List<Sprite> spriteList) {
            m_quarter1.sprite = spriteList[0];
            m_quarter2.sprite = spriteList[2];
            m_quarter3.sprite = spriteList[4];
            m_quarter4.sprite = spriteList[6];

            m_angle1.sprite = spriteList[1];
            m_angle2.sprite = spriteList[3];
            m_angle3.sprite = spriteList[5];
            m_angle4.sprite = spriteList[7];

            Priority = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_CLOUDS_PRIORITY;
            InitEvents();
        }

        public override void OnClick() {
			Debug.Log("click!");
        }

        public override void OnMouseEnter() {
            base.OnMouseEnter();
        }

        public override void OnMouseExit() {
            base.OnMouseExit();
        }

        /// <summary>
        /// Clears the sprites and unsubscribes but leaves the GameObject alive, so
        /// OnDestroyItemEvent will no longer destroy it.
        /// </summary>
        public void DestroyQuarters() {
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

        protected override void InitEvents() {
            base.InitEvents();
        }

        protected override void UnInitEvents() {
            base.UnInitEvents();
        }

        protected override void OnDestroy() {
            base.OnDestroy();

        }
    }
}
