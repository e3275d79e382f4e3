/*
 * Runs the hint and board-upkeep side of the match-three level: it finds a move worth suggesting,
 * animates that suggestion, reshuffles chips when no move exists and settles the board once a
 * move's cascades finish. GetPotentialMathes trial-swaps each playable cell with its neighbours
 * and collects what the analyzer reports. It filters those candidates by task goals and hands them
 * to FindMaxAmountPotentionalMatch, which falls back to NoMorePotentionalMatches for a lone bomb
 * or rainbow item when nothing is left. SizeUpCoroutine and ActionMoveHintChip animate a chosen
 * hint by scaling or nudging items. MoveEnd resets per-move flags, lets darkness and slime spread,
 * restarts hint checking and turns item colliders back on; ShuffleNoMorePotentionalMatches and
 * ShowLevelCompletePanel switch those colliders off while they run.
 */
namespace Assets.Scripts.Core.Level.MatchThree
{
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using Assets.Scripts.System.Application;
    using Assets.Scripts.System.DataBase.Models;
    using Assets.Scripts.System.DataBase.Models.Level;
    using DG.Tweening;
    using I2.Loc;
    using UnityEngine;

    public partial class LevelMatchThree : LevelBase
    {
        /// <summary>
        /// Nudges moveMe toward ToMeMove and back to show which swap the hint means. The whole
        /// motion runs as a chain of four tweens linked through completion callbacks: out to 0.16,
        /// back to 0.08, out to 0.16 again, then home.
        /// </summary>
        private IEnumerator ActionMoveHintChip(MatchThreeItem moveMe, MatchThreeItem ToMeMove)
        {
            MatchThreeCell moveMeCell = moveMe.CurrentCell;
            MatchThreeCell ToMeMoveCell = ToMeMove.CurrentCell;
            // The home position comes from the cell plus m_itemPosCorrection, not from the item's
            // current transform, so the final tween lands the item on its rest spot even if it
            // starts slightly displaced.
            Vector3 moveMeCurentPos = moveMeCell.transform.localPosition + m_itemPosCorrection;
            Vector3 PosForMove = new Vector3();
            float finishDist = 0.16f;
            float midleDist = 0.08f;
            Vector3 midlePos = new Vector3();

            // Only pairs that share a row or a column produce an offset. For any other pair both
            // targets stay at the zero vector except for the z set below.
            if (moveMeCell.Row == ToMeMoveCell.Row)
            {
                // A higher column means moveMe lies to the right, so it shifts toward negative x.
                // For example, at column 4 moving toward column 3 it goes 0.16 left, then back to
                // 0.08 left.
                if (moveMeCell.Column > ToMeMoveCell.Column)
                {
                    PosForMove = moveMeCurentPos - new Vector3(finishDist, 0, 0);
                    midlePos = moveMeCurentPos - new Vector3(midleDist, 0, 0);
                }
                else
                {
                    PosForMove = moveMeCurentPos + new Vector3(finishDist, 0, 0);
                    midlePos = moveMeCurentPos + new Vector3(midleDist, 0, 0);
                }
            }
            else if (moveMeCell.Column == ToMeMoveCell.Column)
            {
                // A higher row index moves the item toward positive y, so row numbers grow
                // downward on screen.
                if (moveMeCell.Row > ToMeMoveCell.Row)
                {
                    PosForMove = moveMeCurentPos + new Vector3(0, finishDist, 0);
                    midlePos = moveMeCurentPos + new Vector3(0, midleDist, 0);
                }
                else
                {
                    PosForMove = moveMeCurentPos - new Vector3(0, finishDist, 0);
                    midlePos = moveMeCurentPos - new Vector3(0, midleDist, 0);
                }
            }

            // Both targets copy the item's own z so the tweens never change its depth.
            PosForMove.z = moveMe.transform.localPosition.z;
            midlePos.z = moveMe.transform.localPosition.z;

            // The last argument is 1.0 for the two outer legs and 0.5 for the middle two.
            moveMe.MoveToMatchThreeLocal(PosForMove, null, t =>
            {
                moveMe.MoveToMatchThreeLocal(midlePos, null, mp =>
                {
                    moveMe.MoveToMatchThreeLocal(PosForMove, null, pt =>
                    {
                        moveMe.MoveToMatchThreeLocal(moveMeCurentPos, null, tt =>
                            {
                            }, 1.0f);
                    }, 0.5f);
                }, 0.5f);
            }, 1.0f);
            // The coroutine finishes right after starting the first tween; the rest of the motion
            // is driven by the callbacks, not by this coroutine.
            yield return new WaitForSeconds(0.0f);
        }

