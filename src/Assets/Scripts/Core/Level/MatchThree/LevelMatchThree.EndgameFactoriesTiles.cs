/*
 * Runs the end-of-level sequence and places and rebuilds spreading tiles on the match-three board.
 * MoveToBomb spends the moves left in Arcade mode by turning random chip items into bombs, then
 * starts LastBombing. LastBombing detonates every bomb and rainbow it finds and sets the
 * last-bombing flags, or, when there are none, starts MoveToBomb again; the loop ends once no
 * moves or no chips remain, which clears the flags, sets m_onComplete and calls MoveEnd.
 * CheckWinLevel reads the task counters, m_onComplete and m_movesCount to choose between the win
 * panel and a loss. Tile methods put tiles on cells, rebuild the tiled sprites of same-type
 * neighbours and move the task counters, while the factory-connect methods recompute, per column,
 * whether a cell can be reached from a factory above it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using I2.Loc;
using System.IO;
using System.Linq;
using Assets.Scripts.System.Tools;
using Assets.Scripts.System;
using Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles;

namespace Assets.Scripts.Core.Level.MatchThree
{
    public partial class LevelMatchThree : LevelBase
    {
        #region VariablesMethods
        /// <summary>
        /// One round of end-of-level detonation. It collects bomb and rainbow items on cells not
        /// blocked by a high-priority tile and fires them one after another. If the board has none,
        /// it hands control back to MoveToBomb, which can create more bombs from the moves that are
        /// left.
        /// </summary>
        private IEnumerator LastBombing()
        {
            ApplicationContainer.Instance.EventHolder.OnSetMoveStart(true);
            yield return new WaitForSeconds(0.5f);
            List<MatchThreeCell> tempBombsRainbowsList = new List<MatchThreeCell>();
            foreach (var cell in m_fieldCellsArray)
            {
                // Any tile on the cell with Priority of 200 or more excludes the item from
                // detonation, and a single such tile is enough; MoveToBomb applies the same rule
                // when it picks chips.
                bool notItemToDestroy = false;
                if (cell.CellModel.TilesOnCell.Count > 0)
                {
                    foreach (var tile in cell.CellModel.TilesOnCell)
                    {
                        if (tile.Priority >= 200)
                        {
                            notItemToDestroy = true;
                            break;
                        }
                    }
                }
                // Cells with no item, or with an item that is not a bomb or rainbow, add nothing,
                // so the list can end up empty even on a full board.
                if (!notItemToDestroy)
                {
                    if (cell.CellModel.ItemOnCell != null)
                    {
                        switch (cell.CellModel.ItemOnCell.CurrentMatchThreeType)
                        {
                            case MatchThreeElementType.M3_Bomb_1:
                            case MatchThreeElementType.M3_Bomb_2:
                            case MatchThreeElementType.M3_Bomb_3:
                            case MatchThreeElementType.M3_Bomb_4:
                            case MatchThreeElementType.M3_Rainbow:
                                tempBombsRainbowsList.Add(cell);
                                break;
                        }
                    }
                }
            }
            // The item type is read again after this wait, because the list holds cells and not
            // the item types seen during collection.
            yield return new WaitForSeconds(0.5f);
            if (tempBombsRainbowsList.Count > 0)
            {
                // Clearing m_onComplete keeps the win branch in CheckWinLevel open while the
                // detonations resolve, since that branch needs m_onComplete to be false.
                m_onComplete = false;
                foreach (var cell in tempBombsRainbowsList)
                {
                    switch (cell.CellModel.ItemOnCell.CurrentMatchThreeType)
                    {
                        case MatchThreeElementType.M3_Bomb_1:
                        case MatchThreeElementType.M3_Bomb_2:
                        case MatchThreeElementType.M3_Bomb_3:
                        case MatchThreeElementType.M3_Bomb_4:
                            // A bomb on a cell that is still swapping is not collapsed here, but
                            // the 0.3 second wait below still runs for it.
                            if (!cell.IsSwap)
                            {
                                BombCollaps(cell, null);
                            }
                            yield return new WaitForSeconds(0.3f);
                            break;
                        // A rainbow is fired at one random item whose element type name contains
                        // "Chip"; if the board has no such item, the rainbow is left untouched
                        // this round.
                        case MatchThreeElementType.M3_Rainbow:
                            List<MatchThreeItem> tempItemList = new List<MatchThreeItem>();
                            foreach (var cellT in m_fieldCellsArray)
                            {
                                if (cellT.CellModel.ItemOnCell != null)
                                {
                                    if (cellT.CellModel.ItemOnCell.CurrentMatchThreeType.ToString().Contains("Chip"))
                                    {
                                        tempItemList.Add(cellT.CellModel.ItemOnCell);
                                    }
                                }
                            }
                            if (tempItemList.Count() > 0)
                            {
                                // The integer Random.Range excludes its upper bound, so with 4
                                // chips rnd is 0 to 3, which is always a valid index.
                                int rnd = UnityEngine.Random.Range(0, tempItemList.Count);
                                // RainbowAction runs as its own coroutine and is not awaited, so
                                // the loop goes on to the next bomb or rainbow at once.
                                StartCoroutine(RainbowAction(cell.CellModel.ItemOnCell, tempItemList[rnd], false));
                            }
                            break;
                    }
                }
                // Both flags are set only after every collected item has been fired, so they tell
                // other code that a last-bombing round took place.
                m_needLastBombing = true;
                MatchThreeLineModel.LastBombing = true;
            }
            else
            {
                // Nothing was left to detonate, so after a short wait any remaining moves are
                // turned into new bombs.
                yield return new WaitForSeconds(0.5f);
                StartCoroutine(MoveToBomb());
            }
            yield return null;
        }
        /// <summary>
        /// Converts the remaining moves into bombs on random eligible chips, one move per bomb, and
        /// then starts LastBombing. When the mode is not Arcade, when no moves are left, or when no
        /// eligible chip exists, it instead finishes the level flow: it clears the last-bombing
        /// flags, sets m_onComplete and calls MoveEnd.
        /// </summary>
        private IEnumerator MoveToBomb()
        {
            // The potential-match check is stopped before any bomb is created, and this happens on
            // both branches.
            StopCheckForPotentialMatches();
            if (m_movesCount > 0 && ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == GameMode.Arcade)
            {
                List<MatchThreeCell> tempCellList = new List<MatchThreeCell>();
                foreach (var cell in m_fieldCellsArray)
                {
                    if (cell.CellModel.ItemOnCell != null)
                    {
                        if (cell.CellModel.ItemOnCell.CurrentMatchThreeType.ToString().Contains("Chip"))
                        {
                            bool notItemToDestroy = false;
                            if (cell.CellModel.TilesOnCell.Count > 0)
                            {
                                foreach (var tile in cell.CellModel.TilesOnCell)
                                {
                                    if (tile.Priority >= 200)
                                    {
                                        notItemToDestroy = true;
                                        break;
                                    }
                                }
                            }
                            if (!notItemToDestroy)
                            {
                                tempCellList.Add(cell);
                            }
                        }
                    }
                }
                // With no eligible chips, the moves cannot be spent, so the sequence ends here
                // even though m_movesCount is still above zero.
                if (tempCellList.Count() == 0)
                {
                    yield return new WaitForSeconds(0.5f);
                    m_needLastBombing = false;
                    MatchThreeLineModel.LastBombing = false;
                    m_onComplete = true;
                    MoveEnd();
                    yield break;
                }
                // Each pass uses up one move and one chip. For example, 3 moves and 5 chips give
                // three bombs and the loop exits at 0 moves. With 5 moves and 2 chips, the list is
                // empty after the second bomb while 3 moves remain, so the check below starts
                // LastBombing early.
                while (m_movesCount > 0 && tempCellList.Count() > 0)
                {
                    m_movesCount--;
                    ChangeMovesText(m_movesCount);
                    int rnd = UnityEngine.Random.Range(0, tempCellList.Count);
                    // The integer Random.Range(4, 6) yields 4 or 5, so the bomb variant passed to
                    // CreateBomb is one of those two values.
                    int rndNum = UnityEngine.Random.Range(4, 6);
                    CreateBomb(tempCellList[rnd], rndNum);
                    // Removing the chosen cell stops the same chip from being picked twice in this
                    // pass.
                    tempCellList.Remove(tempCellList[rnd]);
                    yield return new WaitForSeconds(0.15f);
                    if (m_movesCount > 0 && tempCellList.Count() == 0)
                    {
                        StartCoroutine(LastBombing());
                        yield break;
                    }
                }
                // Reached when the moves run out or the list empties; the new bombs are then
                // detonated by LastBombing.
                StartCoroutine(LastBombing());
            }
            else
            {
                // This finishing sequence is the same as the one used when no chips are eligible:
                // a wait, the flags cleared, m_onComplete set, then MoveEnd.
                yield return new WaitForSeconds(0.5f);
                m_needLastBombing = false;
                MatchThreeLineModel.LastBombing = false;
                m_onComplete = true;
                MoveEnd();
            }
            yield return new WaitForSeconds(0.1f);
        }
        /// <summary>
        /// The win check comes first and returns early. It needs both task counters at zero and
        /// m_onComplete false; it then stops the hint check, disables the match controls, zeroes
        /// m_coinsCount and shows the completion panel. If it does not fire, running out of moves
        /// in Arcade mode loses the level, so a finished goal with m_onComplete already true can
        /// still fall through to the loss check.
        /// </summary>
        private void CheckWinLevel()
        {
            if (m_taskOneCounter == 0)
            {
                Debug.Log("m_onComplete= " + m_onComplete);
                if (m_taskTwoCounter == 0 && !m_onComplete)
                {
                    StopCheckForPotentialMatches();
                    ApplicationContainer.Instance.EventHolder.OnToggleMatchControls(false);
                    m_coinsCount = 0;
                    StartCoroutine(ShowLevelCompletePanel());
                    return;
                }
            }
            if (m_movesCount == 0)
            {
                if (ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == GameMode.Arcade)
                {
                    StopCheckForPotentialMatches();
                    LoseLevel(LocalizationManager.GetTranslation("common/M3_Lose_level"));
                }
            }
        }
        /// <summary>
        /// Items on swapping cells keep their collider state, so only settled items are switched on
        /// or off. The erase-clickable event is raised with the same value even when no collider
        /// was changed.
        /// </summary>
        private void ActivityChangeColiders(bool active)
        {
            foreach (var cell in m_fieldCellsArray)
            {
                if (cell.CellModel.ItemOnCell != null && !cell.IsSwap)
                {
                    cell.CellModel.ItemOnCell.SetCollider(active);
                }
            }
            ApplicationContainer.Instance.EventHolder.OnChangeEraseClickable(active);
        }
        /// <summary>
        /// Adds a score bonus for each move left, using rate V1 for loop indices up to and
        /// including half and rate V2 after that, plus one extra V2 when the count is odd. For
        /// example, 5 moves give half 2, so indices 0 to 2 earn V1 three times, indices 3 and 4
        /// earn V2 twice, and the odd count adds a third V2. With 4 moves the result is 3 V1 and 1
        /// V2.
        /// </summary>
        private void MovesToScore()
        {
            if (m_movesCount > 0)
            {
                int half = m_movesCount / 2;
                for (int i = 0; i < m_movesCount; i++)
                {
                    if (i <= half)
                    {
                        m_score = m_score + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_SCORE_FOR_ONE_MOVE_V1;
                    }
                    else
                    {
                        m_score = m_score + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_SCORE_FOR_ONE_MOVE_V2;
                    }
                }
                if (m_movesCount % 2 > 0)
                {
                    m_score = m_score + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_SCORE_FOR_ONE_MOVE_V2;
                }
            }
        }
        /// <summary>
        /// Every cell, including absent and factory cells, gets its initial connection flag from
        /// CheckFactoryConnect.
        /// </summary>
        private void SetFactoryConnectOnStart()
        {
            foreach (var cell in m_fieldCellsArray)
            {
                cell.SetFactoryConnect(CheckFactoryConnect(cell));
            }
        }
        /// <summary>
        /// Walks upward from the cell's own row to row 0 in the same column and returns at the
        /// first deciding cell type: false for absent or virtual-hold cells, true for a factory.
        /// Other types are passed over, and reaching the top without a factory gives false. For
        /// example, with a factory at row 0 and normal cells at rows 1 and 2, row 2 returns true;
        /// if row 1 becomes Cell_Virtual_Hold, row 2 returns false. The scan includes the starting
        /// cell, so a factory cell reports true for itself.
        /// </summary>
        private bool CheckFactoryConnect(MatchThreeCell cell)
        {
            MatchThreeCellModel model = null;
            for (int i = cell.Row; i >= 0; i--)
            {
                model = m_fieldCellsArray[i, cell.Column].CellModel;
                if (model != null)
                {
                    switch (model.CellType)
                    {
                        case TypeOfCell.Cell_Absent:
                        case TypeOfCell.Cell_Virtual_Hold:
                        case TypeOfCell.Cell_Virtual_Hold_Matching:
                            return false;
                        case TypeOfCell.Cell_Factory:
                            return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Recomputes the flag from the bottom row up to row 1, since the condition i &gt; 0 leaves
        /// row 0 out. Absent and factory cells keep their flags, because their result from
        /// CheckFactoryConnect does not depend on the cells above them.
        /// </summary>
        private void ChangeFactoryConnectOnColumn(int column)
        {
            for (int i = m_levelModel.rowsCount - 1; i > 0; i--)
            {
                MatchThreeCell tempCell = m_fieldCellsArray[i, column];
                if (tempCell.CellModel.CellType != TypeOfCell.Cell_Absent && tempCell.CellModel.CellType != TypeOfCell.Cell_Factory)
                {
                    tempCell.SetFactoryConnect(CheckFactoryConnect(tempCell));
                }
            }
        }
        /// <summary>
        /// The first call only creates the highlight and places it at local (0, 0, 300), ignoring
        /// currentPos and needHide. Later calls either move it back to that spot when needHide is
        /// true or place it at currentPos.
        /// </summary>
        private void ShowHammerHighLight(Vector3 currentPos, bool needHide)
        {
            if (m_hammerHlObject == null)
            {
                m_hammerHlObject = ObjectCreator<SpriteRenderer>.Create(ApplicationContainer.Instance.GlobalConst.HammerHighLightPath, m_itemsParent.transform);
                m_hammerHlObject.transform.localPosition = new Vector3(0, 0, 300);
            }
            else
            {
                if (needHide)
                {
                    m_hammerHlObject.transform.localPosition = new Vector3(0, 0, 300);
                }
                else
                {
                    m_hammerHlObject.transform.localPosition = currentPos;
                }
            }
        }
        /// <summary>
        /// Endless polling coroutine that runs once every 0.01 seconds. The analyzer receives the
        /// cell array once, before the loop starts. Each pass raises the column-analysis event with
        /// the top cell of every column and ignores the returned value.
        /// </summary>
        private IEnumerator AnalyzAll()
        {
            int tempNum = 0;
            m_matchThreeAnalyzer.GetCellsArray(m_fieldCellsArray);
            while (true)
            {
                for (int i = 0; i < m_levelModel.columnsCount; i++)
                {
                    bool tempBool = ApplicationContainer.Instance.EventHolder.OnAnalyzAllCellsInColumn(m_fieldCellsArray[0, i]);
                    tempNum++;
                }
                // tempNum reaches columnsCount after every full pass and is reset here, so this
                // block runs on each pass, even when columnsCount is zero.
                if (tempNum >= m_levelModel.columnsCount)
                {
                    tempNum = 0;
                    // When a factory move has been flagged since the last pass, neither branch
                    // calls MoveEnd. Both branches can fire in the same pass, which calls MoveEnd
                    // twice.
                    if (m_blockedTileDestroyed && !m_moveFromFactory)
                    {
                        m_blockedTileDestroyed = false;
                        MoveEnd();
                    }
                    // m_collapsedSomething is not cleared in this method, so while it stays true
                    // and no factory move is flagged, MoveEnd and the counter reset repeat on
                    // every pass.
                    if (m_collapsedSomething && !m_moveFromFactory)
                    {
                        m_factoryRequestCounter = 0;
                        MoveEnd();
                    }
                    // The factory-move flag lasts for at most one pass unless SetIsFalling sets it
                    // again.
                    m_moveFromFactory = false;
                }
                yield return new WaitForSeconds(0.01f);
            }
        }
        /// <summary>
        /// Sets the factory-move flag that AnalyzAll reads and clears, so true holds back
        /// AnalyzAll's MoveEnd calls for the following pass.
        /// </summary>
        private void SetIsFalling(bool isfalling)
        {
            m_moveFromFactory = isfalling;
        }
        /// <summary>
        /// The guard stops the counter from going below zero when decreases outnumber increases.
        /// </summary>
        private void DecreaseFactoryRequest()
        {
            if (m_factoryRequestCounter > 0)
            {
                m_factoryRequestCounter--;
            }
        }
        private void IncreaseFactoryrequest()
        {
            m_factoryRequestCounter++;
        }
        /// <summary>
        /// Grows a spreading tile such as darkness or slime into one random free cell chosen by the
        /// analyzer. It needs at least one tile of that type already present, because m_tilesArray
        /// is filled for that type first. Each candidate comes paired with a direction vector that
        /// the tile animates along. Adding the tile raises the matching task counter, since the
        /// player now has one more tile to clear.
        /// </summary>
        private void AddTileToRandomCell(MatchThreeElementType tileType, int priority)
        {
            GetTilesArray(tileType);
            if (m_tilesArray.Length > 0)
            {
                List<KeyValuePair<MatchThreeCell, Vector2>> tempCellList = m_matchThreeAnalyzer.CheckPlaceForNewTiles(m_tilesArray, priority);
                if (tileType == MatchThreeElementType.M3_Darkness)
                {
                    // Darkness never spreads onto a cell that holds an anchor item.
                    tempCellList.RemoveAll(t => t.Key.CellModel.ItemOnCell.CurrentMatchThreeType == MatchThreeElementType.M3_Anchor);
                }
                if (tempCellList.Count > 0)
                {
                    int rnd = UnityEngine.Random.Range(0, tempCellList.Count);
                    MatchThreeCell currentCell = tempCellList[rnd].Key;
                    MatchThreeTile tempTile = Instantiate(GetTilePrefab(tileType), m_tilesModesParent.transform).GetComponent<MatchThreeTile>();
                    string currentObjName = Enum.GetName(typeof(MatchThreeElementType), tileType);
                    // The name is the enum name, row and column, so darkness placed at row 3,
                    // column 5 is named "M3_Darkness_3_5".
                    tempTile.name = currentObjName + "_" + currentCell.Row + "_" + currentCell.Column;
                    tempTile.transform.localScale = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_NORMAL_TILE_SCALE;
                    tempTile.CurrentCell = currentCell;
                    tempTile.CurrentMatchThreeType = tileType;
                    switch (tileType)
                    {
                        case MatchThreeElementType.M3_Darkness:
                            // Darkness hides and disables the item it covers and turns the cell
                            // into a virtual hold, which CheckFactoryConnect treats as a blocker.
                            currentCell.CellModel.ItemOnCell.SetCollider(false);
                            (tempTile as TileDarkness).Initialize(GenerateTiledSprites(new Vector2(currentCell.Row, currentCell.Column), "Darkness", tileType, m_levelModel));
                            tempTile.transform.position = currentCell.transform.position + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;
                            CreateTileMoveAnimation(tempTile, tempTile.transform.position, tempCellList[rnd].Value);
                            m_fieldCellsArray[currentCell.Row, currentCell.Column].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Hold_Not_Visible;
                            m_fieldCellsArray[currentCell.Row, currentCell.Column].CellModel.CellType = TypeOfCell.Cell_Virtual_Hold;
                            // This has to run after the cell type change above, so the cells below
                            // in the column lose their factory connection.
                            ChangeFactoryConnectOnColumn(currentCell.Column);
                            break;
                        case MatchThreeElementType.M3_Slim:
                            (tempTile as TileSlime).Initialize(GenerateTiledSprites(new Vector2(currentCell.Row, currentCell.Column), "Slime", tileType, m_levelModel));
                            tempTile.transform.position = currentCell.transform.position + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TILE_POS_UNDER;
                            CreateTileMoveAnimation(tempTile, tempTile.transform.position, tempCellList[rnd].Value);
                            // Slime sits under the item and only changes the item's hold type to
                            // diagonal movement; the cell type and factory connections stay as
                            // they were.
                            m_fieldCellsArray[currentCell.Row, currentCell.Column].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                            break;
                    }
                    // Once the tile is registered on the cell, the same-type neighbours are
                    // rebuilt so their tiled sprites reflect the new tile.
                    currentCell.CellModel.TilesOnCell.Add(tempTile);
                    ReloadTileOnNeighbours(currentCell, tileType);
                    // The else-if means that when both tasks track the same type, only task one is
                    // incremented.
                    if (m_taskOneType == tileType)
                    {
                        m_taskOneCounter = m_taskOneCounter + 1;
                        ApplicationContainer.Instance.EventHolder.OnChangeTaskCounterOnM3(1, m_taskOneCounter);
                    }
                    else if (m_taskTwoType == tileType)
                    {
                        m_taskTwoCounter = m_taskTwoCounter + 1;
                        ApplicationContainer.Instance.EventHolder.OnChangeTaskCounterOnM3(2, m_taskTwoCounter);
                    }
                }
            }
        }
        /// <summary>
        /// Places a tile on each listed cell that has no tiles yet; a cell holding any tile at all
        /// is skipped. Only clouds get sprite setup, positioning and a scale-in animation here.
        /// Each placement lowers the matching task counter but stops at zero, so with a counter of
        /// 1 and two cells, only the first placement decrements it.
        /// </summary>
        private void AddTileToCells(MatchThreeElementType tileType, List<MatchThreeCell> cellsList)
        {
            foreach (var cell in cellsList)
            {
                if (cell.CellModel.TilesOnCell.Count > 0)
                {
                    continue;
                }
                MatchThreeTile tempTile = Instantiate(GetTilePrefab(tileType), m_tilesModesParent.transform).GetComponent<MatchThreeTile>();
                string currentObjName = Enum.GetName(typeof(MatchThreeElementType), tileType);
                tempTile.name = currentObjName + "_" + cell.Row + "_" + cell.Column;
                tempTile.transform.localScale = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_NORMAL_TILE_SCALE;
                tempTile.CurrentCell = cell;
                tempTile.CurrentMatchThreeType = tileType;
                switch (tileType)
                {
                    case MatchThreeElementType.M3_Clouds:
                        (tempTile as TileClouds).Initialize(GenerateTiledSprites(new Vector2(cell.Row, cell.Column), "RaysOfGoodness", tileType, m_levelModel));
                        tempTile.transform.position = cell.transform.position + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TILE_POS_UNDER;
                        CreateTileScaleAnimation(tempTile);
                        break;
                }
                cell.CellModel.TilesOnCell.Add(tempTile);
                ReloadTileOnNeighbours(cell, tileType);
                if (m_taskOneType == tileType && m_taskOneCounter > 0)
                {
                    m_taskOneCounter = m_taskOneCounter - 1;
                    ApplicationContainer.Instance.EventHolder.OnChangeTaskCounterOnM3(1, m_taskOneCounter);
                }
                else if (m_taskTwoType == tileType && m_taskTwoCounter > 0)
                {
                    m_taskTwoCounter = m_taskTwoCounter - 1;
                    ApplicationContainer.Instance.EventHolder.OnChangeTaskCounterOnM3(2, m_taskTwoCounter);
                }
            }
        }
        /// <summary>
        /// Counts tile instances, not cells, so a cell holding two tiles of the type adds two.
        /// </summary>
        private int GetTileCount(MatchThreeElementType tileType)
        {
            int tempNum = 0;
            foreach (var cell in m_fieldCellsArray)
            {
                if (cell.CellModel.TilesOnCell.Count > 0)
                {
                    foreach (var tile in cell.CellModel.TilesOnCell)
                    {
                        if (tile.CurrentMatchThreeType == tileType)
                        {
                            tempNum++;
                        }
                    }
                }
            }
            return tempNum;
        }
        /// <summary>
        /// Checks the eight surrounding cells through the analyzer and rebuilds each same-type
        /// neighbour that it reports. Vector2.up and the top diagonals map to row - 1, and left
        /// maps to column - 1, because rows grow downward in m_fieldCellsArray. needAngles is
        /// passed through, and only the ore branch of ReloadTileOnCell uses it.
        /// </summary>
        private void ReloadTileOnNeighbours(MatchThreeCell cell, MatchThreeElementType tileType, bool needAngles = true)
        {
            if (m_matchThreeAnalyzer.CheckNeighbourForCell(cell.Row, cell.Column, tileType, ApplicationContainer.Instance.GlobalConst.MATCHTHREE_DIAGONAL_TOP_LEFT, m_fieldCellsArray, false, m_levelModel))
            {
                ReloadTileOnCell(m_fieldCellsArray[cell.Row - 1, cell.Column - 1], tileType, needAngles);
            }
            if (m_matchThreeAnalyzer.CheckNeighbourForCell(cell.Row, cell.Column, tileType, ApplicationContainer.Instance.GlobalConst.MATCHTHREE_DIAGONAL_TOP_RIGHT, m_fieldCellsArray, false, m_levelModel))
            {
                ReloadTileOnCell(m_fieldCellsArray[cell.Row - 1, cell.Column + 1], tileType, needAngles);
            }
            if (m_matchThreeAnalyzer.CheckNeighbourForCell(cell.Row, cell.Column, tileType, ApplicationContainer.Instance.GlobalConst.MATCHTHREE_DIAGONAL_BOTTOM_LEFT, m_fieldCellsArray, false, m_levelModel))
            {
                ReloadTileOnCell(m_fieldCellsArray[cell.Row + 1, cell.Column - 1], tileType, needAngles);
            }
            if (m_matchThreeAnalyzer.CheckNeighbourForCell(cell.Row, cell.Column, tileType, ApplicationContainer.Instance.GlobalConst.MATCHTHREE_DIAGONAL_BOTTOM_RIGHT, m_fieldCellsArray, false, m_levelModel))
            {
                ReloadTileOnCell(m_fieldCellsArray[cell.Row + 1, cell.Column + 1], tileType, needAngles);
            }
            if (m_matchThreeAnalyzer.CheckNeighbourForCell(cell.Row, cell.Column, tileType, Vector2.left, m_fieldCellsArray, false, m_levelModel))
            {
                ReloadTileOnCell(m_fieldCellsArray[cell.Row, cell.Column - 1], tileType, needAngles);
            }
            if (m_matchThreeAnalyzer.CheckNeighbourForCell(cell.Row, cell.Column, tileType, Vector2.right, m_fieldCellsArray, false, m_levelModel))
            {
                ReloadTileOnCell(m_fieldCellsArray[cell.Row, cell.Column + 1], tileType, needAngles);
            }
            if (m_matchThreeAnalyzer.CheckNeighbourForCell(cell.Row, cell.Column, tileType, Vector2.up, m_fieldCellsArray, false, m_levelModel))
            {
                ReloadTileOnCell(m_fieldCellsArray[cell.Row - 1, cell.Column], tileType, needAngles);
            }
            if (m_matchThreeAnalyzer.CheckNeighbourForCell(cell.Row, cell.Column, tileType, Vector2.down, m_fieldCellsArray, false, m_levelModel))
            {
                ReloadTileOnCell(m_fieldCellsArray[cell.Row + 1, cell.Column], tileType, needAngles);
            }
        }
        /// <summary>
        /// Rebuilds the tiled sprites of the first matching tile on a cell, and does nothing for
        /// cells that are in action. A tile matches when its type equals tileType, and all ore
        /// levels match each other, so reloading for M3_Rock_Ore_2 also rebuilds an M3_Rock_Ore_1
        /// tile. Old quarter sprites are destroyed before Initialize creates the new ones.
        /// </summary>
        private void ReloadTileOnCell(MatchThreeCell cell, MatchThreeElementType tileType, bool needAngles = true)
        {
            if (cell.CellModel.CellType == TypeOfCell.Cell_In_Action)
            {
                return;
            }
            MatchThreeTile tempTile = null;
            foreach (var tile in cell.CellModel.TilesOnCell)
            {
                if (tile.CurrentMatchThreeType != tileType)
                {
                    // This only fails to skip a tile of a different type when both the requested
                    // type and the tile's own type contain "Rock_Ore".
                    if (!tileType.ToString().Contains("Rock_Ore"))
                    {
                        continue;
                    }
                    else
                    {
                        if (!tile.CurrentMatchThreeType.ToString().Contains("Rock_Ore"))
                        {
                            continue;
                        }
                    }
                }
                tempTile = tile;
                break;
            }
            if (tempTile != null)
            {
                switch (tileType)
                {
                    case MatchThreeElementType.M3_Darkness:
                        (tempTile as TileDarkness).DestroyQuarters();
                        (tempTile as TileDarkness).Initialize(GenerateTiledSprites(new Vector2(cell.Row, cell.Column), "Darkness", tileType, m_levelModel));
                        tempTile.transform.localPosition = cell.transform.localPosition + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;
                        break;
                    case MatchThreeElementType.M3_Slim:
                        (tempTile as TileSlime).DestroyQuarters();
                        (tempTile as TileSlime).Initialize(GenerateTiledSprites(new Vector2(cell.Row, cell.Column), "Slime", tileType, m_levelModel));
                        tempTile.transform.localPosition = cell.transform.localPosition + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TILE_POS_UNDER;
                        break;
                    case MatchThreeElementType.M3_Clouds:
                        (tempTile as TileClouds).DestroyQuarters();
                        (tempTile as TileClouds).Initialize(GenerateTiledSprites(new Vector2(cell.Row, cell.Column), "RaysOfGoodness", tileType, m_levelModel));
                        tempTile.transform.localPosition = cell.transform.localPosition + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TILE_POS_UNDER;
                        break;
                    case MatchThreeElementType.M3_Rock_Ore_1:
                    case MatchThreeElementType.M3_Rock_Ore_2:
                    case MatchThreeElementType.M3_Rock_Ore_3:
                        (tempTile as TileOre).DestroyQuarters();
                        (tempTile as TileOre).Initialize(GenerateTiledSprites(new Vector2(cell.Row, cell.Column), "Ore", tileType, m_levelModel), GetSprite(tileType), false, needAngles);
                        // Unlike the other branches, ore gets a fixed local offset that does not
                        // include the cell's position.
                        tempTile.transform.localPosition = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;
                        break;
                }
            }
        }
        /// <summary>
        /// The tile starts from the neighbouring cell given by the direction, with row + y and
        /// column - x, so a direction of (1, 0) starts it one column to the left. Its depth is set
        /// one unit beyond the target z. endPos is a Vector3 copy, so overwriting the tile's
        /// position here does not change the target it moves back to.
        /// </summary>
        private void CreateTileMoveAnimation(MatchThreeTile tile, Vector3 endPos, Vector2 direction)
        {
            tile.transform.position = m_fieldCellsArray[tile.CurrentCell.Row + (int)direction.y, tile.CurrentCell.Column - (int)direction.x].transform.position;
            tile.transform.position = new Vector3(tile.transform.position.x, tile.transform.position.y, endPos.z + 1);
            tile.MoveToMatchThree(endPos, null, null, 2f, 1f);
        }
        /// <summary>
        /// The tile is flattened to a Y scale of 0.001 with X and Z at 1, then grows back to its
        /// previous scale over 0.2 seconds.
        /// </summary>
        private void CreateTileScaleAnimation(MatchThreeTile tile)
        {
            Vector3 tempVec = tile.transform.localScale;
            tile.transform.localScale = new Vector3(1f, 0.001f, 1f);
            tile.ScaleTo(tempVec, 0.2f);
        }
        /// <summary>
        /// Collects the orthogonal neighbours that are inside the board and not absent, and lets
        /// each react to the match. When the cell was destroyed by a bomb, the list stays empty and
        /// no neighbour is affected.
        /// </summary>
        private void CheckItemNeighbors(MatchThreeCell cell)
        {
            List<MatchThreeCell> neiborList = new List<MatchThreeCell>();
            if (!cell.DestroyWithBomb)
            {
                if (cell.Column != 0)
                {
                    if (m_fieldCellsArray[cell.Row, cell.Column - 1] != null && m_fieldCellsArray[cell.Row, cell.Column - 1].CellModel.CellType != TypeOfCell.Cell_Absent)
                    {
                        neiborList.Add(m_fieldCellsArray[cell.Row, cell.Column - 1]);//left
                    }
                }
                if (cell.Column != m_levelModel.columnsCount - 1)
                {
                    if (m_fieldCellsArray[cell.Row, cell.Column + 1] != null && m_fieldCellsArray[cell.Row, cell.Column + 1].CellModel.CellType != TypeOfCell.Cell_Absent)
                    {
                        neiborList.Add(m_fieldCellsArray[cell.Row, cell.Column + 1]);//rigth
                    }
                }
                if (cell.Row != m_levelModel.rowsCount - 1)
                {
                    if (m_fieldCellsArray[cell.Row + 1, cell.Column] != null && m_fieldCellsArray[cell.Row + 1, cell.Column].CellModel.CellType != TypeOfCell.Cell_Absent)
                    {
                        neiborList.Add(m_fieldCellsArray[cell.Row + 1, cell.Column]);//bottom
                    }
                }
                if (cell.Row != 0)
                {
                    if (m_fieldCellsArray[cell.Row - 1, cell.Column] != null && m_fieldCellsArray[cell.Row - 1, cell.Column].CellModel.CellType != TypeOfCell.Cell_Absent)
                    {
                        neiborList.Add(m_fieldCellsArray[cell.Row - 1, cell.Column]);//top
                    }
                }
            }
            foreach (var cellNeigbors in neiborList)
            {
                ItemNeighborDestroy(cellNeigbors);
            }
        }
        /// <summary>
        /// Only items flagged IsDestroyByNeighbour are matched; other neighbours are left as they
        /// are.
        /// </summary>
        private void ItemNeighborDestroy(MatchThreeCell cell)
        {
            if (cell.CellModel.ItemOnCell.IsDestroyByNeighbour)
            {
                ItemMatch(cell.CellModel.ItemOnCell);
            }
        }
        /// <summary>
        /// The effect is parented to the cell, placed at the over-tile offset and destroyed after 2
        /// seconds, so callers do not need to clean it up.
        /// </summary>
        private void CreateDestroyAnimation(string path, MatchThreeCell currentCell)
        {
            GameObject temp = ObjectCreator<GameObject>.CreateGameObject(path, currentCell.transform);
            temp.transform.position = currentCell.transform.position + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;
            Destroy(temp, 2f);
        }
        #endregion
    }
}
