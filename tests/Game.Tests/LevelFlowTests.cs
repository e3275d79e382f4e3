using System.Linq;
using Assets.Scripts.Core.Level.MapHub;
using Assets.Scripts.Core.Level.Memory;
using Assets.Scripts.System.Application;
using Assets.Scripts.UI.Panel.IngamePanel;
using Assets.Scripts.UI.Window.LevelBegin;
using Assets.Scripts.UI.Window.LevelComplete;
using Assets.Scripts.UI.Window.LevelPreviewWindow;
using Assets.Scripts.UI.Window.MessageWindow;
using Assets.Scripts.UI.Window.YesNoDialog;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LevelFlowTests
    {
        /// <summary>
        /// From the hub, Play previews the next level (5, memory), whose OK starts it.
        /// </summary>
        private static ApplicationContainer PlayTheNextLevel()
        {
            ApplicationContainer game = HubTests.ReturningPlayer(5);
            Game.Shown<IngamePanel>().OnPlayButtonClick();
            Game.Frames(2);
            Game.Shown<LevelPreviewWindow>().OkButtonClick();
            Game.Frames(2);
            return game;
        }

        [Fact]
        public void ACompletedLevelShowsItsStarsSavesThemAndTheHubPreviewsTheNextOne()
        {
            ApplicationContainer game = PlayTheNextLevel();
            Assert.IsType<LevelMemory>(game.LevelController.CurrentLevel);
            Assert.Equal(5, game.LevelController.CurrentLevelModel.LevelNumber);
            Assert.True(Game.Until(() => Game.Shown<LevelBegin>() != null, 150));
            Assert.True(Game.Until(() => Game.Shown<LevelBegin>() == null, 300));

            // The console's winlevel.
            game.EventHolder.OnWinLevelCommand();
            Game.Frames(2);
            Assert.NotNull(Game.Shown<LevelComplete>());
            Assert.Equal(6, game.DataBaseHolder.LevelDataController.GetLevelCountComplete());
            Assert.True(game.DataBaseHolder.LevelDataController.GetScore(5) > 0);
            Assert.Equal(5, game.DataBaseHolder.GameState.GetStateIntValue(game.GlobalConst.LAST_COMPLETE_LEVEL_NUMBER));
            Assert.InRange(game.DataBaseHolder.LevelDataController.GetStarCount(), 1, 3);

            // Its OK button comes up once the stars and the rating have played.
            Assert.True(Game.Until(() => StoryTests.Field<UnityEngine.UI.Button>(Game.Shown<LevelComplete>(), "m_buttonOk").interactable, 600));
            Game.Shown<LevelComplete>().OnOkButtonClick();
            Game.Frames(2);
            Assert.Null(game.LevelController.CurrentLevel);
            Game.Shown<IngamePanel>().OnPlayButtonClick();
            Game.Frames(2);
            Assert.Equal(6, Game.Shown<LevelPreviewWindow>().LevelNumber);
        }

        [Fact]
        public void ReplayingALevelAddsOnlyTheStarsItGains()
        {
            // Level 5 was done with one star (300 of 1000).
            ApplicationContainer game = HubTests.ReturningPlayer(6, 1, 300);
            Game.Shown<MapHubItem>().OnClick();
            Game.Frames(2);
            MonoBehaviour level5 = HubTests.Shown("ChapterWindow").GetComponentsInChildren<MonoBehaviour>().Single(m => m.GetType().Name == "ChapterElement" && HubTests.LevelOf(m) == 5);
            Engine.Call(level5, "OnClick", null);
            Game.Frames(2);
            Game.Shown<LevelPreviewWindow>().OkButtonClick();
            Game.Frames(2);

            // A win with three stars.
            game.EventHolder.OnWinLevelCommand();
            Game.Frames(2);
            Assert.NotNull(Game.Shown<LevelComplete>());
            Assert.Equal(3, game.DataBaseHolder.LevelDataController.GetStarCount());
            Assert.Equal(6, game.DataBaseHolder.LevelDataController.GetLevelCountComplete());
            Assert.True(game.DataBaseHolder.LevelDataController.GetScore(5) > 800);
        }

        /// <summary>
        /// Runs game time (in whole seconds) until a window of that type shows.
        /// </summary>
        private static T WaitFor<T>() where T : Component
        {
            for (int second = 0; second < 300 && Game.Shown<T>() == null; second++)
                Engine.Frame(1f);
            return Game.Shown<T>();
        }

        [Fact]
        public void EachLossRestartsTheLevelAndTheThirdOffersAnEasierMode()
        {
            ApplicationContainer game = PlayTheNextLevel();
            LevelMemory level = (LevelMemory)game.LevelController.CurrentLevel;
            Assert.Equal(1, game.DataBaseHolder.Profiles.CurrentProfile.Mode);

            for (int loss = 1; loss <= 2; loss++)
            {
                float start = Time.time;
                WaitFor<MessageWindow>().OnButtonClick();
                Assert.InRange(Time.time - start, 100f, 130f);
                Game.Frames(2);
                Assert.Null(Game.Shown<MessageWindow>());
                Assert.Same(level, game.LevelController.CurrentLevel);
            }

            YesNoDialog offer = WaitFor<YesNoDialog>();
            Assert.Null(Game.Shown<MessageWindow>());
            offer.OnYesButtonClick();
            Game.Frames(2);
            Assert.Equal(0, game.DataBaseHolder.Profiles.CurrentProfile.Mode);
            Assert.Same(level, game.LevelController.CurrentLevel);
        }
    }
}
