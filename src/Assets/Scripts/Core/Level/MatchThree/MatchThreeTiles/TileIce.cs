/*
 * Ice tile with the ice priority that subscribes to the destroy-item event when initialized. In
 * erase mode, a click erases its own cell after playing the hint sounds and turning erase mode
 * off.
 */
using UnityEngine;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles {
    public class TileIce : MatchThreeTile {

        public override void Initialize(Sprite sprite) {
            base.Initialize(sprite);
            Priority = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_ICE_PRIORITY;
            InitEvents();
        }

        /// <summary>
        /// A click outside erase mode does nothing.
        /// </summary>
        public override void OnClick() {
            base.OnClick();
            if(IsReadyForErase) {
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
        /// Unsubscribes before base.Destroy, which unsubscribes again and destroys the GameObject.
        /// Removing an absent handler has no effect.
        /// </summary>
        public override void Destroy() {
            UnInitEvents();
            base.Destroy();
        }
    }
}
