/*
 * Moves items across the match-three field and turns matched items into bombs that later detonate.
 * MoveItem starts a tween, and its first callback moves the bomb, rainbow, ice, ore and balloon
 * references off the start cell into the move model. Its second callback asks OnCheckBottom, or a
 * portal, for a further cell; if one exists it swaps the two cells and calls MoveItem again,
 * otherwise it lands the item, puts the carried references back onto the landing cell and calls
 * SwapCollapse. CreateBomb reuses the matched item as the bomb's carrier, and BombCollaps scores
 * the bomb and starts an explosion animation whose callback runs TotalCollapse.
 * m_listOfMovingItems, m_fieldCellsArray and m_listOfMatchingItems are shared between these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using DG.Tweening;
using MorfingSystem.Scripts;
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree
{
    public partial class LevelMatchThree : LevelBase
    {
        /// <summary>
        /// Returns a new list in the same order as aList, and aList itself is not changed. A cell
        /// with no tiles is kept. A cell with tiles is kept only when every tile's Priority is
        /// below MATCHTHREE_CLOUDS_PRIORITY. For example, with a threshold of 5, tiles of priority
        /// 2 and 3 keep the cell, while tiles of 2 and 5 drop it. An empty input gives an empty
        /// list.
        /// </summary>
        List<MatchThreeCell> FilteringCellsForClouds(List<MatchThreeCell> aList)
        {
            var newList = new List<MatchThreeCell>();

            foreach (var cell in aList)
            {
                if (cell.CellModel.TilesOnCell.Count > 0)
                {
                    bool add = true;
                    
                    foreach (var tile in cell.CellModel.TilesOnCell)
                    {
                        // The comparison is >=, so a tile whose priority equals the threshold also
                        // excludes its cell.
                        if (tile.Priority >= ApplicationContainer.Instance.GlobalConst.MATCHTHREE_CLOUDS_PRIORITY)
                        {
                            add = false;
                            // A single tile at or above the threshold is enough to exclude the
                            // cell, so the scan can stop here.
                            break;
                        }
                    }
                    
                    if (add)
                    {
                        newList.Add(cell);
                    }

                    continue;
                }
                else
                {
                    newList.Add(cell);
                }
            }

            return newList;
        }

        /// <summary>
        /// Exchanges only the items of the two cells and points each item's CurrentCell back at its
        /// new cell, which keeps the cell-to-item and item-to-cell links in step. Bomb, rainbow,
        /// ice, ore and balloon references stay on their cells, because MoveItem carries those
        /// separately. Both cells must hold an item, since CurrentCell is written on each one.
        /// </summary>
        public void SwapTwoCells(MatchThreeCell Acell, MatchThreeCell Bcell)
        {
            // Holds B's item so that it can still be given to Acell after Bcell has been
            // overwritten.
            var temp = Bcell.CellModel.ItemOnCell;      //swap item from Acell and Bcell;

            Bcell.CellModel.CellType = TypeOfCell.Cell_In_Action;
            Bcell.CellModel.ItemOnCell = Acell.CellModel.ItemOnCell;
            Bcell.CellModel.ItemOnCell.CurrentCell = Bcell;

            // A factory cell keeps its Cell_Factory type. Every other source cell is marked
            // Cell_In_Action, as Bcell always is.
            if (Acell.CellModel.CellType != TypeOfCell.Cell_Factory)
                Acell.CellModel.CellType = TypeOfCell.Cell_In_Action;
                
            Acell.CellModel.ItemOnCell = temp;
            Acell.CellModel.ItemOnCell.CurrentCell = Acell;
        }

        /// <summary>
        /// Sets m_isMoving, adds the item to m_listOfMovingItems and turns its collider off, then
        /// tweens it to EndPosition plus m_itemPosCorrection at StartSpeed with a 1.1f factor. The
        /// first callback moves overlay references from StartCell into moveModel. The second
        /// callback receives a speed and either chains another MoveItem on the same model or lands
        /// the item. A single moveModel instance is reused through the whole chain of falls.
        /// </summary>
        public void MoveItem(MatchThreeMoveModel moveModel)
        {
            m_isMoving = true;

            m_listOfMovingItems.Add(moveModel.ItemToMove);
            moveModel.ItemToMove.SetCollider(false);

            // When this is called again from the landing callback, the item has just been swapped
            // into temp, so this is the column of the cell it is heading for.
            moveModel.EndColumn = moveModel.ItemToMove.CurrentCell.Column;
            
            moveModel.ItemToMove.MoveToMatchThree(moveModel.EndPosition + m_itemPosCorrection, () =>
            {
                // With a null StartCell nothing is detached and no cell type is changed.
                if (moveModel.StartCell != null)
                {
                    // The bomb and rainbow references travel in moveModel and are written back
                    // onto the landing cell when the item lands. This keeps them attached to the
                    // item rather than to the cell it left.
                    if (moveModel.StartCell.CellModel.BombOnCell != null)
                    {
                        moveModel.BombOnCell = moveModel.StartCell.CellModel.BombOnCell;
                        moveModel.StartCell.CellModel.BombOnCell = null;
                    }

                    if (moveModel.StartCell.CellModel.RainbowOnCell != null)
                    {
                        moveModel.RainbowOnCell = moveModel.StartCell.CellModel.RainbowOnCell;
                        moveModel.StartCell.CellModel.RainbowOnCell = null;
                    }

                    // Ice is removed from TilesOnCell and its CurrentCell is cleared, so the cell
                    // being left no longer counts it. It is added back to the landing cell's tiles
                    // when the fall ends.
                    if (moveModel.StartCell.CellModel.IceOnCell != null)
                    {
                        moveModel.IceOnCell = moveModel.StartCell.CellModel.IceOnCell;
                        moveModel.StartCell.CellModel.TilesOnCell.Remove(moveModel.IceOnCell);
                        moveModel.StartCell.CellModel.IceOnCell.CurrentCell = null;
                        moveModel.StartCell.CellModel.IceOnCell = null;
                    }

                    // The ore's type is read for the neighbour reload while OreOnCell is still
                    // set. The reference is nulled only afterwards, so this order has to stay. The
                    // false flag here pairs with the true flag used when the ore is re-attached on
                    // landing.
                    if (moveModel.StartCell.CellModel.OreOnCell != null)
                    {
                        (moveModel.StartCell.CellModel.OreOnCell as TileOre).StartMoving();

                        moveModel.OreOnCell = moveModel.StartCell.CellModel.OreOnCell;
                        moveModel.StartCell.CellModel.TilesOnCell.Remove(moveModel.OreOnCell);
                        ReloadTileOnNeighbours(moveModel.StartCell, moveModel.OreOnCell.CurrentMatchThreeType, false);
                        moveModel.StartCell.CellModel.OreOnCell.CurrentCell = null;
                        moveModel.StartCell.CellModel.OreOnCell = null;
                    }

                    // The balloon is carried by reference only. Unlike ice and ore, it is not part
                    // of TilesOnCell in this code.
                    if (moveModel.StartCell.CellModel.BalloonOnCell != null)
                    {
                        moveModel.BalloonOnCell = moveModel.StartCell.CellModel.BalloonOnCell;
                        moveModel.StartCell.CellModel.BalloonOnCell = null;
                    }

                    // After its overlays are detached, the cell left behind is marked empty.
                    moveModel.StartCell.CellModel.CellType = TypeOfCell.Cell_Emty;
                }
            },
                (speed) =>
            {
                // temp is the next cell to fall into, and a null temp means the item lands.
                // cellToSet is a cell that gets a SwapCollapse before the fall continues.
                MatchThreeCell temp = null;

                MatchThreeCell cellToSet = null;

                // Without a portal, OnCheckBottom is asked about the item's current cell with 1.
                // cellToSet is EndCell's Row + 1 neighbour only when EndCell is not on the last
                // row. For example, with rowsCount 9, EndCell.Row 7 gives row 8, while Row 8
                // leaves cellToSet null.
                if (moveModel.ItemToMove.CurrentCell.CellModel.PortalOnCell == null)
                {
                    temp = ApplicationContainer.Instance.EventHolder.OnCheckBottom(moveModel.ItemToMove.CurrentCell, 1);

                    if (temp != null)
                    {
                        if (moveModel.EndCell.Row < CurrentLevelModel.rowsCount - 1)
                            cellToSet = m_fieldCellsArray[moveModel.EndCell.Row + 1, moveModel.EndCell.Column];
                    }
                }
                else
                {
                    // A portal continues the fall only when TeleportAction returns true.
                    // OnCheckBottom is then asked about the portal's AnotherSide with 0, and the
                    // portal cell itself becomes cellToSet. If TeleportAction returns false, temp
                    // stays null and the item lands on the portal cell.
                    if (moveModel.ItemToMove.CurrentCell.CellModel.PortalOnCell.TeleportAction())
                    {
                        temp = ApplicationContainer.Instance.EventHolder.OnCheckBottom(moveModel.ItemToMove.CurrentCell.CellModel.PortalOnCell.AnotherSide, 0);

                        cellToSet = moveModel.ItemToMove.CurrentCell;
                    }
                }

                // To keep falling, the model is retargeted at temp and keeps the current speed as
                // StartSpeed. StartCell becomes the cell being left, so the next call's first
                // callback detaches overlays from the right cell.
                if (temp != null)
                {
                    if (cellToSet != null)
                        SwapCollapse(cellToSet, null);

                    moveModel.StartSpeed = speed;
                    moveModel.EndPosition = temp.transform.position;
                    moveModel.EndColumn = temp.Column;

                    moveModel.EndCell = temp;
                    moveModel.StartCell = moveModel.ItemToMove.CurrentCell;

                    // If the target cell holds an item whose name contains "Bomb" and whose type
                    // is still M3_None, that item's type is changed to M3_Emty_Item before it is
                    // swapped.
                    if (moveModel.EndCell.CellModel.ItemOnCell != null && moveModel.EndCell.CellModel.ItemOnCell.name.Contains("Bomb") && moveModel.EndCell.CellModel.ItemOnCell.CurrentMatchThreeType == MatchThreeElementType.M3_None)
                    {
                        moveModel.EndCell.CellModel.ItemOnCell.CurrentMatchThreeType = MatchThreeElementType.M3_Emty_Item;
                    }

                    // The target's item is taken off the matching list before SwapTwoCells moves
                    // it into the cell being vacated.
                    m_listOfMatchingItems.Remove(moveModel.EndCell.CellModel.ItemOnCell);

                    SwapTwoCells(moveModel.ItemToMove.CurrentCell, temp);

                    // The recursive MoveItem adds the item to m_listOfMovingItems again, and the
                    // next line removes one copy. For example, one entry becomes two and then one
                    // again, so the item stays listed exactly once while it keeps falling.
                    MoveItem(moveModel);

                    m_listOfMovingItems.Remove(moveModel.ItemToMove);
                }
                else
                {
                    // The falling sound starts only when it is not already playing, so several
                    // items landing together do not stack copies of it.
                    if (!ApplicationContainer.Instance.AudioController.IsPlaying("Match 3_fishka_falling"))
                    {
                        ApplicationContainer.Instance.AudioController.PlaySound("m3/Match 3_fishka_falling");
                    }

                    // The collider comes back only while level goals remain, so items stay
                    // untouchable once every goal is complete.
                    if (!MatchThreeLineModel.IsAllGoalsComplete)
                        moveModel.ItemToMove.SetCollider(true);

                    // The landing cell becomes Full and gets the carried bomb, rainbow and balloon
                    // references. Any of these that the item did not carry is written as null.
                    moveModel.ItemToMove.CurrentCell.CellModel.CellType = TypeOfCell.Cell_Full;
                    moveModel.ItemToMove.CurrentCell.CellModel.BombOnCell = moveModel.BombOnCell;
                    moveModel.ItemToMove.CurrentCell.CellModel.RainbowOnCell = moveModel.RainbowOnCell;
                    moveModel.ItemToMove.CurrentCell.CellModel.BalloonOnCell = moveModel.BalloonOnCell;

                    // Resets the morphing renderer to animation layer 0 and plays Idle, then Down,
                    // on its Animator.
                    moveModel.ItemToMove.MorphingRenderer.animationLayerIndex = 0;
                    moveModel.ItemToMove.MorphingRenderer.GetComponent<Animator>().Play("Idle");
                    moveModel.ItemToMove.MorphingRenderer.GetComponent<Animator>().Play("Down");

                    // Ice is re-attached the same way it was detached: the cell reference, the
                    // tile list entry and the tile's CurrentCell.
                    if (moveModel.IceOnCell != null)
                    {
                        moveModel.ItemToMove.CurrentCell.CellModel.IceOnCell = moveModel.IceOnCell;
                        moveModel.ItemToMove.CurrentCell.CellModel.TilesOnCell.Add(moveModel.IceOnCell);
                        moveModel.ItemToMove.CurrentCell.CellModel.IceOnCell.CurrentCell = moveModel.ItemToMove.CurrentCell;
                    }

                    // A carried ore sets the cell type to Cell_Ore, which replaces the Full set
                    // above. It then reloads the landing cell and its neighbours with true,
                    // mirroring the false reload at the start cell.
                    if (moveModel.OreOnCell != null)
                    {
                        moveModel.ItemToMove.CurrentCell.CellModel.OreOnCell = moveModel.OreOnCell;
                        moveModel.ItemToMove.CurrentCell.CellModel.TilesOnCell.Add(moveModel.OreOnCell);
                        moveModel.ItemToMove.CurrentCell.CellModel.OreOnCell.CurrentCell = moveModel.ItemToMove.CurrentCell;
                        moveModel.ItemToMove.CurrentCell.CellModel.OreOnCell.CurrentCell.CellModel.CellType = TypeOfCell.Cell_Ore;
                        ReloadTileOnCell(moveModel.ItemToMove.CurrentCell, moveModel.ItemToMove.CurrentCell.CellModel.OreOnCell.CurrentMatchThreeType, true);
                        ReloadTileOnNeighbours(moveModel.ItemToMove.CurrentCell, moveModel.ItemToMove.CurrentCell.CellModel.OreOnCell.CurrentMatchThreeType, true);
                    }

                    // Landing takes the item out of the moving list, which ends its tracking for
                    // this fall.
                    m_listOfMovingItems.Remove(moveModel.ItemToMove);

                    // An item of type M3_Anchor that lands is passed to AnchorCollector together
                    // with its cell.
                    if (moveModel.ItemToMove.CurrentMatchThreeType == MatchThreeElementType.M3_Anchor)
                        AnchorCollector(moveModel.ItemToMove.CurrentCell);

                    // If the Row - 1 cell is still in action and holds an item of the same type, a
                    // vertical match check runs first. SwapCollapse is called only when that check
                    // finds no match. In every other case SwapCollapse runs straight away on the
                    // landing cell.
                    if (m_fieldCellsArray[moveModel.ItemToMove.CurrentCell.Row - 1, moveModel.ItemToMove.CurrentCell.Column].CellModel.CellType == TypeOfCell.Cell_In_Action &&
                        m_fieldCellsArray[moveModel.ItemToMove.CurrentCell.Row - 1, moveModel.ItemToMove.CurrentCell.Column].CellModel.ItemOnCell.CurrentMatchThreeType == moveModel.ItemToMove.CurrentMatchThreeType)
                    {
                        List<MatchThreeCell> temporaryList = m_matchThreeAnalyzer.GetMatchesVertically(moveModel.ItemToMove.CurrentCell, FieldCellsArray, false);

                        if (temporaryList.Count <= 0)
                            SwapCollapse(moveModel.ItemToMove.CurrentCell, null);
                    }
                    else
                        SwapCollapse(moveModel.ItemToMove.CurrentCell, null);
                }
            },
            moveModel.StartSpeed, 1.1f);
        }

        /// <summary>
        /// A coroutine that checks the renderer's morphRange every 0.02 seconds and ends once it
        /// reaches 1, logging Time.time at the start and at the end. On each pass coef grows by
        /// 0.01 and t is set to Time.deltaTime times coef.
        /// </summary>
        IEnumerator StopFallMorpf(MorphingRenderer morphingRenderer)
        {
            float coef = 0.0f;
            float t = 0;
            Debug.Log("Start= " + Time.time);
            
            while (true)
            {
                t = (Time.deltaTime * (coef += 0.01f));
                yield return new WaitForSeconds(0.02f);

                if (morphingRenderer.morphRange >= 1)
                {
                    Debug.Log("End= " + Time.time);
                    break;
                }
            }

            yield return null;
        }

        /// <summary>
        /// matchLength, the match length, 4, 5, 6 or 7, maps to M3_Bomb_1 to M3_Bomb_4 and sprite
        /// BombIdlePath + 1..4; for example, a 5-match gives M3_Bomb_2. A cell that already holds a
        /// bomb is left unchanged.
        /// </summary>
        void CreateBomb(MatchThreeCell currentCell, int matchLength)
        {
            if (currentCell.CellModel.BombOnCell == null)
            {
                // The factory request count is decreased once for each bomb that is actually
                // created, before any visuals change.
                DecreaseFactoryRequest();

                ApplicationContainer.Instance.AudioController.PlaySound("m3/poyavlenie_bomby");

                SpriteRenderer bombRenderer = null;
                MatchThreeElementType type = MatchThreeElementType.M3_None;

                switch (matchLength)
                {
                    case 4:
                        type = MatchThreeElementType.M3_Bomb_1;
                        bombRenderer = ObjectCreator<SpriteRenderer>.Create(ApplicationContainer.Instance.GlobalConst.BombIdlePath + 1);
                        break;
                    case 5:
                        type = MatchThreeElementType.M3_Bomb_2;
                        bombRenderer = ObjectCreator<SpriteRenderer>.Create(ApplicationContainer.Instance.GlobalConst.BombIdlePath + 2);
                        break;
                    case 6:
                        type = MatchThreeElementType.M3_Bomb_3;
                        bombRenderer = ObjectCreator<SpriteRenderer>.Create(ApplicationContainer.Instance.GlobalConst.BombIdlePath + 3);
                        break;
                    case 7:
                        type = MatchThreeElementType.M3_Bomb_4;
                        bombRenderer = ObjectCreator<SpriteRenderer>.Create(ApplicationContainer.Instance.GlobalConst.BombIdlePath + 4);
                        break;
                    default:
                        break;
                }

                // The matched item is not destroyed. Its fade is stopped, its sprite is made
                // transparent and cleared, and its morph offset is moved to (-1, -1), so it stays
                // on the cell and carries the bomb.
                ApplicationContainer.Instance.EventHolder.OnStopFade(currentCell.CellModel.ItemOnCell);

                currentCell.CellModel.ItemOnCell.m_spriteRenderer.color = new Color(currentCell.CellModel.ItemOnCell.m_spriteRenderer.color.r,
                                                                                   currentCell.CellModel.ItemOnCell.m_spriteRenderer.color.g,
                                                                                   currentCell.CellModel.ItemOnCell.m_spriteRenderer.color.b, 0);
                currentCell.CellModel.ItemOnCell.m_spriteRenderer.sprite = null;
                
                currentCell.CellModel.ItemOnCell.MorphingRenderer.offset = new Vector2(-1, -1);

                // Parenting the bomb sprite to the item makes it follow the item's tweens in
                // MoveItem. It is placed at the cell position shifted by -4 on z, at unit local
                // scale.
                bombRenderer.transform.parent = currentCell.CellModel.ItemOnCell.transform;
                bombRenderer.transform.position = currentCell.transform.position + new Vector3(0, 0, -4);
                bombRenderer.transform.localScale = Vector3.one;
                // BombOnCell stores the sprite's GameObject, and this is the reference MoveItem
                // carries from cell to cell.
                currentCell.CellModel.BombOnCell = bombRenderer.gameObject;

                // The item is reconfigured as a bomb: it can move diagonally, has no match color
                // and takes the bomb type. Its name is rebuilt from the type and position, so an
                // M3_Bomb_2 at row 3, column 5 is named "M3_Bomb_2_3_5".
                currentCell.CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                currentCell.CellModel.ItemOnCell.IsItemColor = MatchItemColor.NONE;
                currentCell.CellModel.ItemOnCell.CurrentMatchThreeType = type;
                currentCell.CellModel.ItemOnCell.name = type + "_" + currentCell.Row + "_" + currentCell.Column;
                currentCell.CellModel.CellType = TypeOfCell.Cell_Full;

                // The collider rule is the same as in MoveItem: the bomb becomes clickable only
                // while goals remain.
                if (!MatchThreeLineModel.IsAllGoalsComplete)
                    currentCell.CellModel.ItemOnCell.SetCollider(true);

                // When m_needLastBombing is set, a highlight effect is created under the cell and
                // centred on it.
                if (m_needLastBombing)
                {
                    AnimationEventHolder temp = ObjectCreator<AnimationEventHolder>.Create(ApplicationContainer.Instance.GlobalConst.BombCreatingHighLight, currentCell.transform);
                    temp.transform.localPosition = Vector3.zero;
                }
            }
        }

        /// <summary>
        /// On certain level numbers, the first bomb detonation completes a tutorial step. If the
        /// step's key is missing from GameState, it is set to 1, the step is closed, the game panel
        /// is shown and potential-match checking restarts. Because the key is stored, each of these
        /// runs once per saved state. Levels 9 and 19 also turn item colliders off. After that, the
        /// bomb on currentCell is scored and exploded.
        /// </summary>
        void BombCollaps(MatchThreeCell currentCell, MatchThreeCell bCell)
        {
            if (CurrentLevelModel.LevelNumber == 1)
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 103))
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 103, 1);

                    ApplicationContainer.Instance.EventHolder.OnCloseStep();
                    ApplicationContainer.Instance.EventHolder.OnToggleGamePanel(true);
                    ApplicationContainer.Instance.EventHolder.OnStartCheckForPotentialMatches();
                }
            }
            else if (CurrentLevelModel.LevelNumber == 2)
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 106))
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 106, 1);

                    ApplicationContainer.Instance.EventHolder.OnCloseStep();
                    ApplicationContainer.Instance.EventHolder.OnToggleGamePanel(true);
                    ApplicationContainer.Instance.EventHolder.OnStartCheckForPotentialMatches();
                }
            }
            else if (CurrentLevelModel.LevelNumber == 3)
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 109))
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 109, 1);

                    ApplicationContainer.Instance.EventHolder.OnCloseStep();
                    ApplicationContainer.Instance.EventHolder.OnToggleGamePanel(true);
                    ApplicationContainer.Instance.EventHolder.OnStartCheckForPotentialMatches();
                }
            }
            else if (CurrentLevelModel.LevelNumber == 4)
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 111))
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 111, 1);

                    ApplicationContainer.Instance.EventHolder.OnCloseStep();
                    ApplicationContainer.Instance.EventHolder.OnToggleGamePanel(true);
                    ApplicationContainer.Instance.EventHolder.OnStartCheckForPotentialMatches();
                }
            }
            else if (CurrentLevelModel.LevelNumber == 7)
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 114))
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 114, 1);

                    ApplicationContainer.Instance.EventHolder.OnCloseStep();
                    ApplicationContainer.Instance.EventHolder.OnToggleGamePanel(true);
                    ApplicationContainer.Instance.EventHolder.OnStartCheckForPotentialMatches();
                }
            }
            else if (CurrentLevelModel.LevelNumber == 9)
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 107))
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 107, 1);
                    ApplicationContainer.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);

                    ApplicationContainer.Instance.EventHolder.OnCloseStep();
                    ApplicationContainer.Instance.EventHolder.OnToggleGamePanel(true);
                    ApplicationContainer.Instance.EventHolder.OnStartCheckForPotentialMatches();
                }
            }
            else if (CurrentLevelModel.LevelNumber == 19)
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 112))
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 112, 1);
                    ApplicationContainer.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);

                    ApplicationContainer.Instance.EventHolder.OnCloseStep();
                    ApplicationContainer.Instance.EventHolder.OnToggleGamePanel(true);
                    ApplicationContainer.Instance.EventHolder.OnStartCheckForPotentialMatches();
                }
            }
            else if (CurrentLevelModel.LevelNumber == 33)
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 129))
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 129, 1);

                    ApplicationContainer.Instance.EventHolder.OnCloseStep();
                    ApplicationContainer.Instance.EventHolder.OnToggleGamePanel(true);
                    ApplicationContainer.Instance.EventHolder.OnStartCheckForPotentialMatches();
                }
            }
            else if (CurrentLevelModel.LevelNumber == 121)
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 131))
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 131, 1);

                    ApplicationContainer.Instance.EventHolder.OnCloseStep();
                    ApplicationContainer.Instance.EventHolder.OnToggleGamePanel(true);
                    ApplicationContainer.Instance.EventHolder.OnStartCheckForPotentialMatches();
                }
            }

            // The explosion sound plays whether or not the cell's type and item lead to an
            // explosion.
            ApplicationContainer.Instance.AudioController.PlaySound("m3/vzryv_bomby");

            // The lambda captures the variable tempExplosionList, not its current empty list. The
            // switch below replaces it with BombExplosion's result, and TotalCollapse receives
            // that replacement list when the animation invokes the action.
            var tempExplosionList = new List<MatchThreeCell>();

            Action action = () => { TotalCollapse(tempExplosionList, true); };

            // Only a Full or Emty cell explodes, so a cell of any other type, such as one in
            // action, does nothing beyond the tutorial check and the sound.
            if (currentCell.CellModel.CellType == TypeOfCell.Cell_Full || currentCell.CellModel.CellType == TypeOfCell.Cell_Emty)
            {
                // Bomb strengths 1 to 4 pass that number to BombExplosion and 1.5f to 4.5f to
                // CreateBombAnimExplosion. Each case adds rainbow score, score and coins from its
                // own constants, sends coins flying from the cell and stores the
                // CheckCellForClouds result in m_boostBeOnCloud.
                switch (currentCell.CellModel.ItemOnCell.CurrentMatchThreeType)
                {
                    case MatchThreeElementType.M3_Bomb_1:
                        tempExplosionList = BombExplosion(currentCell, 1);
                        AddRainbowScore(ApplicationContainer.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_1);
                        CreateBombAnimExplosion(currentCell, 1.5f, action);                 //Special animation for bomb - shake cells that was destroyed;
                        CalculateScore(ApplicationContainer.Instance.GlobalConst.MATCHTHREE_SCORE_BOMB_1);

                        m_boostBeOnCloud = CheckCellForClouds(currentCell, bCell);
                        CalculateCoinsCount(ApplicationContainer.Instance.GlobalConst.MATCHTHREE_COIN_COUNT_BOMB_1);
                        ApplicationContainer.Instance.EventHolder.DoFlyCoin(currentCell.transform.position, ApplicationContainer.Instance.GlobalConst.MATCHTHREE_COIN_COUNT_BOMB_1);
                        break;
                    case MatchThreeElementType.M3_Bomb_2:
                        tempExplosionList = BombExplosion(currentCell, 2);
                        AddRainbowScore(ApplicationContainer.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_2);
                        CreateBombAnimExplosion(currentCell, 2.5f, action);
                        CalculateScore(ApplicationContainer.Instance.GlobalConst.MATCHTHREE_SCORE_BOMB_2);

                        m_boostBeOnCloud = CheckCellForClouds(currentCell, bCell);
                        CalculateCoinsCount(ApplicationContainer.Instance.GlobalConst.MATCHTHREE_COIN_COUNT_BOMB_2);
                        ApplicationContainer.Instance.EventHolder.DoFlyCoin(currentCell.transform.position, ApplicationContainer.Instance.GlobalConst.MATCHTHREE_COIN_COUNT_BOMB_2);
                        break;
                    case MatchThreeElementType.M3_Bomb_3:
                        tempExplosionList = BombExplosion(currentCell, 3);
                        AddRainbowScore(ApplicationContainer.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_3);
                        CreateBombAnimExplosion(currentCell, 3.5f, action);
                        CalculateScore(ApplicationContainer.Instance.GlobalConst.MATCHTHREE_SCORE_BOMB_3);

                        m_boostBeOnCloud = CheckCellForClouds(currentCell, bCell);
                        CalculateCoinsCount(ApplicationContainer.Instance.GlobalConst.MATCHTHREE_COIN_COUNT_BOMB_3);
                        ApplicationContainer.Instance.EventHolder.DoFlyCoin(currentCell.transform.position, ApplicationContainer.Instance.GlobalConst.MATCHTHREE_COIN_COUNT_BOMB_3);
                        break;
                    case MatchThreeElementType.M3_Bomb_4:
                        tempExplosionList = BombExplosion(currentCell, 4);
                        AddRainbowScore(ApplicationContainer.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_4);
                        CreateBombAnimExplosion(currentCell, 4.5f, action);
                        CalculateScore(ApplicationContainer.Instance.GlobalConst.MATCHTHREE_SCORE_BOMB_4);

                        m_boostBeOnCloud = CheckCellForClouds(currentCell, bCell);
                        CalculateCoinsCount(ApplicationContainer.Instance.GlobalConst.MATCHTHREE_COIN_COUNT_BOMB_4);
                        ApplicationContainer.Instance.EventHolder.DoFlyCoin(currentCell.transform.position, ApplicationContainer.Instance.GlobalConst.MATCHTHREE_COIN_COUNT_BOMB_4);
                        break;
                    // An item that is not one of the four bomb types gets no explosion, score or
                    // coins.
                    default:
                        break;
                }
            }
        }
    }
}
