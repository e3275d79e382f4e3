/*
 * Mutable description of one level as read from level XML: score, timing, pair and card counts,
 * bot tuning, match-three tasks and field size, story actions per score band, and nested
 * sub-levels. LevelDataController finds models by LevelNumber, TypeGP and MapHubChapterId, and
 * fills ModelForMatchTree after loading. Field initializers set defaults that hold until a setter
 * runs: empty strings, empty lists, an ItemsOnCard of 8, bot coefficients of 1 and the "common"
 * chapter. Construction reads GlobalConst through ApplicationContainer, so that singleton must
 * exist before any model is created.
 */
using Assets.Scripts.Core.Storyline;
using Assets.Scripts.System.Application;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.System.DataBase.Models.Level
{
    public class LevelModel
    {
        //Dates about level
        private int m_levelNumber;
        private int m_totalScore;
        /// <summary>
        /// Kind of level; LevelDataController links markup only for "matchthree" and looks into
        /// sub-levels only for "bonuse", so the empty default gets neither.
        /// </summary>
        private string m_type = string.Empty;
        /// <summary>
        /// Mode filter: LevelDataController.GetLevelModel treats the empty default as matching
        /// every mode, but GetSubLevels here does not.
        /// </summary>
        private string m_typeGP = string.Empty;
        private int m_time;
        private int m_pairCount;
        private int m_secondPairCount;
        private int m_thirdPairCount;
        private int m_fakeCount;
        private int m_groups;
        /// <summary>
        /// Default markup built with both arguments 0; for "matchthree" levels LevelDataController
        /// overwrites it, with null when no markup has this LevelNumber.
        /// </summary>
        private MatchThreeMarckUpModel m_modelForMatchTree = new MatchThreeMarckUpModel(0, 0);
        private bool m_isDouble;
        private bool m_isBlackWhite;
        private bool m_isMoving;
        private bool m_isStaying;
        private bool m_isColor;
        private bool m_isRotate;
        private int m_countOfBombs;
        private int m_countOfLeaves;
        private float m_speed;

        //Bot values
        private float m_botSpeed;
        private float m_botWaitTime;
        /// <summary>
        /// Both coefficients start at 1, while the other bot values start at 0.
        /// </summary>
        private float m_botSpeedCoef = 1f;
        private float m_botWaitCoef = 1f;

        //for Fighter
        private int m_botFighter;

        //for Siluet
        private int m_siluet;

        //for Word and Paint
        private int m_word;
        private int m_cardSpot;
        /// <summary>
        /// Stays 8 unless the setter runs.
        /// </summary>
        private int m_itemsOnCard = 8;
        private int m_falseCard;

        /// <summary>
        /// Layers, SubLevels, BotScore and Boxes start as empty lists, so readers get an empty
        /// collection rather than null unless a setter assigns null.
        /// </summary>
        private List<int> m_layers=new List<int>();

        /// <summary>
        /// Jagged string array with no initializer; it is null until ItemsPepline is set.
        /// </summary>
        private string[][] m_itemsPepline;

        /// <summary>
        /// Has no setter, so the list is filled in place; ConcotinationsOfLists iterates it for
        /// every "bonuse" level.
        /// </summary>
        private List<LevelModel> m_subLevels = new List<LevelModel>();
        private List<KeyValuePair<PlayersBot, int>> m_botsScore = new List<KeyValuePair<PlayersBot, int>>();

        //For safes
        private int m_indexBonuseLevel;

        //Map hub scene Id for chapter
        private string m_mapHubChapterId = "common";
        /// <summary>
        /// Levels that never get a chapter id are grouped under "common" by
        /// LevelDataController.GetLevelMapHub.
        /// </summary>
        private string m_levelTextLabel = string.Empty;

        //StoryActions
        private List<StoryAction> m_minStoryAction;
        /// <summary>
        /// The three story-action lists have no initializer and stay null until assigned, unlike
        /// the other list fields.
        /// </summary>
        private List<StoryAction> m_averageStoryAction;
        private List<StoryAction> m_maxStoryAction;

        //For match three start block
        private MatchThreeElementType m_taskOneType;
        private MatchThreeElementType m_taskTwoType;

        private int m_taskOneCount;
        private int m_taskTwoCount;
        private int m_movesCount;
        private int m_anchorsOnField;

        private List<KeyValuePair<BoxType, int>> m_boxes=new List<KeyValuePair<BoxType, int>>() ;

        /// <summary>
        /// Row and column counts are copied from GlobalConst once, when the model is constructed;
        /// later changes to GlobalConst don't reach an existing model.
        /// </summary>
        private int m_rowsCount = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_ROWS_COUNT;
        private int m_columnsCount = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_COLUMNS_COUNT;
        private int m_id;

        private int m_bgIndex = -1;
        /// <summary>
        /// Key for every lookup in LevelDataController and for linking match-three markup; nothing
        /// here enforces uniqueness, and Find takes the first match.
        /// </summary>
        public int LevelNumber
        {
            get { return m_levelNumber; }
            set { m_levelNumber = value; }
        }

        public int TotalScore
        {
            get { return m_totalScore; }
            set { m_totalScore = value; }
        }

        public string Type
        {
            get { return m_type; }
            set { m_type = value; }
        }
        
        public string TypeGP
        {
            get { return m_typeGP; }
            set { m_typeGP = value; }
        }

        public int Time
        {
            get { return m_time; }
            set { m_time = value; }
        }

        /// <summary>
        /// Returns the mutable list itself, so callers add sub-levels to it directly.
        /// </summary>
        public List<LevelModel> SubLevels
        {
            get { return m_subLevels; }
        }

        public int IndexBonuseLevel
        {
            get { return m_indexBonuseLevel; }
            set { m_indexBonuseLevel = value; }
        }

        public int PairCount
        {
            get { return m_pairCount; }
            set { m_pairCount = value; }
        }

        public int SecondPairCount
        {
            get { return m_secondPairCount; }
            set { m_secondPairCount = value; }
        }

        public int ThirdPairCount
        {
            get { return m_thirdPairCount; }
            set { m_thirdPairCount = value; }
        }

        public int FakeCount
        {
            get { return m_fakeCount; }
            set { m_fakeCount = value; }
        }

        public int Groups
        {
            get { return m_groups; }
            set { m_groups = value; }
        }

        /// <summary>
        /// Can be null after LevelDataController links markup, even though it starts non-null.
        /// </summary>
        public MatchThreeMarckUpModel ModelForMatchTree
        {
            get { return m_modelForMatchTree; }
            set { m_modelForMatchTree = value; }
        }

        public bool IsDouble
        {
            get { return m_isDouble; }
            set { m_isDouble = value; }
        }

        public bool IsBlackWhite
        {
            get { return m_isBlackWhite; }
            set { m_isBlackWhite = value; }
        }

        public bool IsMoving
        {
            get { return m_isMoving; }
            set { m_isMoving = value; }
        }

        public bool IsStaying
        {
            get { return m_isStaying; }
            set { m_isStaying = value; }
        }

        public int CountOfLeaves
        {
            get { return m_countOfLeaves; }
            set { m_countOfLeaves = value; }
        }

        public int CountOfBombs
        {
            get { return m_countOfBombs; }
            set { m_countOfBombs = value; }
        }

        public float Speed
        {
            get { return m_speed; }
            set { m_speed = value; }
        }

        public float BotSpeed
        {
            get { return m_botSpeed; }
            set { m_botSpeed = value; }
        }

        public float BotWaitTime
        {
            get { return m_botWaitTime; }
            set { m_botWaitTime = value; }
        }

        public float BotSpeedCoef
        {
            get { return m_botSpeedCoef; }
            set { m_botSpeedCoef = value; }
        }

        public float BotWaitCoef
        {
            get { return m_botWaitCoef; }
            set { m_botWaitCoef = value; }
        }

        public int BotFighter
        {
            get { return m_botFighter; }
            set { m_botFighter = value; }
        }

        public int Siluet
        {
            get { return m_siluet; }
            set { m_siluet = value; }
        }

        public int Word
        {
            get { return m_word; }
            set { m_word = value; }
        }

        public int CardSpot
        {
            get { return m_cardSpot; }
            set { m_cardSpot = value; }
        }

        public int ItemsOnCard
        {
            get { return m_itemsOnCard; }
            set { m_itemsOnCard = value; }
        }

        public int FalseCard
        {
            get { return m_falseCard; }
            set { m_falseCard = value; }
        }

        public bool IsColor
        {
            get { return m_isColor; }
            set { m_isColor = value; }
        }

        public bool IsRotate
        {
            get { return m_isRotate; }
            set { m_isRotate = value; }
        }

        public List<int> Layers
        {
            get { return m_layers; }
            set { m_layers = value; }
        }

        public string[][] ItemsPepline
        {
            get
            {
                return m_itemsPepline;
            }

            set
            {
                m_itemsPepline = value;
            }
        }

        /// <summary>
        /// Two match-three task slots, each with an element type and a count in taskOneCount or
        /// taskTwoCount; both types hold the enum's default value until set.
        /// </summary>
        public MatchThreeElementType taskOneType
        {
            get
            {
                return m_taskOneType;
            }

            set
            {
                m_taskOneType = value;
            }
        }

        public MatchThreeElementType taskTwoType
        {
            get
            {
                return m_taskTwoType;
            }

            set
            {
                m_taskTwoType = value;
            }
        }

        public int taskOneCount
        {
            get
            {
                return m_taskOneCount;
            }

            set
            {
                m_taskOneCount = value;
            }
        }

        public int taskTwoCount
        {
            get
            {
                return m_taskTwoCount;
            }

            set
            {
                m_taskTwoCount = value;
            }
        }

        public int movesCount
        {
            get
            {
                return m_movesCount;
            }

            set
            {
                m_movesCount = value;
            }
        }

        /// <summary>
        /// Setting this replaces the GlobalConst value copied at construction; columnsCount works
        /// the same way.
        /// </summary>
        public int rowsCount
        {
            get
            {
                return m_rowsCount;
            }

            set
            {
                m_rowsCount = value;
            }
        }

        public int columnsCount
        {
            get
            {
                return m_columnsCount;
            }

            set
            {
                m_columnsCount = value;
            }
        }

        /// <summary>
        /// Starts as an empty list; each entry pairs a PlayersBot with an int.
        /// </summary>
        public List<KeyValuePair<PlayersBot,int>> BotScore
        {
            get
            {
                return m_botsScore;
            }

            set
            {
                m_botsScore = value;
            }
        }

        public int AnchorsOnField
        {
            get
            {
                return m_anchorsOnField;
            }

            set
            {
                m_anchorsOnField = value;
            }
        }

        public List<KeyValuePair<BoxType, int>> Boxes
        {
            get
            {
                return m_boxes;
            }

            set
            {
                m_boxes = value;
            }
        }

        public int BgIndex
        {
            get
            {
                return m_bgIndex;
            }
            set
            {
                m_bgIndex = value;
            }
        }

        /// <summary>
        /// Builds a new list of sub-levels whose TypeGP is type's name or "All"; an empty TypeGP is
        /// not accepted here. Example: sub-levels with TypeGP "HiddenObject", "" and "All", asked
        /// for HiddenObject, give the first and the third.
        /// </summary>
        public List<LevelModel> GetSubLevels(ProgresType type)
        {
            List<LevelModel> list = new List<LevelModel>();
            foreach (LevelModel item in m_subLevels)
            {
                if (item.TypeGP == type.ToString() || item.TypeGP == ProgresType.All.ToString())
                {
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// ModelID is separate from LevelNumber; lookups in LevelDataController use LevelNumber
        /// only.
        /// </summary>
        public int ModelID
        {
            get { return m_id; }
            set { m_id = value; }
        }

        /// <summary>
        /// Compared by exact string match in the chapter lookups of LevelDataController.
        /// </summary>
        public string MapHubChapterId
        {
            get { return m_mapHubChapterId; }
            set { m_mapHubChapterId = value; }
        }

        public string LevelTextLabel
        {
            get { return m_levelTextLabel; }
            set { m_levelTextLabel = value; }
        }

        public List<StoryAction> OnMinScoreStoryAction
        {
            get { return m_minStoryAction; }
            set { m_minStoryAction = value; }
        }

        public List<StoryAction> OnAverageScoreStoryAction
        {
            get { return m_averageStoryAction; }
            set { m_averageStoryAction = value; }
        }

        public List<StoryAction> OnMaxScoreStoryAction
        {
            get { return m_maxStoryAction; }
            set { m_maxStoryAction = value; }
        }
    }
}
