/*
 * Item whose initialization is the base item's, adding no flags or state.
 */
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeItems {
    public class ItemChip : MatchThreeItem {

        public override void Initialize(Sprite sprite) {
            base.Initialize(sprite);
        }
    }
}
