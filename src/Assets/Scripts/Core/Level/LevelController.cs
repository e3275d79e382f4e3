/*
 * Turns level-load events into one live level instance and shows hint circles over it. LoadLevel
 * and LoadBonuseLevel fetch a LevelModel, and LoadForType picks a prefab from its TypeGP and Type
 * strings. The matching Init method creates that prefab only when no level exists, then hands it
 * the model. Hint, erase and animation events act on that level, and m_isHintInProgress blocks a
 * new hint until a circle finishes. UnloadLevel destroys the level and clears the shared state, so
 * the next load builds a fresh instance.
 */
using Assets.Scripts.Core.Level.AssociativeSeries;
using Assets.Scripts.Core.Level.HO;
using Assets.Scripts.Core.Level.MatchThree;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.Tools;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level
{
    public class LevelController : MonoBehaviour
    {
        [SerializeField] private GameObject m_levelHOobj;
        [SerializeField] private GameObject m_levelAssociationsObj;
        [SerializeField] private GameObject m_levelAssociativeSeriesObj;
        [SerializeField] private GameObject m_levelMemoryObj;
        [SerializeField] private GameObject m_hintCircleObject;
        [SerializeField] private GameObject m_leveMatchThreeObject;
        [SerializeField] private GameObject m_peplineLevelObject;
        [SerializeField] private GameObject m_outsiderLevelObject;

        /// <summary>
        /// The live level, or null between loads. Each Init method reuses it whenever it is
        /// non-null, so a value set in the inspector, or one left by an earlier load, takes the new
        /// model instead of a new prefab.
        /// </summary>
        [SerializeField] private LevelBase m_currentLevel;
        private LevelModel m_currentLevelModel;

        private bool m_isHintInProgress;
        private bool m_isHint;

        /// <summary>
        /// Circles from the latest ShowHintCircle call only, kept so UnloadLevel can destroy them;
        /// each call replaces the list.
        /// </summary>
        private List<AnimationEventHolder> m_hintObjects;

        public LevelBase CurrentLevel 
        {
            get { return m_currentLevel; }
        }
        public LevelModel CurrentLevelModel 
        { 
            get { return m_currentLevelModel; }
        }
        public void Initialize()
        {
            // The controller outlives scene changes, so its event subscriptions stay in force
            // across scenes.
            DontDestroyOnLoad(gameObject);
            InitEvents();
        }
        private void InitEvents()
        {
            ApplicationContainer.Instance.EventHolder.OnLevelLoadEvent += LoadLevel;
            ApplicationContainer.Instance.EventHolder.OnBonuselevelLoadEvent += LoadBonuseLevel;

            ApplicationContainer.Instance.EventHolder.OnHintButtonClickEvent += ShowHintCircle;
            // Removing before adding keeps a single subscription for these events even if
            // InitEvents runs again; the events that are only added would gain a second handler.
            ApplicationContainer.Instance.EventHolder.OnShowAutoHintForFalseCardEvent -= ShowSkipButtonHintCircle;
            ApplicationContainer.Instance.EventHolder.OnShowAutoHintForFalseCardEvent += ShowSkipButtonHintCircle;
            ApplicationContainer.Instance.EventHolder.OnEraseButtonClickEvent += EraseButtonClickAction;
            ApplicationContainer.Instance.EventHolder.OnUnloadLevelEvent -= UnloadLevel;
            ApplicationContainer.Instance.EventHolder.OnUnloadLevelEvent += UnloadLevel;

            ApplicationContainer.Instance.EventHolder.OnExitToMapEvent -= UnloadLevel;
            ApplicationContainer.Instance.EventHolder.OnExitToMapEvent += UnloadLevel;
            ApplicationContainer.Instance.EventHolder.OnShowMainMenuEvent -= UnInitEvents;
            ApplicationContainer.Instance.EventHolder.OnShowMainMenuEvent += UnInitEvents;

            ApplicationContainer.Instance.EventHolder.OnShowHintAnimationEvent += ShowHintAnimation;
        }
        private void LoadLevel(int levelNumber, string chapter)
        {
            ApplicationContainer.Instance.EventHolder.OnUnloadMap();

            // The main level is always looked up under the HiddenObject progress type, whatever
            // kind of game it turns out to be.
            m_currentLevelModel = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelModel(levelNumber, chapter, ProgresType.HiddenObject);

            LoadForType(m_currentLevelModel.TypeGP);

        }
        private void LoadBonuseLevel(int levelNumber, string chapter, int index)
        {
            ApplicationContainer.Instance.EventHolder.OnUnloadMap();

            // The parent level is found first, then its sub-level list for the current progress
            // type is indexed by the bonus index.
            m_currentLevelModel = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelModel(levelNumber, chapter, ProgresType.HiddenObject).
                GetSubLevels(ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType)[index];

            LoadForType(m_currentLevelModel.TypeGP);
        }
        private void LoadForType(string type)
        {
            // A TypeGP outside these three cases, or an "All" level whose Type matches none of the
            // checks, creates and initializes no level. "MatchThree" and "All" with Type
            // "matchthree" both reach InitMatchThree.
            switch (type)
            {
                case "HiddenObject":
                    if (m_currentLevelModel.Type == "associations")
                    {
                        InitAssociations();
                    }
                    else if(m_currentLevelModel.Type == "associativeSeries")
                    {
                        InitAssociativeSeries();
                    }
                    else
                    {
                        InitHO();
                    }
                    break;
                case "MatchThree":
                    InitMatchThree();
                    break;
                case "All":
                    // These are separate ifs rather than else-ifs, but the Type strings are
                    // distinct, so at most one Init method runs.
                    if (m_currentLevelModel.Type == "memory")
                    {
                        InitMemory();
                    }
                    if (m_currentLevelModel.Type == "pepline")
                    {
                        InitPepline();
                    }
                    if (m_currentLevelModel.Type == "matchthree")
                    {
                        InitMatchThree();
                    }
                    if (m_currentLevelModel.Type == "outsider" ||
                        m_currentLevelModel.Type == "outsiderHard" ||
                        m_currentLevelModel.Type == "outsiderEasy")
                    {
                        InitOutsider();
                    }
                    break;
            }
        }
        private void InitHO()
        {
            // Whatever type the existing level has, it is reused rather than swapped, so switching
            // game types relies on UnloadLevel having nulled this field first.
            if (m_currentLevel == null)
            {
                m_currentLevel = Instantiate(m_levelHOobj, transform).GetComponent<LevelHO>();
            }

            m_currentLevel.Initialize(m_currentLevelModel);
        }
        private void InitAssociations()
        {
            if (m_currentLevel == null)
            {
                m_currentLevel = Instantiate(m_levelAssociationsObj, transform).GetComponent<Associations.LevelAssociations>();
            }

            m_currentLevel.Initialize(m_currentLevelModel);
        }
        private void InitAssociativeSeries()
        {
            if (m_currentLevel == null)
            {
                m_currentLevel = Instantiate(m_levelAssociativeSeriesObj, transform).GetComponent<LevelAssociativeSeries>();
            }

            m_currentLevel.Initialize(m_currentLevelModel);
        }
        private void InitMatchThree()
        {
            if (m_currentLevel == null)
            {
                m_currentLevel = Instantiate(m_leveMatchThreeObject, transform).GetComponent<LevelMatchThree>();
            }

            m_currentLevel.Initialize(m_currentLevelModel);
        }
        private void InitMemory()
        {
            if (m_currentLevel == null)
            {
                m_currentLevel = Instantiate(m_levelMemoryObj, transform).GetComponent<Memory.LevelMemory>();
            }

            m_currentLevel.Initialize(m_currentLevelModel);
        }
        private void InitPepline()
        {
            if (m_currentLevel == null)
            {
                m_currentLevel = Instantiate(m_peplineLevelObject, transform).GetComponent<Pepline.LevelPepline>();
            }

            m_currentLevel.Initialize(m_currentLevelModel);
        }
        private void InitOutsider()
        {
            if (m_currentLevel == null)
            {
                m_currentLevel = Instantiate(m_outsiderLevelObject, transform).GetComponent<Outsider.LevelOutsider>();
            }

            m_currentLevel.Initialize(m_currentLevelModel);
        }

        private void ShowHintCircle()
        {
            if (m_currentLevel != null)
            {
                // An HO level whose false card is showing, with at least one hint left, gets a
                // circle on the skip button instead of a normal hint. This path skips the
                // in-progress and CanUseHint checks.
                if (m_currentLevel is LevelHO levelHo && 
                    levelHo.HasFalseCard && 
                    levelHo.CardsController.IsFalseCard && 
                    m_currentLevel.HintCount > 0)
                {
                    ShowSkipButtonHintCircle();
                }
                else
                {
                    // A blocked request plays the "no_hint" sound only when the level refuses the
                    // hint; a press during a running hint is ignored silently.
                    if (m_isHintInProgress || !m_currentLevel.CanUseHint())
                    {
                        if (!m_isHintInProgress)
                        {
                            ApplicationContainer.Instance.AudioController.PlaySound("no_hint");
                        }
                        return;
                    }

                    m_isHintInProgress = true;
                    ApplicationContainer.Instance.AudioController.PlaySound("hint work");

                    m_hintObjects = new List<AnimationEventHolder>();
                    // Against a bot, OnHint returns null when no pair is open to the player (a card
                    // on the move, or every pair taken by the bot): no circle is shown, so none will
                    // end the hint.
                    List<Vector2> hintPositions = m_currentLevel.OnHint();
                    // The flag stays set only if OnHint returned positions. If the list is empty
                    // but not null, no circle is made and the flag stays set with nothing to clear
                    // it.
                    m_isHintInProgress = hintPositions != null;
                    foreach (Vector2 coord in hintPositions ?? new List<Vector2>())
                    {
                        AnimationEventHolder hintObejct = Instantiate(m_hintCircleObject, transform).GetComponent<AnimationEventHolder>();
                        // The first circle to finish clears the flag, even when several circles
                        // were shown.
                        hintObejct.OnFinish += HideHint;

                        // The circle sits at z = 1 at the hint's x and y.
                        hintObejct.transform.position = new Vector3(coord.x, coord.y, 1f);

                        m_hintObjects.Add(hintObejct);
                    }
                }
            }
        }

        private void ShowSkipButtonHintCircle()
        {
            // This circle is not added to m_hintObjects, so UnloadLevel does not destroy it; only
            // its own OnFinish clears the flag.
            m_isHintInProgress = true;
            ApplicationContainer.Instance.AudioController.PlaySound("hint work");

            AnimationEventHolder hintObejct = Instantiate(m_hintCircleObject, transform).GetComponent<AnimationEventHolder>();
            hintObejct.OnFinish += HideHint;

            hintObejct.transform.position = new Vector3(ApplicationContainer.Instance.UIController.
                SkipButtonPosition.x, ApplicationContainer.Instance.UIController.SkipButtonPosition.y, 1f);
        }

        private void EraseButtonClickAction()
        {
            if (m_currentLevel.CanUseErase())
            {
                // The key acts as a one-time flag: on the first erase use it is stored as 1, the
                // current tutorial step closes and the match-three tutorial opens. Later uses go
                // straight to OnEraseActivate.
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 114))
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 114, 1);
                    ApplicationContainer.Instance.EventHolder.OnCloseStep();

                    ApplicationContainer.Instance.EventHolder.OnShowMatchThreeTutorial(null, false);
                }

                ApplicationContainer.Instance.EventHolder.OnEraseActivate();
            }
            else
            {
                ApplicationContainer.Instance.AudioController.PlaySound("no_hint");
            }
        }

        /// <summary>
        /// The circle is placed at the given position on the given layer. It is tracked nowhere and
        /// does not touch the hint-in-progress flag.
        /// </summary>
        private void ShowHintAnimation(Vector3 animationPosition, int layerIndex, Action OnFinish = null)
        {
            ApplicationContainer.Instance.AudioController.PlaySound("hint work");

            AnimationEventHolder hintObejct = Instantiate(m_hintCircleObject, transform).GetComponent<AnimationEventHolder>();
            hintObejct.transform.position = animationPosition;
            hintObejct.gameObject.layer = layerIndex;
            if (OnFinish != null)
            {
                // Assignment replaces any handler already on the circle with the caller's
                // callback. With no callback, the circle's OnFinish is left as it is.
                hintObejct.OnFinish = OnFinish;
            }

            // Only layer index 8 shrinks the circle to 0.4 scale in x and y; every other layer
            // keeps the prefab scale.
            if (layerIndex == 8)
            {
                hintObejct.transform.localScale = new Vector3(0.4f, 0.4f, 1);
            }
        }

        private void HideHint()
        {
            m_isHintInProgress = false;
        }
        private void UnloadLevel()
        {
            // Also the exit-to-map path: with no level loaded there is nothing to release, and the
            // hint flag is left as it is.
            if (m_currentLevel == null)
                return;

            if (m_hintObjects != null)
            {
                foreach (AnimationEventHolder animation in m_hintObjects)
                {
                    // A circle already destroyed by Unity compares equal to null, so it is skipped
                    // rather than destroyed twice.
                    if (animation != null)
                    {
                        Destroy(animation.gameObject);
                    }
                }
            }

            // UnloadData runs before Destroy, so the level can release its data while its object
            // still exists.
            m_currentLevel.UnloadData();

            Destroy(m_currentLevel.gameObject);
            // Nulling both fields makes the next Init method build a fresh prefab instance of the
            // type the new model asks for.
            m_currentLevel = null;
            m_currentLevelModel = null;

            // A circle destroyed here never raises OnFinish, so the flag is cleared by hand;
            // otherwise hints would stay blocked in the next level.
            m_isHintInProgress = false;
        }
        /// <summary>
        /// Runs when the main menu is shown. OnShowAutoHintForFalseCardEvent, OnUnloadLevelEvent,
        /// OnExitToMapEvent and OnShowMainMenuEvent keep their handlers, and those in InitEvents
        /// are removed again there before being re-added.
        /// </summary>
        private void UnInitEvents()
        {
            ApplicationContainer.Instance.EventHolder.OnLevelLoadEvent -= LoadLevel;
            ApplicationContainer.Instance.EventHolder.OnBonuselevelLoadEvent -= LoadBonuseLevel;

            ApplicationContainer.Instance.EventHolder.OnHintButtonClickEvent -= ShowHintCircle;
            ApplicationContainer.Instance.EventHolder.OnShowMainMenuEvent -= UnloadLevel;
            ApplicationContainer.Instance.EventHolder.OnEraseButtonClickEvent -= EraseButtonClickAction;

            ApplicationContainer.Instance.EventHolder.OnShowHintAnimationEvent -= ShowHintAnimation;
        }
    }
}
