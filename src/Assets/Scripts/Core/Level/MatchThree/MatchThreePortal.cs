/*
 * Portal tile that moves the item on an IN portal's cell to the linked cell when that cell is
 * empty. It takes the grass priority value as its own priority.
 */
using UnityEngine;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.Core.Level.MatchThree {
    public class MatchThreePortal : MatchThreeTile {
        public MatchThreePortal() {
        }

        private MatchThreeCell m_anotherSide;
        public MatchThreeCell AnotherSide {
            get { return m_anotherSide; }
            set { m_anotherSide = value; }
        }       

        private bool _nowTeleporting;
        
        public override void Initialize(Sprite sprite) {
            base.Initialize(sprite);
			Priority = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_GRASS_PRIORITY;
        }

        /// <summary>
        /// Returns true after moving only the item's transform, leaving both cell models unchanged.
        /// The conditions short-circuit, so AnotherSide is read only after an IN portal with an
        /// item on its cell has been found.
        /// </summary>
        public bool TeleportAction() {

            bool conditCheckDone = false;

            if (CurrentCell.CellModel.PortalOnCell.CurrentMatchThreeType==MatchThreeElementType.M3_Portal_IN && CurrentCell.CellModel.ItemOnCell != null &&
                m_anotherSide.CellModel.CellType == TypeOfCell.Cell_Emty) {
                    conditCheckDone = true;
                    CurrentCell.CellModel.ItemOnCell.transform.localPosition = new Vector3(m_anotherSide.transform.localPosition.x, m_anotherSide.transform.localPosition.y, -4f);
            }

            return conditCheckDone;
        }
    }
}
