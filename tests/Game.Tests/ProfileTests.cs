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
        private static ProfilesContainer Profiles
        {
            get { return ApplicationContainer.Instance.DataBaseHolder.Profiles; }
        }

        /// <summary>
        /// A private serialized field of a window, as the prefab holds it.
        /// </summary>
        internal static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// Types a name into the open CreateProfile window (its prefab sends the field's changes
        /// to OnTextChange) and returns the window.
        /// </summary>
        private static CreateProfile Type(string name)
        {
            Assert.True(Game.Until(() => Game.Shown<CreateProfile>() != null));
            CreateProfile window = Game.Shown<CreateProfile>();
            TMP_InputField field = Field<TMP_InputField>(window, "m_inputField");
            field.onValueChanged.RemoveListener(window.OnTextChange);
            field.onValueChanged.AddListener(window.OnTextChange);
            field.text = name;
            return window;
        }

        /// <summary>
        /// Creates a profile through the CreateProfile window, as a player does.
        /// </summary>
        internal static void Create(string name)
        {
            Type(name).OnButtonOkClick();
            Game.Frames(2);
        }

        private static string MenuName()
        {
            return Field<Text>(Game.Shown<MainMenu>(), "m_textProfile").text;
        }

        [Fact]
        public void ACreatedProfileIsSavedBecomesCurrentAndIsShownInTheMainMenu()
        {
            Game.Boot();
            Create("Ann Lee!");

            Assert.Null(Game.Shown<CreateProfile>());
            Assert.Equal("AnnLee", Profiles.CurrentProfileNmae);
            Assert.Equal("AnnLee", MenuName());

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
            Assert.NotNull(Game.Shown<SplashScreen>());
            Assert.Null(Game.Shown<MainMenu>());

            Assert.True(Game.Until(() => Game.Shown<MainMenu>() != null));
            Game.Frames(30);
            Assert.Null(Game.Shown<SplashScreen>());
            Assert.Null(Game.Shown<CreateProfile>());
            Assert.Equal("Ann", MenuName());
        }

        [Fact]
        public void CreateProfileRefusesAnEmptyOrInvalidNameAndAnExistingOne()
        {
            Game.Boot();
            CreateProfile window = Type("");
            Assert.False(Field<Button>(window, "m_buttonOk").interactable);
            // With no profile yet, the window cannot be left without one.
            Assert.False(Field<Button>(window, "m_buttonCancle").interactable);
            Type("!?*");
            Assert.False(Field<Button>(window, "m_buttonOk").interactable);
            Create("Ann");

            Game.Shown<MainMenu>().OnProfileButtonClick();
            Game.Shown<ListPlayers>().OnNewProfileClick();
            Game.Frames(1);
            Type("Ann").OnButtonOkClick();
            Game.Frames(2);

            Assert.NotNull(Game.Shown<CreateProfile>());
            MessageWindow message = Game.Shown<MessageWindow>();
            Assert.Equal("A profile with this name already exists.", Field<Text>(message, "m_message").text);
            Assert.Equal(new[] { "Ann" }, Profiles.ProfilesNames);
        }

        /// <summary>
        /// Picks a profile in the open ListPlayers window, as a click on its toggle does.
        /// </summary>
        private static void Pick(string name)
        {
            ToggleTool slot = Game.Shown<ListPlayers>().GetComponentsInChildren<ToggleTool>().First(t => t.NamePlayer == name);
            Field<Toggle>(slot, "m_toggle").isOn = true;
            slot.OnChangeToggle();
        }

        [Fact]
        public void SwitchingAndDeletingProfilesChangeTheListTheCurrentProfileAndWhatARestartLoads()
        {
            Game.Boot();
            Create("Ann");
            Game.Shown<MainMenu>().OnProfileButtonClick();
            Game.Shown<ListPlayers>().OnNewProfileClick();
            Create("Bob");
            Game.Shown<ListPlayers>().OnNewProfileClick();
            Create("Cid");
            Assert.Equal(new[] { "Ann", "Bob", "Cid" }, Game.Shown<ListPlayers>().GetComponentsInChildren<ToggleTool>().Select(t => t.NamePlayer).Where(n => n != "").ToArray());

            Pick("Ann");
            Game.Shown<ListPlayers>().OnOkButtonClick();
            Game.Frames(1);
            Assert.Null(Game.Shown<ListPlayers>());
            Assert.Equal("Ann", Profiles.CurrentProfileNmae);
            Assert.Equal("Ann", MenuName());

            // Deleting asks first; "no" keeps the profile.
            Game.Shown<MainMenu>().OnProfileButtonClick();
            Pick("Bob");
            Game.Shown<ListPlayers>().OnDeleteButtonClick();
            Game.Shown<YesNoDialog>().OnNoButtonClick();
            Assert.Equal(new[] { "Ann", "Bob", "Cid" }, Profiles.ProfilesNames);
            Game.Shown<ListPlayers>().OnDeleteButtonClick();
            Game.Shown<YesNoDialog>().OnYesButtonClick();
            Game.Frames(1);
            Assert.Equal(new[] { "Ann", "Cid" }, Profiles.ProfilesNames);
            Assert.Equal("Cid", Profiles.CurrentProfileNmae);
            Assert.Equal(new[] { "Ann", "Cid" }, Game.Shown<ListPlayers>().GetComponentsInChildren<ToggleTool>().Select(t => t.NamePlayer).Where(n => n != "").ToArray());

            Game.Restart();
            Assert.Equal(new[] { "Ann", "Cid" }, Profiles.ProfilesNames);
            Assert.Equal("Cid", Profiles.CurrentProfileNmae);
        }

        [Fact]
        public void DeletingTheLastProfileAsksForANewOne()
        {
            Game.Boot();
            Create("Ann");
            Game.Shown<MainMenu>().OnProfileButtonClick();
            Pick("Ann");
            Game.Shown<ListPlayers>().OnDeleteButtonClick();
            Game.Shown<YesNoDialog>().OnYesButtonClick();
            Game.Frames(2);

            Assert.Null(Game.Shown<ListPlayers>());
            Assert.NotNull(Game.Shown<CreateProfile>());
            Assert.Empty(Profiles.ProfilesNames);
            Game.Restart();
            Assert.Empty(Profiles.ProfilesNames);
            Assert.Equal("", Profiles.CurrentProfileNmae);
        }

        [Fact]
        public void OptionsAndTheScoreAreSavedToTheProfileAndReadBackAfterARestart()
        {
            try
            {
                Game.Boot();
                Create("Ann");
                Game.Shown<MainMenu>().OnSettingButtonClick();
                Options options = Game.Shown<Options>();
                Field<Slider>(options, "m_musicSlider").value = 0.25f;
                options.OnMusicVolumeChange();
                Field<Slider>(options, "m_soundSlider").value = 0f;
                options.OnSoundVolumeChange();
                Field<Slider>(options, "m_vSSlider").value = 0.4f;
                options.OnVSSliderChange();
                Field<Toggle>(options, "m_fullScreenToggle").isOn = false;
                options.OnFullScreenChange();
                Field<Toggle>(options, "m_systemPointerToggle").isOn = true;
                Assert.NotNull(Cursor.Current);
                options.OnSystemCursorChange();
                options.OnOkButtonClick();
                Game.Frames(1);
                Assert.Null(Game.Shown<Options>());
                Assert.False(Screen.fullScreen);
                Assert.Null(Cursor.Current);
                // A level's end adds its score to the profile.
                ApplicationContainer.Instance.EventHolder.OnSaveProfileNewData(3, 4, 1, 1234.5f);

                Game.Restart();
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
                Assert.Equal(0.25f, Field<Slider>(options, "m_musicSlider").value);
                Assert.False(Field<Toggle>(options, "m_soundToggle").isOn);
                Assert.False(Field<Toggle>(options, "m_fullScreenToggle").isOn);
                Assert.True(Field<Toggle>(options, "m_systemPointerToggle").isOn);
            }
            finally
            {
                Screen.fullScreen = true;
            }
        }
    }
}
