/*
 * Exercises the hub the game shows after the main menu: the chapter pin and its level window, the
 * Play button's level preview, the mirror hall's fragment purchases and the map they open, and a
 * building purchase in the task window that ends with the puzzle window. Each test starts from
 * ReturningPlayer, which writes saved progress through the game's data holder, restarts on that
 * data and presses Play. Classes the tests cannot name are found by their short type name, and
 * their handlers are invoked by name through Engine.Call. Frames run between clicks so windows
 * open or close before they are queried.
 */
using System.Linq;
using Assets.Scripts.Core.Level.MapHub;
using Assets.Scripts.Core.Level.TutorialCore;
using MapElement = Assets.Scripts.Core.Map.MapElement;
using Assets.Scripts.System.Application;
using Assets.Scripts.UI.Panel.IngamePanel;
using Assets.Scripts.UI.Panel.MainMenu;
using Assets.Scripts.UI.Panel.MirrorsHallWhitch;
using Assets.Scripts.UI.Window.BuyWindow;
using Assets.Scripts.UI.Window.CreateProfile;
using Assets.Scripts.UI.Window.Difficulty;
using Assets.Scripts.UI.Window.LevelPreviewWindow;
using Assets.Scripts.UI.Window.PuzzleWindow;
using Assets.Scripts.UI.Window.TaskWindow;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class HubTests
    {
        /// <summary>
        /// A player who made a profile and chose the timed mode, then came back with the first
        /// levels of chapter_1 done, some stars and the map's pins shown (what the intro, those
        /// levels (each with that score) and the tutorial leave saved), and pressed Play: the hub.
        /// </summary>
        internal static ApplicationContainer ReturningPlayer(int levelsDone, int stars = 0, float score = 900)
        {
            ApplicationContainer game = Game.NewProfile();
            Game.Shown<MainMenu>().OnPlayButtonClick();
            Game.Shown<Difficulty>().OnOkButtonClick();

            // The intro's saved mark, so the restart does not replay it.
            game.DataBaseHolder.GameState.SetState(game.GlobalConst.FIRST_ENTER, 1);
            game.DataBaseHolder.GameState.SetState(game.GlobalConst.TUTORIAL_STEP_NUMBER + 148, 1);
            // Scores levels 0 to levelsDone - 1; with levelsDone 5 that is levels 0 to 4, which
            // leaves level 5 next.
            for (int level = 0; level < levelsDone; level++)
                game.DataBaseHolder.LevelDataController.SetScore(level, "chapter_1", score);
            // With levelsDone 5 this stores 4, the last index the loop above scored.
            game.DataBaseHolder.GameState.SetState(game.GlobalConst.LAST_COMPLETE_LEVEL_NUMBER, levelsDone - 1);
            game.DataBaseHolder.LevelDataController.SetStarCount(stars);

            // Restart saves PlayerPrefs and boots again on the same data directory, so the hub is
            // reached by a fresh boot of the progress written above.
            game = Game.Restart();
            Assert.True(Game.Until(() => Game.Shown<MainMenu>() != null));
            Game.Shown<MainMenu>().OnPlayButtonClick();
            Game.Frames(2);
            return game;
        }

        /// <summary>
        /// The shown object of a game class that tests cannot name (internal), or null.
        /// </summary>
        internal static MonoBehaviour Shown(string typeName)
        {
            // Matches on the short name alone, so two classes of that name in different namespaces
            // both qualify and the first found wins.
            return Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(m => m.GetType().Name == typeName && m.gameObject.activeInHierarchy);
        }

        /// <summary>
        /// The level a chapter window's button or a map's node stands for.
        /// </summary>
        internal static int LevelOf(MonoBehaviour element)
        {
            // GetField with NonPublic does not return private fields declared on a base class, so
            // m_levelNumber must be declared on the element's own type, or the lookup yields null
            // and GetValue throws; the unboxing cast requires the field to be an int.
            return (int)element.GetType().GetField("m_levelNumber", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(element);
        }

        [Fact]
        public void ThePinOfTheChapterOpensItsLevelsAndPlayPreviewsTheNextLevel()
        {
            // Levels 0 to 4 are done, so level 5 is the first one not yet played.
            ApplicationContainer app = ReturningPlayer(5);
            MapHubItem pin = Game.Shown<MapHubItem>();
            Assert.Equal("prolog", pin.MapPinId);

            pin.OnClick();
            Game.Frames(2);
            MonoBehaviour chapter = Shown("ChapterWindow");
            MonoBehaviour[] levels = chapter.GetComponentsInChildren<MonoBehaviour>().Where(m => m.GetType().Name == "ChapterElement").ToArray();
            Assert.Equal(8, levels.Length);
            // Level 6 lies beyond the next level to play, so its button opens no preview.
            Engine.Call(levels.Single(l => LevelOf(l) == 6), "OnClick", null);
            Game.Frames(2);
            Assert.Null(Game.Shown<LevelPreviewWindow>());
            // The next level, 5, opens its preview and closes the chapter window.
            Engine.Call(levels.Single(l => LevelOf(l) == 5), "OnClick", null);
            Game.Frames(2);
            Assert.Null(Shown("ChapterWindow"));
            Assert.Equal(5, Game.Shown<LevelPreviewWindow>().LevelNumber);

            Game.Shown<LevelPreviewWindow>().OnCloseButtonClick();
            Game.Frames(2);
            // Play previews the same next level, 5, that the chapter window offered.
            Game.Shown<IngamePanel>().OnPlayButtonClick();
            Game.Frames(2);
            Assert.Equal(5, Game.Shown<LevelPreviewWindow>().LevelNumber);

            // Closed with all windows at once (as a difficulty change's restart does), the window
            // is kept, and the next preview shows its own level.
            string chapterId = Game.Shown<LevelPreviewWindow>().ChapterID;
            app.EventHolder.OnCloseAllWindows();
            app.EventHolder.OnShowLevelPreview(3, chapterId);
            Game.Frames(2);
            Assert.Equal(3, Game.Shown<LevelPreviewWindow>().LevelNumber);
        }

        [Fact]
        public void AfterTheLastLevelOfTheChapterPlayOffersNone()
        {
            // All eight levels the chapter window lists (0 to 7) are done, so Play has no next
            // level to preview.
            ReturningPlayer(8);
            Game.Shown<IngamePanel>().OnPlayButtonClick();
            Game.Frames(2);
            Assert.Null(Game.Shown<LevelPreviewWindow>());
        }

        [Fact]
        public void TheMirrorHallSellsFragmentsForStarsAndAFullMirrorOpensItsChaptersMap()
        {
            ApplicationContainer game = ReturningPlayer(8, 30);
            Game.Shown<IngamePanel>().OnMirrorHalClick();
            Game.Frames(2);
            // Index 1 is the hall's second mirror, whose fragments GetMirrorFragments(1) counts
            // below.
            Chapter mirror = Game.Shown<MirrorsHallWhitch>().GetComponentsInChildren<Chapter>()[1];

            mirror.OnClick();
            Game.Frames(2);
            // The buy window's tutorial is dismissed first, so the window can be queried.
            Game.Shown<TutorialPanelUI>().OnButtonClick();
            BuyWindow buy = Game.Shown<BuyWindow>();
            Slider fragments = buy.GetComponentsInChildren<Slider>()[0];
            Assert.Equal(4, fragments.maxValue);
            fragments.value = 4;
            buy.OnBuyButtonClick();
            Assert.True(Game.Until(() => Game.Shown<BuyWindow>() == null, 60));
            // Four fragments took 24 of the 30 stars, 6 each, leaving 6.
            Assert.Equal(30 - 4 * 6, game.DataBaseHolder.LevelDataController.GetStarCount());
            Assert.Equal(4, game.DataBaseHolder.LevelDataController.GetMirrorFragments(1));

            // With its four fragments held, the same mirror now closes the hall and opens its map
            // instead of the buy window.
            mirror.OnClick();
            Game.Frames(2);
            Assert.Null(Game.Shown<MirrorsHallWhitch>());
            Assert.NotNull(Game.Shown<IngamePanel>());
            // The second mirror's map is chapter_2's: its node is level 8.
            MapElement node = game.MapController.GetComponentsInChildren<MapElement>().Single();
            Assert.Equal(8, LevelOf(node));
            Game.Frames(40);
            Engine.Call(node, "OnClick", null);
            Game.Frames(2);
            Assert.Equal(8, game.LevelController.CurrentLevelModel.LevelNumber);
        }

        [Fact]
        public void TheHallsBuyButtonTakesAFragmentsPriceOnlyFromStarsHeld()
        {
            ApplicationContainer game = ReturningPlayer(1);
            Game.Shown<IngamePanel>().OnMirrorHalClick();
            Game.Frames(2);
            Game.Shown<MirrorsHallWhitch>().OnBuyButtonClick();
            // With no stars the button buys nothing, and the count stays at 0 rather than going
            // below it.
            Assert.Equal(0, game.DataBaseHolder.LevelDataController.GetStarCount());

            game.DataBaseHolder.LevelDataController.SetStarCount(13);
            // The hall is closed and reopened so it reads the new star count.
            Game.Shown<MirrorsHallWhitch>().OnButtonClose();
            Game.Shown<IngamePanel>().OnMirrorHalClick();
            Game.Frames(2);
            Game.Shown<MirrorsHallWhitch>().OnBuyButtonClick();
            // 13 stars to 7: one fragment bought at 6.
            Assert.Equal(7, game.DataBaseHolder.LevelDataController.GetStarCount());

            // After the hall's tutorial, from chapter 2 on, a fragment costs 4: 13 stars buy 3
            // and leave 1.
            game.DataBaseHolder.GameState.SetState(game.GlobalConst.TUTORIAL_STEP_NUMBER + 13, 1);
            game.DataBaseHolder.LevelDataController.SetChapter(2);
            game.DataBaseHolder.LevelDataController.SetStarCount(13);
            Game.Shown<MirrorsHallWhitch>().OnButtonClose();
            Game.Shown<IngamePanel>().OnMirrorHalClick();
            Game.Frames(2);
            Game.Shown<MirrorsHallWhitch>().OnBuyButtonClick();
            Assert.Equal(1, game.DataBaseHolder.LevelDataController.GetStarCount());
        }

        [Fact]
        public void WithTooFewStarsForAFragmentTheBuyWindowsFirstTutorialLeavesTheSliderLocked()
        {
            // Three stars are fewer than the 6 each fragment cost in the mirror-hall test above.
            ReturningPlayer(8, 3);
            Game.Shown<IngamePanel>().OnMirrorHalClick();
            Game.Frames(2);
            // Opens the second mirror's buy window, as the mirror-hall test does.
            Game.Shown<MirrorsHallWhitch>().GetComponentsInChildren<Chapter>()[1].OnClick();
            Game.Frames(2);

            // Step 15 dismissed: the slider stays locked, so no fragment can be picked and bought
            // on credit.
            Game.Shown<TutorialPanelUI>().OnButtonClick();
            Assert.False(Game.Shown<BuyWindow>().GetComponentsInChildren<Slider>()[0].interactable);
        }

        [Fact]
        public void FinishingABuildingWithAPuzzleRewardShowsThePuzzlesWon()
        {
            ApplicationContainer game = ReturningPlayer(2);
            game.DataBaseHolder.GameState.SetState("sblocation_2", 2);
            // The pier's first level is built: this purchase is its last.
            game.DataBaseHolder.GameState.SetState("Harbor_Pier", 1);
            // Sets PURPLE_STAR to 10 through the storyline's SetVariable action, the path story
            // scripts use.
            game.StorylineController.ExecuteAction(new Assets.Scripts.Core.Storyline.StoryAction(StoryActionType.SetVariable, game.GlobalConst.PURPLE_STAR, "10"), null);

            Game.Shown<IngamePanel>().OnStarMenuButtonClick();
            Game.Frames(2);
            TaskWindow tasks = Game.Shown<TaskWindow>();
            // Tab 1 holds the building purchases; the 60 frames let the tab settle before its
            // first item is bought.
            tasks.OnTabButtonClick(1);
            Game.Frames(60);
            tasks.OnBuyButtonClick(0);
            // Allows up to 600 frames for the building to finish and the puzzle window to open.
            Assert.True(Game.Until(() => Game.Shown<PuzzleWindow>() != null, 600));
            // The saved state under PUZZLES + "_1" reads 2 once the purchase is done.
            Assert.Equal(2, game.DataBaseHolder.GameState.GetStateIntValue(game.GlobalConst.PUZZLES + "_1"));

            // OK closes the puzzle window, which the next assertion checks.
            Game.Shown<PuzzleWindow>().OnOkButtonClick();
            Game.Frames(2);
            Assert.Null(Game.Shown<PuzzleWindow>());
        }
    }
}
