// The host's part: what Unity's player does for this game. It builds the scene the game's scene
// file would hold (the ApplicationContainer with its prefabs, the world camera, the audio), fills
// every serialized object reference the scene and prefabs would carry with a blank object of its
// declared type, registers blank prefabs for the paths the game loads through Resources, and runs
// frames. What the prefabs hold beyond blanks (values, parts, the paths) is in Prefabs.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Core.Level.MapHub;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Start
{
    public static partial class Scene
    {
        /// <summary>
        /// Length of a frame, in seconds of game time.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        /// <summary>
        /// How many blank elements a serialized list of assets (sprites, sounds...) gets, and a
        /// list of objects.
        /// </summary>
        private const int AssetListLength = 12;
        private const int ObjectListLength = 4;

        private const int MaxDepth = 4;

        private static readonly Assembly s_game = typeof(ApplicationContainer).Assembly;
        private static Dictionary<FieldInfo, Type> s_prefabFields;
        private static readonly Dictionary<Type, GameObject> s_prefabs = new Dictionary<Type, GameObject>();
        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// The game's Assets folder (src/Assets), found from where the program runs.
        /// </summary>
        public static string AssetsPath
        {
            get
            {
                for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                {
                    string candidate = Path.Combine(dir.FullName, "src", "Assets");
                    if (Directory.Exists(Path.Combine(candidate, "Resources")))
                        return candidate;
                }
                throw new DirectoryNotFoundException("src/Assets not found above " + AppContext.BaseDirectory);
            }
        }

        /// <summary>
        /// Starts the game as at program start: a fresh engine, the scene built and loaded. Start
        /// runs with the first frame.
        /// </summary>
        public static ApplicationContainer Boot(string persistentDataPath, bool debug)
        {
            Engine.Reset();
            s_prefabs.Clear();
            ResetStatics();
            UnityEngine.Application.dataPath = AssetsPath;
            UnityEngine.Application.persistentDataPath = persistentDataPath;
            Directory.CreateDirectory(persistentDataPath);
            if (s_prefabFields == null)
                s_prefabFields = PrefabScan.Scan(s_game);

            RegisterResources();
            Configure();
            Wire();
            Animator.Played -= SendAnimationEvents;
            Animator.Played += SendAnimationEvents;

            GameObject cameraObject = Engine.CreatePrefab("Main Camera");
            cameraObject.tag = "MainCamera";
            Camera camera = cameraObject.AddComponent<Camera>();
            camera.orthographicSize = 5.4f;
            cameraObject.transform.position = new Vector3(0f, 0f, -10f);
            CameraController cameraController = cameraObject.AddComponent<CameraController>();
            // The scene's camera controller drives the camera on its own object.
            Set(cameraController, "m_camera", camera);

            GameObject audioObject = Engine.CreatePrefab("Audio");
            AudioController audio = audioObject.AddComponent<AudioController>();
            // The scene's music source loops: the game plays a track until it stops or changes it.
            AudioSource music = Child(audioObject, "Music").AddComponent<AudioSource>();
            music.loop = true;
            Set(audio, "m_musikSource", music);

            GameObject containerObject = Engine.CreatePrefab("ApplicationContainer");
            ApplicationContainer container = containerObject.AddComponent<ApplicationContainer>();
            Set(container, "m_worldCamera", camera);
            Set(container, "m_worldCameraController", cameraController);
            Set(container, "m_audioController", audio);
            Set(container, "m_isDebugMode", debug);

            GameObject handlerObject = Engine.CreatePrefab("DialogActionHandler");
            handlerObject.AddComponent(s_game.GetType("Assets.Scripts.Core.StoryLine.DialogS.DialogActionHandler"));

            // The world map's chapter pins (a scene object that starts itself): a pin for each node
            // of the story (Story/StoryLine), each opening the levels of block chapter_1; pins start
            // hidden until the controller shows them.
            GameObject mapHubObject = Engine.CreatePrefab("MapHub");
            List<MapHubItem> pins = new List<MapHubItem>();
            foreach (string node in new[] { "prolog", "trust", "doubt" })
            {
                MapHubItem pin = Child(mapHubObject, node).AddComponent<MapHubItem>();
                Set(pin, "m_pinId", node);
                Set(pin, "m_blockId", "chapter_1");
                pin.gameObject.SetActive(false);
                pins.Add(pin);
            }
            Set(mapHubObject.AddComponent<MapHubController>(), "m_chapters", pins);

            List<GameObject> roots = new List<GameObject> { cameraObject, audioObject, containerObject, handlerObject, mapHubObject };
            if (debug)
            {
                GameObject consoleObject = Engine.CreatePrefab("Console");
                consoleObject.AddComponent<Assets.Scripts.System.Application.Console>();
                roots.Add(consoleObject);
            }
            foreach (GameObject root in roots)
                FillTree(root, 0);

            // Loading the scene: its objects come alive (Awake, OnEnable) with their fields set and
            // their references to each other kept.
            GameObject scene = Engine.CreatePrefab("Scene");
            foreach (GameObject root in roots)
                root.transform.SetParent(scene.transform, false);
            GameObject loaded = Object.Instantiate(scene);
            foreach (Transform root in loaded.transform)
                root.SetParent(null, false);
            Object.DestroyImmediate(loaded);
            if (debug)
                Assets.Scripts.System.Application.Console.visible = true;
            return Object.FindObjectOfType<ApplicationContainer>();
        }

        /// <summary>
        /// Runs frames of game time.
        /// </summary>
        public static void Frames(int count)
        {
            for (int i = 0; i < count && !UnityEngine.Application.IsQuitting; i++)
                Engine.Frame(FrameTime);
        }

        /// <summary>
        /// Runs frames until the condition holds (or the limit is reached); true if it holds.
        /// </summary>
        public static bool FramesUntil(Func<bool> condition, int limit = 3000)
        {
            for (int i = 0; i < limit; i++)
            {
                if (condition())
                    return true;
                Engine.Frame(FrameTime);
            }
            return condition();
        }

        /// <summary>
        /// Static state that a new program starts without (the console's command table, the
        /// prefab caches).
        /// </summary>
        private static void ResetStatics()
        {
            FieldInfo commands = typeof(Assets.Scripts.System.Application.Console).GetField("m_registeredCommands", BindingFlags.Static | BindingFlags.NonPublic);
            ((IDictionary)commands.GetValue(null)).Clear();
            // ObjectCreator<T> keeps, per T, the prefabs it loaded through Resources.
            foreach (Type type in s_game.GetTypes().Concat(typeof(Object).Assembly.GetTypes()).Where(t => typeof(Object).IsAssignableFrom(t) && !t.ContainsGenericParameters))
            {
                FieldInfo pool = typeof(ObjectCreator<>).MakeGenericType(type).GetField("m_poolObject", BindingFlags.Static | BindingFlags.NonPublic);
                ((IDictionary)pool.GetValue(null)).Clear();
            }
        }

        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        /// <summary>
        /// An animated effect: a sprite with the AnimationEventHolder that its clip's events go to.
        /// </summary>
        private static GameObject Effect(string path)
        {
            GameObject prefab = Engine.CreatePrefab(Path.GetFileName(path));
            prefab.AddComponent<SpriteRenderer>();
            Attach(prefab.AddComponent<AnimationEventHolder>());
            Resources.Register(path, prefab);
            return prefab;
        }

        /// <summary>
        /// A prefab file: named after the file, carrying the component its loader asks for.
        /// </summary>
        private static void Register(string path, Type component)
        {
            GameObject prefab = Engine.CreatePrefab(Path.GetFileName(path));
            Fill(prefab.AddComponent(component), 0);
            Resources.Register(path, prefab);
        }

        private static GameObject Registered(string path)
        {
            return (GameObject)Resources.Load(path);
        }

        // ---- The filler ----

        /// <summary>
        /// The prefab that carries a component of that type (one per type, filled once).
        /// </summary>
        private static GameObject PrefabFor(Type component)
        {
            if (component == null || component.IsAbstract || component.IsInterface)
                return Engine.CreatePrefab("Blank");
            if (s_prefabs.TryGetValue(component, out GameObject prefab))
                return prefab;
            prefab = Engine.CreatePrefab(component.Name);
            s_prefabs[component] = prefab;
            Fill(Attach(prefab.AddComponent(component)), 0);
            return prefab;
        }

        private static void FillTree(GameObject root, int depth)
        {
            foreach (Component c in root.GetComponentsInChildren<Component>(true))
                Fill(c, depth);
        }

        /// <summary>
        /// The fields Unity serializes on a game script: public or [SerializeField], not static,
        /// readonly or [NonSerialized].
        /// </summary>
        private static FieldInfo[] SerializedFields(Type type)
        {
            if (s_fields.TryGetValue(type, out FieldInfo[] cached))
                return cached;
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t.Assembly == s_game; t = t.BaseType)
            {
                fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)));
            }
            s_fields[type] = fields.ToArray();
            return s_fields[type];
        }

        private static void Fill(object target, int depth, GameObject owner = null)
        {
            if (target == null || target.GetType().Assembly != s_game)
                return;
            owner = owner ?? (target as Component)?.gameObject;
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                object value = field.GetValue(target);
                Type type = field.FieldType;
                Type element = PrefabScan.ElementType(type);
                if (element != null)
                {
                    IList list = value as IList;
                    if (list == null || list.Count == 0)
                        field.SetValue(target, BlankList(type, element, field, owner, depth));
                }
                else if ((value == null || value is Object && !(Object)value) && !PrefabScan.Instances.Contains(field))
                {
                    object blank = Blank(type, field, field.Name, owner, depth);
                    if (blank != null)
                        field.SetValue(target, blank);
                }
                else if (!(value is Object) && !type.IsValueType && type != typeof(string) && depth < MaxDepth)
                {
                    Fill(value, depth + 1, owner);
                }
            }
        }

        private static IList BlankList(Type listType, Type element, FieldInfo field, GameObject owner, int depth)
        {
            int count = IsAsset(element) ? AssetListLength
                : depth < MaxDepth && (element == typeof(GameObject) || typeof(Component).IsAssignableFrom(element)) ? ObjectListLength : 0;
            IList items = new List<object>();
            for (int i = 0; i < count; i++)
                items.Add(Blank(element, field, field.Name.TrimStart('m', '_') + "_" + i, owner, depth));
            // A sprite container holds the "default" sprite it shows for keys the art would name.
            if (element == s_game.GetType("Assets.Scripts.System.Tools.SpriteNode"))
                items.Add(Node(element, "default", Blank(typeof(Sprite), field, "default", owner, depth)));
            if (listType.IsArray)
            {
                Array array = Array.CreateInstance(element, count);
                for (int i = 0; i < count; i++)
                    array.SetValue(items[i], i);
                return array;
            }
            IList list = (IList)Activator.CreateInstance(listType);
            foreach (object item in items)
                list.Add(item);
            return list;
        }

        private static bool IsAsset(Type type)
        {
            return typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject) && !type.IsAbstract;
        }

        private static Type Concrete(Type type)
        {
            if (type == typeof(UnityEngine.UI.Graphic) || type == typeof(UnityEngine.UI.MaskableGraphic))
                return typeof(UnityEngine.UI.Image);
            if (type == typeof(TMPro.TMP_Text))
                return typeof(TMPro.TextMeshProUGUI);
            if (type == typeof(Renderer))
                return typeof(SpriteRenderer);
            if (type == typeof(Collider2D))
                return typeof(BoxCollider2D);
            if (type == typeof(UnityEngine.UI.Selectable))
                return typeof(UnityEngine.UI.Button);
            if (type.IsAbstract || type.IsInterface || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour))
                return null;
            return type;
        }

        /// <summary>
        /// A blank object of the declared type: a prefab for what the scripts instantiate, a child
        /// object with the component for a scene reference, a blank asset, an empty string, a new
        /// serializable object.
        /// </summary>
        /// <summary>
        /// What a script instantiates: found in its code, or named a prefab.
        /// </summary>
        private static bool IsPrefab(FieldInfo field)
        {
            // A container of prefabs (m_puzzlePrefabs[key]) is a part of its owner, not a prefab.
            if (field.FieldType.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition().FullName == "Assets.Scripts.System.Tools.IContainer`1"))
                return false;
            return s_prefabFields.ContainsKey(field) || field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static object Blank(Type type, FieldInfo field, string name, GameObject owner, int depth)
        {
            if (type == typeof(string))
                return string.Empty;
            if (type == typeof(GameObject))
            {
                if (IsPrefab(field))
                    return PrefabFor(s_prefabFields.TryGetValue(field, out Type component) ? component : null);
                return Child(owner, name);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                Type concrete = Concrete(type);
                if (concrete == null || depth >= MaxDepth && concrete.Assembly == s_game)
                    return null;
                if (IsPrefab(field))
                {
                    // The prefab carries the component its users ask the instance for.
                    Type carried = s_prefabFields.TryGetValue(field, out Type asked) && asked != null ? asked : concrete;
                    return PrefabFor(carried).GetComponent(concrete) ?? PrefabFor(carried).AddComponent(concrete);
                }
                if (concrete == typeof(Transform) || concrete == typeof(RectTransform))
                    return Child(owner, name).transform;
                Component c = Attach(Child(owner, name).AddComponent(concrete));
                Fill(c, depth + 1);
                return c;
            }
            if (IsAsset(type))
            {
                Object asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            if (type.IsClass && !type.IsAbstract && type.Assembly == s_game && type.GetConstructor(Type.EmptyTypes) != null && depth < MaxDepth)
            {
                object value = Activator.CreateInstance(type);
                Fill(value, depth + 1, owner);
                return value;
            }
            return null;
        }

        /// <summary>
        /// What Unity puts with a component: a UI control's Image (its target graphic), the
        /// Animator whose clips send an AnimationEventHolder its events.
        /// </summary>
        private static Component Attach(Component c)
        {
            if (c is UnityEngine.UI.Selectable selectable)
                selectable.targetGraphic = c.gameObject.AddComponent<UnityEngine.UI.Image>();
            if (c is AnimationEventHolder && c.GetComponent<Animator>() == null)
                c.gameObject.AddComponent<Animator>();
            return c;
        }

        // ---- Animation events ----

        /// <summary>
        /// The clips are art and absent, so the host sends the event that ends one: a state an
        /// Animator is told to play, or the first state of an instantiated effect (the prefab's
        /// root holds the AnimationEventHolder), ends one clip length (1 s) later with
        /// OnFinishAnim on the AnimationEventHolder beside the Animator, unless it moved on. A
        /// state whose clip event a ClipEvent of the part names sends that event only.
        /// </summary>
        private static void SendAnimationEvents(Animator animator, string state)
        {
            AnimationEventHolder holder = animator.GetComponent<AnimationEventHolder>();
            if (holder != null && holder.gameObject.activeInHierarchy && (state != string.Empty || animator.name.EndsWith("(Clone)"))
                && animator.GetComponents<ClipEvent>().All(e => e.State != state))
                holder.StartCoroutine(ClipEnd(animator, holder, state));
        }

        private static IEnumerator ClipEnd(Animator animator, AnimationEventHolder holder, string state)
        {
            yield return new WaitForSeconds(1f);
            if (animator && animator.CurrentState == state)
                holder.OnFinishAnim();
        }

        /// <summary>
        /// A blank child object. It sits in a holder of its own under the owner, as a prefab's
        /// parts sit in their layout objects, so code that shows or hides a part's parent leaves
        /// the owner alone.
        /// </summary>
        private static GameObject Child(GameObject owner, string name)
        {
            GameObject holder = new GameObject(name + " holder");
            holder.transform.SetParent(owner.transform, false);
            GameObject child = new GameObject(name);
            child.transform.SetParent(holder.transform, false);
            return child;
        }
    }
}
