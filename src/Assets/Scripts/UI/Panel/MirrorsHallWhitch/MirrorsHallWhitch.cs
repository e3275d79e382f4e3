/*
 * Panel for the mirror hall. Initialize shows the star total, subscribes four EventHolder
 * handlers, initializes every chapter tile, then works out how many fragments the stars can buy
 * and whether tutorial steps apply. Chapter tiles reach the panel through those events: fragment
 * refreshes update the star text and schedule the next tutorial step, locked-tile clicks show
 * tips, and exit-to-map closes the panel. Close and ReloadMirorHall remove the same four handlers.
 * Each Initialize must be paired with one of them, or the handlers would be subscribed twice and
 * run twice.
 */
namespace Assets.Scripts.UI.Panel.MirrorsHallWhitch
{
    using Assets.Scripts.Core.Level.TutorialCore;
    using Assets.Scripts.System.Application;
    using Assets.Scripts.System.Tools;
    using I2.Loc;
    using global::System;
    using global::System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class MirrorsHallWhitch : ObjectPanel
    {
        [SerializeField]
        private Image m_background_whitch;
        [SerializeField]
        private Image m_background_frog;
        [SerializeField]
        private GameObject m_tutorialPanel;
        [SerializeField]
        private GameObject m_controlFrames;
        [SerializeField]
        private List<Chapter> m_listChapters;
        [SerializeField]
        private Button m_menuButton;
        [SerializeField]
        private Text m_starCountText;
        /// <summary>
        /// The tutorial popup on screen, created only when needed and reused. It is null when no
        /// popup is shown, which ClosePanelTutorial checks.
        /// </summary>
        private TutorialPanelUI m_panelTutorial;
        private ProgresType m_currentType = ProgresType.None;
        private int m_currentChapter;
        /// <summary>
        /// Whole fragments the current stars can pay for. OnBuyButtonClick does nothing while this
        /// is 0.
        /// </summary>
        private int m_fragmentForBuy;
        /// <summary>
        /// Stops tips from stacking. The tip's close callback clears it.
        /// </summary>
        private bool m_isShowTips;
        private Timer m_timer;

        public MirrorsHallWhitch()
        {
        }

        /// <summary>
        /// Re-enables the menu button that tutorial steps disable. It also drops the reference, so
        /// the next step creates a fresh popup.
        /// </summary>
        private void ClosePanelTutorial()
        {
            if (this.m_panelTutorial != null)
            {
                this.m_menuButton.interactable = true;
                this.m_panelTutorial.ClosePanel();
                this.m_panelTutorial = null;
            }
        }

        /// <summary>
        /// Removal works with newly built delegates because C# delegate equality compares the
        /// target object and the method.
        /// </summary>
        public override void Close()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnRfreshMirrorFragmentEvent -= new Action(this.RefreshUI);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStepTutorialEvent -= new Action(this.ClosePanelTutorial);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnNetClickEvent -= new Action<string>(this.ShowTips);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnExitToMapEvent -= new Action(this.ExitMap);
            base.Close();
        }

