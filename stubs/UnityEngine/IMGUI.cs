// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout, GUIUtility, TextEditor),
// which the debug console draws with: a window runs its function at once, and the focused text
// field takes the text typed this frame (Input.inputString; '\b' erases).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's immediate-mode GUI: windows run their function at once, GUILayout.Label
    /// texts go out through GUI.LabelDrawn, and each TextField takes the frame's Input.inputString;
    /// layout options carry no sizes.
    /// </summary>
    public sealed class GUILayoutOption
    {
        internal GUILayoutOption()
        {
        }
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }
        public bool wordWrap { get; set; }
    }

    public class GUIContent
    {
        public GUIContent(string text)
        {
            this.text = text;
        }

        public string text { get; set; }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        /// <summary>
        /// Raised with the text of each label drawn: the host shows it.
        /// </summary>
        public static event Action<string> LabelDrawn;

        internal static void DrawLabel(string text)
        {
            LabelDrawn?.Invoke(text);
        }

        public static string FocusedControl { get; private set; } = string.Empty;
        private static string s_nextControlName = string.Empty;

        public static bool enabled { get; set; } = true;
        public static Color color { get; set; } = Color.white;
        public static int depth { get; set; }

        public static void SetNextControlName(string name)
        {
            s_nextControlName = name;
        }

        internal static string TakeControlName()
        {
            string name = s_nextControlName;
            s_nextControlName = string.Empty;
            return name;
        }

        public static void FocusControl(string name)
        {
            FocusedControl = name;
        }

        public static string GetNameOfFocusedControl()
        {
            return FocusedControl;
        }

        public static void FocusWindow(int windowID)
        {
        }

        public static void Label(Rect position, string text)
        {
        }

        /// <summary>
        /// Always false in this stub, unlike Unity, which returns true on the frame the button is
        /// clicked; GUILayout.Button does the same.
        /// </summary>
        public static bool Button(Rect position, string text)
        {
            return false;
        }
    }

    public static class GUILayout
    {
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text)
        {
            func(id);
            return screenRect;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            GUI.DrawLabel(text);
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return false;
        }

        /// <summary>
        /// The text field has the keyboard: this frame's typed characters are added to it.
        /// </summary>
        public static string TextField(string text, params GUILayoutOption[] options)
        {
            GUI.TakeControlName();
            string result = text ?? string.Empty;
            // Every TextField takes the typed text whatever control has focus, unlike Unity, where
            // only the focused field receives it.
            foreach (char c in Input.inputString)
            {
                if (c == '\b')
                {
                    if (result.Length > 0)
                        result = result.Substring(0, result.Length - 1);
                }
                else if (c != '\n' && c != '\r')
                {
                    result += c;
                }
            }
            return result;
        }

        public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(); }
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(); }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption(); }
    }

    public static class GUIUtility
    {
        public static int keyboardControl { get; set; }
        public static int hotControl { get; set; }

        /// <summary>
        /// Gives a new instance on every call, unlike Unity, which keeps one object per controlID
        /// across frames.
        /// </summary>
        public static object GetStateObject(Type t, int controlID)
        {
            return Activator.CreateInstance(t);
        }
    }

    public class TextEditor
    {
        public string text { get; set; } = string.Empty;
        public int cursorIndex { get; set; }

        public void MoveLineEnd()
        {
            cursorIndex = text.Length;
        }
    }
}
