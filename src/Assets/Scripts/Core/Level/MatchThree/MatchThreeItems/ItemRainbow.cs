/*
 * Item that adds only a serialized SpriteRenderer reference, exposed as CircleIdleAnim, with no
 * behaviour of its own.
 */
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeItems {
    public class ItemRainbow : MatchThreeItem {

        [SerializeField]
        private SpriteRenderer m_circleIdleAnim;
        public SpriteRenderer CircleIdleAnim {
            get { return m_circleIdleAnim; }
            set { m_circleIdleAnim = value; }
        }
    }
}
