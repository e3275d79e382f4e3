/*
 * Item flagged as unmatchable, destroyable by neighbours and bombs, and unable to destroy
 * neighbours, with no other state.
 */
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeItems {
    public class ItemFreak : MatchThreeItem {

        public override void Initialize(Sprite sprite) {
            base.Initialize(sprite);
            IsMatchable = false;
            IsDestroyByNeighbour = true;
            IsDestroyByBomb = true;
            IsCanDestroyNeighbor = false;
        }
    }
}
