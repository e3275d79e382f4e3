/*
 * A developer console that, when the application is in debug mode, lets typed text lines drive
 * game events, storyline state and screen queries. Update toggles visibility on a backtick or
 * tilde and reads Enter and the arrow keys, while OnGUI draws the output and input field and
 * handles Tab completion. Enter logs the line and adds it to history, then ExecuteCommand splits
 * it on spaces and looks up the first word case-insensitively in the static name-to-handler table
 * filled in Start. Each handler receives the split words and returns a string, which is logged as
 * the reply. Most handlers forward to ApplicationContainer.Instance, and the static LOG buffers
 * text until an instance has run Awake.
 */
using System.Collections.Generic;
using System.Text;
using Assets.Scripts.Core.Storyline;
using UnityEngine;

#pragma warning disable 0618
namespace Assets.Scripts.System.Application
{
    public class Console : MonoBehaviour
    {
        /// <summary>
        /// Text passed to LOG while no instance exists; Awake enqueues it as one output entry, and
        /// LOG writes to the instance from then on.
        /// </summary>
        static string s_preinitLog = string.Empty;
        /// <summary>
        /// Static, so visibility is shared by every instance; Update flips it and OnGUI reads it.
        /// </summary>
        static bool s_visible = false;

        Vector2 m_scrollPosition;
        /// <summary>
        /// Each entry ends in a newline; Log keeps at most 100 entries by dropping the oldest.
        /// </summary>
        Queue<string> m_output = new Queue<string>();
        string m_command = string.Empty;
        List<string> m_commandHistory = new List<string>();
        /// <summary>
        /// Index into history that equals its Count when the field is fresh; with history [a, b]
        /// and anchor 2, Up gives b (1), Up gives a (0), Down gives b (1), Down clears the field
        /// (2).
        /// </summary>
        int m_commandHistoryAnchor;
        static Console s_instance;
        /// <summary>
        /// Keys are stored as passed to RegisterCommand; ExecuteCommand lower-cases both sides when
        /// comparing.
        /// </summary>
        static Dictionary<string, Command> m_registeredCommands = new Dictionary<string, Command>();

        private void Awake()
        {
            s_instance = this;
            // This bypasses Log, so the buffered text is neither trimmed nor given another
            // newline; with nothing buffered the first entry is an empty string.
            m_output.Enqueue(s_preinitLog);
        }

        /// <summary>
        /// Runs after Awake, so s_instance is set; the instance handlers (clr, exit, nosound, help)
        /// bind to this object. The table is static and Dictionary.Add rejects duplicates, so each
        /// name can be registered only once.
        /// </summary>
        private void Start()
        {
            // Registering commands

            RegisterCommand("winlevel", CommandWinLevel);
            RegisterCommand("loadlevel", CommandLoadLevel);
            RegisterCommand("addhint", CommandAddHint);
            RegisterCommand("addwatch", CommandAddWatch);
            RegisterCommand("closetutorial", CommandCloseTutorial);
            RegisterCommand("clr", CommandClr);
            RegisterCommand("exit", CommandExit);
            RegisterCommand("nosound", CommandNoSound);
            RegisterCommand("help", CommandHelp);
            RegisterCommand("currentresolution", CommandGetResolution);
            RegisterCommand("getscreensize", CommandGetScreenSize);
            RegisterCommand("getresolutions", CommandGetAllResolutions);
            RegisterCommand("hierarchy", CommandObjectsTree);
            RegisterCommand("setstarbuilding", CommandSetStarCountForStarBulding);
            RegisterCommand("dodialog", CommandDoDialog);
            RegisterCommand("setvariable", CommandSetVariable);
            RegisterCommand("loadfingerprinting", CommandLoadFingerprinting);
            RegisterCommand("loadlocationoverview", CommandLoadLocationOverview);
            RegisterCommand("setchapternumber", CommandSetChupterNumber);
            RegisterCommand("settutorialstep", CommandSetTutorialStep);
            RegisterCommand("openquest", CommandOpenQuest);
            RegisterCommand("completequest", CommandCompleteQuest);
            RegisterCommand("completecurrentminigame", CommandCompleteCurrentMinigame);
            RegisterCommand("loadtoolsinspection", CommandLoadToolsInspection);
            RegisterCommand("setstorylinenode", CommandSetStoryNode);
            RegisterCommand("getstorylinenode", CommandGetCurrentStoryNode);
            RegisterCommand("getopenedquest", CommandGetOpenedQuest);
        }

