/*
 * Resolves destruction on the match-three board: bomb blasts with chaining, delayed blast effects,
 * the per-item clear step with scoring and task counting, a cloud-tile check and a lookup of cells
 * carrying a given tile type. BombExplosion reads a square mask from m_bombsExplosionsModel, marks
 * the cells under it, recursively detonates bomb items it reaches and pushes the affected items
 * into m_listOfMatchingItems, the same list ItemMatch removes rainbow and in-action items from.
 * ItemMatch clears one item, spawns its destroy effect, adjusts moves or anchor spawning, adds
 * score and decrements the two task counters. Both methods call DecreaseFactoryRequest or
 * IncreaseFactoryrequest along their paths, and every score change goes through CalculateScore,
 * which publishes the running total.
 */
namespace Assets.Scripts.Core.Level.MatchThree
{
    using global::System.Collections.Generic;
    using Assets.Scripts.System.Application;
    using MatchThree.MatchThreeItems;
    using global::System;
    using Assets.Scripts.System.Tools;
    using UnityEngine;
    using global::System.Linq;
    using DG.Tweening;
    using global::System.Collections;
    using Assets.Scripts.System.DataBase.Models.Level;
    using global::System.Text.RegularExpressions;
    using Assets.Scripts.DataTools;

    public partial class LevelMatchThree : LevelBase
    {
        /// <summary>
        /// Запуск механизма устранения сцепки
        /// </summary>
        /// <param name="radius">Какому взрыванию соответствует бомба (1,2,3,4)</param>
        /// <param name="currentCell">Ячейка под цетром взрыва</param>
        private List<MatchThreeCell> BombExplosion(MatchThreeCell currentCell, Int32 radius)
        {
            // Collects every cell hit, including cells from chained blasts, so the same cell can
            // appear more than once when an outer and an inner blast both cover it; duplicates
            // only collapse when items are copied into m_listOfMatchingItems at the end.
            List<MatchThreeCell> listOfDestroyedCels = new List<MatchThreeCell>();
            // Определяем координаты центра
            Int32 centerX = currentCell.Row;
            // Row is treated as X and Column as Y throughout, so mask rows follow board rows and
            // mask columns follow board columns.
            Int32 centerY = currentCell.Column;

            //Определяем область удаления с ограничением по границам игрового поля
            Int32 fromY = centerY - radius; if (fromY < 0) fromY = 0;
            // Clamping keeps the scan inside m_fieldCellsArray. Example: radius 2, centre row 0
            // column 6 on an 8-column board gives fromX 0, toX 2, fromY 4, toY 7, because 6 + 2 =
            // 8 is not below columnsCount.
            Int32 fromX = centerX - radius; if (fromX < 0) fromX = 0;
            Int32 toY = centerY + radius; if (toY >= CurrentLevelModel.columnsCount) toY = CurrentLevelModel.columnsCount - 1;
            Int32 toX = centerX + radius; if (toX >= CurrentLevelModel.rowsCount) toX = CurrentLevelModel.rowsCount - 1;

            // [1] - Получаем матрицу взрыва
            Int32 sizeOfExplosionsMassive = radius * 2 + 1;
            // The mask side is 2 * radius + 1, so radius 1 gives a 3x3 mask and radius 4 gives a
            // 9x9 mask.
            Int32[,] resultMatrix = new Int32[sizeOfExplosionsMassive, sizeOfExplosionsMassive];
            // ExplosionsMarkup is indexed by radius - 1, so radius must be 1..4 for the four bomb
            // sizes; each entry must hold at least (2*radius+1)^2 values, read row by row. For radius
            // 2 that is a 5x5 mask of 25 values.
            List<Int32> listOfExplosions = m_bombsExplosionsModel.ExplosionsMarkup[radius - 1];
            // listCount walks the flat markup list in row-major order, filling one mask row before
            // moving to the next.
            Int32 listCount = 0;
            for (Int32 row = 0; row < sizeOfExplosionsMassive; row++)
            {
                for (Int32 column = 0; column < sizeOfExplosionsMassive; column++)
                {
                    resultMatrix[row, column] = listOfExplosions[listCount++];
                }
            }

            // [2] Если на ячейке присутствует бомба - удаляем её
            if (currentCell.CellModel.BombOnCell != null)
            {
                // Unity's Destroy takes effect after the current update, so the bomb object still
                // exists for the rest of this call.
                Destroy(currentCell.CellModel.BombOnCell.gameObject);
            }
            // Setting the centre cell to Cell_Emty before the scan makes it fall into the
            // Cell_Emty case below, so it is added to the result when its mask entry is positive;
            // IsSwap false lets its item reach m_listOfMatchingItems at the end.
            currentCell.IsSwap = false;
            currentCell.CellModel.CellType = TypeOfCell.Cell_Emty;

            // Resetting the centre item to M3_None before the scan stops a chained blast from
            // re-triggering this bomb: when a neighbouring bomb explodes with this cell in range,
            // its type switch falls to default. Without it, two bombs in each other's range would
            // recurse into each other endlessly. ItemOnCell must be non-null here, and ItemMatch
            // later turns a None item whose name contains "Bomb" into M3_Emty_Item.
            currentCell.CellModel.ItemOnCell.CurrentMatchThreeType = MatchThreeElementType.M3_None;
            // [3] - Устранение в определенных ячейках
            for (Int32 row = fromX, row0 = 0; row <= toX; row++, row0++)
            {
                for (Int32 column = fromY, column0 = 0; column <= toY; column++, column0++)
                {
                    // Maps a board cell back into the mask: the centre cell always lands on [radius,
                    // radius]. With radius 2, centre (3,3) and board cell (1,4) this gives mask index
                    // (0,3). Clamping to the board edges only trims the loop, so the indices never
                    // leave the mask.
                    Int32 resRow = (row - centerX) + radius;
                    Int32 resColumn = (column - centerY) + radius;

                    // Entries of zero or less leave the cell untouched; only positive entries
                    // count, which lets the mask describe non-square blast shapes.
                    if (resultMatrix[resRow, resColumn] <= 0) continue;

                    var tempCell = m_fieldCellsArray[row, column];

                    // Only these five cell types are affected; any other type is neither added to
                    // the result nor chained.
                    switch (tempCell.CellModel.CellType)
                    {
                        case TypeOfCell.Cell_Emty:
                        case TypeOfCell.Cell_Full:
                        case TypeOfCell.Cell_Virtual_Hold:
                        case TypeOfCell.Cell_Virtual_Hold_Matching:
                        case TypeOfCell.Cell_Ore:
                            listOfDestroyedCels.Add(tempCell);
                            if (tempCell.CellModel.ItemOnCell != null)
                            {
                                // Colliders are switched off for every affected cell that has an
                                // item, including virtual-hold cells and items that a bomb cannot
                                // destroy.
                                tempCell.CellModel.ItemOnCell.SetCollider(false);
                            }

                            // Chaining needs a non-virtual-hold cell whose item has
                            // IsDestroyByBomb set; virtual-hold cells are still added to the
                            // result above but never detonate a bomb.
                            if ((tempCell.CellModel.CellType != TypeOfCell.Cell_Virtual_Hold_Matching &&
                            tempCell.CellModel.CellType != TypeOfCell.Cell_Virtual_Hold) && tempCell.CellModel.ItemOnCell != null && (tempCell.CellModel.ItemOnCell.IsDestroyByBomb == true))
                            {
                                switch (tempCell.CellModel.ItemOnCell.CurrentMatchThreeType)
                                {
                                    case MatchThreeElementType.M3_Bomb_1:

                                        // Each chained bomb calls DecreaseFactoryRequest once,
                                        // before its own blast is resolved.
                                        DecreaseFactoryRequest();

                                        // The recursive call has already pushed its own items into
                                        // m_listOfMatchingItems; its returned cells are appended
                                        // here and may repeat cells of this blast.
                                        listOfDestroyedCels.AddRange(BombExplosion(tempCell, 1));
                                        // The effect scale is radius + 0.5, delayed by 0.15 s
                                        // through the timer overload.
                                        CreateBombAnimExplosion(tempCell, 1.5f, null, 0.15f);
                                        // The rainbow score is the bomb's own constant plus the
                                        // BOMB_1 constant, so bomb 1 adds twice BOMB_1. Example:
                                        // with BOMB_1 = 2 and BOMB_3 = 6, a chained bomb 3 adds 8.
                                        AddRainbowScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_1 + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_1);

                                        CalculateScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_BOMB_1);
                                        CalculateCoinsCount(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_COIN_COUNT_BOMB_1);
                                        // Coins fly from currentCell, the centre of the blast that
                                        // reached this bomb, not from the chained bomb's own cell.
                                        Singleton<ApplicationContainer>.Instance.EventHolder.DoFlyCoin(currentCell.transform.position,
                                                                                                       Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_COIN_COUNT_BOMB_1);
                                        break;
                                    case MatchThreeElementType.M3_Bomb_2:

                                        DecreaseFactoryRequest();

                                        listOfDestroyedCels.AddRange(BombExplosion(tempCell, 2));
                                        CreateBombAnimExplosion(tempCell, 2.5f, null, 0.15f);
                                        AddRainbowScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_2 + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_1);
                                        CalculateScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_BOMB_2);
                                        CalculateCoinsCount(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_COIN_COUNT_BOMB_2);
                                        Singleton<ApplicationContainer>.Instance.EventHolder.DoFlyCoin(currentCell.transform.position,
                                                                                                       Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_COIN_COUNT_BOMB_2);
                                        break;
                                    case MatchThreeElementType.M3_Bomb_3:

                                        DecreaseFactoryRequest();

                                        listOfDestroyedCels.AddRange(BombExplosion(tempCell, 3));
                                        CreateBombAnimExplosion(tempCell, 3.5f, null, 0.15f);
                                        AddRainbowScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_3 + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_1);
                                        CalculateScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_BOMB_3);
                                        CalculateCoinsCount(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_COIN_COUNT_BOMB_3);
                                        Singleton<ApplicationContainer>.Instance.EventHolder.DoFlyCoin(currentCell.transform.position,
                                                                                                       Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_COIN_COUNT_BOMB_3);

