// The console program that plays Unity's part: boots the scene and runs the frame loop until
// Application.Quit (or for --frames N frames). A line typed on standard input that starts with
// click or tap is a player's (Play); with --debug the game's own debug console is in the scene,
// and each other line is typed into it and entered. It prints the panels and windows as they
// open and close, and exits with 1 if a script threw.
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
                // A click or a tap is the player's: it is sent at once.
                Input.Release(KeyCode.Return);
                Release();
                if (typing != null)
                {
                    Input.Press(KeyCode.Return);
                    typing = null;
                }
                else if (lines.TryDequeue(out typing) && Play(typing) is string answer)
                {
                    if (answer != string.Empty)
                        System.Console.WriteLine(answer);
                    typing = null;
                }
                else if (typing != null)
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

        private static GameObject s_tapped;

        /// <summary>
        /// A player's click or tap, as the event system sends it. "click Type.Method [value]" calls
        /// the public handler on the shown element of that type through the control its prefab
        /// wires to it (Listener: a slider or field takes the value), with the value as its
        /// parameter if it has one; where nothing takes the value, it says which of the shown
        /// elements (the n-th, default the first). "tap Name [n]" sends OnMouseDown to the n-th
        /// active object of that name, and OnMouseUp in the next frame (Release). Null for any other
        /// line; else empty, or the line that says what is not shown.
        /// </summary>
        public static string Play(string line)
        {
            string[] words = line.Trim().Split(' ', 3);
            if (words[0] == "tap")
            {
                string name = line.Trim().Substring(3).Trim();
                int space = name.LastIndexOf(' ');
                int nth = 1;
                if (space > 0 && int.TryParse(name.Substring(space + 1), out nth))
                    name = name.Substring(0, space);
                s_tapped = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == name && g.activeInHierarchy).Skip(Math.Max(nth, 1) - 1).FirstOrDefault();
                if (s_tapped == null)
                    return "tap: no object '" + name + "' is shown";
                s_tapped.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
                return string.Empty;
            }
            if (words[0] != "click")
                return null;
            List<MonoBehaviour> shown = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(m => m.gameObject.activeInHierarchy).ToList();
            string[] call = words.Length > 1 ? words[1].Split('.') : new string[0];
            List<MonoBehaviour> elements = shown.Where(m => call.Length == 2 && m.GetType().Name == call[0]).ToList();
            System.Reflection.MethodInfo method = elements.Count == 0 ? null : elements[0].GetType().GetMethods().FirstOrDefault(m => m.Name == call[1] && m.GetParameters().Length <= 1);
            string value = words.Length > 2 ? words[2] : null;
            Listener control = method == null ? null : shown.OfType<Listener>().FirstOrDefault(l => l.Target == elements[0] && l.Method == method.Name);
            bool takes = method != null && method.GetParameters().Length == 1 || control?.Control is UnityEngine.UI.Slider;
            if (method == null || takes && value == null)
            {
                return "click: the shown elements offer " + string.Join(", ", shown.Where(m => m is Assets.Scripts.UI.IUIElement || shown.OfType<Listener>().Any(l => l.Target == m)).Select(m => m.GetType()).Distinct()
                    .SelectMany(t => t.GetMethods().Where(h => h.Name.StartsWith("On") && h.DeclaringType.Assembly == t.Assembly && h.GetParameters().Length <= 1)
                    .Select(h => t.Name + "." + h.Name + (h.GetParameters().Length == 1 ? " " + h.GetParameters()[0].ParameterType.Name : string.Empty))));
            }
            int n = 1;
            if (!takes && value != null && (!int.TryParse(value, out n) || n < 1 || n > elements.Count))
                return "click: " + elements.Count + " " + call[0] + " shown, no " + value;
            MonoBehaviour element = elements[n - 1];
            control = shown.OfType<Listener>().FirstOrDefault(l => l.Target == element && l.Method == method.Name);
            try
            {
                if (control != null)
                    control.Click(value);
                else
                    Engine.Call(element, method.Name, method.GetParameters().Length == 0 ? null : new[] { Convert.ChangeType(value, method.GetParameters()[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) });
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                return "click: '" + value + "' is no value for " + words[1];
            }
            return string.Empty;
        }

        /// <summary>
        /// The finger lifted: OnMouseUp, in the frame after the tap.
        /// </summary>
        public static void Release()
        {
            if (s_tapped)
                s_tapped.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
            s_tapped = null;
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
