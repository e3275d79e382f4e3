/*
 * Drives the profile flow end to end through the game's own windows. Each test boots the game,
 * then creates, picks or deletes profiles by calling the click handlers of the shown windows, and
 * checks both the ProfilesContainer held by the application and what the UI shows. A Game.Restart
 * between steps checks what was persisted, because the asserts after it read the reloaded data.
 * Private UI fields such as input fields, buttons and toggles are reached by their names through
 * Game.Field, so renaming those fields in the UI classes breaks these tests. Type, Create and Pick
 * are the shared steps, and Create is internal so other tests in the assembly can make a profile
 * the same way.
 */
using System.Linq;
using System.Reflection;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Model.Profile;
using Assets.Scripts.UI.Panel.MainMenu;
using Assets.Scripts.UI.Panel.SplashScreen;
using Assets.Scripts.UI.Tools;
using Assets.Scripts.UI.Window.CreateProfile;
using Assets.Scripts.UI.Window.ListPlayers;
using Assets.Scripts.UI.Window.MessageWindow;
using Assets.Scripts.UI.Window.Options;
using Assets.Scripts.UI.Window.YesNoDialog;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ProfileTests
    {
        /// <summary>
        /// Re-read through ApplicationContainer.Instance on every access, so code after a
        /// Game.Restart reads whatever container the restarted application holds instead of one
        /// captured earlier.
        /// </summary>
        private static ProfilesContainer Profiles
        {
            get { return ApplicationContainer.Instance.DataBaseHolder.Profiles; }
        }


        /// <summary>
        /// Types a name into the open CreateProfile window's field and returns the window.
        /// </summary>
        private static CreateProfile Type(string name)
        {
            // The window can open some frames after a boot or a click, so it is waited for first;
            // the test fails if it never shows.
            Assert.True(Game.Until(() => Game.Shown<CreateProfile>() != null));
            CreateProfile window = Game.Shown<CreateProfile>();
            // The validation test below relies on this assignment alone to switch the OK button
            // between enabled and disabled, with no handler called directly.
            Game.Field<TMP_InputField>(window, "m_inputField").text = name;
            return window;
        }

        /// <summary>
        /// Creates a profile through the CreateProfile window, as a player does.
        /// </summary>
        internal static void Create(string name)
        {
            // Calls the OK handler directly, then lets two frames pass so the window can close and
            // the next screen can update before the caller asserts.
            Type(name).OnButtonOkClick();
            Game.Frames(2);
        }

        private static string MenuName()
        {
            // Reads the label the player sees rather than the stored profile, so tests can compare
            // the UI with ProfilesContainer.
            return Game.Field<Text>(Game.Shown<MainMenu>(), "m_textProfile").text;
        }

        [Fact]
        public void ACreatedProfileIsSavedBecomesCurrentAndIsShownInTheMainMenu()
        {
            Game.Boot();
            // The typed name has a space and punctuation; the asserts below expect it stored and
            // shown with both removed.
            Create("Ann Lee!");

            Assert.Null(Game.Shown<CreateProfile>());
            Assert.Equal("AnnLee", Profiles.CurrentProfileNmae);
            Assert.Equal("AnnLee", MenuName());

            // After the restart the list holds exactly that one name and it is still current,
            // which shows the profile was written and read back.
            Game.Restart();
            Assert.Equal(new[] { "AnnLee" }, Profiles.ProfilesNames);
            Assert.Equal("AnnLee", Profiles.CurrentProfileNmae);
        }

        [Fact]
        public void WithASavedProfileTheSplashLeadsToTheMainMenuWithItsName()
        {
            Game.Boot();
            Create("Ann");
            Game.Restart();
            // Right after the restart the splash is shown and the main menu is not yet; with a
            // saved profile the menu must come on its own, without a create-profile window in
            // between.
            Assert.NotNull(Game.Shown<SplashScreen>());
            Assert.Null(Game.Shown<MainMenu>());

            Assert.True(Game.Until(() => Game.Shown<MainMenu>() != null));
            // Thirty frames give the splash time to finish leaving before it is checked as gone.
            Game.Frames(30);
            Assert.Null(Game.Shown<SplashScreen>());
            Assert.Null(Game.Shown<CreateProfile>());
            Assert.Equal("Ann", MenuName());
        }

        [Fact]
        public void CreateProfileRefusesAnEmptyOrInvalidNameAndAnExistingOne()
        {
            Game.Boot();
            // An empty name leaves OK disabled.
            CreateProfile window = Type("");
            Assert.False(Game.Field<Button>(window, "m_buttonOk").interactable);
            // With no profile yet, the window cannot be left without one.
            Assert.False(Game.Field<Button>(window, "m_buttonCancle").interactable);
            Type("Ann");
            Assert.True(Game.Field<Button>(window, "m_buttonOk").interactable);
            // A name made only of characters that the first test saw stripped is refused like an
            // empty one.
            Type("!?*");
            Assert.False(Game.Field<Button>(window, "m_buttonOk").interactable);
            Create("Ann");

            // A second create window is opened from the profile list; the duplicate name keeps OK
            // enabled, so it is refused only when OK is clicked.
            Game.Shown<MainMenu>().OnProfileButtonClick();
            Game.Shown<ListPlayers>().OnNewProfileClick();
            Game.Frames(1);
            Type("Ann").OnButtonOkClick();
            Game.Frames(2);

            // The create window stays open behind the message, and the stored list still holds a
            // single entry.
            Assert.NotNull(Game.Shown<CreateProfile>());
            MessageWindow message = Game.Shown<MessageWindow>();
            Assert.Equal("A profile with this name already exists.", Game.Field<Text>(message, "m_message").text);
            Assert.Equal(new[] { "Ann" }, Profiles.ProfilesNames);
        }

        /// <summary>
        /// Picks a profile in the open ListPlayers window: a click on its toggle.
        /// </summary>
        private static void Pick(string name)
        {
            // Finds the list slot by its NamePlayer and clicks the slot's private toggle, so
            // whatever the list attached to that toggle runs as for a real click; First throws,
            // failing the test, if no slot has that name.
            ToggleTool slot = Game.Shown<ListPlayers>().GetComponentsInChildren<ToggleTool>().First(t => t.NamePlayer == name);
            Game.Field<Toggle>(slot, "m_toggle").OnPointerClick(null);
        }

        [Fact]
        public void SwitchingAndDeletingProfilesChangeTheListTheCurrentProfileAndWhatARestartLoads()
        {
            Game.Boot();
            Create("Ann");
            Game.Shown<MainMenu>().OnProfileButtonClick();
            // A profile created from the list returns to the list after Create, which is why the
            // list's handler is called again for the third one.
            Game.Shown<ListPlayers>().OnNewProfileClick();
            Create("Bob");
            Game.Shown<ListPlayers>().OnNewProfileClick();
            Create("Cid");
            // Slots with an empty NamePlayer are left out; the expected order is the order of
            // creation.
            Assert.Equal(new[] { "Ann", "Bob", "Cid" }, Game.Shown<ListPlayers>().GetComponentsInChildren<ToggleTool>().Select(t => t.NamePlayer).Where(n => n != "").ToArray());

            Pick("Ann");
            // Pick then OK makes the picked profile current and closes the list.
            Game.Shown<ListPlayers>().OnOkButtonClick();
            Game.Frames(1);
            Assert.Null(Game.Shown<ListPlayers>());
            Assert.Equal("Ann", Profiles.CurrentProfileNmae);
            Assert.Equal("Ann", MenuName());

            // Deleting asks first; "no" keeps the profile.
            Game.Shown<MainMenu>().OnProfileButtonClick();
            Pick("Bob");
            // The first delete is answered "no" to show nothing changes; the second delete of the
            // same picked profile is confirmed.
            Game.Shown<ListPlayers>().OnDeleteButtonClick();
            Game.Shown<YesNoDialog>().OnNoButtonClick();
            Assert.Equal(new[] { "Ann", "Bob", "Cid" }, Profiles.ProfilesNames);
            Game.Shown<ListPlayers>().OnDeleteButtonClick();
            Game.Shown<YesNoDialog>().OnYesButtonClick();
            Game.Frames(1);
            Assert.Equal(new[] { "Ann", "Cid" }, Profiles.ProfilesNames);
            // After the delete the expected current profile is the third one, not the one OK made
            // current before the list was opened.
            Assert.Equal("Cid", Profiles.CurrentProfileNmae);
            // The open list drops the deleted slot at once, without being reopened.
            Assert.Equal(new[] { "Ann", "Cid" }, Game.Shown<ListPlayers>().GetComponentsInChildren<ToggleTool>().Select(t => t.NamePlayer).Where(n => n != "").ToArray());
            // OK keeps the current profile, not the deleted one.
            Game.Shown<ListPlayers>().OnOkButtonClick();
            Game.Frames(1);
            Assert.Equal("Cid", Profiles.CurrentProfileNmae);

            // The restart checks that both the deletion and the new current profile were saved.
            Game.Restart();
            Assert.Equal(new[] { "Ann", "Cid" }, Profiles.ProfilesNames);
            Assert.Equal("Cid", Profiles.CurrentProfileNmae);
        }

        /// <summary>
        /// The lines a player types into the program: clicks that reach the shown windows'
        /// handlers through their controls, the n-th toggle of a list, and an answer to a wrong one.
        /// </summary>
        [Fact]
        public void TypedClicksMakeAndPickProfiles()
        {
            Game.Boot();
            Assert.True(Game.Until(() => Game.Shown<CreateProfile>() != null));
            // Play returns an empty string on success; the words after the handler's name are
            // passed to it as the typed text, stored with the space removed as in the first test.
            Assert.Equal("", Start.Program.Play("click CreateProfile.OnTextChange Ann Lee"));
            Assert.Equal("", Start.Program.Play("click CreateProfile.OnButtonOkClick"));
            Game.Frames(2);
            Start.Program.Play("click MainMenu.OnProfileButtonClick");
            Start.Program.Play("click ListPlayers.OnNewProfileClick");
            Game.Frames(1);
            Start.Program.Play("click CreateProfile.OnTextChange Bob");
            Start.Program.Play("click CreateProfile.OnButtonOkClick");
            Game.Frames(2);
            Assert.Equal("Bob", Profiles.CurrentProfileNmae);

            // The assert after OK shows that index 1 is expected to select the profile created
            // first.
            Start.Program.Play("click ToggleTool.OnChangeToggle 1");
            Start.Program.Play("click ListPlayers.OnOkButtonClick");
            Game.Frames(1);
            Assert.Equal("AnnLee", Profiles.CurrentProfileNmae);
            // With the list closed, a click on its handler returns an error naming what the shown
            // elements do offer instead of throwing.
            Assert.StartsWith("click: the shown elements offer MainMenu.OnPlayButtonClick", Start.Program.Play("click ListPlayers.OnOkButtonClick"));
            // tap needs a shown object of that name, and a profile name is not one.
            Assert.Equal("tap: no object 'Ann' is shown", Start.Program.Play("tap Ann"));
            // help is expected to return null rather than a message.
            Assert.Null(Start.Program.Play("help"));
        }

        [Fact]
        public void DeletingTheLastProfileAsksForANewOne()
        {
            Game.Boot();
            Create("Ann");
            Game.Shown<MainMenu>().OnProfileButtonClick();
            Pick("Ann");
            Game.Shown<ListPlayers>().OnDeleteButtonClick();
            // Deleting the only profile must close the list and open the create window, since the
            // game cannot go on without a profile.
            Game.Shown<YesNoDialog>().OnYesButtonClick();
            Game.Frames(2);

            Assert.Null(Game.Shown<ListPlayers>());
            Assert.NotNull(Game.Shown<CreateProfile>());
            Assert.Empty(Profiles.ProfilesNames);
            // The restart loads no profile, and the current name comes back empty.
            Game.Restart();
            Assert.Empty(Profiles.ProfilesNames);
            Assert.Equal("", Profiles.CurrentProfileNmae);
        }

        [Fact]
        public void OptionsAndTheScoreAreSavedToTheProfileAndReadBackAfterARestart()
        {
            // The finally block restores full screen, because the test turns it off and Screen
            // state outlives the test.
            try
            {
                Game.Boot();
                Create("Ann");
                Game.Shown<MainMenu>().OnSettingButtonClick();
                Options options = Game.Shown<Options>();
                // Sliders are set through their values; the two toggles below are flipped by
                // clicks, as a player would.
                Game.Field<Slider>(options, "m_musicSlider").value = 0.25f;
                Game.Field<Slider>(options, "m_soundSlider").value = 0f;
                Game.Field<Slider>(options, "m_vSSlider").value = 0.4f;
                // The game cursor is expected to be active before the system-pointer toggle is
                // clicked.
                Assert.NotNull(Cursor.Current);
                Game.Field<Toggle>(options, "m_fullScreenToggle").OnPointerClick(null);
                Game.Field<Toggle>(options, "m_systemPointerToggle").OnPointerClick(null);
                options.OnOkButtonClick();
                Game.Frames(1);
                Assert.Null(Game.Shown<Options>());
                // OK applies the options at once: the window leaves full screen and the game
                // cursor is gone.
                Assert.False(Screen.fullScreen);
                Assert.Null(Cursor.Current);
                // A level's end adds its score to the profile.
                ApplicationContainer.Instance.EventHolder.OnSaveProfileNewData(3, 4, 1, 1234.5f);

                Game.Restart();
                // Each option comes back from the reloaded profile; of the score call above, the
                // first argument is expected as HintCount and the last as Score.
                IProfile profile = Profiles.CurrentProfile;
                Assert.Equal(0.25f, profile.MusicVolume);
                Assert.Equal(0f, profile.SoundVolume);
                Assert.Equal(0.4f, profile.VSDifficulty);
                Assert.False(profile.IsFullScreen);
                Assert.True(profile.IsSystemCursor);
                Assert.Equal(1234.5f, profile.Score);
                Assert.Equal(3, profile.HintCount);

                Assert.True(Game.Until(() => Game.Shown<MainMenu>() != null));
                Game.Shown<MainMenu>().OnSettingButtonClick();
                options = Game.Shown<Options>();
                Assert.Equal(0.25f, Game.Field<Slider>(options, "m_musicSlider").value);
                // A sound volume of zero is shown as the sound toggle turned off.
                Assert.False(Game.Field<Toggle>(options, "m_soundToggle").isOn);
                Assert.False(Game.Field<Toggle>(options, "m_fullScreenToggle").isOn);
                Assert.True(Game.Field<Toggle>(options, "m_systemPointerToggle").isOn);
            }
            finally
            {
                Screen.fullScreen = true;
            }
        }
    }
}
