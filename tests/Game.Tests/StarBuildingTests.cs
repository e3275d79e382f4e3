/*
 * Plays a new game through the story until a harbour building location is saved, then tries to buy
 * the pier's stages from the task book's building tab with purple stars set by console commands.
 * Each attempt checks the price on the row's button, whether the button is enabled, the star
 * balance, the saved stage and the sprite fade. The book closes after a purchase, so BuildingTab
 * reopens it before each attempt. A restart at the end shows that the stage, the puzzle reward and
 * the spent stars were saved.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core.Storyline;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using Assets.Scripts.UI.Panel.IngamePanel;
using Assets.Scripts.UI.Tools;
using Assets.Scripts.UI.Window.BuyWindow;
using Assets.Scripts.UI.Window.PuzzleWindow;
using Assets.Scripts.UI.Window.TaskWindow;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StarBuildingTests
    {
        /// <summary>
        /// The task book opened on its building tab.
        /// </summary>
        private static TaskWindow BuildingTab()
        {
            // The book is reached only through the in-game panel's star menu button, so that panel
            // must be showing.
            Game.Shown<IngamePanel>().OnStarMenuButtonClick();
            TaskWindow book = Game.Shown<TaskWindow>();
            book.OnTabButtonClick(1);
            return book;
        }

        [Fact]
        public void AfterTheEarthquakeThePierIsBuiltAndUpgradedWithPurpleStarsAndItsProgressAndRewardAreKept()
        {
            ApplicationContainer app = StoryTests.NewGame();
            // The tutorial's first steps counted as seen, so the invisible-ink dialog's end sets
            // off the earthquake that moves the building to the harbour.
            Game.Type("settutorialstep 141");
            StoryTests.PlayToTheReport();
            StoryTests.PlayTheBranch(0);
            Assert.True(Game.Until(() => app.DataBaseHolder.GameState.HasKey("sblocation_2")));

            // Two stars is one short of the first stage's price of 3, so the buy button is
            // disabled and buying shows the refusal tip.
            Game.Type("setvariable purpleStar 2");
            TaskWindow book = BuildingTab();
            // Row 0 is the pier; the rows are read from a private field because the window does
            // not expose them.
            StarBuildingItem row = Game.Field<List<StarBuildingItem>>(book, "m_taskItems")[0];
            Assert.Equal("Rebuild the pier", row.ItemTaskText.text);
            Assert.Equal("3", row.TextStarButton.text);
            Assert.False(row.ItemStarButton.interactable);
            book.OnBuyButtonClick(0);
            Assert.Equal("Not enough stars.", Game.Field<UnityEngine.UI.Text>(Object.FindObjectOfType<Tips>(), "m_message").text);
            book.OnCloseButtonClick();
            // The window has to be gone before BuildingTab can open a fresh one that shows the new
            // star count.
            Assert.True(Game.Until(() => Game.Shown<TaskWindow>() == null));

            // Three stars match the price exactly, so after the purchase 3 − 3 leaves a balance of
            // 0.
            Game.Type("setvariable purpleStar 3");
            book = BuildingTab();
            Assert.True(Game.Field<List<StarBuildingItem>>(book, "m_taskItems")[0].ItemStarButton.interactable);
            // Before the purchase, every sprite that the next stage replaces is still active.
            Assert.True(Game.Field<List<SpriteRenderer>>(app.StarBuildingController.Location_2[0].ProgressItems[1], "m_inactiveElements").All(e => e.gameObject.activeSelf));
            book.OnBuyButtonClick(0);
            Assert.True(Game.Until(() => Game.Shown<TaskWindow>() == null));
            Assert.True(Game.Until(() => app.DataBaseHolder.GameState.GetStateIntValue("Harbor_Pier", 0) == 1));
            Assert.Equal(0, app.StorylineController.GetVariable("purpleStar"));
            // The pier's next stage fades in: what it replaces fades out.
            SpriteRendererGroup built = app.StarBuildingController.Location_2[0].ProgressItems[1];
            Assert.True(Game.Until(() => Game.Field<List<SpriteRenderer>>(built, "m_inactiveElements").All(e => !e.gameObject.activeSelf)));

            // Its second level, at its own price, finishes it: the reward comes with it, to its own
            // chapter even when a later one is already unlocked.
            Assert.Equal(0, app.DataBaseHolder.GameState.GetStateIntValue("puzzles_1", 0));
            foreach (string chapter in new[] { "1", "2" })
                app.StorylineController.ExecuteAction(new StoryAction(StoryActionType.UnlockStarbuildingChapter, chapter, null));
            // Four stars match the second level's price, leaving 4 − 4 = 0.
            Game.Type("setvariable purpleStar 4");
            book = BuildingTab();
            Assert.Equal("4", Game.Field<List<StarBuildingItem>>(book, "m_taskItems")[0].TextStarButton.text);
            book.OnBuyButtonClick(0);
            Assert.True(Game.Until(() => app.DataBaseHolder.GameState.GetStateIntValue("Harbor_Pier", 0) == 2));
            Assert.Equal(0, app.StorylineController.GetVariable("purpleStar"));
            Assert.Equal(2, app.DataBaseHolder.GameState.GetStateIntValue("puzzles_1", 0));
            Assert.True(Game.Until(() => Game.Shown<PuzzleWindow>() != null));
            Assert.Equal("You got 2 puzzle pieces.", Game.Field<UnityEngine.UI.Text>(Game.Shown<PuzzleWindow>(), "m_congratulationText").text);

            // Restart reloads from the saved state, so the values below come from saved data, not
            // from memory.
            app = Game.Restart();
            Assert.Equal(2, app.DataBaseHolder.GameState.GetStateIntValue("Harbor_Pier", 0));
            Assert.Equal(2, app.DataBaseHolder.GameState.GetStateIntValue("puzzles_1", 0));
            Assert.Equal(0, app.StorylineController.GetVariable("purpleStar"));
            // With the pier at its last level, the building menu has no entries left.
            Assert.Empty(app.StarBuildingController.GetMenuData());
        }
    }
}
