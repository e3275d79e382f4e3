/*
 * Sets up the match-three level's side backgrounds, connects the level's handlers to the shared
 * event holder, builds tile sprites from the sprite atlas by checking each cell's neighbours, and
 * turns swaps into collapses. SwapCollapse does the core work. It asks the analyzer for match
 * lists around both swapped cells, sends bombs and rainbow items to their special actions, and
 * charges moves. It passes matches of three or more to TotalCollapse and otherwise animates the
 * swap back. TotalCollapse destroys matched items, spreads clouds, changes tiles and can turn a
 * longer match into a bomb. These methods share m_listOfMatchingItems, m_listOfMovingItems,
 * m_factoryRequestCounter, m_boostBeOnCloud and the m_AnalysisCoroutine enumerator, which a hand
 * swap stops and later restarts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models;
using Assets.Scripts.System.DataBase.Models.Level;
using DG.Tweening;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Core.Level.MatchThree
{
    public partial class LevelMatchThree : LevelBase
    {

        #region Initialize Background

        /// <summary>
        /// Places the left and right background pieces just outside the screen edges from
        /// ApplicationContainer and gives them sprites. An aspect ratio below 1.5 uses the 3x4
        /// images with wider offsets, and anything else uses the 16x9 images with 1.3-unit offsets.
        /// Both pieces keep the left piece's current local y and get z of -1.
        /// </summary>
        private void InitializeBackground()
        {
            // The tests below use strict less-than, so with the value 1.5 the 16x9 branch and the
            // 1.3 offsets are chosen.
            float aspectRatio = 1.5f;
            // The integer overload of Random.Range excludes its upper bound, so this gives 0, 1, 2
            // or 3.
            int randomBG = UnityEngine.Random.Range(0, 4);
            Vector3 LeftPosition = new Vector3();
            Vector3 RightPosition = new Vector3();
            if (aspectRatio < 1.5f)
            {
                // With a ScrenMinPoint.x of -5, the left piece lands at x -7.8, which is 2.8 units
                // beyond the visible edge.
                LeftPosition = new Vector3(
                    Singleton<ApplicationContainer>.Instance.ScrenMinPoint.x - 2.8f,
                    m_bgLeftSide.transform.localPosition.y, -1f);
                RightPosition = new Vector3(
                    Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.x + 3f,
                    m_bgLeftSide.transform.localPosition.y, -1f);

                // On mobile both pieces move 1 unit toward the centre, so the -7.8 example becomes
                // -6.8.
                if (Singleton<ApplicationContainer>.Instance.IsMobile)
                {
                    LeftPosition.x += 1f;
                    RightPosition.x -= 1f;
                }
            }
            else
            {
                LeftPosition = new Vector3(
                    Singleton<ApplicationContainer>.Instance.ScrenMinPoint.x - 1.3f,
                    m_bgLeftSide.transform.localPosition.y, -1f);
                RightPosition = new Vector3(
                    Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.x + 1.3f,
                    m_bgLeftSide.transform.localPosition.y, -1f);
            }

            // In both sprite arrays, index 0 holds the left piece and index 1 holds the right
            // piece.
            m_bgLeftSide.sprite = aspectRatio < 1.5f ? m_bgImages3x4[0] : m_bgImages16x9[0];
            m_bgLeftSide.transform.localPosition = LeftPosition;
            m_bgRightSide.sprite = aspectRatio < 1.5f ? m_bgImages3x4[1] : m_bgImages16x9[1];
            m_bgRightSide.transform.localPosition = RightPosition;
            Sprite centerSprite = null;
            switch (randomBG + 10)
            {
                case 0:
                    centerSprite = aspectRatio < 1.5f ? m_bgImages3x4[4] : m_bgImages16x9[4];
                    break;
                case 1:
                    centerSprite = aspectRatio < 1.5f ? m_bgImages3x4[5] : m_bgImages16x9[5];
                    break;
                case 2:
                    centerSprite = aspectRatio < 1.5f ? m_bgImages3x4[6] : m_bgImages16x9[6];
                    break;
                case 3:
                    centerSprite = aspectRatio < 1.5f ? m_bgImages3x4[7] : m_bgImages16x9[7];
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Events

        #region InitEvents

        /// <summary>
        /// Subscribes this level's handlers to the global event holder. Each += here has a matching
        /// -= in UnInitEvent, and the two lists must stay in step. A handler left subscribed keeps
        /// this level reachable from the singleton and keeps receiving events. Calling InitEvent
        /// twice without UnInitEvent adds each delegate twice, so each handler would then run twice
        /// per event.
        /// </summary>
        private void InitEvent()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSwapCollapseEvent += this.SwapCollapse;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSwapTwoCellsEnvent += this.SwapTwoCells;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnEraseActivateEvent += this.EraseToggle;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnEraseDeactivateEvent += this.EraseDeactivate;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnEraseCellEvent += this.EraseCell;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBombCollapsEvent += this.BombCollaps;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnM3ChangeTaskCounterEvent += ChangeTaskCounter;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowMatchThreeTutorialEvent +=
                ShowMatchThreeTutorial;

            Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadButtonClickEvent += OnRestart;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatchesEvent +=
                StartCheckForPotentialMatches;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnStopCheckForPotentialMatchesEvent +=
                StopCheckForPotentialMatches;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnMoveEndEvent += MoveEnd;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColidersEvent +=
                ActivityChangeColiders;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowHammerHighLightEvent += ShowHammerHighLight;

            // factory request counter
            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemMatchFactoryEvent += DecreaseFactoryRequest;
            // Lets other code ask, through the event holder, for the square sprite set built by
            // GenerateSquareTile.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnGenerateSquareTileEvent += GenerateSquareTile;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetIsFallingEvent += SetIsFalling;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetMoveStartEvent += SetMoveStart;
            //console events
            Singleton<ApplicationContainer>.Instance.EventHolder.OnWinLevelCommandEvent += ConsoleWinLevel;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnGetMatchTheeElementPrefabEvent += GetMatchElementPrefab;

        }

        #endregion

        #region UnInitEvents

        /// <summary>
        /// Undoes every subscription made in InitEvent, in the same order, and then calls
        /// MatchThreeLineModel.InitMatchThreeLineModel as the final step.
        /// </summary>
        private void UnInitEvent()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSwapCollapseEvent -= this.SwapCollapse;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSwapTwoCellsEnvent -= this.SwapTwoCells;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnEraseActivateEvent -= this.EraseToggle;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnEraseDeactivateEvent -= this.EraseDeactivate;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnEraseCellEvent -= this.EraseCell;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBombCollapsEvent -= this.BombCollaps;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnM3ChangeTaskCounterEvent -= ChangeTaskCounter;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowMatchThreeTutorialEvent -=
                ShowMatchThreeTutorial;
            
            Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadButtonClickEvent -= OnRestart;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatchesEvent -=
                StartCheckForPotentialMatches;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnStopCheckForPotentialMatchesEvent -=
                StopCheckForPotentialMatches;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnMoveEndEvent -= MoveEnd;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColidersEvent -=
                ActivityChangeColiders;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowHammerHighLightEvent -= ShowHammerHighLight;

            // factory request counter
            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemMatchFactoryEvent -= DecreaseFactoryRequest;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnGenerateSquareTileEvent -= GenerateSquareTile;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetIsFallingEvent -= SetIsFalling;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetMoveStartEvent -= SetMoveStart;
            //console events
            Singleton<ApplicationContainer>.Instance.EventHolder.OnWinLevelCommandEvent -= ConsoleWinLevel;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnGetMatchTheeElementPrefabEvent -= GetMatchElementPrefab;

            MatchThreeLineModel.InitMatchThreeLineModel();
        }

        #endregion

        #endregion

        #region SpriteControll

        /// <summary>
        /// Looks up the atlas sprite whose name is the enum member's name, so atlas entries must be
        /// named exactly like the MatchThreeElementType values (for example "M3_Generator").
        /// </summary>
        public Sprite GetSprite(MatchThreeElementType currentType)
        {
            Sprite sprite = null;
            sprite = m_spriteAtlas.GetSprite(currentType.ToString());
            return sprite;

        }

        #endregion

        #region Methods

        /// <summary>
        /// Clears the per-level move bookkeeping (the moving-items list, rainbow score, move count
        /// and factory request counter) before a level is built or restarted.
        /// </summary>
        private void ResetVariables()
        {
            this.m_listOfMovingItems.Clear();
            this.m_rainbowScore = 0;
            this.m_movesCount = 0;
            this.m_rainbowScore = 0;
            m_factoryRequestCounter = 0;
        }

        private void LevelBuildComplete()
        {
        }

        #region Get SpritesFor One Cells

        /// <summary>
        /// Convenience overload that always passes fromMarkup as true to the full version.
        /// </summary>
        public List<Sprite> GenerateTiledSprites(Vector2 coords, string spritePrefix,
            MatchThreeElementType currentType, LevelModel levelModel)
        {
            return GenerateTiledSprites(coords, spritePrefix, currentType, levelModel, true);
        }

        /// <summary>
        /// Returns eight sprites in pairs for quarters 1 to 4: [Q1, C1, Q2, C2, Q3, C3, Q4, C4].
        /// Each Q is the quarter sprite and each C is prefix_C{i} when GenerateQuarterSprite
        /// reports that a corner is needed, or null otherwise. coords.x is used as the row and
        /// coords.y as the column, both truncated by the int cast.
        /// </summary>
        public List<Sprite> GenerateTiledSprites(Vector2 coords, string spritePrefix,
            MatchThreeElementType currentType, LevelModel levelModel, bool fromMarkup)
        {
            List<Sprite> spriteList = new List<Sprite>();
            
            // Each call's out argument overwrites this flag, so it only ever describes the quarter
            // just generated.
            bool unusedNeedAngle = false;
            for (int i = 1; i <= 4; i++)
            {
                spriteList.Add(GenerateQuarterSprite(i, (int) coords.x, (int) coords.y, spritePrefix, currentType,
                    levelModel, fromMarkup, false, out unusedNeedAngle));
                if (unusedNeedAngle)
                    spriteList.Add(m_spriteAtlas.GetSprite(spritePrefix + "_C" + i));
                else
                    spriteList.Add(null);
            }

            return spriteList;
        }

        #endregion

        #region Get SpritesFor Three Cells

        /// <summary>
        /// Builds the same eight-entry layout without reading the field. forceMakeSquare skips
        /// every neighbour check, so row, column and level model are ignored. Each quarter resolves
        /// to prefix_HV{i} (or null for empty and factory types, or the whole generator sprite),
        /// and every corner slot is null.
        /// </summary>
        public List<Sprite> GenerateSquareTile(string spritePrefix, MatchThreeElementType currentType)
        {
            List<Sprite> spriteList = new List<Sprite>();
            LevelModel unusedLevelModel = null;
            bool unusedNeedAngle = false;
            for (int i = 1; i <= 4; i++)
            {
                spriteList.Add(GenerateQuarterSprite(i, 0, 0, spritePrefix, currentType, unusedLevelModel, false,
                    true, out unusedNeedAngle));
                spriteList.Add(null);
            }

            return spriteList;
        }

        #endregion

        #region GenerateQuarterSprite

        /// <summary>
        /// Picks the sprite for one quarter of a cell from three neighbours that the analyzer
        /// compares against currentType: one horizontal, one vertical and the diagonal between
        /// them. The suffix is N, H, V or HV plus the quarter number. needAngle tells the caller
        /// whether to add the corner sprite prefix_C{quarter}.
        /// </summary>
        private Sprite GenerateQuarterSprite(int quarter, int row, int column, string spritePrefix,
            MatchThreeElementType currentType, LevelModel levelModel, bool fromMarkup, bool forceMakeSquare,
            out bool needAngle)
        {
            // Empty cells and factories get no quarter art at all.
            if (currentType == MatchThreeElementType.M3_Emty_Item || currentType == MatchThreeElementType.M3_Factory)
            {
                needAngle = false;
                return null;
            }

            // A generator uses its single whole sprite for every quarter, found by enum name, with
            // no edge variants.
            if (currentType == MatchThreeElementType.M3_Generator)
            {
                needAngle = false;
                return GetSprite(currentType);
            }

            Vector2 diagVector = Vector2.zero;
            Vector2 firstVector = Vector2.zero;
            Vector2 secondVector = Vector2.zero;

            // Quarter 1 looks left/up, 2 right/up, 3 left/down and 4 right/down. A quarter outside
            // 1 to 4 leaves all three vectors at zero.
            switch (quarter)
            {
                case 1:
                    diagVector = Vector2.left + Vector2.up;
                    firstVector = Vector2.left;
                    secondVector = Vector2.up;
                    break;
                case 2:
                    diagVector = Vector2.right + Vector2.up;
                    firstVector = Vector2.right;
                    secondVector = Vector2.up;
                    break;
                case 3:
                    diagVector = Vector2.left + Vector2.down;
                    firstVector = Vector2.left;
                    secondVector = Vector2.down;
                    break;
                case 4:
                    diagVector = Vector2.right + Vector2.down;
                    firstVector = Vector2.right;
                    secondVector = Vector2.down;
                    break;
            }

            bool diagOk = false;
            bool firstOk = false;
            bool secondOk = false;

            // When forced square, all three flags stay false, which leads to the _HV branch below.
            if (!forceMakeSquare)
            {
                diagOk = m_matchThreeAnalyzer.CheckNeighbourForCell(row, column, currentType, diagVector,
                    m_fieldCellsArray, fromMarkup, levelModel);

                firstOk = m_matchThreeAnalyzer.CheckNeighbourForCell(row, column, currentType, firstVector,
                    m_fieldCellsArray, fromMarkup, levelModel);

                secondOk = m_matchThreeAnalyzer.CheckNeighbourForCell(row, column, currentType, secondVector,
                    m_fieldCellsArray, fromMarkup, levelModel);
            }

            // By default a corner is needed when the diagonal matches but the horizontal side does
            // not. Darkness narrows this rule below.
            needAngle = diagOk && !firstOk;

            // A matching diagonal, or matching horizontal and vertical sides together, counts as
            // an inner quarter and normally gets the _N sprite.
            if (diagOk || (firstOk && secondOk))
            {
                // Darkness gets edge sprites even when the diagonal matches. Diagonal only gives
                // HV. Diagonal plus vertical gives V and needs a corner. Diagonal plus horizontal
                // gives H. Only when both sides match does it reach N.
                if (currentType == MatchThreeElementType.M3_Darkness)
                {
                    needAngle = diagOk && !firstOk && secondOk;
                    if (diagOk && !firstOk && !secondOk)
                        return m_spriteAtlas.GetSprite(spritePrefix + "_HV" + quarter);
                    if (!firstOk)
                        return m_spriteAtlas.GetSprite(spritePrefix + "_V" + quarter);
                    if (!secondOk)
                        return m_spriteAtlas.GetSprite(spritePrefix + "_H" + quarter);
                }

                return m_spriteAtlas.GetSprite(spritePrefix + "_N" + quarter);
            }
            else
            {
                // This branch runs only when the diagonal fails and the two sides don't both
                // match, so at most one side is true. Vertical alone gives V, horizontal alone
                // gives H, and neither gives HV. For example, in quarter 1 with only the cell
                // above matching, the result is prefix_V1.
                if (secondOk)
                    return m_spriteAtlas.GetSprite(spritePrefix + "_V" + quarter);

                if (firstOk)
                    return m_spriteAtlas.GetSprite(spritePrefix + "_H" + quarter);

                return m_spriteAtlas.GetSprite(spritePrefix + "_HV" + quarter);
            }
        }

        #endregion

        #region SWAP-COLLAPS

        /// <summary>
        /// Resolves a swap of two cells, or a single shifted cell when one argument is null, after
        /// the items have moved. The order is: special rainbow cases (which return early), merging
        /// matches into m_listOfMatchingItems, anchors, bombs, move charges, collapses, and finally
        /// either an animated undo when nothing matched or clearing the IsSwap flags and restarting
        /// analysis. A balloon move skips the bomb and rainbow checks, the move charges and the
        /// undo.
        /// </summary>
        private void SwapCollapse(MatchThreeCell aCell, MatchThreeCell bCell, bool isMovedByHand = false,
            bool isBalloonMove = false)
        {
            // Set when the rainbow's partner already forms a match longer than three, which is
            // then collapsed before the rainbow acts.
            bool isRainbowInvoked = false;

            if (isMovedByHand)
            {
                // A hand swap announces the move start, plays the swap sound and stops the
                // analysis coroutine so it doesn't run during the move. StopCoroutine needs the
                // same enumerator instance that is later passed to StartCoroutine.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetMoveStart(true);
                Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("m3/swap_fishek");
                StopCoroutine(m_AnalysisCoroutine);
            }

            // Both lists start empty, so a null cell counts as zero matches in the count tests
            // below.
            List<MatchThreeCell> aList = new List<MatchThreeCell>();
            List<MatchThreeCell> bList = new List<MatchThreeCell>();
            MatchThreeCell bombCell = null;
            // True only when the bomb came from aCell. It decides which cell is passed as the
            // other argument to OnBombCollaps.
            bool movedBomb = false;


            if (aCell != null)
            {
                // Only aCell's query receives isMovedByHand, while bCell's query always passes
                // false.
                aList = m_matchThreeAnalyzer.GetAllMatches(aCell, m_fieldCellsArray, isMovedByHand);
                if (bCell != null)
                {
                    bList = m_matchThreeAnalyzer.GetAllMatches(bCell, m_fieldCellsArray, false);
                }

                //Если смещение было сделанно со сьвапом вручную и является бомбой и это не смещение баллонами
                if (!isBalloonMove)
                {
                    // A bomb is recognised by its enum name containing "Bomb", so every type named
                    // that way takes this path.
                    if (isMovedByHand && aCell.CellModel.ItemOnCell.CurrentMatchThreeType.ToString().Contains("Bomb"))
                    {
                        movedBomb = true;
                        bombCell = aCell;
                    }
                    else if (isMovedByHand && aCell.CellModel.ItemOnCell.CurrentMatchThreeType ==
                             MatchThreeElementType.M3_Rainbow) //если таскаем радужного с помощью свапа
                    {
                        // A rainbow swapped with an empty item, an anchor or an add-move item
                        // skips the rainbow actions and is treated like any other item below.
                        if (bCell != null) //и на клетке не на пустая
                        {
                            if (bCell.CellModel.ItemOnCell.CurrentMatchThreeType !=
                                MatchThreeElementType.M3_Emty_Item &&
                                bCell.CellModel.ItemOnCell.CurrentMatchThreeType != MatchThreeElementType.M3_Anchor &&
                                bCell.CellModel.ItemOnCell.CurrentMatchThreeType !=
                                MatchThreeElementType.M3_ItemAddMove)
                            {
                                // Remembers whether the swap touches clouds. TotalCollapse reads
                                // this flag later for explosion matches and resets it there.
                                m_boostBeOnCloud = CheckCellForClouds(aCell, bCell);
                                if (bCell.CellModel.ItemOnCell.CurrentMatchThreeType ==
                                    MatchThreeElementType.M3_Rainbow) //и на клетке с радужным
                                {
                                    // Two rainbows run a combined action. The analysis coroutine
                                    // is restarted here because the return below skips the restart
                                    // at the end of the method.
                                    StartCoroutine(TwoRainbowsCollapseAction(aCell.CellModel.ItemOnCell,
                                        bCell.CellModel.ItemOnCell));
                                    if (isMovedByHand)
                                    {
                                        StartCoroutine(m_AnalysisCoroutine);
                                    }
                                }
                                else
                                {
                                    // Copies the partner's type, colour flag and cell into a
                                    // detached item before the collapse below runs, and hands that
                                    // copy to RainbowAction.
                                    MatchThreeItem invokedItem = new MatchThreeItem();
                                    invokedItem.CurrentMatchThreeType = bCell.CellModel.ItemOnCell.CurrentMatchThreeType;
                                    invokedItem.IsItemColor = bCell.CellModel.ItemOnCell.IsItemColor;
                                    invokedItem.CurrentCell = bCell;
                                    // Only a partner match of four or more is collapsed first. A
                                    // plain three is not collapsed in this branch.
                                    if (bList.Count() > 3)
                                    {
                                        isRainbowInvoked = true;
                                        TotalCollapse(bList, false, false, true);
                                    }

                                    StartCoroutine(RainbowAction(aCell.CellModel.ItemOnCell, invokedItem,
                                        isRainbowInvoked));
                                    if (isRainbowInvoked)
                                    {
                                        bCell.IsSwap = false;
                                    }
                                }

                                // Returning here skips the anchor, bomb and move-charge handling,
                                // the normal collapses and the undo below.
                                return;
                            }
                        }
                    }
                }


                // Adds the matched items to the shared list, skipping any already there so
                // repeated calls don't add duplicates.
                foreach (var item in aList)
                {
                    if (!m_listOfMatchingItems.Contains(item.CellModel.ItemOnCell))
                    {
                        m_listOfMatchingItems.Add(item.CellModel.ItemOnCell);
                    }
                }
            }

            if (bCell != null)
            {
                // Both lists are queried again, so the aList used from here on reflects the board
                // at this point.
                bList = m_matchThreeAnalyzer.GetAllMatches(bCell, m_fieldCellsArray, false);
                if (aCell != null)
                {
                    aList = m_matchThreeAnalyzer.GetAllMatches(aCell, m_fieldCellsArray, isMovedByHand);
                }

                //Если смещение было сделанно со сьвапом вручную и является бомбой и это не смещение баллонами
                if (!isBalloonMove)
                {
                    if (isMovedByHand && bCell.CellModel.ItemOnCell.CurrentMatchThreeType.ToString().Contains("Bomb"))
                    {
                        // movedBomb stays false on this path, so OnBombCollaps receives aCell as
                        // the other cell.
                        bombCell = bCell;
                    }
                    else if (isMovedByHand && bCell.CellModel.ItemOnCell.CurrentMatchThreeType ==
                             MatchThreeElementType
                                 .M3_Rainbow) //если таскаем радужного с помощью свапа
                    {
                        if (aCell != null) //и на клетке не на пустая
                        {
                            if (aCell.CellModel.ItemOnCell.CurrentMatchThreeType !=
                                MatchThreeElementType.M3_Emty_Item &&
                                aCell.CellModel.ItemOnCell.CurrentMatchThreeType != MatchThreeElementType.M3_Anchor &&
                                aCell.CellModel.ItemOnCell.CurrentMatchThreeType !=
                                MatchThreeElementType.M3_ItemAddMove)
                            {
                                m_boostBeOnCloud = CheckCellForClouds(bCell, aCell);
                                if (aCell.CellModel.ItemOnCell.CurrentMatchThreeType ==
                                    MatchThreeElementType.M3_Rainbow) //и на клетке с радужным
                                {
                                    StartCoroutine(TwoRainbowsCollapseAction(bCell.CellModel.ItemOnCell,
                                        aCell.CellModel.ItemOnCell));
                                    if (isMovedByHand)
                                    {
                                        StartCoroutine(m_AnalysisCoroutine);
                                    }
                                }
                                else
                                {
                                    MatchThreeItem invokedItem = new MatchThreeItem();
                                    invokedItem.CurrentMatchThreeType = aCell.CellModel.ItemOnCell.CurrentMatchThreeType;
                                    invokedItem.IsItemColor = aCell.CellModel.ItemOnCell.IsItemColor;
                                    invokedItem.CurrentCell = aCell;
                                    if (aList.Count() > 3)
                                    {
                                        isRainbowInvoked = true;
                                        TotalCollapse(aList, false, false, true);
                                    }

                                    StartCoroutine(RainbowAction(bCell.CellModel.ItemOnCell, invokedItem,
                                        isRainbowInvoked));
                                    if (isRainbowInvoked)
                                    {
                                        aCell.IsSwap = false;
                                    }
                                }

                                return;
                            }
                        }
                    }
                }


                // An anchor swapped into place is collected when the other cell forms a match of
                // three or more, or when a bomb was swapped.
                if (aCell.CellModel.ItemOnCell.CurrentMatchThreeType == MatchThreeElementType.M3_Anchor)
                {
                    if (bList.Count >= 3 || bombCell != null)
                    {
                        AnchorCollector(aCell);
                    }
                }

                if (bCell.CellModel.ItemOnCell.CurrentMatchThreeType == MatchThreeElementType.M3_Anchor)
                {
                    if (aList.Count >= 3 || bombCell != null)
                    {
                        AnchorCollector(bCell);
                    }
                }

                foreach (var item in bList)
                {
                    if (!m_listOfMatchingItems.Contains(item.CellModel.ItemOnCell))
                    {
                        m_listOfMatchingItems.Add(item.CellModel.ItemOnCell);
                    }
                }
            }

            // A bomb swap made by hand costs one move, then fires the bomb event with the bomb
            // cell and the other swapped cell.
            if (bombCell != null)
            {
                if (isMovedByHand && !isBalloonMove)
                {
                    DecreaseMove(1);
                }

                if (movedBomb)
                {
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnBombCollaps(bombCell, bCell);
                }
                else
                {
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnBombCollaps(bombCell, aCell);
                }
            }

            // A hand swap that produces a match of three or more on either side costs one move.
            if (aList.Count >= 3 || bList.Count >= 3)
            {
                if (isMovedByHand && !isBalloonMove)
                {
                    DecreaseMove(1);
                }
            }

            // Combo score is added only for moves not made by hand, and only for aList's match.
            if (aList.Count >= 3)
            {
                if (!isMovedByHand)
                {
                    CalculateScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_COMBO);
                }

                // The opposite cell is passed on so that TotalCollapse can check clouds against
                // it.
                TotalCollapse(aList, false, false, isMovedByHand, bCell);
            }

            if (bList.Count >= 3)
            {
                TotalCollapse(bList, false, false, isMovedByHand, aCell);
            }

            // After this merge, aList holds both sides' cells, so the undo test below compares the
            // combined count.
            if ((isMovedByHand && aList.Count > 0) || bList.Count > 0)
            {
                aList.AddRange(bList);
            }

            if (!isBalloonMove)
            {
                // No match and no bomb means the swap is undone. Once the return animation ends,
                // the callback swaps the items back, restores Cell_Full and the colliders, clears
                // IsSwap and checks both cells again, because the restored positions can form
                // matches of their own.
                if (aList.Count < 3 && bList.Count < 3 && bombCell == null)
                {
                    if (aCell != null && bCell != null)
                    {
                        aCell.CellModel.ItemOnCell.UndoSwapMove(aCell.CellModel.ItemOnCell, bCell.CellModel.ItemOnCell,
                            () =>
                            {
                                aCell.CellModel.ItemOnCell.SuperSwap(aCell.CellModel.ItemOnCell,
                                    bCell.CellModel.ItemOnCell);
                                bCell.CellModel.CellType = TypeOfCell.Cell_Full;
                                aCell.CellModel.ItemOnCell.SetCollider(true);
                                bCell.CellModel.ItemOnCell.SetCollider(true);
                                aCell.IsSwap = false;
                                bCell.IsSwap = false;

                                aList = m_matchThreeAnalyzer.GetAllMatches(aCell, m_fieldCellsArray, false);
                                bList = m_matchThreeAnalyzer.GetAllMatches(bCell, m_fieldCellsArray, false);
                                if (aList.Count >= 3 || bList.Count >= 3)
                                {
                                    if (aList.Count >= 3)
                                    {
                                        if (!isMovedByHand)
                                        {
                                            CalculateScore(Singleton<ApplicationContainer>.Instance.GlobalConst
                                                .MATCHTHREE_SCORE_COMBO);
                                        }

                                        TotalCollapse(aList, false, false, isMovedByHand, bCell);
                                    }

                                    if (bList.Count >= 3)
                                    {
                                        TotalCollapse(bList, false, false, isMovedByHand, aCell);
                                    }

                                    StartCoroutine(m_AnalysisCoroutine);
                                }
                                else
                                {
                                    if (isMovedByHand)
                                    {
                                        StartCoroutine(m_AnalysisCoroutine);
                                    }

                                    // The potential-match hint starts only when nothing is moving,
                                    // nothing is waiting to match and no factory requests are
                                    // pending.
                                    if (m_listOfMovingItems.Count == 0 &&
                                        this.m_listOfMatchingItems.Count == 0 &&
                                        this.m_factoryRequestCounter <= 0)
                                    {
                                        StartCheckForPotentialMatches();
                                    }
                                }
                            },
                            2f,
                            1f);
                    }
                }
                else
                {
                    // After a successful hand swap or a bomb swap, the IsSwap flags are cleared
                    // and analysis resumes. bCell is tested because it may be null.
                    if (isMovedByHand)
                    {
                        aCell.IsSwap = false;
                        if (bCell)
                        {
                            bCell.IsSwap = false;
                        }

                        StartCoroutine(m_AnalysisCoroutine);
                    }
                }
            }
            else
            {
                // A balloon move always clears the flags and restarts both the analysis and the
                // potential-match check, whatever matched.
                aCell.IsSwap = false;
                if (bCell)
                {
                    bCell.IsSwap = false;
                }

                StartCoroutine(m_AnalysisCoroutine);
                StartCheckForPotentialMatches();
            }
        }

        /// <summary>
        /// Destroys the cells in aList and applies their side effects: clouds, tile changes,
        /// neighbour hits and bomb creation. A hand move runs one pass. Otherwise another pass
        /// follows only while every cell in aList had ice on it at the start of a pass.
        /// explosionMatch and rainbowMatch choose which tile rules apply.
        /// </summary>
        private void TotalCollapse(List<MatchThreeCell> aList, bool explosionMatch = false,
            bool rainbowMatch = false, bool isMovedByHand = false, MatchThreeCell bCell = null)
        {
            bool haveClouds = false;
            if (aList != null)
            {
                bool isContinue = true;
                while (isContinue)
                {
                    if (!isMovedByHand)
                    {
                        foreach (var t in aList)
                        {
                            if (t.CellModel.IceOnCell == null)
                            {
                                isContinue = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        isContinue = false;
                    }

                    // Marks that this round destroyed something, then plays one of three match
                    // sounds, since the integer Random.Range(1, 4) returns 1 to 3.
                    m_collapsedSomething = true;
                    Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("m3/sobrali_match_" + Random
                        .Range(1, 4));
                    // In an ordinary match, any cell still in action cancels the whole collapse:
                    // one factory request is released and the shared matching list is cleared. An
                    // explosion instead releases one request for each such cell and carries on, so
                    // two busy cells release two requests.
                    if (!explosionMatch)
                    {
                        foreach (var t in aList)
                        {
                            if (t.CellModel.CellType == TypeOfCell.Cell_In_Action)
                            {
                                DecreaseFactoryRequest();
                                m_listOfMatchingItems.Clear();
                                return;
                            }
                        }
                    }
                    else
                    {
                        foreach (var t in aList)
                        {
                            if (t.CellModel.CellType == TypeOfCell.Cell_In_Action)
                            {
                                DecreaseFactoryRequest();
                                m_listOfMatchingItems.Clear();
                            }
                        }
                    }

                    foreach (MatchThreeCell matchingCell in aList)
                    {
                        // Read before ItemMatch runs, because ItemMatch can change the item on the
                        // cell.
                        bool isEmptyItem = matchingCell.CellModel.ItemOnCell.CurrentMatchThreeType ==
                                           MatchThreeElementType
                                               .M3_Emty_Item;
                        // Rainbow matches skip both ItemMatch and the cloud check for each cell.
                        if (!rainbowMatch)
                        {
                            if (haveClouds == false)
                            {
                                // Once any cell reports clouds, the flag stays set until clouds
                                // are added, so later cells are not checked again.
                                haveClouds = CheckCellForClouds(matchingCell, bCell);
                            }

                            ItemMatch(matchingCell.CellModel.ItemOnCell, explosionMatch, bCell);
                        }

                        bool cloudsAdded = false;
                        if (haveClouds)
                        {
                            // Ordinary matches always spread clouds. Explosions spread them only
                            // when m_boostBeOnCloud is set, and they use up that flag here.
                            if (!explosionMatch || m_boostBeOnCloud)
                            {
                                if (explosionMatch)
                                {
                                    m_boostBeOnCloud = false;
                                }

                                AddTileToCells(MatchThreeElementType.M3_Clouds, FilteringCellsForClouds(aList));
                                haveClouds = false;
                                cloudsAdded = true;
                            }
                        }

                        // An item marked StayOnCloud also spreads clouds when none were added for
                        // this cell, and the mark is cleared so it fires only once.
                        if (!cloudsAdded && matchingCell.CellModel.ItemOnCell.StayOnCloud)
                        {
                            matchingCell.CellModel.ItemOnCell.StayOnCloud = false;
                            AddTileToCells(MatchThreeElementType.M3_Clouds, FilteringCellsForClouds(aList));
                        }

                        // A true result stops the neighbour-tile check for this cell.
                        bool needCancelEmptyChain = ChangeTileOnMatch(matchingCell);

                        // Ordinary and rainbow matches affect neighbours: tile checks (skipped for
                        // empty items unless it is a rainbow match) and item hits when the item
                        // can destroy neighbours. Plain explosions change the tiles on the cell
                        // itself instead.
                        if (!explosionMatch || rainbowMatch)
                        {
                            if (needCancelEmptyChain == false)
                            {
                                if (!isEmptyItem || rainbowMatch)
                                {
                                    NeighborTilesChecker(matchingCell);
                                }
                            }

                            if (matchingCell.CellModel.ItemOnCell.IsCanDestroyNeighbor)
                            {
                                CheckItemNeighbors(matchingCell);
                            }
                        }
                        else
                        {
                            bool destroyedBlockedTile =
                                ChangeTilesOncell(matchingCell);
                            if (destroyedBlockedTile)
                            {
                                // Only sets the flag to true and never clears it here.
                                m_blockedTileDestroyed = destroyedBlockedTile;
                            }
                        }

                        m_listOfMatchingItems.Remove(matchingCell.CellModel.ItemOnCell);
                    }


                    // A match of four or more that is not an explosion creates a bomb at aList[0]
                    // on the final pass. The animation track is the match length capped at 7, so 5
                    // gives 5 and 9 gives 7.
                    if (!explosionMatch && aList.Count > 3)
                    {
                        int animationTrack = aList.Count;
                        if (animationTrack > 7)
                        {
                            animationTrack = 7;
                        }

                        if (!isContinue)
                        {
                            CreateBomb(aList[0], animationTrack);
                        }

                        m_listOfMovingItems.Remove(aList[0].CellModel.ItemOnCell);
                    }
                }
            }
        }
        #endregion

        #endregion
    }
}
