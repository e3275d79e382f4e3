/*
 * Holds fixed configuration values for a puzzle game: storage key texts, resource paths, and
 * numeric tuning for the match-three, memory and grid levels, dialogs and camera. Nothing here
 * runs logic. Other code reads these members to build keys, load assets and size or time gameplay.
 * Some key texts contain a {0} placeholder to be filled with string.Format, and some end in an
 * underscore so a suffix can be appended. Resource paths are exposed as get-only properties, and
 * every other value is a readonly instance field.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Assets.Scripts.System.Application
{
    /// <summary>
    /// The members are instance fields, not const or static, so each new GlobalConst builds its own
    /// lists, dictionary and vectors. Readonly stops a field from being reassigned after
    /// construction, but List and Dictionary contents can still be changed through it, and the
    /// change is visible to every reader of that same instance.
    /// </summary>
    public class GlobalConst
    {
        //////////////////////////////
        ///  Profile possitions
        //////////////////////////////
        public readonly string KEY_PROFILES = "name_profiles";
        /// <summary>
        /// Profile setting key texts are distinct lowercase snake-case strings. Code reading and
        /// writing one setting must use the same member so both sides build the identical string.
        /// </summary>
        public readonly string PROFILE_SCORE = "profile_score";
        public readonly string PROFILE_AVATAR = "profile_avatar";
        public readonly string PROFILE_MODE = "profile_mode";
        public readonly string PROFILE_MUSIC_VOLUME = "profile_music_volume";
        public readonly string PROFILE_SOUND_VOLUME = "profile_sound_volume";
        public readonly string PROFILE_VS_DIFFICULTY = "profile_vs_difficulty";
        public readonly string PROFILE_IS_FULLSCREEN = "profile_is_fullscreen";
        public readonly string PROFILE_IS_SYSTEMCURSOR = "profile_is_systemcursor";
        public readonly string PROFILE_STATE_KEYS = "profile_state_keys";
        public readonly string LAST_PROFILE_NAME = "last_profile_name";
        public readonly string PLAYER_WOTCH_COUNT = "player_wotch_count";
        public readonly string PLAYER_HINT_COUNT = "player_hint_count";
        public readonly string PLAYER_ERASE_COUNT = "player_erase_count";

        /// <summary>
        /// Five is lower than the seven entries in BOT_NAMES and BOT_SCORE, so these counts are not
        /// tied to each other.
        /// </summary>
        public readonly int MAX_PLAYER_COUNT = 5;
        public readonly float HARD_MOD_COOFICIENT = 0.2f;

        public readonly string CURRENT_CHAPTER = "current_chapter";
        /// <summary>
        /// The {0} placeholder is filled by string.Format. For example,
        /// string.Format(CHAPTER_PASSED, 3) yields "chapter_3_passed".
        /// </summary>
        public readonly string CHAPTER_PASSED = "chapter_{0}_passed";
        /// <summary>
        /// The three pin keys share one pattern. Pin 12 gives "pin_12_unlocked", "pin_12_visible"
        /// and "pin_12_checked", so each pin has its own key for each flag.
        /// </summary>
        public readonly string MAP_PIN_UNLOCKED = "pin_{0}_unlocked";
        public readonly string MAP_PIN_VISIBLE = "pin_{0}_visible";
        public readonly string MAP_PIN_CHECKED = "pin_{0}_checked";
        /// <summary>
        /// This is a count key plus two prefixes ending in an underscore. Appending the same index
        /// to both prefixes pairs a name with its value. Index 0 gives "dynamick_variable_name_0"
        /// and "dynamick_variable_value_0".
        /// </summary>
        public readonly string DYNAMICK_VARIABLES_COUNT = "dynamick_variables_count";
        public readonly string DYNAMICK_VARIABLE_NAME = "dynamick_variable_name_";
        public readonly string DYNAMICK_VARIABLE_VALUE = "dynamick_variable_value_";
        /// <summary>
        /// Filled like CHAPTER_PASSED. Quest 7 gives "quest_7_status".
        /// </summary>
        public readonly string QUEST_ID_STATUS = "quest_{0}_status";
        public readonly string STARBUILDING_COMPLETE_CHAPTERS = "starbuilding_complete_chapters";
        public readonly string STARBUILDING_CHAPTER_LIST = "starbuilding_chapter_list";
        public readonly string CURRENT_LEVEL_COMPLETE_CHAPTER = "current_level_complete_chapter";
        public readonly string CURRENT_PUZZLE_COMPLETE_CHAPTER = "current_puzzle_complete_chapter";
        public readonly string PUZZLES = "puzzles";
        public readonly string PUZZLE_PLACED = "puzzle_placed";

        public readonly string LEVEL_COUNT_COMPLETE = "level_count_complite";

        public readonly string LEVEL_SCORE = "level_score";
        public readonly string CHAPTER_FRAGMENT_ACTIVATE = "chapter_fragment_activate";
        public readonly string PROGRESS_TYPE = "progress_type";
        /// <summary>
        /// The three thresholds ascend as 0.2 &lt; 0.5 &lt; 0.8. If a score fraction is compared
        /// against them, 0.6 clears the first two but not the third.
        /// </summary>
        public readonly float NEEDE_SCORE_FOR_ONE_STAR = 0.2f;
        public readonly float NEEDE_SCORE_FOR_TWO_STAR = 0.5f;
        public readonly float NEEDE_SCORE_FOR_THREE_STAR = 0.8f;
        public readonly string PLAYER_STARS_COUNT = "player_stars_count";
        /// <summary>
        /// Eleven values from 8 to 108 in steps of 10. The first ten are each 2 below the matching
        /// entry of the next list, for example 8 against 10 and 98 against 100. Only 108 has no
        /// partner.
        /// </summary>
        public readonly List<int> LEVEL_CHAPTER_NUMBERS_FOR_HISTORY_SCREEN = new List<int>() { 8, 18, 28, 38, 48, 58, 68, 78, 88, 98, 108 };
        /// <summary>
        /// Ten values from 10 to 100 in steps of 10.
        /// </summary>
        public readonly List<int> LEVEL_NUMBERS_FOR_HISTORY_ON_START_CHAPTER = new List<int>() { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };
        /// <summary>
        /// Prefixes ending in an underscore carry no placeholder, so a per-item key is built by
        /// appending text to them.
        /// </summary>
        public readonly string FIRST_LEVEL_ENTER = "first_level_enter_";
        public readonly string PART_MIRROR_PLAYANIM = "mirror_part_anim_";
        public readonly string ALL_MIRROR_ANIM = "all_mirror_anim_";
        public readonly string LAST_COMPLETE_LEVEL_NUMBER = "last_complete_level_number";
        public readonly string LAST_MAP_PIN = "last_map_pin";
        public readonly string LAST_CHAPTER = "last_chapter";
        /// <summary>
        /// Scenario paths are written as folder/name with no file extension.
        /// </summary>
        public readonly string NAME_XML_DOC = "Scenario/scenario";
        public readonly string NAME_XML_STARBUILDING = "Scenario/starbuilding";
        public readonly string NAME_XML_HISTORY = "Scenario/storyAvatars";
        public readonly string NAME_XML_MATCH_MARKUP = "MatchThreeMarkup/matchMarkup";
        public readonly string NAME_XML_MATCH_BOMBS_EXPLOSIONS = "MatchThreeMarkup/bombExplosion";
        public readonly string NAME_XML_CAMERA_ACTION = "Scenario/cameraAction";
        /// <summary>
        /// 1920 by 1080 is a 16:9 reference size.
        /// </summary>
        public readonly float BASE_SCREEN_WIDTH = 1920;
        public readonly float BASE_SCREEN_HEIGHT = 1080;

        /// <summary>
        /// 13 columns times 10 rows gives 130 cells.
        /// </summary>
        public readonly int MATCHTHREE_COLUMNS_COUNT = 13;
        public readonly int MATCHTHREE_ROWS_COUNT = 10;
        public readonly int CHIP_SIZE = 100;
        /// <summary>
        /// 102 is CHIP_SIZE plus 2. At that pitch the grid spans 13 × 102 = 1326 by 10 × 102 =
        /// 1020, which fits inside the 1920 by 1080 base size.
        /// </summary>
        public readonly int CHIP_SIZE_AND_BORDER = 102;
        public readonly float CHIP_COLLIDER_SIZE = 1.45f;
        /// <summary>
        /// With one unit per cell, 13 columns have 12 gaps and 10 rows have 9. Starting at -6 on x
        /// and 4.5 on y therefore puts the grid's centre at zero. The right and bottom offsets are
        /// ints, unlike these floats.
        /// </summary>
        public readonly float MATCHTHREE_OFFSET_LEFT = -6f;
        public readonly float MATCHTHREE_OFFSET_TOP = 4.5f;
        public readonly int MATCHTHREE_OFFSET_RIGHT = 300;
        public readonly int MATCHTHREE_OFFSET_BOTTOM = 200;
        /// <summary>
        /// Only the z component is set, so adding this to a position changes depth and leaves x and
        /// y unchanged.
        /// </summary>
        public readonly Vector3 MATCHTHREE_ITEM_CORRECT_POSITION = new Vector3(0, 0, -3);

        public readonly int MATCHTHREE_SCORE_FOR_RAINBOW = 1;
        /// <summary>
        /// Each tier adds 0.17. Four tiers reach 0.68, and six steps would total 1.02, slightly
        /// over 1.
        /// </summary>
        public readonly float MATCHTHREE_RAINBOW_SCORE_BOMB_1 = 0.17f; // 1/6 OF GREEN BAR
        public readonly float MATCHTHREE_RAINBOW_SCORE_BOMB_2 = 0.34f; // 2/6 OF GREEN BAR
        public readonly float MATCHTHREE_RAINBOW_SCORE_BOMB_3 = 0.51f; // 3/6 OF GREEN BAR
        public readonly float MATCHTHREE_RAINBOW_SCORE_BOMB_4 = 0.68f; // 4/6 OF GREEN BAR
        /// <summary>
        /// Coin counts grow by one per tier (2, 3, 4, 5), while the bomb scores below double per
        /// tier.
        /// </summary>
        public readonly int MATCHTHREE_COIN_COUNT_BOMB_1 = 2;
        public readonly int MATCHTHREE_COIN_COUNT_BOMB_2 = 3;
        public readonly int MATCHTHREE_COIN_COUNT_BOMB_3 = 4;
        public readonly int MATCHTHREE_COIN_COUNT_BOMB_4 = 5;
        public readonly int MATCHTHREE_COIN_COUNT_END_LEVEL = 300;
        public readonly float MATCHTHREE_WAIHT_FOR_AUTO_HINT_REPLAY = 2;
        public readonly float MATCHTHREE_AUTO_HINT_MOVE_SPEED = 0.22f;
        public readonly int MATCHTHREE_SCORE_MATCH = 10;
        public readonly int MATCHTHREE_SCORE_TILE_MATCH = 10;
        public readonly int MATCHTHREE_SCORE_COMBO = 10;
        /// <summary>
        /// Scores double per tier: 20, 40, 80, 160. The two-rainbow value of 200 sits above the
        /// largest.
        /// </summary>
        public readonly int MATCHTHREE_SCORE_BOMB_1 = 20;
        public readonly int MATCHTHREE_SCORE_BOMB_2 = 40;
        public readonly int MATCHTHREE_SCORE_BOMB_3 = 80;
        public readonly int MATCHTHREE_SCORE_BOMB_4 = 160;
        public readonly int MATCHTHREE_SCORE_TWO_RAINBOW_MATCH = 200;
        /// <summary>
        /// The second per-move value is twice the first.
        /// </summary>
        public readonly int MATCHTHREE_SCORE_FOR_ONE_MOVE_V1 = 20;
        public readonly int MATCHTHREE_SCORE_FOR_ONE_MOVE_V2 = 40;
        public readonly int MATCHTHREE_TIMELESS_MOVES_COUNT = 30;
        /// <summary>
        /// Each diagonal is the sum of two unit vectors, for example (-1, 1) for top-left. The
        /// length is about 1.414, not 1. The components are exact whole numbers, so equality with a
        /// one-cell diagonal step holds.
        /// </summary>
        public readonly Vector2 MATCHTHREE_DIAGONAL_TOP_LEFT = Vector2.left + Vector2.up;
        public readonly Vector2 MATCHTHREE_DIAGONAL_TOP_RIGHT = Vector2.right + Vector2.up;
        public readonly Vector2 MATCHTHREE_DIAGONAL_BOTTOM_LEFT = Vector2.left + Vector2.down;
        public readonly Vector2 MATCHTHREE_DIAGONAL_BOTTOM_RIGHT = Vector2.right + Vector2.down;
        /// <summary>
        /// Depth order from least to most negative z: tile under -1, slime -1.1, portal -1.5, item
        /// -3, over -5, over2 -6. With Unity's default camera looking along positive z, more
        /// negative z is nearer the camera.
        /// </summary>
        public readonly Vector3 MATCHTHREE_PORTAL_POS = new Vector3(0, 0, -1.5f);
        public readonly Vector3 MATCHTHREE_TILE_POS_UNDER = new Vector3(0, 0, -1);
        public readonly Vector3 MATCHTHREE_TILE_SLIME_POS = new Vector3(0, 0, -1.1f);
        public readonly Vector3 MATCHTHREE_TILE_POS_OVER = new Vector3(0, 0, -5);
        public readonly Vector3 MATCHTHREE_TILE_POS_OVER2 = new Vector3(0, 0, -6);
        /// <summary>
        /// The z scale stays 1, so only width and height shrink.
        /// </summary>
        public readonly Vector3 MATCHTHREE_NORMAL_ITEM_SCALE = new Vector3(0.7f, 0.7f, 1);
        public readonly Vector3 MATCHTHREE_NORMAL_TILE_SCALE = new Vector3(0.8f, 0.8f, 1);
        /// <summary>
        /// The portal scale differs on x (0.8) and y (0.86), so portal objects are slightly
        /// stretched vertically.
        /// </summary>
        public readonly Vector3 MATCHTHREE_PORTAL_OBJECT_SCALE = new Vector3(0.8f, 0.86f, 1); 

        /// <summary>
        /// Priorities fall into groups: 300 for darkness, ice, box and ore; 200 for chains; 100 for
        /// grass, clouds and slime; 50 for portal; and 10 for gnomes. Equal values give no order
        /// among themselves.
        /// </summary>
        public readonly int MATCHTHREE_DARKNESS_PRIORITY = 300;
        public readonly int MATCHTHREE_ICE_PRIORITY = 300;
        public readonly int MATCHTHREE_BOX_PRIORITY = 300;
        public readonly int MATCHTHREE_ORE_PRIORITY = 300;
        public readonly int MATCHTHREE_CHAINS_PRIORITY = 200;
        public readonly int MATCHTHREE_GRASS_PRIORITY = 100;
        public readonly int MATCHTHREE_CLOUDS_PRIORITY = 100;
        public readonly int MATCHTHREE_SLIME_PRIORITY = 100;
        public readonly int MATCHTHREE_GNOMES_PRIORITY = 10;
        public readonly int MATCHTHREE_PORTAL_PRIORITY = 50;
        /// <summary>
        /// Unity's Cursor.SetCursor takes a hot spot as a pixel offset from the texture's top-left.
        /// </summary>
        public readonly Vector2 MATCHTHREE_HAMMER_CURSOR_HOT_SPOT = new Vector2(33, 33);
        public readonly int MATCHTHREE_BUY_ADDITIONAL_MOVES = 5;
        public readonly int MATCHTHREE_LEVEL_FOR_HAMMER_ACTIVE = 10;
        /// <summary>
        /// Six balloon types listed in the same colour order as the six chip-destroy paths further
        /// down: white, blue, red, green, purple, yellow.
        /// </summary>
        public readonly List<MatchThreeElementType> MATCHTHREE_BALLOONS_TYPES = new List<MatchThreeElementType>
        {
            MatchThreeElementType.M3_Balloon_White,
            MatchThreeElementType.M3_Balloon_Blue,
            MatchThreeElementType.M3_Balloon_Red,
            MatchThreeElementType.M3_Balloon_Green,
            MatchThreeElementType.M3_Balloon_Purple,
            MatchThreeElementType.M3_Balloon_Yellow
        };
        

        //////////////////////////////
        ///  LEVEL MATCH-3
        //////////////////////////////
        public readonly int BONUS_SCORE = 500;
        //////////////////////////////
        /// LEVEL HO
        //////////////////////////////
        public readonly float MOVE_AND_ROTATE_DURATION = 0.3f;
        public readonly float WORDS_ANIMATION_DURATION = 1f;
        //////////////////////////////
        /// LEVEL MEMORY
        //////////////////////////////
        public readonly float CARD_THICKNESS = 0.4f;
        public readonly float CARD_FLIP_DURATION = 0.4f;
        public readonly float CARD_SHIFT_DURATION = 1f;
        /// <summary>
        /// FACE_UP is (0, 0, 1) and FACE_DOWN is (0, 0, -1), so negating one gives the other.
        /// </summary>
        public readonly Vector3 FACE_UP = Vector3.forward;
        public readonly Vector3 FACE_DOWN = Vector3.back;
        /// <summary>
        /// Normalized is computed once at construction. The raw vector has length sqrt(1.005),
        /// about 1.0025, so the result is about (-0.0499, -0.0499, -0.9975).
        /// </summary>
        public readonly Vector3 STACK_SHIFT = new Vector3(-0.05f, -0.05f, -1f).normalized;
        /// <summary>
        /// Unity's Shader.Find looks up shaders by a name in this slash-separated form.
        /// </summary>
        public readonly string SHADER_BLACK_AND_WHITE = "Custom/Sprites/Black and white";
        public readonly float SPLASH_SHOW_INTERVAL = 2f;
        public readonly string SPLASH_FOLDER_NAME = "splash";
        /// <summary>
        /// A 7 by 7 field has 49 cells.
        /// </summary>
        public readonly Vector2Int SIZE_PEPLINE_FIELD = new Vector2Int(7, 7);
        /// <summary>
        /// Six fully opaque colours (alpha 255) in the order red, green, blue, yellow, cyan,
        /// magenta.
        /// </summary>
        public readonly List<Color32> COLORS = new List<Color32> 
        { 
            new Color32(255, 0, 0, 255),
            new Color32(0, 255, 0, 255),
            new Color32(0, 0, 255, 255),
            new Color32(255, 255, 0, 255),
            new Color32(0, 255, 255, 255),
            new Color32(255, 0, 255, 255)
        };

        /// <summary>
        /// Pool sizes rise 3, 5, 9 from easy to hard.
        /// </summary>
        public readonly int EASY_POOLSIZE = 3;
        public readonly int NORMAL_POOLSIZE = 5;
        public readonly int HARD_POOLSIZE = 9;

        /// <summary>
        /// All three difficulties use 5 colours, one fewer than the six entries in COLORS.
        /// </summary>
        public readonly int EASY_COLOR_COUNT = 5;
        public readonly int NORMAL_COLOR_COUNT = 5;
        public readonly int HARD_COLOR_COUNT = 5;

        /// <summary>
        /// Per-card counts rise by one per difficulty: 1, 2, 3.
        /// </summary>
        public readonly int EASY_ONCARD_COUNT = 1;
        public readonly int NORMAL_ONCARD_COUNT = 2;
        public readonly int HARD_ONCARD_COUNT = 3;
        public readonly float ITEM_HIGHLITE_DURATION = 1f;
        //////////////////////////////
        /// ObjectTutorial //////////
        //////////////////////////////
        public readonly string TUTORIAL_COMPLITE = "tutorial_complite";
        public readonly string TUTORIAL_STEP_NUMBER = "tutorial_stap_number_";
        /// <summary>
        /// Tutorial depth uses 210 in general and 291 for match-three.
        /// </summary>
        public readonly int TUTORIAL_OBJECT_Z = 210;
        public readonly int MATCHTHREE_TUTORIAL_OBJECT_Z = 291;
        //////////////////////////////
        //////////////////////////////
        ///  Story
        //////////////////////////////
        //////////////////////////////
        public readonly string HISTORY_BEGIN = "history_begin_";
        /// <summary>
        /// Story prefixes, completed by appending text like the other underscore-ended keys.
        /// </summary>
        public readonly string HISTORY_END = "history_end_";
        public readonly string CHAPTER_END = "chapter_end_";
        public readonly string FIRST_ENTER = "first_enter";
        public readonly string START_CHAPTER_HISTORY = "start_chapter_history";
        public readonly string NOT_COMPLETED_DIALOG = "last_dialog_not_complete";
        public readonly string NOT_COMPLETED_EXAMINATIN = "notcompleted_examination";
        /// <summary>
        /// Seven values falling by 0.12 from 1.1 to 0.5, then by 0.08 to 0.42. The count matches
        /// the seven BOT_NAMES entries.
        /// </summary>
        public readonly List<float> BOT_SCORE = new List<float> { 1.1f, 0.98f, 0.86f, 0.74f, 0.62f, 0.5f, 0.42f };
        public readonly string BOT_ARROW_SHOWN = "bot_arrow_shown";
        public readonly string BOT_NEED_SHOW_ARROW = "bot_need_show_arrow";
        /// <summary>
        /// Seven entries keyed "player_1" through "player_7", each mapping a key to a display name.
        /// Lookups must use these exact key texts.
        /// </summary>
        public readonly Dictionary<string, string> BOT_NAMES = new Dictionary<string, string>
        {
            { "player_1", "Grayson" },
            { "player_2", "Balfour" },
            { "player_3", "Henrie Dalton" },
            { "player_4", "Melanie-Rose" },
            { "player_5", "Neal Paxton" },
            { "player_6", "Prudence" },
            { "player_7", "Drew Aedelweard" },
        };
        public readonly string PLAYER_NAME = "Avenlee";
        /// <summary>
        /// Thirty-one cards, each six space-separated numbers from 1 to 31, to be split on spaces
        /// and parsed. The rows are arranged so that the pairs checked share one number, for
        /// example "2 7 12 17 22 27" and "3 7 13 19 25 31" share only 7, and "1 2 3 4 5 6" and "2 7
        /// 12 17 22 27" share only 2.
        /// </summary>
        public readonly List<string> SIX_ITEMS_CARDS = new List<string> 
        {
            "1 2 3 4 5 6",
            "1 7 8 9 10 11",
            "1 12 13 14 15 16",
            "1 17 18 19 20 21",
            "1 22 23 24 25 26",
            "1 27 28 29 30 31",
            "2 7 12 17 22 27",
            "2 8 13 18 23 28",
            "2 9 14 19 24 29",
            "2 10 15 20 25 30",
            "2 11 16 21 26 31",
            "3 7 13 19 25 31",
            "3 8 14 20 26 27",
            "3 9 15 21 22 28",
            "3 10 16 17 23 29",
            "3 11 12 18 24 30",
            "4 7 14 21 23 30",
            "4 8 15 17 24 31",
            "4 9 16 18 25 27",
            "4 10 12 19 26 28",
            "4 11 13 20 22 29",
            "5 7 15 18 26 29",
            "5 8 16 19 22 30",
            "5 9 12 20 23 31",
            "5 10 13 21 24 27",
            "5 11 14 17 25 28",
            "6 7 16 20 24 28",
            "6 8 12 21 25 29",
            "6 9 13 17 26 30",
            "6 10 14 18 22 31",
            "6 11 15 19 23 27"
        };

        /// <summary>
        /// Fifty-seven cards, each eight numbers from 1 to 57, in groups led by 1 (eight cards) and
        /// 2 through 8 (seven cards each). For example, "2 9 16 23 30 37 44 51" and "3 9 17 25 33
        /// 41 49 57" share only 9.
        /// </summary>
        public readonly List<string> EIGHT_ITEMS_CARDS = new List<string>
        {
            "1 2 3 4 5 6 7 8",
            "1 9 10 11 12 13 14 15",
            "1 16 17 18 19 20 21 22",
            "1 23 24 25 26 27 28 29",
            "1 30 31 32 33 34 35 36",
            "1 37 38 39 40 41 42 43",
            "1 44 45 46 47 48 49 50",
            "1 51 52 53 54 55 56 57",

            "2 9 16 23 30 37 44 51",
            "2 10 17 24 31 38 45 52",
            "2 11 18 25 32 39 46 53",
            "2 12 19 26 33 40 47 54",
            "2 13 20 27 34 41 48 55",
            "2 14 21 28 35 42 49 56",
            "2 15 22 29 36 43 50 57",

            "3 9 17 25 33 41 49 57",
            "3 10 18 26 34 42 50 51",
            "3 11 19 27 35 43 44 52",
            "3 12 20 28 36 37 45 53",
            "3 13 21 29 30 38 46 54",
            "3 14 22 23 31 39 47 55",
            "3 15 16 24 32 40 48 56",

            "4 9 18 27 36 38 47 56",
            "4 10 19 28 30 39 48 57",
            "4 11 20 29 31 40 49 51",
            "4 12 21 23 32 41 50 52",
            "4 13 22 24 33 42 44 53",
            "4 14 16 25 34 43 45 54",
            "4 15 17 26 35 37 46 55",

            "5 9 19 29 32 42 45 55",
            "5 10 20 23 33 43 46 56",
            "5 11 21 24 34 37 47 57",
            "5 12 22 25 35 38 48 51",
            "5 13 16 26 36 39 49 52",
            "5 14 17 27 30 40 50 53",
            "5 15 18 28 31 41 44 54",

            "6 9 20 24 35 39 50 54",
            "6 10 21 25 36 40 44 55",
            "6 11 22 26 30 41 45 56",
            "6 12 16 27 31 42 46 57",
            "6 13 17 28 32 43 47 51",
            "6 14 18 29 33 37 48 52",
            "6 15 19 23 34 38 49 53",

            "7 9 21 26 31 43 48 53",
            "7 10 22 27 32 37 49 54",
            "7 11 16 28 33 38 50 55",
            "7 12 17 29 34 39 44 56",
            "7 13 18 23 35 40 45 57",
            "7 14 19 24 36 41 46 51",
            "7 15 20 25 30 42 47 52",

            "8 9 22 28 34 40 46 52",
            "8 10 16 29 35 41 47 53",
            "8 11 17 23 36 42 48 54",
            "8 12 18 24 30 43 49 55",
            "8 13 19 25 31 37 50 56",
            "8 14 20 26 32 38 44 57",
            "8 15 21 27 33 39 45 51"
        };
        public readonly string ANIM_UNLOK_PLAYED = "anim_anlock_played_";
        /// <summary>
        /// Percent-delimited token text. It stays in a string as-is unless some code replaces it.
        /// </summary>
        public readonly string TOKEN_USER_NAME = "%USER_NAME%";
        /// <summary>
        /// Dialog and speaker timing values. The fade-in delay of 0.4 is twice the fade-out delay
        /// of 0.2.
        /// </summary>
        public readonly float DIALOG_ANIMANION_INOUT_DURATION = .7f;
        public readonly float SPEAKER_ANIMANION_INOUT_DURATION = .6f;
        public readonly float SPEAKER_ANIMANION_FADE_DURATION = .3f;
        public readonly float SPEAKER_SECOND_ANIMANION_FADE_DURATION = .5f;
        public readonly float SPEAKER_ANIMANION_IN_DELAY = .4f;
        public readonly float SPEAKER_ANIMANION_OUT_DELAY = .2f;
        /// <summary>
        /// On both tablet and mobile, highlighting adds 0.1 to the normal speaker scale: 0.75 to
        /// 0.85 and 0.95 to 1.05.
        /// </summary>
        public readonly float SPEAKER_NORMAL_SCALE_TABLET = .75f;
        public readonly float SPEAKER_HIGHLIGHTNING_SCALE_TABLET = .85f;
        public readonly float SPEAKER_NORMAL_SCALE_MOBILE = .95f;
        public readonly float SPEAKER_HIGHLIGHTNING_SCALE_MOBILE = 1.05f;

        public readonly float NET_TASK_WINDOW_SCALE_TABLET = .9f;

        //////////////////////////////
        /// Camera
        //////////////////////////////
        public readonly float CAMERA_DEFAULT_ZOOM = 2.86f;
        /// <summary>
        /// The default zoom equals the minimum of 2.86, leaving a range of 1.74 up to the maximum
        /// of 4.6.
        /// </summary>
        public readonly float CAMERA_MIN_ZOOM = 2.86f;
        public readonly float CAMERA_MAX_ZOOM = 4.6f;
        public readonly float CAMERA_DIALOG_OUTZOOM_TIME = 1.5f;
        public readonly float CAMERA_PAN_SPEED_X = 13.5f;
        public readonly float CAMERA_PAN_SPEED_Y = 10f;
        public readonly float CAMERA_ZOOM_SPEED = .1f;
        /// <summary>
        /// The mobile deceleration rate of 0.3 is a tenth of the desktop rate of 3.
        /// </summary>
        public readonly float CAMERA_DESELERATION_RATE = 3f;
        public readonly float CAMERA_DESELERATION_RATE_MOBILE = .3f;
        public readonly float CAMERA_ZOOM_BOUNSING = 1f;
        public readonly float CAMERA_MOVE_TIME = 1f;

        public readonly string GOLD_STAR = "goldStar";
        public readonly string PURPLE_STAR = "purpleStar";
        //////////////////////////////
        /// Paths to Resources prefabs
        //////////////////////////////
        public string PlayerTogleObject { get { return "Prefabs/UI/UIControls/Player"; } }

        /// <summary>
        /// Resource paths have no file extension, which is the form Unity's Resources.Load expects.
        /// Each get returns the same literal.
        /// </summary>
        public string LevelHoObject { get { return "Prefabs/Application/Levels/Level_ho"; } }
        public string LevelMatchThreeObject { get { return "Prefabs/Application/Levels/MatchThree/LevelMatchThree"; } }
        public string LevelMemoryObject { get { return "Prefabs/Application/Levels/Memoty/Level_Memory"; } }
        public string LevelPeplineObject { get { return "Prefabs/Application/Levels/Pepline/Level_Pepline"; } }

        public string HintObject { get { return "Prefabs/UI/UIControls/HintCirckle_1"; } }

        /// <summary>
        /// UI panel prefabs all share the "Prefabs/UI/Panels/" folder.
        /// </summary>
        public string UIMainMenyPath { get { return "Prefabs/UI/Panels/MainMenu"; } }
        public string UISplashScreenPath { get { return "Prefabs/UI/Panels/SplashScreen"; } }
        public string UISIngamePanelPath { get { return "Prefabs/UI/Panels/IngamePanel"; } }
        public string UISIngamePanelStandelonPath { get { return "Prefabs/UI/Panels/IngamePanelStandalone"; } }
        public string UIMirrorsHallWhitchPath { get { return "Prefabs/UI/Panels/MirrorHallWhitch"; } }
        public string UICreditsPath { get { return "Prefabs/UI/Panels/Credits"; } }
        public string UIScreenHistoryPath { get { return "Prefabs/UI/Panels/ScreenHistory"; } }
        public string UILoadingScreenPath { get { return "Prefabs/UI/Panels/LoadingScreen"; } }
        public string UIPaywallPath { get { return "Prefabs/UI/Panels/Paywall"; } }

        /// <summary>
        /// Ends in an underscore, so a chapter suffix must be appended before loading.
        /// </summary>
        public string MapChapterPath { get { return "Prefabs/Application/Levels/Map/Map_"; } }

        public string BombExplosionPath { get { return "Prefabs/Match3/bomb_explosion"; } }
        /// <summary>
        /// Both idle paths end in an underscore and need a suffix, unlike most match-three paths
        /// here.
        /// </summary>
        public string BombIdlePath { get { return "Prefabs/Match3/bombs_idle/bomb_idle_"; } }

        public string BalloonsIdlePath { get { return "Prefabs/Match3/balloonsAnims/Balloon_idle_"; } }

        public string PortalExitIdlePath { get { return "Prefabs/Match3/portals/portal_exit"; } }

        public string AnchorGetterPath { get { return "Prefabs/Match3/anchorGetter/anchorGetterArow"; } }

        public string PortalEnterIdlePath { get { return "Prefabs/Match3/portals/portal_enter"; } }

        public string GrassDestroyAnnimPath { get { return "Prefabs/Match3/grass_leaves_destroy"; } }

        public string HammerHighLightPath { get { return "Prefabs/Match3/hammerHighlight"; } }

        /// <summary>
        /// Six chip-destroy paths, one per colour, in the same colour order as
        /// MATCHTHREE_BALLOONS_TYPES.
        /// </summary>
        public string ChipDestroyWhitPath { get { return "Prefabs/Match3/chips_destroy/chip_white_destroy"; } }
        public string ChipDestroyBluePath { get { return "Prefabs/Match3/chips_destroy/chip_blue_destroy"; } }
        public string ChipDestroyRedPath { get { return "Prefabs/Match3/chips_destroy/chip_red_destroy"; } }
        public string ChipDestroyGreenPath { get { return "Prefabs/Match3/chips_destroy/chip_green_destroy"; } }
        public string ChipDestroyPurplePath { get { return "Prefabs/Match3/chips_destroy/chip_purple_destroy"; } }
        public string ChipDestroyYellowPath { get { return "Prefabs/Match3/chips_destroy/chip_yellow_destroy"; } }

        public string FreekDestroyAnimPath { get { return "Prefabs/Match3/freak_destroy_anim_prefab"; } }

        /// <summary>
        /// The two chain paths differ only in their trailing digit.
        /// </summary>
        public string Chain_1_DestroyPath { get { return "Prefabs/Match3/chains/chain_main1"; } }

        public string Chain_2_DestroyPath { get { return "Prefabs/Match3/chains/chain_main2"; } }

        public string IceDestroyPath { get { return "Prefabs/Match3/ice_destroy_anim"; } }

        public string SlimeDestroyAnimPath { get { return "Prefabs/Match3/SlimeDestroyAnim"; } }

        public string RainbowIdleStartPath { get { return "Prefabs/Match3/RainbowAnimations/rainbow_idle_start"; } }

        public string CometaFlyScalePath { get { return "Prefabs/Match3/RainbowAnimations/cometa_fly_scale"; } }

        public string TwoRainbowExploidPath { get { return "Prefabs/Match3/RainbowAnimations/2rainbows_exploson"; } }

        public string TwoRainbowBoomPath { get { return "Prefabs/Match3/RainbowAnimations/2rainbows_boom"; } }

        public string RainbowIdlePath { get { return "Prefabs/Match3/RainbowAnimations/rainbow_idle"; } }

        public string RainbowShowAnimPath { get { return "Prefabs/Match3/RainbowAnimations/RainbowShowAnim"; } }

        public string HammerPath { get { return "Prefabs/Match3/hammer"; } }

        public string BoxDestroyAnimPath { get { return "Prefabs/Match3/box_destroy_anim"; } }

        public string BoxOpenEmptyAnimPath { get { return "Prefabs/Match3/box_Open_empty"; } }

        public string BoxOpenFeatherAnimPath { get { return "Prefabs/Match3/box_Open_feather"; } }

        public string DarknessDestroyAnimPath { get { return "Prefabs/Match3/DarknessDestroyAnim"; } }

        public string OreDestroyAnimPath { get { return "Prefabs/Match3/OreDestroyAnim_BIG"; } }

        public string BombCreatingHighLight { get { return "Prefabs/Match3/bombCreatingHighLight"; } }

        /// <summary>
        /// Cell and chip use the "Prefabs/Levels/MatchThree" root, while other match-three effects
        /// use "Prefabs/Match3".
        /// </summary>
        public string CellPatch { get { return "Prefabs/Levels/MatchThree/Cell"; } }
        public string ChipPatch { get { return "Prefabs/Levels/MatchThree/Chip"; } }

        /// <summary>
        /// Three carton-box stages, numbered with two digits from 01 to 03.
        /// </summary>
        public string CartonBox_1_DestroyAnimPath { get { return "Prefabs/Match3/cartonBox/CartonBoxDestroy_01"; } }
        public string CartonBox_2_DestroyAnimPath { get { return "Prefabs/Match3/cartonBox/CartonBoxDestroy_02"; } }
        public string CartonBox_3_DestroyAnimPath { get { return "Prefabs/Match3/cartonBox/CartonBoxDestroy_03"; } }

        /// <summary>
        /// Story, quest, dialog and minigame paths all sit under "Story/".
        /// </summary>
        public string StoryFile
        {
            get { return "Story/StoryLine"; }
        }
        public string QuestPath
        {
            get { return "Story/Quests"; }
        }
        public string DialogPath
        {
            get { return "Story/Dialogs"; }
        }

        /// <summary>
        /// The path is fixed to the first overview, "_1".
        /// </summary>
        public string LocationOverview1
        {
            get { return "Prefabs/Application/Levels/LocationOverview/LocationOverview_1"; }
        }

        public string MinigamePath
        {
            get { return "Story/Minigames"; }
        }

        /// <summary>
        /// Returns a path under "Prefabs/FX" rather than under a level folder.
        /// </summary>
        public string Shake_animation
        {
            get { return "Prefabs/FX/Map_Town_Destroy"; }
        }
    }
}
