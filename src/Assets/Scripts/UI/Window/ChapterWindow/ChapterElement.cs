/*
 * Drives one level button in the chapter grid. It reads the level's stored score and model,
 * chooses the background and lock overlay from the sign of the score, and lights up to three star
 * images against thresholds derived from the level's total score. ChapterWindow calls Initialize,
 * optionally passing which stars use the purple sprite. OnClick then either shows a blocked tip or
 * closes the chapter window and opens the level preview, and the owning window's tutorialIsActive
 * flag suppresses those tips.
 */
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.UI.Tools;

namespace Assets.Scripts.UI.Window.ChapterWindow
{
    class ChapterElement : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI m_levelNumberText;
        [SerializeField]
        private GameObject m_closedObj;
        [SerializeField]
        private List<Image> m_starImage;
        [SerializeField]
        private Image m_back;
        [SerializeField]
        private Sprite m_emptyStar;
        [SerializeField]
        private Sprite m_yellowStar;
        [SerializeField]
        private Sprite m_purpleStar;
        [SerializeField]
        private Sprite m_greenBack;
        [SerializeField]
        private Sprite m_yellowBack;
        [SerializeField]
        private Sprite m_blueBack;
        private int m_levelNumber;
        private ChapterWindow m_chapterWindow;
        private string m_typLevel = string.Empty;
        /// <summary>
        /// Stored score for the level. Its sign sets the state in InitState, and for levels with
        /// sublevels its first decimal digit selects the sublevel in ShowStar.
        /// </summary>
        private float m_score = -1.0f;
        private bool m_isUnlockedByChapter;
        private bool m_isUnlockedByLevel;
        private bool m_isActiveBonuse = false;
        private float m_offsetBonusElements = 1.0f;
        /// <summary>
        /// One flag per star image: when that star is earned, true uses the purple sprite and false
        /// uses the yellow one.
        /// </summary>
        private bool[] m_starColorPurple = new bool[3];
        private string m_chapterID = string.Empty;
        public string ChapterID { get { return m_chapterID; } }

        public void Initialize(int number, int index, string chapterID, ChapterWindow parent)
        {
            InitEvent();
            m_levelNumber = number;
            m_chapterWindow = parent;
            m_levelNumberText.text = index.ToString();
            m_chapterID = chapterID;
            m_score = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetScore(m_levelNumber);
            m_typLevel = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelModel(m_levelNumber, m_chapterID, ProgresType.HiddenObject).Type;
            InitState();
            ShowStar();
        }

        /// <summary>
        /// Sets the star colours before calling the shared Initialize so ShowStar sees them; the
        /// array reference is stored as is, not copied.
        /// </summary>
        public void Initialize(int number, int index, string chapterID, ChapterWindow parent, bool[] starColorPurple)
        {
            m_starColorPurple = starColorPurple;
            Initialize(number, index, chapterID, parent);
        }

        /// <summary>
        /// Checks the chapter lock first, then the level lock; only when both pass does the element
        /// close its window and open the level preview.
        /// </summary>
        public void OnClick()
        {
            if (!m_isUnlockedByChapter)
            {
                if (!m_chapterWindow.tutorialIsActive)
                {
                    ApplicationContainer.Instance.UIController.ShowTips(LocalizationManager.GetTranslation("common/level_blocked_by_chapter"));
                }
            }
            else if (!m_isUnlockedByLevel)
            {
                if (!m_chapterWindow.tutorialIsActive)
                {
                    ApplicationContainer.Instance.UIController.ShowTips(LocalizationManager.GetTranslation("common/level_blocked_by_level"));
                }
            }
            else
            {
                ApplicationContainer.Instance.EventHolder.OnWindowClose(m_chapterWindow);
                ApplicationContainer.Instance.EventHolder.OnShowLevelPreview(m_levelNumber, m_chapterID);
            }
        }

        private void InitEvent()
        {
        }

        private void UnInitEvent()
        {
        }

        private void InitState()
        {
            // This is always true here, so in this class only the level lock can block a click.
            m_isUnlockedByChapter = true;

            // A score of exactly 0 means open with a yellow back; a negative score means locked,
            // with a blue back and the closed overlay; a positive score means open with a green
            // back.
            if (m_score == 0.0f)
            {
                m_isUnlockedByLevel = true;
                m_closedObj.SetActive(false);
                m_back.sprite = m_yellowBack;
            }
            else if (m_score < 0.0f)
            {
                m_isUnlockedByLevel = false;
                m_closedObj.SetActive(true);
                m_back.sprite = m_blueBack;
            }
            else
            {
                m_isUnlockedByLevel = true;
                m_closedObj.SetActive(false);
                m_back.sprite = m_greenBack;
            }
        }
        
        private void ShowStar()
        {
            LevelModel levelModel = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelModel(m_levelNumber, m_chapterID, ProgresType.HiddenObject);
            int maxStarsScore;
            // Levels without sublevels, and scores of 0 or less, use the level's own TotalScore.
            if (levelModel.SubLevels.Count == 0 || m_score <= 0)
            {
                maxStarsScore = levelModel.TotalScore;
            }
            else
            {
                // The first decimal digit minus one gives the sublevel index: a score of 1500.2
                // gives RoundToInt(0.2*10) - 1 = 1, which selects SubLevels[1].
                int scoreDigit = Mathf.RoundToInt((m_score - (int)m_score) * 10) - 1;
                maxStarsScore = levelModel.SubLevels[scoreDigit].TotalScore;
            }
            
            // Each threshold is maxStarsScore scaled by one of the three GlobalConst factors; a
            // star is earned only when the score strictly exceeds its threshold.
            float score1 = maxStarsScore * ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_ONE_STAR;
            float score2 = maxStarsScore * ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR;
            float score3 = maxStarsScore * ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR;
                       
            if(m_score > score1)
            {
                if(m_starColorPurple[0])
                {
                    m_starImage[0].sprite = m_purpleStar;
                }
                else
                {
                    m_starImage[0].sprite = m_yellowStar;
                }
            }
            else
            {
                m_starImage[0].sprite = m_emptyStar;
            }
            if(m_score > score2)
            {
                if(m_starColorPurple[1])
                {
                    m_starImage[1].sprite = m_purpleStar;
                }
                else
                {
                    m_starImage[1].sprite = m_yellowStar;
                }
            }
            else
            {
                m_starImage[1].sprite = m_emptyStar;
            }
            if(m_score > score3)
            {
                if(m_starColorPurple[2])
                {
                    m_starImage[2].sprite = m_purpleStar;
                }
                else
                {
                    m_starImage[2].sprite = m_yellowStar;
                }
            }
            else
            {
                m_starImage[2].sprite = m_emptyStar;
            }            
        }

        private void OnDestroy()
        {
            UnInitEvent();
        }
    }
}