        /// <summary>
        /// Pulses a hint: it scales the items up to 0.85, waits four hint-speed units, scales them
        /// back to 0.7, then waits the replay delay before finishing.
        /// </summary>
        public IEnumerator SizeUpCoroutine(List<MatchThreeItem> potentialMatches)
        {
            // A single-item list, as NoMorePotentionalMatches returns, is scaled as is. Longer
            // lists skip their last entry, which GetPotentialMathes fills with the swap partner
            // rather than a matched item. An empty list scales nothing.
            if (potentialMatches.Count == 1)
            {
                this.SizeUpForPotentialMatches(potentialMatches.First());
            }
            else
            {
                for (int a = 0; a < potentialMatches.Count - 1; a++)
                {
                    this.SizeUpForPotentialMatches(potentialMatches[a]);
                }
            }

            // The wait is four times the scale tween's duration constant, so the item stays at
            // full size for part of the pulse.
            yield return new WaitForSeconds(
                Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_AUTO_HINT_MOVE_SPEED * 4);

            if (potentialMatches.Count == 1)
            {
                this.SizeDownForPotentialMatches(potentialMatches.First());
            }
            else
            {
                for (int a = 0; a < potentialMatches.Count - 1; a++)
                {
                    this.SizeDownForPotentialMatches(potentialMatches[a]);
                }
            }

            // This trailing wait sets the pause before the hint may repeat.
            yield return new WaitForSeconds(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_WAIHT_FOR_AUTO_HINT_REPLAY);
        }

        /// <summary>
        /// 0.85 is the enlarged hint scale; the 0.7 in SizeDownForPotentialMatches equals the rest
        /// scale MoveEnd applies to every item.
        /// </summary>
        private void SizeUpForPotentialMatches(MatchThreeItem go)
        {
            go.ScaleTo(new Vector2(0.85f, 0.85f), Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_AUTO_HINT_MOVE_SPEED); 
        }

        private void SizeDownForPotentialMatches(MatchThreeItem go)
        {
            go.ScaleTo(new Vector2(0.7f, 0.7f), Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_AUTO_HINT_MOVE_SPEED);
        }

        /// <summary>
        /// Restores only the scale, not the position, of every item in m_potentialMatches. It
        /// tolerates a null list and null entries, since hinted items may already be destroyed.
        /// </summary>
        private void ResetPositionForPotentialMatches()
        {
            if (this.m_potentialMatches != null)
            {
                foreach (MatchThreeItem go in this.m_potentialMatches)
                {
                    if (go != null)
                    {
                        go.transform.localScale = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_NORMAL_ITEM_SCALE;
                    }
                }
            }
        }

