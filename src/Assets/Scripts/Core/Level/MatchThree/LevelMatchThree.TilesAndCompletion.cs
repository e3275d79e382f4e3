/*
 * Maps match-three element types to item, tile and field-element prefabs, damages layered tiles
 * such as boxes, carton boxes, darkness and ore, and turns a finished level into score, stars and
 * hammer counts. Tile damage flows from NeighborTilesChecker into ChangeTilesOncell, which lowers
 * m_taskOneCounter or m_taskTwoCounter, raises EventHolder events, starts destroy animations and
 * calls the collapse and factory helpers. The hammer path in EraseCell spends one from m_hintCount
 * and collapses the cell only after the hammer animation reports that it has finished. The hint
 * loop is started through StartCheckForPotentialMatches, which first stops any hint coroutines
 * already running, and OnComplete stops it again before scoring.
 */
using Assets.Scripts.Core.Level;
using Assets.Scripts.System.Application;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DataTools;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using Assets.Scripts.System.Tools;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Core.Level.MatchThree
{
    public partial class LevelMatchThree : LevelBase
    {
        /// <summary>
        /// Every chip colour, M3_Ramdom_Chip and M3_Emty_Item share the m_itemChip prefab, and
        /// M3_Freak gets m_itemFreak. Bombs, M3_Rainbow, M3_Anchor and any unlisted type yield
        /// null, so a caller gets no prefab for them.
        /// </summary>
        public GameObject GetItemPrefab(MatchThreeElementType currentType)
        {
            switch (currentType)
            {
                case MatchThreeElementType.M3_Ramdom_Chip:
                case MatchThreeElementType.M3_Chip_White:
                case MatchThreeElementType.M3_Chip_Blue:
                case MatchThreeElementType.M3_Chip_Red:
                case MatchThreeElementType.M3_Chip_Green:
                case MatchThreeElementType.M3_Chip_Purple:
                case MatchThreeElementType.M3_Chip_Yellow:
                case MatchThreeElementType.M3_Emty_Item:
                    return m_itemChip;
                case MatchThreeElementType.M3_Bomb_1:
                case MatchThreeElementType.M3_Bomb_2:
                case MatchThreeElementType.M3_Bomb_3:
                case MatchThreeElementType.M3_Bomb_4:
                    return null;
                case MatchThreeElementType.M3_Rainbow:
                    return null;
                case MatchThreeElementType.M3_Freak:
                    return m_itemFreak;
                case MatchThreeElementType.M3_Anchor:
                    return null;
            }
            return null;
        }
        /// <summary>
        /// Layered tile types map to one prefab per family whatever their level; for example,
        /// M3_Box_1 through M3_Box_4 all give m_tileBox. The current layer shows through the sprite
        /// that ChangeTilesOncell assigns, and unlisted types return null.
        /// </summary>
        public GameObject GetTilePrefab(MatchThreeElementType currentType)
        {
            switch (currentType)
            {
                case MatchThreeElementType.M3_Anchor_Getter:
                    return m_tileAnchorGetter;
                case MatchThreeElementType.M3_Box_1:
                case MatchThreeElementType.M3_Box_2:
                case MatchThreeElementType.M3_Box_3:
                case MatchThreeElementType.M3_Box_4:
                    return m_tileBox;
                case MatchThreeElementType.M3_Ice_1:
                case MatchThreeElementType.M3_Ice_2:
                    return m_tileIce;
                case MatchThreeElementType.M3_Chain_1:
                case MatchThreeElementType.M3_Chain_2:
                    return m_tileChains;
                case MatchThreeElementType.M3_Grass_1:
                case MatchThreeElementType.M3_Grass_2:
                case MatchThreeElementType.M3_Grass_3:
                    return m_tileGrass;
                case MatchThreeElementType.M3_Clouds:
                    return m_tileClouds;
                case MatchThreeElementType.M3_Slim:
                    return m_tileSlime;
                case MatchThreeElementType.M3_Darkness:
                    return m_tileDarkness;
                case MatchThreeElementType.M3_Gnome:
                    return m_tileGnomes;
                case MatchThreeElementType.M3_Rock_Ore_1:
                case MatchThreeElementType.M3_Rock_Ore_2:
                case MatchThreeElementType.M3_Rock_Ore_3:
                    return m_tileOre;
                default:
                    return null;
            }
        }
        /// <summary>
        /// Both portal directions share m_portalPrefab and the three carton box levels share
        /// m_tileCartonBox. Any other type returns null, including the tiles that GetTilePrefab
        /// handles.
        /// </summary>
        public GameObject GetMatchElementPrefab(MatchThreeElementType currentType)
        {
            switch (currentType)
            {
                case MatchThreeElementType.M3_Portal_IN:
                case MatchThreeElementType.M3_Portal_OUT:
                    return m_portalPrefab;
                case MatchThreeElementType.M3_Carton_Box_1:
                case MatchThreeElementType.M3_Carton_Box_2:
                case MatchThreeElementType.M3_Carton_Box_3:
                    return m_tileCartonBox;
                case MatchThreeElementType.M3_ItemAddMove:
                    return m_itemAddMove;
                default:
                    return null;
            }
        }
        private void EraseCell(MatchThreeCell cell)
        {
            // An action is marked pending for the whole hammer animation, and the matching false
            // is raised only inside the OnFinish handler.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnActionPending(true);
            // One hammer is spent before the animation starts, and the new count is broadcast
            // right away.
            m_hintCount--;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeEraseCount(m_hintCount);
            // The collapse runs from the animation's OnFinish callback, so the cell is cleared
            // only after the hammer animation ends. It is passed to TotalCollapse as a one-element
            // list.
            CreateHammerAnimation(cell).GetComponent<AnimationEventHolder>().OnFinish += () =>
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnActionPending(false);
                List<MatchThreeCell> cellReload = new List<MatchThreeCell>();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetMoveStart(true);
                cellReload.Add(cell);
                TotalCollapse(cellReload, true, false, true);
            };
        }
        private void SetMoveStart(bool started)
        {
            m_startMove = started;
        }
        /// <summary>
        /// The hammer is created as a child of the cell's transform, so m_hammerAnimOffset is
        /// applied in the cell's local space. The cell name is prefixed to the object's name.
        /// </summary>
        private GameObject CreateHammerAnimation(MatchThreeCell currentCell)
        {
            GameObject anim = ObjectCreator<GameObject>.CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.HammerPath, currentCell.transform);
            anim.name = currentCell.name + "_" + anim.name;
            anim.transform.localPosition += m_hammerAnimOffset;
            return anim;
        }
        private void AnchorCollector(MatchThreeCell cell)
        {
            // Acts only when the cell has an anchor getter and its item is M3_Anchor. It then
            // plays the collect sound and passes the item to ItemMatch with false.
            if (cell.CellModel.AnchorGetter != null && cell.CellModel.ItemOnCell.CurrentMatchThreeType == MatchThreeElementType.M3_Anchor)
            {
                Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("m3/sobrali_yakor");
                ItemMatch(cell.CellModel.ItemOnCell, false);
            }
        }
        /// <summary>
        /// Collects the four orthogonal neighbours that exist and are not Cell_Absent, then
        /// damages their tiles. Cells destroyed by a bomb skip this, so a bomb blast does not also
        /// chip the adjacent crates.
        /// </summary>
        private void NeighborTilesChecker(MatchThreeCell cell)
        {
            List<MatchThreeCell> neighborCell = new List<MatchThreeCell>();
            // Neighbours are gathered in the order left, right, row + 1, row - 1. Each edge test
            // keeps the index inside the array before the null and Cell_Absent checks read it.
            if(!cell.DestroyWithBomb)
            {
                if (cell.Column != 0)
                {
                    if (m_fieldCellsArray[cell.Row, cell.Column - 1] != null && m_fieldCellsArray[cell.Row, cell.Column - 1].CellModel.CellType != TypeOfCell.Cell_Absent)
                    {
                        neighborCell.Add(m_fieldCellsArray[cell.Row, cell.Column - 1]);
                    }
                }
                // The bound checks compare against CurrentLevelModel.columnsCount and CurrentLevelModel.rowsCount. The array is
                // indexed as [row, column].
                if (cell.Column != CurrentLevelModel.columnsCount - 1)
                {
                    if (m_fieldCellsArray[cell.Row, cell.Column + 1] != null && m_fieldCellsArray[cell.Row, cell.Column + 1].CellModel.CellType != TypeOfCell.Cell_Absent)
                    {
                        neighborCell.Add(m_fieldCellsArray[cell.Row, cell.Column + 1]);
                    }
                }
                if (cell.Row != CurrentLevelModel.rowsCount - 1)
                {
                    if (m_fieldCellsArray[cell.Row + 1, cell.Column] != null && m_fieldCellsArray[cell.Row + 1, cell.Column].CellModel.CellType != TypeOfCell.Cell_Absent)
                    {
                        neighborCell.Add(m_fieldCellsArray[cell.Row + 1, cell.Column]);
                    }
                }
                if (cell.Row != 0)
                {
                    if (m_fieldCellsArray[cell.Row - 1, cell.Column] != null && m_fieldCellsArray[cell.Row - 1, cell.Column].CellModel.CellType != TypeOfCell.Cell_Absent)
                    {
                        neighborCell.Add(m_fieldCellsArray[cell.Row - 1, cell.Column]);
                    }
                }
            }
            foreach (var item in neighborCell)
            {
                ChangeTilesOncell(item);
            }
        }
        /// <summary>
        /// Applies one hit to every tile on the cell and returns b. Carton tiles set b from
        /// TileDestroyAction, and the switch cases that remove a tile set it to true. Tile types
        /// that match no branch are left unchanged.
        /// </summary>
        private bool ChangeTilesOncell(MatchThreeCell cell)
        {
            var b = false;
            // Iterates over an array copy because several branches remove the current tile from
            // TilesOnCell, and changing the live list would break its enumeration.
            foreach (var i in cell.CellModel.TilesOnCell.ToArray())
            {
                string typeStr = i.CurrentMatchThreeType.ToString();
                // Carton boxes are recognised by the enum name prefix, so all three levels take
                // this branch and skip the switch through the continue at its end.
                if (typeStr.Contains("M3_Carton_Box_"))
                {
                    // Task credit is given before the layer drops. Task one takes precedence, and
                    // task two is counted only when task one's type differs or its counter is
                    // already zero. Neither counter is lowered below zero here.
                    if (m_taskOneType == i.CurrentMatchThreeType && m_taskOneCounter > 0)
                    {
                        var newItemData = new ItemData();
                        newItemData.Texture = GetSprite(i.CurrentMatchThreeType);
                        newItemData.Position = cell.transform.position;
                        m_taskOneCounter--;
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnM3CollectTaskItem(newItemData,1,Vector3.zero);
                    }
                    else if (m_taskTwoType == i.CurrentMatchThreeType && m_taskTwoCounter > 0)
                    {
                        var newItemData = new ItemData();
                        newItemData.Texture = GetSprite(i.CurrentMatchThreeType);
                        newItemData.Position = cell.transform.position;
                        m_taskTwoCounter--;
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnM3CollectTaskItem(newItemData, 2,Vector3.zero);
                    }
                    // Each hit lowers a carton box by one level: 3 becomes 2, 2 becomes 1, and 1
                    // gets the empty sprite and triggers SwapCollapse on the cell.
                    if (i.CurrentMatchThreeType == MatchThreeElementType.M3_Carton_Box_1)
                    {
                        b = i.TileDestroyAction(GetSprite(MatchThreeElementType.M3_Emty_Item));
                        CreateDestroyAnimation(Singleton<ApplicationContainer>.Instance.GlobalConst.CartonBox_1_DestroyAnimPath, cell);
                        SwapCollapse(cell, null);
                    }
                    else if (i.CurrentMatchThreeType == MatchThreeElementType.M3_Carton_Box_2)
                    {
                        b = i.TileDestroyAction(GetSprite(MatchThreeElementType.M3_Carton_Box_1));
                        CreateDestroyAnimation(Singleton<ApplicationContainer>.Instance.GlobalConst.CartonBox_2_DestroyAnimPath, cell);
                    }
                    else if (i.CurrentMatchThreeType == MatchThreeElementType.M3_Carton_Box_3)
                    {
                        b = i.TileDestroyAction(GetSprite(MatchThreeElementType.M3_Carton_Box_2));
                        CreateDestroyAnimation(Singleton<ApplicationContainer>.Instance.GlobalConst.CartonBox_3_DestroyAnimPath, cell);
                    }
                    // When TileDestroyAction reports the tile gone, it is removed from the model
                    // and the item may move diagonally again. The column's factory connection is
                    // then refreshed and one more item is requested.
                    if (b)
                    {
                        cell.CellModel.TilesOnCell.Remove(i);
                        cell.CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                        i.Destroy();
                        ChangeFactoryConnectOnColumn(cell.Column);
                        IncreaseFactoryrequest();
                    }
                    continue;
                }
                switch (i.CurrentMatchThreeType)
                {
                    // A single-level box is fully cleared: the tile is removed, the cell becomes
                    // Cell_Emty, and a new item is requested for the column.
                    case MatchThreeElementType.M3_Box_1:
                        i.CurrentMatchThreeType = MatchThreeElementType.M3_Emty_Item;
                        i.m_spriteRenderer.sprite = GetSprite(MatchThreeElementType.M3_Emty_Item);
                        cell.CellModel.TilesOnCell.Remove(i);
                        cell.CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                        cell.CellModel.CellType = TypeOfCell.Cell_Emty;
                        i.Destroy();
                        ChangeFactoryConnectOnColumn(cell.Column);
                        CreateDestroyAnimation(Singleton<ApplicationContainer>.Instance.GlobalConst.BoxDestroyAnimPath, cell);
                        b = true;
                        IncreaseFactoryrequest();
                        break;
                    case MatchThreeElementType.M3_Box_2:
                        // M3_Box_2 is cleared like M3_Box_1 but first credits a task whose type is
                        // M3_Box_2, using the feather sprite as the collected icon.
                        if (m_taskOneType == MatchThreeElementType.M3_Box_2 && m_taskOneCounter > 0)
                        {
                            var newItemData = new ItemData();
                            newItemData.Texture = GetSprite(MatchThreeElementType.M3_Main_Feather);
                            newItemData.Position = cell.transform.position;
                            m_taskOneCounter--;
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnM3CollectTaskItem(newItemData, 1,Vector3.zero);
                        }
                        else if (m_taskTwoType == MatchThreeElementType.M3_Box_2 && m_taskTwoCounter > 0)
                        {
                            var newItemData = new ItemData();
                            newItemData.Texture = GetSprite(MatchThreeElementType.M3_Main_Feather);
                            newItemData.Position = cell.transform.position;
                            m_taskTwoCounter--;
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnM3CollectTaskItem(newItemData, 2,Vector3.zero);
                        }
                        i.CurrentMatchThreeType = MatchThreeElementType.M3_Emty_Item;
                        i.m_spriteRenderer.sprite = GetSprite(MatchThreeElementType.M3_Emty_Item);
                        cell.CellModel.TilesOnCell.Remove(i);
                        cell.CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                        cell.CellModel.CellType = TypeOfCell.Cell_Emty;
                        i.Destroy();
                        ChangeFactoryConnectOnColumn(cell.Column);
                        CreateDestroyAnimation(Singleton<ApplicationContainer>.Instance.GlobalConst.BoxDestroyAnimPath, cell);
                        b = true;
                        IncreaseFactoryrequest();
                        break;
                    case MatchThreeElementType.M3_Box_3:
                        // Three- and four-level boxes only step down, to M3_Box_1 and M3_Box_2,
                        // with an opening animation; the tile stays and b is not set. A M3_Box_4
                        // therefore needs two hits: the first makes it M3_Box_2, and the second
                        // clears it and credits a feather task.
                        i.CurrentMatchThreeType = MatchThreeElementType.M3_Box_1;
                        i.m_spriteRenderer.sprite = GetSprite(MatchThreeElementType.M3_Box_1);
                        CreateDestroyAnimation(Singleton<ApplicationContainer>.Instance.GlobalConst.BoxOpenEmptyAnimPath, cell);
                        break;
                    case MatchThreeElementType.M3_Box_4:
                        i.CurrentMatchThreeType = MatchThreeElementType.M3_Box_2;
                        i.m_spriteRenderer.sprite = GetSprite(MatchThreeElementType.M3_Box_2);
                        CreateDestroyAnimation(Singleton<ApplicationContainer>.Instance.GlobalConst.BoxOpenFeatherAnimPath, cell);
                        break;
                    case MatchThreeElementType.M3_Darkness:
                        // Darkness credits its task through OnChangeTaskCounterOnM3 rather than
                        // OnM3CollectTaskItem, so no ItemData is built for it.
                        if (m_taskOneType == MatchThreeElementType.M3_Darkness && m_taskOneCounter > 0)
                        {
                            m_taskOneCounter--;
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeTaskCounterOnM3(1, m_taskOneCounter);
                        }
                        else if (m_taskTwoType == MatchThreeElementType.M3_Darkness && m_taskTwoCounter > 0)
                        {
                            m_taskTwoCounter--;
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeTaskCounterOnM3(2, m_taskTwoCounter);

                        }
                        // The item under the darkness is flagged IsDestroyByBomb, and
                        // m_destroyedDakness records that darkness was cleared during this action.
                        cell.CellModel.ItemOnCell.IsDestroyByBomb = true;
                        m_destroyedDakness = true;
                        cell.CellModel.TilesOnCell.Remove(i);
                        cell.CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                        // The cell type follows what lay under the darkness: an empty item gives
                        // Cell_Emty, anything else gives Cell_Full. A new item is requested
                        // further down only in the empty case.
                        if (cell.CellModel.ItemOnCell.CurrentMatchThreeType == MatchThreeElementType.M3_Emty_Item)
                        {
                            cell.CellModel.CellType = TypeOfCell.Cell_Emty;
                        }
                        else
                        {
                            cell.CellModel.CellType = TypeOfCell.Cell_Full;
                        }
                        i.Destroy();
                        // Neighbours are refreshed for the darkness type after this cell's tile
                        // has been taken out of the model.
                        ReloadTileOnNeighbours(cell, MatchThreeElementType.M3_Darkness);
                        ChangeFactoryConnectOnColumn(cell.Column);
                        CreateDestroyAnimation(Singleton<ApplicationContainer>.Instance.GlobalConst.DarknessDestroyAnimPath, cell);
                        b = true;
                        if (cell.CellModel.ItemOnCell.CurrentMatchThreeType == MatchThreeElementType.M3_Emty_Item)
                        {
                            IncreaseFactoryrequest();
                        }
                        SwapCollapse(cell, null);
                        break;
                    case MatchThreeElementType.M3_Rock_Ore_1:
                        // Ore keeps a separate OreOnCell object, which is destroyed and cleared
                        // together with the tile. The tile's GameObject is removed with
                        // Object.Destroy instead of the tile's own Destroy.
                        cell.CellModel.OreOnCell.Destroy();
                        cell.CellModel.OreOnCell = null;
                        cell.CellModel.TilesOnCell.Remove(i);
                        cell.CellModel.CellType = TypeOfCell.Cell_Emty;
                        ReloadTileOnNeighbours(cell, i.CurrentMatchThreeType);
                        UnityEngine.Object.Destroy(i.gameObject);
                        CreateDestroyAnimation(Singleton<ApplicationContainer>.Instance.GlobalConst.OreDestroyAnimPath, cell);
                        b = true;
                        IncreaseFactoryrequest();
                        break;
                    case MatchThreeElementType.M3_Rock_Ore_2:
                        // M3_Rock_Ore_2 also credits an ore task and, unlike M3_Rock_Ore_1, resets
                        // the item's hold type to Item_Can_Move_Diagonal.
                        if (m_taskOneType == MatchThreeElementType.M3_Rock_Ore_2 && m_taskOneCounter > 0)
                        {
                            var newItemData = new ItemData();
                            newItemData.Texture = GetSprite(MatchThreeElementType.M3_Ore_Icon);
                            newItemData.Position = cell.transform.position;
                            m_taskOneCounter--;
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnM3CollectTaskItem(newItemData, 1,Vector3.zero);
                        }
                        else if (m_taskTwoType == MatchThreeElementType.M3_Rock_Ore_2 && m_taskTwoCounter > 0)
                        {
                            var newItemData = new ItemData();
                            newItemData.Texture = GetSprite(MatchThreeElementType.M3_Ore_Icon);
                            newItemData.Position = cell.transform.position;
                            m_taskTwoCounter--;
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnM3CollectTaskItem(newItemData, 2,Vector3.zero);
                        }
                        cell.CellModel.OreOnCell.Destroy();
                        cell.CellModel.OreOnCell = null;
                        cell.CellModel.TilesOnCell.Remove(i);
                        // i.CurrentMatchThreeType is still readable here because the tile's
                        // GameObject is destroyed only a few lines later.
                        ReloadTileOnNeighbours(cell, i.CurrentMatchThreeType);
                        cell.CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                        cell.CellModel.CellType = TypeOfCell.Cell_Emty;
                        UnityEngine.Object.Destroy(i.gameObject);
                        CreateDestroyAnimation(Singleton<ApplicationContainer>.Instance.GlobalConst.OreDestroyAnimPath, cell);
                        b = true;
                        IncreaseFactoryrequest();
                        break;
                }
            }
            return b;
        }
        private void AddRainbowScore(float score)
        {
            if (!MatchThreeLineModel.IsAllGoalsComplete)
            {
                if (CurrentLevelModel.LevelNumber >= 0)
                {
                    m_rainbowScore += score;
                    if (m_rainbowScore >= Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_FOR_RAINBOW)
                    {
                        m_rainbowScore -= Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_FOR_RAINBOW;
                        m_rainbowWhenMoveEnd++;
                        RainbowProgressLineChange(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_FOR_RAINBOW);
                    }
                    RainbowProgressLineChange(m_rainbowScore);
                }
            }
        }
        private void DecreaseMove(int decreaseCount)
        {
            // When Mode + 1 equals 2, that is Mode 1, moves count down, and the subtraction is
            // skipped once the count is zero or less. In every other mode the same call adds to
            // m_movesCount, which then counts the moves used.
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode + 1 == 2)
            {
                if (m_movesCount > 0)
                {
                    m_movesCount -= decreaseCount;
                }
            }
            else
            {
                m_movesCount += decreaseCount;
            }
            ChangeMovesText(m_movesCount);
        }
        private void IncreaseMove(int increaseCount)
        {
            // Adds moves whatever the mode, so in a counting-up mode it raises the used-move
            // count.
            m_movesCount += increaseCount;
            ChangeMovesText(m_movesCount);
        }
        private void ChangeTaskCounter(int counterIndex)
        {
            // Re-broadcasts the current value of task counter 1 or 2; any other index is ignored.
            switch (counterIndex)
            {
                case 1:
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeTaskCounterOnM3(counterIndex, m_taskOneCounter);
                    break;
                case 2:
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeTaskCounterOnM3(counterIndex, m_taskTwoCounter);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Converts leftover moves into level-complete score. It adds nothing when CurrentLevelModel.movesCount is
        /// not above m_movesCount.
        /// </summary>
        private void MovesToScoreLevelComplete()
        {
            // The remaining-move count is taken as the level's configured moves minus
            // m_movesCount, so it is only positive when m_movesCount holds fewer moves than
            // CurrentLevelModel.movesCount.
            int move_to_score_count = CurrentLevelModel.movesCount - m_movesCount;
            if (move_to_score_count > 0)
            {
                // Example: with 5 spare moves clip_count is 2, so i = 0, 1, 2 add V1 and i = 3, 4
                // add V2, and the odd remainder adds one more V2, giving three V1 and three V2.
                // With 4 moves the result is three V1 and one V2, because i <= clip_count includes
                // the middle index.
                int clip_count = move_to_score_count/2;
                for (int i = 0; i < move_to_score_count; i++)
                {
                    if (i <= clip_count)
                    {
                        m_scoreLevelComplete += Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_FOR_ONE_MOVE_V1;
                    }
                    else
                    {
                        m_scoreLevelComplete += Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_FOR_ONE_MOVE_V2;
                    }
                }
                if (move_to_score_count%2 > 0)
                {
                    m_scoreLevelComplete += Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_FOR_ONE_MOVE_V2;
                }
            }
        }
        /// <summary>
        /// Stops hints, re-enables restart, turns leftover moves into score according to the
        /// profile mode, derives stars and the hammer reward, and fills m_levelData. It then calls
        /// UnInitEvent before handing off to base.OnComplete.
        /// </summary>
        public override void OnComplete()
        {
            StopCheckForPotentialMatches();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnRestartButtonChangeInteractable(true);
            // Any positive Mode converts moves through MovesToScore and then takes m_score as the
            // level score.
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
            {
                MovesToScore();
                m_scoreLevelComplete = m_score;
            }
            else
            {
                // In mode 0, DecreaseMove makes m_movesCount count up, so the remainder against
                // MATCHTHREE_TIMELESS_MOVES_COUNT is written back into m_movesCount before
                // MovesToScore. When none remain, m_scoreLevelComplete starts from m_score and
                // MovesToScoreLevelComplete adds its bonus on top.
                if (Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TIMELESS_MOVES_COUNT - m_movesCount > 0)
                {
                    m_movesCount = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TIMELESS_MOVES_COUNT - m_movesCount;
                    MovesToScore();
                    m_scoreLevelComplete = m_score;
                }
                else
                {
                    m_scoreLevelComplete = m_score;
                    MovesToScoreLevelComplete();
                }
                // Bot scores are sorted highest first, so in this mode m_levelData.BotScore is
                // stored in descending order.
                CurrentLevelModel.BotScore.Sort((a, b) => b.Value - a.Value);
            }
            // Stars come from comparing m_score against CurrentLevelModel.TotalScore scaled by the two-star and
            // three-star factors. Both comparisons are strict, so a score exactly equal to a
            // threshold earns the lower star count.
            var starResult = CurrentLevelModel.TotalScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR < m_score ? 3 :
                             CurrentLevelModel.TotalScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR < m_score ? 2 : 1;
            // Mode 0 always grants three stars, whatever the score comparison gave.
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == 0)
            {
                starResult = 3;
            }
            // Each star above one awards a hammer: 1 star adds 0, 2 stars add 1, 3 stars add 2.
            // The new total is broadcast and saved as HammerCount.
            int addHammerCount = (starResult - 1);
            m_hintCount += addHammerCount;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeHintCount(m_hintCount);
            // The saved Score is m_scoreLevelComplete, while the stars were judged on m_score.
            m_levelData.Score = m_scoreLevelComplete;
            m_levelData.LevelNumber = m_levelModel.LevelNumber;
            m_levelData.BotScore = CurrentLevelModel.BotScore;
            m_levelData.StarCount = starResult;
            m_levelData.HammerCount = m_hintCount;
            // When m_eraseActive is set, the default cursor is restored before the level closes.
            if (m_eraseActive)
            {
                Singleton<ApplicationContainer>.Instance.SetDefaultCursor();
            }
            UnInitEvent();
            base.OnComplete(true);
        }
        private void RainbowProgressLineChange(float coef)
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnRainbowProgressLineChange(coef);
        }
        protected override void LoseLevel(string message)
        {
            // Re-enables the restart button, which the no-more-matches path disables, before the
            // base lose handling runs.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnRestartButtonChangeInteractable(true);
            base.LoseLevel(message);
        }
        /// <summary>
        /// Stops each of the three hint coroutines that has been started, halts movement and
        /// scaling on items, and then lets ResetPositionForPotentialMatches restore positions.
        /// </summary>
        private void StopCheckForPotentialMatches()
        {
            if (m_AnimatePotentialMatchesCoroutine != null)
            {
                StopCoroutine(m_AnimatePotentialMatchesCoroutine);
            }
            if (m_CheckPotentialMatchesCoroutine != null)
            {
                StopCoroutine(m_CheckPotentialMatchesCoroutine);
            }
            if (m_MovePotentialMatchesCoroutine != null)
            {
                StopCoroutine(m_MovePotentialMatchesCoroutine);
            }
            foreach (var matchThreeCell in m_fieldCellsArray)
            {
                // Cells in the middle of a swap are skipped, so their item movement is left alone.
                if (matchThreeCell != null && matchThreeCell.CellModel.ItemOnCell != null && !matchThreeCell.IsSwap)
                {
                    matchThreeCell.CellModel.ItemOnCell.StopMoveToMatchThree();
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnStopScale(matchThreeCell.CellModel.ItemOnCell);
                }
            }
            ResetPositionForPotentialMatches();
        }
        private void StartCheckForPotentialMatches()
        {
            // Stopping first leaves at most one hint loop running, and no new loop starts once all
            // goals are complete.
            StopCheckForPotentialMatches();
            if (!MatchThreeLineModel.IsAllGoalsComplete)
            {
                m_CheckPotentialMatchesCoroutine = CheckPotentialMatches();
                StartCoroutine(m_CheckPotentialMatchesCoroutine);
            }
        }
        private IEnumerator CheckPotentialMatches()
        {
            // During a tutorial the matches are not recomputed, and m_potentialMatches is reused
            // as it stands.
            if (!Singleton<ApplicationContainer>.Instance.TutorialController.IsActive)
            {
                m_potentialMatches = GetPotentialMathes();
            }
            // A null result means no move is available. The while(true) loop below never exits, so
            // the no-more-matches block is reached only when m_potentialMatches is null.
            if (m_potentialMatches != null)
            {
                if (!Singleton<ApplicationContainer>.Instance.TutorialController.IsActive)
                {
                    // The first hint appears after 10 seconds, or after 1 second during a
                    // tutorial.
                    yield return new WaitForSeconds(10f);
                }
                else
                {
                    yield return new WaitForSeconds(1);
                }
                while (true)
                {
                    // With more than one cell, ActionMoveHintChip runs on the first and last cells
                    // while SizeUpCoroutine animates all of them. Each cycle lasts 2 seconds, and
                    // both coroutines are stopped before the next cycle starts.
                    if (m_potentialMatches.Count > 1)
                    {
                        m_MovePotentialMatchesCoroutine = ActionMoveHintChip(m_potentialMatches.First(), m_potentialMatches.Last());
                        StartCoroutine(m_MovePotentialMatchesCoroutine);
                    }
                    m_AnimatePotentialMatchesCoroutine = SizeUpCoroutine(m_potentialMatches);
                    StartCoroutine(m_AnimatePotentialMatchesCoroutine);
                    yield return new WaitForSeconds(2f);
                    if (m_potentialMatches.Count > 1 && m_MovePotentialMatchesCoroutine != null)
                    {
                        StopCoroutine(m_MovePotentialMatchesCoroutine);
                    }
                    StopCoroutine(m_AnimatePotentialMatchesCoroutine);
                }
            }
            // Skipped during a tutorial and when _balloonsEndMove is set. Otherwise restart is
            // disabled, a localized message is shown, and _noMorePotentionalMatches is set before
            // ShuffleNoMorePotentionalMatches starts.
            if (!Singleton<ApplicationContainer>.Instance.TutorialController.IsActive && !_balloonsEndMove)
            {
                Debug.Log("No more matches!");
                Singleton<ApplicationContainer>.Instance.EventHolder.OnRestartButtonChangeInteractable(false);
                Singleton<ApplicationContainer>.Instance.UIController.ShowMatchThreeLevelComplete(LocalizationManager.GetTranslation("common/no_more_potential_matches"), null, 1.5f);
                _noMorePotentionalMatches = true;
                StartCoroutine(ShuffleNoMorePotentionalMatches());
            }
        }
    }
}
