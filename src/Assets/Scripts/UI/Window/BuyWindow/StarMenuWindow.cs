/*
 * Shows up to four star-priced upgrade tasks and runs the purchase of one of them. Initialize
 * loads the menu data and star count into the item slots and subscribes ShowTutorial to the
 * star-buy tutorial event. Show then runs ShowTutorial, which steps through tutorial steps 3, 15
 * and 22 using keys stored in GameState. A buy click records the slot index, locks the buttons and
 * spawns a star that flies from the counter to the slot. When the star lands, FillBar animates one
 * upgrade level of progress, then closes the window and raises a scroll event with the item index
 * and price. m_panelTutorial is created on first use and destroyed by ClosePanelTutorial.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core.Level.TutorialCore;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.StarBuilding;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;


namespace Assets.Scripts.UI.Window.BuyWindow
{
    public class StarMenuWindow : ObjectWindow
    {
        [SerializeField]
        private GameObject m_tasksItemsParent;
        [SerializeField]
        private GameObject m_controlsItemsParent;
        /// <summary>
        /// Slots are filled by index in Initialize, and that loop touches indices 0 to 3, so the
        /// list needs at least four entries.
        /// </summary>
        [SerializeField]
        private List<StarBuildingItem> m_taskItems;
        /// <summary>
        /// Icons are looked up by sprite name against each item's PictureName; when nothing
        /// matches, List.Find returns null and the slot's icon sprite becomes null.
        /// </summary>
        [SerializeField]
        private List<Sprite> m_iconsSprites;
        [SerializeField]
        private Color m_enabledColor = new Color32(255, 255, 99, 255);
        [SerializeField]
        private Color m_disabledColor = new Color32(154, 154, 154, 255);
        [SerializeField]
        private Button m_closeButton;
        [SerializeField]
        private Text m_starCountText;
        [SerializeField]
        private StarFlyController m_starFlyObject;
        [SerializeField]
        private float m_fillTime = 1.0f;
        [SerializeField] 
        private GameObject m_starCounterObject;
        
        [SerializeField]
        private GameObject m_tutorialPanel;
        
        [SerializeField]
        private Text m_noMoreDecorText;
        
        /// <summary>
        /// Menu entries from the star-building controller; entry i belongs to m_taskItems[i], and
        /// m_buttonIndex indexes both lists.
        /// </summary>
        private List<StarBuildingItemMenuData> m_itemMenuData;
        private GameObject m_starFly;
        private Animator m_starFlyAnimator;
        /// <summary>
        /// Slot chosen by the last buy click; FillBar and OnBarFillingFinish read it after the star
        /// flight ends.
        /// </summary>
        private int m_buttonIndex;
        /// <summary>
        /// Created by InitTutorialPanel on first use and set back to null by ClosePanelTutorial;
        /// the null check is how the next panel request knows to instantiate a new one.
        /// </summary>
        private TutorialPanelUI m_panelTutorial = null;

        public override void Initialize()
        {
            base.Initialize();
            m_itemMenuData = ApplicationContainer.Instance.StarBuildingController.GetMenuData();
            // The no-more-decor label is shown only when the menu data is empty.
            m_noMoreDecorText.gameObject.SetActive(m_itemMenuData.Count > 0 ? false : true);
            m_starCountText.text = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetStarCount().ToString();
            // There are exactly four slots: each one with a matching entry is filled and shown,
            // and the rest are hidden.
            for (int i = 0; i < 4; i++)
            {
                if (i < m_itemMenuData.Count)
                {
                    m_taskItems[i].gameObject.SetActive(true);
                    m_taskItems[i].ItemIcon.sprite = m_iconsSprites.Find(t => t.name == m_itemMenuData[i].PictureName);
                    // The localization key has the form
                    // Quest/<LocationName>_<PictureName>_<ItemName>.
                    m_taskItems[i].ItemTaskText.text = LocalizationManager.GetTranslation("Quest/" + m_itemMenuData[i].LocationName + "_" + m_itemMenuData[i].PictureName + "_" + m_itemMenuData[i].ItemName);
                    // The float cast avoids integer division; for example, level 1 of max 3 gives
                    // a fill of about 0.333.
                    m_taskItems[i].ProgressBarImage.fillAmount = (float)m_itemMenuData[i].CurrentUpgradeLevel / m_itemMenuData[i].MaximalUpgradeLevel;
                    // Overlay objects are set by max level: 1 hides all three, 2 shows only the
                    // middle one, and 3 shows the outer two. Any other max leaves them as they
                    // are.
                    switch (m_itemMenuData[i].MaximalUpgradeLevel)
                    {
                        case 1:
                            m_taskItems[i].ProgressBarOver[0].SetActive(false);
                            m_taskItems[i].ProgressBarOver[1].SetActive(false);
                            m_taskItems[i].ProgressBarOver[2].SetActive(false);
                            break;
                        case 2:
                            m_taskItems[i].ProgressBarOver[0].SetActive(false);
                            m_taskItems[i].ProgressBarOver[1].SetActive(true);
                            m_taskItems[i].ProgressBarOver[2].SetActive(false);
                            break;
                        case 3:
                            m_taskItems[i].ProgressBarOver[0].SetActive(true);
                            m_taskItems[i].ProgressBarOver[1].SetActive(false);
                            m_taskItems[i].ProgressBarOver[2].SetActive(true);
                            break;
                    }
                    m_taskItems[i].TextStarButton.text = m_itemMenuData[i].UpgradePrice.ToString();
                    // A button is clickable only when the star count covers the price. For
                    // example, 5 stars against price 3 enables it, while price 6 disables it and
                    // colours the text with m_disabledColor.
                    if (ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetStarCount() >= m_itemMenuData[i].UpgradePrice)
                    {
                        m_taskItems[i].ItemStarButton.interactable = true;
                        m_taskItems[i].TextStarButton.color = m_enabledColor;
                    }
                    else
                    {
                        m_taskItems[i].ItemStarButton.interactable = false;
                        m_taskItems[i].TextStarButton.color = m_disabledColor;
                    }
                }
                else
                {
                    m_taskItems[i].gameObject.SetActive(false);
                }
            }
            // Subscribes ShowTutorial to OnShowStarBuyTutorialEvent; this is what lets the step 3
            // finish handler advance the tutorial to the next step.
            InitEvents();
            // Removes any tutorial panel left from an earlier showing before Show runs the
            // tutorial again.
            ClosePanelTutorial();
        }
        
        private void InitEvents()
        {
            ApplicationContainer.Instance.EventHolder.OnShowStarBuyTutorialEvent += ShowTutorial;
        }
        
        private void UnInitEvents()
        {
            ApplicationContainer.Instance.EventHolder.OnShowStarBuyTutorialEvent -= ShowTutorial;
        }

        /// <summary>
        /// Pairs with InitEvents, so a destroyed window stops receiving the tutorial event.
        /// </summary>
        public void OnDestroy()
        {
            UnInitEvents();
        }

        public override void Show()
        {
            base.Show();
            ShowTutorial();
        }

        /// <summary>
        /// Each call runs at most one step, testing keys in the order 3, 15, 22. A step counts as
        /// done once its TUTORIAL_STEP_NUMBER key exists in GameState, and step 22 also needs
        /// exactly two completed levels. Every branch locks all buy buttons and the close button
        /// before the panel appears.
        /// </summary>
        private void ShowTutorial()
        {
            Debug.Log("showtutorial");
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 3))
            {
                Debug.Log("show 3");
                GameObject[] objects = null;
                
                TutorialData data;
                data = new TutorialData();
                string tutorialText = LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 3));
                data.objects = objects;
                data.Indexes = null;
                data.Texts = new List<string>() {tutorialText};
                data.Z = 200.0f;
                data.Step = 3;
                data.IsArrow = true;
                
                // During step 3, every buy button stays locked, so the player can only continue
                // through the panel's OK button.
                foreach (var starBuildingItem in m_taskItems)
                {
                    starBuildingItem.ItemStarButton.interactable = false;
                }

                m_closeButton.interactable = false;
                
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                
                
                // Arguments: panel not hidden, arrow index 6, OK button shown, not a dialog.
                InitTutorialPanel(ShowTutorialWindow.Bottom, data.Texts,
                    () =>
                    {
                        // Moves the counter out of the tutorial panel before ClosePanelTutorial
                        // destroys that panel; otherwise the counter would be destroyed along with
                        // it as a child.
                        m_starCounterObject.transform.parent = m_controlsItemsParent.transform;
                        ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 3, 1);
                        ClosePanelTutorial();
                        // ShowTutorial is subscribed to this event, so with the step 3 key now
                        // set, the handler runs again and shows step 15.
                        ApplicationContainer.Instance.EventHolder.OnShowStarBuyTutorial();
                    },false, 6, true, false);
                
                // The star counter is parented under the panel so it draws in front of it, and
                // SetAsLastSibling then moves the panel to the end of its sibling order.
                m_starCounterObject.transform.parent = m_panelTutorial.transform; 
                m_panelTutorial.transform.SetAsLastSibling();
            }
            else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 15))
            {
                Debug.Log("show 15");
                
                GameObject[] objects = null;
                
                TutorialData data;
                data = new TutorialData();
                string tutorialText = LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 15));
                data.objects = objects;
                data.Indexes = null;
                data.Texts = new List<string>() {tutorialText};
                data.Z = 200.0f;
                data.Step = 15;
                data.IsArrow = true;
                
                foreach (var starBuildingItem in m_taskItems)
                {
                    starBuildingItem.ItemStarButton.interactable = false;
                }

                // Only the first slot stays clickable, so the tutorial purchase always goes to
                // item 0.
                m_taskItems[0].ItemStarButton.interactable = true;
                m_closeButton.interactable = false;
                
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                
                
                // Arrow index 7 and no OK button: the step ends either through this finish handler
                // or through OnBuyButtonClick.
                InitTutorialPanel(ShowTutorialWindow.Bottom, data.Texts,
                    () =>
                    {
                        ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 15, 1);
                        ApplicationContainer.Instance.EventHolder.OnCloseStep();
                        ClosePanelTutorial();

                        m_closeButton.interactable = true;
                        ApplicationContainer.Instance.EventHolder.OnShowSBTutorial();
                    },false, 7, false, false);
                
                // Slot 0 is lifted into the panel so it sits above it; OnBuyButtonClick moves it
                // back under m_tasksItemsParent while the step 15 key is still missing.
                m_taskItems[0].transform.parent = m_panelTutorial.transform; 
                m_taskItems[0].transform.SetAsLastSibling();
            }
            else if (ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() == 2 && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 22))
            {
                Debug.Log("show 22");
                
                GameObject[] objects = null;
                
                TutorialData data;
                data = new TutorialData();
                string tutorialText = LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 22));
                data.objects = objects;
                data.Indexes = null;
                data.Texts = new List<string>() {tutorialText};
                data.Z = 200.0f;
                data.Step = 22;
                data.IsArrow = true;
                
                foreach (var starBuildingItem in m_taskItems)
                {
                    starBuildingItem.ItemStarButton.interactable = false;
                }

                m_taskItems[0].ItemStarButton.interactable = true;
                m_closeButton.interactable = false;
                
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                
                
                // Here the panel is hidden (isHidPanel is true), and unlike step 15 no slot is
                // reparented.
                InitTutorialPanel(ShowTutorialWindow.Bottom, data.Texts,
                    () =>
                    {
                        // On finish this branch writes the step 22 key; OnBuyButtonClick may
                        // also write it.
                        ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 22, 1);
                        ApplicationContainer.Instance.EventHolder.OnCloseStep();
                        ClosePanelTutorial();

                        m_closeButton.interactable = true;
                        ApplicationContainer.Instance.EventHolder.OnShowSBTutorial();
                    },true, 7, false, false);
            }
        }

        public void OnCloseButtonClick()
        {
            ApplicationContainer.Instance.AudioController.PlaySound("starbuild/Exit StarBuy");
            ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
        }

        /// <summary>
        /// index is the slot position; it indexes m_taskItems directly and, through m_buttonIndex,
        /// also m_itemMenuData.
        /// </summary>
        public void OnBuyButtonClick(int index)
        {
            ApplicationContainer.Instance.AudioController.PlaySound("starbuild/Star Buy");
            
            // While the tutorial is active, a purchase marks the first unfinished step of 15 and
            // 22 as done, so that step is not shown again.
            if (ApplicationContainer.Instance.TutorialController.IsActive)
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 15))
                {
                    m_taskItems[0].transform.parent = m_tasksItemsParent.transform;
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 15, 1);
                }
                else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 22))
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 22, 1);
                }
            }
            
            
            // Ends the current tutorial step and panel whether or not a tutorial was active;
            // ClosePanelTutorial does nothing when no panel exists.
            ApplicationContainer.Instance.EventHolder.OnCloseStep();
            ClosePanelTutorial();
            
            m_closeButton.interactable = true;
            
            // The star flies from the star counter to the slot's StarEndPos, and its completion
            // callback starts the bar fill.
            StarFlyController starFlyController = Instantiate(m_starFlyObject, transform);
            starFlyController.Initialize(null, m_starCountText.transform.position, m_taskItems[index].StarEndPos.transform.position, () => { OnStarFlyFinish(); }, null);
            m_buttonIndex = index;
            // Sets enabled rather than interactable, so the affordability flags set in Initialize
            // are kept and return when SetButtonsActivity(true) runs.
            SetButtonsActivity(false);
        }

        private void OnStarFlyFinish()
        {
            StartCoroutine(FillBar());
        }

        /// <summary>
        /// Re-enables the buttons, closes the window, then raises the scroll event with the bought
        /// item's ItemIndex and UpgradePrice.
        /// </summary>
        private void OnBarFillingFinish()
        {
            SetButtonsActivity(true);
            ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
            ApplicationContainer.Instance.EventHolder.OnScrollSBLocation(m_itemMenuData[m_buttonIndex].ItemIndex, m_itemMenuData[m_buttonIndex].UpgradePrice);
        }

        /// <summary>
        /// Pauses 0.5 s, grows the fill by one level's share over m_fillTime, pauses 0.5 s again,
        /// then finishes. For example, with level 1 of max 3 and m_fillTime 1, the fill moves from
        /// about 0.333 towards 0.667, because elapsed/(fillTime*max) approaches 1/3.
        /// </summary>
        private IEnumerator FillBar()
        {
            yield return new WaitForSeconds(0.5f);
            var startTime = Time.time;
            // Timing is based on Time.time, so the frame rate does not change how long the fill
            // takes.
            while (startTime + m_fillTime > Time.time)
            {
                m_taskItems[m_buttonIndex].ProgressBarImage.fillAmount = (float)m_itemMenuData[m_buttonIndex].CurrentUpgradeLevel / m_itemMenuData[m_buttonIndex].MaximalUpgradeLevel + (Time.time - startTime) / (m_fillTime * m_itemMenuData[m_buttonIndex].MaximalUpgradeLevel);
                yield return null;
            }
            yield return new WaitForSeconds(0.5f); 
            OnBarFillingFinish();
        }

        private void SetButtonsActivity(bool isActive)
        {
            foreach (var t in m_taskItems)
            {
                t.ItemStarButton.enabled = isActive;
            }
            m_closeButton.enabled = isActive;
        }
        
        /// <summary>
        /// An indexArrow of -1 means no arrow and becomes a null index array; any other value is
        /// wrapped in a one-element array. The panel is instantiated under
        /// UIController.WindowsTransform only when no panel currently exists.
        /// </summary>
        private void InitTutorialPanel(ShowTutorialWindow type, List<string> texts, global::System.Action onFinish, bool isHidPanel = false, int indexArrow = -1, bool needOkBtn = false, bool isDialog = false, int indexAvatar = -1)
        {
            if (m_panelTutorial == null)
            {
                m_panelTutorial = Instantiate(m_tutorialPanel, ApplicationContainer.Instance.UIController.WindowsTransform).GetComponent<TutorialPanelUI>();
            }

            int[] indexes = null;


            if (indexArrow != -1)
            {
                indexes = new[] {indexArrow};
            }
            
            m_panelTutorial.Initialize(type, texts, onFinish, isHidPanel, indexes, needOkBtn, isDialog, indexAvatar);
        }

        /// <summary>
        /// Closes and destroys the panel and clears the field; with no panel it does nothing, so it
        /// is safe to call repeatedly.
        /// </summary>
        private void ClosePanelTutorial()
        {
            if (m_panelTutorial != null)
            {
                m_panelTutorial.ClosePanel();
                Destroy(m_panelTutorial.gameObject);
                m_panelTutorial = null;
            }
        }        
    }
}
