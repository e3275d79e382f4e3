using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core.Level.TutorialCore;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using Assets.Scripts.UI.Panel.DialogPanel;
using Assets.Scripts.UI.Panel.MainMenu;
using Assets.Scripts.UI.Window.CreateProfile;
using Assets.Scripts.UI.Window.Difficulty;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The tutorial of a new profile: its steps show in order over the game, each step's key is
    /// saved when it closes, and a step whose key is saved does not come back.
    /// </summary>
    public class TutorialTests
    {
        private static string Text(TutorialPanelUI panel, string name)
        {
            return panel.GetComponentsInChildren<Text>(true).First(t => t.name == name).text;
        }

        private static bool HasStep(ApplicationContainer app, int step)
        {
            return app.DataBaseHolder.GameState.HasKey(app.GlobalConst.TUTORIAL_STEP_NUMBER + step);
        }

        [Fact]
        public void TheIntroEndsInTheCameraTourAndTheFirstStepsFollowInOrder()
        {
            ApplicationContainer app = Game.NewProfile("Ann");
            Game.Frames(2);
            Game.Shown<MainMenu>().OnPlayButtonClick();
            Game.Frames(2);
            Game.Shown<Difficulty>().OnOkButtonClick();
            Assert.True(Game.Until(() => Game.Shown<DialogPanel>() != null));
            Assert.Null(Game.Shown<TutorialPanelUI>());

            // The intro dialog ends (EndDialogue: what the storyline runs at a dialogue's last
            // node; playing the dialogs belongs to the story's tests): the camera, zoomed out, jumps to the first point of the
            // scripted tour and glides to the second over its duration.
            List<CameraActionModel> tour = app.CameraActionModels;
            app.StorylineController.EndDialogue();
            Game.Frames(1);
            Transform camera = app.WorldCamera.transform;
            Assert.Equal(app.GlobalConst.CAMERA_MAX_ZOOM, app.WorldCamera.orthographicSize);
            Assert.True(camera.position.y < tour[1].CameraEndPosition.y / 2);
            float start = Time.time;
            Assert.True(Game.Until(() => Game.Shown<TutorialPanelUI>() != null, 200));
            Assert.Equal(tour[1].CameraMoveDuration, Time.time - start, 0);
            Assert.Equal(tour[1].CameraEndPosition.x, camera.position.x, 3);
            Assert.Equal(tour[1].CameraEndPosition.y, camera.position.y, 3);

            // Step 155 shows its text; its key and the first entry are saved when it is closed.
            TutorialPanelUI panel = Game.Shown<TutorialPanelUI>();
            Assert.Equal("This is the town. Your case starts here.", Text(panel, "m_textBottom"));
            Assert.NotNull(Game.Shown<Tutorial>());
            Assert.False(HasStep(app, 155));
            panel.OnButtonClick();
            Game.Frames(1);
            Assert.True(HasStep(app, 155));
            Assert.True(app.DataBaseHolder.GameState.HasKey(app.GlobalConst.FIRST_ENTER));
            Assert.Null(Game.Shown<TutorialPanelUI>());
            Assert.Null(Game.Shown<Tutorial>());

            // The camera zooms back in and the second intro dialog opens; its end loads the first
            // level.
            Assert.True(Game.Until(() => Game.Shown<DialogPanel>() != null, 200));
            Assert.Equal(app.GlobalConst.CAMERA_MIN_ZOOM, app.WorldCamera.orthographicSize);
            List<int> levels = new List<int>();
            app.EventHolder.OnLevelLoadEvent += (index, id) => levels.Add(index);
            app.StorylineController.EndDialogue();
            Game.Frames(2);
            Assert.Equal(new[] { 0 }, levels);
            // The level is built behind its loading screen, which hides the game panel meanwhile.
            Assert.True(Game.Until(() => Game.Shown<Assets.Scripts.UI.Panel.LoadingScreen.LoadingScreen>() == null));

            // The next step in order, 139, shows when the next dialog ends, pointing at the star
            // menu button; it stays until that button is pressed.
            app.EventHolder.ShowDialog("002_photoFound");
            Game.Frames(2);
            app.StorylineController.EndDialogue();
            Game.Frames(2);
            panel = Game.Shown<TutorialPanelUI>();
            Assert.Equal("Open the task list to see what to do next.", Text(panel, "m_textTop"));
            Assert.False(HasStep(app, 139));
            Game.Frames(60);
            Assert.NotNull(Game.Shown<TutorialPanelUI>());
        }
    }
}