        /// <summary>
        /// Tests every legal one-step swap and returns one candidate hint list: the items a swap
        /// would match, followed by the swap partner. It returns null from the fallback when no
        /// swap matches and no bomb or rainbow qualifies.
        /// </summary>
        private List<MatchThreeItem> GetPotentialMathes()
        {
            List<List<MatchThreeItem>> allPotentionalMatchesList = new List<List<MatchThreeItem>>();
            List<MatchThreeItem> potentialMatchesList = new List<MatchThreeItem>();

            // Array.Copy copies only the cell references, so these are the live cells. The trial
            // swaps below really change their models and items, which is why each swap is undone
            // right after it is analysed.
            MatchThreeCell[,] tempFieldCellsArray = new MatchThreeCell[m_levelModel.rowsCount, m_levelModel.columnsCount];
            Array.Copy(this.m_fieldCellsArray, tempFieldCellsArray, this.m_fieldCellsArray.Length);

            for (int row = 0; row < m_levelModel.rowsCount; row++)
            {
                for (int col = 0; col < m_levelModel.columnsCount; col++)
                { 
                    // Cells covered by ice and cells that are not Cell_Full are never moved. Their
                    // neighbours also refuse to swap with them through the same checks below.
                    if (tempFieldCellsArray[row, col].CellModel.IceOnCell == null)
                    {
                        TypeOfCell cellType = tempFieldCellsArray[row, col].CellModel.CellType;

                        switch (cellType)
                        {
                            case TypeOfCell.Cell_Full:
                                { 
                                    #region First swap
                                    // The neighbour must also be full, free of ice and of a
                                    // different type, because swapping two equal items changes
                                    // nothing. The row > 0 guard keeps the index in range.
                                    if (row > 0 &&
                                        tempFieldCellsArray[row - 1, col].CellModel.IceOnCell == null &&
                                        tempFieldCellsArray[row - 1, col].CellModel.CellType == TypeOfCell.Cell_Full &&
                                        tempFieldCellsArray[row, col].CellModel.ItemOnCell.CurrentMatchThreeType != tempFieldCellsArray[row - 1, col].CellModel.ItemOnCell.CurrentMatchThreeType)
                                    {
                                        // After this swap the scanning cell's item sits one row
                                        // up, so the analyzer searches for matches at that
                                        // destination. Each pair is tried again from the other
                                        // cell's side, with the search at the other destination.
                                        this.AnalyzSwap(tempFieldCellsArray[row, col], tempFieldCellsArray[row - 1, col]);
                                        // The list of matched cells is read while the swap is
                                        // still in place. Their items are therefore the post-swap
                                        // items, including the scanning cell's own item now
                                        // sitting at row - 1.
                                        List<MatchThreeCell> temp = this.m_matchThreeAnalyzer.GetAllMatches(tempFieldCellsArray[row - 1, col], tempFieldCellsArray, false);

                                        if (temp.Count > 0)
                                        {
                                            List<MatchThreeItem> potentialMatches = new List<MatchThreeItem>();

                                            foreach (MatchThreeCell cellMatches in temp)
                                            {
                                                potentialMatches.Add(cellMatches.CellModel.ItemOnCell);
                                            }

                                            // At this point the scanning cell holds the
                                            // neighbour's item, so the list ends with the swap
                                            // partner. SizeUpCoroutine relies on that when it
                                            // skips the final entry.
                                            potentialMatches.Add(tempFieldCellsArray[row, col].CellModel.ItemOnCell);
                                            allPotentionalMatchesList.Add(potentialMatches);
                                        }

                                        // Swapping back with the arguments reversed restores both
                                        // items and their CurrentCell links before the next
                                        // direction is tried.
                                        this.AnalyzSwap(tempFieldCellsArray[row - 1, col], tempFieldCellsArray[row, col]);
                                    }

                                    #endregion

                                    #region Second swap
                                    // Same test downward. The last row has no lower neighbour, so
                                    // it is excluded to stay in bounds.
                                    if (row != m_levelModel.rowsCount - 1 &&
                                        tempFieldCellsArray[row + 1, col].CellModel.IceOnCell == null &&
                                        tempFieldCellsArray[row + 1, col].CellModel.CellType == TypeOfCell.Cell_Full &&
                                        tempFieldCellsArray[row, col].CellModel.ItemOnCell.CurrentMatchThreeType != tempFieldCellsArray[row + 1, col].CellModel.ItemOnCell.CurrentMatchThreeType)
                                    {
                                        this.AnalyzSwap(tempFieldCellsArray[row, col], tempFieldCellsArray[row + 1, col]);
                                        List<MatchThreeCell> temp = this.m_matchThreeAnalyzer.GetAllMatches(tempFieldCellsArray[row + 1, col], tempFieldCellsArray, false);

                                        if (temp.Count > 0)
                                        {
                                            List<MatchThreeItem> potentialMatches = new List<MatchThreeItem>();

                                            foreach (MatchThreeCell cellMatches in temp)
                                            {
                                                potentialMatches.Add(cellMatches.CellModel.ItemOnCell);
                                            }

                                            potentialMatches.Add(tempFieldCellsArray[row, col].CellModel.ItemOnCell);
                                            allPotentionalMatchesList.Add(potentialMatches);
                                        }

                                        this.AnalyzSwap(tempFieldCellsArray[row + 1, col], tempFieldCellsArray[row, col]);
                                    }

                                    #endregion

                                    #region Third swap
                                    // Same test to the left. Column 0 is skipped to stay in
                                    // bounds.
                                    if (col > 0 &&
                                        tempFieldCellsArray[row, col - 1].CellModel.IceOnCell == null &&
                                        tempFieldCellsArray[row, col - 1].CellModel.CellType == TypeOfCell.Cell_Full &&
                                        tempFieldCellsArray[row, col].CellModel.ItemOnCell.CurrentMatchThreeType != tempFieldCellsArray[row, col - 1].CellModel.ItemOnCell.CurrentMatchThreeType)
                                    {
                                        this.AnalyzSwap(tempFieldCellsArray[row, col], tempFieldCellsArray[row, col - 1]);
                                        List<MatchThreeCell> temp = this.m_matchThreeAnalyzer.GetAllMatches(tempFieldCellsArray[row, col - 1], tempFieldCellsArray, false);

                                        if (temp.Count > 0)
                                        {
                                            List<MatchThreeItem> potentialMatches = new List<MatchThreeItem>();

                                            foreach (MatchThreeCell cellMatches in temp)
                                            {
                                                potentialMatches.Add(cellMatches.CellModel.ItemOnCell);
                                            }

                                            potentialMatches.Add(tempFieldCellsArray[row, col].CellModel.ItemOnCell);
                                            allPotentionalMatchesList.Add(potentialMatches);
                                        }

                                        this.AnalyzSwap(tempFieldCellsArray[row, col - 1], tempFieldCellsArray[row, col]);
                                    }

                                    #endregion

                                    #region Fourth swap
                                    // Same test to the right. The last column is skipped to stay
                                    // in bounds.
                                    if (col != m_levelModel.columnsCount - 1 &&
                                        tempFieldCellsArray[row, col + 1].CellModel.IceOnCell == null &&
                                        tempFieldCellsArray[row, col + 1].CellModel.CellType == TypeOfCell.Cell_Full &&
                                        tempFieldCellsArray[row, col].CellModel.ItemOnCell.CurrentMatchThreeType != tempFieldCellsArray[row, col + 1].CellModel.ItemOnCell.CurrentMatchThreeType)
                                    {
                                        this.AnalyzSwap(tempFieldCellsArray[row, col], tempFieldCellsArray[row, col + 1]);
                                        List<MatchThreeCell> temp = this.m_matchThreeAnalyzer.GetAllMatches(tempFieldCellsArray[row, col + 1], tempFieldCellsArray, false);

                                        if (temp.Count > 0)
                                        {
                                            List<MatchThreeItem> potentialMatches = new List<MatchThreeItem>();

                                            foreach (MatchThreeCell cellMatches in temp)
                                            {
                                                potentialMatches.Add(cellMatches.CellModel.ItemOnCell);
                                            }

                                            potentialMatches.Add(tempFieldCellsArray[row, col].CellModel.ItemOnCell);
                                            allPotentionalMatchesList.Add(potentialMatches);
                                        }

                                        this.AnalyzSwap(tempFieldCellsArray[row, col + 1], tempFieldCellsArray[row, col]);
                                    }

                                    #endregion

                                    break;
                                }
                        }
                    }
                }
            }

            // In collecting mode, hints that advance a task are preferred. Only when at least one
            // candidate qualifies are the others dropped, so an empty preference never wipes out
            // every hint.
            if (this.m_isCollectingMatch)
            {
                bool needTaskelement = false;

                foreach (List<MatchThreeItem> candidate in allPotentionalMatchesList.ToList())
                {
                    // && binds tighter than ||, so a candidate qualifies when its first item has
                    // task one's type with a counter of zero or more, or task two's type with a
                    // counter of zero or more.
                    if (candidate.First().CurrentMatchThreeType == this.m_taskOneType && this.m_taskOneCounter >= 0 || candidate.First().CurrentMatchThreeType == this.m_taskTwoType && this.m_taskTwoCounter >= 0)
                    {
                        needTaskelement = true;
                        break;
                    }
                }

                if (needTaskelement)
                {
                    // The loop runs over a ToList copy so entries can be removed from the original
                    // list during iteration.
                    foreach (List<MatchThreeItem> candidate in allPotentionalMatchesList.ToList())
                    {
                        if (!(candidate.First().CurrentMatchThreeType == this.m_taskOneType && this.m_taskOneCounter >= 0 || candidate.First().CurrentMatchThreeType == this.m_taskTwoType && this.m_taskTwoCounter >= 0))
                        {
                            allPotentionalMatchesList.Remove(candidate);
                        }
                    }
                }

                potentialMatchesList = this.FindMaxAmountPotentionalMatch(allPotentionalMatchesList);
            }
            else
            {
                potentialMatchesList = this.FindMaxAmountPotentionalMatch(allPotentionalMatchesList);
            }

            return potentialMatchesList;
        }

