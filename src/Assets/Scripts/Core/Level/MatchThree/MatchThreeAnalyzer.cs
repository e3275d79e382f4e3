/*
 * Finds colour matches and plans falling moves on a match-three board stored as a [row, column]
 * array, where row 0 is the top and Row + 1 is the cell below. GetAllMatches merges the horizontal
 * and vertical runs through one cell. AnalyzAllCellsInColumn is reached through the shared event
 * holder. It scans a column from the bottom and asks SuperNewCheckBottomCell for a destination,
 * falling back to DiagonalBottomMoveCheck and CheckCellToFall. It then raises the swap event and
 * hands a move model to the callback. CheckPlaceForNewTiles, CheckTileLevelOnCell and
 * CheckNeighbourForCell decide where tiles may spread. The constructor subscribes to events, and
 * UnInitEvents detaches them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using UnityEngine;
using DG.Tweening;

namespace Assets.Scripts.Core.Level.MatchThree
{
    public class MatchThreeAnalyzer
    {
        /// <summary>
        /// Board used by the falling, portal and tile-spreading scans. The match methods read the
        /// array passed to them instead.
        /// </summary>
        private MatchThreeCell[,] m_cellArray;
        private LevelModel m_currentLevelModel;
        /// <summary>
        /// Receives each planned move right after the swap event has been raised for the same pair
        /// of cells.
        /// </summary>
        private Action<MatchThreeMoveModel> m_ItemMove;
        /// <summary>
        /// A new model is created for every move, so this holds only the most recent one.
        /// </summary>
        private MatchThreeMoveModel m_moveModel;        
        /// <summary>
        /// Set from outside through the anchor event, and passed unchanged to every factory cell
        /// that AnalyzAllCellsInColumn visits.
        /// </summary>
        private int m_needNewAnchor;
        /// <summary>
        /// One list per column index. AnalyzAllCellsInColumn appends the empty cells it passes, and
        /// nothing here removes them.
        /// </summary>
        private List<List<MatchThreeCell>> HoldCheckList;

        public int NeedNewAnchor
        {
            get { return m_needNewAnchor; }
            set { m_needNewAnchor = value; }
        }

        public MatchThreeAnalyzer(LevelModel levelModel, MatchThreeCell[,] cellArray, Action<MatchThreeMoveModel> itemMove)
        {
            m_currentLevelModel = levelModel;
            m_cellArray = cellArray;
            m_ItemMove = itemMove;
            
            // The handlers attach to the shared singleton event holder. UnInitEvents must be
            // called before dropping this analyzer, or the holder keeps invoking it.
            InitEvents();

            HoldCheckList = new List<List<MatchThreeCell>>();

            // Creates 13 lists, one for each of columns 0 to 12, because AnalyzAllCellsInColumn
            // indexes this list by column.
            for (int i = 0; i < 13; i++)
            {
                HoldCheckList.Add(new List<MatchThreeCell>());
            }
        }

        private void InitEvents()
        {
            ApplicationContainer.Instance.EventHolder.OnAnalyzAllCellsInColumnEvent += AnalyzAllCellsInColumn;
            ApplicationContainer.Instance.EventHolder.OnCheckBottomEvent += CheckBottomCell;
            ApplicationContainer.Instance.EventHolder.OnChangeNeedAnchorBoolEvent += ChangeNeedAnchorState;
        }

        public void UnInitEvents()
        {
            ApplicationContainer.Instance.EventHolder.OnAnalyzAllCellsInColumnEvent -= AnalyzAllCellsInColumn;
            ApplicationContainer.Instance.EventHolder.OnCheckBottomEvent -= CheckBottomCell;
            ApplicationContainer.Instance.EventHolder.OnChangeNeedAnchorBoolEvent -= ChangeNeedAnchorState;
        }

        private void serviceDebug(int column, string tempStr)
        {
            Debug.Log("Service_Check= " + tempStr);
            // Logs the column from the bottom row up. Cells that are neither empty nor factory
            // must carry an item, because its name and type are read.
            for (int i = m_currentLevelModel.rowsCount - 1; i >= 0; i--)
            {
                if (m_cellArray[i, column].CellModel.CellType != TypeOfCell.Cell_Emty &&
                    m_cellArray[i, column].CellModel.CellType != TypeOfCell.Cell_Factory)
                {
                    Debug.Log("r= " + i + "c= " + column + " CellType= " + m_cellArray[i, column].CellModel.CellType + " __ " + m_cellArray[i, column].CellModel.ItemOnCell.name + " __________ItemType= " + m_cellArray[i, column].CellModel.ItemOnCell.CurrentMatchThreeType);
                }
                else
                {
                    Debug.Log("r= " + i + "c= " + column + " CellType= " + m_cellArray[i, column].CellModel.CellType);
                }
            }
        }

        /// <summary>
        /// Example: a horizontal run of 3 and a vertical run of 3 meeting at currentCell give 5
        /// distinct cells. If neither direction reaches 3, the result is empty.
        /// </summary>
        public List<MatchThreeCell> GetAllMatches(MatchThreeCell currentCell, MatchThreeCell[,] currentArray, bool emtySwap = false) //check for matches
        {
            List<MatchThreeCell> a = GetMatchesHorizontally(currentCell, currentArray, emtySwap);
            List<MatchThreeCell> b = GetMatchesVertically(currentCell, currentArray, emtySwap);

            List<MatchThreeCell> listAll = new List<MatchThreeCell>(a);
            listAll.AddRange(b);

            // currentCell is first in both partial lists, so Distinct keeps a single copy of it.
            IEnumerable<MatchThreeCell> ienumerableAll = listAll.Distinct();

            return ienumerableAll.ToList();
        }

        /// <summary>
        /// Scans left, then right, from currentCell along its row. Each direction stops at the
        /// first cell that has no item, is not Full or Virtual_Hold_Matching, holds an item whose
        /// type name contains neither "Chip" nor "Balloon", or differs in IsItemColor.
        /// </summary>
        public List<MatchThreeCell> GetMatchesHorizontally(MatchThreeCell currentCell, MatchThreeCell[,] currentArray, bool emtySwap = false)
        {
            List<MatchThreeCell> getMatchHor = new List<MatchThreeCell>();
            getMatchHor.Add(currentCell);

            // If currentCell is not a matchable type and emtySwap is false, the list keeps only
            // currentCell and is cleared below, so the result is empty.
            if (currentCell.CellModel.CellType == TypeOfCell.Cell_Full 
                || currentCell.CellModel.CellType == TypeOfCell.Cell_Virtual_Hold_Matching 
                || emtySwap == true)
            {
                if (currentCell.Column != 0) //first cell has no element to the left
                {
                    for (int i = currentCell.Column - 1; i >= 0; i--)
                    {
                        var tempItem = currentArray[currentCell.Row, i].CellModel.ItemOnCell;
                        if (tempItem != null)
                        {
                            if (currentArray[currentCell.Row, i].CellModel.CellType == TypeOfCell.Cell_Full 
                                || currentArray[currentCell.Row, i].CellModel.CellType == TypeOfCell.Cell_Virtual_Hold_Matching)
                            {
                                if (tempItem.CurrentMatchThreeType.ToString().Contains("Chip") 
                                    || tempItem.CurrentMatchThreeType.ToString().Contains("Balloon"))
                                {
                                    // The colour compared is always currentCell's item colour, so
                                    // currentCell needs an item even when emtySwap forces the
                                    // scan.
                                    if (tempItem.IsItemColor == currentCell.CellModel.ItemOnCell.IsItemColor)
                                    {
                                        // A cell marked IsSwap is left out of the result, but the
                                        // scan carries on past it. A visible run of 3 that
                                        // contains a swapping cell can therefore still be cleared.
                                        if (!tempItem.CurrentCell.IsSwap)
                                            getMatchHor.Add(tempItem.CurrentCell);

                                        continue;
                                    }
                                }
                            }
                        }
                        // Reached by any cell that fails a condition, which ends the run in this
                        // direction.
                        break;
                    }
                }

                if (currentCell.Column != (m_currentLevelModel.columnsCount - 1) //last cell has no element to the right
                    && currentArray[currentCell.Row, currentCell.Column + 1] != null)
                {
                    for (int i = currentCell.Column + 1; i < m_currentLevelModel.columnsCount; i++)
                    {

                        var tempItem = currentArray[currentCell.Row, i].CellModel.ItemOnCell;
                        if (tempItem != null)
                        {
                            if (currentArray[currentCell.Row, i].CellModel.CellType == TypeOfCell.Cell_Full 
                                || currentArray[currentCell.Row, i].CellModel.CellType == TypeOfCell.Cell_Virtual_Hold_Matching)
                            {
                                if (tempItem.CurrentMatchThreeType.ToString().Contains("Chip") 
                                    || tempItem.CurrentMatchThreeType.ToString().Contains("Balloon"))
                                {
                                    if (tempItem.IsItemColor == currentCell.CellModel.ItemOnCell.IsItemColor)
                                    {
                                        if (!tempItem.CurrentCell.IsSwap)
                                            getMatchHor.Add(tempItem.CurrentCell);

                                        continue;                                       
                                    }
                                }
                            }
                        }

                        break;
                    }
                }
            }
            
            // Example: colours R R [R] G in a row give the current cell plus two on the left,
            // which is 3 and is kept. R [R] G gives 2 and is cleared.
            if (getMatchHor.Count < 3) // if there's no match, clear to list
            {
                getMatchHor.Clear();
            }

            return getMatchHor;
        }

        /// <summary>
        /// Same rules as the horizontal scan, applied along the column: first upward through
        /// smaller rows, then downward.
        /// </summary>
        public List<MatchThreeCell> GetMatchesVertically(MatchThreeCell currentCell, MatchThreeCell[,] currentArray, bool emtySwap = false)
        {
            List<MatchThreeCell> getMatchVert = new List<MatchThreeCell>();
            getMatchVert.Add(currentCell);

            if (currentCell.CellModel.CellType == TypeOfCell.Cell_Full 
                || currentCell.CellModel.CellType == TypeOfCell.Cell_Virtual_Hold_Matching 
                || emtySwap == true)
            {
                if (currentCell.Row != 0) //first cell has no element on the top
                {

                    for (int i = currentCell.Row - 1; i >= 0; i--)
                    {
                        var tempItem = currentArray[i, currentCell.Column].CellModel.ItemOnCell;
                        if (tempItem != null)
                        {
                            if (currentArray[i, currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Full
                                || currentArray[i, currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Virtual_Hold_Matching)
                            {
                                if (tempItem.CurrentMatchThreeType.ToString().Contains("Chip") 
                                    || tempItem.CurrentMatchThreeType.ToString().Contains("Balloon"))
                                {
                                    if (tempItem.IsItemColor == currentCell.CellModel.ItemOnCell.IsItemColor)
                                    {
                                        if (!tempItem.CurrentCell.IsSwap)
                                            getMatchVert.Add(tempItem.CurrentCell);

                                        continue;
                                    }
                                }
                            }
                        }

                        break;
                    }
                }
                if (currentCell.Row != (m_currentLevelModel.rowsCount - 1) //last cell has no element below
                    && currentArray[currentCell.Row + 1, currentCell.Column] != null)
                {

                    for (int i = currentCell.Row + 1; i < m_currentLevelModel.rowsCount; i++)
                    {
                        var tempItem = currentArray[i, currentCell.Column].CellModel.ItemOnCell;
                        if (tempItem != null)
                        {
                            if (currentArray[i, currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Full
                                || currentArray[i, currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Virtual_Hold_Matching)
                            {
                                if (tempItem.CurrentMatchThreeType.ToString().Contains("Chip")
                                    || tempItem.CurrentMatchThreeType.ToString().Contains("Balloon"))
                                {
                                    if (tempItem.IsItemColor == currentCell.CellModel.ItemOnCell.IsItemColor)
                                    {
                                        if (!tempItem.CurrentCell.IsSwap)
                                            getMatchVert.Add(tempItem.CurrentCell);

                                        continue;
                                    }
                                }
                            }
                        }

                        break;
                    }
                }
            }

            if (getMatchVert.Count < 3) // if there are not enough cells with the same color, clear list
            {
                getMatchVert.Clear();
            }

            return getMatchVert;
        }

        /// <summary>
        /// Replaces the board that the falling and tile scans read. It does not affect matching,
        /// which uses the array passed in.
        /// </summary>
        public void GetCellsArray(MatchThreeCell[,] cellsArray)
        {
            m_cellArray = cellsArray;
        }

        /// <summary>
        /// Walks the column from the bottom row to the top and plans at most one move. It looks for
        /// the first Full or Ore cell whose item can move diagonally and is not swapping, and that
        /// has a destination. Empty cells passed before that point go to HoldCheckList, and each
        /// factory passed gets OnFactoryAction. Returns true only when a move was raised.
        /// </summary>
        public bool AnalyzAllCellsInColumn(MatchThreeCell currentCell)
        {
            bool result = false;
            for (int i = m_currentLevelModel.rowsCount - 1; i >= 0; i--)
            {
                // Every Full or Ore cell is expected to carry an item, because its hold type is
                // read without a null check.
                if (m_cellArray[i, currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Full
                    || m_cellArray[i, currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Ore)
                {
                    if (m_cellArray[i, currentCell.Column].CellModel.ItemOnCell.ItemHoldType == ItemHoldType.Item_Can_Move_Diagonal)
                    {
                        MatchThreeCell emptyPlaceCell = null;
                        // An item standing on an IN portal moves only if TeleportAction returns
                        // true. Otherwise emptyPlaceCell stays null and no move is made from this
                        // cell.
                        if (m_cellArray[i, currentCell.Column].CellModel.PortalOnCell != null
                            && m_cellArray[i, currentCell.Column].CellModel.PortalOnCell.CurrentMatchThreeType == MatchThreeElementType.M3_Portal_IN)
                        {
                            if (m_cellArray[i, currentCell.Column].CellModel.PortalOnCell.TeleportAction())
                            {
                                // coef 0 makes the search test the portal's other side itself
                                // rather than the cell below it.
                                emptyPlaceCell = SuperNewCheckBottomCell(m_cellArray[i, currentCell.Column].CellModel.PortalOnCell.AnotherSide, 0);
                            }
                        }
                        else
                        {
                            emptyPlaceCell = SuperNewCheckBottomCell(m_cellArray[i, currentCell.Column]);
                        }


                        if (m_cellArray[i, currentCell.Column].IsSwap == false && emptyPlaceCell != null)
                        {
                            // A destination whose item type is M3_None is skipped, and the scan
                            // continues upward instead of moving.
                            if (emptyPlaceCell.CellModel.ItemOnCell.CurrentMatchThreeType == MatchThreeElementType.M3_None)
                            {
                                continue;
                            }

                            m_moveModel = new MatchThreeMoveModel();
                            m_moveModel.ItemToMove = m_cellArray[i, currentCell.Column].CellModel.ItemOnCell;
                            m_moveModel.StartSpeed = 2f;
                            m_moveModel.EndPosition = emptyPlaceCell.transform.position;
                            m_moveModel.EndCell = emptyPlaceCell;
                            m_moveModel.StartCell = m_cellArray[i, currentCell.Column];

                            // The swap event is raised before the callback, so the callback runs
                            // after the holder has been told about the swap.
                            ApplicationContainer.Instance.EventHolder.OnSwapTwoCells(m_cellArray[i, currentCell.Column], emptyPlaceCell);

                            result = true;
                            m_ItemMove.Invoke(m_moveModel);
                            // Stops after the first move, so each call moves at most one item and
                            // cells above it are not visited.
                            break;
                        }
                    }

                }
                else if (m_cellArray[i, currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Emty)
                {
                    HoldCheckList[currentCell.Column].Add(m_cellArray[i, currentCell.Column]);
                }
                else if (m_cellArray[i, currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Factory)
                {
                    ApplicationContainer.Instance.EventHolder.OnFactoryAction(m_cellArray[i, currentCell.Column], NeedNewAnchor);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the lowest cell of the empty run that begins at Row + coef. Example with coef 1:
        /// an item in row 2, with rows 3 and 4 empty and row 5 full, gets row 4. If that cell is
        /// Full, Absent, Virtual_Hold, Virtual_Hold_Matching or Ore, a diagonal target is tried
        /// instead. Any other type, or an item already on the last row, gives null.
        /// </summary>
        private MatchThreeCell SuperNewCheckBottomCell(MatchThreeCell currentCell, int coef = 1)
        {
            MatchThreeCell emptyPlaceCell = null;
            if (currentCell.Row != (m_currentLevelModel.rowsCount - 1))
            {
                if (m_cellArray[(currentCell.Row + coef), currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Emty)
                {
                    emptyPlaceCell = m_cellArray[(currentCell.Row + coef), currentCell.Column];

                    // Walks down until the first non-empty cell. The first cell is known to be
                    // empty, so the result is never above Row + coef.
                    for (int i = currentCell.Row + coef; i <= m_currentLevelModel.rowsCount - 1; i++)
                    {
                        if (m_cellArray[i, currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Emty)
                        {
                            emptyPlaceCell = m_cellArray[i, currentCell.Column];
                        }
                        else
                            break;
                    }        
                    return emptyPlaceCell;
                }
                else if ((m_cellArray[(currentCell.Row + coef), currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Full
                    || m_cellArray[(currentCell.Row + coef), currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Absent
                    || m_cellArray[(currentCell.Row + coef), currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Virtual_Hold_Matching
                    || m_cellArray[(currentCell.Row + coef), currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Virtual_Hold
                    || m_cellArray[(currentCell.Row + coef), currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Ore)
                    )
                {
                    // The diagonal search always looks one row below currentCell, even when coef
                    // is 0.
                    emptyPlaceCell = DiagonalBottomMoveCheck(currentCell);
                    return emptyPlaceCell;
                }
            }
            return null;
        }

        /// <summary>
        /// Event-facing entry point that forwards to SuperNewCheckBottomCell with the same
        /// arguments.
        /// </summary>
        private MatchThreeCell CheckBottomCell(MatchThreeCell FullCell, int coef = 1)
        {

            return SuperNewCheckBottomCell(FullCell, coef);
        }
        
        /// <summary>
        /// Interior columns try lower-left before lower-right. Column 0 only tries lower-right, and
        /// the last column only tries lower-left. Returns null on the last row or when no side
        /// passes CheckCellToFall.
        /// </summary>
        private MatchThreeCell DiagonalBottomMoveCheck(MatchThreeCell currentCell, int coef = 1)
        {
            if (currentCell.Row != (m_currentLevelModel.rowsCount - 1))
            {
                if (currentCell.Column != 0 && //check right and left side boundary 
                    currentCell.Column != (m_currentLevelModel.columnsCount - 1))
                {
                    if (CheckCellToFall(m_cellArray[(currentCell.Row + coef), currentCell.Column - 1]))
                    {
                        return m_cellArray[(currentCell.Row + coef), currentCell.Column - 1];
                    }

                    if (CheckCellToFall(m_cellArray[(currentCell.Row + coef), currentCell.Column + 1]))
                    {
                        return m_cellArray[(currentCell.Row + coef), currentCell.Column + 1];
                    }
                }
                else if (currentCell.Column == 0)
                {
                    if (CheckCellToFall(m_cellArray[(currentCell.Row + coef), currentCell.Column + 1]))
                    {
                        return m_cellArray[(currentCell.Row + coef), currentCell.Column + 1];
                    }
                }
                else if (currentCell.Column == m_currentLevelModel.columnsCount - 1)
                {
                    if (CheckCellToFall(m_cellArray[(currentCell.Row + coef), currentCell.Column - 1]))
                    {
                        return m_cellArray[(currentCell.Row + coef), currentCell.Column - 1];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Accepts an empty cell that has no factory connection only if, looking upward in its
        /// column, an Absent or Virtual_Hold cell comes before any Full or In_Action cell. Reaching
        /// the top without meeting either also accepts it. Other cell types, such as Empty or Ore,
        /// are passed over.
        /// </summary>
        private bool CheckCellToFall(MatchThreeCell cell)
        {
            if (cell.CellModel.CellType == TypeOfCell.Cell_Emty && cell.IsFactoryConnect() == false)
            {
                // The scan starts at the candidate itself, which is empty and matches no case, so
                // it effectively begins one row above.
                for (int j = cell.Row; j >= 0; j--)
                {
                    switch (m_cellArray[j, cell.Column].CellModel.CellType)
                    {
                        case TypeOfCell.Cell_Absent:
                        case TypeOfCell.Cell_Virtual_Hold:
                        case TypeOfCell.Cell_Virtual_Hold_Matching:
                            return true;
                        case TypeOfCell.Cell_Full:
                        case TypeOfCell.Cell_In_Action:
                            return false;
                    }
                }
                return true;
            }


            return false;
        }

        /// <summary>
        /// Looks at the cell one step from (row, column) in the given direction and reports whether
        /// it holds typeOfCell. It reads either the level markup (fromMarkup, which needs
        /// levelModel) or the live TilesOnCell. Any two types whose names contain "Rock_Ore" count
        /// as equal.
        /// </summary>
        public bool CheckNeighbourForCell(int row, int column, MatchThreeElementType typeOfCell, Vector2 direction, MatchThreeCell[,] cellArray, bool fromMarkup = false, LevelModel levelModel = null)
        {
            MatchThreeElementType itemType = MatchThreeElementType.M3_None;

            // y is subtracted because rows grow downward. Example: from row 2, column 3, direction
            // (0, 1) gives row 1, column 3, and direction (1, 0) gives row 2, column 4.
            int currentRow = row - (int)direction.y;
            int currentColumn = column + (int)direction.x;

            // Out-of-board neighbours give false. The bounds always come from the analyzer's own
            // level model, even when levelModel is passed.
            if (currentRow < 0 || currentColumn < 0 || currentRow >= m_currentLevelModel.rowsCount || currentColumn >= m_currentLevelModel.columnsCount)
            {
                return false;
            }

            if (fromMarkup == true)
            {
                int typeInt = -1;
                // Only this branch falls through to the final check after the if/else. Every other
                // path returns inside it.
                if (typeOfCell == MatchThreeElementType.M3_Cell)
                {
                    typeInt = levelModel.ModelForMatchTree.CellsMarkup[currentRow, currentColumn];

                    string typeName = Enum.GetName(typeof(MatchThreeElementType), typeInt);
                    itemType = (MatchThreeElementType)Enum.Parse(typeof(MatchThreeElementType), typeName);
                }
                else
                {
                    if (levelModel.ModelForMatchTree.TilesOnCellMarkup[currentRow, currentColumn] != null)
                    {
                        // The markup holds tile ids separated by ':'. Example: "3:7" is tested as
                        // id 3 and then id 7. Empty pieces are skipped and whitespace is trimmed
                        // before int.Parse.
                        string[] splitFlag = levelModel.ModelForMatchTree.TilesOnCellMarkup[currentRow, currentColumn].Split(new char[] { ':' });

                        foreach (var item in splitFlag)
                        {
                            if (string.IsNullOrEmpty(item))
                                continue;

                            char[] charsToTrim = { '\n', '\r', '\t', ' ' };
                            string itemValue = item.Trim(charsToTrim);

                            typeInt = int.Parse(itemValue);
                            string typeName = Enum.GetName(typeof(MatchThreeElementType), typeInt);
                            itemType = (MatchThreeElementType)Enum.Parse(typeof(MatchThreeElementType), typeName);

                            if (itemType == typeOfCell
                                || (itemType.ToString().Contains("Rock_Ore") && typeOfCell.ToString().Contains("Rock_Ore")))
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
            }
            else
            {
                MatchThreeCell tempCell = cellArray[currentRow, currentColumn];

                foreach (var item in tempCell.CellModel.TilesOnCell)
                {
                    itemType = item.CurrentMatchThreeType;
                    if (itemType == typeOfCell || (itemType.ToString().Contains("Rock_Ore") && typeOfCell.ToString().Contains("Rock_Ore")))
                    {
                        return true;
                    }
                }

                return false;
            }

            // For a markup cell, any value other than None, Factory or Generator counts as an
            // existing cell.
            if (typeOfCell == MatchThreeElementType.M3_Cell
                && itemType != MatchThreeElementType.M3_None
                && itemType != MatchThreeElementType.M3_Factory
                && itemType != MatchThreeElementType.M3_Generator)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// For every non-null entry of tilesArray, which is indexed like the board, it collects
        /// each neighbour with the direction to reach it. The neighbour must not already be in
        /// tilesArray, must be a Full or Empty board cell, and must pass CheckTileLevelOnCell. A
        /// cell next to two tiles is added once per tile, so duplicates are possible.
        /// </summary>
        public List<KeyValuePair<MatchThreeCell, Vector2>> CheckPlaceForNewTiles(MatchThreeCell[,] tilesArray, int priority)
        {
            List<KeyValuePair<MatchThreeCell, Vector2>> tempList = new List<KeyValuePair<MatchThreeCell, Vector2>>();
            foreach (var i in tilesArray)
            {
                if (i != null)
                {
                    if (i.Column != 0 //first cell has no element to the left
                    && m_cellArray[i.Row, i.Column - 1] != null
                    && tilesArray[i.Row, i.Column - 1] == null)
                    {
                        if (m_cellArray[i.Row, i.Column - 1].CellModel.CellType == TypeOfCell.Cell_Full
                            || m_cellArray[i.Row, i.Column - 1].CellModel.CellType == TypeOfCell.Cell_Emty)
                        {
                            if (CheckTileLevelOnCell(m_cellArray[i.Row, i.Column - 1], priority))
                            {
                                tempList.Add(new KeyValuePair<MatchThreeCell, Vector2>(m_cellArray[i.Row, i.Column - 1], Vector2.left));
                            }
                        }
                    }

                    if (i.Column != (m_currentLevelModel.columnsCount - 1) //last cell has no element to the right
                        && m_cellArray[i.Row, i.Column + 1] != null
                        && tilesArray[i.Row, i.Column + 1] == null)
                    {
                        if (m_cellArray[i.Row, i.Column + 1].CellModel.CellType == TypeOfCell.Cell_Full
                            || m_cellArray[i.Row, i.Column + 1].CellModel.CellType == TypeOfCell.Cell_Emty)
                        {
                            if (CheckTileLevelOnCell(m_cellArray[i.Row, i.Column + 1], priority))
                            {
                                tempList.Add(new KeyValuePair<MatchThreeCell, Vector2>(m_cellArray[i.Row, i.Column + 1], Vector2.right));
                            }
                        }
                    }

                    if (i.Row != (m_currentLevelModel.rowsCount - 1) //last cell has no element below
                        && m_cellArray[i.Row + 1, i.Column] != null
                        && tilesArray[i.Row + 1, i.Column] == null)
                    {

                        if (m_cellArray[i.Row + 1, i.Column].CellModel.CellType == TypeOfCell.Cell_Full
                            || m_cellArray[i.Row + 1, i.Column].CellModel.CellType == TypeOfCell.Cell_Emty)
                        {
                            if (CheckTileLevelOnCell(m_cellArray[i.Row + 1, i.Column], priority))
                            {
                                tempList.Add(new KeyValuePair<MatchThreeCell, Vector2>(m_cellArray[i.Row + 1, i.Column], Vector2.down));
                            }
                        }
                    }

                    // The upward neighbour is checked only when the tile's row is greater than 1,
                    // so tiles in rows 0 and 1 never add a cell above them.
                    if (i.Row > 1
                        && m_cellArray[i.Row - 1, i.Column] != null
                        && tilesArray[i.Row - 1, i.Column] == null)
                    {

                        if (m_cellArray[i.Row - 1, i.Column].CellModel.CellType == TypeOfCell.Cell_Full
                            || m_cellArray[i.Row - 1, i.Column].CellModel.CellType == TypeOfCell.Cell_Emty)
                        {
                            if (CheckTileLevelOnCell(m_cellArray[i.Row - 1, i.Column], priority))
                            {
                                tempList.Add(new KeyValuePair<MatchThreeCell, Vector2>(m_cellArray[i.Row - 1, i.Column], Vector2.up));
                            }
                        }
                    }
                }
            }
            return tempList;
        }

        private void ChangeNeedAnchorState(int needAnchor)
        {
            NeedNewAnchor = needAnchor;
        }

        /// <summary>
        /// True when the cell has no tiles, or when its highest-priority tile is strictly below
        /// priority. Example: tiles with priorities 1 and 3 pass for priority 4 but fail for
        /// priority 3.
        /// </summary>
        public bool CheckTileLevelOnCell(MatchThreeCell cell, int priority)
        {
            if (cell.CellModel.TilesOnCell.Count == 0)
            {
                return true;
            }


            IEnumerable<MatchThreeTile> tiles = cell.CellModel.TilesOnCell.OrderBy(t => t.Priority);

            if (tiles.Last().Priority < priority)
            {
                return true;
            }

            return false;
        }
    }
}
