// The console program that plays Unity's part: boots the scene and runs the frame loop until
// Application.Quit (or for --frames N frames). With --debug the game's own debug console is in the
// scene, and each line typed on standard input is typed into it and entered. It prints the
// panels and windows as they open and close, and exits with 1 if a script threw.
//   dotnet run --project start -- [--debug] [--data DIR] [--frames N]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool debug = false;
            int frames = -1;
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".detective-game");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--debug")
                    debug = true;
                else if (args[i] == "--frames" && i + 1 < args.Length)
                    frames = int.Parse(args[++i]);
                else if (args[i] == "--data" && i + 1 < args.Length)
                    data = args[++i];
                else
                {
                    System.Console.Error.WriteLine("usage: Start [--debug] [--data DIR] [--frames N]");
                    return 2;
                }
            }

            ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = System.Console.In.ReadLine()) != null)
                    lines.Enqueue(line);
            }) { IsBackground = true };
            reader.Start();

            string shown = string.Empty;
            GUI.LabelDrawn += text =>
            {
                // The console window shows its whole log; what is new goes to standard output.
                if (text.StartsWith(shown, StringComparison.Ordinal))
                    System.Console.Write(text.Substring(shown.Length));
                else
                    System.Console.Write(text);
                shown = text;
            };

            Scene.Boot(data, debug);
            int exceptions = 0;
            UnityEngine.Application.logMessageReceived += (condition, trace, type) =>
            {
                if (type == LogType.Exception)
                    exceptions++;
            };
            Stopwatch clock = Stopwatch.StartNew();
            HashSet<string> open = new HashSet<string>();
            string typing = null;
            for (int frame = 0; frames < 0 || frame < frames; frame++)
            {
                if (UnityEngine.Application.IsQuitting)
                    break;
                // A typed line: its text in one frame, Enter in the next, released in the one after.
                Input.Release(KeyCode.Return);
                if (typing != null)
                {
                    Input.Press(KeyCode.Return);
                    typing = null;
                }
                else if (lines.TryDequeue(out typing))
                {
                    Assets.Scripts.System.Application.Console.visible = true;
                    Input.Type(typing);
                }
                Engine.Frame(Scene.FrameTime);
                if (frame == 0)
                {
                    // The game has read its database in its first frame.
                    Assets.Scripts.System.DataBase.Model.Profile.ProfilesContainer profiles = Assets.Scripts.System.Application.ApplicationContainer.Instance.DataBaseHolder.Profiles;
                    System.Console.WriteLine("[data] " + data + ": profiles " + (profiles.ProfilesNames.Count == 0 ? "none" : string.Join(", ", profiles.ProfilesNames)));
                }
                ShowScreen(open);
                if (frames < 0)
                {
                    // Interactive: frames keep to real time.
                    int wait = (int)((frame + 1) * Scene.FrameTime * 1000 - clock.ElapsedMilliseconds);
                    if (wait > 0)
                        Thread.Sleep(wait);
                }
            }
            PlayerPrefs.Save();
            if (exceptions > 0)
            {
                System.Console.Error.WriteLine(exceptions + " exception(s) in the game's scripts");
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// What a player would see change on the screen: the panels and windows opened and closed.
        /// </summary>
        private static void ShowScreen(HashSet<string> open)
        {
            HashSet<string> now = new HashSet<string>(UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
                .Where(m => m is Assets.Scripts.UI.IUIElement && m.gameObject.activeInHierarchy)
                .Select(m => m.GetType().Name));
            foreach (string name in now.Except(open))
                System.Console.WriteLine("[shown] " + name);
            foreach (string name in open.Except(now))
                System.Console.WriteLine("[closed] " + name);
            open.Clear();
            open.UnionWith(now);
        }
    }
}