        private void ExitMap()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnClosePanel(this);
        }

        /// <summary>
        /// Runs after the subscriptions in Initialize, so refresh notifications raised while each
        /// chapter initializes reach RefreshUI.
        /// </summary>
        private void InitChapters()
        {
            for (int i = 0; i < this.m_listChapters.Count; i++)
            {
                this.m_listChapters[i].Initialize();
            }
        }

        private void InitData()
        {
            // Integer division rounds down, e.g. 25 stars at a price of 10 gives 2 fragments.
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetStarCount() > 0)
            {
                this.m_fragmentForBuy = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetStarCount() / Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetPriceMirrorFragment();
            }
            else
            {
                this.m_fragmentForBuy = 0;
            }
            // Tutorial steps are shown only once step 1 is recorded, which Chapter.OnClick writes
            // on the first buy click.
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 1))
            {
                this.ShowTutorialStep();
            }
        }

        /// <summary>
        /// Creates the popup under m_controlFrames only if none exists. An indexArrow of -1 passes
        /// no arrow array, any other value a one-element array.
        /// </summary>
        private void InitTutorialPanel(ShowTutorialWindow type, List<string> texts, Action onFinish, bool isHidPanel = false, int indexArrow = -1, bool needOkBtn = false, bool isDialog = false, int indexAvatar = -1)
        {
            if (this.m_panelTutorial == null)
            {
                this.m_panelTutorial = Instantiate(this.m_tutorialPanel, this.m_controlFrames.transform).GetComponent<TutorialPanelUI>();
            }
            int[] arrows = null;
            if (indexArrow != -1)
            {
                arrows = new int[] { indexArrow };
            }
            this.m_panelTutorial.Initialize(type, texts, onFinish, isHidPanel, arrows, needOkBtn, isDialog, indexAvatar, null);
        }

        public override void Initialize()
        {
            base.Initialize();
            this.m_starCountText.text = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetStarCount().ToString();
            this.m_currentChapter = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnRfreshMirrorFragmentEvent += new Action(this.RefreshUI);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStepTutorialEvent += new Action(this.ClosePanelTutorial);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnNetClickEvent += new Action<string>(this.ShowTips);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnExitToMapEvent += new Action(this.ExitMap);
            this.InitChapters();
            this.InitData();
        }

        /// <summary>
        /// After a purchase it recomputes the affordable count. That can also show a pending
        /// tutorial step.
        /// </summary>
        public void OnBuyButtonClick()
        {
            if (this.m_fragmentForBuy > 0)
            {
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.BuyFragment();
                this.InitData();
            }
        }

        public void OnButtonClose()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnClosePanel(this);
        }

        public void OnMenuClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnMenuButtonClick();
        }

        private void RefreshUI()
        {
            this.m_starCountText.text = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetStarCount().ToString();
            // Until step 18 is done, each refresh adds a new Timer component that calls
            // ShowTutorialStep after 3 seconds.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 18))
            {
                this.m_timer = this.AddTimer();
                this.m_timer.Init(3f, new Action(this.ShowTutorialStep));
            }
        }

        /// <summary>
        /// Unsubscribes first because Initialize subscribes the same handlers again.
        /// </summary>
        private void ReloadMirorHall()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnRfreshMirrorFragmentEvent -= new Action(this.RefreshUI);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStepTutorialEvent -= new Action(this.ClosePanelTutorial);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnNetClickEvent -= new Action<string>(this.ShowTips);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnExitToMapEvent -= new Action(this.ExitMap);
            this.Initialize();
        }

        private void ShowTips(string message)
        {
            if (!this.m_isShowTips)
            {
                this.m_isShowTips = true;
                Singleton<ApplicationContainer>.Instance.UIController.ShowTips(message, delegate {
                    this.m_isShowTips = false;
                });
            }
        }

        /// <summary>
        /// Shows the first unfinished step of 14 and 18 and moves the related tile to the last
        /// sibling position: chapter index 1 for step 14, index 0 for step 18. The list therefore
        /// needs at least two chapters. Each step's finish callback records the step and closes the
        /// popup. With both steps done it only re-enables the menu button.
        /// </summary>
        private void ShowTutorialStep()
        {
            List<string> texts;
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 14))
            {
                this.m_menuButton.interactable = false;
                texts = new List<string> {
                    LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 14), true, 0, true, false, null, null)
                };
                this.InitTutorialPanel(ShowTutorialWindow.Top, texts, delegate {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 14, 1);
                    this.ClosePanelTutorial();
                }, false, -1, false, false, 0);
                this.m_listChapters[1].transform.SetAsLastSibling();
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 18))
            {
                this.m_menuButton.interactable = false;
                texts = new List<string> {
                    LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 18), true, 0, true, false, null, null)
                };
                this.InitTutorialPanel(ShowTutorialWindow.Bottom, texts, delegate {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 18, 1);
                    this.ClosePanelTutorial();
                }, false, -1, false, false, 0);
                this.m_listChapters[0].transform.SetAsLastSibling();
            }
            else
            {
                this.m_menuButton.interactable = true;
            }
        }
    }
}
