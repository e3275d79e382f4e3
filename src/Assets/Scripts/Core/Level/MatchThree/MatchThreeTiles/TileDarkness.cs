/*
 * Darkness tile that, like the cloud tile, is built from eight sprite pieces set in one call, with
 * the darkness priority. Unlike the cloud tile, a click in erase mode plays the hint sounds, turns
 * erase mode off and raises OnEraseCell for its cell. DestroyQuarters blanks the pieces without
 * destroying the object.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles {
    public class TileDarkness : MatchThreeTile {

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
        /// Bypasses base.Initialize and subscribes directly. It needs at least eight sprites, with
        /// even indices 0 to 6 feeding quarters 1 to 4 and odd indices 1 to 7 feeding angles 1 to
        /// 4, so spriteList[3] lands on m_angle2.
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

            Priority = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_DARKNESS_PRIORITY;
            InitEvents();
        }

        public override void OnClick()
        {
            base.OnClick();
            if (IsReadyForErase) {
                ApplicationContainer.Instance.AudioController.PlaySound(@"m3/use_hint");
                ApplicationContainer.Instance.AudioController.PlaySound(@"m3/hint_chips_kill");
                ApplicationContainer.Instance.EventHolder.OnEraseDeactivate();
                ApplicationContainer.Instance.EventHolder.OnEraseCell(CurrentCell);
            }
        }

        public override void OnMouseEnter() {
            base.OnMouseEnter();
        }

        public override void OnMouseExit() {
            base.OnMouseExit();

        }

        /// <summary>
        /// After this call, the destroy-item event no longer removes the tile, because its handler
        /// is unsubscribed.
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

        /// <summary>
        /// UnInitEvents runs here and again inside base.Destroy. Removing a handler that is no
        /// longer subscribed leaves the event unchanged, so the second call has no effect.
        /// </summary>
        public override void Destroy() {
            UnInitEvents();
            base.Destroy();
        }
    }
}
