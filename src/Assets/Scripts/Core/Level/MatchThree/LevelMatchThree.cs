/*
 * Builds and restarts one match-three level. Initialize and OnRestart run the same setup chain: a
 * MatchThreeAnalyzer is created first, MatchThree_Builder fills a fresh row-by-column
 * FieldCellsArray with cells, items and tiles, and the three parent objects are shifted to centre
 * the grid. The filled array then goes to a MatchThreeFactory, and the move count and up to two
 * task goals are read from the level model and sent to the UI through the event holder. The last
 * steps connect factories and start the AnalyzAll coroutine, kept in m_AnalysisCoroutine.
 * OnRestart first stops every coroutine and unhooks the old analyzer and factory before
 * rebuilding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core.Level.Builders;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.Tools;
using UnityEngine;
using UnityEngine.U2D;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Core.Level.MatchThree
{
    public partial class LevelMatchThree : LevelBase
    {
        [SerializeField] protected GameObject m_levelCellObj;
        [SerializeField] protected GameObject m_tileObject;
        [SerializeField] public SpriteAtlas m_spriteAtlas;

        [Header("Background")]
        [SerializeField] protected Sprite[] m_bgImages16x9;
        [SerializeField] protected Sprite[] m_bgImages3x4;
        [SerializeField] protected SpriteRenderer m_bgLeftSide;
        [SerializeField] protected SpriteRenderer m_bgRightSide;

        [Header("Items")]
        [SerializeField] private GameObject m_itemFreak;
        [SerializeField] private GameObject m_itemChip;
        [SerializeField] private GameObject m_itemAddMove;

        [Header("Tiles")]
        [SerializeField] protected GameObject m_tileBox;
        [SerializeField] protected GameObject m_tileChains;
        [SerializeField] protected GameObject m_tileClouds;
        [SerializeField] protected GameObject m_tileDarkness;
        [SerializeField] protected GameObject m_tileGnomes;
        [SerializeField] protected GameObject m_tileIce;
        [SerializeField] protected GameObject m_tileGrass;
        [SerializeField] protected GameObject m_tileSlime;
        [SerializeField] protected GameObject m_tileOre;
        [SerializeField] protected GameObject m_tileAnchorGetter;
        [SerializeField] protected GameObject m_tileCartonBox;

        [Header("Portal")]
        [SerializeField] protected GameObject m_portalPrefab;

        [Header("Parents")]
        [SerializeField] protected GameObject m_cellsParent;
        [SerializeField] protected GameObject m_itemsParent;
        [SerializeField] protected GameObject m_tilesModesParent;

        private Vector3 m_itemPosCorrection = new Vector3(0f, 0f, -3f);

        private SpriteRenderer m_hammerHlObject;
        private Vector3 m_hammerAnimOffset = new Vector3(0.55f, -0.35f, -50f);
        private MatchThree_Builder m_builder;

        /// <summary>
        /// Passed to the MatchThreeAnalyzer constructor in both setup paths.
        /// </summary>
        private MatchThreeCell[,] m_tilesArray;

        private MatchThreeBombExplosionMarkUpModel m_bombsExplosionsModel;

        [Header("Generator")]
        [SerializeField] protected List<Sprite> m_generatorIcons;

        private float m_rainbowScore;
        private bool m_eraseActive;
        private bool m_eraseMove;

        private MatchThreeFactory m_factory;

        private int m_taskOneCounter;
        private int m_taskTwoCounter;
        private MatchThreeElementType m_taskOneType = MatchThreeElementType.M3_None;
        private MatchThreeElementType m_taskTwoType = MatchThreeElementType.M3_None;

        /// <summary>
        /// Grid of cells indexed [row, column], sized rowsCount by columnsCount from the level
        /// model. It is replaced with a new array on every Initialize and restart, then filled by
        /// the builder.
        /// </summary>
        private MatchThreeCell[,] m_fieldCellsArray;

        private List<MatchThreeItem> m_listOfMovingItems = new List<MatchThreeItem>();
        private List<MatchThreeItem> m_listOfMatchingItems = new List<MatchThreeItem>();

        private LevelModel m_levelModel;

        private IEnumerator m_CheckPotentialMatchesCoroutine;

        private IEnumerator m_AnimatePotentialMatchesCoroutine;

        private IEnumerator m_MovePotentialMatchesCoroutine;

        private List<MatchThreeItem> m_potentialMatches;

        private bool m_isCollectingMatch;

        private bool m_onComplete;

        private bool m_isAllGoalsComplete;

        private bool m_isMoving;

        private IEnumerator m_AnalysisCoroutine;

        private int m_factoryRequestCounter ;
        private bool m_destroyedDakness;
        private bool m_destroyedSlime;

        private int m_rainbowWhenMoveEnd;

        /// <summary>
        /// Reads and writes the same array as m_fieldCellsArray. The builder receives it through
        /// this property and the factory through the field, so both see one grid.
        /// </summary>
        public MatchThreeCell[,] FieldCellsArray
        {
            get { return m_fieldCellsArray; }
            set { m_fieldCellsArray = value; }
        }

        private bool m_startMove;
        private bool m_collapsedSomething;
        private bool m_blockedTileDestroyed;
        private bool m_moveFromFactory;
        private bool m_boostBeOnCloud;
        private bool m_needLastBombing;
        private bool m_isBalloonsGoneUp;

        //Generator
        private int m_movesCount;
        private bool m_needNewAnchor;

        private int m_tempNum;

        private int m_coinsCount;

        private MatchThreeAnalyzer m_matchThreeAnalyzer;

        //Balloons
        private int _anchorsForBorn = 0;
        private int _quantityOfNewBalloons = 0;
        private int _movesToAnotherAnchor = 2;
        private bool _noMorePotentionalMatches;
        private bool _balloonsStartMove;
        private bool _balloonsEndMove;
        private List<MatchThreeItem> _balloonsMoving = new List<MatchThreeItem>();

        /// <summary>
        /// Logs one column from the highest row index down to row 0. Cells that are neither
        /// Cell_Emty nor Cell_Factory have their item's name, types, colour flag, tile count and
        /// swap flag read, so each such cell is expected to hold an item.
        /// </summary>
        private void serviceDebug(int column, string tempStr)
        {
            Debug.Log("Service_Check= " + tempStr);
            for (int i = m_levelModel.rowsCount - 1; i >= 0; i--)
            {
                if (m_fieldCellsArray[i, column].CellModel.CellType != TypeOfCell.Cell_Emty &&
                    (m_fieldCellsArray[i, column].CellModel.CellType != TypeOfCell.Cell_Factory))
                {
                    Debug.Log("r= " + i + "c= " + column + " CellType= " + m_fieldCellsArray[i, column].CellModel.CellType +
                              " _Item_name " + m_fieldCellsArray[i, column].CellModel.ItemOnCell.name + " ___ItemType= " +
                              m_fieldCellsArray[i, column].CellModel.ItemOnCell.CurrentMatchThreeType +
                              " __itemType= " + m_fieldCellsArray[i, column].CellModel.ItemOnCell.ItemHoldType + " count= " +
                              m_fieldCellsArray[i, column].CellModel.TilesOnCell.Count + " color= " +
                              m_fieldCellsArray[i, column].CellModel.ItemOnCell.IsItemColor + " Swap " +
                              m_fieldCellsArray[i, column].IsSwap);
                }
                else
                {
                    Debug.Log("r= " + i + "c= " + column + " CellType= " + m_fieldCellsArray[i, column].CellModel.CellType);
                }
            }
        }

        /// <summary>
        /// Runs the base setup, then builds the level in a fixed order. The analyzer must exist
        /// before the builder, which receives it. The field must be filled before the factory is
        /// created. Tasks and counters are set before the analysis coroutine starts at the end.
        /// </summary>
        public override void Initialize(LevelModel levelModel)
        {
            base.Initialize(levelModel);

            // Raises the loading-screen event, re-enables the restart button and makes erase
            // clickable before the level is built.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowLoadingScreen(null);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnRestartButtonChangeInteractable(true);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnGetCurrentLevelEvent += GetCurrentLevel;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeEraseClickable(true);

            // Static flag shared through MatchThreeLineModel; clearing it here keeps a finished
            // goal state from a previous level out of this one.
            MatchThreeLineModel.IsAllGoalsComplete = false;

            Singleton<ApplicationContainer>.Instance.EventHolder.OnGetCurrentLevelEvent += GetCurrentLevel;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeEraseClickable(true);

            m_levelModel = levelModel;

            // Starts one randomly chosen track from the three listed names; OnRestart passes the
            // same list.
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySelectedRandomMusic(new List<string>()
            {
                "HO_Game_1",
                "HO_Game_2",
                "HO_Game_3",
            });

            m_matchThreeAnalyzer = new MatchThreeAnalyzer(levelModel, m_tilesArray, MoveItem);

            // A fresh array sized from the model's rowsCount and columnsCount. The builder calls
            // below fill it; until then every entry is null.
            FieldCellsArray = new MatchThreeCell[levelModel.rowsCount, levelModel.columnsCount];

            // The builder gets the grid, the analyzer and lookup callbacks for prefabs and
            // sprites, so it can resolve assets from this class's serialized references.
            m_builder = new MatchThree_Builder(levelModel,
                                               FieldCellsArray,
                                               m_matchThreeAnalyzer,
                                               m_itemsParent,
                                               GetMatchElementPrefab,
                                               GetSprite,
                                               GetGeneratorSprite);
            // Cells, then items, then tiles are built in that order, each into its own parent
            // object, all writing into the same FieldCellsArray.
            m_builder.BuildCells(levelModel,
                                 m_levelCellObj,
                                 m_cellsParent,
                                 FieldCellsArray,
                                 GenerateTiledSprites);

            m_builder.BuildItem(levelModel,
                                GetItemPrefab,
                                m_levelItemObj,
                                m_itemsParent,
                                FieldCellsArray,
                                SetOffset);

            m_builder.BuildTile(levelModel,
                                GetTilePrefab,
                                m_tilesModesParent,
                                FieldCellsArray,
                                GetSprite,
                                GenerateTiledSprites,
                                SetOffset);
            m_builder.BuildMatchThreeObjects();

            // Boosts are added only when the application controller holds a non-null, non-empty
            // selection; a null list skips this without error.
            if (Singleton<ApplicationContainer>.Instance.ApplicationController.SelectedBoosts != null &&
                Singleton<ApplicationContainer>.Instance.ApplicationController.SelectedBoosts.Count > 0)
            {
                m_builder.BoostsAdding();
            }

            // Computes a shared local offset for the cells, items and tiles parents so the grid
            // sits centred. Half the grid width is subtracted and half a cell added back, which
            // puts column 0's centre at the left edge plus half a cell. With 8 columns and
            // CHIP_SIZE_AND_BORDER of 100: x = 0.35 - 4 + 0.5 = -3.15. With 9 rows: z = 0.4 + 4.5
            // - 0.5 = 4.4.
            float x = 0.35f;
            float z = 0.4f;
            x += (-(m_levelModel.ModelForMatchTree.ColumnsCount / 2f) * (Singleton<ApplicationContainer>.Instance.GlobalConst.CHIP_SIZE_AND_BORDER / 100f)) + (Singleton<ApplicationContainer>.Instance.GlobalConst.CHIP_SIZE_AND_BORDER / 200f);
            z += ((m_levelModel.ModelForMatchTree.RowsCount / 2f) * (Singleton<ApplicationContainer>.Instance.GlobalConst.CHIP_SIZE_AND_BORDER / 100f)) - (Singleton<ApplicationContainer>.Instance.GlobalConst.CHIP_SIZE_AND_BORDER / 200f);
            Vector3 cellsPos = new Vector3(x, z, 0f);
            // All three parents get the same position, so the cells, the items and the tile layers
            // stay aligned cell for cell.
            m_cellsParent.transform.localPosition = cellsPos;
            m_itemsParent.transform.localPosition = cellsPos;
            m_tilesModesParent.transform.localPosition = cellsPos;

            // Created after the builder has filled m_fieldCellsArray, so the factory works on the
            // finished grid.
            m_factory = new MatchThreeFactory(levelModel, m_fieldCellsArray, GetSprite, MoveItem, SetOffset);

            // With profile Mode 1 the move count comes from the level model; in any other mode it
            // starts at 0. Either value is sent straight to the moves text.
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == 1)
            {
                m_movesCount = levelModel.ModelForMatchTree.MovesCount;
            }
            else
            {
                m_movesCount = 0;
            }

            ChangeMovesText(m_movesCount);

            // Parallel lists sent to the task UI: index 0 holds the first active task and index 1
            // the second. A task with a count of 0 is left out. If only task two is set, it lands
            // at index 0.
            var taskCounters = new List<int>();

            var spriteResource = new List<Sprite>();

            if (levelModel.ModelForMatchTree.TaskOneCount > 0)
            {
                // The stored int is converted to MatchThreeElementType by value. A number with no
                // matching enum member still converts, and its ToString is then the number itself.
                m_taskOneType = (MatchThreeElementType) Enum.ToObject(typeof(MatchThreeElementType), levelModel.ModelForMatchTree.TaskOneType);
                m_taskOneCounter = levelModel.ModelForMatchTree.TaskOneCount;
                taskCounters.Add(m_taskOneCounter);
                spriteResource.Add(GetSprite(m_taskOneType));
            }

            if (levelModel.ModelForMatchTree.TaskTwoCount > 0)
            {
                m_taskTwoType = (MatchThreeElementType) Enum.ToObject(typeof(MatchThreeElementType), levelModel.ModelForMatchTree.TaskTwoType);
                m_taskTwoCounter = levelModel.ModelForMatchTree.TaskTwoCount;
                taskCounters.Add(m_taskTwoCounter);
                spriteResource.Add(GetSprite(m_taskTwoType));
            }

            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetTaskMatchThree(taskCounters.ToArray(), spriteResource.ToArray());

            // Test on the enum member name: any task type whose name contains "Chip" turns on
            // m_isCollectingMatch. This code only ever sets the flag to true.
            if (m_taskOneType.ToString().Contains("Chip") || m_taskTwoType.ToString().Contains("Chip"))
            {
                m_isCollectingMatch = true;
            }

            // bomb preload
            m_bombsExplosionsModel = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.BombsMarkup;

            // The rainbow progress starts at zero, and the line is updated to show it.
            m_rainbowScore = 0f;
            RainbowProgressLineChange(m_rainbowScore);

            // The hammer highlight sprite is created from a path under the items parent, so it
            // moves with the centred grid.
            m_hammerHlObject = ObjectCreator<SpriteRenderer>.Create(Singleton<ApplicationContainer>.Instance.GlobalConst.HammerHighLightPath, m_itemsParent.transform);
            m_hammerHlObject.transform.localPosition = new Vector3(0f, 0f, 300f);

            // Called only here in Initialize. OnRestart does not call it again.
            InitEvent();

            // Background setup comes after the grid is positioned.
            InitializeBackground();

            // Запуск анимации открытия уровня
            if (Singleton<ApplicationContainer>.Instance.UIController.Loadingscreen != null)
            {
                // ShowLevelBegin is passed as the callback for the loading start. When
                // Loadingscreen is null it is not called from here, so the tutorial and the
                // potential-match checks are not started by this path.
                Singleton<ApplicationContainer>.Instance.UIController.Loadingscreen.OnLoadingStart(ShowLevelBegin);
            }

            // The score is reset and zero is passed to CalculateScore.
            m_score = 0f;
            CalculateScore(m_score);

            // Factory links are set first. The AnalyzAll coroutine is then started, and its
            // enumerator is kept so it can be referred to later.
            SetFactoryConnectOnStart();
            m_AnalysisCoroutine = AnalyzAll();
            StartCoroutine(m_AnalysisCoroutine);
        }

        /// <summary>
        /// Tears down the running level and rebuilds it from the stored m_levelModel, repeating
        /// Initialize's build chain. The erase mode is switched off first, and the old analyzer and
        /// factory are unhooked before they are replaced.
        /// </summary>
        public override void OnRestart()
        {
            base.OnRestart();

            Singleton<ApplicationContainer>.Instance.EventHolder.OnRestartButtonChangeInteractable(true);
            // StopAllCoroutines halts every coroutine on this component, including AnalyzAll. It
            // runs before any state is reset or rebuilt, so no running coroutine acts on the new
            // field.
            StopAllCoroutines();
            StopCheckForPotentialMatches();

            // Variables are reset before the erase mode is deactivated and before the loading and
            // destroy-item events are raised.
            ResetVariables();

            // выключить эрейз
            EraseDeactivate();

            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowLoadingScreen(null);
            // The destroy-item event is raised before the new builder creates items.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItem();

            // The old analyzer and factory get their events removed before new instances are
            // assigned over them.
            m_matchThreeAnalyzer.UnInitEvents();
            m_factory.UnInitEvents();

            Singleton<ApplicationContainer>.Instance.EventHolder.OnGetCurrentLevelEvent += GetCurrentLevel;

            MatchThreeLineModel.IsAllGoalsComplete = false;

            Singleton<ApplicationContainer>.Instance.AudioController.PlaySelectedRandomMusic(new List<string>()
            {
                "HO_Game_1",
                "HO_Game_2",
                "HO_Game_3",
            });

            // Same build order as in Initialize: analyzer, then a fresh grid, then the builder and
            // the build calls.
            m_matchThreeAnalyzer = new MatchThreeAnalyzer(m_levelModel, m_tilesArray, MoveItem);
            FieldCellsArray = new MatchThreeCell[m_levelModel.rowsCount, m_levelModel.columnsCount];
            m_builder = new MatchThree_Builder(m_levelModel,
                                               FieldCellsArray,
                                               m_matchThreeAnalyzer,
                                               m_itemsParent,
                                               GetMatchElementPrefab,
                                               GetSprite,
                                               GetGeneratorSprite);
            m_builder.BuildCells(m_levelModel,
                                 m_levelCellObj,
                                 m_cellsParent,
                                 FieldCellsArray,
                                 GenerateTiledSprites);

            m_builder.BuildItem(m_levelModel,
                                GetItemPrefab,
                                m_levelItemObj,
                                m_itemsParent,
                                FieldCellsArray,
                                SetOffset);

            m_builder.BuildTile(m_levelModel,
                                GetTilePrefab,
                                m_tilesModesParent,
                                FieldCellsArray,
                                GetSprite,
                                GenerateTiledSprites,
                                SetOffset);
            m_builder.BuildMatchThreeObjects();

            if (Singleton<ApplicationContainer>.Instance.ApplicationController.SelectedBoosts != null &&
                Singleton<ApplicationContainer>.Instance.ApplicationController.SelectedBoosts.Count > 0)
            {
                m_builder.BoostsAdding();
            }

            // Same centring calculation as in Initialize, from the stored model's row and column
            // counts.
            float x = 0.35f;
            float z = 0.4f;
            x += (-(m_levelModel.ModelForMatchTree.ColumnsCount / 2f) * (Singleton<ApplicationContainer>.Instance.GlobalConst.CHIP_SIZE_AND_BORDER / 100f)) + (Singleton<ApplicationContainer>.Instance.GlobalConst.CHIP_SIZE_AND_BORDER / 200f);
            z += ((m_levelModel.ModelForMatchTree.RowsCount / 2f) * (Singleton<ApplicationContainer>.Instance.GlobalConst.CHIP_SIZE_AND_BORDER / 100f)) - (Singleton<ApplicationContainer>.Instance.GlobalConst.CHIP_SIZE_AND_BORDER / 200f);

            Vector3 cellsPos = new Vector3(x, z, 0f);
            m_cellsParent.transform.localPosition = cellsPos;
            m_itemsParent.transform.localPosition = cellsPos;
            m_tilesModesParent.transform.localPosition = cellsPos;

            // The new factory receives the newly built m_fieldCellsArray.
            m_factory = new MatchThreeFactory(m_levelModel, m_fieldCellsArray, GetSprite, MoveItem, SetOffset);

            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == 1)
            {
                m_movesCount = m_levelModel.ModelForMatchTree.MovesCount;
            }
            else
            {
                m_movesCount = 0;
            }

            ChangeMovesText(m_movesCount);

            List<int> taskCounters = new List<int>();

            List<Sprite> spriteResource = new List<Sprite>();

            // Task one and task two are read again from the stored model with the same rules as in
            // Initialize.
            if (m_levelModel.ModelForMatchTree.TaskOneCount > 0)
            {
                m_taskOneType = (MatchThreeElementType) Enum.ToObject(typeof(MatchThreeElementType), m_levelModel.ModelForMatchTree.TaskOneType);
                m_taskOneCounter = m_levelModel.ModelForMatchTree.TaskOneCount;
                taskCounters.Add(m_taskOneCounter);
                spriteResource.Add(GetSprite(m_taskOneType));
            }

            if (m_levelModel.ModelForMatchTree.TaskTwoCount > 0)
            {
                m_taskTwoType = (MatchThreeElementType) Enum.ToObject(typeof(MatchThreeElementType), m_levelModel.ModelForMatchTree.TaskTwoType);
                m_taskTwoCounter = m_levelModel.ModelForMatchTree.TaskTwoCount;
                taskCounters.Add(m_taskTwoCounter);
                spriteResource.Add(GetSprite(m_taskTwoType));
            }

            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetTaskMatchThree(taskCounters.ToArray(), spriteResource.ToArray());

            if (m_taskOneType.ToString().Contains("Chip") || m_taskTwoType.ToString().Contains("Chip"))
            {
                m_isCollectingMatch = true;
            }

            // bomb preload
            m_bombsExplosionsModel = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.BombsMarkup;

            m_rainbowScore = 0f;
            RainbowProgressLineChange(m_rainbowScore);

            m_hammerHlObject = ObjectCreator<SpriteRenderer>.Create(Singleton<ApplicationContainer>.Instance.GlobalConst.HammerHighLightPath, m_itemsParent.transform);
            m_hammerHlObject.transform.localPosition = new Vector3(0f, 0f, 300f);

            // Unlike Initialize, InitEvent is not called before the background is set up.
            InitializeBackground();

            // Запуск анимации открытия уровня
            if (Singleton<ApplicationContainer>.Instance.UIController.Loadingscreen != null)
            {
                Singleton<ApplicationContainer>.Instance.UIController.Loadingscreen.OnLoadingStart(ShowLevelBegin);
            }

            m_score = 0f;
            CalculateScore(m_score);

            // Erase is made clickable again near the end, after EraseDeactivate ran at the start.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeEraseClickable(true);

            // As in Initialize, factory links are set and then a new AnalyzAll coroutine is
            // started.
            SetFactoryConnectOnStart();
            m_AnalysisCoroutine = AnalyzAll();
            StartCoroutine(m_AnalysisCoroutine);
        }

        /// <summary>
        /// Callback for the loading screen. It sends the level type and task names to the
        /// level-begin display, and passes on what runs once that display calls back.
        /// </summary>
        private void ShowLevelBegin()
        {
            var taskTypes = new List<string>();
            // Task one's name is always added, even when it is still M3_None. Task two's name is
            // added only when it is set.
            taskTypes.Add(m_taskOneType.ToString());

            if (m_taskTwoType != MatchThreeElementType.M3_None)
            {
                taskTypes.Add(m_taskTwoType.ToString());
            }

            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowLevelBegin(
                m_levelModel.Type,
                taskTypes,
                () =>
                {
                    // After the level-begin display is done, the tutorial is shown with a null
                    // first argument and true, and the potential-match checks start.
                    ShowMatchThreeTutorial(null, true);
                    StartCheckForPotentialMatches();
                });
        }
    }
}
