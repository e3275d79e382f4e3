/*
 * Shared base for a playable level. It copies the profile's hint, erase and wotch counts, reports
 * them through the event holder, picks the background and screen bounds, and listens for win, hint
 * and help events until UnloadData removes those handlers. On a win, OnComplete updates the last
 * completed level, the star total and the stored score, runs the level's story actions for the
 * stars reached, and raises the level-complete event once. Losing restarts the level or, after
 * repeated losses, offers an easier mode. Initialize must run first, since most members read
 * m_levelModel.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.Tools;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Core.Level
{
    public class LevelBase : MonoBehaviour
    {
        [SerializeField]
        protected GameObject m_levelItemObj;

        protected LevelModel m_levelModel;
        /// <summary>
        /// Counts losses only while the profile Mode is above zero; LoseLevel resets it once it
        /// reaches 3.
        /// </summary>
        private int m_loseLevelCounter;
        protected int m_hintCount;
        protected int m_eraseCount;
        protected int m_wotchCount;

        /// <summary>
        /// Score earned in this level; OnComplete adds the bonus index as a tenth before storing
        /// it.
        /// </summary>
        protected float m_score;
        protected float m_scoreLevelComplete;

        [SerializeField]
        protected SpriteRenderer m_backroundObject;
        [SerializeField]
        protected Sprite[] m_bgImages;
        /// <summary>
        /// Results of the current run; OnComplete reads its LevelNumber and StarCount and sets its
        /// chapter fields.
        /// </summary>
        protected LevelData m_levelData = new LevelData();

        /// <summary>
        /// The level's model, as the level classes read and write it.
        /// </summary>
        protected LevelModel CurrentLevelModel
        {
            get { return m_levelModel; }
            set { m_levelModel = value; }
        }

        public int HintCount
        {
            get
            {
                return m_hintCount;
            }
        }

        /// <summary>
        /// Play-area bounds, set in Initialize from the application's screen points.
        /// </summary>
        public Vector2 MinPoint { get; private set; }

        public Vector2 MaxPoint { get; private set; }

        public virtual void Initialize(LevelModel levelModel)
        {
            // Counts are copied from the current profile; OnComplete passes the level's final
            // counts to OnSaveProfileNewData, and OnRestart copies them again.
            m_hintCount = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.HintCount;
            m_eraseCount = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.EraseCount;
            m_wotchCount = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.WotchCount;
            m_levelModel = levelModel;
            ApplicationContainer.Instance.EventHolder.OnLevelStart(levelModel);
            ApplicationContainer.Instance.EventHolder.OnChangeHintCount(m_hintCount);
            ApplicationContainer.Instance.EventHolder.OnChangeEraseCount(m_eraseCount);
            ApplicationContainer.Instance.EventHolder.OnWotchCountChange(m_wotchCount);

            InitEvents();
            InitializeBackground();


            // Silhouette and word levels raise the lower bound by 2 units in y, so the play area
            // starts above that strip.
            if (m_levelModel.Siluet > 0 || m_levelModel.Word > 0)
            {
                MinPoint = ApplicationContainer.Instance.ScrenMinPoint + new Vector2(0, 2);
            }
            else
            {
                MinPoint = ApplicationContainer.Instance.ScrenMinPoint;
            }
            MaxPoint = ApplicationContainer.Instance.ScrenMaxPoint;

            ApplicationContainer.Instance.EventHolder.OnDeactiveMapHubController();
        }

        private void InitEvents()
        {
            ApplicationContainer.Instance.EventHolder.OnWinLevelCommandEvent += OnComplete;
            ApplicationContainer.Instance.EventHolder.OnWinLevelWithScoreCommandEvent += OnCompleteWithScore;
            ApplicationContainer.Instance.EventHolder.OnAddHintEvent += AddHint;
            ApplicationContainer.Instance.EventHolder.OnHelpButtonClickEvent += OnHelp;
        }

        /// <summary>
        /// Adds the event's score to m_score, then completes with the level-complete event enabled.
        /// </summary>
        private void OnCompleteWithScore(int score)
        {
            m_score += score;
            OnComplete();
        }

        public virtual void OnComplete()
        {
            OnComplete(true);
        }

        /// <summary>
        /// The branch depends on the score already stored for this level: above zero means it was
        /// completed before, zero or less means none is stored yet.
        /// </summary>
        public virtual void OnComplete(bool throwLevelCompleteEvent)
        {
            // The last completed level number only moves forward; replaying an earlier level
            // leaves it unchanged.
            if (m_levelData.LevelNumber > ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue(ApplicationContainer.Instance.GlobalConst.LAST_COMPLETE_LEVEL_NUMBER))
            {
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.LAST_COMPLETE_LEVEL_NUMBER, m_levelData.LevelNumber);
            }

            float score = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetScore(m_levelModel.LevelNumber);
            int currentStarCount = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetStarCount();
            if (score > 0)
            {
                int maxScors = m_levelModel.TotalScore;
                // For a bonus sub-level, the maximum comes from the sub-level that produced the
                // stored score, not from this model.
                if (m_levelModel.IndexBonuseLevel > 0)
                {
                    List<LevelModel> levelModels = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelModel(m_levelModel.LevelNumber, m_levelModel.MapHubChapterId, ProgresType.HiddenObject).GetSubLevels(ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType);
                    // The stored score carries the bonus index in its first decimal, added before
                    // SetScore below: a stored 153.2 gives 0.2, times 10 is 2, so the sub-level
                    // with IndexBonuseLevel 2 supplies maxScors.
                    float tempIndex = score - Mathf.FloorToInt(score);

                    tempIndex *= 10;
                    maxScors = levelModels.Find(el => el.IndexBonuseLevel == Mathf.RoundToInt(tempIndex)).TotalScore;
                }
                // Stars from the stored score: 3 above the three-star share of maxScors, else 2
                // above the two-star share, else 1.
                int currentLevelCount = (maxScors * (ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR) < score) ? 3 : (maxScors * (ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR) < score) ? 2 : 1;

                // Only an improvement counts: the stars from the stored score are compared with
                // this run's StarCount.
                if (m_levelData.StarCount > currentLevelCount)
                {
                    if(currentLevelCount < 1 && m_levelData.StarCount >= 1)
                        ApplicationContainer.Instance.StorylineController.ExecuteAction(m_levelModel.OnMinScoreStoryAction);
                    if (currentLevelCount < 2 && m_levelData.StarCount >= 2)
                        ApplicationContainer.Instance.StorylineController.ExecuteAction(m_levelModel.OnAverageScoreStoryAction);
                    if (currentLevelCount < 3 && m_levelData.StarCount >= 3)
                        ApplicationContainer.Instance.StorylineController.ExecuteAction(m_levelModel.OnMaxScoreStoryAction);

                    // Adds just the difference: an earlier 1 star and now 3 adds 2 to the total,
                    // after running the average and max score actions.
                    currentLevelCount = m_levelData.StarCount - currentLevelCount;
                    ApplicationContainer.Instance.DataBaseHolder.LevelDataController.SetStarCount(currentStarCount + currentLevelCount);
                }

                // Clearing the flag keeps the completion event from being raised again at the
                // null-action check further down.
                if (throwLevelCompleteEvent)
                {
                    throwLevelCompleteEvent = false;
                    ApplicationContainer.Instance.EventHolder.OnLevelComplete(m_levelData);
                }
            }
            else
            {
                // With no stored score, every star from this run is added, and the completion
                // event is raised from the min-score story action's callback.
                ApplicationContainer.Instance.DataBaseHolder.LevelDataController.SetStarCount(currentStarCount + m_levelData.StarCount);
                if (m_levelData.StarCount >= 1)
                    ApplicationContainer.Instance.StorylineController.ExecuteAction(m_levelModel.OnMinScoreStoryAction, () =>
                    {
                        if (throwLevelCompleteEvent)
                        {
                            throwLevelCompleteEvent = false;
                            ApplicationContainer.Instance.EventHolder.OnLevelComplete(m_levelData);
                        }
                    });
                if (m_levelData.StarCount >= 2)
                    ApplicationContainer.Instance.StorylineController.ExecuteAction(m_levelModel.OnAverageScoreStoryAction);
                if (m_levelData.StarCount >= 3)
                    ApplicationContainer.Instance.StorylineController.ExecuteAction(m_levelModel.OnMaxScoreStoryAction);
            }

            // Sent before the bonus index is added, so the profile receives the score without the
            // decimal marker.
            ApplicationContainer.Instance.EventHolder.OnSaveProfileNewData(m_hintCount, m_eraseCount, m_wotchCount, m_score);

            // Encodes the bonus index as a tenth: index 2 turns 153 into 153.2, which the replay
            // branch above decodes.
            m_score += m_levelModel.IndexBonuseLevel / 10f;
            ApplicationContainer.Instance.DataBaseHolder.LevelDataController.SetScore(m_levelModel.LevelNumber, m_levelModel.MapHubChapterId, m_score);

            // Chapter-ending levels set a flag keyed by CHAPTER_END, the progress type and the
            // level's position in the list; HasKey keeps it from being written twice.
            if (ApplicationContainer.Instance.GlobalConst.LEVEL_CHAPTER_NUMBERS_FOR_HISTORY_SCREEN.Contains(m_levelModel.LevelNumber))
            {
                var chapterIndex = ApplicationContainer.Instance.GlobalConst.LEVEL_CHAPTER_NUMBERS_FOR_HISTORY_SCREEN.FindIndex(it => it == m_levelModel.LevelNumber);
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.CHAPTER_END + ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType.ToString() + chapterIndex))
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.CHAPTER_END + ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType.ToString() + chapterIndex, 1);
                }
            }

            // Covers levels with no min-score story action, where no callback raises the
            // completion event.
            if (m_levelModel.OnMinScoreStoryAction == null && throwLevelCompleteEvent)
            {
                throwLevelCompleteEvent = false;
                ApplicationContainer.Instance.EventHolder.OnLevelComplete(m_levelData);
            }

            // Marks the run as a final chapter when this is a chapter-ending level and no
            // HISTORY_END key exists yet for the current chapter.
            if (ApplicationContainer.Instance.GlobalConst.LEVEL_CHAPTER_NUMBERS_FOR_HISTORY_SCREEN.Contains(m_levelModel.LevelNumber) && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.HISTORY_END + ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter()))
            {
                m_levelData.isFinalChapter = true;
                m_levelData.ChapterID = m_levelModel.MapHubChapterId;
            }
            else
            {
                m_levelData.isFinalChapter = false;
            }
        }

        /// <summary>
        /// Consumes one hint when any remain and reports the new count; at zero it returns false
        /// and changes nothing.
        /// </summary>
        public bool CanUseHint()
        {
            if (m_hintCount == 0)
                return false;

            m_hintCount--;
            ApplicationContainer.Instance.EventHolder.OnChangeHintCount(m_hintCount);
            return true;
        }

        /// <summary>
        /// Only checks the count; unlike CanUseHint it doesn't consume an erase.
        /// </summary>
        public bool CanUseErase()
        {
            if (m_eraseCount == 0)
                return false;

            return true;
        }

        public virtual void OnScip()
        { }

        /// <summary>
        /// Restores the three counts from the profile, dropping hints or erases gained or used in
        /// this attempt, and reports them.
        /// </summary>
        public virtual void OnRestart()
        {
            m_hintCount = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.HintCount;
            m_eraseCount = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.EraseCount;
            m_wotchCount = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.WotchCount;
            ApplicationContainer.Instance.EventHolder.OnChangeHintCount(m_hintCount);
            ApplicationContainer.Instance.EventHolder.OnChangeEraseCount(m_eraseCount);
            ApplicationContainer.Instance.EventHolder.OnWotchCountChange(m_wotchCount);
        }


        private static Action s_cachedAction;
        /// <summary>
        /// Pauses the game and shows a help text picked from the level's features; closing the
        /// dialog unpauses.
        /// </summary>
        public virtual void OnHelp()
        {
            ApplicationContainer.Instance.EventHolder.OnSetGamePaused(true);

            // Suffixes are checked in order, so a sorting level with bombs gets _sorting; the
            // associative-series type replaces the key and adds a title.
            string hintKey = "Help/help_" + m_levelModel.Type;
            string title = null;
            if (m_levelModel.Boxes.Count > 0)
            {
                hintKey += "_sorting";
            }
            else if (m_levelModel.CountOfBombs > 0)
            {
                hintKey += "_bombs";
            }
            else if (m_levelModel.IsStaying)
            {
                hintKey += "_stay";
            }
            else if (m_levelModel.Word > 0)
            {
                hintKey += "_words";
            }
            else if (m_levelModel.IsDouble)
            {
                hintKey += "_double";
            }
            else if (m_levelModel.Type == "associativeSeries")
            {
                hintKey = "Help/help_associativeSeries";
                title = "help_associativeSeries";
            }

            // Card-spot levels override any key chosen above: outsider types first, then false
            // cards, then a bot, else the no-skip text.
            if (m_levelModel.CardSpot > 0)
            {
                if (m_levelModel.Type == "outsider" || m_levelModel.Type.Equals("outsiderHard") || m_levelModel.Type.Equals("outsiderEasy"))
                {
                    hintKey = "Help/help_outsider";
                    title = "help_outsider";
                }
                else if (m_levelModel.FalseCard > 0)
                {
                    hintKey = "Help/help_cardspot";
                }
                else if (m_levelModel.BotSpeed > 0)
                {
                    hintKey = "Help/help_cardspot_versusbot";
                }
                else
                {
                    hintKey = "Help/help_cardspot_noskip";
                }

            }

            string buffText = LocalizationManager.GetTranslation(hintKey);
            Action cb = () => ApplicationContainer.Instance.EventHolder.OnSetGamePaused(false);

            // When the specific key has no translation, falls back to the plain type key without a
            // suffix.
            if (string.IsNullOrEmpty(buffText))
            {
                hintKey = "Help/help_" + m_levelModel.Type;
                buffText = LocalizationManager.GetTranslation(hintKey);
            }

            if (title == null)
            {
                ApplicationContainer.Instance.UIController.ShowMessageDialog(buffText, cb);
            }
            else
            {
                ApplicationContainer.Instance.UIController.ShowMessageDialog(buffText, title, cb);
            }
        }

        public virtual List<Vector2> OnHint()
        {
            return new List<Vector2>();
        }

        protected Timer AddTimer()
        {
            return gameObject.AddComponent<Timer>();
        }

        /// <summary>
        /// Removes exactly the four handlers InitEvents added, and runs from OnDestroy; overrides
        /// should call this base so they are still removed.
        /// </summary>
        public virtual void UnloadData()
        {
            ApplicationContainer.Instance.EventHolder.OnWinLevelCommandEvent -= OnComplete;
            ApplicationContainer.Instance.EventHolder.OnWinLevelWithScoreCommandEvent -= OnCompleteWithScore;
            ApplicationContainer.Instance.EventHolder.OnAddHintEvent -= AddHint;
            ApplicationContainer.Instance.EventHolder.OnHelpButtonClickEvent -= OnHelp;
        }

        /// <summary>
        /// Under 3 counted losses the level restarts, after showing the message if it isn't empty;
        /// with Mode 0 the counter never grows.
        /// </summary>
        protected virtual void LoseLevel(string message)
        {
            if (ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
            {
                m_loseLevelCounter++;
            }

            if (m_loseLevelCounter < 3)
            {
                if (message != string.Empty)
                    ApplicationContainer.Instance.UIController.ShowMessageDialog(message, () =>
                    {
                        OnRestart();
                    });
                else
                    OnRestart();
            }
            else
            {
                // On the third counted loss the counter resets and the player is offered an easier
                // mode; either answer restarts.
                m_loseLevelCounter = 0;
                string messageForDialog = LocalizationManager.GetTranslation("common/Change_difficulty_offer");
                Action actionOnYes = () =>
                {
                    byte previosMode = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode;
                    // Steps the mode down: 2 or higher becomes 1, and 1 becomes 0.
                    previosMode = (byte)(previosMode > 1 ? 1 : 0);
                    ApplicationContainer.Instance.EventHolder.OnSetMode(previosMode);
                    OnRestart();
                };

                Action actionOnNo = () => OnRestart();
                ApplicationContainer.Instance.UIController.ShowYesNoDialog(messageForDialog, actionOnYes, actionOnNo);
            }
        }

        /// <summary>
        /// The same value is added to hints and erases, and both new counts are reported.
        /// </summary>
        private void AddHint(int value)
        {
            m_hintCount += value;
            m_eraseCount += value;
            ApplicationContainer.Instance.EventHolder.OnChangeHintCount(m_hintCount);
            ApplicationContainer.Instance.EventHolder.OnChangeEraseCount(m_eraseCount);
        }

        private void AddWatch(int value)
        {
            m_wotchCount += value;
            ApplicationContainer.Instance.EventHolder.OnWotchCountChange(m_wotchCount);
        }

        private void OnDestroy()
        {
            UnloadData();
        }

        /// <summary>
        /// Match-three levels keep the current background; other levels use BgIndex as an index
        /// into m_bgImages.
        /// </summary>
        public virtual void InitializeBackground()
        {
            if (m_levelModel.Type != "matchthree")
                ApplicationContainer.Instance.EventHolder.OnSetBackground(m_bgImages[m_levelModel.BgIndex]);
        }
    }
}

/// <summary>
/// Pairs a sprite with a box type in a serializable entry; boxType defaults to none.
/// </summary>
[Serializable]
public class SortingToolsList
{
    public Sprite sprite;
    public BoxType boxType = BoxType.none;
}
