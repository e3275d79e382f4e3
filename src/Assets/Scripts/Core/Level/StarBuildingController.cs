/*
 * Drives the star-building screen: two switchable locations whose items are upgraded by spending
 * purple stars. Initialize must run first; it subscribes handlers to the shared event holder and
 * builds lookup tables from the saved models, after which the class runs on events. An upgrade
 * flows from AutoScroll, which records the item's current level and moves the camera to its next
 * stage, into UpgradeStarBuildingItem. That method saves the level, charges stars, may grant
 * puzzles and mark the chapter complete, then hands control back through ActivateControls or
 * OnFinishUpgrade. GetMenuData lists up to four upgradeable items of the current chapter, gated by
 * blockers, and chapter state is kept as comma-separated strings in game state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core.Storyline;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.StarBuilding;
using Assets.Scripts.System.Tools;
using I2.Loc;
using UnityEngine;

namespace Assets.Scripts.Core.Level
{
    /// <summary>
    /// Has no Unity lifecycle methods, so nothing happens until Initialize is called.
    /// </summary>
    public class StarBuildingController : MonoBehaviour
    {
        /// <summary>
        /// Location root objects, indexed by m_openedLocation; OpenLocation shows one and
        /// CloseLocations hides them all.
        /// </summary>
        [SerializeField]
        private List<GameObject> m_locations;
        /// <summary>
        /// Scene items of the first location. Index i here must be the same item as index i in that
        /// location's model list, because UpdateItems, UpgradeStarBuildingItem and AutoScroll index
        /// both lists with one number.
        /// </summary>
        [SerializeField]
        private List<StarBuildingItem> m_location_1;
        [SerializeField]
        private List<StarBuildingItem> m_location_2;
        /// <summary>
        /// Entries 0 and 1 key both the item lists and the saved models and progress, so they must
        /// match the model dictionary's keys.
        /// </summary>
        [SerializeField]
        private List<string> m_locationNames;
        /// <summary>
        /// Only the first entry is used, hidden once the PushSymbols quest is complete.
        /// </summary>
        [SerializeField]
        private List<GameObject> m_objectsToOff;
        /// <summary>
        /// Shown with whichever location is open and hidden by CloseLocations.
        /// </summary>
        [SerializeField]
        private GameObject m_pinsHolder;

        /// <summary>
        /// Initialize registers the second location's items through this property, so a list
        /// assigned here before Initialize is the one used.
        /// </summary>
        public List<StarBuildingItem> Location_2
        {
            get{ return m_location_2; }
            set{ m_location_2 = value; }
        }

        /// <summary>
        /// Index of the open location, 0 or 1; it selects from m_locations and m_locationNames and
        /// is kept between openings.
        /// </summary>
        private int m_openedLocation;
        /// <summary>
        /// Written by UpgradeStarBuildingItem and read later by OnFinishUpgrade when the upgrade
        /// animation completes.
        /// </summary>
        private int m_currentPuzzleReward;
        /// <summary>
        /// Separators for the stored chapter list; with RemoveEmptyEntries, "1, 2" splits into "1"
        /// and "2".
        /// </summary>
        private char[] m_charSeparators = new char[]{',', ' '};
        private StarBuildingProgress m_starBuildingProgress;
        /// <summary>
        /// Models per location name, taken from the progress object in Initialize.
        /// </summary>
        private Dictionary<string, List<StarBuildingModel>> m_starBuildingModels;
        private Dictionary<string, List<StarBuildingItem>> m_itemsDictionary;
        /// <summary>
        /// Per location, maps each item name to its index in the model list, so blocker and
        /// deactivate names can be turned into indexes.
        /// </summary>
        private Dictionary<string, Dictionary<string, int>> m_blockersDictionary;
        /// <summary>
        /// Horizontal scroll limits set in OpenCurrentLocation, where the left one is made the
        /// negative of the right one.
        /// </summary>
        private float m_rightBorder;
        private float m_leftBorder;
        /// <summary>
        /// Keeps the ScrollMove coroutine looping while true; clearing it elsewhere stops the move
        /// without its completion callback.
        /// </summary>
        private bool m_isMouseOver;
        /// <summary>
        /// Item level captured by AutoScroll just before the camera move; UpgradeStarBuildingItem
        /// saves this plus one, so the two must run in that order.
        /// </summary>
        private int m_itemProgress;

        public void Initialize()
        {
            // Kept across scene loads; the null check below makes repeated calls subscribe the
            // handlers only once.
            DontDestroyOnLoad(gameObject);
            if (m_itemsDictionary == null)
            {
                InitEvents();
                m_starBuildingProgress = new StarBuildingProgress();
                m_starBuildingModels = m_starBuildingProgress.StarBuildingModels;
                m_itemsDictionary = new Dictionary<string, List<StarBuildingItem>>();
                // Item lists are keyed by the first two names only.
                m_itemsDictionary.Add(m_locationNames[0], m_location_1);
                m_itemsDictionary.Add(m_locationNames[1], Location_2);

                // Built from every storyline in the models, not only the two locations.
                // Dictionary.Add throws if two items of one location share a name.
                m_blockersDictionary = new Dictionary<string, Dictionary<string, int>>();
                foreach (KeyValuePair<string, List<StarBuildingModel>> storyline in m_starBuildingModels)
                {
                    var locationDictionary = new Dictionary<string, int>();

                    for (var i = 0; i < storyline.Value.Count; i++)
                    {
                        // Example: items A then B give A to 0 and B to 1.
                        locationDictionary.Add(storyline.Value[i].ItemName, i);
                    }

                    m_blockersDictionary.Add(storyline.Key, locationDictionary);
                }
            }
        }

        private void InitEvents()
        {
            ApplicationContainer.Instance.EventHolder.OnExitToMapEvent += CloseLocations;
            ApplicationContainer.Instance.EventHolder.OnDeactiveMapHubControllerEvent += CloseLocations;
            ApplicationContainer.Instance.EventHolder.OnStarBuildingOpenEvent += OpenCurrentLocation;
            ApplicationContainer.Instance.EventHolder.OnChangeStarBuildingLocationEvent += OpenNextLocation;
            ApplicationContainer.Instance.EventHolder.OnScrollSBLocationEvent += AutoScroll;
            ApplicationContainer.Instance.EventHolder.OnShowSBTutorialEvent += ShowTutorial;
            ApplicationContainer.Instance.EventHolder.OnFinishUpgradeEvent += OnFinishUpgrade;
            ApplicationContainer.Instance.EventHolder.OnSetStarbuildingQueueChaptersEvent += SetStarbuildingQueueChapters;
        }

        /// <summary>
        /// Pushes saved progress to every scene item of a location and puts each item named as
        /// another's DeactivateName into its deactivated state. Deactivate names come from the open
        /// location's models, so callers pass the open location's name, as OpenLocation does.
        /// </summary>
        private void UpdateItems(string locationName)
        {
            for (var i = 0; i < m_itemsDictionary[locationName].Count; i ++)
            {
                m_itemsDictionary[locationName][i].SetProgress(m_starBuildingProgress.GetItemProgress(locationName, 
                                                                                                      m_itemsDictionary[locationName][i].ItemName));
                var deactivateName = m_starBuildingModels[m_locationNames[m_openedLocation]][i].DeactivateName;
                // Empty means the item removes nothing; otherwise the name is turned into an index
                // in the same location.
                if (deactivateName != string.Empty)
                {
                    m_itemsDictionary[locationName][m_blockersDictionary[locationName][deactivateName]]
                        .SetDeactivateProgress();

                }
            }
        }

        /// <summary>
        /// Entered from AutoScroll's camera callback, after m_itemProgress holds the level before
        /// this upgrade.
        /// </summary>
        private void UpgradeStarBuildingItem(int itemIndex, int upgradePrice)
        {
            // Example: level 1 before the upgrade saves level 2.
            m_starBuildingProgress.SaveItemProgress(m_locationNames[m_openedLocation],
                                                    m_starBuildingModels[m_locationNames[m_openedLocation]][itemIndex].ItemName,
                                                    m_itemProgress + 1);

            m_currentPuzzleReward = m_starBuildingModels[m_locationNames[m_openedLocation]][itemIndex].PuzzlesForLevelUp;
            int chapterId = m_starBuildingModels[m_locationNames[m_openedLocation]][itemIndex].ActivationChapter;

            // Runs after the save, so the item just upgraded counts toward the chapter being
            // complete.
            if (CheckChapterForComplete(chapterId))
            {
                ApplicationContainer.Instance.EventHolder.OnSetStarbuildingQueueChapters(chapterId);
            }
            // Charges the price by decreasing the purple star variable through the storyline
            // action system.
            ApplicationContainer.Instance.StorylineController.ExecuteAction(new StoryAction(StoryActionType.DecreaseVariable,
                                                                                            ApplicationContainer.Instance.GlobalConst.PURPLE_STAR,
                                                                                            upgradePrice.ToString()));

            // Controls stay off until the item's upgrade finishes and one of the callbacks turns
            // them back on.
            ApplicationContainer.Instance.EventHolder.OnSetActiveStarBuildingControls(false);
            ApplicationContainer.Instance.EventHolder.UpdateStarCount();

            // True when the new level, m_itemProgress + 1, reaches StarsForLevelUp.Count: with
            // three levels and m_itemProgress 2 the item is finished. Puzzles are granted only
            // then, and only for a positive reward.
            if (m_itemProgress >= m_starBuildingModels[m_locationNames[m_openedLocation]][itemIndex].StarsForLevelUp.Count - 1 
                && m_currentPuzzleReward > 0)
            {
                // The puzzles go to the item's own activation chapter, which may already be marked
                // complete above. The key is PUZZLES, an underscore and that chapter number, so
                // chapter 3 gives PUZZLES_3.
                var currentPuzzleCount = ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue(
                                                                                ApplicationContainer.Instance.GlobalConst.PUZZLES + "_" + chapterId, 0);

                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(
                                            ApplicationContainer.Instance.GlobalConst.PUZZLES + "_" + chapterId,
                                            currentPuzzleCount + m_currentPuzzleReward);
                // OnFinishUpgrade reads m_currentPuzzleReward when called back, so the reward is
                // set above before this call.
                m_itemsDictionary[m_locationNames[m_openedLocation]][itemIndex].UpgradeItem(m_itemProgress, 
                                                                                            OnFinishUpgrade);
            }
            else
            {
                m_itemsDictionary[m_locationNames[m_openedLocation]][itemIndex].UpgradeItem(m_itemProgress, 
                                                                                         ActivateControls);
            }
            string deactivateName = m_starBuildingModels[m_locationNames[m_openedLocation]][itemIndex].DeactivateName;
            // The named item is deactivated only from the second upgrade onward, when the level
            // before this upgrade is above zero.
            if (deactivateName != string.Empty && m_itemProgress > 0)
            {
                m_itemsDictionary[m_locationNames[m_openedLocation]][m_blockersDictionary[m_locationNames[m_openedLocation]][deactivateName]]
                    .DeactivateItem();

            }
        }

        /// <summary>
        /// Completion callback for a finished building with a puzzle reward. It also raises the
        /// "new_sbtask_opened" flag, shows the puzzles won and then does the same as
        /// ActivateControls.
        /// </summary>
        private void OnFinishUpgrade()
        {
            // Reached from a finished item with a puzzle reward or from OnFinishUpgradeEvent, to
            // which this method is also subscribed.
            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState("new_sbtask_opened", 1);
            ApplicationContainer.Instance.EventHolder.OnShowPuzzleWindow(m_currentPuzzleReward);

            // The star menu's Task tab opens only once the tutorial step 200 key exists in game
            // state.
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                                            ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 200))
            {
                ApplicationContainer.Instance.EventHolder.OnShowStarMenuWindow(TaskWindowTab.Task, false);
            }
            ApplicationContainer.Instance.EventHolder.CameraTouchHandlerSetActive(true);
            ApplicationContainer.Instance.EventHolder.OnSetActiveStarBuildingControls(true);
        }

        /// <summary>
        /// Completion callback for ordinary upgrades; the same ending as OnFinishUpgrade without
        /// the flag or puzzle window.
        /// </summary>
        private void ActivateControls()
        {
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                                            ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 200))
            {
                ApplicationContainer.Instance.EventHolder.OnShowStarMenuWindow(TaskWindowTab.Task, false);
            }
            ApplicationContainer.Instance.EventHolder.CameraTouchHandlerSetActive(true);
            ApplicationContainer.Instance.EventHolder.OnSetActiveStarBuildingControls(true);
        }

        /// <summary>
        /// Handler for OnStarBuildingOpenEvent: sets scroll limits and picks the location before
        /// opening it.
        /// </summary>
        private void OpenCurrentLocation()
        {
            ApplicationContainer.Instance.AudioController
                .PlaySelectedRandomMusic(new List<string>() { "HUB_Map_1", "HUB_Map_2", "HUB_Map_3" });
       
            // Above 2.16 both scroll buttons are hidden and the borders are not recalculated, so
            // they keep whatever values they already hold.
            if (ApplicationContainer.Instance.AspectRatio > 2.16f)
            {
                ApplicationContainer.Instance.EventHolder.OnSetActivateButton(-1, false);
                ApplicationContainer.Instance.EventHolder.OnSetActivateButton(1, false);
            }
            else
            {
                // Example: at 16:9, about 1.778, 3.97 × 1.778 ≈ 7.06, so the right border is about
                // 2.54 and the left about −2.54; at 2.0 it is 1.66.
                m_rightBorder = Mathf.Abs(9.6f - 3.97f * ApplicationContainer.Instance.AspectRatio);
                m_leftBorder = 0;
                m_leftBorder -= m_rightBorder;
            }
            // Once the sblocation_2 key exists, an open from location 0 moves to 1 and location 1
            // stays selected; without the key location 0 is forced.
            if (m_openedLocation == 0 
                && ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("sblocation_2"))
            {
                m_openedLocation = 1;
            }
            else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.
                     HasKey("sblocation_2"))
            {
                m_openedLocation = 0;
            }
            OpenLocation(m_openedLocation);

            // When the quest is complete, index 0 is read, so the list needs at least one element.
            if (ApplicationContainer.Instance.StorylineController.GetQuestStatus("PushSymbols") == QuestStatus.Completed &&
                m_objectsToOff[0] !=null)
            {
                m_objectsToOff[0].SetActive(false);
            }
        }

        /// <summary>
        /// The item refresh uses m_openedLocation rather than locationNumber; both callers pass
        /// m_openedLocation, so the two agree.
        /// </summary>
        private void OpenLocation(int locationNumber)
        {
            // Everything is hidden first so only the requested location is active.
            CloseLocations();
            UpdateItems(m_locationNames[m_openedLocation]);
            m_locations[locationNumber].SetActive(true);
            m_pinsHolder.SetActive(true);
            // The menu is hidden at location 0 once tutorial step 31 is recorded and at location 1
            // when no item can be upgraded; otherwise it is shown.
            if (m_openedLocation == 0 && ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 31))
            {
                ApplicationContainer.Instance.EventHolder.OnSetActiveToStarBuildingMenu(false);
            }
            else if(m_openedLocation == 1 && ApplicationContainer.Instance.StarBuildingController.GetMenuData().Count == 0)
            {
                ApplicationContainer.Instance.EventHolder.OnSetActiveToStarBuildingMenu(false);
            }
            else
            {
                ApplicationContainer.Instance.EventHolder.OnSetActiveToStarBuildingMenu(true);
            }
        }

        /// <summary>
        /// Handler for OnChangeStarBuildingLocationEvent. With two locations, 1 becomes 2, which
        /// wraps to 0.
        /// </summary>
        private void OpenNextLocation()
        {
            m_openedLocation ++;
            if (m_openedLocation >= m_locations.Count)
            {
                m_openedLocation = 0;
            }
            OpenLocation(m_openedLocation);
        }

        /// <summary>
        /// Also subscribed to the exit-to-map and map hub deactivation events.
        /// </summary>
        private void CloseLocations()
        {
            m_pinsHolder.SetActive(false);
            foreach (GameObject location in m_locations)
            {
                location.SetActive(false);
            }
        }

        /// <summary>
        /// May switch m_openedLocation to 1 as a side effect, returns null while location 0 is
        /// open, and otherwise returns a list that can be empty.
        /// </summary>
        public List<StarBuildingItemMenuData> GetMenuData()
        {
            int menuItemCount = 0;
            var stuffData = new List<StarBuildingItemMenuData>();

            if (m_openedLocation == 0 && ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("sblocation_2"))
            {
                m_openedLocation = 1;
            }

            // Only items whose ActivationChapter equals this chapter are offered.
            int chapterForActivation = GetCurrentSBChapter();

            if (m_openedLocation == 0)
            {
                return null;
            }

            for (var i = 0; i < m_starBuildingModels[m_locationNames[m_openedLocation]].Count; i++)
            {
                                            
                var currentProgress  = m_starBuildingProgress.GetItemProgress(m_locationNames[m_openedLocation],
                                                                              m_starBuildingModels[m_locationNames[m_openedLocation]][i].ItemName);

                var maximalProgress = m_starBuildingModels[m_locationNames[m_openedLocation]][i].StarsForLevelUp.Count;
                string blocker = m_starBuildingModels[m_locationNames[m_openedLocation]][i].BlockerName;
                
                bool hasBlocker = blocker != string.Empty;
     
                
                // An item qualifies when it still has levels left and belongs to the current
                // chapter.
                if (currentProgress < maximalProgress && m_starBuildingModels[m_locationNames[m_openedLocation]][i].ActivationChapter == chapterForActivation)
                {
                    // With a blocker, the item appears only after the blocker item reaches its
                    // full level count; the blocker's index comes from m_blockersDictionary.
                    if (!hasBlocker || hasBlocker && 
                        m_starBuildingProgress.GetItemProgress(m_locationNames[m_openedLocation], blocker)
                                                              >= m_starBuildingModels[m_locationNames[m_openedLocation]][m_blockersDictionary[m_locationNames[m_openedLocation]][blocker]].StarsForLevelUp.Count)
                    {
                        var data = new StarBuildingItemMenuData();
                        data.ItemName = m_starBuildingModels[m_locationNames[m_openedLocation]][i].ItemName;
                        data.LocationName = m_starBuildingModels[m_locationNames[m_openedLocation]][i].LocationName;
                        data.PictureName = m_starBuildingModels[m_locationNames[m_openedLocation]][i].IconName;
                        data.ItemIndex = i;
                        data.CurrentUpgradeLevel = m_starBuildingProgress.GetItemProgress(m_locationNames[m_openedLocation],
                                                                                          m_starBuildingModels[m_locationNames[m_openedLocation]][i].ItemName);
                        data.MaximalUpgradeLevel = maximalProgress;
                        // Price of the next level: an item at level 0 costs StarsForLevelUp[0].
                        // currentProgress is below the count here, so the index is in range.
                        data.UpgradePrice = m_starBuildingModels[m_locationNames[m_openedLocation]][i].StarsForLevelUp[currentProgress];
                        stuffData.Add(data);
                        menuItemCount++;
                    }
                }

                // Checked after every model, so the list stops at four entries even when more
                // items qualify.
                if (menuItemCount >= 4)
                {
                    break;
                }
            }

            return stuffData;
        }

        /// <summary>
        /// Handler for OnShowSBTutorialEvent. Shows at most one step per call, the first of 14, 18,
        /// 21, 23, 30, 31 whose condition holds, and nothing when none hold; a step counts as seen
        /// when its TUTORIAL_STEP_NUMBER key exists.
        /// </summary>
        private void ShowTutorial()
        {
            Debug.Log("showtutorial");
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                                                ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 14))
            {
                // Only step 14 is delayed: controls go off now and the step shows when the Timer
                // added here, initialized with 2, calls back.
                var timer = gameObject.AddComponent<Timer>();
                ApplicationContainer.Instance.EventHolder.OnSetActiveStarBuildingControls(false);
                timer.Init(2, () =>
                {                    
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(new TutorialData()
                    {
                        objects = null,
                        Indexes = null,
                        Texts = new List<string>()
                        {
                            LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 14))
                        },
                        Z = 200,
                        Step = 14,
                        IsArrow = true
                    });
                });
            }
            else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                                                 ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 18))
            {
                Debug.Log("show 18");
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(new TutorialData()
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string>()
                    {
                        LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 18))
                    },
                    Z = 200,
                    Step = 18,
                    IsArrow = true
                });
            }
            else if (ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() == 2 &&
                     !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                                                 ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 21))
            {
                Debug.Log("show 21");
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(new TutorialData()
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string>()
                    {
                        LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 21))
                    },
                    Z = 200,
                    Step = 21,
                    IsArrow = true
                });
            }
            else if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                                                    ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 17) &&
                     !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                                                 ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 23))
            {
                Debug.Log("show 23");
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(new TutorialData()
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string>()
                    {
                        LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 23))
                    },
                    Z = 200,
                    Step = 23,
                    IsArrow = true
                });
            }
            else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                                                 ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 30))
            {
                Debug.Log("show 30");
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(new TutorialData()
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string>()
                    {
                        LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 30))
                    },
                    Z = 200,
                    Step = 30,
                    IsArrow = true
                });
            }
            else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                                                 ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 31))
            {
                Debug.Log("show 31");
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(new TutorialData()
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string>()
                    {
                        LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 31))
                    },
                    Z = 200,
                    Step = 31,
                    IsArrow = true
                });
            }
        }

        /// <summary>
        /// Handler for OnScrollSBLocationEvent. Example: an item at level 0 moves the camera to its
        /// ProgressItems[1], then upgrades; ProgressItems needs an entry at level + 1.
        /// </summary>
        private void AutoScroll(int itemIndex, int upgradePrice)
        {
            m_itemProgress = m_starBuildingProgress.GetItemProgress(m_locationNames[m_openedLocation],
                                                                    m_starBuildingModels[m_locationNames[m_openedLocation]][itemIndex].ItemName);
            var endScroll = m_itemsDictionary[m_locationNames[m_openedLocation]][itemIndex].ProgressItems[m_itemProgress + 1];

            // The upgrade runs only in the CameraMoveTo callback, after m_itemProgress has been
            // stored above.
            ApplicationContainer.Instance.EventHolder.CameraMoveTo(endScroll.transform.position, 1, () => { UpgradeStarBuildingItem(itemIndex,
                                                                                                                                    upgradePrice); });
        }

        /// <summary>
        /// Moves the open location's root horizontally within the borders. coef picks the edge:
        /// positive goes to m_leftBorder, negative to m_rightBorder, zero to 0.
        /// </summary>
        private void ScrollStarBuildingLocation(float coef = 0, SpriteRendererGroup endScroll = null, Action OnFinish = null)
        {
            ApplicationContainer.Instance.EventHolder.OnSetActivateButton(-1, true);
            ApplicationContainer.Instance.EventHolder.OnSetActivateButton(1, true);
            GameObject tempLocation = null;

            // tempLocation stays null for any other index.
            if (m_openedLocation == 0)
            {
                tempLocation = m_locations[0];                
            }
            else if (m_openedLocation == 1)
            {
                tempLocation = m_locations[1];                
            }

            float border = 0;
            if (coef > 0)
            {
                border = m_leftBorder;
            }
            else if(coef < 0)
            {
                border = m_rightBorder;
            }
            var endPosition = new Vector3(border, tempLocation.transform.localPosition.y, tempLocation.transform.localPosition.z);

            // Centres the target by moving the location to the negative of its world x, clamped to
            // the borders; a target at x −4 with right border 2.54 gives 4, clamped to 2.54.
            if (endScroll != null && endScroll.IsNeedToScroll)
            {
                float tempPos = endScroll.transform.position.x * -1;

                if (tempPos > 0 && tempPos > m_rightBorder)
                {
                    tempPos = m_rightBorder;
                }
                else if (tempPos < 0 && tempPos < m_leftBorder)
                {
                    tempPos = m_leftBorder;
                }

                endPosition = new Vector3(tempPos, tempLocation.transform.localPosition.y, tempLocation.transform.localPosition.z);
                // Starts the coroutine loop and disables controls during the move.
                m_isMouseOver = true;
                ApplicationContainer.Instance.EventHolder.OnSetActiveStarBuildingControls(false);
            }
            else if(endScroll != null && !endScroll.IsNeedToScroll && OnFinish != null && tempLocation.activeSelf)
            {
                // When the target needs no scroll, OnFinish runs at once if the location is
                // active.
                OnFinish();
            }

            // ScrollMove only steps while m_isMouseOver is true, so without a scrolling target the
            // move runs only if the flag was already set.
            StartCoroutine(ScrollMove(endPosition, tempLocation, () =>
            {
                float current = tempLocation.transform.localPosition.x;
                // Disables the button for the edge reached: 1 at or past the left border, −1 at or
                // past the right, otherwise 0.
                ApplicationContainer.Instance.EventHolder.OnSetActivateButton(current <= m_leftBorder ? 1 : current >= m_rightBorder ? -1 : 0, false);
                // Snaps to the exact end position after the move.
                tempLocation.transform.localPosition = endPosition;
                if (OnFinish != null)
                {
                    m_isMouseOver = false;
                    if (tempLocation.activeSelf)
                    {
                        OnFinish();
                    }
                }
            }));
        }

        /// <summary>
        /// Steps tempGo toward endPos at 7 units per second each frame; onFinish runs once on
        /// arrival, and the loop ends at the next check because the flag is cleared.
        /// </summary>
        private IEnumerator ScrollMove(Vector3 endPos, GameObject tempGo, Action onFinish)
        {
            while (m_isMouseOver)
            {
                tempGo.transform.localPosition = Vector3.MoveTowards(tempGo.transform.localPosition, endPos, Time.deltaTime * 7);
                if (tempGo.transform.localPosition == endPos)
                {
                    m_isMouseOver = false;
                    if(onFinish != null)
                    {
                        onFinish();
                    }
                }
                yield return null;
            }
        }

        /// <summary>
        /// Handler for OnSetStarbuildingQueueChaptersEvent, raised by UpgradeStarBuildingItem.
        /// "1,2" with 3 becomes "1,2,3", and an empty value becomes "3"; an id already present is
        /// appended again.
        /// </summary>
        private void SetStarbuildingQueueChapters(int chapterId)
        {
            string completeChapterList = ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateStringValue(
                                            ApplicationContainer.Instance.GlobalConst.STARBUILDING_COMPLETE_CHAPTERS);
            if (!string.IsNullOrEmpty(completeChapterList))
            {
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(
                                                ApplicationContainer.Instance.GlobalConst.STARBUILDING_COMPLETE_CHAPTERS,
                                                completeChapterList + ',' +  chapterId);
            }
            else
            {
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(
                                                ApplicationContainer.Instance.GlobalConst.STARBUILDING_COMPLETE_CHAPTERS,
                                                chapterId.ToString());
            }
        }

        /// <summary>
        /// Returns the first chapter of STARBUILDING_CHAPTER_LIST not found in the completed list,
        /// or 1 when the list is empty or every entry is found. Example: list "1, 2, 3" and
        /// completed "1,2" give 3.
        /// </summary>
        private int GetCurrentSBChapter()
        {
            var currentChapter = 1;
            var chapterList = ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateStringValue(
                                                             ApplicationContainer.Instance.GlobalConst.STARBUILDING_CHAPTER_LIST);
            var completedList = ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateStringValue(
                                                             ApplicationContainer.Instance.GlobalConst.STARBUILDING_COMPLETE_CHAPTERS);;

            if (!string.IsNullOrEmpty(chapterList))
            {
                    var chapterListArray = chapterList.Split(m_charSeparators, StringSplitOptions.RemoveEmptyEntries);

                    foreach (string el in chapterListArray)
                    {
                        // A substring test on the whole completed string, not a comparison of
                        // separate entries.
                        if (!completedList.Contains(el))
                        {
                            // int.Parse throws if an entry is not a whole number.
                            currentChapter = int.Parse(el);
                            break;
                        }
                    }
            }
            return currentChapter;
        }

        /// <summary>
        /// True when every item of the open location with this ActivationChapter has reached its
        /// StarsForLevelUp.Count; a chapter with no items there counts as complete.
        /// </summary>
        private bool CheckChapterForComplete(int chapterID)
        {
            var success = true;
            var currentProgress = 0;
            var maximalProgress = 0;

            foreach (StarBuildingModel item in m_starBuildingModels[m_locationNames[m_openedLocation]])
            {
                if (item.ActivationChapter == chapterID)
                {
                    currentProgress = m_starBuildingProgress.GetItemProgress(m_locationNames[m_openedLocation],
                                                                             item.ItemName);
                    maximalProgress = item.StarsForLevelUp.Count;

                    if (currentProgress < maximalProgress)
                    {
                        success = false;
                        break;
                    }
                }
            }

            return success;
        }
    }
}
