/*
 * Lets the player spend stars on mirror fragments for one chapter, choosing how many with a
 * slider. SetData must run first: it works out how many fragments the stars pay for, caps the
 * slider and starts a tutorial chain whose steps 15, 16 and 17 are each stored as a game-state key
 * once seen. Moving the slider updates the count and price text. Buying raises the fragment event,
 * locks the window and waits for a star animation whose finish callback refreshes the star count,
 * runs the caller's callback and closes the window.
 */
using Assets.Scripts.Core.Level.TutorialCore;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.BuyWindow
{
    public class BuyWindow : ObjectWindow
    {
        [SerializeField]
        private Slider m_progres;
        [SerializeField]
        private Button m_buyButton;
        [SerializeField]
        private Text m_textPartCount;
        [SerializeField]
        private Text m_curentStarCount;
        [SerializeField]
        private Text m_starCountPrice;
        [SerializeField]
        private Text m_tips;
        [SerializeField]
        private Button m_buttonClose;
        [SerializeField]
        private GameObject m_tutorialPanel;

        [SerializeField]
        private GameObject m_animFlayStarObj;
        [SerializeField]
        private AnimationEventHolder m_animStarFly;

        /// <summary>
        /// Number of fragments the current stars pay for, by integer division; zero means none can
        /// be bought.
        /// </summary>
        private int m_fragmentForBuy;
        private int m_chapterNumber;
        /// <summary>
        /// Created on first use and dropped by ClosePanelTutorial, so the next panel shown is a
        /// fresh instance.
        /// </summary>
        private TutorialPanelUI m_panelTutorial;
        private global::System.Action m_onFinish;

        public override void Initialize()
        {
            base.Initialize();
        }

        public void SetData(int chapter, int maxChapterFragments, global::System.Action onFinish)
        {
            m_chapterNumber = chapter;
            m_textPartCount.text = "0";
            m_starCountPrice.text = "0";
            m_curentStarCount.text = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetStarCount().ToString();
            m_onFinish = onFinish;
            m_progres.value = 0;
            // Integer division rounds down: 23 stars at a price of 10 gives 2 fragments, and 7
            // stars gives 0.
            m_fragmentForBuy = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetStarCount() / Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetPriceMirrorFragment();

            // The buy button stays off until OnChangeProgres sees a slider value above zero.
            m_buyButton.interactable = false;
            if (m_fragmentForBuy == 0)
            {
                m_tips.gameObject.SetActive(true);
                // Shows the shortfall for a single fragment: 7 stars at a price of 10 reads You
                // need 3 stars.
                m_tips.text =
                    $"You need {Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetPriceMirrorFragment() - Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetStarCount()} stars.";
                m_progres.interactable = false;
            }
            else
            {
                m_progres.interactable = true;
                m_tips.gameObject.SetActive(false);

                // Caps the slider at the smaller of the affordable count and the chapter's limit:
                // 5 affordable with a limit of 3 gives a maximum of 3.
                m_progres.maxValue = m_fragmentForBuy > maxChapterFragments ? maxChapterFragments : m_fragmentForBuy;
            }

            // While tutorial step 15 is unseen, the slider and close button stay locked until its
            // panel is dismissed.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 15))
            {
                m_progres.interactable = false;

                var listText = new List<string>
                {
                    I2.Loc.LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",15)),
                };
                InitTutorialPanel(ShowTutorialWindow.Bottom, listText, delegate ()
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 15, 1);
                    // Re-enables the slider only if at least one fragment is affordable, then
                    // moves on to the next unseen tutorial step.
                    m_progres.interactable = m_fragmentForBuy > 0;
                    ClosePanelTutorial();
                    ShowTutorial();
                }, true, 6, true, false, 0);
                m_buttonClose.interactable = false;
            }
            else
            {
                m_buttonClose.interactable = true;
            }
        }

        public void OnBuyButtonClick()
        {
            // Buying counts as finishing tutorial step 17 if it was still unseen, so the step is
            // stored, the step event raised and its panel closed.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 17))
            {
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 17, 1);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                ClosePanelTutorial();
            }

            // The slider value is cast to int, dropping any fraction, and sent with the chapter
            // number.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnMirrorFragment(m_chapterNumber, (int)m_progres.value);

            // Both buttons stay locked from here until the animation's finish callback closes the
            // window.
            m_buttonClose.interactable = false;
            m_buyButton.interactable = false;

            if (m_animStarFly == null)
            {
                // Reuses the serialized animation holder when one is assigned and otherwise spawns
                // one under the windows transform.
                m_animStarFly = Instantiate(m_animFlayStarObj, Singleton<ApplicationContainer>.Instance.UIController.WindowsTransform).GetComponent<AnimationEventHolder>();
            }

            m_animStarFly.OnFinish = delegate ()
            {
                // Cleared so that any later purchase spawns a new animation instead of reusing
                // this one.
                m_animStarFly = null;
                m_curentStarCount.text = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetStarCount().ToString();
                // The caller's callback runs before the window-close event is raised.
                m_onFinish?.Invoke();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
            };
        }

        public void OnChangeProgres()
        {
            // The first slider move stores step 16 as seen, so the ShowTutorial call that follows
            // skips to step 17.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 16))
            {
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 16, 1);

                ShowTutorial();
            }

            m_textPartCount.text = m_progres.value.ToString();
            // Price is the per-fragment price times the slider value: a price of 10 and a value of
            // 3 shows 30.
            m_starCountPrice.text = (Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetPriceMirrorFragment() * m_progres.value).ToString();
            if (m_progres.value > 0)
            {
                m_buyButton.interactable = true;
            }
            else
            {
                m_buyButton.interactable = false;
            }
        }

        public void OnCloseButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
        }

        /// <summary>
        /// An indexArrow of -1 passes a null arrow array; any other value is wrapped in a
        /// one-element array.
        /// </summary>
        private void InitTutorialPanel(ShowTutorialWindow type, List<string> texts, global::System.Action onFinish,
         bool isHidPanel = false, int indexArrow = -1, bool needOkBtn = false, bool isDialog = false, int indexAvatar = -1)
        {
            if (m_panelTutorial == null)
            {
                m_panelTutorial = Instantiate(m_tutorialPanel, Singleton<ApplicationContainer>.Instance.UIController.WindowsTransform).GetComponent<TutorialPanelUI>();
            }
            int[] arrows = null;
            if (indexArrow != -1)
            {
                arrows = new int[1];
                arrows[0] = indexArrow;
            }
            m_panelTutorial.Initialize(type, texts, onFinish, isHidPanel, arrows, needOkBtn, isDialog, indexAvatar);
        }

        /// <summary>
        /// Does nothing when no panel is open.
        /// </summary>
        private void ClosePanelTutorial()
        {
            if (m_panelTutorial != null)
            {
                m_panelTutorial.ClosePanel();
                m_panelTutorial = null;
            }
        }

        /// <summary>
        /// Shows the first of steps 16 and 17 whose key is missing, and nothing once both are
        /// stored. Each panel's finish callback stores its step and calls back in, so dismissing
        /// step 16 leads straight to step 17 and dismissing 17 ends the chain.
        /// </summary>
        private void ShowTutorial()
        {
            List<string> listtexts;
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 16))
            {
                listtexts = new List<string>
                {
                    I2.Loc.LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",16))
                };
                InitTutorialPanel(ShowTutorialWindow.Bottom, listtexts, delegate ()
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 16, 1);
                    ClosePanelTutorial();
                    ShowTutorial();
                }, true, 7, false, false, 0);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 17))
            {
                listtexts = new List<string>
                {
                    I2.Loc.LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",17))
                };
                InitTutorialPanel(ShowTutorialWindow.Bottom, listtexts, delegate ()
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 17, 1);
                    ClosePanelTutorial();
                    ShowTutorial();
                }, true, 8, false, false, 1);
            }
        }
    }
}
