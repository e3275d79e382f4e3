/*
 * Tests the main menu, the Difficulty, avatar and options windows, and the pause menu. Each test
 * calls the windows' button handlers directly and advances frames with Game.Frames or Game.Until.
 * It then asserts which windows Game.Shown finds and what the current profile holds. The helpers
 * build on one another: FirstPlay boots, creates the profile "Ann", presses Play and hands the
 * Difficulty window to PickMode. Persistence is checked by calling Game.Restart and then reading
 * Profile again.
 */
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Model.Profile;
using Assets.Scripts.UI.Panel.Credits;
using Assets.Scripts.UI.Panel.IngamePanel;
using Assets.Scripts.UI.Panel.MainMenu;
using Assets.Scripts.UI.Window.Difficulty;
using Assets.Scripts.UI.Window.GameModeSelect;
using Assets.Scripts.UI.Window.IngameMenu;
using Assets.Scripts.UI.Window.LevelComplete;
using Assets.Scripts.UI.Window.Options;
using Assets.Scripts.UI.Window.YesNoDialog;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Resolved through the ApplicationContainer singleton on every read, so after Game.Restart
        /// it returns the profile the restarted game holds, not a reference taken before.
        /// </summary>
        private static IProfile Profile
        {
            get { return ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile; }
        }

        /// <summary>
        /// Picks a mode in the open Difficulty window (0 timeless, 1 timed, 2 hard), as a click
        /// on its toggle does, and confirms.
        /// </summary>
        private static void PickMode(int mode)
        {
            Difficulty difficulty = Game.Shown<Difficulty>();
            // Exactly one toggle is on for a mode of 0, 1 or 2; for any other value all three end
            // up off.
            Game.Field<Toggle>(difficulty, "m_Timeless").isOn = mode == 0;
            Game.Field<Toggle>(difficulty, "m_Timed").isOn = mode == 1;
            Game.Field<Toggle>(difficulty, "m_hard").isOn = mode == 2;
            // Called only after all three toggles are set, so the handler sees their final state
            // as a click would leave it.
            difficulty.TimedChecked();
            difficulty.OnOkButtonClick();
            // Two frames let the window close, and the intro or confirmation start, before callers
            // query Game.Shown.
            Game.Frames(2);
        }

        /// <summary>
        /// A new profile's first play: the main menu's play button, then the Difficulty window.
        /// </summary>
        private static void FirstPlay(int mode)
        {
            Game.Boot();
            ProfileTests.Create("Ann");
            Game.Shown<MainMenu>().OnPlayButtonClick();
            // One frame so the Difficulty window is shown before PickMode looks it up.
            Game.Frames(1);
            PickMode(mode);
        }

        /// <summary>
        /// The intro's last tutorial step marks the first entry done.
        /// </summary>
        private static void EndIntro()
        {
            // Tests that call this before Game.Restart expect Play afterwards to skip the
            // Difficulty window and the intro.
            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.FIRST_ENTER, 1);
        }

        private static Sprite Portrait()
        {
            // Compared with Assert.Same, so the HUD must show the exact sprite instance from
            // PlayerAvatarsSmall.
            return Game.Field<Image>(Game.Shown<IngamePanel>(), "m_playerPortrait").sprite;
        }

        [Fact]
        public void TheFirstPlayAsksForTheModeSavesItAndStartsTheIntro()
        {
            Game.Boot();
            ProfileTests.Create("Ann");
            Game.Shown<MainMenu>().OnPlayButtonClick();
            Game.Frames(1);
            Assert.NotNull(Game.Shown<Difficulty>());
            // A new profile's window opens with Timed preselected, before PickMode changes it.
            Assert.True(Game.Field<Toggle>(Game.Shown<Difficulty>(), "m_Timed").isOn);

            PickMode(0);
            Assert.Null(Game.Shown<Difficulty>());
            Assert.Null(Game.Shown<MainMenu>());
            Assert.NotNull(Game.Shown<IngamePanel>());
            Assert.NotNull(Game.Shown<BlackScreen>());
            Assert.True(ApplicationContainer.Instance.ApplicationController.IsPlaying);

            // Asserting after a restart shows the mode picked in the window was written to the
            // stored profile.
            Game.Restart();
            Assert.Equal(0, Profile.Mode);
        }

        [Fact]
        public void TheAvatarChosenAfterTheDifficultyIsSavedAndShownInTheHud()
        {
            FirstPlay(1);
            // Before the avatar window is answered, the HUD already shows avatar 0.
            Assert.Same(ApplicationContainer.Instance.UIController.PlayerAvatarsSmall[0], Portrait());
            AvatarChoice choice = Game.Shown<AvatarChoice>();
            Assert.NotNull(choice);

            choice.OnAvatarClick(1);
            choice.OnOkButtonClick();
            Game.Frames(1);
            Assert.Null(Game.Shown<AvatarChoice>());
            Assert.Same(ApplicationContainer.Instance.UIController.PlayerAvatarsSmall[1], Portrait());
            // Ending the intro before the restart lets the Play at 105 go straight into the game,
            // with no Difficulty window in front of the HUD.
            EndIntro();

            Game.Restart();
            Assert.Equal(1, Profile.AvatarIndex);
            // After a restart the main menu can take several frames to appear, so the test polls
            // instead of reading it at once.
            Assert.True(Game.Until(() => Game.Shown<MainMenu>() != null));
            Game.Shown<MainMenu>().OnPlayButtonClick();
            Game.Frames(1);
            Assert.Same(ApplicationContainer.Instance.UIController.PlayerAvatarsSmall[1], Portrait());
        }

        [Fact]
        public void ALaterModeChangeIsSavedAndDuringALevelOnlyWhenConfirmed()
        {
            FirstPlay(1);
            Game.Shown<AvatarChoice>().OnOkButtonClick();
            EndIntro();

            // From the options, out of a level: the mode is kept with the options.
            Game.Shown<IngamePanel>().OnOptionsButtonClick();
            Game.Shown<Options>().OnChangeDifficulty();
            // Outside a level, PickMode(0) applies with no YesNoDialog, and the new mode stays
            // with the Options window until its OK.
            PickMode(0);
            Assert.Null(Game.Shown<Difficulty>());
            Game.Shown<Options>().OnOkButtonClick();
            Game.Frames(1);
            Assert.Null(Game.Shown<Options>());

            // During a level (the memory level, as the console's "loadlevel 6" loads it) the
            // change is asked first.
            ApplicationContainer.Instance.EventHolder.OnLevelLoad(5, null);
            // 300 is passed as Game.Until's second argument while the level loads behind its begin
            // window.
            Assert.True(Game.Until(() => Game.Shown<IngamePanel>() != null, 300));
            Assert.NotNull(ApplicationContainer.Instance.LevelController.CurrentLevel);
            Game.Shown<IngamePanel>().OnOptionsButtonClick();
            Game.Shown<Options>().OnChangeDifficulty();
            PickMode(2);
            // Answering No keeps mode 0 from the earlier change and returns to the still-open
            // Options window.
            Game.Shown<YesNoDialog>().OnNoButtonClick();
            Game.Frames(1);
            Assert.Equal(0, Profile.Mode);
            Assert.Null(Game.Shown<Difficulty>());
            Assert.NotNull(Game.Shown<Options>());

            Game.Shown<Options>().OnChangeDifficulty();
            PickMode(2);
            // Answering Yes saves mode 2 and closes Options as well.
            Game.Shown<YesNoDialog>().OnYesButtonClick();
            Game.Frames(1);
            Assert.Equal(2, Profile.Mode);
            Assert.Null(Game.Shown<Options>());

            Game.Restart();
            Assert.Equal(2, Profile.Mode);
        }

        [Fact]
        public void PlayAfterTheIntroStartsTheFirstLevelAndWithProgressTheHub()
        {
            FirstPlay(1);
            Game.Shown<AvatarChoice>().OnOkButtonClick();
            EndIntro();
            Game.Restart();
            Assert.True(Game.Until(() => Game.Shown<MainMenu>() != null));
            Game.Shown<MainMenu>().OnPlayButtonClick();
            Game.Frames(1);
            Assert.Null(Game.Shown<Difficulty>());
            Assert.NotNull(Game.Shown<IngamePanel>());
            // With no level won yet, Play starts the first level, which the BlackScreen marks.
            Assert.NotNull(Game.Shown<BlackScreen>());
            Assert.NotNull(ApplicationContainer.Instance.LevelController);

            // A won level.
            ApplicationContainer.Instance.DataBaseHolder.LevelDataController.SetScore(0, null, 100f);
            Game.Restart();
            Assert.True(Game.Until(() => Game.Shown<MainMenu>() != null));
            Game.Shown<MainMenu>().OnPlayButtonClick();
            Game.Frames(1);
            Assert.NotNull(Game.Shown<IngamePanel>());
            Assert.Null(Game.Shown<BlackScreen>());
            Assert.True(Game.Field<GameObject>(Game.Shown<IngamePanel>(), "m_mainHubPanel").activeInHierarchy);
        }

        [Fact]
        public void ThePauseMenusMapButtonIsLockedUntilALevelIsCompleteThenOpens()
        {
            FirstPlay(1);
            Game.Shown<AvatarChoice>().OnOkButtonClick();
            EndIntro();
            // The memory level, as the console's "loadlevel 6" loads it, paused before any win.
            ApplicationContainer.Instance.EventHolder.OnLevelLoad(5, null);
            Assert.True(Game.Until(() => Game.Shown<IngamePanel>() != null, 300));
            Game.Shown<IngamePanel>().OnMenuButtonClick();
            Game.Frames(1);
            // The map button is read through its private field: no level has been won yet, so it
            // is not interactable.
            Assert.False(Game.Field<Button>(Game.Shown<IngameMenu>(), "m_mapButton").interactable);
            Game.Shown<IngameMenu>().OnContinueClick();
            Game.Frames(1);

            // The console's winlevel, then the same menu opened again.
            ApplicationContainer.Instance.EventHolder.OnWinLevelCommand();
            // Waits up to 600 for LevelComplete's OK button to become interactable, because
            // pressing it earlier is not asserted to count.
            Assert.True(Game.Until(() => Game.Field<Button>(Game.Shown<LevelComplete>(), "m_buttonOk").interactable, 600));
            Game.Shown<LevelComplete>().OnOkButtonClick();
            // Two frames let the LevelComplete window close before the pause menu is opened again.
            Game.Frames(2);
            Game.Shown<IngamePanel>().OnMenuButtonClick();
            Game.Frames(1);
            Assert.True(Game.Field<Button>(Game.Shown<IngameMenu>(), "m_mapButton").interactable);
        }

        [Fact]
        public void CreditsOpenAndCloseBackToTheMainMenu()
        {
            Game.Boot();
            ProfileTests.Create("Ann");
            // The credits replace the main menu rather than opening over it, and closing them
            // brings the menu back.
            Game.Shown<MainMenu>().OnCreditsButtonClick();
            Game.Frames(1);
            Assert.NotNull(Game.Shown<Credits>());
            Assert.Null(Game.Shown<MainMenu>());

            Game.Shown<Credits>().OnButtonClose();
            Game.Frames(1);
            Assert.Null(Game.Shown<Credits>());
            Assert.NotNull(Game.Shown<MainMenu>());
        }

        [Fact]
        public void ExitEndsTheProgram()
        {
            Game.Boot();
            ProfileTests.Create("Ann");
            Game.Shown<MainMenu>().OnExitButtonClick();
            // Asserted with no frame advance, so the exit handler must start quitting inside the
            // click itself.
            Assert.True(UnityEngine.Application.IsQuitting);
        }
    }
}
