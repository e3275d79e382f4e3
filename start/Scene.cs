// The host's part: what Unity's player does for this game. It builds the scene the game's scene
// file would hold (the ApplicationContainer with its prefabs, the world camera, the audio), fills
// every serialized object reference the scene and prefabs would carry with a blank object of its
// declared type, registers blank prefabs for the paths the game loads through Resources, and runs
// frames.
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
    public static class Scene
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

        // ---- The values the game's prefabs hold ----

        /// <summary>
        /// Values (not object references) that the prefabs carry and the game's data expects.
        /// </summary>
        private static void Configure()
        {
            // Star building: the two locations of Scenario/starbuilding, with their items.
            Component starBuilding = PrefabFor(typeof(Assets.Scripts.Core.Level.StarBuildingController)).GetComponent<Assets.Scripts.Core.Level.StarBuildingController>();
            Set(starBuilding, "m_locationNames", new List<string> { "Town", "Harbor" });
            Set(starBuilding, "m_location_1", StarBuildingItems(starBuilding, "Mill", "Well"));
            Set(starBuilding, "m_location_2", StarBuildingItems(starBuilding, "Pier"));

            // Dialogs: the panel's speaker container holds a portrait prefab for each character,
            // keyed by its id, as the speeches' tags name them.
            Component dialogPanel = PrefabFor(typeof(Assets.Scripts.UI.Panel.DialogPanel.DialogPanel)).GetComponent<Assets.Scripts.UI.Panel.DialogPanel.DialogPanel>();
            IList speakers = (IList)Get(Get(dialogPanel, "m_speakerContainer"), "m_list");
            foreach (CharacterId id in Enum.GetValues(typeof(CharacterId)))
            {
                GameObject portrait = Engine.CreatePrefab(id.ToString());
                Fill(portrait.AddComponent(s_game.GetType("Assets.Scripts.Core.Storyline.Speaker")), 0);
                Set(portrait.GetComponent<MonoBehaviour>(), "m_speakerId", id);
                speakers.Add(Node(PrefabScan.ElementType(speakers.GetType()), id.ToString(), portrait));
            }

            // The characters panel: a portrait and a fingerprint card for each character.
            Type charactersPanel = s_game.GetType("Assets.Scripts.UI.Panel.CharactersPanel.CharactersPanel");
            IList portraits = (IList)Get(Get(PrefabFor(charactersPanel).GetComponent(charactersPanel), "m_characterSprite"), "m_list");
            foreach (CharacterId id in Enum.GetValues(typeof(CharacterId)))
            {
                foreach (string key in new[] { id.ToString(), "characterInfo_" + id + "_fingerprint" })
                    portraits.Add(Node(PrefabScan.ElementType(portraits.GetType()), key, Blank(typeof(Sprite), null, key, null, 0)));
            }

            // The inventory and documents windows show a page of 8 and 6 slots.
            Parts(typeof(InventoryWindow), "m_itemSlot", 8);
            Parts(s_game.GetType("Assets.Scripts.UI.Window.DocumentsWindow.DocumentsWindow"), "m_documentsInventorySlot", 6);

            // A character's card has a shadow picture behind the portrait.
            Component card = PrefabFor(typeof(Assets.Scripts.UI.Panel.CharactersPanel.CharacterElement)).GetComponent<Assets.Scripts.UI.Panel.CharactersPanel.CharacterElement>();
            ((UnityEngine.UI.Image)Get(card, "m_shadow")).sprite = (Sprite)Blank(typeof(Sprite), null, "shadow", null, 0);

            // Story backgrounds and dialog zooms: the storyline's lists name a prefab for each key
            // the game and its dialogs show (RegisterResources puts the prefabs under those names).
            Component storyline = PrefabFor(typeof(Assets.Scripts.Core.Storyline.StorylineController)).GetComponent<Assets.Scripts.Core.Storyline.StorylineController>();
            Set(storyline, "m_listPrefabs", KeyNames(StoryBackgrounds));
            Set(storyline, "m_listPrefabsZoom", KeyNames(DialogZooms));

            // The level preview's pictures of the level modes and modifiers: 25, as it indexes them.
            Set(PrefabFor(typeof(Assets.Scripts.UI.Window.LevelPreviewWindow.LevelPreviewWindow)).GetComponent<Assets.Scripts.UI.Window.LevelPreviewWindow.LevelPreviewWindow>(), "m_listMainImage",
                Enumerable.Range(0, 25).Select(i => new Sprite { name = "listMainImage_" + i }).ToList());

            // The level-complete rating card is animated (MoveUp, MoveBack, MoveDown) by its Animator.
            PrefabFor(typeof(Assets.Scripts.UI.Window.LevelComplete.PlayerInRating)).AddComponent<Animator>();

            // The hub's chapter window has a button for each level of a block (ten: 210 levels).
            Parts(s_game.GetType("Assets.Scripts.UI.Window.ChapterWindow.ChapterWindow"), "m_levelsObj", 10);

            // The tutorial text panel's arrows (its users point at arrows 0 to 12).
            Parts(typeof(Assets.Scripts.Core.Level.TutorialCore.TutorialPanelUI), "m_arrows", 13);

            // The mirrors of the mirror hall are the chapters 0, 1, 2...; a chapter's map has a node
            // for each of its levels (the eight of chapter_1).
            IList mirrors = Parts(typeof(Assets.Scripts.UI.Panel.MirrorsHallWhitch.MirrorsHallWhitch), "m_listChapters", ObjectListLength);
            for (int i = 0; i < mirrors.Count; i++)
                Set(mirrors[i], "m_chapterNumber", i);
            IList nodes = Parts(typeof(Assets.Scripts.Core.Map.Chapter), "m_levelsObj", 8);
            for (int i = 0; i < nodes.Count; i++)
                Set(nodes[i], "m_levelNumber", i);

            // The match-three level's prefab holds the prefabs of its cell, pieces and tiles; its
            // builder instantiates them through getters and asks each for its component.
            Component matchThree = PrefabFor(typeof(Assets.Scripts.Core.Level.MatchThree.LevelMatchThree)).GetComponent<Assets.Scripts.Core.Level.MatchThree.LevelMatchThree>();
            foreach (KeyValuePair<string, string> prefab in new Dictionary<string, string>
            {
                { "m_levelItemObj", "MatchThreeItem" }, { "m_levelCellObj", "MatchThreeCell" }, { "m_portalPrefab", "MatchThreePortal" },
                { "m_itemChip", "MatchThreeItems.ItemChip" }, { "m_itemFreak", "MatchThreeItems.ItemFreak" }, { "m_itemAddMove", "MatchThreeItems.ItemAddMove" },
                { "m_tileBox", "MatchThreeTiles.TileBox" }, { "m_tileChains", "MatchThreeTiles.TileChains" }, { "m_tileClouds", "MatchThreeTiles.TileClouds" },
                { "m_tileDarkness", "MatchThreeTiles.TileDarkness" }, { "m_tileGnomes", "MatchThreeTiles.TileGnomes" }, { "m_tileIce", "MatchThreeTiles.TileIce" },
                { "m_tileGrass", "MatchThreeTiles.TileGrass" }, { "m_tileSlime", "MatchThreeTiles.TileSlime" }, { "m_tileOre", "MatchThreeTiles.TileOre" },
                { "m_tileAnchorGetter", "MatchThreeTiles.TileAnchorGetter" }, { "m_tileCartonBox", "MatchThreeTiles.TileCartonBox" },
            })
                Set(matchThree, prefab.Key, PrefabFor(s_game.GetType("Assets.Scripts.Core.Level.MatchThree." + prefab.Value)));
            // The level-begin card shows a picture for each level goal it names (31).
            Set(PrefabFor(typeof(Assets.Scripts.UI.Window.LevelBegin.LevelBegin)).GetComponent<Assets.Scripts.UI.Window.LevelBegin.LevelBegin>(), "m_subModsImage",
                Enumerable.Range(0, 31).Select(i => new Sprite { name = "subModsImage_" + i }).ToList());
            // A piece's morphing renderer plays its states on an Animator beside it.
            foreach (GameObject prefab in s_prefabs.Values.ToList())
            {
                MorfingSystem.Scripts.MorphingRenderer morphing = prefab.GetComponent<Assets.Scripts.Core.Level.MatchThree.MatchThreeItem>()?.MorphingRenderer;
                if (morphing != null && morphing.GetComponent<Animator>() == null)
                    morphing.gameObject.AddComponent<Animator>();
            }
        }

        /// <summary>
        /// The keys of the story backgrounds and dialog zooms: the hub's default background and
        /// those the dialogs name.
        /// </summary>
        private static readonly string[] StoryBackgrounds = { "HotelRoom" };
        private static readonly string[] DialogZooms = { "photo" };

        private static List<Assets.Scripts.Core.Storyline.KeyNamePrefabs> KeyNames(string[] keys)
        {
            return keys.Select(k => new Assets.Scripts.Core.Storyline.KeyNamePrefabs { key = k, namePrefab = k }).ToList();
        }

        private static object Get(object target, string field)
        {
            return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        /// <summary>
        /// A key-value entry (m_key, m_value) of a container's serialized list.
        /// </summary>
        private static object Node(Type nodeType, string key, object value)
        {
            object node = Activator.CreateInstance(nodeType, true);
            Set(node, "m_key", key);
            Set(node, "m_value", value);
            return node;
        }

        /// <summary>
        /// A prefab's list of parts (components on child objects), made that long with blank parts.
        /// </summary>
        private static IList Parts(Type prefab, string field, int count)
        {
            Component owner = PrefabFor(prefab).GetComponent(prefab);
            FieldInfo info = prefab.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            IList parts = (IList)info.GetValue(owner);
            while (parts.Count < count)
                parts.Add(Blank(PrefabScan.ElementType(info.FieldType), info, field.TrimStart('m', '_') + "_" + parts.Count, owner.gameObject, 0));
            return parts;
        }

        private static List<Assets.Scripts.Core.Level.StarBuildingItem> StarBuildingItems(Component controller, params string[] names)
        {
            List<Assets.Scripts.Core.Level.StarBuildingItem> items = new List<Assets.Scripts.Core.Level.StarBuildingItem>();
            foreach (string name in names)
            {
                Assets.Scripts.Core.Level.StarBuildingItem item = Child(controller.gameObject, name).AddComponent<Assets.Scripts.Core.Level.StarBuildingItem>();
                Fill(item, 1);
                Set(item, "m_itemName", name);
                // Each stage's magic effect has a scale for each of its anchors.
                foreach (Assets.Scripts.System.Tools.SpriteRendererGroup stage in item.ProgressItems)
                    Set(stage, "m_animationScales", Enumerable.Repeat(Vector3.one, ((IList)Get(stage, "m_animationAnchors")).Count).ToList());
                items.Add(item);
            }
            return items;
        }

        // ---- Resources ----

        /// <summary>
        /// Prefabs the game loads by path, each with the component its caller asks for.
        /// </summary>
        private static void RegisterResources()
        {
            GlobalConst constants = new GlobalConst();
            Register(constants.UILoadingScreenPath, typeof(Assets.Scripts.UI.Panel.LoadingScreen.LoadingScreen));
            Register(constants.PlayerTogleObject, typeof(Assets.Scripts.UI.Tools.ToggleTool));
            Register(constants.UIMirrorsHallWhitchPath, typeof(Assets.Scripts.UI.Panel.MirrorsHallWhitch.MirrorsHallWhitch));
            Register(constants.Shake_animation, typeof(Assets.Scripts.Core.Storyline.MapTownDestroy));
            foreach (string back in StoryBackgrounds)
                Register("Prefabs/DialogBack/" + back, s_game.GetType("Assets.Scripts.System.Tools.DialogBackground"));
            foreach (string zoom in DialogZooms)
                Register("Prefabs/DialogZoom/" + zoom, typeof(DialogZoom));

            // Match-three: the pieces' looks and the effects its level loads by path, each with the
            // component its caller asks for. An effect's clip ends with OnFinishAnim; those whose
            // clip also fires a time trigger the level waits for send it (ClipEvent). Idle looks
            // loop and send nothing.
            Register(constants.HammerHighLightPath, typeof(SpriteRenderer));
            for (int i = 1; i <= 4; i++)
                Register(constants.BombIdlePath + i, typeof(SpriteRenderer));
            Register(constants.RainbowIdlePath, typeof(Assets.Scripts.Core.Level.MatchThree.MatchThreeItems.ItemRainbow));
            foreach (string path in new[] { constants.BombExplosionPath, constants.CometaFlyScalePath, constants.TwoRainbowBoomPath })
                Effect(path).AddComponent<ClipEvent>().Function = "OnTimeTriggerAnim";
            Effect(constants.HammerPath);
            Effect(constants.BombCreatingHighLight);
            List<string> looks = new List<string>
            {
                constants.AnchorGetterPath, constants.PortalEnterIdlePath, constants.PortalExitIdlePath, constants.RainbowIdleStartPath,
                constants.RainbowShowAnimPath, constants.TwoRainbowExploidPath, constants.GrassDestroyAnnimPath, constants.ChipDestroyWhitPath,
                constants.ChipDestroyBluePath, constants.ChipDestroyRedPath, constants.ChipDestroyGreenPath, constants.ChipDestroyPurplePath,
                constants.ChipDestroyYellowPath, constants.FreekDestroyAnimPath, constants.Chain_1_DestroyPath, constants.Chain_2_DestroyPath,
                constants.IceDestroyPath, constants.SlimeDestroyAnimPath, constants.BoxDestroyAnimPath, constants.BoxOpenEmptyAnimPath,
                constants.BoxOpenFeatherAnimPath, constants.DarknessDestroyAnimPath, constants.OreDestroyAnimPath,
                constants.CartonBox_1_DestroyAnimPath, constants.CartonBox_2_DestroyAnimPath, constants.CartonBox_3_DestroyAnimPath,
            };
            for (int i = 201; i <= 206; i++)
                looks.Add(constants.BalloonsIdlePath + i);
            foreach (string path in looks)
                Resources.Register(path, Engine.CreatePrefab(path.Substring(path.LastIndexOf('/') + 1)));
        }

        /// <summary>
        /// An animated effect: a sprite with the AnimationEventHolder that its clip's events go to.
        /// </summary>
        private static GameObject Effect(string path)
        {
            GameObject prefab = Engine.CreatePrefab(path.Substring(path.LastIndexOf('/') + 1));
            prefab.AddComponent<SpriteRenderer>();
            Attach(prefab.AddComponent<AnimationEventHolder>());
            Resources.Register(path, prefab);
            return prefab;
        }

        private static void Register(string path, Type component)
        {
            Resources.Register(path, PrefabFor(component));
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
        /// OnFinishAnim on the AnimationEventHolder beside the Animator, unless it moved on.
        /// </summary>
        private static void SendAnimationEvents(Animator animator, string state)
        {
            AnimationEventHolder holder = animator.GetComponent<AnimationEventHolder>();
            if (holder != null && holder.gameObject.activeInHierarchy && (state != string.Empty || animator.name.EndsWith("(Clone)")))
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
