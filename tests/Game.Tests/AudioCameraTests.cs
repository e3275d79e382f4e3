using System.Linq;
using Assets.Scripts.System.Application;
using Assets.Scripts.UI.Panel.MainMenu;
using Assets.Scripts.UI.Window.CreateProfile;
using Assets.Scripts.UI.Window.Options;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The audio controller (music, sounds and ambient loops at the profile's volumes) and the
    /// world camera (pan and zoom within its borders).
    /// </summary>
    public class AudioCameraTests
    {
        /// <summary>
        /// Boots to the main menu with a new profile.
        /// </summary>
        private static ApplicationContainer BootWithProfile(string dataDir = null)
        {
            ApplicationContainer app = Game.NewProfile("Ann", dataDir: dataDir);
            Game.Frames(2);
            return app;
        }

        private static AudioSource Playing(ApplicationContainer app, string clip)
        {
            return app.AudioController.GetComponentsInChildren<AudioSource>()
                .FirstOrDefault(s => s.clip != null && s.clip.name == clip && s.isPlaying);
        }

        private static T Child<T>(Component owner, string name) where T : Component
        {
            return owner.GetComponentsInChildren<T>(true).First(c => c.name == name);
        }

        [Fact]
        public void MenuMusicAndAmbientPlayAtTheProfileVolumesAndFollowTheOptions()
        {
            ApplicationContainer app = BootWithProfile();
            Game.Frames(60);
            // The menu's music fades in to exactly the profile's music volume; its rain loops at
            // the sound volume.
            AudioSource music = Playing(app, "Main_Menu");
            Assert.NotNull(music);
            Assert.Equal(0.7f, music.volume);
            AudioSource rain = Playing(app, "rain_menu2");
            Assert.True(rain.loop);
            Assert.Equal(0.7f, rain.volume, 2);
            Assert.True(app.AudioController.IsPlaying("rain_menu2"));

            // Music stopped and asked for again while it fades out plays on, faded back in.
            app.AudioController.StopMusic();
            Game.Frames(5);
            app.AudioController.PlayMusic("Main_Menu");
            Game.Frames(60);
            Assert.Equal(0.7f, Playing(app, "Main_Menu").volume);

            // A one-shot sound plays at the sound volume for its clip's length, then goes.
            app.AudioController.PlaySound("btn_click_sound");
            Assert.Equal(0.7f, Playing(app, "btn_click_sound").volume, 2);
            Game.Frames(45);
            Assert.False(app.AudioController.IsPlaying("btn_click_sound"));
            Assert.Null(Playing(app, "btn_click_sound"));

            // The options' sliders change what plays, and the profile keeps them.
            Game.Shown<MainMenu>().OnSettingButtonClick();
            Game.Frames(2);
            Options options = Game.Shown<Options>();
            Child<Slider>(options, "m_musicSlider").value = 0.2f;
            Child<Slider>(options, "m_soundSlider").value = 0.4f;
            Assert.Equal(0.2f, music.volume, 2);
            Assert.Equal(0.4f, rain.volume, 2);
            options.OnOkButtonClick();
            app.AudioController.PlaySound("btn_click_sound");
            Assert.Equal(0.4f, Playing(app, "btn_click_sound").volume, 2);

            // Play leaves the menu: the rain stops at once, the music fades out.
            Game.Frames(45);
            Game.Shown<MainMenu>().OnPlayButtonClick();
            Assert.False(app.AudioController.IsPlaying("rain_menu2"));
            Game.Frames(60);
            Assert.Null(Playing(app, "rain_menu2"));
            Assert.Null(Playing(app, "Main_Menu"));

            // The next start plays the menu at the saved volumes.
            app = Game.Restart();
            Assert.True(Game.Until(() => Game.Shown<MainMenu>() != null));
            Game.Frames(60);
            Assert.Equal(0.2f, Playing(app, "Main_Menu").volume);
            Assert.Equal(0.4f, Playing(app, "rain_menu2").volume, 2);
        }

        /// <summary>
        /// Moves the held mouse left and down for some frames, then lets it go.
        /// </summary>
        private static void Drag(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Input.mousePosition = new Vector3(Input.mousePosition.x - 200f, Input.mousePosition.y - 100f, 0f);
                Game.Frames(1);
            }
            Input.Release(KeyCode.Mouse0);
        }

        [Fact]
        public void TheWorldCameraPansAndZoomsWithinItsBorders()
        {
            ApplicationContainer app = BootWithProfile();
            Transform camera = app.WorldCamera.transform;
            Assert.Equal(2.86f, app.WorldCamera.orthographicSize, 2);

            // The wheel zooms out step by step, up to the widest view.
            Input.mouseScrollDelta = new Vector2(0f, -1f);
            Game.Frames(1);
            Assert.Equal(2.96f, app.WorldCamera.orthographicSize, 2);
            // The zoom-in and zoom-out events step the same way as the wheel.
            app.EventHolder.OnCameraZoomIn();
            Assert.Equal(2.86f, app.WorldCamera.orthographicSize, 2);
            app.EventHolder.OnCameraZoomOut();
            Assert.Equal(2.96f, app.WorldCamera.orthographicSize, 2);
            for (int i = 0; i < 30; i++)
            {
                Input.mouseScrollDelta = new Vector2(0f, -1f);
                Game.Frames(1);
            }
            Assert.Equal(4.6f, app.WorldCamera.orthographicSize, 2);

            // A drag to the left moves the view to the right; a small move is not a drag.
            Input.mousePosition = new Vector3(960f, 540f, 0f);
            Input.Press(KeyCode.Mouse0);
            Game.Frames(1);
            Input.mousePosition = new Vector3(950f, 540f, 0f);
            Game.Frames(1);
            Assert.Equal(Vector3.zero.x, camera.position.x);
            Input.mousePosition = new Vector3(758f, 540f, 0f);
            Game.Frames(1);
            // 192 of 1920 pixels, at 13.5 units a screen, scaled by the zoom against the default.
            Assert.Equal(1.35f * 4.6f / 2.86f, camera.position.x, 2);
            Assert.Equal(0f, camera.position.y);
            Assert.Equal(-10f, camera.position.z);

            // Dragged far, the view stops at the border less its half width.
            Drag(20);
            Game.Frames(30);
            Assert.Equal(20f - 4.6f * 1920f / 1080f, camera.position.x, 2);
            Assert.Equal(10f - 4.6f, camera.position.y, 2);

            // Escape goes back to the default zoom, and the border follows it.
            Input.Press(KeyCode.Escape);
            Game.Frames(1);
            Input.Release(KeyCode.Escape);
            Assert.Equal(2.86f, app.WorldCamera.orthographicSize, 2);
            Input.Press(KeyCode.Mouse0);
            Drag(20);
            Game.Frames(30);
            Assert.Equal(20f - 2.86f * 1920f / 1080f, camera.position.x, 2);
            Assert.Equal(10f - 2.86f, camera.position.y, 2);

            // A move asked for during another glides for its whole second from where the camera
            // is; both moves' finishes run once, when it ends.
            int finished = 0;
            app.EventHolder.CameraMoveTo(Vector3.zero, 1, () => finished++);
            Game.Frames(15);
            Vector3 destination = new Vector3(5f, 3f, -10f);
            app.EventHolder.CameraMoveTo(destination, 1, () => finished += 10);
            Game.Frames(20);
            Assert.NotEqual(destination.x, camera.position.x);
            Assert.Equal(0, finished);
            Assert.True(Game.Until(() => finished > 0, 15));
            Assert.Equal(destination.x, camera.position.x);
            Assert.Equal(destination.y, camera.position.y);
            Assert.Equal(11, finished);
        }
    }
}
