using System.IO;
using System.Linq;
using Assets.Scripts.System.Application;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Boots the game through the start's scene builder, as the program does, and runs frames.
    /// </summary>
    public static class Game
    {
        public static ApplicationContainer Boot(string dataDir = null, bool debug = false)
        {
            dataDir = dataDir ?? NewDataDir();
            Debug.Output = TextWriter.Null;
            Engine.RethrowExceptions = true;
            ApplicationContainer container = Start.Scene.Boot(dataDir, debug);
            Start.Scene.Frames(1);
            return container;
        }

        public static string NewDataDir()
        {
            return Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
        }

        /// <summary>
        /// Restarts the program on the same saved data.
        /// </summary>
        public static ApplicationContainer Restart()
        {
            PlayerPrefs.Save();
            return Boot(Application.persistentDataPath);
        }

        public static void Frames(int count)
        {
            Start.Scene.Frames(count);
        }

        public static bool Until(System.Func<bool> condition, int limit = 3000)
        {
            return Start.Scene.FramesUntil(condition, limit);
        }

        /// <summary>
        /// The active object of that type the scene shows, or null.
        /// </summary>
        public static T Shown<T>() where T : Component
        {
            return Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
        }
    }
}
