/*
 * Runs the story flow. It reads a storyline of nodes from XML and restores the current chapter,
 * the passed chapters and the integer story variables from the game state, then loads the quest
 * chain for the current chapter. Changing chapter (SelectVariant, SetChapter) saves the new
 * chapter, adds it to the path, reloads the quests and runs the node's actions. ExecuteAction
 * changes variables, map pins and quests and, except for the tool preview case, writes all
 * variables back. Dialogs run through VIDE_Data.VD: ShowDialog starts one, ShowNext and
 * SkipToAction advance it, and OnDialogEnd decides what follows, which may be a minigame or
 * examination waiting in m_currentMinigame.
 */
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using I2.Loc;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Random = System.Random;

namespace Assets.Scripts.Core.Storyline
{
    /// <summary>
    /// A MonoBehaviour kept across scene loads that reacts to EventHolder events. Lasting state is
    /// kept in ApplicationContainer.Instance.DataBaseHolder.GameState under keys built from
    /// GlobalConst formats. The fields here are in-memory copies of that state, rebuilt by
    /// LoadData.
    /// </summary>
    public class StorylineController : MonoBehaviour
    {
        /// <summary>
        /// Key into m_storyline. LoadStoryline, SelectVariant and SetChapter set it, and each of
        /// them also stores it under CURRENT_CHAPTER.
        /// </summary>
        private string m_currentChapterId;
        /// <summary>
        /// Storyline nodes by ID. The file is read once, because LoadStoryline only reads it while
        /// this is null; a profile change reloads position and flags but keeps these nodes.
        /// </summary>
        private Dictionary<string, StoryNode> m_storyline;
		/// <summary>
		/// Story variables by name. GetVariable reads a missing name as 0. The values are saved as
		/// a count plus name/value pairs indexed from 0.
		/// </summary>
		private Dictionary<string, int> m_dynamicVariables;

        /// <summary>
        /// Quests of the current chapter by ID. ReadQuestData replaces this whenever the chapter
        /// changes or data is reloaded.
        /// </summary>
        private Dictionary<string, IQuest> m_questChain;
        /// <summary>
        /// Quests that are open now. OpenQuest(IQuest) adds to it and CompleteQuest removes from
        /// it.
        /// </summary>
        private List<IQuest> m_openedQuests;
        /// <summary>
        /// Chapter ID used when the game state holds no current chapter, i.e. a new profile.
        /// </summary>
        private readonly string m_rootBlock = "prolog";
        private readonly string m_rootQuest = "first";

        /// <summary>
        /// Chapter IDs the player has passed, tested by NodePassed conditions. LoadStoryline
        /// rebuilds it from CHAPTER_PASSED keys in storyline order, then each chapter change
        /// appends to it without a duplicate check.
        /// </summary>
        private List<string> m_path = new List<string>();

        /// <summary>
        /// Root quest of the current chain, taken from the ID that ReadQuestChainXML returns.
        /// </summary>
        private IQuest m_first;

        [SerializeField]
        private Transform m_dialogBackParent;
        [SerializeField]
        private Transform m_dialogZoomParent;
        [SerializeField]
        private VIDE_Assign m_dialogDataHolder;
        /// <summary>
        /// Pairs of background key and prefab name; GetNamePrefab looks keys up here.
        /// </summary>
        [SerializeField]
        List<KeyNamePrefabs> m_listPrefabs;
        /// <summary>
        /// Pairs of zoom key and prefab name; GetNamePrefabZoom looks keys up here.
        /// </summary>
        [SerializeField]
        List<KeyNamePrefabs> m_listPrefabsZoom;

        /// <summary>
        /// ID of the dialog shown last, cleared by OnDialogEnd. In the tool preview action, a
        /// non-null value means a dialog is open and should continue once the preview closes.
        /// </summary>
        private string m_lastDialogId;
        /// <summary>
        /// Key of the background object that exists now. InstantBackground reuses that object when
        /// it is asked for the same key again.
        /// </summary>
        private string m_dialogBackKey;
        /// <summary>
        /// Holds the prefab name that InstantZoom resolved for the current zoom; DisableZoom sets
        /// it back to empty.
        /// </summary>
        private string m_dialogZoomKey = string.Empty;
        /// <summary>
        /// Instance of the dialog background. DisableBackground hides it, and InstantBackground
        /// destroys it only when the key changes.
        /// </summary>
        private StoryBackgraund m_dialogBack;
        /// <summary>
        /// Instance of the zoom overlay, destroyed by DisableZoom or replaced by InstantZoom.
        /// </summary>
        private GameObject m_dialogZoom;

        /// <summary>
        /// Quest condition whose minigame or examination dialog is running. The loaders set it, the
        /// Complete* methods mark it done, and OnDialogEnd reads it while m_dialogConditionActive
        /// is set.
        /// </summary>
        private IStoryCondition m_currentMinigame;

        private List<ExaminationQuestionData> m_examinationQuestions;
        private string m_examinationBack = string.Empty;

        private string m_characterId;

        /// <summary>
        /// True while a dialog that belongs to a quest condition is open. OnDialogEnd then
        /// continues with m_currentMinigame and skips its usual follow-up steps.
        /// </summary>
        private bool m_dialogConditionActive;

        public string CurrentChapterID { get { return m_currentChapterId; } }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException when m_currentChapterId is not a
        /// storyline key.
        /// </summary>
        protected StoryNode CurrentNode { get { return m_storyline[m_currentChapterId]; } }

        /// <summary>
        /// Counts every choice of the node, including those whose conditions fail.
        /// GetAvailableChoices is what filters them.
        /// </summary>
        public int ChoicesCount
        {
            get { return CurrentNode.Choices.Count; }
        }

        /// <summary>
        /// Returns the live dictionary. Changes made through it stay in memory and are saved the
        /// next time WriteDynamickVariables runs.
        /// </summary>
        public Dictionary<string, int> Variables { get { return m_dynamicVariables; } }

        /// <summary>
        /// Returns the live list, so callers see chapters as they are appended.
        /// </summary>
        public List<string> StoryPath { get { return m_path; } }

        /// <summary>
        /// Initializate controller and game state loading
        /// </summary>
        public void Initialize()
        {
            // Keeps the controller, and with it its event subscriptions, alive across scene loads.
            DontDestroyOnLoad(gameObject);
            // Subscribing first means a later profile change can already reach LoadData through
            // OnProfileChangedEvents.
            InitializeEvents();
            LoadData();
        }

        /// <summary>
        /// Read XML storyline and load current game state.
        /// </summary>
        private void LoadStoryline()
        {
            if (m_storyline == null)
            {
                // The file name comes from GlobalConst.StoryFile.
                m_storyline = ApplicationContainer.Instance.DataBaseHolder.FileManager.ReadStoryXML(ApplicationContainer.Instance.GlobalConst.StoryFile);
            }

            // The path is rebuilt from saved flags each time, so chapters passed in a previously
            // loaded profile are dropped.
            m_path.Clear();

            // A node counts as passed when its CHAPTER_PASSED key exists, whatever value is stored
            // under it.
            foreach (var each in m_storyline.Values)
            {
                if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(string.Format(ApplicationContainer.Instance.GlobalConst.CHAPTER_PASSED, each.ID)))
                {
                    m_path.Add(each.ID);
                }
            }

