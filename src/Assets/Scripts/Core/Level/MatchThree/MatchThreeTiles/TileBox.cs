/*
 * Box tile with the box priority. When clicked in erase mode, it plays the two hint sounds, turns
 * erase mode off and requests that its own cell be erased.
 */
using UnityEngine;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles {
    public class TileBox : MatchThreeTile {

        public override void Initialize(Sprite sprite) {
            base.Initialize(sprite);
            Priority = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_BOX_PRIORITY;
        }

        /// <summary>
        /// Erase mode is deactivated before OnEraseCell is raised with CurrentCell. Outside erase
        /// mode a click does nothing.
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

    }
}