        /// <summary>
        /// Keeps the largest candidates and picks one of them. With sizes [4, 6, 4, 5], the first
        /// pass keeps 4, raises the bar to 6, and drops the later 4 and the 5. The second pass then
        /// drops the leading 4, leaving the 6.
        /// </summary>
        private List<MatchThreeItem> FindMaxAmountPotentionalMatch(List<List<MatchThreeItem>> allPotentionalMatchesList)
        {
            List<MatchThreeItem> amaxAmountMathchList = new List<MatchThreeItem>();
            // The bar starts at 4: three matched items plus the swap partner. Smaller lists are
            // discarded straight away.
            int maxAmount = 4;

            // One pass can only remove lists that come after a larger one, so entries kept before
            // the bar rose must be cleared by the second pass.
            foreach (List<MatchThreeItem> candidate in allPotentionalMatchesList.ToList())
            {
                if (candidate.Count > maxAmount)
                { 
                    maxAmount = candidate.Count;
                } 

                if (candidate.Count < maxAmount)
                {
                    allPotentionalMatchesList.Remove(candidate);
                } 
            }

            // If a list larger than 4 exists, the first of the biggest is returned
            // deterministically. If every survivor has exactly 4, one is picked at random.
            if (maxAmount > 4)
            {
                foreach (List<MatchThreeItem> candidate in allPotentionalMatchesList.ToList())
                {
                    if (candidate.Count < maxAmount)
                    {
                        allPotentionalMatchesList.Remove(candidate);
                    } 
                }

                amaxAmountMathchList = allPotentionalMatchesList.First();
            }
            else if (allPotentionalMatchesList.Count != 0)
            {
                int rand = UnityEngine.Random.Range(0, allPotentionalMatchesList.Count);
                amaxAmountMathchList = allPotentionalMatchesList[rand];
            }
            else
            {
                // With no candidates left, the count passed here is always 0. The fallback hints
                // at a bomb or rainbow, or returns null.
                amaxAmountMathchList = this.NoMorePotentionalMatches(allPotentionalMatchesList.Count);

                return amaxAmountMathchList;
            }

            return amaxAmountMathchList;
        }

