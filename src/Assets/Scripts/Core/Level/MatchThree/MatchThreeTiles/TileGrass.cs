/*
 * Grass tile with the grass priority. A click in erase mode plays the two hint sounds, turns erase
 * mode off and raises OnEraseCell for its cell, while all lifecycle and hover methods defer to the
 * base tile.
 */
using UnityEngine;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles {
    public class TileGrass : MatchThreeTile {

        public override void Initialize(Sprite sprite)
        {
            base.Initialize(sprite);
			Priority = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_GRASS_PRIORITY;
        }

        /// <summary>
        /// Erase mode is switched off before the cell is erased. Outside erase mode the click has
        /// no effect.
        /// </summary>
        public override void OnClick() {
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
        /// Through the base, this unsubscribes from the destroy-item event and destroys the
        /// GameObject.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
        }

        protected override void InitEvents()
        {
            base.InitEvents();
        }

        protected override void UnInitEvents()
        {
            base.UnInitEvents();
        }

        protected override void OnDestroy() {
            base.OnDestroy();
        }
    }
}
