using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.System.Application;
using Assets.Scripts.UI.Window.CreateProfile;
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

        /// <summary>
        /// Boots without a profile and creates one in the create-profile window that opens.
        /// </summary>
        public static ApplicationContainer NewProfile(string name = "Tester", string dataDir = null, bool debug = false)
        {
            ApplicationContainer app = Boot(dataDir, debug);
            Assert.True(Until(() => Shown<CreateProfile>() != null));
            Field<TMPro.TMP_InputField>(Shown<CreateProfile>(), "m_inputField").text = name;
            Shown<CreateProfile>().OnButtonOkClick();
            return app;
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

        /// <summary>
        /// A line typed into the debug console and entered, as the host does with standard input:
        /// its text in one frame, Return in the next.
        /// </summary>
        public static void Type(string line)
        {
            Input.Type(line);
            Frames(1);
            Input.Press(KeyCode.Return);
            Frames(1);
            Input.Release(KeyCode.Return);
            Frames(1);
        }

        /// <summary>
        /// A field of a game object that the game keeps to itself (declared on its type or a base).
        /// </summary>
        public static T Field<T>(object target, string name)
        {
            for (System.Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field != null)
                    return (T)field.GetValue(target);
            }
            throw new System.MissingFieldException(name);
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
