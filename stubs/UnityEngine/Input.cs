// Stand-in for the Unity engine's Input: the host (or a test) sets the mouse, keys, typed text and
// touches; "Down" and "Up" states last one frame, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's Input from state the host or a test sets; BeginFrame moves text given to
    /// Type into inputString, and EndFrame clears the down and up sets and the scroll delta, so a
    /// key pressed between frames reads as down for the frame that follows.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        private static readonly List<Touch> s_touches = new List<Touch>();
        private static string s_pendingString = string.Empty;

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static string inputString { get; private set; } = string.Empty;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported { get { return false; } }
        public static bool mousePresent { get { return true; } }
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool imeIsSelected { get { return false; } }
        public static string compositionString { get { return string.Empty; } }

        [Obsolete("eatKeyPressOnTextFieldFocus property is deprecated, and only provided to support legacy behavior.")]
        public static bool eatKeyPressOnTextFieldFocus { get; set; }

        public static bool anyKey
        {
            get { return s_held.Count > 0; }
        }

        public static bool anyKeyDown
        {
            get { return s_down.Count > 0; }
        }

        public static int touchCount
        {
            get { return s_touches.Count; }
        }

        public static Touch[] touches
        {
            get { return s_touches.ToArray(); }
        }

        public static Touch GetTouch(int index)
        {
            return s_touches[index];
        }

        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
        public static bool GetKey(string name) { return GetKey(Parse(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(Parse(name)); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        /// <summary>
        /// Virtual buttons always read false here, unlike Unity, which reads the buttons set up in
        /// the project's input settings.
        /// </summary>
        public static bool GetButton(string name) { return false; }
        public static bool GetButtonDown(string name) { return false; }
        public static bool GetButtonUp(string name) { return false; }

        public static float GetAxis(string axisName)
        {
            // An unset axis gives 0 here, unlike Unity, which throws ArgumentException for an axis
            // that is not set up.
            return s_axes.TryGetValue(axisName, out float v) ? v : 0f;
        }

        public static float GetAxisRaw(string axisName)
        {
            // Returns the same value as GetAxis, unlike Unity, where GetAxis is smoothed and
            // GetAxisRaw is not.
            return GetAxis(axisName);
        }

        private static KeyCode Parse(string name)
        {
            // Takes KeyCode member names, ignoring case and spaces, so "left shift" finds
            // LeftShift, but Unity key names such as "up" throw here, and "1" parses as the number
            // 1 instead of Alpha1.
            return (KeyCode)Enum.Parse(typeof(KeyCode), name.Replace(" ", string.Empty), true);
        }

        public static void ResetInputAxes()
        {
            s_axes.Clear();
        }

        // ---- What the host and tests set ----

        /// <summary>
        /// Presses a key (or a mouse button, KeyCode.Mouse0..): held until Release, down for the
        /// next frame.
        /// </summary>
        public static void Press(KeyCode key)
        {
            if (s_held.Add(key))
                s_down.Add(key);
        }

        public static void Release(KeyCode key)
        {
            if (s_held.Remove(key))
                s_up.Add(key);
        }

        /// <summary>
        /// Text typed before the next frame: inputString for that frame.
        /// </summary>
        public static void Type(string text)
        {
            s_pendingString += text;
        }

        public static void SetAxis(string axisName, float value)
        {
            s_axes[axisName] = value;
        }

        public static void SetTouches(params Touch[] touches)
        {
            s_touches.Clear();
            s_touches.AddRange(touches);
        }

        internal static void BeginFrame()
        {
            inputString = s_pendingString;
            s_pendingString = string.Empty;
        }

        internal static void EndFrame()
        {
            s_down.Clear();
            s_up.Clear();
            mouseScrollDelta = Vector2.zero;
        }

        internal static void ResetState()
        {
            s_held.Clear();
            s_down.Clear();
            s_up.Clear();
            s_axes.Clear();
            s_touches.Clear();
            s_pendingString = string.Empty;
            inputString = string.Empty;
            mousePosition = Vector3.zero;
            mouseScrollDelta = Vector2.zero;
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Exclaim = 33,
        Quote = 39,
        Plus = 43,
        Comma = 44,
        Minus = 45,
        Period = 46,
        Slash = 47,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        Colon = 58,
        Semicolon = 59,
        Equals = 61,
        Question = 63,
        BackQuote = 96,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        Tilde = 126,
        Delete = 127,
        Keypad0 = 256,
        Keypad1 = 257,
        Keypad2 = 258,
        Keypad3 = 259,
        Keypad4 = 260,
        Keypad5 = 261,
        Keypad6 = 262,
        Keypad7 = 263,
        Keypad8 = 264,
        Keypad9 = 265,
        KeypadPeriod = 266,
        KeypadDivide = 267,
        KeypadMultiply = 268,
        KeypadMinus = 269,
        KeypadPlus = 270,
        KeypadEnter = 271,
        KeypadEquals = 272,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Insert = 277,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
        Mouse3 = 326,
        Mouse4 = 327,
        Mouse5 = 328,
        Mouse6 = 329
    }
}