                                        break;
                                    case MatchThreeElementType.M3_Bomb_4:

                                        DecreaseFactoryRequest();

                                        listOfDestroyedCels.AddRange(BombExplosion(tempCell, 4));
                                        CreateBombAnimExplosion(tempCell, 4.5f, null, 0.15f);
                                        AddRainbowScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_4 + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_1);
                                        CalculateScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_BOMB_4);
                                        CalculateCoinsCount(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_COIN_COUNT_BOMB_4);
                                        Singleton<ApplicationContainer>.Instance.EventHolder.DoFlyCoin(currentCell.transform.position,
                                                                                                       Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_COIN_COUNT_BOMB_4);
                                        break;
                                    // Non-bomb items on affected cells are not chained; they are
                                    // only added to the result.
                                    default:
                                        break;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }


            // Each item is added to m_listOfMatchingItems at most once (the Contains check) and
            // only from cells whose IsSwap is false, so duplicate cells from overlapping blasts
            // collapse here.
            foreach (var cell in listOfDestroyedCels)
            {
                if (!m_listOfMatchingItems.Contains(cell.CellModel.ItemOnCell))
                {
                    if (!cell.IsSwap)
                        m_listOfMatchingItems.Add(cell.CellModel.ItemOnCell);
                }
            }
            // The returned list keeps its duplicates; a recursive caller appends it to its own
            // list as is.
            return listOfDestroyedCels;
        }

        /// <summary>
        /// A time of exactly 0 spawns the effect at once; any other value, such as the 0.15 passed
        /// by BombExplosion, goes through the timer overload below.
        /// </summary>
        private void CreateBombAnimExplosion(MatchThreeCell currentCell, float scale, Action onFinish = null, float time = 0)
        {
            if (time == 0)
            {

                // The effect is created as a child of the cell, so it follows the cell's
                // transform, and it is renamed to "<cell name>_<effect name>".
                var explosion = ObjectCreator<AnimationEventHolder>.Create(Singleton<ApplicationContainer>.Instance.GlobalConst.BombExplosionPath, currentCell.transform);
                explosion.name = currentCell.name + "_" + explosion.name;
                // X and Y are zero so the effect sits on the cell's centre, with a fixed local
                // depth offset of -50.
                explosion.transform.localPosition = new Vector3(0, 0, -50);
                // Only X and Y are scaled and Z stays 1; BombExplosion passes radius + 0.5, e.g.
                // 2.5 for radius 2.
                explosion.transform.localScale = new Vector3(scale, scale, 1f);
                if (onFinish != null)
                {
                    // A null onFinish leaves OnTimeTrigger as the prefab set it.
                    explosion.OnTimeTrigger = onFinish;
                }
            }
            else
            {
                // Passing time as the third argument selects the float-before-Action overload; the
                // argument order is what decides the call.
                CreateBombAnimExplosion(currentCell, scale, time, onFinish);
            }
        }

        /// <summary>
        /// Waits time seconds with a timer from AddTimer, then calls with (cell, scale, onFinish),
        /// which binds to the overload above with time defaulting to 0, so the effect is spawned
        /// once and the calls do not loop.
        /// </summary>
        void CreateBombAnimExplosion(MatchThreeCell currentCell, float scale, float time, Action onFinish = null)//вспомогательный метод для функции выше
        {
            var t = AddTimer();
            t.Init(time, () =>
            {
                CreateBombAnimExplosion(currentCell, scale, onFinish);
            });
        }

        /// <summary>
        /// Clears one matched item. bombCollapse marks a call coming from a bomb blast, which
        /// changes how bomb and anchor items are handled; bCell is not read here.
        /// </summary>
        private void ItemMatch(MatchThreeItem item, bool bombCollapse = false, MatchThreeCell bCell = null)
        {
            // Colliders of every item in the item's column, across all rows of the level model,
            // are switched off on each call, before any of the early returns below.
            for (int i = 0; i < m_levelModel.ModelForMatchTree.RowsCount; i++)
            {
                if (m_fieldCellsArray[i, item.CurrentCell.Column].CellModel.ItemOnCell != null)
                {
                    m_fieldCellsArray[i, item.CurrentCell.Column].CellModel.ItemOnCell.SetCollider(false);
                }
            }
            if (bombCollapse)
            {
                // Under bomb collapse, a bomb item whose type BombExplosion reset to M3_None
                // becomes M3_Emty_Item; the check relies on the item's GameObject name containing
                // "Bomb".
                if (item.CurrentCell.CellModel.ItemOnCell != null && item.CurrentCell.CellModel.ItemOnCell.name.Contains("Bomb") && item.CurrentCell.CellModel.ItemOnCell.CurrentMatchThreeType == MatchThreeElementType.M3_None)
                    item.CurrentCell.CellModel.ItemOnCell.CurrentMatchThreeType = MatchThreeElementType.M3_Emty_Item;
            }
            // A cell that still holds a bomb object under bomb collapse only decreases the factory
            // request and returns, with no score, task or type change.
            if (bombCollapse && item.CurrentCell.CellModel.BombOnCell != null)
            {
                DecreaseFactoryRequest();
                return;
            }
            // In-action cells and rainbow items decrease the factory request and leave the
            // matching list; the ice branch below skips them by the same test, and if such an item
            // also has ice, the final else decreases a second time.
            if (item.CurrentCell.CellModel.CellType == TypeOfCell.Cell_In_Action || item.CurrentMatchThreeType == MatchThreeElementType.M3_Rainbow)
            {
                DecreaseFactoryRequest();
                m_listOfMatchingItems.Remove(item);
            }



            // Only items without ice are cleared; an iced item takes the else at the end and its
            // ice level is not changed here.
            if (item.IceLevel == 0)
            {
                if (item.CurrentCell.CellModel.CellType != TypeOfCell.Cell_In_Action && item.CurrentMatchThreeType != MatchThreeElementType.M3_Rainbow)
                {
                    // Anchors reached by a bomb collapse return with no counter change, so an
                    // anchor is collected only through a normal match.
                    if (bombCollapse && item.CurrentMatchThreeType == MatchThreeElementType.M3_Anchor)
                    {
                        return;
                    }
                    // Only items that can move diagonally are cleared; any other item with no ice
                    // passes through without score or task changes.
                    if (item.ItemHoldType == ItemHoldType.Item_Can_Move_Diagonal)
                    {
                        // Clearing empties the cell, sets the sprite's alpha to 0 while keeping
                        // its RGB, and shifts the morph offset to (-1, -1); the item's GameObject
                        // itself is not destroyed here.
                        item.CurrentCell.CellModel.CellType = TypeOfCell.Cell_Emty;
                        item.m_spriteRenderer.color = new Color(item.m_spriteRenderer.color.r, item.m_spriteRenderer.color.g, item.m_spriteRenderer.color.b, 0.0f);
                        item.MorphingRenderer.offset = new Vector2(-1, -1);
                        switch (item.CurrentMatchThreeType)
                        {
                            // Each chip colour spawns its own destroy effect as a child of the
                            // cell at the cell position plus m_itemPosCorrection, then increases
                            // the factory request.
                            case MatchThreeElementType.M3_Chip_White:
                                var chipWhite = ObjectCreator<GameObject>.CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.ChipDestroyWhitPath, item.CurrentCell.transform);
                                chipWhite.transform.position = item.CurrentCell.transform.position + m_itemPosCorrection;
                                IncreaseFactoryrequest();
                                break;
                            case MatchThreeElementType.M3_Chip_Blue:
                                var chipBlue = ObjectCreator<GameObject>.CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.ChipDestroyBluePath, item.CurrentCell.transform);
                                chipBlue.transform.position = item.CurrentCell.transform.position + m_itemPosCorrection;
                                IncreaseFactoryrequest();
                                break;
                            case MatchThreeElementType.M3_Chip_Red:
                                var chipRed = ObjectCreator<GameObject>.CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.ChipDestroyRedPath, item.CurrentCell.transform);
                                chipRed.transform.position = item.CurrentCell.transform.position + m_itemPosCorrection;
                                IncreaseFactoryrequest();
                                break;
                            case MatchThreeElementType.M3_Chip_Green:
                                var chipGreen = ObjectCreator<GameObject>.CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.ChipDestroyGreenPath, item.CurrentCell.transform);
                                chipGreen.transform.position = item.CurrentCell.transform.position + m_itemPosCorrection;
                                IncreaseFactoryrequest();
                                break;
                            case MatchThreeElementType.M3_Chip_Purple:
                                var chipPurple = ObjectCreator<GameObject>.CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.ChipDestroyPurplePath, item.CurrentCell.transform);
                                chipPurple.transform.position = item.CurrentCell.transform.position + m_itemPosCorrection;
                                IncreaseFactoryrequest();
                                break;
                            case MatchThreeElementType.M3_Chip_Yellow:
                                var chipYellow = ObjectCreator<GameObject>.CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.ChipDestroyYellowPath, item.CurrentCell.transform);
                                chipYellow.transform.position = item.CurrentCell.transform.position + m_itemPosCorrection;
                                IncreaseFactoryrequest();
                                break;
                            case MatchThreeElementType.M3_Anchor:
                                    // The counter comes from whichever task tracks anchors, task
                                    // one first, and stays 0 when neither does; it is read before
                                    // the task decrement below. If it exceeds AnchorsOnMoment
                                    // another anchor is queued: 5 remaining with AnchorsOnMoment 3
                                    // queues one, 3 remaining does not.
                                    var counter = 0;
                                    if (m_taskOneType == MatchThreeElementType.M3_Anchor)
                                        counter = m_taskOneCounter;
                                    else if(m_taskTwoType == MatchThreeElementType.M3_Anchor)
                                        counter = m_taskTwoCounter;
                                    if (counter > m_levelModel.ModelForMatchTree.AnchorsOnMoment)
                                    {
                                        _movesToAnotherAnchor = 1;
                                        _anchorsForBorn++;
                                    }
                                    IncreaseFactoryrequest();
       
                                
                                break;
                            case MatchThreeElementType.M3_Freak:
                                var freek = ObjectCreator<GameObject>.CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.FreekDestroyAnimPath, item.CurrentCell.transform);
                                freek.transform.position = item.CurrentCell.transform.position + m_itemPosCorrection;
                                IncreaseFactoryrequest();
                                break;
                            case MatchThreeElementType.M3_ItemAddMove:
                                // Profile Mode above 0 adds moves; otherwise the count is reduced
                                // and clamped at 0, e.g. 7 moves minus 5 leaves 2, while 3 minus 5
                                // leaves 0. Only this branch updates the moves text directly.
                                if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
                                {
                                    IncreaseMove((item as ItemAddMove).AddMoveCount);
                                }
                                else
                                {
                                    if (m_movesCount >= (item as ItemAddMove).AddMoveCount)
                                    {
                                        m_movesCount -= (item as ItemAddMove).AddMoveCount;
                                    }
                                    else
                                    {
                                        m_movesCount = 0;
                                    }

                                    ChangeMovesText(m_movesCount);
                                }
                                // The cast needs an ItemAddMove, since the item's type is
                                // M3_ItemAddMove; its move-count label is destroyed along with the
                                // cleared item.
                                Destroy((item as ItemAddMove).AddMoveText.gameObject);
                                IncreaseFactoryrequest();
                                break;
                            case MatchThreeElementType.M3_Balloon_White:
                            case MatchThreeElementType.M3_Balloon_Blue:
                            case MatchThreeElementType.M3_Balloon_Red:
                            case MatchThreeElementType.M3_Balloon_Green:
                            case MatchThreeElementType.M3_Balloon_Purple:
                            case MatchThreeElementType.M3_Balloon_Yellow:
                                // Balloons destroy the balloon object and are unregistered from
                                // the line model; unlike chips they do not increase the factory
                                // request.
                                Destroy(item.CurrentCell.CellModel.BalloonOnCell);
                                MatchThreeLineModel.RemoveFromBalloonsOnField(item);
                                break;
                            default:
                                break;
                        }

                        // Every cleared item scores the MATCH constant, including balloons and
                        // types handled by the default case.
                        CalculateScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_MATCH);

                        bool taskOneCollected = false;
                        // A task matches on the exact type, or on any balloon colour when the task
                        // is a balloon task, whose sprite then uses M3_Balloon_Target. Example: a
                        // red balloon with task one set to blue balloons and counter 2 counts
                        // toward task one, leaving 1.
                        if (item.CurrentMatchThreeType == m_taskOneType || (item.CurrentMatchThreeType.ToString().Contains("Balloon") && m_taskOneType.ToString().Contains("Balloon")))
                        {
                            if (m_taskOneCounter > 0)
                            {
                                MatchThreeElementType type = m_taskOneType;
                                if (item.CurrentMatchThreeType.ToString().Contains("Balloon") && m_taskOneType.ToString().Contains("Balloon"))
                                {
                                    type = MatchThreeElementType.M3_Balloon_Target;
                                }
                                ItemData dataForTaskOne = new ItemData();
                                dataForTaskOne.Texture = GetSprite(type);
                                dataForTaskOne.Position = item.CurrentCell.transform.position;
                                m_taskOneCounter--;
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnM3CollectTaskItem(dataForTaskOne, 1);
                                taskOneCollected = true;
                            }
                        }
                        // One item counts toward at most one task: task two is checked only when
                        // task one did not take it, which includes task one matching with its
                        // counter already at 0.
                        if (!taskOneCollected && (item.CurrentMatchThreeType == m_taskTwoType || (item.CurrentMatchThreeType.ToString().Contains("Balloon") && m_taskTwoType.ToString().Contains("Balloon"))))
                        {
                            if (m_taskTwoCounter > 0)
                            {
                                MatchThreeElementType type = m_taskTwoType;
                                if (item.CurrentMatchThreeType.ToString().Contains("Balloon") && m_taskTwoType.ToString().Contains("Balloon"))
                                {
                                    type = MatchThreeElementType.M3_Balloon_Target;
                                }
                                ItemData dataForTaskTwo = new ItemData();

                                dataForTaskTwo.Texture = GetSprite(type);
                                dataForTaskTwo.Position = item.CurrentCell.transform.position;
                                m_taskTwoCounter--;
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnM3CollectTaskItem(dataForTaskTwo, 2);
                            }
                        }
                        // Once the type is M3_Emty_Item, a repeat call for this item no longer
                        // matches a task type.
                        item.CurrentMatchThreeType = MatchThreeElementType.M3_Emty_Item;
                    }
                }
            }
            else
            {
                DecreaseFactoryRequest();
            }

        }

        /// <summary>
        /// Returns true when ACell carries a cloud tile; BCell's cloud tiles also count, but only
        /// when ACell holds a rainbow or a bomb.
        /// </summary>
        private bool CheckCellForClouds(MatchThreeCell ACell, MatchThreeCell BCell = null)
        {
            bool result = false;
            var tiles = ACell.CellModel.TilesOnCell.Where(x => x.CurrentMatchThreeType == MatchThreeElementType.M3_Clouds);

            if (tiles.Count() > 0)
            {
                result = true;
            }
            if (BCell != null)
            {

                if (ACell.CellModel.RainbowOnCell != null || ACell.CellModel.BombOnCell != null)
                {
                    if (!result)
                    {
                        // Checked only while result is still false, so BCell's tiles are read only
                        // when ACell has no clouds of its own.
                        var tiles2 = BCell.CellModel.TilesOnCell.Where(x => x.CurrentMatchThreeType == MatchThreeElementType.M3_Clouds);
                        if (tiles2.Count() > 0)
                        {
                            result = true;
                        }
                    }
                }
                else if (ACell.CellModel.RainbowOnCell != null && BCell.CellModel.BombOnCell != null)
                {
                    var tiles2 = ACell.CellModel.TilesOnCell.Where(x => x.CurrentMatchThreeType == MatchThreeElementType.M3_Clouds);

                    if (tiles2.Count() > 0)
                    {
                        result = true;
                    }
                }

            }
            return result; ;
        }

        /// <summary>
        /// m_score accumulates and the event receives the running total, not the increment: with
        /// m_score 100, adding 50 publishes 150.
        /// </summary>
        private void CalculateScore(float scoreCount)
        {
            m_score += scoreCount;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnAddScore(m_score);
        }

        /// <summary>
        /// The float is formatted with ToString, so a whole count such as 12 is shown as "12".
        /// </summary>
        private void ChangeMovesText(float movesChanger)
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeMovesInIngamePanel(movesChanger.ToString());
        }

        //массив содержащий клетки с определенным заданием триммера для проверки условий завершения задания
        private MatchThreeCell[,] GetTilesArray(MatchThreeElementType tileType)
        {
            // A new array is allocated on each call, sized from the global row and column
            // constants rather than the level model's counts, stored in m_tilesArray and returned,
            // so the caller gets the same instance as the field. m_fieldCellsArray must be at
            // least that size.
            m_tilesArray = new MatchThreeCell[Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_ROWS_COUNT,
                                              Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_COLUMNS_COUNT];
            for (Int32 i = 0; i < Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_ROWS_COUNT; i++)
            {
                for (Int32 j = 0; j < Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_COLUMNS_COUNT; j++)
                {
                    if (m_fieldCellsArray[i, j].CellModel.TilesOnCell.Count > 0)
                    {
                        foreach (var tile in m_fieldCellsArray[i, j].CellModel.TilesOnCell)
                        {
                            if (tile.CurrentMatchThreeType == tileType)
                            {
                                // A cell is stored at the first tile of the requested type;
                                // positions without one stay null, and break skips the remaining
                                // tiles on that cell.
                                m_tilesArray[i, j] = m_fieldCellsArray[i, j];
                                break;
                            }
                        }
                    }

                }
            }
            return m_tilesArray;
        }
    }
}
