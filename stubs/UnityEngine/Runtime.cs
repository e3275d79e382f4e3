// Stand-in for the Unity engine's Time, Application, Debug, Screen, Cursor and QualitySettings.
// Time moves only when the host runs a frame; Application.Quit ends the host's loop.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Equals time in this stub, unlike Unity, where fixedTime steps by fixedDeltaTime at each
        /// physics update.
        /// </summary>
        public static float fixedTime { get { return time; } }
        /// <summary>
        /// No smoothing in this stub: it equals deltaTime, while Unity averages recent frame times.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;

        public static float realtimeSinceStartup
        {
            // Moves only when Advance runs a frame, unlike Unity, which reads a real clock that
            // also changes within a frame.
            get { return unscaledTime; }
        }

        public static float timeSinceLevelLoad
        {
            get { return time; }
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // deltaTime is not capped at maximumDeltaTime as in Unity: a dt of 1 with timeScale 1
            // gives deltaTime 1, not 0.3333333.
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void ResetClock()
        {
            time = 0f;
            deltaTime = 0f;
            unscaledTime = 0f;
            unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        English = 10,
        Russian = 30,
        Unknown = 42
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// The game's Assets folder; the host sets it.
        /// </summary>
        public static string dataPath { get; set; } = string.Empty;

        /// <summary>
        /// The folder PlayerPrefs and the game's saves go to; the host sets it.
        /// </summary>
        public static string persistentDataPath { get; set; } = string.Empty;

        public static string streamingAssetsPath
        {
            get { return System.IO.Path.Combine(dataPath, "StreamingAssets"); }
        }

        public static string temporaryCachePath
        {
            get { return System.IO.Path.GetTempPath(); }
        }

        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool isFocused { get { return true; } }
        public static string version { get { return "1.0"; } }
        public static string productName { get { return "Game"; } }
        public static string companyName { get { return string.Empty; } }
        public static string identifier { get { return string.Empty; } }
        /// <summary>
        /// These are fixed in this stub, whatever machine runs it, where Unity reports the real
        /// platform and language.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        /// <summary>
        /// True once Quit has been called: the host ends its frame loop.
        /// </summary>
        public static bool IsQuitting { get; private set; }

        public static void Quit()
        {
            if (IsQuitting)
                return;
            IsQuitting = true;
            foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>())
                Engine.Call(mb, "OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// exitCode is ignored in this stub, unlike Unity, which uses it as the process exit code.
        /// </summary>
        public static void Quit(int exitCode)
        {
            Quit();
        }

        /// <summary>
        /// Only logs the link in this stub, while Unity opens it.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        internal static void ResetState()
        {
            IsQuitting = false;
            logMessageReceived = null;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Where the log goes; the console by default.
        /// </summary>
        public static System.IO.TextWriter Output { get; set; } = Console.Out;

        public static bool isDebugBuild { get { return true; } }

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? string.Empty : type + ": ";
            Output?.WriteLine(prefix + text);
            // stackTrace is always empty in this stub, unlike Unity, which passes the stack trace
            // to logMessageReceived.
            Application.RaiseLog(text, string.Empty, type);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
        public static void LogAssertion(object message) { Write(LogType.Assert, message); }

        public static void Assert(bool condition)
        {
            if (!condition)
                Write(LogType.Assert, "Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
                Write(LogType.Assert, message);
        }

        /// <summary>
        /// These draw and pause nothing in this stub; in Unity they draw in the Scene view, and
        /// Break pauses the editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
        public static void Break() { }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen,
        FullScreenWindow,
        MaximizedWindow,
        Windowed
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static float dpi { get { return 96f; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
        }

        public static Resolution[] resolutions
        {
            get
            {
                return new[]
                {
                    new Resolution { width = 1280, height = 720, refreshRate = 60 },
                    new Resolution { width = 1920, height = 1080, refreshRate = 60 }
                };
            }
        }

        internal static void ResetState()
        {
            width = 1920;
            height = 1080;
            fullScreen = true;
        }

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }

        public static void SetResolution(int w, int h, bool full, int preferredRefreshRate)
        {
            SetResolution(w, h, full);
        }

        public static void SetResolution(int w, int h, FullScreenMode mode)
        {
            // Only fullScreen changes; fullScreenMode keeps its old value, unlike Unity, which
            // sets it to mode.
            SetResolution(w, h, mode != FullScreenMode.Windowed);
        }
    }

    public enum CursorMode
    {
        Auto,
        ForceSoftware
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }

        /// <summary>
        /// The texture last set (null for the system cursor).
        /// </summary>
        public static Texture2D Current { get; private set; }

        /// <summary>
        /// hotspot and cursorMode are ignored and only the texture is kept, while Unity uses both
        /// to show the cursor.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Current = texture;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
        public static int antiAliasing { get; set; }

        public static void SetQualityLevel(int index)
        {
        }

        public static int GetQualityLevel()
        {
            return 0;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "device"; } }
        public static string deviceModel { get { return "PC"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int systemMemorySize { get { return 8192; } }
    }

    public struct LayerMask
    {
        private static readonly string[] s_layers = { "Default", "TransparentFX", "Ignore Raycast", string.Empty, "Water", "UI" };

        public int value { get; set; }

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(s_layers, layerName);
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < s_layers.Length ? s_layers[layer] : string.Empty;
        }

        public static int GetMask(params string[] layerNames)
        {
            return layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
        }

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }
    }
}