        /// <summary>
        /// Scans row by row and returns at the first full cell that yields a candidate. A candidate
        /// is an unfrozen bomb, or an unfrozen rainbow whose neighbour check passes, each wrapped
        /// in a one-item list. It returns null when none exists.
        /// </summary>
        private List<MatchThreeItem> NoMorePotentionalMatches(int tempInt)
        {
            List<List<MatchThreeItem>> allPotentionalMatchesList = new List<List<MatchThreeItem>>();

            for (int row = 0; row < m_levelModel.rowsCount; row++)
            {
                for (int col = 0; col < m_levelModel.columnsCount; col++)
                {
                    if (this.m_fieldCellsArray[row, col] != null && this.m_fieldCellsArray[row, col].CellModel.CellType == TypeOfCell.Cell_Full)
                    {
                        string str = this.m_fieldCellsArray[row, col].CellModel.ItemOnCell.CurrentMatchThreeType.ToString();

                        // The type is matched by the text of its enum name, so any type whose name
                        // contains "Bomb" counts.
                        if (str.Contains("Bomb"))
                        {
                            if (this.m_fieldCellsArray[row, col].CellModel.IceOnCell == null)
                            {
                                allPotentionalMatchesList.Add(new List<MatchThreeItem>()
                                                                  {
                                                                      this
                                                                          .m_fieldCellsArray[row, col].CellModel.ItemOnCell
                                                                  });
                            }
                        }
                        else if (str.Contains("Rainbow") && this.m_fieldCellsArray[row, col].CellModel.IceOnCell == null)
                        {
                            if (this.CheckNeighborsForAllBlocks(this.m_fieldCellsArray[row, col]))
                            {
                                allPotentionalMatchesList.Add(new List<MatchThreeItem>()
                                                                  {
                                                                      this
                                                                          .m_fieldCellsArray[row, col].CellModel.ItemOnCell
                                                                  });
                            }
                        }

                        // This check runs after every full cell, so the list holds exactly one
                        // entry when it fires.
                        if (allPotentionalMatchesList.Count() > 0)
                        {
                            // Unity's integer Random.Range excludes the upper bound and returns
                            // the lower one when both are equal, so with one entry this is
                            // Range(0, 0) and yields index 0.
                            List<MatchThreeItem> amaxAmountMathchList = allPotentionalMatchesList[
                                UnityEngine.Random.Range(0, allPotentionalMatchesList.Count - 1)];

                            return amaxAmountMathchList;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Exchanges the items of two cells and repoints each item's CurrentCell to its new cell,
        /// so the analyzer sees consistent positions. Both cells must hold an item, or the
        /// CurrentCell assignment throws.
        /// </summary>
        private void AnalyzSwap(MatchThreeCell Acell, MatchThreeCell Bcell)
        {
            var temp = Bcell.CellModel.ItemOnCell;
            Bcell.CellModel.ItemOnCell = Acell.CellModel.ItemOnCell;
            Bcell.CellModel.ItemOnCell.CurrentCell = Bcell;
            Acell.CellModel.ItemOnCell = temp;
            Acell.CellModel.ItemOnCell.CurrentCell = Acell;
        }

        /// <summary>
        /// Rearranges the unfrozen chips in rows 1 and below until no ready-made match remains,
        /// then tweens them to their new cells. Hint checking and item colliders stay off until
        /// every tween has finished.
        /// </summary>
        private IEnumerator ShuffleNoMorePotentionalMatches()
        {
            StopCheckForPotentialMatches();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);

            // The two-second pause happens before any item is removed from its cell.
            yield return new WaitForSeconds(2f);

            bool shuffleComplete = false;
            List <MatchThreeItem> tempCellList = new List<MatchThreeItem>();

            // Row 0 is left alone both here and in the refill loop. Only items whose type name
            // contains "Chip" and that have no ice are lifted out, leaving their cells empty for
            // the refill.
            for (int row = 1; row < m_levelModel.rowsCount; row++)
            {
                for (int col = 0; col < m_levelModel.columnsCount; col++)
                {
                    if (m_fieldCellsArray[row, col].CellModel.CellType == TypeOfCell.Cell_Full)
                    {
                        if (m_fieldCellsArray[row, col].CellModel.ItemOnCell.CurrentMatchThreeType.ToString().Contains("Chip") && m_fieldCellsArray[row, col].CellModel.IceOnCell == null)
                        {
                            tempCellList.Add(m_fieldCellsArray[row, col].CellModel.ItemOnCell);
                            m_fieldCellsArray[row, col].CellModel.ItemOnCell = null;
                        }
                    }
                }
            }

            MatchThreeCell[,] tempArr = new MatchThreeCell[m_levelModel.rowsCount, m_levelModel.columnsCount];
            // Clone is shallow, so tempArr shares the cell objects with m_fieldCellsArray. Filling
            // it writes straight into the live board.
            tempArr = (MatchThreeCell[,])this.m_fieldCellsArray.Clone();
            List<MatchThreeItem> tempTempList = new List<MatchThreeItem>();
            // The seed is the current millisecond, a value from 0 to 999.
            global::System.Random rand = new global::System.Random(DateTime.Now.Millisecond);

            while (!shuffleComplete)
            {
                shuffleComplete = true;
                // Ordering by a random key gives a fresh permutation on each attempt.
                tempTempList = tempCellList.OrderBy(x => rand.Next()).ToList();
                int row = 1;
                int count = 0;

                for (; row < m_levelModel.rowsCount; row++)
                {
                    for (int col = 0; col < m_levelModel.columnsCount; col++)
                    {
                        // Cells are filled row by row in the order of the shuffled list. The fill
                        // expects the number of empty full cells to equal the number of lifted
                        // chips.
                        if (tempArr[row, col].CellModel.CellType == TypeOfCell.Cell_Full && tempArr[row, col].CellModel.ItemOnCell == null)
                        {
                            tempArr[row, col].CellModel.ItemOnCell = tempTempList[count++];
                        }
                    }
                }

                // Any match anywhere on the board rejects the attempt. The unfrozen chips are
                // cleared again and the outer loop reshuffles.
                foreach (MatchThreeCell searchTempCell in tempArr)
                {
                    List<MatchThreeCell> temp = this.m_matchThreeAnalyzer.GetAllMatches(searchTempCell, tempArr, false);

                    if (temp.Count > 0)
                    {
                        shuffleComplete = false;

                        foreach (MatchThreeCell searchTempCell1 in tempArr)
                        {
                            if (searchTempCell1.CellModel.CellType == TypeOfCell.Cell_Full)
                            {
                                if (searchTempCell1.CellModel.ItemOnCell.CurrentMatchThreeType.ToString().Contains("Chip") && searchTempCell1.CellModel.IceOnCell == null)
                                {
                                    searchTempCell1.CellModel.ItemOnCell = null;
                                }
                            }
                        }

                        break;
                    }
                }
            }

            for (int row1 = 1; row1 < m_levelModel.rowsCount; row1++)
            {
                for (int col1 = 0; col1 < m_levelModel.columnsCount; col1++)
                {
                    if (this.m_fieldCellsArray[row1, col1].CellModel.CellType == TypeOfCell.Cell_Full) 
                    {
                        // The callback runs after the loop has moved on, so it captures this
                        // per-iteration local rather than the shared row1 and col1 counters.
                        MatchThreeCell tempObject = m_fieldCellsArray[row1, col1];
                        this.m_fieldCellsArray[row1, col1].CellModel.ItemOnCell.CurrentCell = this.m_fieldCellsArray[row1, col1];
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStopFade(this.m_fieldCellsArray[row1, col1].CellModel.ItemOnCell);
                        this.m_fieldCellsArray[row1, col1].CellModel.ItemOnCell.FadeInTo(.3f, null, .4f);
                        this.m_fieldCellsArray[row1, col1].CellModel.ItemOnCell.MoveToMatchThreeLocal(
                            this.m_fieldCellsArray[row1, col1].transform.localPosition + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_ITEM_CORRECT_POSITION, 
                            null, 
                            t => {
                                // Each finished tween removes its item from the shuffled list.
                                // When the list is empty, the last tween has landed and colliders
                                // are re-enabled.
                                tempTempList.Remove(tempObject.CellModel.ItemOnCell);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnStopFade(tempObject.CellModel.ItemOnCell);
                                tempObject.CellModel.ItemOnCell.FadeOut(.01f);
                                if (tempTempList.Count() == 0)
                                {
                                    Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(true);
                                }                                
                            }, 6f);
                    }
                }
            }
            // The flag is cleared as soon as the tweens start, while colliders stay off until the
            // callbacks finish.
            _noMorePotentionalMatches = false;
        }

        private int GetCurrentLevel()
        {
            return this.m_levelModel.LevelNumber;
        }

        /// <summary>
        /// Called by Unity when the component is destroyed. It destroys the tiles, unsubscribes
        /// events and stops the hint and shuffle coroutines so nothing runs on a torn-down board.
        /// Every entry of m_fieldCellsArray must be non-null here.
        /// </summary>
        private void OnDestroy()
        {
            foreach (MatchThreeCell a in this.m_fieldCellsArray)
            {
                foreach (MatchThreeTile b in a.CellModel.TilesOnCell)
                {
                    if (b != null)
                    {
                        b.Destroy();
                    }
                }
            }

            this.UnInitEvent();
            Singleton<ApplicationContainer>.Instance.SetDefaultCursor();
            this.StopAllCoroutines();
            this.m_matchThreeAnalyzer.UnInitEvents();
            this.m_factory.UnInitEvents();
        }

        /// <summary>
        /// Settles the board once a move has fully played out. It resets the per-move state,
        /// applies post-move effects, restarts hint checking and decides whether input comes back.
        /// </summary>
        private void MoveEnd()
        {
            // All four conditions must hold at once. Any move, match or factory request still in
            // flight makes this call a no-op.
            if (m_listOfMovingItems.Count == 0 && m_listOfMatchingItems.Count == 0 && m_factoryRequestCounter <= 0 && m_startMove)//Проверка не закончились ли разрушения
            {
                //если на поле есть шары, которые не вышли за верхний предел
                if (MatchThreeLineModel.AllBalloonsOnField.Count() > 0 && !MatchThreeLineModel.IsAllGoalsComplete)
                {
                    // While balloons are mid-flight, the method returns early, leaving every flag
                    // untouched.
                    if (_balloonsStartMove && !_balloonsEndMove)
                    {
                        return;
                    }
                    else if(!_balloonsStartMove && !_balloonsEndMove && BalloonsMoveEndAction())
                    {
                        return;
                    }
                }
                _balloonsStartMove = false;
                _balloonsEndMove = false;
                m_collapsedSomething = false;
                m_factoryRequestCounter = 0;
                m_isMoving = false;
                m_moveFromFactory = false;
                // The stone and cloud presence is computed once, before the loop below reloads
                // those tiles on each cell.
                bool ifStoneOnField = this.GetTileCount(MatchThreeElementType.M3_Rock_Ore_1) > 0 || this.GetTileCount(MatchThreeElementType.M3_Rock_Ore_2) > 0;
                bool cloudOnField = this.GetTileCount(MatchThreeElementType.M3_Clouds) > 0;
                bool rainbowAddedNow = false;

                // This loop ends only when m_rainbowWhenMoveEnd reaches zero or below, and this
                // method never changes it itself. rainbowAddedNow later keeps colliders disabled
                // for this pass.
                while (this.m_rainbowWhenMoveEnd > 0)
                {
                    rainbowAddedNow = true;
                    this.AddRainbowToField();
                }
                foreach (MatchThreeCell cell in this.m_fieldCellsArray)
                {
                    // Once no balloons are moving, m_isBalloonsGoneUp is cleared, which lets the
                    // following lines snap items back into place.
                    if (_balloonsMoving.Count == 0)
                        m_isBalloonsGoneUp = false;

                    if (cell.CellModel.ItemOnCell != null &&  m_isBalloonsGoneUp == false)
                    {
                        /// вернуть шары на позиции после обвалов
                         cell.CellModel.ItemOnCell.transform.localPosition = cell.transform.localPosition + m_itemPosCorrection;
                        // 0.7 is the rest scale, the same value SizeDownForPotentialMatches
                        // returns hinted items to.
                        cell.CellModel.ItemOnCell.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                    }

                    if (ifStoneOnField)
                    {
                        this.ReloadTileOnCell(cell, MatchThreeElementType.M3_Rock_Ore_1, true);
                    }
                    if (cloudOnField)
                    {
                        this.ReloadTileOnCell(cell, MatchThreeElementType.M3_Clouds, true);
                    }                       
                }
                // Darkness and slime spread to a random cell only after an ordinary move, and only
                // when none of that tile was destroyed this move. An erase move skips the spread
                // once and clears its own flag.
                if (!this.m_eraseMove)
                {
                    if (!this.m_destroyedDakness && this.GetTileCount(MatchThreeElementType.M3_Darkness) > 0)
                    {
                        this.AddTileToRandomCell(MatchThreeElementType.M3_Darkness, Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_DARKNESS_PRIORITY);
                    }

                    if (!this.m_destroyedSlime && this.GetTileCount(MatchThreeElementType.M3_Slim) > 0)
                    {
                        this.AddTileToRandomCell(MatchThreeElementType.M3_Slim, Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SLIME_PRIORITY);
                    }
                }
                else
                {
                    this.m_eraseMove = false;
                }
                // These destruction flags apply to a single move, so they are reset whether or not
                // spreading happened.
                this.m_destroyedDakness = false;
                this.m_destroyedSlime = false;
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetMoveStart(false);
                m_blockedTileDestroyed = false;
                this.AddAnchorWhenMoveEnd();
                this.SetMoveStart(false);                
                this.ShowMatchThreeTutorial(null, false);
                // Hint checking restarts here on every settled move, before the win check and
                // completion handling below.
                this.StartCheckForPotentialMatches();

                if (!MatchThreeLineModel.IsAllGoalsComplete)
                {
                    this.CheckWinLevel();
                }

                // LastBombing starts as a separate coroutine, so the rest of this method continues
                // immediately.
                if (this.m_needLastBombing)
                {
                    this.StartCoroutine(this.LastBombing());
                }

                // On completion the balloon refill and collider re-enable below are skipped.
                if (this.m_onComplete)
                {
                    this.OnComplete();
                    return;
                }
                else
                {
                    //после перемещения шаров добавляем если не хватает на поле
                    if (MatchThreeLineModel.AllBalloonsOnField.Count() < m_levelModel.ModelForMatchTree.BalloonsOnField)
                    {
                        // CheckAddNewBalloon is called once per missing balloon slot, and only
                        // while a task whose type name contains "Balloon" still has a counter
                        // above zero.
                        for (int i = MatchThreeLineModel.AllBalloonsOnField.Count(); i < m_levelModel.ModelForMatchTree.BalloonsOnField; i++)
                        {
                            if (m_taskOneType.ToString().Contains("Balloon") && m_taskOneCounter > 0 || m_taskTwoType.ToString().Contains("Balloon") && m_taskTwoCounter > 0)
                            {
                                CheckAddNewBalloon();
                            }
                        }
                    }
                }
                
                // Colliders come back only when goals remain, no rainbow was added this pass and
                // no shuffle is pending. In the rainbow and shuffle cases they stay off for now.
                if (!MatchThreeLineModel.IsAllGoalsComplete && !rainbowAddedNow && !_noMorePotentionalMatches)
                {
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(true);
                }
            }
        }

        /// <summary>
        /// Disables input and marks all goals complete first, which makes MoveEnd skip its balloon
        /// handling and win check. It then shows the localized panel after one second and starts
        /// the final bombing two seconds later.
        /// </summary>
        private IEnumerator ShowLevelCompletePanel()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
            MatchThreeLineModel.IsAllGoalsComplete = true;
            yield return new WaitForSeconds(1f);
            Singleton<ApplicationContainer>.Instance.UIController.ShowMatchThreeLevelComplete(LocalizationManager.GetTranslation("common/All_goals_complete", true, 0, true, false, null, null), null, 1.5f);
            yield return new WaitForSeconds(2f);
            this.StartCoroutine(this.LastBombing());
        }
    }
}