        /// <summary>
        /// The optional second word is a score; missing, unparsable or non-positive values give
        /// score 0 and a plain win, so "winlevel x" calls OnWinLevelCommand and "winlevel 3" calls
        /// OnWinLevelWithScoreCommand(3).
        /// </summary>
        static string CommandWinLevel(string[] commandInput)
        {
            var score = 0;
            if (commandInput.Length > 1)
            {
                int.TryParse(commandInput[1], out score);
            }

            if (score <= 0)
            {
                ApplicationContainer.Instance.EventHolder.OnWinLevelCommand();
            }
            else
            {
                ApplicationContainer.Instance.EventHolder.OnWinLevelWithScoreCommand(score);
            }

            return "Executing WinLevel Command";
        }

        /// <summary>
        /// Level numbers are typed 1-based and passed 0-based, and the current level is unloaded
        /// first; "loadlevel 5" loads index 4, while "loadlevel 5 2" loads bonus level with indices
        /// 4 and 1.
        /// </summary>
        static string CommandLoadLevel(string[] commandInput)
        {
            if (commandInput.Length < 2)
            {
                return "not enough arguments";
            }

            if (commandInput.Length < 3)
            {
                ApplicationContainer.Instance.EventHolder.OnUnloadLevel();
                ApplicationContainer.Instance.EventHolder.OnLevelLoad(int.Parse(commandInput[1]) - 1, null);
                return "loading level: " + commandInput[1];
            }

            ApplicationContainer.Instance.EventHolder.OnUnloadLevel();
            ApplicationContainer.Instance.EventHolder.OnBonuselevelLoad(int.Parse(commandInput[1]) - 1, null,
                int.Parse(commandInput[2]) - 1);
            return "loading bonus level: " + commandInput[1] + " " + commandInput[2];
        }

        static string CommandCloseTutorial(string[] commandInput)
        {
            ApplicationContainer.Instance.EventHolder.OnCloseStep();
            return "closing current totorial step";
        }

        /// <summary>
        /// The same count is sent to three events: hint count, erase count and added hints.
        /// </summary>
        static string CommandAddHint(string[] commandInput)
        {
            if (commandInput.Length < 2)
            {
                return "not enough arguments";
            }

            ApplicationContainer.Instance.EventHolder.OnChangeHintCount(int.Parse(commandInput[1]));
            ApplicationContainer.Instance.EventHolder.OnChangeEraseCount(int.Parse(commandInput[1]));
            ApplicationContainer.Instance.EventHolder.OnAddHint(int.Parse(commandInput[1]));

            return "adding " + commandInput[1] + " hints";
        }

        static string CommandAddWatch(string[] commandInput)
        {
            if (commandInput.Length < 2)
            {
                return "not enough arguments";
            }

            ApplicationContainer.Instance.EventHolder.OnAddWatch(int.Parse(commandInput[1]));
            return "adding " + commandInput[1] + " watches";
        }

        /// <summary>
        /// Screen.currentResolution is the display's current mode, unlike Screen.width and
        /// Screen.height, which give the game view size.
        /// </summary>
        static string CommandGetResolution(string[] commandInput)
        {
            return string.Format("Resolution: W: {0}; H: {1}", Screen.currentResolution.width,
                Screen.currentResolution.height);
        }

        static string CommandGetScreenSize(string[] commandInput)
        {
            return string.Format("Size: W: {0}; H: {1}", Screen.width, Screen.height);
        }

        static string CommandGetAllResolutions(string[] commandInput)
        {
            var res = string.Empty;
            // One "W; H" line per resolution Screen.resolutions reports, each ending in a newline.
            foreach (var resolution in Screen.resolutions)
            {
                res += string.Format("W: {0}; H: {1} \n", resolution.width, resolution.height);
            }

            return res;
        }

        static string CommandSetResolution(string[] commandInput)
        {
            var width = 0;
            var height = 0;
            if (commandInput.Length < 2 || !int.TryParse(commandInput[1], out width) ||
                !int.TryParse(commandInput[2], out height))
            {
                return "invalid arguments";
            }

            Screen.SetResolution(width, height, Screen.fullScreen);
            return string.Format("set resolution {0}x{1}", width, height);
        }

