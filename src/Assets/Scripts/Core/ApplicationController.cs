/*
 * Sets up the game's controllers at startup through the shared ApplicationContainer singleton and
 * then reacts to global events. Initialize keeps this object alive across scene loads, subscribes
 * its handlers to EventHolder events, and creates a tutorial controller only when the saved game
 * state lacks the tutorial-complete key. It then initializes the other controllers in a fixed
 * order. Later events create puzzle and level controllers on demand, ask for a profile when none
 * is set, spend stars on mirror fragments, and freeze or resume time. The playing flag, current
 * level, selected boosters and pause flag are kept here for other code to read.
 */
using Assets.Scripts.System.Application;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core
{
    public class ApplicationController : MonoBehaviour
    {
        bool m_isPlaying;
        int m_currentLevel;
        List<BoosterType> m_selectedBoosts;
        bool m_isGamePaused;

        public bool IsPlaying
        {
            get { return m_isPlaying; }
            set { m_isPlaying = value; }
        }

        public int CurrentLevel
        {
            get { return m_currentLevel; }
            set { m_currentLevel = value; }
        }

        /// <summary>
        /// Read-only from outside; it changes only through the pause event handled by SetPause.
        /// </summary>
        public bool IsGamePaused
        {
            get { return m_isGamePaused; }
        }

        public List<BoosterType> SelectedBoosts
        {
            get { return m_selectedBoosts; }
            set { m_selectedBoosts = value; }
        }

        public void Initialize()
        {
            // Keeps this GameObject when a new scene loads, so it remains the target of the event
            // handlers subscribed next.
            DontDestroyOnLoad(gameObject);
            // Handlers are added with +=, so calling Initialize a second time subscribes each
            // handler again and it then runs twice per event.
            InitEvents();

            // The tutorial controller is created only while the tutorial-complete key is missing
            // from the saved game state.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_COMPLITE))
            {
                Singleton<ApplicationContainer>.Instance.InitializeTutorialController();
            }

            InitStarBuilding();
            Singleton<ApplicationContainer>.Instance.InitializeMapController();
            InitStorylineController();
            InitHistoryProgress();
            InitLocationOverview();
            InitToolsInspection();
            InitFingerprinting();
        }

        void InitEvents()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLoadDecryptionPuzzleEvent += InitDecryptionPuzzle;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLoadAssemblyPuzzleEvent += InitAssemblyPuzzle;
            // Both a play-button click and the first play create the level controller through the
            // same handler.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnPlayButtonClickEvent += InitLevelController;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnFirstPlayEvent += InitLevelController;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnMirrorFragmentEvent += ApplyiFragmentMirror;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSplashScreenCompleteEvent += FirstEnterGame;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetGamePausedEvent += SetPause;
        }

        void InitDecryptionPuzzle(string puzzleId)
        {
            Singleton<ApplicationContainer>.Instance.InitializeDecryptionPuzzleController(puzzleId);
        }

        void InitAssemblyPuzzle(string puzzleId)
        {
            Singleton<ApplicationContainer>.Instance.InitializeAssemblyPuzzleController(puzzleId);
        }

        void InitStarBuilding()
        {
            Singleton<ApplicationContainer>.Instance.InitializeStarBuildingController();
        }

        void InitStorylineController()
        {
            Singleton<ApplicationContainer>.Instance.InitializeStorylineController();
        }

        void InitLevelController()
        {
            Singleton<ApplicationContainer>.Instance.InitializeLevelController();
        }

        void InitHistoryProgress()
        {
            Singleton<ApplicationContainer>.Instance.InitializeHistory();
        }

        void InitLocationOverview()
        {
            Singleton<ApplicationContainer>.Instance.InitializeLocationOverviewController();
        }


        void InitToolsInspection()
        {
            Singleton<ApplicationContainer>.Instance.InitializeToolsInspectionController();
        }

        void InitFingerprinting()
        {
            Singleton<ApplicationContainer>.Instance.InitializeFingerprintingController();
        }

        void DestroyObj(GameObject obj)
        {
            if (obj != null)
            {
                Destroy(obj);
            }
        }

        void FirstEnterGame()
        {
            // Only an exact empty-string profile name opens the create-profile window; any other
            // value, including null, leaves the window closed.
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae == string.Empty)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowCreateProfileWindow();
            }
            
        }

        /// <summary>
        /// Buys maxFragments mirror fragments for a chapter. For example, with 100 stars, a price
        /// of 10 and maxFragments 3, the stars become 70 and a chapter holding 2 fragments goes to
        /// 5. The refresh event is raised last, so listeners see both saved values.
        /// </summary>
        void ApplyiFragmentMirror(int chapter,int maxFragments)
        {
            int countMirrors = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetMirrorFragments(chapter);
            int countStars = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetStarCount();
            countStars -= maxFragments * Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetPriceMirrorFragment();
            Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.SetStarCount(countStars);
            Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.SetChapterFragment(chapter,countMirrors + maxFragments);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnRfreshMirrorFragment();
        }

        void SetPause(bool value)
        {
            m_isGamePaused = value;
            // A time scale of 0 stops scaled time, so Time.deltaTime reads 0 while paused; 1
            // restores normal speed.
            Time.timeScale = value ? 0 : 1;
        }
    }
}
