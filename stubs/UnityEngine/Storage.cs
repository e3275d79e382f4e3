// Stand-in for the Unity engine's PlayerPrefs (kept in a file under persistentDataPath) and
// Resources (text files under dataPath/Resources, prefabs the host registers, blank art).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> s_values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_values == null)
                    s_values = Read();
                return s_values;
            }
        }

        private static Dictionary<string, object> Read()
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            if (string.IsNullOrEmpty(Application.persistentDataPath) || !File.Exists(FilePath))
                return values;
            foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                    continue;
                string key = Unescape(parts[1]);
                string value = Unescape(parts[2]);
                if (parts[0] == "i")
                    values[key] = int.Parse(value, CultureInfo.InvariantCulture);
                else if (parts[0] == "f")
                    values[key] = float.Parse(value, CultureInfo.InvariantCulture);
                else
                    values[key] = value;
            }
            return values;
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }

        public static void Save()
        {
            if (string.IsNullOrEmpty(Application.persistentDataPath))
                return;
            Directory.CreateDirectory(Application.persistentDataPath);
            IEnumerable<string> lines = Values.Select(pair =>
                (pair.Value is int ? "i" : pair.Value is float ? "f" : "s") + "\t" + Escape(pair.Key) + "\t" +
                Escape(Convert.ToString(pair.Value, CultureInfo.InvariantCulture)));
            File.WriteAllLines(FilePath, lines, Encoding.UTF8);
        }

        /// <summary>
        /// Drops what is held in memory; the next read loads the file again.
        /// </summary>
        internal static void Reload()
        {
            s_values = null;
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is int ? (int)v : defaultValue;
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is float ? (float)v : defaultValue;
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is string ? (string)v : defaultValue;
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private static readonly string[] s_textExtensions = { ".xml", ".txt", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };

        /// <summary>
        /// Registers what Load returns for a path: the host's blank prefabs.
        /// </summary>
        public static void Register(string path, Object asset)
        {
            s_registered[path] = asset;
        }

        internal static void ResetState()
        {
            s_registered.Clear();
            s_loaded.Clear();
        }

        private static string FindFile(string path)
        {
            string basePath = Path.Combine(Application.dataPath, "Resources", path);
            foreach (string ext in s_textExtensions)
            {
                if (File.Exists(basePath + ext))
                    return basePath + ext;
            }
            return null;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (s_registered.TryGetValue(path, out Object registered) && systemTypeInstance.IsInstanceOfType(registered))
                return registered;
            string key = systemTypeInstance.Name + ":" + path;
            if (s_loaded.TryGetValue(key, out Object loaded))
                return loaded;
            Object result = null;
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && FindFile(path) != null)
            {
                string file = FindFile(path);
                result = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            else if (systemTypeInstance != typeof(Object) && IsArt(systemTypeInstance))
            {
                // A blank instance of the requested art type is made for any path, even one with
                // no asset behind it, while Unity loads the real asset or returns null.
                result = (Object)Activator.CreateInstance(systemTypeInstance, true);
                result.name = Path.GetFileName(path);
            }
            if (result != null)
                s_loaded[key] = result;
            return result;
        }

        /// <summary>
        /// Art the repository does not hold: a blank placeholder of its kind.
        /// </summary>
        private static bool IsArt(Type type)
        {
            return typeof(Sprite).IsAssignableFrom(type) || typeof(Texture).IsAssignableFrom(type) || typeof(AudioClip).IsAssignableFrom(type)
                || typeof(Material).IsAssignableFrom(type) || typeof(Font).IsAssignableFrom(type) || typeof(RuntimeAnimatorController).IsAssignableFrom(type)
                || type.Namespace == "UnityEngine.U2D";
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return LoadAll(path, typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        /// <summary>
        /// Only registered objects and text files in the folder are listed, so art types get
        /// nothing unless registered, unlike Unity, which loads every matching asset in the folder.
        /// </summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string prefix = path.TrimEnd('/') + "/";
            List<Object> result = s_registered.Where(p => (p.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) || p.Key.Equals(path, StringComparison.OrdinalIgnoreCase))
                && systemTypeInstance.IsInstanceOfType(p.Value)).Select(p => p.Value).ToList();
            string folder = Path.Combine(Application.dataPath, "Resources", path);
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal))
                {
                    if (s_textExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
                        result.Add(Load(path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(file), typeof(TextAsset)));
                }
            }
            return result.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Frees nothing and returns an operation that is already done, while Unity unloads
            // unreferenced assets.
            return new AsyncOperation();
        }

        /// <summary>
        /// An empty body in this stub, unlike Unity, which unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// Never raised in this stub, and isDone and progress are fixed at true and 1, while Unity
        /// raises completed when the operation finishes.
        /// </summary>
        public event Action<AsyncOperation> completed;
    }
}
