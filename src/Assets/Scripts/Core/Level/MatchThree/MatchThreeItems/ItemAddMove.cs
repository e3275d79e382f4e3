/*
 * Board item flagged as unmatchable, destroyable by neighbours and by bombs, and unable to destroy
 * neighbours, which also shows a number through a serialized TextMeshPro label.
 */
using TMPro;
using UnityEngine;
using Assets.Scripts.System.Application;
namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeItems {
    public class ItemAddMove : MatchThreeItem {

        [SerializeField]
        private TextMeshPro m_addMoveText;
        public TextMeshPro AddMoveText {
            get { return m_addMoveText; }
            set { m_addMoveText = value; }
        }

        private int m_addMoveCount;
        public int AddMoveCount {
            get { return m_addMoveCount; }
            set { m_addMoveCount = value; }
        }

        public override void Initialize(Sprite sprite) {
            base.Initialize(sprite);
            IsMatchable = false;
            IsDestroyByNeighbour = true;
            IsDestroyByBomb = true;
            IsCanDestroyNeighbor = false;
        }

        /// <summary>
        /// Stores coef as the count and writes it to the label. For example, coef 3 gives
        /// AddMoveCount 3 and the text "3". AddMoveText must be assigned before this is called.
        /// </summary>
        public void SetAddMoveText(int coef) {
            m_addMoveCount = coef;
            AddMoveText.text = m_addMoveCount.ToString();
        }
    }
}
