/*
 * Runs a three-tab window of quests, star-building tasks and a journal of story pages; callers
 * call Initialize with a starting tab, then Show, and Close destroys it. Initialize reads star
 * counts and saved game-state keys, fills each tab (which may override the requested tab), and
 * then runs a chain of one-time tutorial steps. Each step is recorded in game state so it is not
 * shown again. Tab switches, bookmark slides and journal page flips are coroutines, and a running
 * tab or page slide blocks further tab switches. Spending purple stars on a task or gold stars on
 * a quest plays a star flight and then closes the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core.Level.TutorialCore;
using Assets.Scripts.Core.Storyline;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.DataBase.Models.StarBuilding;
using Assets.Scripts.Tools;
using Assets.Scripts.UI.Tools;
using Assets.Scripts.UI.Window.BuyWindow;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.TaskWindow {
    /// <summary>
    /// Tab indices used throughout are 0 for quests, 1 for star-building tasks and 2 for the
    /// journal; the bookmark arrays, OnTabButtonClick, OnPointerEnter and OnPointerExit all rely on
    /// this order matching TaskWindowTab.
    /// </summary>
    public class TaskWindow : ObjectWindow {
        /// <summary>
        /// Screen width over height is compared with this value to choose which side of the window
        /// drives the other; the window itself is kept at m_windowAspectRatio.
        /// </summary>
        private const float m_centerAspectRatio = 1.6f;
        private const float m_windowAspectRatio = 1.654506f;

        /// <summary>
        /// How far a bookmark moves right from its resting x when its tab is current or hovered, in
        /// local units.
        /// </summary>
        private const float m_bookmarkXShift = 40f;

        #region Variables

        [SerializeField] private AspectRatioFitter m_aspectRatioFitter;
        [SerializeField] private List<GameObject> m_headers;
        /// <summary>
        /// Bookmark slides take distance divided by this speed; a full 40-unit shift at 400 takes
        /// 0.1 seconds.
        /// </summary>
        [SerializeField] private float m_bookmarkShiftSpeed = 400f;

        [SerializeField] private GameObject m_clickBlocker;

        // Property that points to parent object of a tab
        [SerializeField] private Transform m_journalTab;

        [SerializeField] private Transform m_taskTab;
        [SerializeField] private Transform m_questTab;

        // Property that points to parent object of a bookmark 
        [SerializeField] private Button m_journalBookmark;

        [SerializeField] private Button m_taskBookmark;
        [SerializeField] private Button m_questBookmark;

        /// <summary>
        /// Which tab is in front; InitializeStarbuilding and InitializeQuests may change it before
        /// Initialize lays out the tabs.
        /// </summary>
        private TaskWindowTab m_currentTab;
        /// <summary>
        /// Set while OpenTabAnimation is running, for tab switches and journal page flips alike,
        /// and cleared in its finish callback; OnTabButtonClick ignores clicks while it is set.
        /// </summary>
        private Coroutine m_tabAnimation;

        /// <summary>
        /// Resting and extended x positions of each bookmark, captured once in Initialize from
        /// their positions in the scene.
        /// </summary>
        private float[] m_bookmarkClosedX = new float[3];
        private float[] m_bookmarkOpenedX = new float[3];
        /// <summary>
        /// One running slide per bookmark, so a hover can stop the previous slide on the same
        /// bookmark before starting a new one.
        /// </summary>
        private Coroutine[] m_bookmarkAnimation = new Coroutine[3];

        #region Starbuilding

        [Header("Starbuilding")]
        // Property of the root object of starbuilding
        [SerializeField] private GameObject m_tasksItemsParent;
        [SerializeField] private GameObject m_controlsItemsParent;
        [SerializeField] private List<StarBuildingItem> m_taskItems;
        [SerializeField] private List<Sprite> m_iconsSprites;
        [SerializeField] private Button m_closeButton;
        [SerializeField] private Text m_purpleStarCountText;
        [SerializeField] private StarFlyController m_purpleStarFlyObject;
        [SerializeField] private GameObject m_purpleStarCounterObject;

        [SerializeField] private GameObject m_purpleStarObject;

        [SerializeField] private Text m_noMoreDecorText;

        [SerializeField] private Color m_enabledColor = new Color32 (255, 255, 99, 255);
        [SerializeField] private Color m_disabledColor = new Color32 (154, 154, 154, 255);

        [SerializeField] private float m_fillTime = 1f;

        [SerializeField] private Image m_starbuildingExclamationMark;

        /// <summary>
        /// Up to four star-building entries from StarBuildingController; slot i of m_taskItems
        /// shows entry i, and OnBuyButtonClick indexes it with the button's slot.
        /// </summary>
        private List<StarBuildingItemMenuData> m_itemMenuData;
        private GameObject m_starFly;
        private Animator m_starFlyAnimator;
        /// <summary>
        /// Slot of the last purchase, kept so the FillBar coroutine and OnBarFillingFinish, which
        /// run after the star flight, know which bar and item to use.
        /// </summary>
        private int m_buttonIndex;

        #endregion

        [Header("Tutorial")]
        [SerializeField] private GameObject m_tutorPanel;
        [SerializeField] private GameObject m_blackPanel;
        [SerializeField] private Text m_tutorText;
        [SerializeField] private Button m_playButton;
        [SerializeField] private List<GameObject> m_arrows;
        [SerializeField] private GameObject m_tutorialArrowPrefab;
        [SerializeField] private Image m_tutorialImage;
        [SerializeField] private Button m_tutorialOkButton;
        [SerializeField] private List<Sprite> m_tutorialAvatarsSpite;
        /// <summary>
        /// Only one arrow is tracked; most tutorial steps destroy the previous arrow before
        /// creating a new one.
        /// </summary>
        private TutorialArrow m_tutorialArrowObject;
        private Action m_tutorialAction;
        private TutorialPanelUI m_panelTutorial;
        /// <summary>
        /// Level number the play button opens, or -1 when FindNextLevel found no next level in the
        /// chapter.
        /// </summary>
        private int m_nextLevelNumber;

        private string m_lastLevelChapter;

        #region Quest

        [Header("Quest")]
        [SerializeField] private Text m_goldStarCountText;
        [SerializeField] private GameObject m_goldStarCounterObject;
        [SerializeField] private List<QuestTabItem> m_questItems;
        [SerializeField] private StarFlyController m_goldStarFlyObject;
        [SerializeField] private Image m_questExclamationMark;
        /// <summary>
        /// True from the start of a gold-star flight until it lands, so a second quest click during
        /// the flight is ignored.
        /// </summary>
        private bool m_animationInProgress;

        #endregion

        #region Journal

        [Header("Journal")]
        private readonly float m_novelFontSizeProportion = 23.47826f;

        //left page
        [SerializeField] private Transform m_pageATransform;

        //right page
        [SerializeField] private Transform m_pageBTransform;

        //Text in book
        [SerializeField] private TextMeshProUGUI m_bookTextPageA;
        [SerializeField] private TextMeshProUGUI m_bookTextPageB;

        //Book page number
        [SerializeField] private TextMeshProUGUI m_bookPageNumberA;
        [SerializeField] private TextMeshProUGUI m_bookPageNumberB;

        //Page turn button
        [SerializeField] private Button m_nextPageButton;
        [SerializeField] private Button m_prevPageButton;

        //True for A, False for B
        private bool m_pageA = true;
        /// <summary>
        /// Journal pages in the order the storyline variables are enumerated; m_bookPage is a
        /// zero-based index into it and the shown page number is that index plus one.
        /// </summary>
        private List<string> m_pages;
        private int m_bookPage;

        #endregion

        #endregion
        /// <summary>
        /// Order matters: m_currentTab must be set before the Initialize* calls, since they may
        /// redirect it to the journal, and the switch below must run after them so it arranges the
        /// tab actually chosen. FindNextLevel runs after InitializeQuests, so it can show the play
        /// button again even after InitializeQuests hid it; the hideAnother branches below run
        /// later and hide it again.
        /// </summary>
        public void Initialize(TaskWindowTab tab = TaskWindowTab.Quest, bool hideAnother = false) {
            base.Initialize();

            // Both counters show the storyline variables as integers; OnBuyButtonClick and
            // OnQuestClick rewrite them after spending.
            m_purpleStarCountText.text =
                ApplicationContainer.Instance.StorylineController.GetVariable
                    (ApplicationContainer.Instance.GlobalConst.PURPLE_STAR).ToString();

            m_goldStarCountText.text =
                ApplicationContainer.Instance.StorylineController.GetVariable
                    (ApplicationContainer.Instance.GlobalConst.GOLD_STAR).ToString();

            //скейл окна заменяется на изменение соотношения сторон, компонент AspectRatioFitter меняет двух размер при изменении другого,
            //сначала он скейлим относительно ширины, но если фон начинает вылезать за границы экрана он скелит окно относительно высоты
            m_aspectRatioFitter.aspectMode = Screen.width / (float)Screen.height > m_centerAspectRatio
                ? AspectRatioFitter.AspectMode.HeightControlsWidth
                : AspectRatioFitter.AspectMode.WidthControlsHeight;

            // Example: a 1920x1080 screen gives 1920/1080 = 1.78, above 1.6, so height drives
            // width and the width becomes height times 1.654506; a 4:3 screen gives 1.33, so width
            // drives height instead.
            m_aspectRatioFitter.aspectRatio = m_windowAspectRatio;
            // Slots are filled journal at 2, task at 1, quest at 0, matching the tab indices;
            // opened x is always resting x plus 40.
            m_bookmarkClosedX[2] = m_journalBookmark.transform.localPosition.x;
            m_bookmarkOpenedX[2] = m_journalBookmark.transform.localPosition.x + m_bookmarkXShift;
            m_bookmarkClosedX[1] = m_taskBookmark.transform.localPosition.x;
            m_bookmarkOpenedX[1] = m_taskBookmark.transform.localPosition.x + m_bookmarkXShift;
            m_bookmarkClosedX[0] = m_questBookmark.transform.localPosition.x;
            m_bookmarkOpenedX[0] = m_questBookmark.transform.localPosition.x + m_bookmarkXShift;

            // Until tutorial step 18 has been recorded the task tab stays hidden, whatever tab was
            // requested.
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst
                    .TUTORIAL_STEP_NUMBER + 18)) {
                m_taskTab.gameObject.SetActive(false);
            }

            m_currentTab = tab;
            InitializeStarbuilding();
            InitializeQuests();
            InitializeJournal();
            FindNextLevel();

            InitEvents();

            // Each case puts the chosen tab's transform last among its siblings so it draws on
            // top, disables its own bookmark so it can't be clicked again, and slides that
            // bookmark out; the other bookmarks stay at their resting x captured above.
            switch (m_currentTab) {
                case TaskWindowTab.Quest:
                    m_questTab.SetAsLastSibling();
                    m_questBookmark.interactable = false;
                    m_taskBookmark.interactable = true;
                    m_journalBookmark.interactable = true;

                    if (hideAnother) {
                        m_taskTab.gameObject.SetActive(false);
                        m_journalTab.gameObject.SetActive(false);
                        m_playButton.gameObject.SetActive(false);
                    }

                    // The new-quest flag was already used by InitializeQuests to show the
                    // exclamation mark fully opaque; here it is cleared so the mark appears only
                    // once, and after a one-second wait the mark is faded toward alpha 0.
                    if (
                        ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue("new_quest_opened", 0) ==
                        1) {
                        ApplicationContainer.Instance.DataBaseHolder.GameState.SetState("new_quest_opened", 0);
                        StartCoroutine (
                            ApplicationContainer.Instance.Utility.TransformAnimation.WaitFor(1f,
                                () => {
                                    StartCoroutine (
                                        ApplicationContainer.Instance.Utility.TransformAnimation.Fade(
                                            m_questExclamationMark, 0, 1f));
                                }));

                        ApplicationContainer.Instance.EventHolder.UpdateStarCount();
                    }

                    // BookmarkAnimation returns null when the bookmark is already within one unit
                    // of the target, so the slot may hold null right away.
                    m_bookmarkAnimation[0] = BookmarkAnimation (m_questBookmark.transform, m_bookmarkOpenedX[0],
                        () => { m_bookmarkAnimation[0] = null; });

                    break;

                case TaskWindowTab.Task:
                    m_taskTab.SetAsLastSibling();
                    m_questBookmark.interactable = true;
                    m_taskBookmark.interactable = false;
                    m_journalBookmark.interactable = true;

                    if (hideAnother) {
                        m_questTab.gameObject.SetActive(false);
                        m_journalTab.gameObject.SetActive(false);
                        m_playButton.gameObject.SetActive(false);
                    }

                    if (
                        ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue("new_sbtask_opened",
                            0) == 1) {
                        ApplicationContainer.Instance.DataBaseHolder.GameState.SetState("new_sbtask_opened", 0);
                        StartCoroutine (
                            ApplicationContainer.Instance.Utility.TransformAnimation.WaitFor(1f,
                                () => {
                                    StartCoroutine (
                                        ApplicationContainer.Instance.Utility.TransformAnimation.Fade(
                                            m_starbuildingExclamationMark, 0, 1f));
                                }));

                        ApplicationContainer.Instance.EventHolder.UpdateStarCount();
                    }

                    m_bookmarkAnimation[1] = BookmarkAnimation (m_taskBookmark.transform, m_bookmarkOpenedX[1],
                        () => { m_bookmarkAnimation[1] = null; });

                    break;

                case TaskWindowTab.Journal:
                    m_journalTab.SetAsLastSibling();
                    m_questBookmark.interactable = true;
                    m_taskBookmark.interactable = true;
                    m_journalBookmark.interactable = false;

                    // Only the journal path plays the paper sound, and only when the window is
                    // opened showing the journal alone.
                    if (hideAnother) {
                        m_taskTab.gameObject.SetActive(false);
                        m_questTab.gameObject.SetActive(false);
                        m_playButton.gameObject.SetActive(false);

                        ApplicationContainer.Instance.AudioController.PlaySound ("fingerprintComparison/Take_Paper");
                    }

                    m_bookmarkAnimation[2] = BookmarkAnimation (m_journalBookmark.transform, m_bookmarkOpenedX[2],
                        () => { m_bookmarkAnimation[2] = null; });

                    break;
            }

            // Hides the click blocker so the window accepts input once layout is done.
            BlockButtons(false);

            // Nothing below runs until tutorial step 139 is recorded. Steps 140, 141 and 143 are
            // offered in that order, one per opening; 143 also needs at least three gold stars.
            // Only when none of those applies are steps 148, 157 and the 200 to 205 chain
            // considered.
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 139)) {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 140)) {
                    ShowTutorial(140);
                } else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 141)) {
                    ShowTutorial(141);
                } else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 143) && ApplicationContainer.Instance.StorylineController.GetVariable(ApplicationContainer.Instance.GlobalConst.GOLD_STAR) >= 3) {
                    ShowTutorial(143);
                } else {
                    // Step 148 needs the quest with ID Reval_invisible_ink to be open; the return
                    // stops the 200 to 205 chain from also firing in the same opening.
                    if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 148)) {
                        if (ApplicationContainer.Instance.StorylineController.OpenedQuests.Exists(x => x.QuestID == "Reval_invisible_ink")) {
                            ShowTutorial(148);
                            return;
                        }
                    }

                    if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 157)) {
                        if (ApplicationContainer.Instance.StorylineController.OpenedQuests.Exists(x => x.QuestID == "Reval_invisible_ink") && ApplicationContainer.Instance.StorylineController.GetVariable(ApplicationContainer.Instance.GlobalConst.GOLD_STAR) >= 2) {
                            ShowTutorial(157);
                            return;
                        }
                    }

                    // Steps 203 to 205 each need the previous step recorded and their own not yet
                    // recorded, so each opening moves the chain on by one. OnTabButtonClick(1)
                    // first brings the task tab forward, but only when it isn't already current
                    // and no tab slide is running.
                    if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 18) && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 200)) {
                        ShowTutorial(200);
                    } else if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 202) && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 203)) {
                        OnTabButtonClick(1);
                        ShowTutorial(203);
                    } else if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 203) && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 204)) {
                        OnTabButtonClick(1);
                        ShowTutorial(204);
                    } else if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 204) && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 205)) {
                        OnTabButtonClick(1);
                        ShowTutorial(205);
                    }
                }
            }
        }

        /// <summary>
        /// Hands the level found by FindNextLevel and its chapter to the level preview;
        /// m_nextLevelNumber is -1 only when the button was hidden.
        /// </summary>
        public void OnPlayButtonClick() {
            ApplicationContainer.Instance.EventHolder.OnShowLevelPreview(m_nextLevelNumber, m_lastLevelChapter);
            ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
        }

        /// <summary>
        /// Clicks on the current tab or during a tab slide are ignored. Each accepted switch slides
        /// the new tab down and back so it ends in front, extends its bookmark, and returns the
        /// other two bookmarks to their resting x.
        /// </summary>
        public void OnTabButtonClick(int index) {
            if (m_currentTab != (TaskWindowTab)index) {
                if (m_tabAnimation == null) {
                    switch (index) {
                        case 0:
                            m_currentTab = TaskWindowTab.Quest;
                            m_questBookmark.interactable = false;
                            m_taskBookmark.interactable = true;
                            m_journalBookmark.interactable = true;
                            OpenTabAnimation (m_questTab);

                            if (
                                ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue(
                                    "new_quest_opened", 0) == 1) {
                                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState("new_quest_opened", 0);
                                StartCoroutine (
                                    ApplicationContainer.Instance.Utility.TransformAnimation.WaitFor(1f,
                                        () => {
                                            StartCoroutine (
                                                ApplicationContainer
                                                    .Instance
                                                    .Utility
                                                    .TransformAnimation
                                                    .Fade(m_questExclamationMark, 0, 1f));
                                        }));
                            }

                            // After step 202, the first switch to quests while step 271 is absent
                            // ends the task tutorial here. It removes the arrow, returns the quest
                            // bookmark to the quest tab (step 171 moved it to the window root),
                            // unlocks the close button and records step 171 as done.
                            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 202) && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 271)) {
                                if (m_tutorialArrowObject != null) {
                                    Destroy(m_tutorialArrowObject.gameObject);
                                }

                                m_questBookmark.transform.parent = m_questTab.transform;
                                m_closeButton.interactable = true;

                                m_tutorPanel.SetActive(false);
                                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 171, 1);
                            }

                            m_bookmarkAnimation[0] = BookmarkAnimation (m_questBookmark.transform, m_bookmarkOpenedX[0], () => { m_bookmarkAnimation[0] = null; });
                            m_bookmarkAnimation[1] = BookmarkAnimation (m_taskBookmark.transform, m_bookmarkClosedX[1], () => { m_bookmarkAnimation[1] = null; });
                            m_bookmarkAnimation[2] = BookmarkAnimation (m_journalBookmark.transform, m_bookmarkClosedX[2], () => { m_bookmarkAnimation[2] = null; });

                            break;

                        case 1:
                            m_currentTab = TaskWindowTab.Task;
                            m_questBookmark.interactable = true;
                            m_taskBookmark.interactable = false;
                            m_journalBookmark.interactable = true;
                            
                            OpenTabAnimation(m_taskTab);

                            if (ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue("new_sbtask_opened", 0) == 1) {
                                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState("new_sbtask_opened", 0);
                                StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.WaitFor(
                                        1f,
                                        () => StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.Fade(m_starbuildingExclamationMark, 0, 1f))));
                            }

                            // Step 201 is offered on the first switch to the task tab after step
                            // 200 was shown.
                            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 200) && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 201)) {
                                ShowTutorial(201);
                            }

                            m_bookmarkAnimation[0] = BookmarkAnimation (m_questBookmark.transform, m_bookmarkClosedX[0], () => { m_bookmarkAnimation[0] = null; });
                            m_bookmarkAnimation[1] = BookmarkAnimation (m_taskBookmark.transform, m_bookmarkOpenedX[1], () => { m_bookmarkAnimation[1] = null; });
                            m_bookmarkAnimation[2] = BookmarkAnimation (m_journalBookmark.transform, m_bookmarkClosedX[2], () => { m_bookmarkAnimation[2] = null; });

                            break;

                        case 2:
                            m_currentTab = TaskWindowTab.Journal;
                            m_questBookmark.interactable = true;
                            m_taskBookmark.interactable = true;
                            m_journalBookmark.interactable = false;
                            OpenTabAnimation (m_journalTab);

                            m_bookmarkAnimation[0] = BookmarkAnimation (m_questBookmark.transform, m_bookmarkClosedX[0], () => { m_bookmarkAnimation[0] = null; });
                            m_bookmarkAnimation[1] = BookmarkAnimation (m_taskBookmark.transform, m_bookmarkClosedX[1], () => { m_bookmarkAnimation[1] = null; });
                            m_bookmarkAnimation[2] = BookmarkAnimation (m_journalBookmark.transform, m_bookmarkOpenedX[2], () => { m_bookmarkAnimation[2] = null; });

                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Hovering a bookmark other than the current tab's slides it out; any slide already
        /// running on that bookmark is stopped first so two coroutines never move it at once.
        /// Exiting does the same toward the resting x.
        /// </summary>
        public void OnPointerEnter(int index) {
            if (index != (int)m_currentTab) {
                Transform bookmark = null;

                switch ((TaskWindowTab)index) {
                    case TaskWindowTab.Quest:
                        bookmark = m_questBookmark.transform;
                        break;

                    case TaskWindowTab.Task:
                        bookmark = m_taskBookmark.transform;
                        break;

                    case TaskWindowTab.Journal:
                        bookmark = m_journalBookmark.transform;
                        break;
                }

                // A stopped slide never runs its finish callback, so the slot is simply
                // overwritten by the new slide, or by null if the bookmark is already within one
                // unit of the target.
                if (m_bookmarkAnimation[index] != null) {
                    StopCoroutine (m_bookmarkAnimation[index]);
                }

                m_bookmarkAnimation[index] = BookmarkAnimation (bookmark, m_bookmarkOpenedX[index],
                    () => { m_bookmarkAnimation[index] = null; });
            }
        }

        public void OnPointerExit(int index) {
            if (index != (int)m_currentTab) {
                Transform bookmark = null;

                switch ((TaskWindowTab)index) {
                    case TaskWindowTab.Quest:
                        bookmark = m_questBookmark.transform;
                        break;

                    case TaskWindowTab.Task:
                        bookmark = m_taskBookmark.transform;
                        break;

                    case TaskWindowTab.Journal:
                        bookmark = m_journalBookmark.transform;
                        break;
                }

                if (m_bookmarkAnimation[index] != null) {
                    StopCoroutine (m_bookmarkAnimation[index]);
                }

                m_bookmarkAnimation[index] = BookmarkAnimation (bookmark, m_bookmarkClosedX[index],
                    () => { m_bookmarkAnimation[index] = null; });
            }
        }

        /// <summary>
        /// Plays the exit sound and asks for the window to close first. Then, if step 148 is done,
        /// step 149 is not, and at least two levels are complete, it opens star building and shows
        /// map tutorial step 149. OnQuestClick also ends here.
        /// </summary>
        public void OnCloseButtonClick() {
            ApplicationContainer.Instance.AudioController.PlaySound ("starbuild/Exit StarBuy");
            ApplicationContainer.Instance.EventHolder.OnWindowClose(this);

            if (
                ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst
                    .TUTORIAL_STEP_NUMBER + 148) &&
                !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                    ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 149) &&
                ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() >= 2) {
                ApplicationContainer.Instance.EventHolder.OnStarBuildingOpen();
                ApplicationContainer.Instance.EventHolder.OnActiveElementsForStarBuilding();
                ApplicationContainer.Instance.EventHolder.ShowMapHubTutorial(149);
            }
        }

        private void InitEvents() {
        }

        private void UnInitEvents() {
        }

        /// <summary>
        /// Toggles the overlay that swallows clicks; Initialize calls this with false once setup
        /// ends.
        /// </summary>
        private void BlockButtons(bool isBlocked) {
            m_clickBlocker.SetActive(isBlocked);
        }

        /// <summary>
        /// Reports the window state change before activating it, then moves it last among its
        /// siblings so it draws over other windows.
        /// </summary>
        public override void Show() {
            ApplicationContainer.Instance.EventHolder.OnChangeStateWindow(this);
            gameObject.SetActive (true);
            transform.SetAsLastSibling();
        }

        /// <summary>
        /// The window is destroyed on close, so it can't be shown again; a new one must be created
        /// and initialized.
        /// </summary>
        public override void Close() {
            UnInitEvents();
            base.Close();
            Destroy (gameObject);
        }

        /// <summary>
        /// Used for both tabs and journal pages. The transform moves from its position 1000 units
        /// down and back to the same position over one second. The last callback moves it last
        /// among its siblings so it ends in front, and onFinish runs after m_tabAnimation is
        /// cleared.
        /// </summary>
        private void OpenTabAnimation(Transform tabTransform, Action onFinish = null) {
            Vector3 down = tabTransform.localPosition - Vector3.up * 1000f;
            m_tabAnimation = StartCoroutine
                (ApplicationContainer.Instance.Utility.TransformAnimation.SinusMove
                    (tabTransform, tabTransform.localPosition, down, tabTransform.localPosition,
                        1.0f, () => {
                            m_tabAnimation = null;
                            if (onFinish != null) {
                                onFinish();
                            }
                        }, () => { tabTransform.SetAsLastSibling(); }));
        }

        /// <summary>
        /// Moves only along x to the target, keeping y and setting z to 0. Duration scales with
        /// distance: a 40-unit move at speed 400 lasts 0.1 seconds. At one unit or less it starts
        /// nothing, returns null and never calls onFinish.
        /// </summary>
        private Coroutine BookmarkAnimation(Transform markTransform, float x, Action onFinish) {
            Vector3 to = new Vector3 (x, markTransform.localPosition.y, 0f);
            var distance = Mathf.Abs (markTransform.localPosition.x - to.x);

            if (distance > 1f) {
                return StartCoroutine
                (ApplicationContainer.Instance.Utility.TransformAnimation.SinusMove
                    (markTransform, markTransform.localPosition, to,
                        distance / m_bookmarkShiftSpeed, onFinish));
            }

            return null;
        }

        /// <summary>
        /// Each step shows the tutorial panel, arranges which items sit above it, sets the
        /// localized text Tutorial/Tutorial_step_&lt;step&gt;, and sets the step's game-state key
        /// to 1 so Initialize and OnTutorialOkButtonClick skip it later. Steps 170 and 171 are
        /// checked by separate ifs, but a call carries one step, so only one branch runs. Unknown
        /// steps do nothing.
        /// </summary>
        public void ShowTutorial(int step) {
            if (step == 140) {
                Debug.Log("call step " + step);
                m_tutorPanel.gameObject.SetActive(true);
                m_playButton.gameObject.SetActive(false);
                // Moving the first quest item under the tutorial panel and last among its children
                // keeps it visible and clickable above the panel's own content. This needs at
                // least one quest item.
                m_questItems[0].transform.parent = m_tutorPanel.transform;
                m_questItems[0].transform.SetAsLastSibling();
                m_arrows[(int)TutorialScript.ArrowDirection.LEFT].SetActive(true);
                m_arrows[(int)TutorialScript.ArrowDirection.LEFT].transform.SetAsLastSibling();
                m_tutorText.text = LocalizationManager.GetTranslation("Tutorial/Tutorial_step_" + step);

                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + step, 1);
            } else if (step == 141) {
                Debug.Log("call step " + step);
                m_tutorPanel.gameObject.SetActive(true);
                m_questItems[0].transform.parent = m_tutorPanel.transform;
                m_questItems[0].gameObject.transform.SetAsLastSibling();
                // Step 141 moves the play button under the panel too, so the player can start the
                // next level from the tutorial.
                m_playButton.transform.parent = m_tutorPanel.transform;
                m_playButton.gameObject.SetActive(true);
                m_playButton.transform.SetAsLastSibling();
                m_tutorialImage.sprite = m_tutorialAvatarsSpite[1];
                m_arrows[(int)TutorialScript.ArrowDirection.DOWN].SetActive(true);
                m_arrows[(int)TutorialScript.ArrowDirection.DOWN].transform.SetAsLastSibling();
                m_tutorText.text = LocalizationManager.GetTranslation("Tutorial/Tutorial_step_" + step);

                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + step, 1);
            } else if (step == 143) {
                Debug.Log("call step " + step);
                m_tutorPanel.gameObject.SetActive(true);
                m_questItems[0].transform.parent = m_tutorPanel.transform;
                m_questItems[0].gameObject.transform.SetAsLastSibling();
                m_tutorialImage.sprite = m_tutorialAvatarsSpite[1];
                m_tutorialImage.sprite = m_tutorialAvatarsSpite[1];
                m_arrows[(int)TutorialScript.ArrowDirection.LEFT].SetActive(true);
                m_arrows[(int)TutorialScript.ArrowDirection.LEFT].transform.SetAsLastSibling();
                m_playButton.gameObject.SetActive(false);
                m_playButton.transform.SetAsLastSibling();
                m_tutorText.text = LocalizationManager.GetTranslation("Tutorial/Tutorial_step_" + step);

                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + step, 1);
            } else if (step == 148) {
                Debug.Log("call step " + step);
                m_tutorPanel.gameObject.SetActive(true);
                m_questItems[0].transform.parent = m_tutorPanel.transform;
                m_questItems[0].gameObject.transform.SetAsLastSibling();
                m_tutorialImage.sprite = m_tutorialAvatarsSpite[1];
                m_playButton.gameObject.SetActive(false);
                // Step 148 moves the close button above the panel and points the up arrow at it,
                // steering the player out of the window.
                m_closeButton.transform.parent = m_tutorPanel.transform;
                m_closeButton.gameObject.transform.SetAsLastSibling();
                m_arrows[(int)TutorialScript.ArrowDirection.UP].SetActive(true);
                m_arrows[(int)TutorialScript.ArrowDirection.UP].transform.SetAsLastSibling();
                m_tutorText.text = LocalizationManager.GetTranslation("Tutorial/Tutorial_step_" + step);

                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + step, 1);
            } else if (step == 157) {
                Debug.Log("call step " + step);
                m_tutorPanel.gameObject.SetActive(true);
                m_playButton.gameObject.SetActive(false);
                m_tutorialImage.sprite = m_tutorialAvatarsSpite[1];
                m_questItems[0].transform.parent = m_tutorPanel.transform;
                m_questItems[0].transform.SetAsLastSibling();
                m_arrows[(int)TutorialScript.ArrowDirection.LEFT].SetActive(true);
                m_arrows[(int)TutorialScript.ArrowDirection.LEFT].transform.SetAsLastSibling();
                m_tutorText.text = LocalizationManager.GetTranslation("Tutorial/Tutorial_step_" + step);
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + step, 1);
            } else if (step == 200) {
                // Step 200 locks the window down to a single path: quest purchase buttons, the
                // quest bookmark, the close button, the play button and the map pins are disabled.
                // An arrow is attached to the task bookmark, and only the first task item stays
                // visible.
                Debug.Log("tutorial step " + step);
                m_tutorPanel.gameObject.SetActive(true);
                m_blackPanel.SetActive(false);
                m_playButton.interactable = false;
                ApplicationContainer.Instance.EventHolder.MapPinsSetActive(false);

                foreach (QuestTabItem q in m_questItems) {
                    q.PurchaseButton.interactable = false;
                }
                m_tutorialImage.sprite = m_tutorialAvatarsSpite[1];
                m_questBookmark.interactable = false;
                m_closeButton.interactable = false;

                // The arrow is created as a child of the bookmark, so its local position (50,
                // -240) is relative to the bookmark and it follows bookmark slides.
                m_tutorialArrowObject = Instantiate(m_tutorialArrowPrefab, m_taskBookmark.transform).GetComponent<TutorialArrow>();
                m_tutorialArrowObject.transform.localPosition = new Vector3(50f, -240f, 0f);
                m_tutorialArrowObject.TutorialArrowAnimator.SetBool("isPlayTop", true);
                m_taskItems[1].gameObject.SetActive(false);
                m_taskItems[2].gameObject.SetActive(false);
                m_taskItems[3].gameObject.SetActive(false);

                m_tutorText.text = LocalizationManager.GetTranslation("Tutorial/Tutorial_step_" + step);
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + step, 1);
            } else if (step == 201) {
                Debug.Log("tutorial step " + step);
                m_tutorPanel.gameObject.SetActive(true);
                m_blackPanel.SetActive(true);
                // Step 201 moves the purple star counter to the window root so the black panel
                // doesn't cover it, and points a rotated, fading arrow at it. The OK button then
                // leads to step 202 through OnTutorialOkButtonClick.
                m_purpleStarObject.transform.parent = transform;

                m_tutorialOkButton.gameObject.SetActive(true);
                m_closeButton.interactable = false;

                if (m_tutorialArrowObject != null) {
                    Destroy(m_tutorialArrowObject.gameObject);
                }
                m_tutorialImage.sprite = m_tutorialAvatarsSpite[1];
                
                m_tutorialArrowObject = Instantiate(m_tutorialArrowPrefab, m_purpleStarObject.transform).GetComponent<TutorialArrow>();
                m_tutorialArrowObject.transform.localPosition = new Vector3(-55f, -120f, 0f);
                m_tutorialArrowObject.TutorialArrowAnimator.SetBool("isFadeIn", true);
                m_tutorialArrowObject.transform.Rotate(new Vector3(0f, 0f, 90f));
                m_taskItems[1].gameObject.SetActive(false);
                m_taskItems[2].gameObject.SetActive(false);
                m_taskItems[3].gameObject.SetActive(false);

                m_tutorText.text = LocalizationManager.GetTranslation("Tutorial/Tutorial_step_" + step);
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + step, 1);
            } else if (step == 202) {
                Debug.Log("tutorial step " + step);
                m_tutorPanel.gameObject.SetActive(true);
                m_tutorialOkButton.gameObject.SetActive(false);
                m_closeButton.interactable = false;
                // Steps 202 to 204 share one layout: the task bookmark goes back into its tab, and
                // task item 0 moves to the window root, in front, with an arrow 650 units to its
                // right.
                m_taskBookmark.transform.parent = m_taskTab.transform;

                if (m_tutorialArrowObject != null) {
                    Destroy(m_tutorialArrowObject.gameObject);
                }

                m_tutorialArrowObject = Instantiate(m_tutorialArrowPrefab, m_taskItems[0].transform).GetComponent<TutorialArrow>();
                m_tutorialArrowObject.transform.localPosition = new Vector3(650f, 0f, 0f);
                m_tutorialArrowObject.TutorialArrowAnimator.SetBool("isPlayLeft", true);
                m_tutorialImage.sprite = m_tutorialAvatarsSpite[1];
                m_taskItems[0].transform.parent = transform;
                m_taskItems[0].transform.SetAsLastSibling();
                m_taskItems[1].gameObject.SetActive(false);
                m_taskItems[2].gameObject.SetActive(false);
                m_taskItems[3].gameObject.SetActive(false);

                m_tutorText.text = LocalizationManager.GetTranslation("Tutorial/Tutorial_step_" + step);
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + step, 1);
            } else if (step == 203) {
                Debug.Log("tutorial step " + step);
                m_tutorPanel.gameObject.SetActive(true);
                m_closeButton.interactable = false;
                
                if (m_tutorialArrowObject != null) {
                    Destroy(m_tutorialArrowObject.gameObject);
                }

                m_tutorialArrowObject = Instantiate(m_tutorialArrowPrefab, m_taskItems[0].transform).GetComponent<TutorialArrow>();
                m_tutorialArrowObject.transform.localPosition = new Vector3(650f, 0f, 0f);
                m_tutorialArrowObject.TutorialArrowAnimator.SetBool("isPlayLeft", true);
                m_tutorialImage.sprite = m_tutorialAvatarsSpite[1];
                m_taskItems[0].transform.parent = transform;
                m_taskItems[0].transform.SetAsLastSibling();
                m_taskItems[1].gameObject.SetActive(false);
                m_taskItems[2].gameObject.SetActive(false);
                m_taskItems[3].gameObject.SetActive(false);

                m_tutorText.text = LocalizationManager.GetTranslation("Tutorial/Tutorial_step_" + step);
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + step, 1);
            } else if (step == 204) {
                Debug.Log("tutorial step " + step);
                m_tutorPanel.gameObject.SetActive(true);
                m_closeButton.interactable = false;

                if (m_tutorialArrowObject != null) {
                    Destroy(m_tutorialArrowObject.gameObject);
                }

                m_tutorialArrowObject = Instantiate(m_tutorialArrowPrefab, m_taskItems[0].transform).GetComponent<TutorialArrow>();
                m_tutorialArrowObject.transform.localPosition = new Vector3(650f, 0f, 0f);
                m_tutorialArrowObject.TutorialArrowAnimator.SetBool("isPlayLeft", true);
                m_tutorialImage.sprite = m_tutorialAvatarsSpite[1];
                m_taskItems[0].transform.parent = transform;
                m_taskItems[0].transform.SetAsLastSibling();
                m_taskItems[1].gameObject.SetActive(false);
                m_taskItems[2].gameObject.SetActive(false);
                m_taskItems[3].gameObject.SetActive(false);

                m_tutorText.text = LocalizationManager.GetTranslation("Tutorial/Tutorial_step_" + step);
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + step, 1);
            } else if (step == 205) {
                Debug.Log("tutorial step " + step);
                m_tutorPanel.gameObject.SetActive(true);
                m_closeButton.interactable = false;

                // Step 205 raises items 0 to 2 to the window root and shows the OK button, which
                // leads to step 206.
                m_taskItems[0].transform.parent = transform;
                m_taskItems[1].transform.parent = transform;
                m_taskItems[2].transform.parent = transform;
                m_taskItems[3].gameObject.SetActive(false);

                m_tutorialImage.sprite = m_tutorialAvatarsSpite[1];
                m_tutorialOkButton.gameObject.SetActive(true);

                m_tutorText.text = LocalizationManager.GetTranslation("Tutorial/Tutorial_step_" + step);
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + step, 1);
            } else if (step == 206) {
                Debug.Log("tutorial step " + step);
                m_tutorPanel.gameObject.SetActive(true);
                m_tutorialOkButton.gameObject.SetActive(false);
                // Step 206 ends the task tutorial. It unlocks the close button, puts items 0 to 2
                // back into the task tab, points the arrow at the close button, and enables the
                // map pins and hub button that step 200 disabled.
                m_closeButton.interactable = true;
                m_closeButton.transform.parent = transform;

                if (m_tutorialArrowObject != null) {
                    Destroy(m_tutorialArrowObject.gameObject);
                }

                m_taskItems[0].transform.parent = m_taskTab.transform;
                m_taskItems[1].transform.parent = m_taskTab.transform;
                m_taskItems[2].transform.parent = m_taskTab.transform;
                m_taskItems[3].gameObject.SetActive(false);

                m_tutorialArrowObject = Instantiate(m_tutorialArrowPrefab, m_closeButton.transform).GetComponent<TutorialArrow>();
                m_tutorialArrowObject.transform.localPosition = new Vector3(0f, -240f, 0f);
                m_tutorialArrowObject.TutorialArrowAnimator.SetBool("isPlayTop", true);
                m_tutorialImage.sprite = m_tutorialAvatarsSpite[1];

                m_tutorText.text = LocalizationManager.GetTranslation("Tutorial/Tutorial_step_" + step);
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + step, 1);
                ApplicationContainer.Instance.EventHolder.MapPinsSetActive(true);
                ApplicationContainer.Instance.EventHolder.OnSetActiveHubButton(true);
            }
            // Step 170 or 171 is offered by InitializeStarbuilding after the last task is done:
            // 171 in the prolog chapter, 170 otherwise.
            if (step == 170) {
                Debug.Log("call step " + step);
                m_tutorPanel.gameObject.SetActive(true);
                m_blackPanel.gameObject.SetActive(false);
                m_tutorialOkButton.gameObject.SetActive(true);
                m_tutorText.text = LocalizationManager.GetTranslation("Tutorial/Tutorial_step_" + step);
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + step, 1);
            }

            if (step == 171) {
                Debug.Log("tutorial step " + step);
                m_tutorPanel.gameObject.SetActive(true);
                m_blackPanel.gameObject.SetActive(false);
                // Step 171 lifts the quest bookmark to the window root so it stays clickable;
                // OnTabButtonClick(0) puts it back under the quest tab.
                m_questBookmark.transform.parent = transform;
                m_questBookmark.transform.SetAsLastSibling();
                m_closeButton.interactable = false;

                m_tutorialArrowObject = Instantiate(m_tutorialArrowPrefab, m_questBookmark.transform).GetComponent<TutorialArrow>();
                m_tutorialArrowObject.transform.localPosition = new Vector3(-10f, 200f, 0f);
                m_tutorialArrowObject.TutorialArrowAnimator.SetBool("isPlayBottom", true);
                m_tutorText.text = LocalizationManager.GetTranslation("Tutorial/Tutorial_step_" + step);

                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + step, 1);
            }
        }

        /// <summary>
        /// Hides the panel, then moves the chain on: after 201 it shows 202, after 205 it shows
        /// 206. Any other state just closes the panel.
        /// </summary>
        public void OnTutorialOkButtonClick() {
            m_tutorPanel.gameObject.SetActive(false);

            // Both conditions check that the previous step is recorded and the next is not, so a
            // repeated click after the next step is shown does nothing here.
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 201) && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 202)) {
                ShowTutorial(202);
            } else if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 205) && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 206)) {
                ShowTutorial(206);
            }
        }

        /// <summary>
        /// Finds the level after the last completed one within the chapter of the last map pin.
        /// Example: chapter levels numbered 11, 12, 13 and last complete 12 gives index 1, so the
        /// next is 13. With 13 complete the index would be 3, equal to the count, so it falls
        /// through to -1 and the play button is hidden.
        /// </summary>
        private void FindNextLevel() {
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.LAST_COMPLETE_LEVEL_NUMBER)) {
                int lastLevelNumber = ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue(ApplicationContainer.Instance.GlobalConst.LAST_COMPLETE_LEVEL_NUMBER, 0);
                m_lastLevelChapter = ApplicationContainer.Instance.EventHolder.GetLevelBlockId(ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateStringValue(ApplicationContainer.Instance.GlobalConst.LAST_MAP_PIN));
                List<LevelModel> levels = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelMapHub(m_lastLevelChapter);
                // If the last level isn't in this chapter, Find yields null, IndexOf returns -1,
                // and the next index is 0, the chapter's first level.
                LevelModel lastLevel = levels.Find(x => x.LevelNumber == lastLevelNumber);
                int nextLevelIndex = levels.IndexOf(lastLevel) + 1;
                if (nextLevelIndex < levels.Count) {
                    m_nextLevelNumber = levels[nextLevelIndex].LevelNumber;
                    m_playButton.gameObject.SetActive(true);
                    return;
                }
            }
            // Reached when no level is recorded as complete or the last one is the chapter's final
            // level.
            m_nextLevelNumber = -1;
            m_playButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Four outcomes. Null data returns at once, leaving the exclamation mark and tutorial
        /// panel untouched. An empty list with the best_55 key hides the task bookmark and
        /// redirects a task request to the journal. An empty list without it moves the chapter on
        /// by one and runs the timed reveal. Otherwise up to four slots are filled at once.
        /// </summary>
        public void InitializeStarbuilding() {
            m_itemMenuData = ApplicationContainer.Instance.StarBuildingController.GetMenuData();

            if (m_itemMenuData != null && m_itemMenuData.Count == 0 && ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("best_55")) {
                m_taskBookmark.gameObject.SetActive(false);

                if (m_currentTab == TaskWindowTab.Task) {
                    m_currentTab = TaskWindowTab.Journal;
                }

                return;
            }

            // The empty-list case that ends the game has already returned above, so an empty list
            // reaching this point means the chapter is finished.
            if (m_itemMenuData == null) {
                return;
            }

            if (m_itemMenuData.Count == 0) {
                ApplicationContainer.Instance.DataBaseHolder.LevelDataController.SetChapter(ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter() + 1);
                // With an empty list the reveal shows no items and only waits 4 x 0.4 = 1.6
                // seconds before offering step 170 or 171, and only once step 202 is recorded.
                StartCoroutine(AnimatedTaskDisplay(() => {
                    if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 202)) {
                        if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 170) ||
                            !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 171)) {
                            if (ApplicationContainer.Instance.StorylineController.CurrentChapterID == "prolog") {
                                ShowTutorial(171);
                            } else {
                                ShowTutorial(170);
                            }
                        }
                    }
                }));
            } else {
                // Assumes m_taskItems has four entries; slots beyond the data count are hidden.
                for (var i = 0; i < 4; i++) {
                    if (i < m_itemMenuData.Count) {
                        m_taskItems[i].gameObject.SetActive(true);
                        m_taskItems[i].ItemIcon.sprite = m_iconsSprites.Find(t => t.name == m_itemMenuData[i].PictureName);
                        m_taskItems[i].ItemTaskText.text = LocalizationManager.GetTranslation ("StarBuilding/" +
                                                                                               m_itemMenuData[i]
                                                                                                   .LocationName + "_" +
                                                                                               m_itemMenuData[i]
                                                                                                   .PictureName + "_" +
                                                                                               m_itemMenuData[i]
                                                                                                   .ItemName);

                        // Progress is the current level over the maximum, for example 2/3 = 0.667.
                        // FillBar later animates from this same value.
                        m_taskItems[i].ProgressBarImage.fillAmount = (float)m_itemMenuData[i].CurrentUpgradeLevel /
                            m_itemMenuData[i].MaximalUpgradeLevel;

                        // Overlays 0 to 2 on the bar are set by maximum level 1, 2 or 3; any other
                        // maximum leaves them as they were.
                        switch (m_itemMenuData[i].MaximalUpgradeLevel) {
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

                        // A slot's star button is clickable only when the purple stars cover its
                        // upgrade price; OnBuyButtonClick checks the balance again anyway.
                        if (ApplicationContainer.Instance.StorylineController.GetVariable(ApplicationContainer.Instance.GlobalConst.PURPLE_STAR) >= m_itemMenuData[i].UpgradePrice) {
                            m_taskItems[i].ItemStarButton.interactable = true;
                            m_taskItems[i].TextStarButton.color = m_enabledColor;
                        } else {
                            m_taskItems[i].ItemStarButton.interactable = false;
                            m_taskItems[i].TextStarButton.color = m_disabledColor;
                        }
                    } else {
                        m_taskItems[i].gameObject.SetActive(false);
                    }
                }
            }

            // Unlike the quest mark, this is not cleared here; Initialize or OnTabButtonClick
            // clear the flag and fade the mark when the task tab is shown.
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue ("new_sbtask_opened", 0) == 1) {
                m_starbuildingExclamationMark.color = Vector4.one;
            } else {
                m_starbuildingExclamationMark.color = new Color (1f, 1f, 1f, 0f);
            }

            // Removes any tutorial panel still held in m_panelTutorial and clears the reference so
            // it is destroyed only once.
            ClosePanelTutorial();
        }

        public void OnDestroy() {
            UnInitEvents();
        }

        /// <summary>
        /// Hides all four slots, then reveals them one by one with 0.4 seconds after each, filling
        /// them the same way as InitializeStarbuilding. The wait runs even for empty slots, so the
        /// whole reveal always takes 1.6 seconds before onFinish.
        /// </summary>
        private IEnumerator AnimatedTaskDisplay(Action onFinish) {
            for (var i = 0; i < 4; i++) {
                m_taskItems[i].gameObject.SetActive(false);
            }

            for (var i = 0; i < 4; i++) {
                if (i < m_itemMenuData.Count) {
                    m_taskItems[i].gameObject.SetActive(true);
                    m_taskItems[i].ItemIcon.sprite = m_iconsSprites.Find(t => t.name == m_itemMenuData[i].PictureName);
                    m_taskItems[i].ItemTaskText.text = LocalizationManager.GetTranslation ("StarBuilding/" +
                                                                                           m_itemMenuData[i]
                                                                                               .LocationName + "_" +
                                                                                           m_itemMenuData[i]
                                                                                               .PictureName + "_" +
                                                                                           m_itemMenuData[i]
                                                                                               .ItemName);

                    m_taskItems[i].ProgressBarImage.fillAmount = (float)m_itemMenuData[i].CurrentUpgradeLevel /
                        m_itemMenuData[i].MaximalUpgradeLevel;

                    switch (m_itemMenuData[i].MaximalUpgradeLevel) {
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

                    if (ApplicationContainer.Instance.StorylineController.GetVariable(ApplicationContainer.Instance.GlobalConst.PURPLE_STAR) >= m_itemMenuData[i].UpgradePrice) {
                        m_taskItems[i].ItemStarButton.interactable = true;
                        m_taskItems[i].TextStarButton.color = m_enabledColor;
                    } else {
                        m_taskItems[i].ItemStarButton.interactable = false;
                        m_taskItems[i].TextStarButton.color = m_disabledColor;
                    }
                }

                yield return new WaitForSeconds(0.4f);
            }

            if (onFinish != null) {
                onFinish();
            }
        }

        /// <summary>
        /// Works only while the task tab is current. With enough purple stars it disables camera
        /// touch, plays a sound and records tutorial steps 15 or 22 when the tutorial controller is
        /// active. It then launches a star from the counter to the item and locks the buttons until
        /// FillBar finishes. Without enough stars it shows a tip instead.
        /// </summary>
        public void OnBuyButtonClick(int index) {
            if (m_currentTab == TaskWindowTab.Task) {
                if (ApplicationContainer.Instance.StorylineController.GetVariable(ApplicationContainer.Instance.GlobalConst.PURPLE_STAR) >= m_itemMenuData[index].UpgradePrice) {
                    ApplicationContainer.Instance.EventHolder.CameraTouchHandlerSetActive(false);
                    ApplicationContainer.Instance.AudioController.PlaySound ("starbuild/Star Buy");

                    // The first tutorial purchase records step 15 and returns item 0 to its
                    // parent; the next records step 22. After both, this does nothing.
                    if (ApplicationContainer.Instance.TutorialController.IsActive) {
                        if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 15)) {
                            m_taskItems[0].transform.parent = m_tasksItemsParent.transform;
                            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 15, 1);
                        } else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 22)) {
                            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 22, 1);
                        }
                    }

                    ApplicationContainer.Instance.EventHolder.OnCloseStep();
                    ClosePanelTutorial();
                    m_closeButton.interactable = true;

                    // The flight's finish callback starts FillBar, which then calls
                    // OnBarFillingFinish, so the window stays open until the bar has filled.
                    StarFlyController starFly =
                        Instantiate(m_purpleStarFlyObject, transform);
                    starFly.Initialize(null, m_purpleStarCounterObject.transform.position,
                        m_taskItems[index].StarEndPos.transform.position,
                        () => OnStarbuildingStarFlyFinish());
                    ApplicationContainer.Instance.EventHolder.UpdateStarCount();

                    // Read after UpdateStarCount so the counter shows the value that call leaves
                    // behind.
                    m_purpleStarCountText.text =
                        ApplicationContainer.Instance.StorylineController.GetVariable
                            (ApplicationContainer.Instance.GlobalConst.PURPLE_STAR).ToString();
                    m_buttonIndex = index;
                    // Disables the Button components themselves rather than making them
                    // non-interactable, so the buttons keep their look but ignore clicks during
                    // the flight and fill.
                    SetButtonsActivity(false);
                } else {
                    ApplicationContainer.Instance.UIController.ShowTips(LocalizationManager.GetTranslation ("UIWindows/insufficient_purple_star_messageBase"), null);
                }
            }
        }

        private void OnStarbuildingStarFlyFinish() {
            StartCoroutine (FillBar());
        }

        /// <summary>
        /// Unlocks the buttons, closes the window and scrolls to the bought item's location using
        /// the slot saved in m_buttonIndex, then opens star building.
        /// </summary>
        private void OnBarFillingFinish() {
            SetButtonsActivity(true);
            ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
            ApplicationContainer.Instance.EventHolder.OnScrollSBLocation(m_itemMenuData[m_buttonIndex].ItemIndex, m_itemMenuData[m_buttonIndex].UpgradePrice);
            ApplicationContainer.Instance.EventHolder.OnStarBuildingOpen();
            ApplicationContainer.Instance.EventHolder.OnActiveElementsForStarBuilding();
        }

        /// <summary>
        /// After half a second, the bar grows by one upgrade step over m_fillTime. Example: level 1
        /// of 3 with m_fillTime 1 starts at 0.333 and reaches 0.667 after one second. Another
        /// half-second pause follows before OnBarFillingFinish.
        /// </summary>
        private IEnumerator FillBar() {
            yield return new WaitForSeconds(0.5f);
            float startTime = Time.time;
            // The loop uses Time.time each frame, so the growth depends on elapsed time, not on
            // frame rate.
            while (startTime + m_fillTime > Time.time) {
                m_taskItems[m_buttonIndex].ProgressBarImage.fillAmount =
                    (float)m_itemMenuData[m_buttonIndex].CurrentUpgradeLevel /
                    m_itemMenuData[m_buttonIndex].MaximalUpgradeLevel
                    + (Time.time - startTime) / (m_fillTime * m_itemMenuData[m_buttonIndex].MaximalUpgradeLevel);
                yield return null;
            }
            yield return new WaitForSeconds(0.5f);
            OnBarFillingFinish();
        }

        /// <summary>
        /// The close button is locked together with the task buttons so the window can't be closed
        /// mid-animation.
        /// </summary>
        private void SetButtonsActivity(bool isActive) {
            foreach (StarBuildingItem item in m_taskItems) {
                item.ItemStarButton.enabled = isActive;
            }

            m_closeButton.enabled = isActive;
        }

        private void ClosePanelTutorial() {
            if (m_panelTutorial != null) {
                m_panelTutorial.ClosePanel();
                Destroy(m_panelTutorial.gameObject);
                m_panelTutorial = null;
            }
        }

        #region Quest

        /// <summary>
        /// If the only open quest is EndStub, the quest tab and play button are hidden and the
        /// journal is chosen. Otherwise open quests that have conditions and aren't Hidden fill the
        /// quest slots in order; spare slots are hidden, and quests beyond the slot count aren't
        /// shown.
        /// </summary>
        private void InitializeQuests() {
            if (ApplicationContainer.Instance.StorylineController.OpenedQuests.Count == 1 && ApplicationContainer.Instance.StorylineController.OpenedQuests[0].QuestID == "EndStub") {
                m_currentTab = TaskWindowTab.Journal;
                m_questTab.gameObject.SetActive(false);
                m_playButton.gameObject.SetActive(false);

                return;
            }

            var quests = ApplicationContainer.Instance.StorylineController.OpenedQuests.FindAll
                (x => x.Conditions.Count > 0 && x.Type != QuestType.Hidden);

            for (var i = 0; i < m_questItems.Count; i++) {
                if (i < quests.Count) {
                    m_questItems[i].gameObject.SetActive(true);
                    m_questItems[i].Initialize(quests[i], OnQuestClick);
                } else {
                    m_questItems[i].gameObject.SetActive(false);
                }
            }

            // The mark is shown opaque while the new-quest flag is 1; Initialize or
            // OnTabButtonClick later clear the flag and fade it.
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue("new_quest_opened", 0) == 1) {
                m_questExclamationMark.color = Vector4.one;
            } else {
                m_questExclamationMark.color = new Color(1f, 1f, 1f, 0f);
            }
        }

        /// <summary>
        /// Ignored unless the quest tab is current and no flight is running. A quest that costs
        /// stars first flies a gold star to the item and then tries to complete the quest; a free
        /// quest tries at once. The window closes in both cases, whether or not completion
        /// succeeded.
        /// </summary>
        private void OnQuestClick(QuestTabItem questItem, int starCount) {
            if (m_currentTab == TaskWindowTab.Quest && !m_animationInProgress) {
                if (starCount > 0) {
                    ApplicationContainer.Instance.AudioController.PlaySound ("starbuild/Star Buy");
                    m_animationInProgress = true;

                    StarFlyController starFly = Instantiate(m_goldStarFlyObject, transform);
                    starFly.Initialize(null, m_goldStarCounterObject.transform.position, questItem.StarEndPos,
                        () => {
                            m_animationInProgress = false;

                            if (ApplicationContainer.Instance.StorylineController.TryToCompleteQuest(
                                questItem.QuestID)) {
                            }

                            OnCloseButtonClick();
                        });
                    ApplicationContainer.Instance.EventHolder.UpdateStarCount();

                    // The counter is shown already reduced by the quest's cost, for example 5 gold
                    // with a cost of 3 shows 2, because completion only happens when the flight
                    // lands.
                    m_goldStarCountText.text = (ApplicationContainer.Instance.StorylineController.GetVariable(
                                                   ApplicationContainer.Instance.GlobalConst.GOLD_STAR) - starCount)
                        .ToString();
                } else {
                    if (ApplicationContainer.Instance.StorylineController.TryToCompleteQuest(questItem.QuestID)) {
                    }

                    OnCloseButtonClick();
                }
            }
        }

        #endregion

        #region Journal

        /// <summary>
        /// Builds one page per storyline variable whose key contains novel, translated from
        /// Book/&lt;key&gt; and framed by centered dots. The book opens at the last page on sheet
        /// A. With no pages the journal tab is hidden and both turn buttons disabled.
        /// </summary>
        private void InitializeJournal() {
            m_pages = new List<string>();
            foreach (string v in ApplicationContainer.Instance.StorylineController.Variables.Keys) {
                if (v.Contains ("novel")) {
                    m_pages.Add (string.Format ("<align=\"center\">. . .</align = \"center\">\n\r{0}\n\r<align=\"center\">. . .</align=\"center\">",
                        LocalizationManager.GetTranslation ("Book/" + v)));
                }
            }

            if (m_pages.Count > 0) {
                m_journalTab.gameObject.SetActive(true);

                // Example: three pages open at index 2, shown as page 3; SwitchPageButtons then
                // disables next and enables previous.
                m_bookPage = m_pages.Count - 1;
                m_bookTextPageA.text = m_pages[m_bookPage];
                m_bookPageNumberA.text = (m_bookPage + 1).ToString();

                SwitchPageButtons();
            } else {
                m_journalTab.gameObject.SetActive(false);

                m_bookTextPageA.text = string.Empty;
                m_bookPageNumberA.text = "1";

                m_bookTextPageB.text = string.Empty;

                m_nextPageButton.interactable = false;
                m_prevPageButton.interactable = false;
            }

            // Runs whether or not there are pages, so both sheets are sized before any flip.
            SetTextFontSize();
        }

        /// <summary>
        /// Caps the text size at screen height over 23.47826; a 1080-pixel screen gives 1080 /
        /// 23.47826 = 46.
        /// </summary>
        private void SetTextFontSize() {
            var fontSize = Screen.height / m_novelFontSizeProportion;

            m_bookTextPageA.fontSizeMax = fontSize;
            m_bookTextPageB.fontSizeMax = fontSize;
        }

        /// <summary>
        /// No bounds check here: SwitchPageButtons keeps next and previous disabled at the ends,
        /// and SwapPage disables both during a flip.
        /// </summary>
        public void OnNextPageClick() {
            m_bookPage++;
            SwapPage();
        }

        public void OnPrevPageClick() {
            m_bookPage--;
            SwapPage();
        }

        /// <summary>
        /// The two sheets take turns: the new text goes on the sheet not shown last, which then
        /// slides down and back up in front. Because this uses OpenTabAnimation, tab switching is
        /// also blocked until the flip ends.
        /// </summary>
        private void SwapPage() {
            m_pageA = !m_pageA;

            m_nextPageButton.interactable = false;
            m_prevPageButton.interactable = false;

            if (m_pageA) {
                m_bookTextPageA.text = m_pages[m_bookPage];
                m_bookPageNumberA.text = (m_bookPage + 1).ToString();
                OpenTabAnimation (m_pageATransform, SetButtonsOnTop);
            } else {
                m_bookTextPageB.text = m_pages[m_bookPage];
                m_bookPageNumberB.text = (m_bookPage + 1).ToString();
                OpenTabAnimation (m_pageBTransform, SetButtonsOnTop);
            }
        }

        /// <summary>
        /// Runs after the flip, putting the turn buttons in front of the sheet that just moved
        /// forward, then enabling them again for the new page.
        /// </summary>
        private void SetButtonsOnTop() {
            m_nextPageButton.transform.SetAsLastSibling();
            m_prevPageButton.transform.SetAsLastSibling();
            SwitchPageButtons();
        }

        /// <summary>
        /// Next is disabled on the last page and previous on the first; with a single page both are
        /// disabled.
        /// </summary>
        private void SwitchPageButtons() {
            if (m_bookPage >= m_pages.Count - 1) {
                m_nextPageButton.interactable = false;
            } else {
                m_nextPageButton.interactable = true;
            }

            if (m_bookPage <= 0) {
                m_prevPageButton.interactable = false;
            } else {
                m_prevPageButton.interactable = true;
            }
        }

        #endregion
    }
}
