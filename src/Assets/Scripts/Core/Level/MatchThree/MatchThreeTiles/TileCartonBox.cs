/*
 * Carton box tile with three strength stages that a caller steps down one at a time, swapping the
 * sprite at each step. It can also be erased directly by a click while erase mode is on.
 */
using UnityEngine;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles {
    public class TileCartonBox : MatchThreeTile {

        public override void Initialize(Sprite sprite)
        {
            base.Initialize(sprite);
			Priority = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_BOX_PRIORITY;
        }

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
        /// Stage 3 becomes 2, 2 becomes 1, and 1 becomes M3_Emty_Item, and only the last step
        /// returns true. For example, a box at M3_Carton_Box_3 needs three calls, which return
        /// false, false and then true. Any other type, including an already cleared box, returns
        /// false and changes nothing.
        /// </summary>
        public override bool TileDestroyAction(Sprite tileImage)
        {
            bool isTileDestroyed = false;

            if (CurrentMatchThreeType == MatchThreeElementType.M3_Carton_Box_1)
            {
                //После удаления ящика, если под ним был предмет, по этому предметы должны активироваться
                if (CurrentCell.CellModel.ItemOnCell.CurrentMatchThreeType != MatchThreeElementType.M3_Emty_Item) {
                    CurrentCell.CellModel.ItemOnCell.gameObject.SetActive(true);
                    CurrentCell.CellModel.CellType = TypeOfCell.Cell_Full;
                } else {
                    CurrentCell.CellModel.CellType = TypeOfCell.Cell_Emty;
                }
                CurrentMatchThreeType = MatchThreeElementType.M3_Emty_Item;
                // The caller supplies the sprite for the state just entered.
                m_spriteRenderer.sprite = tileImage;
                isTileDestroyed = true;
            }
            else if (CurrentMatchThreeType == MatchThreeElementType.M3_Carton_Box_2)
            {
                CurrentMatchThreeType = MatchThreeElementType.M3_Carton_Box_1;
                m_spriteRenderer.sprite = tileImage;  
            }
            else if (CurrentMatchThreeType == MatchThreeElementType.M3_Carton_Box_3)
            {
                CurrentMatchThreeType = MatchThreeElementType.M3_Carton_Box_2;
                m_spriteRenderer.sprite = tileImage;  
            }

            return isTileDestroyed;
        }
    }
}
