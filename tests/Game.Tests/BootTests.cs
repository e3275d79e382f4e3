/*
 * Boots on a new data directory with no profile and checks that the splash screen shows first,
 * then gives way to the create-profile window, with the main menu active behind it.
 */
using Assets.Scripts.UI.Panel.MainMenu;
using Assets.Scripts.UI.Panel.SplashScreen;
using Assets.Scripts.UI.Window.CreateProfile;
using Xunit;

namespace Game.Tests
{
    public class BootTests
    {
        [Fact]
        public void WithoutAProfileTheSplashLeadsToTheCreateProfileWindow()
        {
            Game.Boot();
            Assert.NotNull(Game.Shown<SplashScreen>());
            Assert.Null(Game.Shown<CreateProfile>());

            Assert.True(Game.Until(() => Game.Shown<CreateProfile>() != null));
            Assert.Null(Game.Shown<SplashScreen>());
            Assert.NotNull(Game.Shown<MainMenu>());
        }
    }
}
