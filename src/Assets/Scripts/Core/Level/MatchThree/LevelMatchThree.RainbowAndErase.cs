/*
 * Applies match effects to cell tiles and runs the erase-mode and rainbow booster logic of the
 * match-three level. When a cell is matched, ChangeTileOnMatch picks its highest-priority tile and
 * either downgrades it or removes it, counting down level task counters; cleared grass also feeds
 * CheckGnomes. RainbowAction and TwoRainbowsCollapseAction are coroutines that disable item
 * colliders, spend a move, play comet or explosion animations, and do the real clearing inside
 * animation trigger callbacks before handing the affected cells to TotalCollapse.
 * AddRainbowToField picks a random plain chip and starts AddRainbowFly, which turns that item into
 * a rainbow. Task counters, the erase flags and m_AnalysisCoroutine are shared level state used by
 * these paths.
 */
using Assets.Scripts.Core.Level.MatchThree.MatchThreeItems;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Core.Level.MatchThree;
using System;
using DG.Tweening;

namespace Assets.Scripts.Core.Level.MatchThree
{
    public partial class LevelMatchThree : LevelBase
    {

        /// <summary>
        /// Returns true only when a chain or ice tile was hit (either level); grass and slime leave
        /// it false. Only one tile per call is affected: the one with the highest Priority.
        /// </summary>
        private bool ChangeTileOnMatch(MatchThreeCell cell)
        {
            List<MatchThreeTile> tileList = cell.CellModel.TilesOnCell;
            // Starts at zero and the comparison below is strict, so tiles with Priority 0 or below
            // are never picked, and on equal priorities the first tile in the list wins.
            int highLevelTileNum = 0;
            MatchThreeTile currentTile = null;
            bool chanseToDestroy = false;
            //get priority tile
            if (tileList != null && tileList.Count > 0)
            {
                foreach (var tile in tileList)
                {
                    if (tile.Priority > highLevelTileNum)
                    {
                        highLevelTileNum = tile.Priority;
                        currentTile = tile;
                    }
                }

                if (currentTile != null)
                {
                    switch (currentTile.CurrentMatchThreeType)
                    {
                        // Last chain level: the tile is removed and the item underneath is freed,
                        // becoming diagonally movable in a full cell. ItemOnCell is read without a
                        // null check, so a chained cell is expected to hold an item.
                        case MatchThreeElementType.M3_Chain_1:
                            cell.CellModel.ItemOnCell.IsDestroyByBomb = true;
                            if (cell.CellModel.ItemOnCell.CurrentMatchThreeType == MatchThreeElementType.M3_Freak)
                            {
                                cell.CellModel.ItemOnCell.IsDestroyByNeighbour = true;
                            }
                            // The tile is taken out of the list before Destroy, so the cell model
                            // no longer refers to it.
                            cell.CellModel.TilesOnCell.Remove(currentTile);
                            cell.CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                            cell.CellModel.CellType = TypeOfCell.Cell_Full;
                            currentTile.Destroy();
                            CreateDestroyAnimation(Singleton<ApplicationContainer>.Instance.GlobalConst.Chain_1_DestroyPath, cell);
                            ChangeFactoryConnectOnColumn(cell.Column);
                            // Marks that a blocking tile was cleared this match; the flag is level
                            // state read elsewhere.
                            m_blockedTileDestroyed = true;
                            chanseToDestroy = true;
                            AnchorCollector(cell);
                            break;
                        // Two-level chain only steps down to one level: type and sprite change,
                        // the tile stays on the cell.
                        case MatchThreeElementType.M3_Chain_2:
                            currentTile.CurrentMatchThreeType = MatchThreeElementType.M3_Chain_1;
                            currentTile.m_spriteRenderer.sprite = GetSprite(MatchThreeElementType.M3_Chain_1);
                            CreateDestroyAnimation(Singleton<ApplicationContainer>.Instance.GlobalConst.Chain_2_DestroyPath, cell);
                            m_blockedTileDestroyed = true;
                            chanseToDestroy = true;
                            break;
                        case MatchThreeElementType.M3_Grass_1:
                            // Task one is checked first and only one counter drops per tile; the >
                            // 0 guard keeps counters from going negative, so once a goal is met
                            // further grass is still removed but not counted.
                            if (m_taskOneType == MatchThreeElementType.M3_Grass_1 && m_taskOneCounter > 0)
                            {
                                m_taskOneCounter--;
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeTaskCounterOnM3(1, m_taskOneCounter);
                            }
                            else if (m_taskTwoType == MatchThreeElementType.M3_Grass_1 && m_taskTwoCounter > 0)
                            {
                                m_taskTwoCounter--;
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeTaskCounterOnM3(2, m_taskTwoCounter);
                            }
                            // Runs while the grass tile is still on the cell, so a gnome part
                            // under this cell is released in the same step.
                            CheckGnomes(cell);
                            cell.CellModel.TilesOnCell.Remove(currentTile);
                            currentTile.Destroy();
                            GameObject particle = ObjectCreator<GameObject>.CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.GrassDestroyAnnimPath, cell.transform);
                            // The particle is parented to the cell and then offset by the same
                            // correction used for item positions.
                            particle.transform.position = cell.transform.position + m_itemPosCorrection;
                            break;
                        // Double grass steps down to single grass with a particle but does not
                        // count toward tasks and leaves the return value false.
                        case MatchThreeElementType.M3_Grass_2:
                            currentTile.CurrentMatchThreeType = MatchThreeElementType.M3_Grass_1;
                            currentTile.m_spriteRenderer.sprite = GetSprite(MatchThreeElementType.M3_Grass_1);
                            GameObject particle2 = ObjectCreator<GameObject>.CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.GrassDestroyAnnimPath, cell.transform);
                            particle2.transform.position = cell.transform.position + m_itemPosCorrection;
                            break;
                        case MatchThreeElementType.M3_Ice_1:
                            if (m_taskOneType == MatchThreeElementType.M3_Ice_1 && m_taskOneCounter > 0)
                            {
                                m_taskOneCounter--;
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeTaskCounterOnM3(1, m_taskOneCounter);
                            }
                            else if (m_taskTwoType == MatchThreeElementType.M3_Ice_1 && m_taskTwoCounter > 0)
                            {
                                m_taskTwoCounter--;
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeTaskCounterOnM3(2, m_taskTwoCounter);
                            }
                            // Clearing the last ice layer resets every ice reference the cell and
                            // item hold: the tile, IceOnCell and the item's IceLevel.
                            cell.CellModel.ItemOnCell.IsDestroyByBomb = true;
                            cell.CellModel.TilesOnCell.Remove(currentTile);
                            cell.CellModel.IceOnCell = null;
                            currentTile.Destroy();
                            cell.CellModel.ItemOnCell.IceLevel = 0;
                            m_blockedTileDestroyed = true;
                            CreateDestroyAnimation(Singleton<ApplicationContainer>.Instance.GlobalConst.IceDestroyPath, cell);
                            chanseToDestroy = true;
                            AnchorCollector(cell);
                            break;
                        case MatchThreeElementType.M3_Ice_2:
                            // Double ice becomes single ice; IceLevel is set to 1 to match the new
                            // tile, while IceOnCell is kept.
                            currentTile.CurrentMatchThreeType = MatchThreeElementType.M3_Ice_1;
                            currentTile.m_spriteRenderer.sprite = GetSprite(MatchThreeElementType.M3_Ice_1);
                            cell.CellModel.ItemOnCell.IceLevel = 1;
                            CreateDestroyAnimation(Singleton<ApplicationContainer>.Instance.GlobalConst.IceDestroyPath, cell);
                            chanseToDestroy = true;
                            break;
                        case MatchThreeElementType.M3_Slim:
                            if (m_taskOneType == MatchThreeElementType.M3_Slim && m_taskOneCounter > 0)
                            {
                                m_taskOneCounter--;
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeTaskCounterOnM3(1, m_taskOneCounter);
                            }
                            else if (m_taskTwoType == MatchThreeElementType.M3_Slim && m_taskTwoCounter > 0)
                            {
                                m_taskTwoCounter--;
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeTaskCounterOnM3(2, m_taskTwoCounter);
                            }
                            // Records that slime was destroyed during this move; the level reads
                            // this flag elsewhere.
                            m_destroyedSlime = true;
                            cell.CellModel.TilesOnCell.Remove(currentTile);
                            currentTile.Destroy();
                            CreateDestroyAnimation(Singleton<ApplicationContainer>.Instance.GlobalConst.SlimeDestroyAnimPath, cell);

                            // Called after the tile is removed, so this cell no longer carries
                            // slime when its neighbours are reloaded.
                            ReloadTileOnNeighbours(cell, MatchThreeElementType.M3_Slim, true);
                            break;
                    }
                    // Tile-match score is added for any chosen tile, including types not handled
                    // by the switch above.
                    CalculateScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_TILE_MATCH);
                }
            }

            return chanseToDestroy;
        }

        /// <summary>
        /// A gnome spans several cells listed in its PartList; each cleared grass cell removes
        /// itself from that list. Example: a gnome with two parts loses one on the first grass and
        /// nothing else happens; the second grass empties the list, a gnome task counter drops and
        /// the gnome is destroyed.
        /// </summary>
        private void CheckGnomes(MatchThreeCell currentCell)
        {
            // The Contains check makes a cell count only once, even if the method is called again
            // for it.
            if (currentCell.CellModel.GnomeOnCell != null && currentCell.CellModel.GnomeOnCell.PartList.Count > 0 && currentCell.CellModel.GnomeOnCell.PartList.Contains(currentCell))
            {
                currentCell.CellModel.GnomeOnCell.PartList.Remove(currentCell);

                if (currentCell.CellModel.GnomeOnCell.PartList.Count() == 0)
                {
                    // Stays 1 when neither task tracks gnomes or both counters are already zero;
                    // DestroyGnome still gets called in that case.
                    int taskNumber = 1;

                    if (m_taskOneType == MatchThreeElementType.M3_Gnome && m_taskOneCounter > 0)
                    {
                        m_taskOneCounter--;
                        taskNumber = 1;
                    }
                    else if (m_taskTwoType == MatchThreeElementType.M3_Gnome && m_taskTwoCounter > 0)
                    {
                        taskNumber = 2;
                        m_taskTwoCounter--;
                    }

                    currentCell.CellModel.GnomeOnCell.DestroyGnome(taskNumber);
                }
            }
        }

        /// <summary>
        /// Switches hammer mode. Turning it on pauses the potential-match search so no hint runs
        /// while the player picks a target; turning it off restarts the search. Both branches set
        /// m_eraseActive and m_eraseMove to the same value.
        /// </summary>
        private void EraseToggle()
        {
            if (!m_eraseActive)
            {
                StopCheckForPotentialMatches();
                m_eraseActive = true;
                m_eraseMove = true;
                Singleton<ApplicationContainer>.Instance.SetHammerCursor();
            }
            else
            {
                StartCheckForPotentialMatches();
                m_eraseActive = false;
                m_eraseMove = false;
                Singleton<ApplicationContainer>.Instance.SetDefaultCursor();
            }

            // Sent after the flags change, so listeners receive the new state.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnEraseChange(m_eraseActive);
        }

        /// <summary>
        /// Turns hammer mode off without restarting the potential-match search and without clearing
        /// m_eraseMove, unlike the off branch of EraseToggle.
        /// </summary>
        private void EraseDeactivate()
        {
            Singleton<ApplicationContainer>.Instance.SetDefaultCursor();
            m_eraseActive = false;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnEraseChange(m_eraseActive);
            // Sends the hammer highlight event with a zero position and a true flag.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowHammerHighLight(Vector3.zero, true);
        }

        /// <summary>
        /// Fires the rainbow at every item of the partner's kind. The partner's cell is part of the
        /// scan, so it is hit too when it matches. With swapBombCreating set, a partner that is a
        /// bomb is not collapsed at the end.
        /// </summary>
        IEnumerator RainbowAction(MatchThreeItem rainbow, MatchThreeItem actionItem, bool swapBombCreating = false)
        {
            // Kept before any yield, because the later Destroy must remove this object even if the
            // cell model changes during the comets.
            GameObject rainbowObjct = rainbow.CurrentCell.CellModel.RainbowOnCell;
            // Colliders are switched off to block player input while the effect plays.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
            bool needAddClouds = false;
            // Once every goal is complete, the rainbow no longer costs a move.
            if (!MatchThreeLineModel.IsAllGoalsComplete)
            {
                DecreaseMove(1); // Отнять из счетчика ходов +1
            }

            // The analysis coroutine is paused here and resumed at the end, so the board is not
            // analysed while items are being cleared.
            StopCoroutine(m_AnalysisCoroutine);
            List<MatchThreeCell> tempList = new List<MatchThreeCell>();
            MatchThreeElementType targetType = actionItem.CurrentMatchThreeType;
            foreach (MatchThreeCell cell in m_fieldCellsArray)
            {
                // Cells holding no item and virtual-hold cells are never targeted.
                if (cell.CellModel.ItemOnCell != null && cell.CellModel.CellType != TypeOfCell.Cell_Virtual_Hold)
                {
                    MatchThreeElementType currentType = cell.CellModel.ItemOnCell.CurrentMatchThreeType;
                    // && binds tighter than ||, so a cell matches either when both it and the
                    // partner are M3_Freak, or when both type names contain Chip or Balloon and
                    // both share the same IsItemColor. Example: a red chip partner hits red
                    // balloons but not blue chips.
                    bool conditionTypeMatch = targetType == currentType && currentType == MatchThreeElementType.M3_Freak
                    || (targetType.ToString().Contains("Chip") || targetType.ToString().Contains("Balloon")) && (currentType.ToString().Contains("Chip") || currentType.ToString().Contains("Balloon")) && actionItem.IsItemColor == cell.CellModel.ItemOnCell.IsItemColor;
                    if (conditionTypeMatch)
                    {
                        tempList.Add(cell);
                    }
                }
            }

            if (tempList.Count > 0)
            {
                // Swap flags are cleared only when there is something to hit; the branches below
                // handle the other cases.
                rainbow.CurrentCell.IsSwap = false;
                actionItem.CurrentCell.IsSwap = false;

                foreach (MatchThreeCell cell in tempList)
                {
                    // Comets keep firing only while the rainbow object is still on its cell; if it
                    // disappears mid-loop, the remaining cells get no comet and are not matched.
                    if (rainbow.CurrentCell.CellModel.RainbowOnCell != null)
                    {
                        Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("m3/rainbow_lasers");
                        // The match itself waits for the comet's animation trigger, so items are
                        // cleared one by one as comets land rather than all at once.
                        CreateCometAnimation(rainbow.CurrentCell, cell).GetComponent<AnimationEventHolder>().OnTimeTrigger += () =>
                        {
                            if (!needAddClouds)
                            {
                                // After one check returns true, the rest are skipped, since a
                                // single true value is enough to allow clouds.
                                needAddClouds = CheckCellForClouds(cell, rainbow.CurrentCell);
                            }
                            ItemMatch(cell.CellModel.ItemOnCell);
                        };
                        // Staggers the comets 0.05 s apart, so 10 targets take about half a second
                        // to launch.
                        yield return new WaitForSeconds(0.05f);
                    }
                }

                Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("m3/rainbow_magic");
                Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("m3/rainbow_magic");
                GameObject rainbowActionAnim = ObjectCreator<GameObject>.
                                CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.RainbowIdleStartPath, rainbow.transform);
                rainbowActionAnim.transform.localPosition = new Vector3(0, 0, -5);
                rainbowActionAnim.name = rainbow.name + "_" + rainbowActionAnim.name;
                // The rainbow's own cell joins the collapse list so it is cleared and refilled
                // with the rest.
                tempList.Add(rainbow.CurrentCell);
                Destroy(rainbowObjct);
                Destroy(rainbowActionAnim);
                // Wait time grows with the list: 10 targets plus the rainbow cell give 11 × 0.03 =
                // 0.33 s.
                yield return new WaitForSeconds(tempList.Count * 0.03f);
                // The rainbow item is not destroyed; it is marked empty and made fully
                // transparent, and the cell is left empty for TotalCollapse.
                rainbow.CurrentCell.CellModel.CellType = TypeOfCell.Cell_Emty;
                rainbow.CurrentMatchThreeType = MatchThreeElementType.M3_Emty_Item;
                rainbow.m_spriteRenderer.color = new Color(rainbow.m_spriteRenderer.color.r, rainbow.m_spriteRenderer.color.g, rainbow.m_spriteRenderer.color.b, 0);
                // manage bouster
                if (needAddClouds && m_boostBeOnCloud)
                {
                    // The cloud booster works once: the flag is cleared before the clouds are
                    // placed, on cells filtered from the collapse list.
                    m_boostBeOnCloud = false;
                    AddTileToCells(MatchThreeElementType.M3_Clouds, FilteringCellsForClouds(tempList));
                }
                TotalCollapse(tempList, true, true, false);
            }
            else if (tempList.Count == 0 && swapBombCreating == true)
            {
                // With no targets while a bomb is being created by swap, only the rainbow's swap
                // flag is cleared.
                rainbow.CurrentCell.IsSwap = false;
            }

            // Runs whether or not targets were found: a bomb partner, unless swapBombCreating is
            // set, clears both swap flags and raises its own collapse event.
            if (actionItem.CurrentMatchThreeType.ToString().Contains("Bomb") && !swapBombCreating)
            {
                rainbow.CurrentCell.IsSwap = false;
                actionItem.CurrentCell.IsSwap = false;
                Singleton<ApplicationContainer>.Instance.EventHolder.OnBombCollaps(actionItem.CurrentCell);
            }
            // Resumes the analysis coroutine stopped at the top.
            StartCoroutine(m_AnalysisCoroutine);
        }


        /// <summary>
        /// Builds a comet sprite under the rainbow cell, pointing at and stretched toward the
        /// target cell; the caller hooks the returned object's AnimationEventHolder.
        /// </summary>
        private GameObject CreateCometAnimation(MatchThreeCell rainbowCell, MatchThreeCell destinationCell)
        {
            SpriteRenderer cometScale = ObjectCreator<SpriteRenderer>.
                            Create(Singleton<ApplicationContainer>.Instance.GlobalConst.CometaFlyScalePath, rainbowCell.transform);
            cometScale.transform.localPosition = new Vector3(0, 0, -5);
            // Adds 180 degrees to the direction from rainbow to target, turning the sprite around
            // to face the right way.
            cometScale.transform.eulerAngles = new Vector3(0, 0, Singleton<ApplicationContainer>.Instance.Utility.VectorMath.GetLineDirection(rainbowCell.transform.position, destinationCell.transform.position) + 180);
            // Length scales with distance: cells 11 units apart give an X scale of 2; height stays
            // at 0.7.
            float xScale = Vector2.Distance(rainbowCell.transform.position, destinationCell.transform.position) / 5.5f;
            cometScale.transform.localScale = new Vector3(xScale, 0.7f, 1f);
            // The rainbow cell's name is prefixed so the comet's origin can be traced in the
            // hierarchy.
            cometScale.name = rainbowCell.name + "_" + cometScale.name;

            return cometScale.gameObject;
        }


        /// <summary>
        /// Two swapped rainbows clear the board. The coroutine itself only plays the charge-up,
        /// waits half a second and creates the explosion; all clearing runs later in the
        /// explosion's trigger callback.
        /// </summary>
        IEnumerator TwoRainbowsCollapseAction(MatchThreeItem rainbowA, MatchThreeItem rainbowB)
        {
            // A tutorial step on level 5 is closed the first time this happens; writing the key to
            // game state prevents the block from running again.
            if (CurrentLevelModel.LevelNumber == 5 && !Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 112))
            {
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 112, 1);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
            }

            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
            rainbowA.CurrentCell.IsSwap = false;
            rainbowB.CurrentCell.IsSwap = false;
            // Unlike a single rainbow, the move is spent even if all goals are complete.
            DecreaseMove(1); // Отнять из счетчика ходов +1
            CalculateScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_TWO_RAINBOW_MATCH); // Начисление за взрыв двух радуг
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("m3/double_rainbow_boom");
            List<MatchThreeCell> tempList = new List<MatchThreeCell>();
            GameObject rainbowActionAnimA = ObjectCreator<GameObject>.
                            CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.RainbowIdleStartPath, rainbowA.transform);
            rainbowActionAnimA.transform.localPosition = new Vector3(0, 0, -5);
            rainbowActionAnimA.name = rainbowA.name + "_" + rainbowActionAnimA.name;
            GameObject rainbowActionAnimB = ObjectCreator<GameObject>.
                                                        CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.RainbowIdleStartPath, rainbowB.transform);
            rainbowActionAnimB.transform.localPosition = new Vector3(0, 0, -5);
            rainbowActionAnimB.name = rainbowB.name + "_" + rainbowActionAnimB.name;
            GameObject rainbowEnergyAnim = ObjectCreator<GameObject>.
                              CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.TwoRainbowExploidPath, m_itemsParent.transform);
            // The energy effect sits midway between the two rainbows and turns 90 degrees when
            // they are on different rows, so it follows a vertical pair.
            rainbowEnergyAnim.transform.position = (rainbowA.transform.position + rainbowB.transform.position) / 2;
            rainbowEnergyAnim.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

            if (rainbowA.CurrentCell.Row != rainbowB.CurrentCell.Row)
            {
                rainbowEnergyAnim.transform.eulerAngles = new Vector3(0, 0, 90);
            }
            rainbowEnergyAnim.name = rainbowEnergyAnim.name + "_" + rainbowA.name + "_" + rainbowB.name;

            yield return new WaitForSeconds(0.5f);

            GameObject rainbowExplodeAnim = ObjectCreator<GameObject>.
                              CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.TwoRainbowBoomPath, m_itemsParent.transform);
            // Pushed 1 unit further along -Z than the energy effect and scaled to 8 so it covers
            // the board.
            rainbowExplodeAnim.transform.position = rainbowEnergyAnim.transform.position + new Vector3(0, 0, -1.0f);
            rainbowExplodeAnim.transform.localScale = new Vector3(8.0f, 8.0f, 8.0f);
            rainbowExplodeAnim.GetComponent<AnimationEventHolder>().OnTimeTrigger += () =>
            {
                // Everything below runs only when the explosion animation fires its trigger; if it
                // never fires, neither rainbow is cleared.
                Destroy(rainbowA.CurrentCell.CellModel.RainbowOnCell);
                Destroy(rainbowB.CurrentCell.CellModel.RainbowOnCell);
                Destroy(rainbowEnergyAnim);
                Destroy(rainbowActionAnimA);
                Destroy(rainbowActionAnimB);
                for (int i = 0; i < this.m_fieldCellsArray.GetLength(0); i++)
                {
                    for (int j = 0; j < this.m_fieldCellsArray.GetLength(1); j++)
                    {
                        MatchThreeCell cellTemp = m_fieldCellsArray[i, j];

                        // Only these cell types are collected; any other type stays out of the
                        // collapse.
                        switch (cellTemp.CellModel.CellType)
                        {
                            case TypeOfCell.Cell_Emty:
                            case TypeOfCell.Cell_Full:
                            case TypeOfCell.Cell_Virtual_Hold:
                            case TypeOfCell.Cell_Virtual_Hold_Matching:
                            case TypeOfCell.Cell_Ore:
                                tempList.Add(cellTemp);
                                // A bomb on a full cell scores by its level, then its object is
                                // removed and the cell marked empty before collapse. ItemOnCell is
                                // read here, so such a cell must hold its bomb item.
                                if (cellTemp.CellModel.BombOnCell != null && cellTemp.CellModel.CellType == TypeOfCell.Cell_Full)
                                {
                                    // ---------определегне очков за уничтожение бомбы
                                    switch (cellTemp.CellModel.ItemOnCell.CurrentMatchThreeType)
                                    {
                                        case MatchThreeElementType.M3_Bomb_1:
                                            AddRainbowScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_1);
                                            break;
                                        case MatchThreeElementType.M3_Bomb_2:
                                            AddRainbowScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_2);
                                            break;
                                        case MatchThreeElementType.M3_Bomb_3:
                                            AddRainbowScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_3);
                                            break;
                                        case MatchThreeElementType.M3_Bomb_4:
                                            AddRainbowScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_4);
                                            break;
                                    }
                                    Destroy(cellTemp.CellModel.BombOnCell);
                                    cellTemp.CellModel.CellType = TypeOfCell.Cell_Emty;
                                }
                                break;
                        }
                    }
                }

                // Both rainbow items stay in place but become transparent and their cells empty,
                // matching what RainbowAction does for a single rainbow.
                rainbowA.CurrentCell.CellModel.CellType = TypeOfCell.Cell_Emty;
                rainbowA.m_spriteRenderer.color = new Color(rainbowA.m_spriteRenderer.color.r, rainbowA.m_spriteRenderer.color.g, rainbowA.m_spriteRenderer.color.b, 0);
                rainbowB.CurrentCell.CellModel.CellType = TypeOfCell.Cell_Emty;
                rainbowB.m_spriteRenderer.color = new Color(rainbowB.m_spriteRenderer.color.r, rainbowB.m_spriteRenderer.color.g, rainbowB.m_spriteRenderer.color.b, 0);
                // Called before TotalCollapse, on the collected cells.
                SetMoveStart(true);
                TotalCollapse(tempList, true, false, false);
            };
        }

        /// <summary>
        /// Places one rainbow on a random plain chip. The pending-rainbow counter drops even when
        /// no chip qualifies, in which case nothing is placed.
        /// </summary>
        private void AddRainbowToField()
        {
            m_rainbowWhenMoveEnd--;
            List<MatchThreeCell> tempList = new List<MatchThreeCell>();
            foreach (MatchThreeCell cell in m_fieldCellsArray)
            {
                // Only full, inactive cells without ice qualify, and only when their item's type
                // name contains Chip.
                if (cell.CellModel.CellType == TypeOfCell.Cell_Full && !cell.IsActive && cell.CellModel.IceOnCell == null)
                {
                    string tempElementName = cell.CellModel.ItemOnCell.CurrentMatchThreeType.ToString();
                    if (tempElementName.Contains("Chip"))
                    {
                        tempList.Add(cell);
                    }
                }
            }

            // Integer Random.Range excludes its upper bound, so with 4 candidates the index is 0
            // to 3; with none it returns 0, but the guard below skips its use.
            int rainbowIndex = UnityEngine.Random.Range(0, tempList.Count);

            if (tempList.Count > 0)
            {
                // Input stays blocked until the fly animation finishes and its callback turns
                // colliders back on.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                StartCoroutine(AddRainbowFly(tempList[rainbowIndex]));
            }
        }

        /// <summary>
        /// add any rainbow to the field
        /// </summary>
        IEnumerator AddRainbowFly(MatchThreeCell cell)
        {
            // The rainbow starts at the UI rainbow ball position at double size.
            ItemRainbow tempRainbowGo = ObjectCreator<ItemRainbow>.Create(Singleton<ApplicationContainer>.Instance.GlobalConst.RainbowIdlePath);
            tempRainbowGo.transform.localPosition = Singleton<ApplicationContainer>.Instance.UIController.RainbowBallPosition;
            tempRainbowGo.transform.localScale = Vector3.one * 2;
            // Setting transform.parent keeps the world position, so the rainbow then flies from
            // the ball spot to the item's local origin.
            tempRainbowGo.transform.parent = cell.CellModel.ItemOnCell.transform;
            // The item becomes a rainbow at once, before the flight ends: no colour, diagonal
            // movement, new type, and a name built from its row and column.
            cell.CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
            cell.CellModel.ItemOnCell.IsItemColor = MatchItemColor.NONE;
            cell.CellModel.ItemOnCell.CurrentMatchThreeType = MatchThreeElementType.M3_Rainbow;
            cell.CellModel.ItemOnCell.name = MatchThreeElementType.M3_Rainbow + "_" + cell.Row + "_" + cell.Column;
            cell.CellModel.CellType = TypeOfCell.Cell_Full;
            // Stored so RainbowAction and TwoRainbowsCollapseAction can find and destroy this
            // object later.
            cell.CellModel.RainbowOnCell = tempRainbowGo.gameObject;
            tempRainbowGo.MoveAndScaleToMatchThreeLocal(Vector3.zero, Vector3.one, 1.0f, null, () =>
            {
                // On landing, the item's own sprite is cleared so only the rainbow object shows.
                cell.CellModel.ItemOnCell.FadeIn(0);
                cell.CellModel.ItemOnCell.m_spriteRenderer.sprite = null;
                cell.CellModel.ItemOnCell.MorphingRenderer.offset = new Vector2(-1, -1);
                // Sorting orders are reset once the rainbow is on the board, after the flight.
                tempRainbowGo.m_spriteRenderer.sortingOrder = 0;
                tempRainbowGo.CircleIdleAnim.sortingOrder = 0;
                GameObject wowEffect = ObjectCreator<GameObject>.CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.RainbowShowAnimPath, tempRainbowGo.transform);
                wowEffect.transform.localPosition = Vector3.zero;
                // The show effect removes itself after 2 seconds.
                Destroy(wowEffect, 2.0f);

                tempRainbowGo.ScaleTo(new Vector3(1.1f, 1.1f, 1.1f), 0.3f, null);

                // Colliders stay off once all goals are complete, so no more moves can be made.
                if (!MatchThreeLineModel.IsAllGoalsComplete)
                {
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(true);
                }
            });
            // The coroutine ends after one frame; the rest is driven by the tween's completion
            // callback.
            yield return null;
        }
    }
}