        /// <summary>
        /// The star count is passed as typed, without the 1-based shift used by loadlevel.
        /// </summary>
        static string CommandSetStarCountForStarBulding(string[] commandInput)
        {
            if (commandInput.Length < 2)
            {
                return "not enough arguments";
            }

            ApplicationContainer.Instance.DataBaseHolder.LevelDataController.SetStarCount(int.Parse(commandInput[1]));
            return "Executing SetStarCount Command";
        }

        /// <summary>
        /// The console does nothing unless IsDebugMode is set. Input.inputString holds only this
        /// frame's typed characters, so the toggle fires only when that text is exactly one
        /// backtick or tilde.
        /// </summary>
        public void Update()
        {
            bool toggled = false;

            if (!ApplicationContainer.Instance.IsDebugMode)
                return;

            // Test for ~ key toggle
            if (!ApplicationContainer.Instance.IsDebugMode)
                return;
            toggled = Input.inputString == "`" || Input.inputString == "~";

            if (toggled)
            {
                s_visible = !s_visible;

                // If we are closing the console clear the command field
                if (!s_visible)
                    m_command = string.Empty;
            }

            // Keyboard commands are read only while the console is shown.
            if (s_visible)
                ProcessKeyboard();
        }

        public static bool visible
        {
            get { return s_visible; }
            set { s_visible = value; }
        }

        /// <summary>
        /// Show and Hide change visibility only once an instance has set s_instance, whereas the
        /// visible property sets it unconditionally.
        /// </summary>
        public static void Show()
        {
            if (s_instance != null)
            {
                visible = true;
            }
        }

        public static void Hide()
        {
            if (s_instance != null)
            {
                visible = false;
            }
        }

