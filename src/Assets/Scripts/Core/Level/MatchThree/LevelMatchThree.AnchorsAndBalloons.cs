/*
 * Runs the anchor and balloon mechanics of a match-three board held in m_fieldCellsArray, along
 * with a few win, lose and lookup helpers. At the end of a move, AddAnchorWhenMoveEnd turns a
 * random chip next to a factory cell into an anchor, acting only on every other call.
 * BalloonsMoveEndAction lifts each live balloon one row toward row 0 through BalloonMoveUp, or
 * sends it off through BalloonFlyAway when nothing playable is left above it. CheckAddNewBalloon
 * turns a chip at or beside a balloon factory into a new balloon through AddNewBalloon.
 * MatchThreeLineModel.AllBalloonsOnField, _balloonsMoving and the cells' CellType and IsSwap flags
 * are the shared state: cells are marked busy and colliders are disabled while a tween runs, then
 * restored in its completion callback, which also runs SwapCollapse.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Random = System.Random;

namespace Assets.Scripts.Core.Level.MatchThree
{
    public partial class LevelMatchThree : LevelBase
    {
        #region Managers

        #endregion

        #region Properties/Components/GLoabal setting
        
        #endregion
        
        #region Level Settings


        /// <summary>
        /// Maps an element type to its frame in the morphing sprite sheet. x moves by one fixed
        /// step per column, as the trailing indices show, and y picks the row. Chips, the anchor,
        /// the freak and the add-move item share one row, and the balloons use another. Any other
        /// type yields (-1, -1), the same value the balloon code writes into
        /// MorphingRenderer.offset when it clears a balloon's look.
        /// </summary>
        private Vector2 SetOffset(MatchThreeElementType currentType)
        {
            switch (currentType)
            {
                case MatchThreeElementType.M3_Chip_White:
                    return new Vector2(0f, 0.8333333f);//0
                case MatchThreeElementType.M3_Chip_Blue:
                    return new Vector2(0.05882353f, 0.8333333f); //1
                case MatchThreeElementType.M3_Chip_Red:
                    return new Vector2(0.11764706f, 0.8333333f); //2
                case MatchThreeElementType.M3_Chip_Green:
                    return new Vector2(0.1764706f, 0.8333333f); //3
                case MatchThreeElementType.M3_Chip_Purple:
                    return new Vector2(0.23529412f, 0.8333333f); //4
                case MatchThreeElementType.M3_Chip_Yellow:
                    return new Vector2(0.29411766f, 0.8333333f);//5
                case MatchThreeElementType.M3_Anchor:
                    return new Vector2(0.3529412f, 0.8333333f);//6
                case MatchThreeElementType.M3_Freak:
                    return new Vector2(0.4117647f, 0.8333333f);//7
                case MatchThreeElementType.M3_ItemAddMove:
                    return new Vector2(0.47058824f, 0.8333333f);//8
                
                case MatchThreeElementType.M3_Balloon_White:
                    return new Vector2(0f, 0.6666667f);
                case MatchThreeElementType.M3_Balloon_Blue:
                    return new Vector2(0.05882353f, 0.6666667f);
                case MatchThreeElementType.M3_Balloon_Red:
                    return new Vector2(0.11764706f, 0.6666667f);
                case MatchThreeElementType.M3_Balloon_Green:
                    return new Vector2(0.1764706f, 0.6666667f);
                case MatchThreeElementType.M3_Balloon_Purple:
                    return new Vector2(0.23529412f, 0.6666667f);
                case MatchThreeElementType.M3_Balloon_Yellow:
                    return new Vector2(0.29411766f, 0.6666667f);
            }

            return new Vector2(-1, -1);
        }

        #region WinLose
        
        /// <summary>
        /// Shows the localized lose text first and counts the loss on MatchThreeLineModel only in
        /// story mode. It raises the post-lose event last, after the count has been updated.
        /// </summary>
        private void OnLoseLevel()
        {
            LoseLevel(LocalizationManager.GetTranslation("common/M3_Lose_level"));
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == GameMode.STORY)
            {
                MatchThreeLineModel.LoseLevelCount++;
            }
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLevelLosePostAction();
        }

        /// <summary>
        /// Grants the fixed number of extra moves taken from the global constants. Nothing here
        /// checks or charges for a purchase.
        /// </summary>
        private void OnRestoreMoves()
        {
            IncreaseMove(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_BUY_ADDITIONAL_MOVES);
        }
        
        /// <summary>
        /// Adds coins to m_coinsCount only once every goal is complete, unless the caller forces it
        /// with needToCalculate. Otherwise the coins are dropped, not deferred. Example: with goals
        /// still open, CalculateCoinsCount(5) leaves the total unchanged, while
        /// CalculateCoinsCount(5, true) adds 5.
        /// </summary>
        private void CalculateCoinsCount(int coins, bool needToCalculate = false)
        {
            if (MatchThreeLineModel.IsAllGoalsComplete || needToCalculate)
            {
                m_coinsCount += coins;
            }
        }
        
        /// <summary>
        /// Delegates straight to CheckWinLevel without setting any state of its own.
        /// </summary>
        private void ConsoleWinLevel()
        {
            CheckWinLevel();
        }

        #endregion

        #endregion

        #region Initializing

        /// <summary>
        /// Looks the icon up by exact sprite name in m_generatorIcons. List.Find returns null when
        /// no sprite matches, so callers get no sprite rather than an exception.
        /// </summary>
        private Sprite GetGeneratorSprite(string generatorIcon)
        {
            return m_generatorIcons.Find(t => t.name == generatorIcon);
        }
        #endregion

        #region Game Logick

        #region Anchors

        /// <summary>
        /// _movesToAnotherAnchor works as a small state machine. 0 means try to spawn an anchor
        /// now, 1 means skip this call and reset to 0, and any other value (set to -1 once
        /// _anchorsForBorn runs out) means stop. Example: with _anchorsForBorn = 2, call one spawns
        /// (1 left, state 1), call two resets to 0, call three spawns (0 left, state -1), and later
        /// calls do nothing.
        /// </summary>
        private void AddAnchorWhenMoveEnd()
        {
            if (_movesToAnotherAnchor == 0)
            {
                // The candidates are the cells one row past each factory (Row + 1) that hold an
                // item whose type name contains Chip.
                List<MatchThreeCell> tempCells = new List<MatchThreeCell>();
                foreach (var TEMPcell in MatchThreeLineModel.AllFactorysOnField)
                {
                    bool isCloseCell = false;
                    bool itemExist = m_fieldCellsArray[TEMPcell.Row + 1, TEMPcell.Column].CellModel.ItemOnCell != null;
                    bool isChip = m_fieldCellsArray[TEMPcell.Row + 1, TEMPcell.Column].CellModel.ItemOnCell.CurrentMatchThreeType
                        .ToString().Contains("Chip");
                    bool isTileExist = m_fieldCellsArray[TEMPcell.Row+ 1, TEMPcell.Column].CellModel.TilesOnCell.Count > 0;
                    // When that neighbour has tiles, any tile of priority 200 or more on the
                    // factory cell itself marks the spot as closed and excludes it.
                    if (itemExist && isChip && isTileExist)
                    {
                        foreach (var TEMPTile in TEMPcell.CellModel.TilesOnCell)
                        {
                            if (TEMPTile.Priority >= 200)
                            {
                                isCloseCell = true;
                                break;
                            }
                        }
                    }

                    if (!isCloseCell && itemExist && isChip)
                    {
                        tempCells.Add(m_fieldCellsArray[TEMPcell.Row + 1, TEMPcell.Column]);
                    }
                }

                if (tempCells.Count > 0)
                {
                    // Picks one candidate uniformly and turns its chip into an anchor in place. It
                    // drops the chip's color, clears its normal sprite and points the morphing
                    // renderer at the anchor frame, then calls InitAnchor.
                    Random rand = new Random();
                    int rnd = rand.Next(tempCells.Count);
                    var tempCell = m_fieldCellsArray[tempCells[rnd].Row, tempCells[rnd].Column];
                    tempCell.CellModel.ItemOnCell.IsItemColor = MatchItemColor.NONE;
                    tempCell.CellModel.ItemOnCell.m_spriteRenderer.sprite = null;
                    tempCell.CellModel.ItemOnCell.MorphingRenderer.offset = SetOffset(MatchThreeElementType.M3_Anchor);
                    tempCell.CellModel.ItemOnCell.InitAnchor();
                    _anchorsForBorn--;
                }
                else
                {
                    // With no candidate the state stays 0, so the spawn is retried on the next
                    // call and _anchorsForBorn is not spent.
                    return;
                }

                int countAnchorItems = 0;
                if (m_taskOneType == MatchThreeElementType.M3_Anchor)
                {
                    countAnchorItems = m_taskOneCounter;
                }
                else if (m_taskTwoType == MatchThreeElementType.M3_Anchor)
                {
                    countAnchorItems = m_taskTwoCounter;
                }

                // Schedules the one-call gap before the next anchor, or turns spawning off when no
                // anchors remain.
                if (_anchorsForBorn > 0)
                {
                    _movesToAnotherAnchor = 1;
                }
                else
                {
                    _movesToAnotherAnchor = -1;
                }
                
            }
            else if(_movesToAnotherAnchor == 1)
            {
                // A gap call only re-arms spawning, so no anchor appears on this call.
                _movesToAnotherAnchor = 0;
                return;
            }
            else
            {
                return;
            }
        }
        
        #endregion

        #region Balloons

        /// <summary>
        /// Makes one pass over every live balloon and returns true if at least one started a move
        /// up. A balloon with no playable cell anywhere above it in its column flies away.
        /// Otherwise it moves one row toward row 0, but only when the next cell is free and
        /// m_eraseMove is off. Because the move needs row &gt; 1, a balloon never enters row 0 on
        /// this path; from row 1 it can only fly away.
        /// </summary>
        private bool BalloonsMoveEndAction()
        {
            bool balloonsNeedToMove = false;
            for (int i = 0; i < MatchThreeLineModel.AllBalloonsOnField.Count; i++)
            {
                var balloon = MatchThreeLineModel.AllBalloonsOnField[i];

                int balloonRow = balloon.CurrentCell.Row;
                int balloonColumn = balloon.CurrentCell.Column;
               
                // The implicit bool check skips destroyed items, and IsExist skips balloons
                // already sent off.
                if (balloon && balloon.IsExist)
                {
                    if (balloonRow > 0 && CheckForLastCellOnRow(balloon))
                    {
                        // IsExist is cleared before the fly-away starts, so the RemoveAll below
                        // drops the balloon from AllBalloonsOnField at once. _balloonsMoving keeps
                        // tracking it until the animation ends.
                        balloon.IsExist = false;
                        BalloonFlyAway(balloon);
                    }
                    else if (balloonRow > 1 && BalloonCanMoveUp(balloon) && !m_eraseMove)
                    {
                        _balloonsStartMove = true;

                        // The move model records the destination's bomb and rainbow and the
                        // source's balloon object. The completion callback in BalloonMoveUp then
                        // hands them to the right cells after the swap.
                        MatchThreeMoveModel TEMPMoveModel = new MatchThreeMoveModel();

                        TEMPMoveModel.ItemToMove = balloon;
                        TEMPMoveModel.StartCell = balloon.CurrentCell;
                        TEMPMoveModel.EndCell = m_fieldCellsArray[balloonRow - 1, balloonColumn];
                        TEMPMoveModel.BombOnCell = m_fieldCellsArray[balloonRow - 1, balloonColumn].CellModel.BombOnCell;
                        TEMPMoveModel.RainbowOnCell =
                            m_fieldCellsArray[balloonRow - 1, balloonColumn].CellModel.RainbowOnCell;
                        TEMPMoveModel.BalloonOnCell =
                            m_fieldCellsArray[balloonRow, balloonColumn].CellModel.BalloonOnCell;

                        balloonsNeedToMove = true;
                        BalloonMoveUp(TEMPMoveModel);
                    }
                }
            }

            // Removal waits until after the loop, because removing inside it would shift the
            // indices being walked.
            MatchThreeLineModel.AllBalloonsOnField.RemoveAll(t => !t.IsExist);

            return balloonsNeedToMove;
        }

        /// <summary>
        /// Swaps the balloon with the item in the cell above through SwapMove. Both cells are
        /// marked Cell_In_Action and IsSwap, and their colliders are disabled for the tween;
        /// BalloonCanMoveUp reads IsSwap to refuse a cell mid-swap. The balloon directly below the
        /// start cell is captured before the move. When this move finishes, that balloon follows
        /// into the vacated cell, so a stacked column moves as a chain of callbacks rather than in
        /// one pass.
        /// </summary>
        private void BalloonMoveUp(MatchThreeMoveModel moveModel, bool isLastBalloon=false)
        {
            MatchThreeCell tempCell = CheckNeighborBalloons(moveModel.StartCell);

            moveModel.StartCell.CellModel.CellType = TypeOfCell.Cell_In_Action;
            moveModel.EndCell.CellModel.CellType = TypeOfCell.Cell_In_Action;

            moveModel.StartCell.IsSwap = true;
            moveModel.EndCell.IsSwap = true;

            moveModel.EndCell.CellModel.ItemOnCell.IsActive = false;
            
            moveModel.ItemToMove.SetCollider(false);
            moveModel.EndCell.CellModel.ItemOnCell.SetCollider(false);

            // _balloonsMoving holds the balloons whose tweens are still running; the callback
            // removes the entry again.
            _balloonsMoving.Add(moveModel.ItemToMove);
            
            moveModel.ItemToMove.IsBalloonMoveEnd = false;

            moveModel.ItemToMove.SwapMove(moveModel.ItemToMove, moveModel.EndCell.CellModel.ItemOnCell, 
                () =>
                {
                    // The swap event fires first, then the cells are restored and the extras are
                    // moved. The start cell takes the destination's recorded bomb and rainbow, and
                    // the balloon object goes to the end cell and is cleared from the start cell.
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnSwapTwoCells(moveModel.StartCell,
                        moveModel.EndCell);

                    moveModel.StartCell.CellModel.CellType = TypeOfCell.Cell_Full;
                    moveModel.EndCell.CellModel.CellType = TypeOfCell.Cell_Full;

                    moveModel.StartCell.CellModel.BombOnCell = moveModel.BombOnCell;
                    moveModel.StartCell.CellModel.RainbowOnCell = moveModel.RainbowOnCell;

                    moveModel.EndCell.CellModel.BalloonOnCell = moveModel.BalloonOnCell;

                    moveModel.StartCell.CellModel.BalloonOnCell = null;

                    moveModel.StartCell.IsSwap = false;
                    moveModel.EndCell.IsSwap = false;

                    Debug.Log("FINISH= " + moveModel.ItemToMove.name);
                    moveModel.ItemToMove.IsBalloonMoveEnd = true;
                    _balloonsMoving.Remove(moveModel.EndCell.CellModel.ItemOnCell);
                    
                    moveModel.StartCell.CellModel.ItemOnCell.SetCollider(true);
                    moveModel.EndCell.CellModel.ItemOnCell.SetCollider(true);

                    MatchThreeCell TEMPneighborCell = tempCell;
                    MatchThreeCell TEMPcheckingCell = moveModel.StartCell;
                    
                    
                    
                    // Chains the balloon found below into the cell just vacated, but only if that
                    // balloon's cell is Cell_Full at this point. Example: with balloons at rows 5
                    // and 6 of a column, the one at 5 moves to 4, and on completion the one at 6
                    // moves to 5. The balloon at 6 had been held back in BalloonsMoveEndAction
                    // because the cell above it held a balloon.
                    if (tempCell != null && TEMPneighborCell.CellModel.CellType == TypeOfCell.Cell_Full)
                    {
                        MatchThreeMoveModel TEMPMoveModel = new MatchThreeMoveModel();

                        TEMPMoveModel.ItemToMove = tempCell.CellModel.ItemOnCell;
                        TEMPMoveModel.StartCell = tempCell;
                        TEMPMoveModel.EndCell = moveModel.StartCell;
                        TEMPMoveModel.BombOnCell = moveModel.StartCell.CellModel.BombOnCell;
                        TEMPMoveModel.RainbowOnCell = moveModel.StartCell.CellModel.RainbowOnCell;
                        TEMPMoveModel.BalloonOnCell = TEMPneighborCell.CellModel.BalloonOnCell;
                        
                        
                        BalloonMoveUp(TEMPMoveModel);
                    }
                    else
                    {
                        // Without a chained move, _balloonsEndMove is raised only when every
                        // balloon on the field reports IsBalloonMoveEnd. Balloons that could not
                        // move set that flag in BalloonCanMoveUp, so they do not hold this up.
                        bool endMove = true;
                        foreach (var balloon in MatchThreeLineModel.AllBalloonsOnField)
                        {
                            if (!balloon.IsBalloonMoveEnd)
                            {
                                endMove = false;
                                break;
                            }
                        }

                        if (endMove)
                        {
                            _balloonsEndMove = true;
                        }
                    }
                    // Runs after either branch, so the collapse for this pair happens even while a
                    // chained balloon move is still in progress.
                    SwapCollapse(moveModel.EndCell, moveModel.StartCell, true, true);
                    
                }, 2, 1);
        }

        /// <summary>
        /// Scans the cells above the item in its column, from Row - 1 down to 0. It returns false
        /// as soon as one cell is of a playable type (empty, full, in action, virtual hold or ore),
        /// so true means only other cell types remain above. For an item in row 0 the loop does not
        /// run and the result is true.
        /// </summary>
        private bool CheckForLastCellOnRow(MatchThreeItem matchThreeItem)
        {
            for (int i = matchThreeItem.CurrentCell.Row - 1; i >= 0; i--)
            {
                switch (m_fieldCellsArray[i, matchThreeItem.CurrentCell.Column].CellModel.CellType)
                {
                    case TypeOfCell.Cell_Emty:
                    case TypeOfCell.Cell_In_Action:
                    case TypeOfCell.Cell_Full:
                    case TypeOfCell.Cell_Virtual_Hold:
                    case TypeOfCell.Cell_Virtual_Hold_Matching:
                    case TypeOfCell.Cell_Ore:
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the cell one row up (Row - 1), so the caller must ensure Row &gt;= 1. The move is
        /// allowed only into an empty or full cell whose item is not a balloon and which is not
        /// mid-swap. Every refusal also sets IsBalloonMoveEnd, so the end-of-move check in
        /// BalloonMoveUp does not wait for this balloon.
        /// </summary>
        private bool BalloonCanMoveUp(MatchThreeItem matchThreeItem)
        {
            MatchThreeCell TEMPnextCell = m_fieldCellsArray[matchThreeItem.CurrentCell.Row - 1, matchThreeItem.CurrentCell.Column];
            switch (TEMPnextCell.CellModel.CellType)
            {
                case TypeOfCell.Cell_Emty:
                case TypeOfCell.Cell_Full:
                    
                    if (TEMPnextCell.CellModel.ItemOnCell.CurrentMatchThreeType.ToString().Contains("Balloon"))
                    {
                        matchThreeItem.IsBalloonMoveEnd = true;
                        return false;
                    }
                    if (TEMPnextCell.IsSwap)
                    {
                        matchThreeItem.IsBalloonMoveEnd = true;
                        return false;
                    }

                    
                    return true;
                default:
                    matchThreeItem.IsBalloonMoveEnd = true;
                    return false;
            }
        }

        /// <summary>
        /// Returns the cell one row below (Row + 1) when it has an item whose type name contains
        /// Balloon, otherwise null. BalloonMoveUp uses it to find the next balloon in a stack.
        /// </summary>
        private MatchThreeCell CheckNeighborBalloons(MatchThreeCell matchThreeCell)
        {
            if(matchThreeCell.Row >= m_levelModel.ModelForMatchTree.RowsCount)
                return null;
            
            if (m_fieldCellsArray[matchThreeCell.Row + 1, matchThreeCell.Column].CellModel.ItemOnCell)
            {
                if (m_fieldCellsArray[matchThreeCell.Row + 1, matchThreeCell.Column].CellModel.ItemOnCell
                    .CurrentMatchThreeType.ToString().Contains("Balloon"))
                {
                    return m_fieldCellsArray[matchThreeCell.Row + 1, matchThreeCell.Column];
                }
            }

            return null;
        }

        /// <summary>
        /// Places at most one new balloon per call. It first draws from balloon factory cells that
        /// pass CheckItemForBalloons. Only if none qualifies does it fall back to the factories'
        /// neighbours in the same row, checking one side at the edge columns and both sides
        /// elsewhere. A neighbour shared by two factories is added twice, so it is twice as likely
        /// to be drawn. The chosen cell is then passed to SwapCollapse.
        /// </summary>
        private void CheckAddNewBalloon()
        {
            List<MatchThreeCell> tempCells = new List<MatchThreeCell>();

            foreach (var balloonsCell in MatchThreeLineModel.AllBalloonsFactoryOnField)
            {
                if (CheckItemForBalloons(balloonsCell))
                {
                    tempCells.Add(balloonsCell);
                }
            }

            if (tempCells.Count > 0)
            {
                MatchThreeCell cell = AddNewBalloon(tempCells);
                SwapCollapse(cell, null, false, true);
            }
            else
            {
                foreach (var balloonsCell in MatchThreeLineModel.AllBalloonsFactoryOnField)
                {
                    if (balloonsCell.Column == 0)
                    {
                        if (CheckItemForBalloons(m_fieldCellsArray[balloonsCell.Row, balloonsCell.Column + 1]))
                        {
                            tempCells.Add(m_fieldCellsArray[balloonsCell.Row, balloonsCell.Column + 1]);
                        }
                    }
                    else if (balloonsCell.Column == m_levelModel.ModelForMatchTree.ColumnsCount - 1)
                    {
                        if (CheckItemForBalloons(m_fieldCellsArray[balloonsCell.Row, balloonsCell.Column - 1]))
                        {
                            tempCells.Add(m_fieldCellsArray[balloonsCell.Row, balloonsCell.Column - 1]);
                        }
                    }
                    else
                    {
                        if (CheckItemForBalloons(m_fieldCellsArray[balloonsCell.Row, balloonsCell.Column + 1]))
                        {
                            tempCells.Add(m_fieldCellsArray[balloonsCell.Row, balloonsCell.Column + 1]);
                        }
                        if (CheckItemForBalloons(m_fieldCellsArray[balloonsCell.Row, balloonsCell.Column - 1]))
                        {
                            tempCells.Add(m_fieldCellsArray[balloonsCell.Row, balloonsCell.Column - 1]);
                        }
                    }
                }
                if (tempCells.Count > 0)
                {
                    MatchThreeCell cell = AddNewBalloon(tempCells);
                    SwapCollapse(cell, null, false, true);
                }
            }
        }

        /// <summary>
        /// A cell can host a new balloon only when it is Cell_Full, has no ice, and its item's type
        /// name contains Chip, which rules out balloon types.
        /// </summary>
        private bool CheckItemForBalloons(MatchThreeCell matchThreeCell)
        {
            if (matchThreeCell.CellModel.CellType == TypeOfCell.Cell_Full && matchThreeCell.CellModel.IceOnCell == null)
            {
                if (matchThreeCell.CellModel.ItemOnCell.CurrentMatchThreeType.ToString().Contains("Chip"))
                {
                    return true;
                }
                
            }
            return false;
        }

        /// <summary>
        /// Turns the item on a randomly chosen candidate into a balloon in place and returns that
        /// cell. Balloon types are drawn from MATCHTHREE_BALLOONS_TYPES until a type's enum value
        /// minus 100 is one of the level's colors. The item color is the MatchItemColor whose value
        /// is the drawn list index plus one, so the list order must line up with that enum.
        /// Example: index 2 gives the MatchItemColor with value 3.
        /// </summary>
        private MatchThreeCell AddNewBalloon(List<MatchThreeCell> matchThreeCells)
        {
            Random r = new Random();
            int rnd = r.Next(matchThreeCells.Count);
            MatchThreeItem item = matchThreeCells[rnd].CellModel.ItemOnCell;
            MatchThreeElementType TEMPType = MatchThreeElementType.M3_None;
            int rndType = 0;
            
            int TEMPColor = 0;
            // With more than three level colors, the whole draw repeats until BalloonNaighborColor
            // finds no neighbour of the same color. The item is updated on every try, and the loop
            // ends only when some allowed color passes. With three or fewer colors, the first
            // allowed color is kept without the neighbour check.
            if (m_levelModel.ModelForMatchTree.LevelColors.Count > 3)
            {
                MatchItemColor TEMPitemColor = MatchItemColor.NONE;
                do
                {
                    rndType = 0;
                    TEMPColor = 0;

                    while (!m_levelModel.ModelForMatchTree.LevelColors.Contains(TEMPColor - 100))
                    {
                        rndType = r.Next(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_BALLOONS_TYPES.Count);
                        TEMPType = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_BALLOONS_TYPES[rndType];
                        TEMPColor = (int)TEMPType;
                    }

                    // Sets the morphing offset to (-1, -1), the same value SetOffset returns for
                    // unmapped types.
                    item.MorphingRenderer.offset = new Vector2(-1, -1);
                    string TEMPRndType = Enum.GetName(typeof(MatchItemColor), (rndType + 1));
                    MatchItemColor TEMPrndType = MatchItemColor.NONE;
                    TEMPrndType = (MatchItemColor) Enum.Parse(typeof(MatchItemColor), TEMPRndType);
                    item.CurrentMatchThreeType = TEMPType;
                    item.IsItemColor = TEMPrndType;

                    TEMPitemColor = TEMPrndType;
                } while (!BalloonNaighborColor(matchThreeCells[rnd], TEMPitemColor));
                
                
                // Marks the new balloon as not yet settled, adds it to AllBalloonsOnField and
                // creates its object.
                item.IsBalloonMoveEnd = false;
                MatchThreeLineModel.AddToAllBalloonsOnField(item);
                    
                MatchThreeLineModel.CreateBalloonsObject(item.CurrentMatchThreeType, item);
                
            }
            else
            {

                while(!m_levelModel.ModelForMatchTree.LevelColors.Contains(TEMPColor - 100))
                {
                    rndType = r.Next(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_BALLOONS_TYPES.Count);
                    TEMPType = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_BALLOONS_TYPES[rndType];
                    TEMPColor = (int)TEMPType;
                }

                item.MorphingRenderer.offset = new Vector2(-1, -1);
                string TEMPRndType = Enum.GetName(typeof(MatchItemColor), (rndType + 1));
                MatchItemColor TEMPrndType = MatchItemColor.NONE;
                TEMPrndType =(MatchItemColor)Enum.Parse(typeof(MatchItemColor),TEMPRndType);
                item.CurrentMatchThreeType = TEMPType;
                item.IsItemColor = TEMPrndType;
                item.IsBalloonMoveEnd = false;
                MatchThreeLineModel.AddToAllBalloonsOnField(item);
                    
                MatchThreeLineModel.CreateBalloonsObject(item.CurrentMatchThreeType, item);
                
            }

            return matchThreeCells[rnd];
        }

        /// <summary>
        /// Returns false when a checked neighbour already has the given color, which makes
        /// AddNewBalloon re-roll. Column 0 checks the right cell and the cell above (Row - 1), the
        /// last column checks the left cell and the cell above, and middle columns check right,
        /// left and above. Cells below are never checked. At the edge columns, the cell above is
        /// checked only when the side neighbour exists and holds an item. Example: in column 0 with
        /// a red item to the right, red returns false.
        /// </summary>
        private bool BalloonNaighborColor(MatchThreeCell matchThreeCell, MatchItemColor matchItemColor)
        {
            bool add = true;
            if (matchThreeCell.Column == 0 &&
                m_fieldCellsArray[matchThreeCell.Row, matchThreeCell.Column + 1] != null &&
                m_fieldCellsArray[matchThreeCell.Row, matchThreeCell.Column + 1].CellModel.ItemOnCell != null)
            {
                if (m_fieldCellsArray[matchThreeCell.Row, matchThreeCell.Column + 1].CellModel.ItemOnCell.IsItemColor == matchItemColor 
                    || (matchThreeCell.Row > 0 && m_fieldCellsArray[matchThreeCell.Row - 1, matchThreeCell.Column] != null &&
                        m_fieldCellsArray[matchThreeCell.Row - 1, matchThreeCell.Column].CellModel.ItemOnCell != null &&
                        m_fieldCellsArray[matchThreeCell.Row - 1, matchThreeCell.Column].CellModel.ItemOnCell.IsItemColor == matchItemColor))
                {
                    // Assigning to add has no further effect, since each of these lines returns
                    // false straight away.
                    return add = false;
                }
            }

            if (matchThreeCell.Column == m_levelModel.ModelForMatchTree.ColumnsCount -1 &&
                m_fieldCellsArray[matchThreeCell.Row, matchThreeCell.Column - 1] != null &&
                m_fieldCellsArray[matchThreeCell.Row, matchThreeCell.Column - 1].CellModel.ItemOnCell != null)
            {
                if (m_fieldCellsArray[matchThreeCell.Row, matchThreeCell.Column - 1].CellModel.ItemOnCell.IsItemColor == matchItemColor 
                    || (matchThreeCell.Row > 0 && m_fieldCellsArray[matchThreeCell.Row - 1, matchThreeCell.Column] != null &&
                        m_fieldCellsArray[matchThreeCell.Row - 1, matchThreeCell.Column].CellModel.ItemOnCell != null &&
                        m_fieldCellsArray[matchThreeCell.Row - 1 , matchThreeCell.Column].CellModel.ItemOnCell.IsItemColor == matchItemColor))
                {
                    return add = false;
                }
            }

            if (matchThreeCell.Column > 0 && matchThreeCell.Column < m_levelModel.ModelForMatchTree.ColumnsCount -1)
            {
                if (m_fieldCellsArray[matchThreeCell.Row, matchThreeCell.Column + 1] != null &&
                    m_fieldCellsArray[matchThreeCell.Row, matchThreeCell.Column + 1].CellModel.ItemOnCell != null &&
                    m_fieldCellsArray[matchThreeCell.Row, matchThreeCell.Column + 1].CellModel.ItemOnCell.IsItemColor == matchItemColor)
                {
                    return add = false;
                }
                else if (m_fieldCellsArray[matchThreeCell.Row, matchThreeCell.Column - 1] != null &&
                         m_fieldCellsArray[matchThreeCell.Row, matchThreeCell.Column - 1].CellModel.ItemOnCell != null &&
                         m_fieldCellsArray[matchThreeCell.Row, matchThreeCell.Column - 1].CellModel.ItemOnCell.IsItemColor == matchItemColor)
                {
                    return add = false;
                }
                else if (m_fieldCellsArray[matchThreeCell.Row - 1, matchThreeCell.Column] != null &&
                         m_fieldCellsArray[matchThreeCell.Row - 1, matchThreeCell.Column].CellModel.ItemOnCell != null &&
                         m_fieldCellsArray[matchThreeCell.Row - 1, matchThreeCell.Column].CellModel.ItemOnCell.IsItemColor == matchItemColor)
                {
                    return add = false;
                }
            }

            return add;
        }
        
        /// <summary>
        /// Sends off a balloon with no playable cell above it. It fades while moving one world unit
        /// up, with its cell flagged IsSwap and the item kept in _balloonsMoving for the duration.
        /// On completion the cell becomes Cell_Emty, the item is made fully transparent and its
        /// morph offset is cleared. The callback also sets m_collapsedSomething, calls
        /// SetMoveStart(true) and destroys the balloon object on the cell, but does not destroy the
        /// item object itself.
        /// </summary>
        private void BalloonFlyAway(MatchThreeItem matchThreeItem)
        {
            _balloonsMoving.Add(matchThreeItem);
            
            Vector3 currPos = matchThreeItem.transform.position;
            
            matchThreeItem.FadeIn(3, null);
            matchThreeItem.CurrentCell.IsSwap = true;
            
            matchThreeItem.MoveToMatchThree(currPos + new Vector3(0,1,0),
                null, (t) =>
                {
                    matchThreeItem.CurrentCell.IsSwap = false;
                    m_collapsedSomething = true;

                    SetMoveStart(true);

                    matchThreeItem.CurrentCell.CellModel.CellType = TypeOfCell.Cell_Emty;
                    
                    matchThreeItem.m_spriteRenderer.color = new Color(matchThreeItem.m_spriteRenderer.color.r,matchThreeItem.m_spriteRenderer.color.g, matchThreeItem.m_spriteRenderer.color.b, 0); 
                    
                    matchThreeItem.MorphingRenderer.offset = new Vector2(-1,-1);
                    _balloonsMoving.Remove(matchThreeItem);
                    Destroy(matchThreeItem.CurrentCell.CellModel.BalloonOnCell);
                }, 3, 1);
        }

        #endregion

        /// <summary>
        /// Returns true if any orthogonal neighbour passes CheckNeighborsForLeftSideBlocks,
        /// checking each side only within its own bounds. The cell below is checked only for rows 1
        /// to RowsCount - 2, and the cell above only from row 2 on. So row 0 is never examined as a
        /// neighbour, and a cell in row 0 checks only its sides.
        /// </summary>
        bool CheckNeighborsForAllBlocks(MatchThreeCell matchThreeCell)
        {
            if (matchThreeCell.Row >= 1 && matchThreeCell.Row < m_levelModel.ModelForMatchTree.RowsCount - 1 && CheckNeighborsForLeftSideBlocks(m_fieldCellsArray[matchThreeCell.Row + 1, matchThreeCell.Column]))
            {
                return true;
            }
            if (matchThreeCell.Row > 1 && matchThreeCell.Row <= m_levelModel.ModelForMatchTree.RowsCount - 1 && CheckNeighborsForLeftSideBlocks(m_fieldCellsArray[matchThreeCell.Row - 1, matchThreeCell.Column]))
            {
                return true;
            }
            if (matchThreeCell.Column >= 0 && matchThreeCell.Column < m_levelModel.ModelForMatchTree.ColumnsCount - 1 && CheckNeighborsForLeftSideBlocks(m_fieldCellsArray[matchThreeCell.Row, matchThreeCell.Column + 1]))
            {
                return true;
            }
            if (matchThreeCell.Column > 0 && matchThreeCell.Column <= m_levelModel.ModelForMatchTree.ColumnsCount - 1 && CheckNeighborsForLeftSideBlocks(m_fieldCellsArray[matchThreeCell.Row, matchThreeCell.Column - 1]))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the same test as CheckItemForBalloons without the chip check: the cell must be
        /// full and have no ice.
        /// </summary>
        bool CheckNeighborsForLeftSideBlocks(MatchThreeCell matchThreeCell)
        {
            if (matchThreeCell.CellModel.CellType == TypeOfCell.Cell_Full && matchThreeCell.CellModel.IceOnCell == null)
            {
                return true;
            }
            return false;
        }
        
        #endregion
    }
}
