/*
 * Tile whose initialization is the base tile's, with no priority or behaviour added.
 */
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles {
    public class TileAnchorGetter : MatchThreeTile {

        public override void Initialize(Sprite sprite) {
            base.Initialize(sprite);
        }

    }
}
