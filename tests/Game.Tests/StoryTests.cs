/*
 * Plays the story as a player would, through the shown panels' handlers and the console, and
 * checks the StorylineController, the saved game state and what the UI shows. The helpers build on
 * one another: NewGame starts play up to the intro dialog, PlayDialog clicks through any shown
 * dialog, and PlayToTheReport then PlayTheBranch reach later chapters, so a test needing a later
 * point calls them in that order. Game types that the tests don't name are found by type name with
 * Shown and read by reflection with Property, while private fields go through Game.Field. Several
 * tests call Game.Restart to check what the story state keeps across a reload.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Core.Storyline;
using Assets.Scripts.System.Application;
using Assets.Scripts.UI.Panel.DialogPanel;
using Assets.Scripts.UI.Panel.IngamePanel;
using Assets.Scripts.UI.Panel.MainMenu;
using Assets.Scripts.UI.Panel.ScreenHistory;
using Assets.Scripts.UI.Tools;
using Assets.Scripts.UI.Window.CreateProfile;
using Assets.Scripts.UI.Window.Difficulty;
using Assets.Scripts.UI.Window.MessageWindow;
using Assets.Scripts.UI.Window.TaskWindow;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StoryTests
    {
        // ---- Starting and playing, as a player would ----

        /// <summary>
        /// A new profile, Play and the difficulty's OK: the first-enter black screen, then the
        /// intro dialog.
        /// </summary>
        internal static ApplicationContainer NewGame()
        {
            ApplicationContainer app = Game.NewProfile("Ann", debug: true);
            // Play opens the difficulty window and its OK starts the game; the dialog is waited
            // for because a black screen comes first.
            Game.Shown<MainMenu>().OnPlayButtonClick();
            Game.Shown<Difficulty>().OnOkButtonClick();
            Assert.True(Game.Until(() => Game.Shown<DialogPanel>() != null));
            return app;
        }

        /// <summary>
        /// Waits until the dialog's plate has slid in (its lines and choices are off the screen
        /// until then).
        /// </summary>
        internal static DialogPanel PlateShown()
        {
            // The plate's position is compared exactly with the stored open position, so the wait
            // ends only when the slide has reached its end value.
            Assert.True(Game.Until(() => Game.Shown<DialogPanel>() != null
                && Game.Field<Transform>(Game.Shown<DialogPanel>(), "m_dialogPlate").localPosition == Game.Field<Vector3>(Game.Shown<DialogPanel>(), "m_dialogPlateOpenedPosition")));
            return Game.Shown<DialogPanel>();
        }

        /// <summary>
        /// Clicks through the shown dialog (each line typed to its end, then advanced), picking
        /// the given choices, until no dialog is shown.
        /// </summary>
        internal static void PlayDialog(params int[] choices)
        {
            // Index into choices, advanced each time a choice is shown; a dialog offering more
            // choices than were passed makes the array access throw and fails the test.
            int next = 0;
            Assert.True(Game.Until(() => Game.Shown<DialogPanel>() != null));
            // Each evaluation makes at most one click and returns false until no DialogPanel is
            // shown, so clicks and waiting interleave and the panel gets time between clicks.
            Assert.True(Game.Until(() =>
            {
                DialogPanel panel = Game.Shown<DialogPanel>();
                if (panel == null)
                    return true;
                // The plate is off the screen until it slides in; a black screen covers it.
                if (Game.Field<Transform>(panel, "m_dialogPlate").localPosition != Game.Field<Vector3>(panel, "m_dialogPlateOpenedPosition")
                    || Game.Shown<BlackScreen>() != null)
                    return false;
                // A shown choice takes the next given index; otherwise OnClick either finishes the
                // line being typed or moves on, as the intro test shows.
                if (Game.Field<GameObject>(panel, "m_chooseElement").activeInHierarchy)
                    panel.OnVariantButtonClick(choices[next++]);
                else
                    panel.OnClick();
                return false;
            }));
        }

        /// <summary>
        /// The intro played (first choice), then the prolog's quests completed from the console:
        /// the report is the open quest.
        /// </summary>
        internal static void PlayToTheReport()
        {
            PlayDialog(0);
            // Eight quests completed from the console; the first story test expects clues at 8
            // afterwards and only the report still open.
            foreach (string quest in new[] { "q_overview", "q_tools", "q_decrypt", "q_assembly", "q_prints", "q_compare", "q_lock", "q_interrogate" })
                Game.Type("completequest " + quest);
        }

        /// <summary>
        /// From the report (see PlayToTheReport): the report's quest clicked in the task book and
        /// its choice made; the new chapter's first quest, bought with two gold stars in the task
        /// book, plays the invisible-ink dialog.
        /// </summary>
        internal static void PlayTheBranch(int choice)
        {
            Game.Shown<IngamePanel>().OnStarMenuButtonClick();
            // The row's type is only known as a MonoBehaviour here, so its OnClick is called by
            // name through Engine.Call with no arguments.
            Engine.Call(QuestRow("q_report"), "OnClick", null);
            PlayDialog(choice);
            // Sets the stars the summary speaks of just before the next quest is bought, so the
            // book's second opening can pay for it.
            Game.Type("setvariable goldStar 2");
            Game.Shown<IngamePanel>().OnStarMenuButtonClick();
            Engine.Call(QuestRow("Reval_invisible_ink"), "OnClick", null);
            PlayDialog();
        }

        internal static MonoBehaviour QuestRow(string questId)
        {
            // Reads each shown row's QuestID through reflection; null when no shown row has that
            // id.
            return Shown("QuestTabItem").FirstOrDefault(q => (string)Property(q, "QuestID") == questId);
        }

        // ---- Reading what is shown ----


        internal static object Property(object target, string name)
        {
            // GetProperty returns null for an unknown name, so a wrong property name ends here in
            // a NullReferenceException.
            return target.GetType().GetProperty(name).GetValue(target);
        }

        /// <summary>
        /// The shown components of a type internal to the game.
        /// </summary>
        internal static List<MonoBehaviour> Shown(string type)
        {
            // Matches the simple type name, not the namespace; FindObjectsOfType leaves out
            // inactive objects, which is what shown means here.
            return Object.FindObjectsOfType<MonoBehaviour>().Where(m => m.GetType().Name == type).ToList();
        }

        private static string Text(object target, string field)
        {
            return Game.Field<TMP_Text>(target, field).text;
        }

        // ---- Storyline ----

        [Fact]
        public void ANewGameStartsAtThePrologAndTheReportsChoiceMovesTheChapterOnAcrossARestart()
        {
            ApplicationContainer app = NewGame();
            StorylineController story = app.StorylineController;
            Assert.Equal("prolog", story.CurrentChapterID);
            // A new game is expected in the prolog with only the chain's first quest open.
            Assert.Equal(new[] { "first" }, story.OpenedQuests.Select(q => q.QuestID));

            // The intro's end closes the first quest and opens the prolog's clues.
            PlayToTheReport();
            Assert.Equal(QuestStatus.Completed, story.GetQuestStatus("first"));
            Assert.Equal(8, story.GetVariable("clues"));
            Assert.Equal(new[] { "q_report" }, story.OpenedQuests.Select(q => q.QuestID));

            // Choice 1 at the report moves the story to the "doubt" chapter; StoryPath keeps the
            // chapters in the order they were entered.
            PlayTheBranch(1);
            Assert.Equal("doubt", story.CurrentChapterID);
            Assert.Equal(new[] { "prolog", "doubt" }, story.StoryPath);
            // The branch also writes a game-state flag, read with 0 as the default when it is
            // absent.
            Assert.Equal(1, app.DataBaseHolder.GameState.GetStateIntValue("pin_doubt_visible", 0));
            Assert.Equal(QuestStatus.Completed, story.GetQuestStatus("Reval_invisible_ink"));
            Assert.Equal(new[] { "q_ending" }, story.OpenedQuests.Select(q => q.QuestID));

            // Replayed after the branch, the report starts past its choice.
            Game.Type("dodialog 003_report");
            PlayDialog();
            Assert.Equal("doubt", story.CurrentChapterID);

            // After the restart the chapter, path, variables and quest states are all expected as
            // they were before it.
            story = Game.Restart().StorylineController;
            Assert.Equal("doubt", story.CurrentChapterID);
            Assert.Equal(new[] { "prolog", "doubt" }, story.StoryPath);
            Assert.Equal(8, story.GetVariable("clues"));
            Assert.Equal(QuestStatus.Completed, story.GetQuestStatus("q_report"));
            Assert.Equal(new[] { "q_ending" }, story.OpenedQuests.Select(q => q.QuestID));
        }

        [Fact]
        public void ARestartBeforeTheReportsChoiceKeepsTheCompletedChainClosed()
        {
            NewGame();
            PlayToTheReport();
            Game.Shown<IngamePanel>().OnStarMenuButtonClick();
            Engine.Call(QuestRow("q_report"), "OnClick", null);
            // Waiting for the plate makes sure the report's dialog has started before the restart.
            PlateShown();

            // The chain's last quest done, the program restarts before the chapter changes: its
            // completed first quest is not opened again.
            StorylineController story = Game.Restart().StorylineController;
            Assert.Equal("prolog", story.CurrentChapterID);
            Assert.Equal(QuestStatus.Completed, story.GetQuestStatus("first"));
            Assert.Empty(story.OpenedQuests);
        }

        [Fact]
        public void TheInkQuestInTheTaskBookBringsTheTutorialsStepAfterWhichTheHubShowsItsPins()
        {
            ApplicationContainer app = NewGame();
            PlayToTheReport();
            Game.Shown<IngamePanel>().OnStarMenuButtonClick();
            Engine.Call(QuestRow("q_report"), "OnClick", null);
            PlayDialog(0);
            Assert.Equal(new[] { "Reval_invisible_ink" }, app.StorylineController.OpenedQuests.Select(q => q.QuestID));

            // Each opening of the book shows the tutorial's next step: 140 and 141, then 148.
            string step = app.GlobalConst.TUTORIAL_STEP_NUMBER;
            // Before each of the three openings the key for step 148 is still absent, and after
            // the loop it is present, so it is written during the third opening or closing.
            for (int opening = 0; opening < 3; opening++)
            {
                Assert.False(app.DataBaseHolder.GameState.HasKey(step + 148));
                Game.Shown<IngamePanel>().OnStarMenuButtonClick();
                // Only the first opening checks the tutorial text and the row's title.
                if (opening == 0)
                {
                    Assert.Equal("Look at the first quest in the list: it shows what to do next.", Game.Field<UnityEngine.UI.Text>(Game.Shown<TaskWindow>(), "m_tutorText").text);
                    Assert.Equal("Reveal the invisible ink", Text(QuestRow("Reval_invisible_ink"), "m_questName"));
                }
                Game.Shown<TaskWindow>().OnCloseButtonClick();
                Assert.True(Game.Until(() => Game.Shown<TaskWindow>() == null));
            }
            Assert.True(app.DataBaseHolder.GameState.HasKey(step + 148));
            // No map pins are shown before the ink's dialog has run.
            Assert.Null(Game.Shown<Assets.Scripts.Core.Level.MapHub.MapHubItem>());

            // Bought, the ink's dialog sets off the earthquake, and the hub shows the chapters' pins.
            Game.Type("setvariable goldStar 2");
            Game.Shown<IngamePanel>().OnStarMenuButtonClick();
            Engine.Call(QuestRow("Reval_invisible_ink"), "OnClick", null);
            PlayDialog();
            Assert.True(Game.Until(() => Game.Shown<Assets.Scripts.Core.Level.MapHub.MapHubItem>() != null));
            // The pins are sorted by id because FindObjectsOfType gives them in no set order.
            Assert.Equal(new[] { "prolog", "trust" }, Object.FindObjectsOfType<Assets.Scripts.Core.Level.MapHub.MapHubItem>().Select(p => p.MapPinId).OrderBy(p => p));
        }

        // ---- Dialogs ----

        [Fact]
        public void TheIntroTypesItsLinesSkipsToTheChoiceBranchesAndEndsBackInTheGame()
        {
            ApplicationContainer app = NewGame();
            DialogPanel panel = PlateShown();
            TMP_Text line = Game.Field<TMP_Text>(panel, "m_dialogTextArea");
            const string first = "You came at last, detective. Something was stolen from my study.";
            // Ten frames into the first line only part of it is typed: the shown text must be a
            // prefix of the line, at least one character long and shorter than the whole line.
            Game.Frames(10);
            Assert.StartsWith(line.text, first);
            Assert.InRange(line.text.Length, 1, first.Length - 1);
            // A click while the line is being typed completes it instead of moving on.
            panel.OnClick();
            Assert.Equal(first, line.text);
            Assert.Equal("Emet", Text(panel, "m_nameTextAreaRight"));

            // The skip passes the next line and stops at the choice.
            panel.OnSkipButtonClick();
            Assert.True(Game.Until(() => Game.Field<GameObject>(panel, "m_chooseElement").activeInHierarchy));
            Assert.Equal("I will take the case.", Text(panel, "m_choose1Text"));
            Assert.Equal("Tell me more first.", Text(panel, "m_choose2Text"));
            // The second option, index 1, is expected to store 2 in introAnswer.
            panel.OnVariantButtonClick(1);
            Assert.Equal(2, app.StorylineController.GetVariable("introAnswer"));

            // The node after the choice announces the new task with the next line.
            Assert.True(Game.Until(() => line.text == "Then come. Everything is as the thief left it."));
            // Single fails unless the new-task notice is shown exactly once.
            MonoBehaviour newTask = Shown("NewTaskInfo").Single();
            Assert.Equal("Look around the hotel room", Text(newTask, "m_taskText"));
            panel.OnClick();
            Assert.True(Game.Until(() => Game.Shown<DialogPanel>() == null && Shown("NewTaskInfo").Count == 0));
            Assert.NotNull(Game.Shown<IngamePanel>());
            // The saved not-completed-dialog entry is empty once the dialog has ended.
            Assert.Equal(string.Empty, app.DataBaseHolder.GameState.GetStateStringValue(app.GlobalConst.NOT_COMPLETED_DIALOG));
            Assert.Equal(QuestStatus.Completed, app.StorylineController.GetQuestStatus("first"));
        }

        // ---- Dialog zoom and backgrounds ----

        [Fact]
        public void TheIntrosBackgroundComesBackAfterADialogAndThePhotoDialogZoomsUntilItsCloseAction()
        {
            ApplicationContainer app = NewGame();
            PlateShown();
            // The intro's background object is kept to check below that the same object comes
            // back, not a new one.
            MonoBehaviour back = Shown("DialogBackground").Single();
            Assert.Equal("HotelRoom", app.DataBaseHolder.GameState.GetStateStringValue("lastBackground"));
            Assert.True(app.DataBaseHolder.GameState.HasKey("location_HotelRoom_visited"));
            // The intro ends with the camera flying over the town, without the background.
            PlayDialog(0);
            Assert.Empty(Shown("DialogBackground"));

            // The console starts a dialog by its id; this one shows a zoom and a message window,
            // both gone once it is played through.
            Game.Type("dodialog 002_photoFound");
            PlateShown();
            Assert.NotNull(Game.Shown<Assets.Scripts.System.Tools.DialogZoom>());
            Assert.NotNull(Game.Shown<ExtendedMessageWindow>());
            PlayDialog();
            Assert.Null(Game.Shown<Assets.Scripts.System.Tools.DialogZoom>());
            Assert.Null(Game.Shown<ExtendedMessageWindow>());
            // Assert.Same checks that the kept background object itself is shown again.
            Assert.Same(back, Shown("DialogBackground").Single());
            Assert.Equal(1, app.StorylineController.GetVariable("document_photo"));
        }

        // ---- Interrogation ----

        private static ExaminationQuestionItem Question(string speechId)
        {
            // Finds a question by the speech id in its data; null while that question is not
            // shown.
            return Object.FindObjectsOfType<ExaminationQuestionItem>().FirstOrDefault(q => q.Data.SpeechID == speechId);
        }

        [Fact]
        public void QuestioningGraysonAsksAPaidQuestionOnlyWithItsStarAndTurnsTheAnswersIntoFacts()
        {
            ApplicationContainer app = NewGame();
            PlayDialog(0);
            Game.Shown<IngamePanel>().OnStarMenuButtonClick();
            Engine.Call(QuestRow("q_interrogate"), "OnClick", null);
            DialogPanel panel = PlateShown();
            TMP_Text line = Game.Field<TMP_Text>(panel, "m_dialogTextArea");
            // Two clicks pass the opening lines and bring up the questions.
            panel.OnClick();
            panel.OnClick();
            Assert.True(Game.Until(() => Question("004_interrogation_q2") != null));
            Assert.Equal("Why is your glass on the study desk?", Text(Question("004_interrogation_q2"), "m_questionText"));
            // The star count on the question shows its price of one.
            Assert.Equal("1", Text(Question("004_interrogation_q2"), "m_starCount"));

            // Without a gold star the paid question only tells so.
            Question("004_interrogation_q2").OnClick();
            Assert.Equal("Not enough gold stars.", Game.Field<UnityEngine.UI.Text>(Object.FindObjectOfType<Tips>(), "m_message").text);
            // The free question is answered, but the quest stays open.
            Question("004_interrogation_q1").OnClick();
            Assert.True(Game.Until(() => line.text == "At the inn until midnight. Ask the innkeeper."));
            Assert.Equal(QuestStatus.Opened, app.StorylineController.GetQuestStatus("q_interrogate"));

            // With a gold star set, the next click returns to the questions: the answered one is
            // gone and its answer is listed first among the facts.
            Game.Type("setvariable goldStar 1");
            panel.OnClick();
            Assert.True(Game.Until(() => Question("004_interrogation_q2") != null && Question("004_interrogation_q1") == null));
            Assert.True(Game.Until(() => Game.Field<List<TextMeshProUGUI>>(panel, "m_factTexts")[0].text == "1) Grayson was at the inn until midnight."));
            Question("004_interrogation_q2").OnClick();
            Assert.True(Game.Until(() => line.text == "I brought Emet a drink. He was alive then."));
            // Asking the paid question spends the star, taking the count back to 0.
            Assert.Equal(0, app.StorylineController.GetVariable("goldStar"));

            panel.OnClick();
            // With both questions answered, the complete button shows and no question remains.
            Assert.True(Game.Until(() => Game.Field<GameObject>(panel, "m_completeExaminationButton").activeInHierarchy && Question("004_interrogation_q2") == null));
            panel.OnCloseExaminationButtonClick();
            Assert.True(Game.Until(() => Game.Shown<DialogPanel>() == null));
            Assert.Equal(QuestStatus.Completed, app.StorylineController.GetQuestStatus("q_interrogate"));
            Assert.Equal(1, app.StorylineController.GetVariable("clues"));
            // The answered fact is stored as a variable whose key joins its parts with '|'.
            Assert.True(app.StorylineController.Variables.ContainsKey("characterInfo|Grayson|fact_glass"));
        }

        // ---- Quests and the task book ----

        private static IEnumerable<string> Rows(TaskWindow book)
        {
            // Reads the window's private list of rows and keeps the active ones, so rows that
            // exist but are hidden don't count.
            return Game.Field<System.Collections.IList>(book, "m_questItems").Cast<MonoBehaviour>()
                .Where(r => r.gameObject.activeInHierarchy).Select(r => (string)Property(r, "QuestID"));
        }

        [Fact]
        public void TheTaskBookListsTheOpenedQuestsAndTheConsoleOpensAndCompletesThem()
        {
            ApplicationContainer app = NewGame();
            // The chain's first quest, which has no previous one, completed from the console.
            Game.Type("completequest first");
            // Completing the first quest opens seven quests at once.
            Assert.Equal(7, app.StorylineController.OpenedQuests.Count);
            PlayDialog(0);
            Game.Shown<IngamePanel>().OnStarMenuButtonClick();
            TaskWindow book = Game.Shown<TaskWindow>();
            // The book's shown rows must match OpenedQuests in the same order.
            Assert.Equal(app.StorylineController.OpenedQuests.Select(q => q.QuestID), Rows(book));
            Assert.Equal("Question Grayson", Text(QuestRow("q_interrogate"), "m_questName"));
            book.OnCloseButtonClick();
            Assert.True(Game.Until(() => Game.Shown<TaskWindow>() == null));

            foreach (string quest in new[] { "q_interrogate", "q_overview", "q_tools", "q_decrypt" })
                Game.Type("completequest " + quest);
            // Four of the seven are completed, raising clues to 4, and the report is opened by
            // hand; the book then shows the three left plus the report.
            Game.Type("openquest q_report");
            Assert.Equal(QuestStatus.Completed, app.StorylineController.GetQuestStatus("q_tools"));
            Assert.Equal(4, app.StorylineController.GetVariable("clues"));
            Game.Shown<IngamePanel>().OnStarMenuButtonClick();
            Assert.Equal(new[] { "q_assembly", "q_prints", "q_lock", "q_report" }, Rows(Game.Shown<TaskWindow>()));
        }

        // ---- Documents, characters, inventory ----

        [Fact]
        public void TheNotebookTabsListTheItemsDocumentsAndCharactersTheStoryUnlocked()
        {
            ApplicationContainer app = NewGame();
            PlayDialog(0);
            // Completing the tools quest and playing the photo dialog unlock one item and one
            // document, as the single active slots show.
            Game.Type("completequest q_tools");
            Game.Type("dodialog 002_photoFound");
            PlayDialog();
            IngamePanel ingame = Game.Shown<IngamePanel>();

            ingame.OnItemsButtonClick();
            InventoryWindow inventory = Game.Shown<InventoryWindow>();
            Assert.Single(Game.Field<List<UnityEngine.UI.Button>>(inventory, "m_itemSlot"), b => b.gameObject.activeInHierarchy);
            // Clicking the first slot opens its description in a message window.
            inventory.OnItemClick(0);
            ExtendedMessageWindow description = Game.Shown<ExtendedMessageWindow>();
            Assert.Equal("Brass tube", Text(description, "m_header"));
            Assert.Equal("A brass tube with a letter rolled inside.", Text(description, "m_message"));
            description.OnCloseButtonClick();

            ingame.OnDocumentsButtonClick();
            // Each notebook tab closes the one shown before it.
            Assert.Null(Game.Shown<InventoryWindow>());
            MonoBehaviour documents = Shown("DocumentsWindow").Single();
            Assert.Single(Game.Field<List<UnityEngine.UI.Button>>(documents, "m_documentsInventorySlot"), b => b.gameObject.activeInHierarchy);
            // The documents window's type is not named here, so its OnItemClick is called by name
            // with slot index 0.
            Engine.Call(documents, "OnItemClick", new object[] { 0 });
            Assert.Equal("The torn photo, put back together.", Text(documents, "m_paperText"));

            ingame.OnCharactersButtonClick();
            Assert.Empty(Shown("DocumentsWindow"));
            List<Assets.Scripts.UI.Panel.CharactersPanel.CharacterElement> characters = Object.FindObjectsOfType<Assets.Scripts.UI.Panel.CharactersPanel.CharacterElement>().ToList();
            // The character keys are sorted because the elements are found in no set order.
            Assert.Equal(new[] { "Avenlee", "Emet" }, characters.Select(c => Game.Field<string>(c, "m_key")).OrderBy(k => k));
            characters.Single(c => Game.Field<string>(c, "m_key") == "Emet").OnCharacterClick();
            MonoBehaviour profile = Shown("CharacterProfileWindow").Single();
            Assert.Equal("Emet", Text(profile, "m_header"));
            Assert.Equal("The owner of the house. He asked for your help.", Text(profile, "m_mainData"));
        }

        // ---- The ending ----

        [Fact]
        public void TheEndingCostsAGoldStarShowsItsBlackScreenAndSlidesThenTheMainMenu()
        {
            ApplicationContainer app = NewGame();
            PlayToTheReport();
            PlayTheBranch(0);
            // One gold star, the ending's price as its row shows.
            Game.Type("setvariable goldStar 1");
            Game.Shown<IngamePanel>().OnStarMenuButtonClick();
            Assert.Equal("1", Text(QuestRow("q_ending"), "m_starCountText"));
            Engine.Call(QuestRow("q_ending"), "OnClick", null);

            DialogPanel panel = PlateShown();
            // The star is already spent once the dialog's plate is shown.
            Assert.Equal(0, app.StorylineController.GetVariable("goldStar"));
            panel.OnClick();
            panel.OnClick();
            // Two clicks lead the dialog into its black screen.
            Assert.True(Game.Until(() => Game.Shown<BlackScreen>() != null));
            Assert.Equal("Some time later...", Game.Field<TMP_Text>(Game.Shown<BlackScreen>(), "m_label2").text);
            PlayDialog();

            ScreenHistory history = Game.Shown<ScreenHistory>();
            Assert.NotNull(history);
            // Counts the slides clicked through; a click is made only while the panel accepts
            // input and its text tween has stopped, so no slide is skipped mid-animation.
            int slides = 0;
            Assert.True(Game.Until(() =>
            {
                if (Game.Shown<ScreenHistory>() == null)
                    return true;
                if (Game.Field<bool>(history, "m_interactable") && !DG.Tweening.TweenExtensions.IsPlaying(Game.Field<DG.Tweening.Tween>(history, "m_doText")))
                {
                    slides++;
                    history.OnClick();
                }
                return false;
            }));
            // The ending must have shown exactly twelve slides before the closing black screen.
            Assert.Equal(12, slides);
            Assert.Equal("Thank you for playing.", Game.Field<TMP_Text>(Game.Shown<BlackScreen>(), "m_label2").text);
            Assert.True(Game.Until(() => Game.Shown<MainMenu>() != null));
            // After the ending, EndStub is the only open quest.
            Assert.Equal(new[] { "EndStub" }, app.StorylineController.OpenedQuests.Select(q => q.QuestID));
        }
    }
}
