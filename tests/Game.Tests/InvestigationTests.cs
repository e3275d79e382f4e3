/*
 * Drives the investigation minigames of the first quests through a freshly booted game and checks
 * what the player would see and what gets saved. Each test calls EnterGame first, which makes a
 * profile, reboots the program and leaves the investigation quests open. The tests then act as the
 * player would: clicks go to handlers called directly or by name through Engine.Call, drags move
 * the simulated mouse, and Game.Type issues typed commands. The results are read from private UI
 * fields through Game.Field, from keys in the saved GameState and from quest status in the
 * StorylineController. The helpers at the end hold the shared input steps, so each test repeats no
 * setup beyond what its own quest needs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Core.Fingerprinting;
using Assets.Scripts.Core.Level;
using Assets.Scripts.Core.Level.LocationOverview;
using Assets.Scripts.Core.Level.ToolsInspection;
using Assets.Scripts.Core.Level.ToolsInspection.ObjectScripts;
using Assets.Scripts.Core.Level.TutorialCore;
using Assets.Scripts.Core.Puzzle;
using Assets.Scripts.Core.Storyline;
using Assets.Scripts.System.Application;
using Assets.Scripts.UI.Panel.FingerprintComparisonPanel;
using Assets.Scripts.UI.Panel.IngamePanel;
using Assets.Scripts.UI.Panel.MainMenu;
using Assets.Scripts.UI.Window.CreateProfile;
using Assets.Scripts.UI.Window.Difficulty;
using Assets.Scripts.UI.Window.MessageWindow;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The investigation minigames the first quests open: tools inspection, location overview,
    /// fingerprinting and comparison, the assembly and decryption puzzles.
    /// </summary>
    public class InvestigationTests
    {
        [Fact]
        public void InspectingTheTubesHotSpotsShowsTheirCommentsAndCompletesTheQuest()
        {
            ApplicationContainer app = EnterGame();
            // q_tools is only opened here, so the attempt fails; the lines that follow rely on
            // that call having built the inspection preset whose first tool's hot spots they read.
            Assert.False(app.StorylineController.TryToCompleteQuest("q_tools"));
            IngamePanel panel = app.UIController.IngamePanel;
            // The list is in the preset's order: index 0 is the cap, index 1 stays hidden until
            // the tube is clicked open, and index 2 appears only after the opening finishes.
            List<ToolsInspectionHotSpot> spots = app.ToolsInspectionController.ToolInspectionPreset.Tools[0].HotSpots;
            TI_Tubus tube = app.ToolsInspectionController.ToolInspectionPreset.GetComponentInChildren<TI_Tubus>();
            Assert.False(spots[1].gameObject.activeSelf);

            // As the hot spots' buttons do: the first and the last report their inspection, the
            // second opens the tube, whose opening reports it.
            spots[0].OnClickHotSpot(false);
            // After the first spot and the first tube click, the second spot shows and exactly one
            // comment is listed.
            tube.Tubus_1Click();
            Assert.True(spots[1].gameObject.activeSelf);
            Assert.Equal(new[] { "A brass tube, sealed with a cap." }, Comments(panel));
            spots[1].OnClickHotSpot(true);
            tube.Tubus_2Click();
            // The opening plays over frames, so the third spot is waited for rather than checked
            // at once.
            Assert.True(Game.Until(() => spots[2].gameObject.activeSelf));
            Assert.Equal(new[] { "A brass tube, sealed with a cap.", "The cap unscrews: the tube opens." }, Comments(panel));
            // The all-inspected button stays hidden with two of the three spots done; only the
            // third spot's inspection shows it and writes its GameState key.
            Assert.False(Game.Field<Button>(panel, "m_allInspectedButton").gameObject.activeInHierarchy);
            spots[2].OnClickHotSpot(false);
            Assert.Equal(3, Comments(panel).Count);
            Assert.True(Game.Field<Button>(panel, "m_allInspectedButton").gameObject.activeInHierarchy);
            Assert.True(app.DataBaseHolder.GameState.HasKey("TI_Tubus_3_inspected"));

            // Closing through the completed-inspection handler is what completes q_tools; the
            // frame lets the preset's destruction take effect.
            panel.OnCloseCompleteTI();
            Game.Frames(1);
            // A destroyed UnityEngine.Object compares equal to null through Unity's overloaded ==,
            // which Assert.Null would not see, hence the explicit comparison.
            Assert.True(app.ToolsInspectionController.ToolInspectionPreset == null);
            Assert.True(app.StorylineController.QuestChain["q_tools"].IsComplete);
            // Completing the quest adds one to the clues variable, which starts at zero for this
            // profile.
            Assert.Equal(1, app.StorylineController.GetVariable("clues"));

            // The closed inspection answers no more: a tool of a next inspection finishing
            // reports all inspected from that one alone.
            int reports = 0;
            // The local counter catches any raise of the all-tools event after the inspection is
            // gone; the event's name is used as it stands.
            app.EventHolder.OnAllToolsInspectedEvenet += () => reports++;
            app.EventHolder.OnAllHotSpotInspected();
            Assert.Equal(0, reports);
        }

        [Fact]
        public void WithTheGogglesOnTheTubeTakesThemOffAndOpensOnceTheyAre()
        {
            ApplicationContainer app = EnterGame();
            app.StorylineController.TryToCompleteQuest("q_tools");
            IngamePanel panel = app.UIController.IngamePanel;
            List<ToolsInspectionHotSpot> spots = app.ToolsInspectionController.ToolInspectionPreset.Tools[0].HotSpots;
            TI_Tubus tube = app.ToolsInspectionController.ToolInspectionPreset.GetComponentInChildren<TI_Tubus>();
            // The cursor toggle puts the goggles on before any spot is touched, so the tube's
            // opening runs with them on.
            panel.OnChangeCursorTI();
            Assert.True(app.ToolsInspectionController.GogglesOn.gameObject.activeSelf);

            spots[0].OnClickHotSpot(false);
            tube.Tubus_1Click();
            spots[1].OnClickHotSpot(true);
            tube.Tubus_2Click();
            // The second tube click first swaps the goggles to off, which takes up to 90 frames
            // here.
            Assert.True(Game.Until(() => app.ToolsInspectionController.GogglesOff.gameObject.activeSelf, 90));
            Assert.False(app.ToolsInspectionController.GogglesOn.gameObject.activeSelf);
            // Twenty frames after the goggles come off the third spot is still hidden, and it
            // shows within 60 more: the tube opens only after the goggles are removed.
            Game.Frames(20);
            Assert.False(spots[2].gameObject.activeSelf);
            Assert.True(Game.Until(() => spots[2].gameObject.activeSelf, 60));
            // Two comments, because the third spot is shown but not yet inspected.
            Assert.Equal(2, Comments(panel).Count);
        }

        [Fact]
        public void TypedCompleteCurrentMinigameClosesTheInspectionAndCompletesItsQuest()
        {
            ApplicationContainer app = EnterGame();
            app.StorylineController.TryToCompleteQuest("q_tools");
            // The command comes through typed input alone; no hot spot is clicked before it.
            Game.Type("completecurrentminigame");
            Assert.True(app.ToolsInspectionController.ToolInspectionPreset == null);
            Assert.True(app.StorylineController.QuestChain["q_tools"].IsComplete);
        }

        [Fact]
        public void CollectedToolsAreCrossedOutAndTheLastCompletesTheQuest()
        {
            ApplicationContainer app = EnterGame();
            Assert.False(app.StorylineController.TryToCompleteQuest("q_overview"));
            IngamePanel panel = app.UIController.IngamePanel;
            // The failed completion attempt opened the location overview, which is fetched as the
            // shown instance.
            LocationOverview location = Game.Shown<LocationOverview>();
            List<LocationOverviewToolBase> tools = location.LOCurrentBranchTools.ToList();
            // Only active words count, since the panel's list can hold more entries than the
            // branch has tools; names are then compared pairwise and in order.
            List<TextMeshProUGUI> words = Game.Field<List<TextMeshProUGUI>>(panel, "m_wordsList").Where(w => w.gameObject.activeSelf).ToList();
            Assert.Equal(tools.Select(t => t.name), words.Select(w => w.name));
            Assert.Equal("Pocket watch", words[0].text);

            tools[0].OnToolClick();
            // A word is crossed out by an Image appearing under it, which happens over frames
            // after the click.
            Assert.True(Game.Until(() => words[0].GetComponentInChildren<Image>() != null, 90));
            // The collected tool's GameState key is the tool's object name.
            Assert.True(app.DataBaseHolder.GameState.HasKey(tools[0].name));
            Assert.Null(words[1].GetComponentInChildren<Image>());
            Assert.False(Game.Field<Button>(panel, "m_allToolCollected").gameObject.activeInHierarchy);
            foreach (LocationOverviewToolBase tool in tools.Skip(1))
                tool.OnToolClick();
            Assert.True(Game.Until(() => Game.Field<Button>(panel, "m_allToolCollected").gameObject.activeInHierarchy, 90));
            // Each word ends with exactly one Image, so no word is crossed out twice.
            Assert.All(words, w => Assert.Single(w.GetComponentsInChildren<Image>()));

            panel.OnCompleteLevelPreviewLocation();
            Game.Frames(1);
            // The overview object is destroyed once the completion handler has run for a frame.
            Assert.True(location == null);
            Assert.True(app.StorylineController.QuestChain["q_overview"].IsComplete);
            Assert.Equal(1, app.StorylineController.GetVariable("clues"));
        }

        [Fact]
        public void PowderBrushAndPhotoTakeThePrintAndCompleteTheQuest()
        {
            ApplicationContainer app = EnterGame();
            Assert.False(app.StorylineController.TryToCompleteQuest("q_prints"));
            IngamePanel panel = app.UIController.IngamePanel;
            // Unity appends (Clone) to instantiated objects; Single fails if there is no such
            // print or more than one.
            FingerprintingTool print = Object.FindObjectsOfType<FingerprintingTool>().Single(t => t.name == "glass(Clone)");

            panel.OnPowderButtonFP();
            // Powder switches on every tool collider zone of the print and hides its covering
            // image.
            Assert.True(Game.Until(() => print.AllToolColliders.All(zone => zone.activeSelf), 60));
            Assert.False(print.HiddingImage.activeSelf);

            // Closed with the brush taken and a stroke laid, no tool stays active and no mask is
            // left; reopened, the print is powdered again.
            panel.OnBrushButtonFP();
            // The mouse button is held across one frame while the print is hovered, which lays one
            // brush stroke as a mask.
            Input.Press(KeyCode.Mouse0);
            Engine.Call(print, "OnMouseOver", null);
            Game.Frames(1);
            Input.Release(KeyCode.Mouse0);
            Transform masks = Game.Field<GameObject>(app.FingerprintingController, "m_maskHolder").transform;
            Assert.Equal(1, masks.childCount);
            panel.OnCloseFingerprintringButton();
            Game.Frames(1);
            // After closing, no tool is active and the stroke's mask is removed from the holder.
            Assert.Equal(string.Empty, app.FingerprintingController.ActiveToolId);
            Assert.Equal(0, masks.childCount);
            // Reopen finds the print again, since the closed one was destroyed; it comes back
            // powdered.
            print = Reopen(app);
            Assert.False(print.HiddingImage.activeSelf);

            panel.OnBrushButtonFP();
            Input.Press(KeyCode.Mouse0);
            // Entering every zone with the button held sweeps the whole print, hiding the dirty
            // layer and saving brush under FP_ plus the object's name.
            foreach (GameObject zone in print.AllToolColliders)
                Engine.Call(zone.GetComponent<FingerprintingCollider>(), "OnMouseEnter", null);
            Game.Frames(1);
            Input.Release(KeyCode.Mouse0);
            Assert.False(print.DirtyFingerprinting.gameObject.activeSelf);
            Assert.Equal("brush", app.DataBaseHolder.GameState.GetStateStringValue("FP_glass(Clone)"));

            // Closed and reopened, the brushed print comes back powdered and swept: only the photo
            // is left.
            panel.OnCloseFingerprintringButton();
            Game.Frames(1);
            print = Reopen(app);
            Assert.False(print.HiddingImage.activeSelf);
            Assert.False(print.DirtyFingerprinting.gameObject.activeSelf);
            Assert.All(print.AllToolColliders, zone => Assert.False(zone.activeSelf));
            // The order is powder, brush, photo; only the photo remains usable for a brushed
            // print.
            Assert.Equal(new[] { false, false, true }, new[] { panel.PowderFPButton, panel.BrushFPButton, Game.Field<Button>(panel, "m_photoFPButton") }.Select(b => b.interactable));

            panel.OnPhotoButtonFP();
            Input.Press(KeyCode.Mouse0);
            Engine.Call(print, "OnMouseOver", null);
            Game.Frames(1);
            Input.Release(KeyCode.Mouse0);
            // The complete button appears only once the photo's message window is confirmed.
            Assert.False(Game.Field<Button>(panel, "m_completeFPButton").gameObject.activeInHierarchy);
            Game.Shown<ExtendedMessageWindow>().OnOkButtonClick();
            Assert.True(Game.Field<Button>(panel, "m_completeFPButton").gameObject.activeInHierarchy);
            panel.OnCompleteFingerprintingButton();
            Game.Frames(1);
            Assert.True(print == null);
            Assert.True(app.StorylineController.QuestChain["q_prints"].IsComplete);
        }

        [Fact]
        public void OnlyTheOwnersCardMatchesTheEvidencePrintAndRecordsIt()
        {
            ApplicationContainer app = EnterGame();
            FingerprintComparisonPanel panel = OpenComparison(app);
            // Five cards are active, in this order; Emet's is the evidence print's owner.
            Assert.Equal(new[] { CharacterId.Grayson, CharacterId.Librarian, CharacterId.Major, CharacterId.Policeman, CharacterId.Emet },
                panel.PersonFiles.Where(card => card.gameObject.activeSelf).Select(card => card.Character));

            DropOnPrint(panel, CharacterId.Grayson);
            // After 120 frames with a wrong card the panel is still shown, nothing is recorded and
            // q_compare is still only opened.
            Game.Frames(120);
            Assert.NotNull(Game.Shown<FingerprintComparisonPanel>());
            Assert.Equal(0, app.StorylineController.GetVariable("characterInfo_Emet_fingerprint"));
            Assert.Equal(QuestStatus.Opened, app.StorylineController.GetQuestStatus("q_compare"));

            DropOnPrint(panel, CharacterId.Emet);
            // The match is recorded as soon as the owner's card is dropped, before the reveal
            // plays.
            Assert.Equal(1, app.StorylineController.GetVariable("characterInfo_Emet_fingerprint"));
            // During the reveal the tutorial's step, still shown, is closed and the close button
            // pressed: the panel still closes by itself.
            Game.Frames(1);
            Game.Shown<TutorialPanelUI>().OnButtonClick();
            PressClose(panel);
            Assert.NotNull(Game.Shown<FingerprintComparisonPanel>());
            // The panel closes on its own within 150 frames and only then is q_compare completed.
            Assert.True(Game.Until(() => Game.Shown<FingerprintComparisonPanel>() == null, 150));
            Assert.Equal(QuestStatus.Completed, app.StorylineController.GetQuestStatus("q_compare"));

            // Asked for again while it is open, the panel takes the new print.
            app.EventHolder.ShowFingerprintComparisonPanel("Emet");
            // The second request, made while the panel is open, replaces the owner it was opened
            // with.
            app.EventHolder.ShowFingerprintComparisonPanel("Grayson");
            Assert.Equal("Grayson", Game.Field<string>(Game.Shown<FingerprintComparisonPanel>(), "m_fingerprintOwner"));
        }

        [Fact]
        public void TheCloseButtonPressedDuringTheMatchsRevealLeavesThePanelToCompleteTheQuest()
        {
            ApplicationContainer app = EnterGame();
            FingerprintComparisonPanel panel = OpenComparison(app);
            // A wrong card first, and the tutorial's step it brings closed: the button is live.
            DropOnPrint(panel, CharacterId.Grayson);
            Game.Frames(1);
            Game.Shown<TutorialPanelUI>().OnButtonClick();
            Assert.True(Game.Field<Button>(panel, "m_buttonClose").interactable);

            DropOnPrint(panel, CharacterId.Emet);
            PressClose(panel);
            // The press during the reveal does not close the panel at once; it still closes itself
            // and completes the quest.
            Assert.NotNull(Game.Shown<FingerprintComparisonPanel>());
            Assert.True(Game.Until(() => Game.Shown<FingerprintComparisonPanel>() == null, 150));
            Assert.Equal(QuestStatus.Completed, app.StorylineController.GetQuestStatus("q_compare"));
        }

        [Fact]
        public void PlacedTilesAreKeptAcrossVisitsAndTheAssembledPhotoCompletesTheQuest()
        {
            ApplicationContainer app = EnterGame();
            Assert.False(app.StorylineController.TryToCompleteQuest("q_assembly"));
            // Tiles are sorted by name, so each index refers to the same tile on every visit.
            List<LevelItem> tiles = Tiles("AssemblyPuzzleItem");
            // One unit to the side of its true place is not close enough, so the tile is not
            // placed.
            Drag(tiles[0], Get<Vector3>(tiles[0], "TruePosition") + new Vector3(1f, 0f, 0f));
            Assert.False(Get<bool>(tiles[0], "IsPlased"));
            Drag(tiles[0], Get<Vector3>(tiles[0], "TruePosition"));
            Drag(tiles[1], Get<Vector3>(tiles[1], "TruePosition"));
            // Placing the first two tiles saves progress under PUZZLE_PLACED joined with _photo_1.
            Assert.True(app.DataBaseHolder.GameState.HasKey(app.GlobalConst.PUZZLE_PLACED + "_photo_1"));
            app.UIController.IngamePanel.OnPuzzleCloseButtonClick();
            Game.Frames(1);
            // Closing the puzzle destroys all its tiles.
            Assert.Empty(Tiles("AssemblyPuzzleItem"));

            app.StorylineController.TryToCompleteQuest("q_assembly");
            tiles = Tiles("AssemblyPuzzleItem");
            // On the second visit the two placed tiles come back placed, at their true local
            // positions and no longer draggable.
            Assert.Equal(new[] { true, true, false, false }, tiles.Select(t => Get<bool>(t, "IsPlased")));
            Assert.Equal(Get<Vector3>(tiles[1], "TruePosition"), tiles[1].transform.localPosition);
            Assert.False(Get<bool>(tiles[1], "IsDragable"));
            Drag(tiles[2], Get<Vector3>(tiles[2], "TruePosition"));
            Drag(tiles[3], Get<Vector3>(tiles[3], "TruePosition"));
            Assert.True(app.DataBaseHolder.GameState.HasKey("photo_completed"));
            // The last tile saves photo_completed at once, while the quest completes only after
            // further frames.
            Assert.True(Game.Until(() => app.StorylineController.QuestChain["q_assembly"].IsComplete, 90));
            Assert.Empty(Tiles("AssemblyPuzzleItem"));
        }

        [Fact]
        public void ASecondHintPressedDuringTheFirstHintsMoveIsNotCharged()
        {
            ApplicationContainer app = EnterGame();
            app.StorylineController.TryToCompleteQuest("q_assembly");
            List<LevelItem> tiles = Tiles("AssemblyPuzzleItem");
            int hints = app.DataBaseHolder.Profiles.CurrentProfile.HintCount;
            // At least two hints are needed so that a wrongful second charge would show in the
            // count.
            Assert.True(hints > 1);
            app.UIController.IngamePanel.OnHintButtonClick();
            // The second press comes two frames into the first hint's move.
            Game.Frames(2);
            app.UIController.IngamePanel.OnHintButtonClick();
            Assert.True(Game.Until(() => Get<bool>(tiles[0], "IsPlased"), 60));
            Game.Frames(30);
            // Thirty frames after the first tile is placed, only one hint has been spent and only
            // one tile moved.
            Assert.Equal(hints - 1, app.DataBaseHolder.Profiles.CurrentProfile.HintCount);
            Assert.Single(tiles, t => Get<bool>(t, "IsPlased"));
        }

        [Fact]
        public void BothManuscriptsSolvedInOneVisitAreSavedAndCompleteTheQuest()
        {
            ApplicationContainer app = EnterGame();
            Assert.False(app.StorylineController.TryToCompleteQuest("q_decrypt"));
            List<DecryptionPuzzleItem> tiles = Manuscript();
            // The first tile is placed; the second is then dropped on the same place.
            Drag(tiles[0], tiles[0].TruePosition);
            // A tile dropped onto one already lying there goes back.
            Drag(tiles[1], tiles[0].TruePosition);
            Assert.False(tiles[1].IsPlased);
            // The rejected tile slides back to its start position over up to 30 frames.
            Assert.True(Game.Until(() => tiles[1].transform.localPosition == tiles[1].StartPosition, 30));
            foreach (DecryptionPuzzleItem tile in tiles.Skip(1))
                Drag(tile, tile.TruePosition);
            Assert.True(app.DataBaseHolder.GameState.HasKey("letter_0_completed"));
            // The solved manuscript saves its completion key and its word.
            Assert.Equal("KEY", app.DataBaseHolder.GameState.GetStateStringValue("letter_0_word"));

            // The press punches the word, and the next manuscript comes in the same visit.
            List<TextMeshProUGUI> facts = Game.Field<List<TextMeshProUGUI>>(app.UIController.IngamePanel, "m_decryptionFacts");
            // The punched word is shown in its fact text with only the first letter in capitals.
            Assert.True(Game.Until(() => facts[0].text == "Key", 400));
            // The next manuscript's tiles sit two levels under an object named letter_2(Clone),
            // and all of them must have come in before it is solved.
            Assert.True(Game.Until(() => Object.FindObjectsOfType<DecryptionPuzzleItem>().All(t => t.transform.parent.parent.name == "letter_2(Clone)"), 120));
            tiles = Manuscript();
            foreach (DecryptionPuzzleItem tile in tiles)
                Drag(tile, tile.TruePosition);
            Assert.True(Game.Until(() => app.StorylineController.QuestChain["q_decrypt"].IsComplete, 400));
            // Solving the second manuscript completes q_decrypt and fills the second fact and its
            // saved word.
            Assert.Equal("Door", facts[1].text);
            Assert.Equal("DOOR", app.DataBaseHolder.GameState.GetStateStringValue("letter_1_word"));
        }

        /// <summary>
        /// A player past the first play and the intro: a profile made through its window, the
        /// first play's difficulty chosen; the program started again, the game entered as the main
        /// menu's Play does for a returning player (the hub), and the intro's first quest closed as
        /// the intro's end closes it, which opens the investigation quests.
        /// </summary>
        private static ApplicationContainer EnterGame()
        {
            // The profile made through the window is created with the debug flag on.
            Game.NewProfile(debug: true);
            Game.Shown<MainMenu>().OnPlayButtonClick();
            Game.Shown<Difficulty>().OnOkButtonClick();

            // Saving PlayerPrefs before the reboot lets the restarted program find the profile and
            // first-play choice.
            PlayerPrefs.Save();
            // The program is booted again over the same persistent data path.
            ApplicationContainer app = Game.Boot(Application.persistentDataPath, true);
            Assert.True(Game.Until(() => Game.Shown<MainMenu>() != null));
            // Play and the hub are raised as events, the way the main menu and a returning player
            // reach them.
            app.EventHolder.OnPlayButtonClick();
            app.EventHolder.ShowMainHub();
            // Closing the intro's completed quest opens the investigation quests; q_tools among
            // them is checked.
            app.StorylineController.CloseCompletedQuest();
            Assert.Contains(app.StorylineController.OpenedQuests, q => q.QuestID == "q_tools");
            Assert.NotNull(Game.Shown<IngamePanel>());
            return app;
        }

        /// <summary>
        /// Drags a tile with the mouse to a place in its parent and drops it there.
        /// </summary>
        private static void Drag(LevelItem tile, Vector3 place)
        {
            // The mouse is put over the tile before the press so the drag starts on it.
            Input.mousePosition = Camera.main.WorldToScreenPoint(tile.transform.position);
            Input.Press(KeyCode.Mouse0);
            tile.OnMouseDown();
            Game.Frames(1);
            // The target is in the parent's local space (as TruePosition is), so it goes through
            // the parent's TransformPoint before projection to the screen.
            Input.mousePosition = Camera.main.WorldToScreenPoint(tile.transform.parent.TransformPoint(place));
            Game.Frames(2);
            Input.Release(KeyCode.Mouse0);
            tile.OnMouseUp();
            Game.Frames(1);
        }

        /// <summary>
        /// The glass's print taken, its comparison is a quest of the task book (among its rows
        /// with three more quests done): opened from there.
        /// </summary>
        private static FingerprintComparisonPanel OpenComparison(ApplicationContainer app)
        {
            // The comparison quest opens only after these four are done, so each is completed with
            // a typed command.
            foreach (string quest in new[] { "q_interrogate", "q_overview", "q_tools", "q_prints" })
                Game.Type("completequest " + quest);
            app.UIController.IngamePanel.OnStarMenuButtonClick();
            // The task book's row for q_compare is clicked by calling its OnClick by name.
            Engine.Call(StoryTests.QuestRow("q_compare"), "OnClick", null);
            return Game.Shown<FingerprintComparisonPanel>();
        }

        /// <summary>
        /// Takes a suspect's card out of the folder and drags it onto the evidence print.
        /// </summary>
        private static void DropOnPrint(FingerprintComparisonPanel panel, CharacterId id)
        {
            PersonFingerprintFile card = panel.PersonFiles.Single(c => c.Character == id);
            card.OnPointerDown();
            // The card's animation out of the folder must end before a drag is taken.
            Assert.True(Game.Until(() => !panel.FileAnimationInProgress, 60));
            // Half the screen size is added to each transform position to give the pointer
            // position, so those positions are treated as offsets from the screen's centre.
            Vector2 centre = new Vector2(Screen.width / 2, Screen.height / 2);
            Vector2 print = (Vector2)Game.Field<Image>(panel, "m_inspectedFingerprint").transform.position + centre;
            // The drag starts at the card, moves onto the evidence print and ends there.
            card.OnInitializePotentialDrag(new PointerEventData(null) { position = (Vector2)card.transform.position + centre });
            card.OnDrag(new PointerEventData(null) { position = print });
            card.OnEndDrag(new PointerEventData(null) { position = print });
        }

        /// <summary>
        /// The comparison's close button pressed: it closes the panel while it is interactable.
        /// </summary>
        private static void PressClose(FingerprintComparisonPanel panel)
        {
            Button close = Game.Field<Button>(panel, "m_buttonClose");
            // The panel's close handler is put on the button's click, so the button's own active
            // and interactable check decides whether the press reaches the panel.
            close.onClick.AddListener(panel.OnCloseMinigame);
            close.OnPointerClick(null);
        }

        /// <summary>
        /// The glass's print opened again, as its quest in the task book does.
        /// </summary>
        private static FingerprintingTool Reopen(ApplicationContainer app)
        {
            // The quest is not yet complete, so the attempt fails and opens the print again.
            Assert.False(app.StorylineController.TryToCompleteQuest("q_prints"));
            return Object.FindObjectsOfType<FingerprintingTool>().Single(t => t.name == "glass(Clone)");
        }

        /// <summary>
        /// The tiles of the manuscript on show, once they have dropped into view.
        /// </summary>
        private static List<DecryptionPuzzleItem> Manuscript()
        {
            List<DecryptionPuzzleItem> tiles = Object.FindObjectsOfType<DecryptionPuzzleItem>().Where(t => t.gameObject.activeInHierarchy).ToList();
            // A manuscript has exactly six active tiles.
            Assert.Equal(6, tiles.Count);
            // Tiles drop into view, so a drag waits until none is still moving, up to 30 frames.
            Assert.True(Game.Until(() => tiles.All(t => !t.RelocationInProgress), 30));
            return tiles;
        }

        private static List<LevelItem> Tiles(string type)
        {
            // Tiles are picked by the exact name of their runtime type and sorted by object name,
            // so indices are stable.
            return Object.FindObjectsOfType<LevelItem>().Where(t => t.GetType().Name == type).OrderBy(t => t.name).ToList();
        }

        /// <summary>
        /// The inspection comments the in-game panel shows.
        /// </summary>
        private static List<string> Comments(IngamePanel panel)
        {
            // Only the active comment texts count, in the panel's order.
            return Game.Field<List<Text>>(panel, "m_commentsToolsInspection").Where(t => t.gameObject.activeInHierarchy).Select(t => t.text).ToList();
        }

        private static T Get<T>(object target, string property)
        {
            // A public property read by name; a name the type lacks gives a null PropertyInfo and
            // so a NullReferenceException.
            return (T)target.GetType().GetProperty(property).GetValue(target);
        }

    }
}