        /// <summary>
        /// Enter with a non-empty field logs the line, adds it to history unless it repeats the
        /// last entry, runs it, logs the reply, then clears the field and resets the history anchor
        /// to the end.
        /// </summary>
        void ProcessKeyboard()
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                // float.MaxValue is clamped by the scroll view to its end, keeping the newest
                // output in view.
                m_scrollPosition.y = float.MaxValue;
                // Process the command
                if (m_command != string.Empty)
                {
                    // Otherwise process the new command
                    Log(m_command);

                    // Don't add to the history if we are rerunning the same command
                    if (m_commandHistory.Count == 0 || m_commandHistory[m_commandHistory.Count - 1] != m_command)
                        m_commandHistory.Add(m_command);

                    string result = ExecuteCommand(m_command);
                    Log(result);

                    // Reset
                    m_command = string.Empty;
                    m_commandHistoryAnchor = m_commandHistory.Count;
                }
            }

            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                // Up stops at the oldest entry and leaves the field unchanged there.
                if (m_commandHistoryAnchor > 0)
                {
                    m_commandHistoryAnchor -= 1;
                    m_command = m_commandHistory[m_commandHistoryAnchor];
                }
            }

            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                m_commandHistoryAnchor += 1;
                // Stepping past the newest entry pins the anchor at Count and empties the field,
                // ready for a new command.
                if (m_commandHistoryAnchor >= m_commandHistory.Count)
                {
                    m_commandHistoryAnchor = m_commandHistory.Count;
                    m_command = string.Empty;
                }
                else
                {
                    m_command = m_commandHistory[m_commandHistoryAnchor];
                }
            }
        }

        /// <summary>
        /// Moves the caret of the focused text field to the end, so after Tab completion typing
        /// continues after the inserted space.
        /// </summary>
        void _MoveCursorToEndOfLine()
        {
            TextEditor editor =
                (TextEditor) GUIUtility.GetStateObject(typeof (TextEditor), GUIUtility.keyboardControl); // dirty hack
            if (editor != null)
            {
                editor.MoveLineEnd();
            }
        }

        bool IsNeedMobileTextHint()
        {
            return false;
        }

        void OnGUI()
        {
            if (s_visible)
            {
                // Without this, Input would swallow key presses while the text field has focus,
                // and Update would not see Enter, the arrows or the toggle key.
                Input.eatKeyPressOnTextFieldFocus = false;
                GUILayout.Window(0, new Rect(0f, 0f, Screen.width, 150f), ConsoleWindow, string.Empty);

                // Completion takes the first key, in dictionary enumeration order, whose leading
                // characters match the lower-cased input, and appends a space; an empty field
                // compares zero characters and so matches the first key.
                if (Input.GetKeyDown(KeyCode.Tab) || IsNeedMobileTextHint())
                {
                    foreach (string key in m_registeredCommands.Keys)
                    {
                        if (string.Compare(key, 0, m_command.ToLower(), 0, m_command.Length) == 0)
                        {
                            m_command = key + " ";
                            break;
                        }
                    }
                }

                // The caret moves on key release, after the new text has been placed in the field.
                if (Input.GetKeyUp(KeyCode.Tab) || IsNeedMobileTextHint())
                {
                    _MoveCursorToEndOfLine();
                }
            }
        }

        /// <summary>
        /// Adds a newline and scrolls to the bottom. The 101st entry pushes the first one out, so
        /// the queue holds at most 100.
        /// </summary>
        public void Log(string str)
        {
            m_output.Enqueue(str + "\n");
            m_scrollPosition.y = float.MaxValue; // Scroll to the bottom

            // Trim the output down to the max line count
            while (m_output.Count > 100)
                m_output.Dequeue();
        }

        /// <summary>
        /// Static entry point usable before Awake; text goes to the instance when one exists and is
        /// buffered otherwise.
        /// </summary>
        public static void LOG(string str)
        {
            if (s_instance != null)
            {
                s_instance.Log(str);
            }
            else
            {
                // preinit log
                s_preinitLog += str + "\n";
            }
        }

        public void Clear()
        {
            m_output.Clear();
        }

        /// <summary>
        /// Splitting on single spaces keeps empty words, so "loadlevel  3" becomes ["loadlevel",
        /// "", "3"], takes the bonus-level path and fails in int.Parse on the empty word.
        /// Exceptions from handlers are not caught here and propagate to ProcessKeyboard.
        /// </summary>
        string ExecuteCommand(string commandString)
        {
            string[] split = commandString.Split(' ');
            string command = split[0].ToLower();

            // First process and native commands
            foreach (string key in m_registeredCommands.Keys)
            {
                // Check if the first part of the command string matches a command
                if (command == key.ToLower())
                {
                    return m_registeredCommands[key].handler(split);
                }
            }

            return "command not found";
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the name is already registered.
        /// </summary>
        public static void RegisterCommand(string command, CommandHandler handler, string[] paramCandidates = null,
            bool multipleArgs = false)
        {
            var newCommand = new Command();
            newCommand.handler = handler;
            m_registeredCommands.Add(command, newCommand);
        }

        /// <summary>
        /// The typed "clr" is logged before the queue is emptied, and the empty reply is then
        /// logged as one newline, leaving a single blank entry.
        /// </summary>
        string CommandClr(string[] commandParams)
        {
            m_output.Clear();
            return string.Empty;
        }

        string CommandExit(string[] commandParams)
        {
            // Application.Quit has no effect in the Unity editor; the reply is still logged.
            UnityEngine.Application.Quit();
            return "exiting";
        }

        string CommandNoSound(string[] commandParams)
        {
            return string.Empty;
        }

        /// <summary>
        /// Names are listed in dictionary enumeration order, one per line.
        /// </summary>
        string CommandHelp(string[] commandParams)
        {
            string helpString = "Registered commands:\n";
            foreach (string key in m_registeredCommands.Keys)
            {
                helpString += key + "\n";
            }

            return helpString;
        }

        static string CommandSetTargetFPS(string[] commandInput)
        {
            var targetFPS = -1;
            if (!int.TryParse(commandInput[1], out targetFPS))
            {
                return "Argument error";
            }

            QualitySettings.vSyncCount = targetFPS != -1 ? 0 : 1;
            UnityEngine.Application.targetFrameRate = targetFPS;

            return "Target FPS changed";
        }

        /// <summary>
        /// The argument is a maximum depth where root objects count as 1, so "hierarchy 1" lists
        /// only roots. FindObjectsOfType returns active objects only.
        /// </summary>
        static string CommandObjectsTree(string[] commandInput)
        {
            var resultString = string.Empty;
            var maxFolderDepth = -1;
            if (int.TryParse(commandInput[1], out maxFolderDepth))
            {
                var objects = FindObjectsOfType(typeof(Transform));

                var sortedTransform = new SortedList<string, string>();

                foreach (Object obj in objects)
                {
                    var trans = obj as Transform;

                    if (trans != null)
                    {
                        var folderDepth = 0;
                        var parent = trans;
                        var fullName = string.Empty;
                        var visibleName = parent.name;
                        // The walk climbs from the object to its root, adding one level and one
                        // tab per step; for B under A, fullName becomes ">B>A" and visibleName
                        // "\t\tB".
                        do
                        {
                            folderDepth++;
                            fullName += ">" + parent.name;
                            visibleName = "\t" + visibleName;
                            parent = parent.parent;
                        } while (parent != null);

                        if (maxFolderDepth < folderDepth)
                        {
                            continue;
                        }

                        // Dropping the first character leaves "B>A" as the sort key and "\tB" for
                        // display, so roots have no indent and each level below adds one tab.
                        fullName = fullName.Remove(0, 1);
                        visibleName = visibleName.Remove(0, 1);
                        sortedTransform.Add(fullName, visibleName);
                    }
                }

                var values_ = sortedTransform.Values;
                foreach (var str in values_)
                {
                    resultString += str + "\n";
                }
            }
            else
            {
                resultString = "Incorrect parameter, it must be positive integer";
            }

            return resultString;
        }

        /// <summary>
        /// Needs exactly one argument, the dialog identifier.
        /// </summary>
        static string CommandDoDialog(string[] commandInput)
        {
            if (commandInput.Length == 2)
            {
                ApplicationContainer.Instance.EventHolder.ShowDialog(commandInput[1]);
                return "Try to load...";
            }

            return "Argument error";
        }

        /// <summary>
        /// Needs exactly a variable name and a value, applied as a SetVariable story action through
        /// the storyline controller.
        /// </summary>
        static string CommandSetVariable(string[] commandInput)
        {
            if (commandInput.Length == 3)
            {
                ApplicationContainer.Instance.StorylineController.ExecuteAction(
                    new StoryAction(StoryActionType.SetVariable, commandInput[1], commandInput[2]), null);
                return "Try to apply...";
            }

            return "Argument error";
        }

        static string CommandLoadFingerprinting(string[] commandInput)
        {
            if (commandInput.Length < 3)
            {
                ApplicationContainer.Instance.EventHolder.OnLoadFingerprintingTool(commandInput[1]);
                return "Load fingerprinting" + commandInput[1];
            }

            return "Argument error";
        }

        /// <summary>
        /// With two arguments they are joined by an underscore, so "loadlocationoverview park 2"
        /// requests "park_2"; the reply names only the first word.
        /// </summary>
        static string CommandLoadLocationOverview(string[] commandInput)
        {
            if (commandInput.Length == 2)
            {
                ApplicationContainer.Instance.EventHolder.OnLoadLocationOverview(commandInput[1]);
                return "Load location overview " + commandInput[1];
            }

            if (commandInput.Length == 3)
            {
                ApplicationContainer.Instance.EventHolder.OnLoadLocationOverview(commandInput[1] + "_" + commandInput[2]);
                return "Load location overview " + commandInput[1];
            }

            return "Argument error";
        }

        static string CommandLoadToolsInspection(string[] commandInput)
        {
            if (commandInput.Length < 3)
            {
                ApplicationContainer.Instance.EventHolder.OnLoadToolsInspectionPreset(commandInput[1]);
                return "Load tools ispection" + commandInput[1];
            }

            return "Argument error";
        }

        /// <summary>
        /// The chapter is typed 1-based and stored 0-based, so "setchapternumber 1" sets chapter 0.
        /// </summary>
        static string CommandSetChupterNumber(string[] commandInput)
        {
            if (commandInput.Length < 3)
            {
                ApplicationContainer.Instance.DataBaseHolder.LevelDataController.SetChapter(
                    int.Parse(commandInput[1]) - 1);
                return "Setting chupter number" + commandInput[1];
            }

            return "Argument error";
        }

        /// <summary>
        /// Marks every tutorial step from offset 0 through the given number as done, so
        /// "settutorialstep 3" writes value 1 to four consecutive states starting at
        /// TUTORIAL_STEP_NUMBER.
        /// </summary>
        static string CommandSetTutorialStep(string[] commandInput)
        {
            var tutorialNumberStep = int.Parse(commandInput[1]);
            if (commandInput.Length < 3)
            {
                Debug.Log("tutorialNumberStep= " + tutorialNumberStep);
                for (var i = 0; i <= tutorialNumberStep; ++i)
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(
                        ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + i, 1);
                }

                return "Setting tutorial number" + commandInput[1];
            }

            return "Argument error";
        }

        /// <summary>
        /// A return of 0 is treated as success and any other value as an unknown quest key.
        /// </summary>
        static string CommandOpenQuest(string[] commandInput)
        {
            if (commandInput.Length == 2)
            {
                if (ApplicationContainer.Instance.StorylineController.OpenQuest(commandInput[1]) == 0)
                {
                    return "Try to apply...";
                }

                return "Key not found";
            }

            return "Argument error";
        }

        static string CommandCompleteQuest(string[] commandInput)
        {
            if (commandInput.Length == 2)
            {
                if (ApplicationContainer.Instance.StorylineController.CompleteQuestInstantly(commandInput[1]) == 0)
                {
                    return "Try to apply...";
                }

                return "Key not found";
            }

            return "Argument error";
        }

        /// <summary>
        /// On success the location overview and tools inspection are also closed.
        /// </summary>
        static string CommandCompleteCurrentMinigame(string[] commandInput)
        {
            if (ApplicationContainer.Instance.StorylineController.CompleteCurrentMinigame(true) == 0)
            {
                ApplicationContainer.Instance.EventHolder.OnCloseLocationOverview();
                ApplicationContainer.Instance.EventHolder.OnCloseToolsInspectionPreset();
                return "Try to apply...";
            }

            return "minigame not run";
        }

        /// <summary>
        /// Moves the storyline to the chapter with the given ID, with 0 again meaning success.
        /// </summary>
        static string CommandSetStoryNode(string[] commandInput)
        {
            if (commandInput.Length == 2)
            {
                if (ApplicationContainer.Instance.StorylineController.SetChapter(commandInput[1]) == 0)
                {
                    return "Try to apply...";
                }

                return "Key not found";
            }

            return "Argument error";
        }

        /// <summary>
        /// Shows the current chapter ID and the keys of the first two available choices.
        /// </summary>
        static string CommandGetCurrentStoryNode(string[] commandInput)
        {
            var availableChoises = ApplicationContainer.Instance.StorylineController.GetAvailableChoices();
            return string.Format("\tCurrent\t {0}\n\r\tRoute 0\t {1}\n\r\tRoute 1\t {2}",
                ApplicationContainer.Instance.StorylineController.CurrentChapterID, availableChoises[0].Key,
                availableChoises[1].Key);
        }


        /// <summary>
        /// One line per opened quest ID; with no opened quests the reply is an empty string.
        /// </summary>
        static string CommandGetOpenedQuest(string[] commandInput)
        {
            var value = new StringBuilder();
            foreach (var key in ApplicationContainer.Instance.StorylineController.OpenedQuests)
            {
                value.AppendFormat("\n\r\t {0}", key.QuestID);
            }


            return value.ToString();
        }

        /// <summary>
        /// Window callback that rebuilds the whole log text from a snapshot of the queue on every
        /// GUI pass. The text field is named and refocused each time, so keystrokes keep going to
        /// the console input while it is shown.
        /// </summary>
        void ConsoleWindow(int windowID)
        {
            string log = string.Empty;

            foreach (string message in m_output.ToArray())
                log += message;

            m_scrollPosition = GUILayout.BeginScrollView(m_scrollPosition,
                GUILayout.MaxWidth(Screen.width - 20),
                GUILayout.Height(Screen.height/5));

            GUILayout.Label(log, GUILayout.MaxWidth(Screen.width - 20));
            GUILayout.EndScrollView();

            GUI.SetNextControlName("consoleInputField");
            m_command = GUILayout.TextField(m_command);
            GUI.FocusWindow(windowID);
            GUI.FocusControl("consoleInputField");
        }
    }
}
