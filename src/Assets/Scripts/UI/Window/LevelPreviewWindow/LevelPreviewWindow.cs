/*
 * Previews a level before it starts and launches it. The caller sets LevelNumber and ChapterID,
 * then calls Initialize, which loads the level model for that pair and may open a one-time
 * tutorial step. SetData reads that model and lays out the mode and modifier icons. A bonus level
 * offers two sublevel buttons whose LevelPreviewMode clicks write BonuseLevelNumber back here;
 * other levels show one mode icon plus up to three modifier icons. OkButtonClick raises the bonus
 * or the normal load event with these values, then closes and destroys the window.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.LevelPreviewWindow
{
    public class LevelPreviewWindow : ObjectWindow
    {
        /// <summary>
        /// Indexed by GetSprite, so the order of this serialized list is what ties each type or
        /// modifier key to its picture.
        /// </summary>
        [SerializeField]

        private List<Sprite> m_listMainImage;
        [SerializeField]
        private Text m_modesText;
        [SerializeField]
        private Button m_okButton;
        /// <summary>
        /// Three mode slots: 0 holds a plain level's icon, 1 holds a modified level's icon or the
        /// first bonus sublevel, and 2 holds the second bonus sublevel.
        /// </summary>
        [SerializeField]
        private List<Button> m_modesItems;
        /// <summary>
        /// Up to three modifier icons; m_modifierItemRects holds their RectTransforms at matching
        /// indices, which SetData sizes.
        /// </summary>
        [SerializeField]
        private List<Image> m_modifierItems;
        [SerializeField]
        private List<RectTransform> m_modifierItemRects;
        [SerializeField]
        private Image m_delimiter;
        [SerializeField]
        private GameObject m_tutorPanel;
        [SerializeField]
        private Text m_tutorText;
        [SerializeField]
        private Text m_levelLabeText;
        /// <summary>
        /// Stored zero-based; SetData shows it plus one.
        /// </summary>
        private int m_levelNumber;
        private string m_chapterId = string.Empty;
        private LevelModel m_currentLevelModel;
        /// <summary>
        /// Which sublevel of a bonus level to load, 0 or 1, written by LevelPreviewMode clicks.
        /// </summary>
        private int m_bonuseLevelNumber;

        #region Accessors

        public int LevelNumber
        {
            get
            {
                return m_levelNumber;
            }
            set
            {
                m_levelNumber = value;
            }
        }

        public int BonuseLevelNumber
        {
            get
            {
                return m_bonuseLevelNumber;
            }
            set
            {
                m_bonuseLevelNumber = value;
            }
        }

        public Button OkButton
        {
            get
            {
                return m_okButton;
            }
            set
            {
                m_okButton = value;
            }
        }

        public string ChapterID
        {
            get
            {
                return m_chapterId;
            }

            set
            {
                m_chapterId = value;
            }
        }
        #endregion

        /// <summary>
        /// Must run before SetData, since it sets m_currentLevelModel from the level number and
        /// chapter already assigned. Tutorial keys are built from TUTORIAL_STEP_NUMBER and a step
        /// number. Step 142 is shown the first time; on later openings step 151 is shown only once
        /// step 150 has been recorded and 151 has not.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            m_currentLevelModel = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelModel(m_levelNumber, m_chapterId, ProgresType.HiddenObject);
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 142))
            {
                ShowTutorial(142);
                return;
            }
            else
            {
                if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 150) && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 151))
                {
                    ShowTutorial(151);
                    return;
                }
            }
        }

        public void SetData()
        {
            // Formats the localized label with a one-based number: stored level 4 is shown as 5.
            m_levelLabeText.text = string.Format(LocalizationManager.GetTranslation("common/LP_Level_Labe"), m_levelNumber + 1);
            // Substring match, so any type containing "bonuse" takes this branch. It reads
            // SubLevels[0] and [1], so such a level needs at least two sublevels.
            if (m_currentLevelModel.Type.Contains("bonuse"))
            {
                // Slots 1 and 2 each get one sublevel's icon and help text, plus index 0 or 1;
                // slot 0 is hidden in this layout.
                m_modesItems[1].image.sprite = GetSprite(m_currentLevelModel.SubLevels[0].Type);
                var modeTmp = m_modesItems[1].GetComponent<LevelPreviewMode>();
                modeTmp.LevelPreviewWindow = this;
                modeTmp.BonuseLevelNumber = 0;
                modeTmp.LevelModeHelp = LocalizationManager.GetTranslation("Help/help_" + m_currentLevelModel.SubLevels[0].Type);
                modeTmp.HelpTextObject = m_modesText;
                m_modesItems[2].image.sprite = GetSprite(m_currentLevelModel.SubLevels[1].Type);
                modeTmp = m_modesItems[2].GetComponent<LevelPreviewMode>();
                modeTmp.LevelPreviewWindow = this;
                modeTmp.BonuseLevelNumber = 1;
                modeTmp.LevelModeHelp = LocalizationManager.GetTranslation("Help/help_" + m_currentLevelModel.SubLevels[1].Type);
                modeTmp.HelpTextObject = m_modesText;
                m_modesItems[0].gameObject.SetActive(false);
                m_modesItems[1].gameObject.SetActive(true);
                m_modesItems[2].gameObject.SetActive(true);
                m_modesItems[1].interactable = true;
                m_modesItems[2].interactable = true;
                // OK stays hidden until a mode button is clicked, which both picks
                // BonuseLevelNumber and shows OK again.
                OkButton.gameObject.SetActive(false);
            }
            else
            {
                // Collects a key for each active modifier in a fixed order; that order decides
                // which three icons appear when more are active.
                var modifierImageNames = new List<string>();
                string tmp = string.Empty;
                tmp = m_currentLevelModel.Type;
                // Numeric settings count as active only above zero, and boxes only when the Boxes
                // list is non-empty.
                if (m_currentLevelModel.BotSpeed > 0)
                {
                    modifierImageNames.Add("isBot");
                }
                if (m_currentLevelModel.IsBlackWhite)
                {
                    modifierImageNames.Add("isBW");
                }
                if (m_currentLevelModel.IsDouble)
                {
                    modifierImageNames.Add("isDouble");
                }
                if (m_currentLevelModel.CountOfBombs > 0)
                {
                    modifierImageNames.Add("isBomb");
                }
                if (m_currentLevelModel.CountOfLeaves > 0)
                {
                    modifierImageNames.Add("isLeaves");
                }
                if (m_currentLevelModel.IsColor)
                {
                    modifierImageNames.Add("isColor");
                }
                if (m_currentLevelModel.IsMoving)
                {
                    modifierImageNames.Add("isMoving");
                }
                if (m_currentLevelModel.IsStaying)
                {
                    modifierImageNames.Add("isStaying");
                }
                if (m_currentLevelModel.CardSpot > 0)
                {
                    modifierImageNames.Add("isCard");
                }

                if (m_currentLevelModel.Boxes.Count > 0)
                {
                    modifierImageNames.Add("isBoxes");
                }

                if (m_currentLevelModel.Siluet > 0)
                {
                    modifierImageNames.Add("isSiluet");
                }

                if (m_currentLevelModel.Word > 0)
                {
                    modifierImageNames.Add("isWord");
                }


                // With modifiers, the mode icon moves to slot 1 beside a delimiter and the first
                // three modifier keys fill the modifier slots; any beyond three are not shown.
                if (modifierImageNames.Count > 0)
                {

                    m_modesItems[1].gameObject.SetActive(true);
                    m_modesItems[1].image.sprite = GetSprite(m_currentLevelModel.Type);
                    m_modesItems[0].gameObject.SetActive(false);
                    m_modesItems[2].gameObject.SetActive(false);
                    m_delimiter.gameObject.SetActive(true);
                    // Icons are 200 px tall at a 1080 px screen height and keep the sprite's
                    // aspect ratio. At height 720 the scale is 0.667, so a 300x150 sprite becomes
                    // about 267x133.
                    float scale = (float)Screen.height / 1080;
                    m_modifierItems[0].sprite = GetSprite(modifierImageNames[0]);
                    m_modifierItems[0].gameObject.SetActive(true);
                    m_modifierItemRects[0].sizeDelta = new Vector2(200 * scale * m_modifierItems[0].sprite.rect.size.x / m_modifierItems[0].sprite.rect.size.y, 200 * scale);
                    if (modifierImageNames.Count > 1)
                    {
                        m_modifierItems[1].sprite = GetSprite(modifierImageNames[1]);
                        m_modifierItems[1].gameObject.SetActive(true);
                        m_modifierItemRects[1].sizeDelta = new Vector2(200 * scale * m_modifierItems[1].sprite.rect.size.x / m_modifierItems[1].sprite.rect.size.y, 200 * scale);
                        if (modifierImageNames.Count > 2)
                        {
                            m_modifierItems[2].sprite = GetSprite(modifierImageNames[2]);
                            m_modifierItems[2].gameObject.SetActive(true);
                            m_modifierItemRects[2].sizeDelta = new Vector2(200 * scale * m_modifierItems[2].sprite.rect.size.x / m_modifierItems[2].sprite.rect.size.y, 200 * scale);
                        }
                    }
                }
                else
                {
                    // Without modifiers only slot 0 shows, carrying the mode icon.
                    m_modesItems[0].gameObject.SetActive(true);
                    m_modesItems[0].image.sprite = GetSprite(m_currentLevelModel.Type);
                    m_modesItems[1].gameObject.SetActive(false);
                    m_modesItems[2].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Bonus levels pass the chosen sublevel index to the load event; other levels load by
        /// number and chapter only. The map hub is then deactivated and the window closed through
        /// OnCloseButtonClick.
        /// </summary>
        public void OkButtonClick()
        {
            if (m_currentLevelModel.Type.Contains("bonuse"))
                ApplicationContainer.Instance.EventHolder.OnBonuselevelLoad(m_levelNumber, m_chapterId, m_bonuseLevelNumber);
            else
                ApplicationContainer.Instance.EventHolder.OnLevelLoad(m_levelNumber, m_chapterId);
            ApplicationContainer.Instance.EventHolder.OnDeactiveMapHubController();
            OnCloseButtonClick();
        }

        public void OnCloseButtonClick()
        {
            // Reports the close to the event holder, then destroys the whole window object.
            ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
            Destroy(gameObject);
        }

        /// <summary>
        /// Maps a level type or modifier key to its slot in m_listMainImage, and the three outsider
        /// variants share slot 9. Unknown keys return null.
        /// </summary>
        private Sprite GetSprite(string type)
        {
            switch (type)
            {
                case "pairs":
                    return m_listMainImage[0];

                case "tripples":
                    return m_listMainImage[1];

                case "blackwhite":
                    return m_listMainImage[2];

                case "heap":
                    return m_listMainImage[3];

                case "tripplespairs":
                    return m_listMainImage[4];

                case "bigsmall":
                    return m_listMainImage[5];

                case "halves":
                    return m_listMainImage[6];

                case "memory":
                    return m_listMainImage[7];

                case "pepline":
                    return m_listMainImage[8];

                case "outsider":
                case "outsiderHard":
                case "outsiderEasy":
                    return m_listMainImage[9];

                case "associations":
                    return m_listMainImage[10];

                case "associativeSeries":
                    return m_listMainImage[11];

                case "matchthree":
                    return m_listMainImage[12];

                case "isBW":
                    return m_listMainImage[13];

                case "isDouble":
                    return m_listMainImage[14];

                case "isBomb":
                    return m_listMainImage[15];

                case "isLeaves":
                    return m_listMainImage[16];

                case "isColor":
                    return m_listMainImage[17];

                case "isMoving":
                    return m_listMainImage[18];

                case "isStaying":
                    return m_listMainImage[19];

                case "isCard":
                    return m_listMainImage[20];

                case "isBoxes":
                    return m_listMainImage[21];

                case "isSiluet":
                    return m_listMainImage[22];

                case "isWord":
                    return m_listMainImage[23];

                case "isBot":
                    return m_listMainImage[24];



            }
            return null;
        }

        /// <summary>
        /// Only steps 142 and 151 do anything. Both open the tutorial panel, move the OK button
        /// into it as its last child so it draws above the panel's other children, and show the
        /// localized step text. Each also records the step key as 1, so Initialize does not show
        /// that step again.
        /// </summary>
        public void ShowTutorial(int step)
        {

            if (step == 142)
            {
                Debug.Log("call step " + step);
                m_tutorPanel.gameObject.SetActive(true);
                m_okButton.transform.parent = m_tutorPanel.transform;
                m_okButton.transform.SetAsLastSibling();

                m_tutorText.text = LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", step));
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + step, 1);
            }
            else if (step == 151)
            {
                Debug.Log("call step " + step);
                m_tutorPanel.gameObject.SetActive(true);
                m_okButton.transform.parent = m_tutorPanel.transform;
                m_okButton.transform.SetAsLastSibling();

                m_tutorText.text = LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", step));
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + step, 1);
            }
        }
    }
}