            // A saved game resumes the stored chapter. Otherwise a new game starts at m_rootBlock.
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.CURRENT_CHAPTER))
            {
                m_currentChapterId = ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateStringValue(ApplicationContainer.Instance.GlobalConst.CURRENT_CHAPTER);
            }
            else
            {
                // New game: the root chapter becomes current and passed, the last completed level
                // is set to -1, and the "prolog" map pin is made the last pin, visible and
                // unlocked.
                m_currentChapterId = m_rootBlock;
                m_path.Add(CurrentChapterID);

                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.CURRENT_CHAPTER, CurrentChapterID);
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(string.Format(ApplicationContainer.Instance.GlobalConst.CHAPTER_PASSED, CurrentChapterID), 1);
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.LAST_COMPLETE_LEVEL_NUMBER, -1);


                //for map Pin
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.LAST_MAP_PIN, "prolog");

                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(string.Format(ApplicationContainer.Instance.GlobalConst.MAP_PIN_VISIBLE, "prolog"), 1);
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(string.Format(ApplicationContainer.Instance.GlobalConst.MAP_PIN_UNLOCKED, "prolog"), 1);
            }
            // Raised in both branches so listeners refresh for the chapter that was loaded.
            ApplicationContainer.Instance.EventHolder.OnChapterChanged();
        }

        /// <summary>
        /// Load game state dynanick's module variables.
        /// </summary>
        private void ReadDynamicVariables()
        {
            // A new dictionary each call, so variables from another profile do not remain. With a
            // saved count of 2, names and values are read under DYNAMICK_VARIABLE_NAME0/1 and
            // DYNAMICK_VARIABLE_VALUE0/1. A duplicate saved name makes Add throw.
            m_dynamicVariables = new Dictionary<string, int>();
            int count = ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue(ApplicationContainer.Instance.GlobalConst.DYNAMICK_VARIABLES_COUNT, 0);
            for (int i = 0; i < count; i++)
            {
                string name = ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateStringValue(ApplicationContainer.Instance.GlobalConst.DYNAMICK_VARIABLE_NAME + i);
                int value = ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue(ApplicationContainer.Instance.GlobalConst.DYNAMICK_VARIABLE_VALUE + i, 0);
                
                m_dynamicVariables.Add(name, value);
            }
        }

        /// <summary>
        /// Safe changes to dynamick variables in game state.
        /// </summary>
        private void WriteDynamickVariables()
        {
            // The array snapshot fixes one order for the indexed keys. Saving 3 variables writes
            // count 3 and indices 0 to 2; higher indices left from a longer earlier save stay
            // stored, but ReadDynamicVariables stops at the count.
            var variables = m_dynamicVariables.ToArray();
            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.DYNAMICK_VARIABLES_COUNT, variables.Length);
            for (int i = 0; i < variables.Length; i++)
            {
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.DYNAMICK_VARIABLE_NAME+ i, variables[i].Key);
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.DYNAMICK_VARIABLE_VALUE+ i, variables[i].Value);
            }
        }

        /// <summary>
        /// Runs at start and on each profile change. The order matters: quests are read for
        /// CurrentChapterID, which LoadStoryline sets first.
        /// </summary>
        private void LoadData()
        {
            LoadStoryline();
            ReadDynamicVariables();   
            InitializeQuestSubsystem();
            
        }

        /// <summary>
        /// Subscribe controller to dialog triggers.
        /// </summary>
        public void InitializeEvents()
        {
            /*StoryActions*/
            ApplicationContainer.Instance.EventHolder.OnShowDialogEvent += ShowDialog;
            /*DialogActions*/
            ApplicationContainer.Instance.EventHolder.OnDialogClickEvent += ShowNext;
            // Skip jumps over linear dialog nodes, and closing the panel triggers the logic that
            // follows a dialog.
            ApplicationContainer.Instance.EventHolder.OnDialogSkipEvent += SkipToAction;
            ApplicationContainer.Instance.EventHolder.OnDialogPanelClosedEvent += OnDialogEnd;
            // A profile switch reloads position, variables and quests through LoadData.
            ApplicationContainer.Instance.EventHolder.OnProfileChangedEvents += LoadData;
            // Showing the main hub restores the last background. Level loads, bonus level loads
            // and the star-building or hub-hiding events hide it; the
            // DisableBackgroundUniversalEventHandler overloads match the signatures of those
            // events.
            ApplicationContainer.Instance.EventHolder.OnShowMainHubEvent += SetLastBack;
            ApplicationContainer.Instance.EventHolder.OnActiveElementsForStarBuildingEvent += DisableBackground;
            ApplicationContainer.Instance.EventHolder.OnLevelLoadEvent += DisableBackgroundUniversalEventHandler;
            ApplicationContainer.Instance.EventHolder.OnBonuselevelLoadEvent += DisableBackgroundUniversalEventHandler;
            ApplicationContainer.Instance.EventHolder.OnDisableHubBackgroundEvent += DisableBackground;
        }

        /// <summary>
        /// Unsubscribe controller to dialog triggers.
        /// </summary>
        public void UnInitializeEvents()
        {
            /*StoryActions*/
            ApplicationContainer.Instance.EventHolder.OnShowDialogEvent -= ShowDialog;
            /*DialogActions*/
            ApplicationContainer.Instance.EventHolder.OnDialogClickEvent -= ShowNext;
            // Mirrors InitializeEvents handler for handler, so EventHolder keeps no delegates
            // pointing at a destroyed controller. OnDestroy calls it.
            ApplicationContainer.Instance.EventHolder.OnDialogSkipEvent -= SkipToAction;
            ApplicationContainer.Instance.EventHolder.OnDialogPanelClosedEvent -= OnDialogEnd;

            ApplicationContainer.Instance.EventHolder.OnProfileChangedEvents -= LoadData;
            ApplicationContainer.Instance.EventHolder.OnShowMainHubEvent -= SetLastBack;
            ApplicationContainer.Instance.EventHolder.OnActiveElementsForStarBuildingEvent -= DisableBackground;
            ApplicationContainer.Instance.EventHolder.OnLevelLoadEvent -= DisableBackgroundUniversalEventHandler;
            ApplicationContainer.Instance.EventHolder.OnBonuselevelLoadEvent -= DisableBackgroundUniversalEventHandler;
            ApplicationContainer.Instance.EventHolder.OnDisableHubBackgroundEvent -= DisableBackground;

        }

        /// <summary>
        /// Show tutorial window on the next level.
        /// </summary>
        /// <param name="step">Tutorial's reference.</param>
        public void ShowTutorial(int step)
        {
            // Builds a tutorial with one text and no OK button. The text key follows
            // Tutorial/Tutorial_step_{step}; for example, step 5 looks up
            // Tutorial/Tutorial_step_5.
            Debug.Log("call step " + step);
            var data = new TutorialData()
            {
                NeedOkBtn = false,
                Step = step,
                IsHidPanel = true,
                Texts = new List<string>()
                    {
                        LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", step))
                    }
            };
            // The tutorial data goes out through EventHolder.OnShowTutorial.
            ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
        }

        /// <summary>
        /// Select next story step.
        /// </summary>
        /// <param name="index">Index of next step.</param>
        public void SelectVariant(int index)
        {
            // The index counts available choices, not all of them. With three choices where the
            // first fails its conditions, index 0 picks the second. An index out of range throws.
            m_currentChapterId = GetAvailableChoices()[index].Key;
            // The chapter is saved and added to the path before quests load and actions run, so
            // quest reads, listeners and actions all see the new chapter.
            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.CURRENT_CHAPTER, CurrentChapterID);
            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(string.Format(ApplicationContainer.Instance.GlobalConst.CHAPTER_PASSED, CurrentChapterID), 1);
            m_path.Add(CurrentChapterID);
            // Reloads the quest chain for the new chapter, which may open its root quest.
            InitializeQuestSubsystem();

            ApplicationContainer.Instance.EventHolder.OnChapterChanged();
            // The node's own actions run last and may start dialogs, complete quests or change
            // variables.
            ExecuteAction(CurrentNode.Actions);
        }

        /// <summary>
        /// Execute story action.
        /// </summary>
        /// <param name="action">Action to execute.</param>
        public void ExecuteAction(StoryAction action, Action onFinish = null)
        {
            // Value is parsed with int.Parse for the variable cases, so a non-numeric Value throws
            // before anything changes.
            switch (action.Type)
            {
                // SetVariable replaces an existing value or creates the variable.
                case StoryActionType.SetVariable:
                    if (m_dynamicVariables.ContainsKey(action.Name))
                    {
                        m_dynamicVariables[action.Name] = int.Parse(action.Value);
                    }
                    else
                    {
                        m_dynamicVariables.Add(action.Name, int.Parse(action.Value));
                    }
                    break;
                // Increase on a missing variable creates it with the amount, the same as starting
                // from 0.
                case StoryActionType.IncreaseVariable:
                    if (m_dynamicVariables.ContainsKey(action.Name))
                    {
                        m_dynamicVariables[action.Name] += int.Parse(action.Value);
                    }
                    else
                    {
                        m_dynamicVariables.Add(action.Name, int.Parse(action.Value));
                    }
                    break;
                // Decrease on a missing variable does nothing, so a variable is never created with
                // a negative start here.
                case StoryActionType.DecreaseVariable:
                    if (m_dynamicVariables.ContainsKey(action.Name))
                    {
                        m_dynamicVariables[action.Name] -= int.Parse(action.Value);
                    }
                    break;
                // With a dialog open and no callback, closing the preview advances the dialog
                // through ShowNext. Otherwise onFinish, possibly null, goes to the window. This
                // case returns early, so onFinish is not also called below and variables are not
                // written.
                case StoryActionType.ShowToolPrevievWindow:
                    if (m_lastDialogId != null && onFinish == null)
                    {
                        ApplicationContainer.Instance.UIController.ShowItemPrewievWindow(LocalizationManager.GetTranslation("Tools/" + action.Name), action.Name, ShowNext);
                    }
                    else
                    {
                        ApplicationContainer.Instance.UIController.ShowItemPrewievWindow(LocalizationManager.GetTranslation("Tools/" + action.Name), action.Name, onFinish);
                    }
                    return;
                case StoryActionType.ShowDialog:
                    ShowDialog(action.Name);
                    break;
                // The first two available choices are passed to SetUpChioce, so the node needs at
                // least two; fewer makes the list indexer throw.
                case StoryActionType.MakeAChoice:
                    List<StoryChoice> choices = GetAvailableChoices();
                    ApplicationContainer.Instance.EventHolder.SetUpChioce(choices[0].Content, choices[1].Content);
                    break;
                case StoryActionType.ShowJournalWindow:
                    ApplicationContainer.Instance.EventHolder.OnShowStarMenuWindow(TaskWindowTab.Journal, true);
                    break;
                // Completes the named quest of the current chain. An ID not in the chain is
                // ignored, because CompleteQuestInstantly then returns 1 and does nothing.
                case StoryActionType.CompleteQuest:
                    CompleteQuestInstantly(action.Name);

                    break;
                // Only makes the pin visible and shows the pins. OpenMapPin is what unlocks a pin
                // and records it as the last one.
                case StoryActionType.ShowMapPin:
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(string.Format(ApplicationContainer.Instance.GlobalConst.MAP_PIN_VISIBLE, action.Name), 1);
                    ApplicationContainer.Instance.EventHolder.MapPinsSetActive(true);
                    break;

                case StoryActionType.OpenMapPin:
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(string.Format(ApplicationContainer.Instance.GlobalConst.MAP_PIN_UNLOCKED, action.Name), 1);
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.LAST_MAP_PIN, action.Name);
                    break;
                // Hides and locks the pin but leaves LAST_MAP_PIN unchanged, even if it names this
                // pin.
                case StoryActionType.CloseMapPin:
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(string.Format(ApplicationContainer.Instance.GlobalConst.MAP_PIN_UNLOCKED, action.Name), 0);
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(string.Format(ApplicationContainer.Instance.GlobalConst.MAP_PIN_VISIBLE, action.Name), 0);

                    break;
                // Keeps a comma-separated list: a stored "A" plus action name "B" becomes "A,B".
                // The first unlock stores the bare name, and names are not checked for duplicates.
                case StoryActionType.UnlockStarbuildingChapter:
                    if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.STARBUILDING_CHAPTER_LIST))
                    {
                        string haveChapterList = ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateStringValue(ApplicationContainer.Instance.GlobalConst.STARBUILDING_CHAPTER_LIST);
                        ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.STARBUILDING_CHAPTER_LIST, string.Format("{0},{1}", haveChapterList, action.Name));
                    }
                    else
                    {
                        ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.STARBUILDING_CHAPTER_LIST, action.Name);
                    }
                    break;
            }
			// The callback runs synchronously after the action and before the variables are saved.
			if(onFinish != null)
            {
                onFinish();
            }
            // Every variable is saved after every action that reaches this point, whatever its
            // type.
            WriteDynamickVariables();
        }

        /// <summary>
        /// Execute actions from StoryNode action list.
        /// </summary>
        /// <param name="actions">Action list to execute.</param>
        public void ExecuteAction(List<StoryAction> actions, Action onFinish = null)
        {
            // A null list runs nothing and does not call onFinish.
            if (actions == null)
            {
                return;
            }
            foreach (StoryAction action in actions)
            {
                // Only the last action receives onFinish, so the callback follows every earlier
                // action. An empty list never enters the loop, so onFinish is not called.
                if (onFinish != null && action == actions.Last())
                {
                    ExecuteAction(action, onFinish);
                }
                else
                {
                    ExecuteAction(action);
                }
             }
        }

        /// <summary>
        /// Execute dialog action.
        /// </summary>
        /// <param name="type">Action type.</param>
        /// <param name="parameter">Action name.</param>
        public void ExecuteDialogAction(DialogActionType type, string parameter)
        {
            // The parameter's format depends on the type; several cases pass ShowNext so the
            // dialog continues when their window closes.
            switch (type)
            {
                case DialogActionType.SetBackground:

                    // Also saves the key and marks the location as visited; see SetBackground.
                    SetBackground(parameter);

                    break;
                case DialogActionType.TransitToBackground:

                    break;
                case DialogActionType.ShowLetter:

                    // The letter text comes from the Dialog/ localization key; closing the window
                    // advances the dialog.
                    var text = LocalizationManager.GetTranslation("Dialog/" + parameter);
                    ApplicationContainer.Instance.UIController.ShowLetterWindow(text, ShowNext);

                    break;
                case DialogActionType.ShowBlackScreen:

                    string codeBlackText = null;
                    string timeText = null;
                    string dateText = null;
                    // The parameter is comma-separated: a text key, then an optional time and
                    // date. "A" calls the short overload with 3f; "A,B" passes time B and a null
                    // date; "A,B,C" passes both with 2f. Parts after the third are ignored.
                    string[] data = parameter.Split(',');
                    if (data.Length == 1)
                    {
                        codeBlackText = data[0];
                        ApplicationContainer.Instance.UIController.ShowBlackScreen(codeBlackText, ShowNext, 3f);
                    }
                    else
                    {
                        codeBlackText = data[0];
                        if (data.Length > 1)
                        {
                            timeText = data[1];
                        }

                        if (data.Length > 2)
                        {
                            dateText = data[2];
                        }
                        ApplicationContainer.Instance.UIController.ShowBlackScreen(codeBlackText, timeText, dateText, ShowNext, 2f);
                    }
                    break;
                case DialogActionType.ShowNewTask:
                    // The task must be in the current chapter's chain, otherwise this throws with
                    // the chapter in the message. The window receives the Quest/ translation and
                    // the quest's Type as text.
                    if (m_questChain.ContainsKey(parameter))
                    {
                        ApplicationContainer.Instance.EventHolder.InitNewTaskWindow(LocalizationManager.GetTranslation("Quest/" + parameter), m_questChain[parameter].Type.ToString());
                    }
                    else
                    {
                        throw new Exception(string.Format("Task {0} not found in chain {1}", parameter, CurrentChapterID));
                    }
                    break;
                case DialogActionType.SpeakerOut:
                    // Speaker changes are only forwarded to EventHolder for the dialog panel to
                    // handle.
                    ApplicationContainer.Instance.EventHolder.DialogSpeakerOut(parameter);
                    break;
                case DialogActionType.SpeakerIn:
                    ApplicationContainer.Instance.EventHolder.DialogSpeakerIn(parameter);
                    break;
                case DialogActionType.SetPositionLeft:
                    ApplicationContainer.Instance.EventHolder.DialogSetSpeakerPosition(parameter);
                    break;
                case DialogActionType.ShowExpertOpinionWindow:
                    // Expects "header,message", each a key under Dialog/. Without a comma, temp[1]
                    // throws. The message key is also stored under "Emet_BEO".
                    string[] temp = parameter.Split(',');


                    var header = LocalizationManager.GetTranslation("Dialog/" + temp[0]);
                    var message = LocalizationManager.GetTranslation("Dialog/" + temp[1]);
                    ApplicationContainer.Instance.UIController.ShowExpertOpinion(header, message, ShowNext);
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState("Emet_BEO", temp[1]);
                    break;
                case DialogActionType.ShowZoom:
                    // Builds or keeps the zoom overlay; see InstantZoom.
                    InstantZoom(parameter);
                    break;

            }
        }

        /// <summary>
        /// Get value of a dynamic variable.
        /// </summary>
        /// <returns>Variable value, 0 if the variable doesn't exist.</returns>
        public int GetVariable(string name)
        {
            // Missing names return 0. The comparisons in CheckVariable and the balance test in
            // CheckComplete depend on this.
            if (m_dynamicVariables.ContainsKey(name))
            {
                return m_dynamicVariables[name];
            }
            return 0;
        }
        /// <summary>
        /// Get available choices for the current story step.
        /// </summary>
        /// <returns>List of StoryChoice objects.</returns>
        public List<StoryChoice> GetAvailableChoices()
        {
            // Keeps node order. SelectVariant and MakeAChoice index into this filtered list.
            List<StoryChoice> availableChoices = new List<StoryChoice>();
            foreach (var choice in CurrentNode.Choices)
            {
                if (CheckAvailability(choice))
                {
                    availableChoices.Add(choice);
                }
            }
            return availableChoices;
        }

        /// <summary>
        /// Check passibility of story choice by story conditions.
        /// </summary>
        /// <param name="route">Story choice.</param>
        /// <returns>true - if all conditions' of availability were complete.</returns>
        private bool CheckAvailability(StoryChoice route)
        {
            // Every condition must pass, so a choice with no conditions is always available.
            foreach (var item in route.AvailabilityConditions)
            {
                if (!CheckVariable(item))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Compare dynamic variables and dialog conditions.
        /// </summary>
        /// <param name="condition">Condition to comparasion</param>
        /// <returns>True - if story path or variable is equals with condition value.</returns>
        private bool CheckVariable(IStoryCondition condition)
        {
            // NodePassed with Value "1" needs the chapter in m_path, and with "0" needs it absent;
            // any other Value fails. The variable comparisons treat a missing variable as 0:
            // VariableLess on an unset name with Value 5 passes, since 0 < 5.
            switch (condition.Type)
            {
                case StoryConditionType.NodePassed:
                    return (m_path.Contains(condition.Name) && condition.Value == "1") || (!m_path.Contains(condition.Name) && condition.Value == "0");
                case StoryConditionType.VariableMore:
                    return GetVariable(condition.Name) > int.Parse(condition.Value);
                case StoryConditionType.VariableEqual:
                    return GetVariable(condition.Name) == int.Parse(condition.Value);
                case StoryConditionType.VariableLess:
                    return GetVariable(condition.Name) < int.Parse(condition.Value);
            }
            // Types not listed here, such as MinigameComplete, return false. CheckComplete handles
            // those itself before it would reach this method.
            return false;
        }
        /// <summary>
        /// Rebuilds the background saved by SetBackground under "lastBackground", or "HotelRoom"
        /// when no background has been saved yet.
        /// </summary>
        private void SetLastBack()
        {

            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("lastBackground"))
            {
                InstantBackground(ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateStringValue("lastBackground"));
            }
            else
            {
                InstantBackground("HotelRoom");
            }
        }

        #region QuestSystem

        public Dictionary<string, IQuest> QuestChain
        {
            get { return m_questChain; }
        }

        /// <summary>
        /// Can be opened quest from process.
        /// </summary>
        public List<IQuest> OpenedQuests
        {
            get { return m_openedQuests; }
        }

        /// <summary>
        /// Read quest chain and look for current progress.
        /// </summary>
        public void InitializeQuestSubsystem()
        {
            // Quests are rebuilt from the chain file plus the saved statuses; nothing else is kept
            // between chapters.
            ReadQuestData();
        }

        /// <summary>
        /// Method for opening quests, by reading quest chain and look progress in current game state.
        /// </summary>
        public void ReadQuestData()
        {
            // A new list each call, so the open quests come from the saved QUEST_ID_STATUS values
            // and from the root-quest rule below.
            m_openedQuests = new List<IQuest>();
            string firstAdded;

            // Reads the chain for the current chapter. A root ID missing from the chain makes the
            // indexer on the next line throw.
            m_questChain = ApplicationContainer.Instance.DataBaseHolder.FileManager.ReadQuestChainXML(CurrentChapterID, out firstAdded);
            // firstAdded names the root quest of the chain; it is opened only when nothing is
            // open and the root quest is not already completed.
            m_first = m_questChain[firstAdded];
            // Restores Opened and Completed statuses. Quests with no saved status, or another
            // status, stay closed and incomplete in memory.
            foreach (IQuest each in m_questChain.Values)
            {
                switch (GetQuestStatus(each.QuestID))
                {
                    case QuestStatus.Opened:
                        m_openedQuests.Add(each);
                        break;
                    case QuestStatus.Completed:
                        each.IsComplete = true;
                        break;
                }
            }
            if (m_openedQuests.Count == 0 && !m_first.IsComplete)
            {
                OpenQuest(m_first);
            }
        }

        /// <summary>
        /// Try to complete specific quest. If conditions is completed.
        /// </summary>
        /// <param name="questId">Quest to complete.</param>
        public bool TryToCompleteQuest(string questId)
        {
            // CheckComplete has side effects: it can start a minigame, pre-dialog or examination
            // and return false. So calling this also starts the next step of an unfinished quest.
            // An unknown questId throws.
            if (CheckComplete(m_questChain[questId].QuestID, m_questChain[questId].Conditions))
            {
                CompleteQuest(m_questChain[questId]);
                // Next is a list, and each next quest opens only when all of its previous quests
                // are complete.
                if (m_questChain[questId].Next != null)
                {
                    OpenQuest(m_questChain[questId].Next);
                }
                // Stars are refreshed only after a completion, not after a failed attempt.
                ApplicationContainer.Instance.EventHolder.UpdateStarCount();
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Check quest links where any previous quest complete. Try to close each quest where all previous are completed. If quest is last in chain open next quest.
        /// </summary>
        public void CloseCompletedQuest()
        {
            // Closes at most one quest per call: the loop breaks after the first completion. That
            // break also keeps m_openedQuests, which CompleteQuest and OpenQuest change, from
            // being modified while it is enumerated.
            foreach (IQuest each in m_openedQuests)
            {
                if (each.PrevIsComplete())
                {
                    if (each.Conditions.Count != 0)
                    {
                        // Unlike TryToCompleteQuest, this only reads IsComplete flags and starts
                        // nothing; an open quest with any unfinished condition is skipped.
                        if (each.Conditions.FindAll(delegate (IStoryCondition x) { return x.IsComplete == false; }).Count != 0)
                        {
                            continue;
                        }
                    }
                    CompleteQuest(each);
                    if (each.Next != null)
                    {
                        OpenQuest(each.Next);
                    }
                    break;
                }
            }
        }

        #region MiniGames
        /// <summary>
        /// Load the chapter of story.
        /// </summary>
        public int SetChapter(string nodeId)
        {
            // Does the same steps as SelectVariant, but by node ID and without testing choices.
            // Returns 0 on success and 1 when the ID is not a storyline node, in which case
            // nothing changes.
            if (m_storyline.ContainsKey(nodeId))
            {
                m_currentChapterId = nodeId;
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.CURRENT_CHAPTER, CurrentChapterID);
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(string.Format(ApplicationContainer.Instance.GlobalConst.CHAPTER_PASSED, CurrentChapterID), 1);
                m_path.Add(CurrentChapterID);
                InitializeQuestSubsystem();

                ApplicationContainer.Instance.EventHolder.OnChapterChanged();
                ExecuteAction(CurrentNode.Actions);
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Open quest from background by id.
        /// </summary>
        /// <param name="id">ID for getting Quest from list.</param>
        public int OpenQuest(string id)
        {
            // Marks the direct previous quests complete in memory only, without saving their
            // status, so AllComplete lets the target open. Returns 0 when the ID is in the chain,
            // even if the quest was already open, and 1 otherwise.
            if (QuestChain.ContainsKey(id))
            {
                IQuest questFree = QuestChain[id];
                // A chain's first quest has no previous list (it stays null).
                if (questFree.Previous != null)
                foreach (IQuest each in questFree.Previous)
                {
                    each.IsComplete = true;
                }
                OpenQuest(questFree);
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Complete quest from background by id.
        /// </summary>
        /// <param name="id">ID id for getting Quest from list.</param>
        public int CompleteQuestInstantly(string id)
        {
            // Marks the previous quests complete in memory, then completes and saves the target,
            // runs its actions and opens its next quests. Returns 0 when found and 1 for an
            // unknown ID.
            if (QuestChain.ContainsKey(id))
            {
                IQuest questFree = QuestChain[id];
                // A chain's first quest has no previous list (it stays null).
                if (questFree.Previous != null)
                foreach (IQuest each in questFree.Previous)
                {
                    each.IsComplete = true;
                }
                CompleteQuest(questFree);
                if (questFree.Next != null)
                { OpenQuest(questFree.Next); }
                return 0;
            }
            return 1;
        }
        /// <summary>
        /// Give all previous quests.
        /// </summary>
        public List<IQuest> GetAllPreviousQuests()
        {
            // Calls the recursion with depth 0, so only the direct previous quests of each open
            // quest are gathered, each listed once.
            List<IQuest> output = new List<IQuest>();
            foreach (IQuest each in m_openedQuests)
            {
                GetPreviousQuestsRecursive(each, ref output, 0);
            }
            return output;
        }

        /// <summary>
        /// Recurcively get all previous quests from selected quest.
        /// </summary>
        /// <param name="current">Start position for finding.</param>
        /// <param name="previousQuests">List of previous quests.</param>
        /// <param name="depth">How far from the current quest you want to go. 0 - get just one previous.</param>
        private void GetPreviousQuestsRecursive(IQuest current, ref List<IQuest> previousQuests, int depth)
        {
            // Depth limits how far the search walks back. Depth 0 adds the direct previous quests;
            // depth 1 also adds their previous quests. A quest already listed is not added again,
            // but it is still walked if depth allows.
            if (current.Previous != null && current.Previous.Count > 0)
            {
                foreach (IQuest each in current.Previous)
                {
                    if (!previousQuests.Contains(each))
                    {
                        previousQuests.Add(each);
                    }
                    if (depth > 0)
                    {
                        GetPreviousQuestsRecursive(each, ref previousQuests, depth - 1);
                    }
                }
            }
        }
        /// <summary>
        /// Recurcively get all next quests from selected quest.
        /// </summary>
        /// <param name="current">Start position for finding.</param>
        /// <param name="nextQuests">List of next quests.</param>
        /// <param name="depth">How far from the current quest you want to go. 0 - get just one next.</param>
        private void GetNextQuestsRecursive(IQuest current, ref List<IQuest> nextQuests, int depth)
        {
            // Mirrors GetPreviousQuestsRecursive over Next: depth 0 collects the direct next
            // quests, and each extra level walks one step further.
            if (current.Next != null && current.Next.Count > 0)
            {
                foreach (IQuest each in current.Next)
                {
                    if (!nextQuests.Contains(each))
                    {
                        nextQuests.Add(each);
                    }
                    if (depth > 0)
                    {
                        GetNextQuestsRecursive(each, ref nextQuests, depth - 1);
                    }
                }
            }
        }
        #region Quest Supports

        /// <summary>
        /// Open a specific quest.
        /// </summary>
        /// <param name="quest">Quest that will be opened soon.</param>
        private void OpenQuest(IQuest quest)
        {
            // Opens the quest only when it is not already open and all its previous quests are
            // complete; a null Previous counts as complete. It saves the Opened status and sets
            // the "new_quest_opened" flag to 1.
            if (!m_openedQuests.Contains(quest) && AllComplete(quest.Previous))
            {
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(string.Format(ApplicationContainer.Instance.GlobalConst.QUEST_ID_STATUS, quest.QuestID), QuestStatus.Opened.ToString());
				ApplicationContainer.Instance.DataBaseHolder.GameState.SetState("new_quest_opened", 1);
                m_openedQuests.Add(quest);
            }
        }

        /// <summary>
        /// Open the quest list.
        /// </summary>
        /// <param name="quests">Quests that will be opened soon.</param>
        private void OpenQuest(List<IQuest> quests)
        {
            // Each quest in the list is checked on its own, so some may open while others stay
            // closed.
            foreach (var each in quests)
            {
                OpenQuest(each);
            }
        }

        /// <summary>
        /// Executing after complete quest.
        /// </summary>
        /// <param name="quest"></param>
        private void CompleteQuest(IQuest quest)
        {
            // The quest is marked, saved and removed before its actions run, so quest logic that
            // those actions start sees it already closed.
            quest.IsComplete = true;
            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(string.Format(ApplicationContainer.Instance.GlobalConst.QUEST_ID_STATUS, quest.QuestID), QuestStatus.Completed.ToString());

            m_openedQuests.Remove(quest);

            ExecuteAction(quest.Actions);
        }

        /// <summary>
        /// Check is all quests completed.
        /// </summary>
        /// <param name="quests">Quests for confirmation of complete.</param>
        /// <returns>True if all quest is completed.</returns>
        private bool AllComplete(List<IQuest> quests)
        {
            // Both a null list and an empty list count as all complete.
            if (quests == null)
            {
                return true;
            }
            foreach (var each in quests)
            {
                if (!each.IsComplete)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Quest status in game state by ID.
        /// </summary>
        /// <param name="key">ID Id of quest in game state.</param>
        /// <returns>Unknown if quest doesn't exist.</returns>
        public QuestStatus GetQuestStatus(string key)
        {
            // The stored text is parsed back into QuestStatus, so a saved string that is not an
            // enum name makes Enum.Parse throw. A quest with no key returns Unknown.
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(string.Format(ApplicationContainer.Instance.GlobalConst.QUEST_ID_STATUS, key)))
            {
                return (QuestStatus)Enum.Parse(typeof(QuestStatus), ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateStringValue(string.Format(ApplicationContainer.Instance.GlobalConst.QUEST_ID_STATUS, key)));
            }
            return QuestStatus.Unknown;
        }

        #endregion

        #endregion

        #region Story Dialog

        /// <summary>
        /// Last dialog id for current chapter.
        /// </summary>
        public string LastDialogID { get { return m_lastDialogId; } }

        /// <summary>
        /// Show dialog.
        /// </summary>
        /// <param name="dialogId">Dialog Id.</param>
        private void ShowDialog(string dialogId)
        {
            // Records the dialog as unfinished before it starts; EndDialogue resets this to an
            // empty string.
            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.NOT_COMPLETED_DIALOG, dialogId); 

            // A running VIDE dialogue is ended first so the new one replaces it.
            if (VIDE_Data.VD.isActive)
            {
                VIDE_Data.VD.EndDialogue();
            }
            m_dialogDataHolder.AssignNew(dialogId);
            m_lastDialogId = dialogId;

            // A saved int under "{dialogId}_start_node_overrided" sets the start node for this
            // dialog. Otherwise 0 is set, so an override from an earlier dialog does not carry
            // over on the shared holder.
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(string.Format("{0}_start_node_overrided", dialogId)))
            {
                m_dialogDataHolder.overrideStartNode = ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue(string.Format("{0}_start_node_overrided", dialogId), 0);
            }
            else
            {
                m_dialogDataHolder.overrideStartNode = 0;
            }

            VIDE_Data.VD.BeginDialogue(m_dialogDataHolder);
            ApplicationContainer.Instance.EventHolder.ShowDialogPanel();
            // The panel receives the tag of the node that BeginDialogue entered.
            ApplicationContainer.Instance.EventHolder.SetUpDialog(new string[] { VIDE_Data.VD.nodeData.tag });
            // Publishes the first set of speeches through the same path a click uses.
            ShowNext();
        }

        /// <summary>
        /// Show next speech.
        /// </summary>
        public void ShowNext()
        {
            // After advancing, each comment of the node becomes a Speech. For comment i,
            // GetNext(false, false, i) looks at the node that comment leads to without moving, and
            // that node's extraVars become conditions.
            List<ISpeech> speeches = new List<ISpeech>();
            VIDE_Data.VD.Next();
            if (!VIDE_Data.VD.nodeData.isEnd)
            {
                for (int i = 0; i < VIDE_Data.VD.nodeData.comments.Length; i++)
                {
                    List<IStoryCondition> conditions = new List<IStoryCondition>();
                    // Keys are "Type_Name" and the value is the threshold. For example, key
                    // "VariableMore_gold" with value 3 becomes a VariableMore condition on gold
                    // with Value "3". A first part that is not a StoryConditionType, or a key with
                    // no '_', throws.
                    var virtualDialogStore = VIDE_Data.VD.GetNext(false, false, i);

                    // A comment that leads back to the same node gets no conditions.
                    if (virtualDialogStore != VIDE_Data.VD.nodeData)
                    {
                        foreach (var extraVar in virtualDialogStore.extraVars)
                        {
                            StoryConditionType type = (StoryConditionType)Enum.Parse(typeof(StoryConditionType), extraVar.Key.Split('_')[0]);
                            string name = extraVar.Key.Split('_')[1];
                            string value = extraVar.Value.ToString();
                            conditions.Add(new StoryCondition(type, name, value));
                        }
                    }

                    // Each speech carries the last dialog ID, the comment text, its extraData and
                    // the conditions gathered above.
                    speeches.Add(new Speech(m_lastDialogId, VIDE_Data.VD.nodeData.comments[i], VIDE_Data.VD.nodeData.extraData[i], conditions));
                }
                ApplicationContainer.Instance.EventHolder.OnSpeechesAvailable(speeches, VIDE_Data.VD.nodeData.tag);
            }
            else
            {
                // Reaching an end node closes the dialogue through the shared end path.
                EndDialogue();
            }
        }

        /// <summary>
        /// Skip to next action.
        /// </summary>
        public void SkipToAction()
        {
            // Moves forward while the node reached through comment 0 is a different node with
            // exactly one comment and no paused action. At the first node that fails these tests
            // it calls ShowNext and stops; at an end node it ends the dialogue. skip starts true
            // and only ever turns false, so the loop stops at the first such node.
            bool skip = true;
            while (true)
            {
                var temp = VIDE_Data.VD.GetNext(false, false, 0);
                if (temp.isEnd == true)
                {
                    EndDialogue();
                    break;
                }
                else
                {
                    if (VIDE_Data.VD.nodeData.nodeID == temp.nodeID ||
                        temp.comments.Length != 1 ||
                        (temp.pausedAction == true))
                    {
                        skip = false;
                    }
                }
                if (skip == true)
                {
                    VIDE_Data.VD.Next();
                }
                else
                {
                    ShowNext();
                    break;
                }
            }
        }

        /// <summary>
        /// End last dialog.
        /// </summary>
        public void EndDialogue()
        {
            // Ends the VIDE dialogue, removes any zoom, closes the panel and clears the
            // unfinished-dialog marker. m_lastDialogId is cleared in OnDialogEnd, not here.
            VIDE_Data.VD.EndDialogue();
            DisableZoom();
            ApplicationContainer.Instance.EventHolder.CloseDialogPanel();
            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.NOT_COMPLETED_DIALOG, string.Empty);
        }

        /// <summary>
        /// Unsubscribes so EventHolder does not call into a destroyed controller.
        /// </summary>
        private void OnDestroy()
        {
            UnInitializeEvents();
        }
        private void OnDialogEnd()
        {
			// The ID is copied before it is cleared, because the branches below compare against
			// the dialog that just closed.
			string closedDialogId = m_lastDialogId;
            m_lastDialogId = null;

            // The main hub is shown first, which also restores the last background through
            // SetLastBack.
            ApplicationContainer.Instance.EventHolder.ShowMainHub();
            // The dialog belonged to a quest condition. MinigameComplete clears the flag and loads
            // the minigame. DialogComplete reopens the examination dialog and leaves the flag set,
            // so each close repeats this until CloseExamination clears it. Any other type just
            // clears the flag.
            if (m_dialogConditionActive)
            {
                if (m_currentMinigame.Type == StoryConditionType.MinigameComplete)
                {
                    m_dialogConditionActive = false;
                    LoadMinagame(m_currentMinigame);
                }
                else if (m_currentMinigame.Type == StoryConditionType.DialogComplete)
                {
                    LoadExaminationMinagame(m_currentMinigame);
                }
                else
                {
                    m_dialogConditionActive = false;
                }
            }
            else
            {
                // Normal close: tries to close one completed quest, then runs at most one
                // follow-up, picked by the first branch that matches in this order. Dialog ID
                // matches further down, such as "004_musicBox" and "005_invisibleInk", apply only
                // when the earlier tutorial-key checks do not match.
                CloseCompletedQuest();

				if (closedDialogId == "001_intro") {
					CameraMoves();
                } 
                else if (closedDialogId == "001_intro_C2") {
                    // Closing this dialog loads level 0 with a null second argument.
                    ApplicationContainer.Instance.EventHolder.OnLevelLoad(0, null);
                }
                else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 139))
                {
                    ShowTutorial(139);
                }
                else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 141))
                {
                    Debug.Log("Show star menu");
                    ApplicationContainer.Instance.EventHolder.OnShowStarMenuWindow(TaskWindowTab.Quest, false);
                }
                else if (closedDialogId == "004_musicBox")
                {
                    Debug.Log("Show star menu");
                    ApplicationContainer.Instance.EventHolder.OnShowStarMenuWindow(TaskWindowTab.Quest, false);
                }
                else if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 148)
                    && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 149)
                    && ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() > 2)
                {
                    ApplicationContainer.Instance.EventHolder.ShowMapHubTutorial(149);
                }
                else if (closedDialogId == "005_invisibleInk")
                {
                    EarthquakeSequence();
                }
            }
        }
        /// <summary>
        /// Walks the conditions in order, skipping those already complete. It stops at the first
        /// condition that starts something (minigame, examination or pre-dialog); other unmet
        /// conditions only make the result false, and the walk goes on. It returns true only when
        /// every condition is, or becomes, complete in this pass.
        /// </summary>
        private bool CheckComplete(string listId, List<IStoryCondition> conditions)
        {
            bool allComplete = true;
            foreach (var item in conditions)
            {
                if (!item.IsComplete)
                {
                    if (item.Type == StoryConditionType.MinigameComplete)
                    {
                        LoadMinagame(item);
                        allComplete = false;
                        break;
                    }
                    else if (item.Type == StoryConditionType.DialogComplete)
                    {
                        // Saves which list is under examination before its dialog is shown.
                        ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.NOT_COMPLETED_EXAMINATIN, listId);

                        LoadExaminationMinagame(item);
                        allComplete = false;
                        break;
                    }
                    else if (item.Type == StoryConditionType.PreDialog)
                    {
                        // The paid flag key is condition_{index}_of_{listId}_payed; for example,
                        // the first condition of list q1 uses condition_0_of_q1_payed. Once the
                        // flag is set, the condition counts as complete. Otherwise the dialog is
                        // shown with the next condition as the pending minigame, and the flag is
                        // saved. If this is the last condition, nothing is shown, but the pass
                        // still stops.
                        if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(string.Format("condition_{0}_of_{1}_payed", conditions.IndexOf(item), listId)))
                        {
                            item.SetAsComplete();
                        }
                        else
                        {
                            if (conditions.IndexOf(item) + 1 < conditions.Count)
                            {
                                LoadPreminigameDialog(item, conditions[conditions.IndexOf(item) + 1]);
                                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(string.Format("condition_{0}_of_{1}_payed", conditions.IndexOf(item), listId), 1);
                            }
                            allComplete = false;
                            break;
                        }
                    }
                    else if (item.Type == StoryConditionType.PaidByCurrency)
                    {
                        // Name is a variable and Value its cost. With 10 in the variable and a
                        // cost of 4, the variable drops to 6, the condition completes, and the
                        // paid flag and variables are saved, so a later pass does not charge
                        // again. With 3, nothing is taken and the walk continues.
                        if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(string.Format("condition_{0}_of_{1}_payed", conditions.IndexOf(item), listId)))
                        {
                            item.SetAsComplete();
                        }
                        else
                        {
                            int cost = int.Parse(item.Value);
                            if (GetVariable(item.Name) >= cost)
                            {
                                Variables[item.Name] -= cost;
                                item.SetAsComplete();
                                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(string.Format("condition_{0}_of_{1}_payed", conditions.IndexOf(item), listId), 1);
                                WriteDynamickVariables();
                            }
                            else
                            {
                                allComplete = false;
                            }
                        }
                    }
                    else if (CheckVariable(item))
                    {
                        // Other types are tested with CheckVariable and, once true, stay complete
                        // even if the variable changes later.
                        item.SetAsComplete();
                    }
                    else
                    {
                        allComplete = false;
                    }
                }
            }
            return allComplete;
        }
        /// <summary>
        /// Hides the dialog background, then chooses a loader from the condition's Name parsed as a
        /// MinigameType; a Name that is not an enum name throws. Each loader stores the condition
        /// in m_currentMinigame and passes Value to its event.
        /// </summary>
        private void LoadMinagame(IStoryCondition condition)
        {
            DisableBackground();
            switch ((MinigameType)Enum.Parse(typeof(MinigameType), condition.Name))
            {
                case MinigameType.LocationOverwiew:
                    LoadLocationOverviewMinagame(condition);
                    break;
                case MinigameType.BreakingInto:
                    LoadPipelineMinigame(condition);
                    break;
                case  MinigameType.ObjectResearch:
                    LoadObjectResearchMinigame(condition);
                    break;
                case MinigameType.DecryptionPuzzle:
                    LoadDecryptionPuzzle(condition);
                    break;
                case MinigameType.AssemblyPuzzle:
                    LoadAssemblyPuzzle(condition);
                    break;
                case MinigameType.Fingerprinting:
                    LoadFingerprinting(condition);
                    break;
                case MinigameType.FingerprintComparison:
                    LoadFingerprintComparison(condition);
                    break;
            }
        }

        #region Background
        /// <summary>
        /// The location is the text before the first '_': "Hotel_night" marks
        /// location_Hotel_visited. The key is saved for SetLastBack. SetDialogBackground receives
        /// whether the location was seen before, plus InstantBackground as a callback, so the
        /// background is built when that callback runs.
        /// </summary>
        private void SetBackground(string key)
        {
            string mapKey = key.Split('_')[0];
            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState("lastBackground", key);
            bool wasVisited = ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(string.Format("location_{0}_visited", mapKey));
            if (!wasVisited)
            {
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(string.Format("location_{0}_visited", mapKey), 1);
            }
            ApplicationContainer.Instance.EventHolder.SetDialogBackground(() => InstantBackground(key), wasVisited);

        }

        /// <summary>
        /// The overloads only adapt events with different signatures and ignore their parameters.
        /// </summary>
        private void DisableBackgroundUniversalEventHandler(string param) {
            DisableBackground();
        }

        private void DisableBackgroundUniversalEventHandler(int param, string param2)
        {
            DisableBackground();
        }

        private void DisableBackgroundUniversalEventHandler(int param, string param2, int param3)
        {
            DisableBackground();
        }

        /// <summary>
        /// Hides the background instead of destroying it, so InstantBackground can show the same
        /// object again for the same key.
        /// </summary>
        private void DisableBackground()
        {
            if(m_dialogBack != null)
            m_dialogBack.gameObject.SetActive (false);
        }

        /// <summary>
        /// A new key destroys the old background and creates the prefab from Prefabs/DialogBack,
        /// falling back to the LocationOverview prefab folder. A key with no mapped name, or a
        /// prefab in neither folder, throws. The same key reuses the object and calls
        /// InitBackgraund again. In both cases the background ends up active.
        /// </summary>
        private void InstantBackground(string key)
        {
            if (key != m_dialogBackKey)
            {
                string namePrefab = GetNamePrefab(key);
                if (!string.IsNullOrEmpty(namePrefab))
                {
                    if (m_dialogBack != null)
                    {
                        ObjectCreator<GameObject>.DestroyObjects(m_dialogBack.gameObject);
                    }
                    m_dialogBackKey = key;
                    StoryBackgraund dialogBack = ObjectCreator<StoryBackgraund>.Create("Prefabs/DialogBack/" + namePrefab, m_dialogBackParent);
					if (dialogBack == null) {
						dialogBack = ObjectCreator<StoryBackgraund>.Create("Prefabs/Application/Levels/LocationOverview/" + namePrefab, m_dialogBackParent);
					}
                    if (dialogBack == null)
                    {
                        throw new Exception(string.Format("Back prefab {0} not found in {1}", key, m_lastDialogId));
                    }
                    dialogBack.InitBackgraund(key);
                    m_dialogBack = dialogBack;
                }
                else
                {
                    throw new Exception(string.Format("Back name {0} not found in {1}", key, m_lastDialogId));
                }
            }
            else
            {
                m_dialogBack.InitBackgraund(key);
            }

            m_dialogBack.gameObject.SetActive(true);
        }

        /// <summary>
        /// Checks the current chapter ID top to bottom, so an ID with several markers takes the
        /// first match. "YellowHTtoRedLies" gives "RL", while "YellowHTtoRedDot" matches "YellowHT"
        /// first and gives "YHT". With no match it returns an empty string.
        /// </summary>
        private string ParseChainName()
        {
            if (m_currentChapterId.Contains("RedLies") || m_currentChapterId.Contains("YellowHTtoRedLies"))
            {
                return "RL";
            }
            else if (m_currentChapterId.Contains("YellowHT"))
            {
                return "YHT";
            }
            else if (m_currentChapterId.Contains("GreenTruth"))
            {
                return "GT";
            }
            else if (m_currentChapterId.Contains("RedDot") || m_currentChapterId.Contains("YellowHTtoRedDot"))
            {
                return "RD";
            }
            else if (m_currentChapterId.Contains("YellowDot"))
            {
                return "YD";
            }
            else if (m_currentChapterId.Contains("Orange"))
            {
                return "OR";
            }
            else if (m_currentChapterId.Contains("Violeto"))
            {
                return "V";
            }
            return string.Empty;
        }
        #endregion
        #region PiP
        /// <summary>
        /// Remove current zoom and hide zoom parent.
        /// </summary>
        public void DisableZoom()
        {
            // EndDialogue calls this, so every dialog end removes its zoom and hides the zoom
            // parent.
            if (m_dialogZoom != null)
            {
                Destroy(m_dialogZoom);
            }
            m_dialogZoomKey = string.Empty;
            m_dialogZoomParent.gameObject.SetActive(false);
        }

        private void InstantZoom(string key)
        {
            // Repeating the current zoom key leaves the existing zoom as it is; DisableZoom clears
            // the key, so the same key shown again after a close rebuilds the zoom.
            if (key != m_dialogZoomKey)
            {
                // The key is mapped to a prefab name through m_listPrefabsZoom. The parent is
                // activated, the old zoom destroyed and the new one created from
                // Prefabs/DialogZoom. A missing mapping or prefab throws with the dialog ID in the
                // message.
                string namePrefab = GetNamePrefabZoom(key);
                if (!string.IsNullOrEmpty(namePrefab))
                {
                    m_dialogZoomParent.gameObject.SetActive(true);
                    if (m_dialogZoom != null)
                    {
                        ObjectCreator<GameObject>.DestroyObjects(m_dialogZoom.gameObject);
                    }
                    m_dialogZoomKey = namePrefab;

                    GameObject dialogZoom =  ObjectCreator<GameObject>.CreateGameObject("Prefabs/DialogZoom/" + namePrefab, m_dialogZoomParent);
                    if (dialogZoom == null)
                    {
                        throw new Exception(string.Format("Zoom prefab {0} not found in {1}", key, m_lastDialogId));
                    }
                    m_dialogZoom = dialogZoom;
                }
                else
                {
                    throw new Exception(string.Format("Zoom name {0} not found in {1}", key, m_lastDialogId));
                }
            }
        }
        #endregion
        #endregion
        #region Examination

        /// <summary>
        /// Stores the condition and sets the flag before showing the dialog, so OnDialogEnd sends
        /// its close back here.
        /// </summary>
        private void LoadExaminationMinagame(IStoryCondition condition)
        {
            m_currentMinigame = condition;
            m_dialogConditionActive = true;
            ShowDialog(condition.Name);
        }

        /// <summary>
        /// Clears the saved examination list and the flag before ending the dialogue, so a later
        /// OnDialogEnd takes the normal branch.
        /// </summary>
        public void CloseExamination()
        {
            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.NOT_COMPLETED_EXAMINATIN, string.Empty);
            m_dialogConditionActive = false;
            EndDialogue();
        }

        /// <summary>
        /// The speech ID serves as the list ID, so paid flags are keyed per question. On success it
        /// saves "{SpeechID}_asked" and points the current node's commentIndex at the comment equal
        /// to SpeechID; IndexOf gives -1 when none matches.
        /// </summary>
        public bool TryToAsk(ISpeech question)
        {
            if (CheckComplete(question.SpeechID, question.Conditions))
            {
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(question.SpeechID + "_asked", 1);
                VIDE_Data.VD.nodeData.commentIndex = VIDE_Data.VD.nodeData.comments.ToList().IndexOf(question.SpeechID);
                return true;
            }
            return false;
        }
        #endregion
        #region HUD Windows

        /// <summary>
        /// The condition that follows is stored as the pending minigame, so closing this dialog
        /// makes OnDialogEnd launch it. The pre-dialog condition itself completes at once.
        /// </summary>
        private void LoadPreminigameDialog(IStoryCondition condition, IStoryCondition minigameCondition)
        {
            m_currentMinigame = minigameCondition;
            m_dialogConditionActive = true;
            ShowDialog(condition.Name);
            condition.SetAsComplete();
        }

        /// <summary>
        /// Signal of complete task.
        /// </summary>
        /// <returns> 1 - if some error was occured.</returns>
        public int CompleteCurrentMinigame(bool closeQuest = true)
        {
            // Returns 0 after marking the pending condition complete and, unless closeQuest is
            // false, closing one completed quest. Returns 1 when nothing is pending.
            // m_currentMinigame is not cleared afterwards.
            if (m_currentMinigame != null)
            {
                m_currentMinigame.SetAsComplete();
                if (closeQuest)
                {
                    CloseCompletedQuest();
                }
                return 0;
            }
            return 1;
        }

        #region EdPipeLine Explore
        /// <summary>
        /// Show an EdPipeLine Explore window.
        /// </summary>
        /// <param name="condition">Condition with dialog name and explore name.</param>
        public void LoadLocationOverviewMinagame(IStoryCondition condition)
        {
            // Value names the location overview to load.
            m_currentMinigame = condition;
            ApplicationContainer.Instance.EventHolder.OnLoadLocationOverview(condition.Value);
        }

        /// <summary>
        /// Signal of complete explore task.
        /// </summary>
        public void CompleteCurrentLocationOverview()
        {
            // Marks the pending condition complete and closes one completed quest, the same steps
            // as CompleteCurrentMinigame(true) without its return code.
            m_currentMinigame.SetAsComplete();
            CloseCompletedQuest();
        }
        #endregion
        #region Test
        /// <summary>
        /// Value names the tools inspection preset.
        /// </summary>
        public void LoadObjectResearchMinigame(IStoryCondition condition)
        {
            m_currentMinigame = condition;
            ApplicationContainer.Instance.EventHolder.OnLoadToolsInspectionPreset(condition.Value);
        }
        #endregion
        #region EdPipeLine

		/// <summary>
		/// Value must parse as an int level number for the bonus level load; the last hub
		/// background is then rebuilt with SetLastBack.
		/// </summary>
		public void LoadPipelineMinigame(IStoryCondition condition)
		{
            m_currentMinigame = condition;
            int number = int.Parse(condition.Value);
            ApplicationContainer.Instance.EventHolder.OnBonuselevelLoad(number, "minigame", 0);
            SetLastBack();

        }
        #endregion
        #region Decryption

        /// <summary>
        /// Value is passed as is to the decryption puzzle loader.
        /// </summary>
        public void LoadDecryptionPuzzle(IStoryCondition condition)
        {
            m_currentMinigame = condition;
            ApplicationContainer.Instance.EventHolder.LoadDecryptionPuzzle(condition.Value);
        }
        #endregion

        #region Assembly

        /// <summary>
        /// Value is passed as is to the assembly puzzle loader.
        /// </summary>
        public void LoadAssemblyPuzzle(IStoryCondition condition)
        {
            m_currentMinigame = condition;
            ApplicationContainer.Instance.EventHolder.LoadAssemblyPuzzle(condition.Value);
        }
        #endregion

        #region Fingerprinting

        /// <summary>
        /// Value selects the fingerprinting tool setup.
        /// </summary>
        public void LoadFingerprinting(IStoryCondition condition)
        {
            m_currentMinigame = condition;
            ApplicationContainer.Instance.EventHolder.OnLoadFingerprintingTool(condition.Value);
        }

        /// <summary>
        /// Value selects what the comparison panel shows.
        /// </summary>
        public void LoadFingerprintComparison(IStoryCondition condition)
        {
            m_currentMinigame = condition;
            ApplicationContainer.Instance.EventHolder.ShowFingerprintComparisonPanel(condition.Value);
        }
        #endregion
        #endregion

        /// <summary>
        /// Needs at least two camera action models. The camera jumps to the first model's end
        /// position, then moves to the second's over its duration. When the move ends, touch input
        /// is turned off and a tutorial with an OK button appears, whose finish sets FIRST_ENTER to
        /// 1.
        /// </summary>
        private void CameraMoves()
        {
            DisableBackground();
            List<CameraActionModel> actionModel = ApplicationContainer.Instance.CameraActionModels;
            ApplicationContainer.Instance.EventHolder.SetCameraZoomClamped(ApplicationContainer.Instance.GlobalConst.CAMERA_MAX_ZOOM);

            ApplicationContainer.Instance.WorldCamera.transform.position = actionModel[0].CameraEndPosition;
            
            ApplicationContainer.Instance.EventHolder.OnSetActiveElementsForCameraMove(false);
            ApplicationContainer.Instance.EventHolder.MapPinsSetActive(false);
            ApplicationContainer.Instance.EventHolder.OnStarBuildingOpen();
            ApplicationContainer.Instance.EventHolder.CameraMoveTo(actionModel[1].CameraEndPosition, actionModel[1].CameraMoveDuration,
            () =>
            {
                Debug.Log("call step " + 155);

                var data = new TutorialData()
                {
                    NeedOkBtn = true,
                    Step = 155,
                    IsHidPanel = true,
                    Onfinish = () => 
                        {
                            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(
                                ApplicationContainer.Instance.GlobalConst.FIRST_ENTER, 1);
                        },
                    Texts = new List<string>()
                    {
                        LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",155))
                    }
                };

                ApplicationContainer.Instance.EventHolder.CameraTouchHandlerSetActive(false);
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
            });
        }

		/// <summary>
		/// Hides the background and hub elements, places the camera on the first Location_2 object,
		/// zooms from the min to the max zoom with argument 5, and spawns the shake animation.
		/// After WaitFor(7), the UI and touch input return, "sblocation_2" is set to 2 and the
		/// star-building tutorial event is raised.
		/// </summary>
		private void EarthquakeSequence()
		{
			DisableBackground();
			ApplicationContainer.Instance.EventHolder.OnStarBuildingOpen();
            ApplicationContainer.Instance.AudioController.StopMusic();
            ApplicationContainer.Instance.EventHolder.OnActiveElementsForStarBuilding();
            ApplicationContainer.Instance.EventHolder.SetActiveCameraVibration(false);
            ApplicationContainer.Instance.EventHolder.OnSetWorldCameraPosition(ApplicationContainer.Instance.StarBuildingController.Location_2[0].transform.position);
            ApplicationContainer.Instance.EventHolder.SetCameraZoomClamped(ApplicationContainer.Instance.GlobalConst.CAMERA_MIN_ZOOM);
            ApplicationContainer.Instance.EventHolder.CameraZoomTo(ApplicationContainer.Instance.GlobalConst.CAMERA_MAX_ZOOM, 5, null);
            ApplicationContainer.Instance.UIController.IngamePanel.SetActiveElementsForEarthquake(false);
            MapTownDestroy town = ObjectCreator<MapTownDestroy>.Create(ApplicationContainer.Instance.GlobalConst.Shake_animation, transform);
            town.Initialize();
            ApplicationContainer.Instance.EventHolder.MapPinsSetActive(false);
            StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.WaitFor(7, () =>
            {
                ApplicationContainer.Instance.UIController.IngamePanel.SetActiveElementsForEarthquake(true);
                ApplicationContainer.Instance.EventHolder.OnDeactiveMapHubController();
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState("sblocation_2", 2);
                ApplicationContainer.Instance.EventHolder.OnStarBuildingOpen();
                ApplicationContainer.Instance.AudioController.StopAmbient("earthquake");
                ApplicationContainer.Instance.EventHolder.CameraTouchHandlerSetActive(true);
                ApplicationContainer.Instance.EventHolder.OnShowSBTutorial();
            }));
		}

        #region BackFabrique
        /// <summary>
        /// Returns the prefab name of the first entry whose key equals the given key.
        /// </summary>
        private string GetNamePrefab(string key)
        {
            return m_listPrefabs.Find(it => it.key == key).namePrefab;
        }
        /// <summary>
        /// Same lookup as GetNamePrefab, over the zoom list.
        /// </summary>
        private string GetNamePrefabZoom(string key)
        {
            return m_listPrefabsZoom.Find(it => it.key == key).namePrefab;
        }
        #endregion
    }
}
