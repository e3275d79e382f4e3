// The host's part, continued: what the game's prefabs and scene hold beyond blank objects. The
// values its data expects (names, keys, counts), the parts its scripts look for, and the prefabs
// it loads by path through Resources, area by area. Art is not made: the parts are blank.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Start
{
    public static partial class Scene
    {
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
            foreach (CharacterId id in Enum.GetValues(typeof(CharacterId)))
            {
                GameObject portrait = Engine.CreatePrefab(id.ToString());
                Fill(portrait.AddComponent(s_game.GetType("Assets.Scripts.Core.Storyline.Speaker")), 0);
                Set(portrait.GetComponent<MonoBehaviour>(), "m_speakerId", id);
                AddNode(Get(dialogPanel, "m_speakerContainer"), id.ToString(), portrait);
            }

            // The characters panel: a portrait and a fingerprint card for each character.
            Type charactersPanel = s_game.GetType("Assets.Scripts.UI.Panel.CharactersPanel.CharactersPanel");
            object portraits = Get(PrefabFor(charactersPanel).GetComponent(charactersPanel), "m_characterSprite");
            foreach (CharacterId id in Enum.GetValues(typeof(CharacterId)))
            {
                foreach (string key in new[] { id.ToString(), "characterInfo_" + id + "_fingerprint" })
                    AddNode(portraits, key, Blank(typeof(Sprite), null, key, null, 0));
            }

            // The inventory and documents windows show a page of 8 and 6 slots.
            Parts(typeof(InventoryWindow), "m_itemSlot", 8);
            Parts(s_game.GetType("Assets.Scripts.UI.Window.DocumentsWindow.DocumentsWindow"), "m_documentsInventorySlot", 6);
            // The task book has a row for each quest open at once: at most all of a chain's quests
            // (Story/Quests, one chain at a time).
            Parts(typeof(Assets.Scripts.UI.Window.TaskWindow.TaskWindow), "m_questItems", Resources.LoadAll<TextAsset>(new GlobalConst().QuestPath).Max(chain => System.Xml.Linq.XElement.Parse(chain.text).Elements("quest").Count()));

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

            // The mirrors of the mirror hall are the chapters 0, 1, 2...; chapter i's map (the map
            // controller's i-th) has a node for each level of block chapter_(i+1) of the scenario
            // (none where it has no such block).
            IList mirrors = Parts(Registered(new GlobalConst().UIMirrorsHallWhitchPath).GetComponent<Assets.Scripts.UI.Panel.MirrorsHallWhitch.MirrorsHallWhitch>(), "m_listChapters", ObjectListLength);
            System.Xml.Linq.XElement scenario = System.Xml.Linq.XElement.Parse(Resources.Load<TextAsset>(new GlobalConst().NAME_XML_DOC).text);
            List<GameObject> maps = new List<GameObject>();
            for (int i = 0; i < mirrors.Count; i++)
            {
                Set(mirrors[i], "m_chapterNumber", i);
                GameObject map = Engine.CreatePrefab("chapter_" + (i + 1));
                Component chapter = map.AddComponent<Assets.Scripts.Core.Map.Chapter>();
                Fill(chapter, 0);
                IList nodes = (IList)Get(chapter, "m_levelsObj");
                foreach (Component blank in nodes)
                    Object.DestroyImmediate(blank.transform.parent.gameObject);
                nodes.Clear();
                List<int> levels = scenario.Descendants("level").Where(l => (string)l.Attribute("chapterId") == map.name).Select(l => (int)l.Attribute("levelNumber")).ToList();
                Parts(chapter, "m_levelsObj", levels.Count);
                for (int n = 0; n < levels.Count; n++)
                    Set(nodes[n], "m_levelNumber", levels[n]);
                maps.Add(map);
            }
            Set(PrefabFor(typeof(Assets.Scripts.Core.Map.MapController)).GetComponent<Assets.Scripts.Core.Map.MapController>(), "m_chaptersObject", maps);

            ConfigureInvestigation();
            ConfigureMinigames();

            // Hidden-object level: the item prefabs it hands to its builders, and sprite pools
            // large enough for the data's layouts (a third of m_listSprits per group, 31 symbols
            // for six-item cards against a bot).
            Component ho = PrefabFor(typeof(Assets.Scripts.Core.Level.HO.LevelHO)).GetComponent<Assets.Scripts.Core.Level.HO.LevelHO>();
            SetPrefab(ho, "m_levelItemObj", PrefabFor(typeof(Assets.Scripts.Core.Level.HO.HO_Element)));
            SetPrefab(ho, "m_halvesObj", PrefabFor(typeof(Assets.Scripts.Core.Level.HO.HO_Halves)));
            SetPrefab(ho, "m_cardObject", PrefabFor(typeof(Assets.Scripts.Core.Level.Card)));
            SetPrefab(ho, "m_leaves", PrefabFor(typeof(Assets.Scripts.Core.Level.HO.LeavesHO)).GetComponent<Assets.Scripts.Core.Level.HO.LeavesHO>());
            Set(ho, "m_listSprits", Sprites("listSprits", 60));
            // A halves piece lists its two halves when it is laid out, not before.
            Set(PrefabFor(typeof(Assets.Scripts.Core.Level.HO.HO_Halves)).GetComponent<Assets.Scripts.Core.Level.HO.HO_Halves>(), "spriteTransforms", new List<Transform>());
            // A sprite pool for each kind of sorting box, in the order of BoxType.
            FieldInfo boxes = ho.GetType().GetField("m_sortingBoxSpritesList", BindingFlags.Instance | BindingFlags.NonPublic);
            IList pools = (IList)Activator.CreateInstance(boxes.FieldType);
            foreach (BoxType type in Enum.GetValues(typeof(BoxType)))
            {
                object pool = Activator.CreateInstance(PrefabScan.ElementType(boxes.FieldType));
                Set(pool, "Type", type);
                Set(pool, "Sprites", Sprites(type.ToString(), AssetListLength));
                pools.Add(pool);
            }
            boxes.SetValue(ho, pools);
            // The level-begin window: one icon for each of its level types and features.
            Component levelBegin = PrefabFor(typeof(Assets.Scripts.UI.Window.LevelBegin.LevelBegin)).GetComponent<Assets.Scripts.UI.Window.LevelBegin.LevelBegin>();
            Set(levelBegin, "m_listMainImage", Sprites("listMainImage", 13));
            Set(levelBegin, "m_subModsImage", Sprites("subModsImage", 31));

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
                SetPrefab(matchThree, prefab.Key, PrefabFor(s_game.GetType("Assets.Scripts.Core.Level.MatchThree." + prefab.Value)));
            // A piece's morphing renderer plays its states on an Animator beside it.
            foreach (GameObject prefab in s_prefabs.Values.ToList())
            {
                MorfingSystem.Scripts.MorphingRenderer morphing = prefab.GetComponent<Assets.Scripts.Core.Level.MatchThree.MatchThreeItem>()?.MorphingRenderer;
                if (morphing != null && morphing.GetComponent<Animator>() == null)
                    morphing.gameObject.AddComponent<Animator>();
            }
        }

        private static List<Sprite> Sprites(string name, int count)
        {
            return Enumerable.Range(0, count).Select(i => new Sprite { name = name + "_" + i }).ToList();
        }

        /// <summary>
        /// A prefab where the filler put a blank part: the part goes, with its holder.
        /// </summary>
        private static void SetPrefab(Component target, string field, Object prefab)
        {
            Object blank = (Object)Get(target, field);
            Transform part = blank is Component ? ((Component)blank).transform : ((GameObject)blank).transform;
            if (part.parent != null)
                Object.DestroyImmediate(part.parent.gameObject);
            Set(target, field, prefab);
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
            return Parts(PrefabFor(prefab).GetComponent(prefab), field, count);
        }

        private static IList Parts(Component owner, string field, int count)
        {
            FieldInfo info = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            IList parts = (IList)info.GetValue(owner);
            while (parts.Count < count)
                parts.Add(Blank(PrefabScan.ElementType(info.FieldType), info, field.TrimStart('m', '_') + "_" + parts.Count, owner.gameObject, 0));
            return parts;
        }

        /// <summary>
        /// The investigation minigames the story's first quests open (Story/Quests/chain_prolog):
        /// the in-game panel's parts for them and the prefabs they load.
        /// </summary>
        private static void ConfigureInvestigation()
        {
            // The in-game panel's comment and word slots start hidden: the panel shows the first
            // hidden one for each new comment (tools inspection, location overview).
            Component ingamePanel = PrefabFor(typeof(Assets.Scripts.UI.Panel.IngamePanel.IngamePanel)).GetComponent<Assets.Scripts.UI.Panel.IngamePanel.IngamePanel>();
            foreach (string slots in new[] { "m_commentsToolsInspection", "m_commentsList", "m_wordsList" })
            {
                foreach (Component slot in (IList)Get(ingamePanel, slots))
                    slot.gameObject.SetActive(false);
            }

            // The inspection's all-inspected button is its complete button: shown once all is
            // inspected, hidden as an inspection loads and when it is completed.
            Set(ingamePanel, "m_allInspectedButton", Get(ingamePanel, "m_completeTiButton"));

            // Tools inspection: the goggles are put on and off by the player (SetActiveGoggles);
            // their clips switch the hot spots' particles, and taking them off ends with
            // FinishDontDestroy.
            Component inspection = PrefabFor(typeof(Assets.Scripts.Core.Level.ToolsInspectionController)).GetComponent<Assets.Scripts.Core.Level.ToolsInspectionController>();
            foreach (string goggles in new[] { "m_gogglesOn", "m_gogglesOff" })
            {
                GameObject clip = ((Component)Get(inspection, goggles)).gameObject;
                clip.SetActive(false);
                clip.AddComponent<ClipEvent>().Function = "OnTimeTriggerAnim";
            }
            ((Component)Get(inspection, "m_gogglesOff")).gameObject.AddComponent<ClipEvent>().Function = "FinishDontDestroy";

            // Fingerprinting: the print's zones are swept with the brush once the powder is on (they
            // come alive then); the powder's animation ends by calling OnFinishAnim.
            Assets.Scripts.Core.Fingerprinting.FingerprintingTool print = Registered("Prefabs/Application/Fingerprinting/glass").GetComponent<Assets.Scripts.Core.Fingerprinting.FingerprintingTool>();
            foreach (GameObject zone in print.AllToolColliders)
            {
                Set(zone.AddComponent<Assets.Scripts.Core.Fingerprinting.FingerprintingCollider>(), "m_fingerprintingTool", print);
                zone.SetActive(false);
            }
            GameObject powder = Engine.CreatePrefab("powderAnimation");
            powder.AddComponent<Assets.Scripts.System.Tools.AnimationEventHolder>();
            powder.AddComponent<ClipEvent>().Function = "OnFinishAnim";
            Set(print, "m_powderAnimationPrefab", powder);

            // Fingerprint comparison: a card for each character the presets offer, in the folder
            // below the evidence print.
            Component comparison = PrefabFor(typeof(Assets.Scripts.UI.Panel.FingerprintComparisonPanel.FingerprintComparisonPanel)).GetComponent<Assets.Scripts.UI.Panel.FingerprintComparisonPanel.FingerprintComparisonPanel>();
            foreach (Component blank in (IList)Get(comparison, "m_personFiles"))
                Object.DestroyImmediate(blank.transform.parent.gameObject);
            List<Assets.Scripts.UI.Panel.FingerprintComparisonPanel.PersonFingerprintFile> cards = new List<Assets.Scripts.UI.Panel.FingerprintComparisonPanel.PersonFingerprintFile>();
            foreach (CharacterId id in new[] { CharacterId.Grayson, CharacterId.Librarian, CharacterId.Major, CharacterId.Policeman, CharacterId.Emet, CharacterId.Undertaker, CharacterId.Farmer, CharacterId.Marchant })
            {
                Assets.Scripts.UI.Panel.FingerprintComparisonPanel.PersonFingerprintFile card = Part<Assets.Scripts.UI.Panel.FingerprintComparisonPanel.PersonFingerprintFile>(comparison.gameObject, id.ToString());
                Set(card, "m_character", id);
                card.transform.localPosition = new Vector3(cards.Count - 4f, -2f, 0f);
                cards.Add(card);
            }
            Set(comparison, "m_personFiles", cards);
            ((Component)Get(comparison, "m_inspectedFingerprint")).transform.localPosition = new Vector3(2f, 1f, 0f);

            // Puzzles: the sets the story's quests name, in the puzzles' containers. The assembly
            // photo: four tiles to put in a 2x2 frame, each lying below it.
            Component assembly = PrefabFor(typeof(Assets.Scripts.Core.Puzzle.AssemblyPuzzle)).GetComponent<Assets.Scripts.Core.Puzzle.AssemblyPuzzle>();
            GameObject photo = Engine.CreatePrefab("photo");
            Component photoData = photo.AddComponent(s_game.GetType("Assets.Scripts.Core.Puzzle.AssemblyPuzzleData"));
            Fill(photoData, 0);
            IList photoTiles = (IList)Get(photoData, "m_tiles");
            for (int i = 0; i < photoTiles.Count; i++)
                Tile((Component)photoTiles[i], new Vector3(i % 2 - 0.5f, 0.5f - i / 2, 0f), new Vector3(2f * i - 3f, -2.5f, 0f));
            AddNode(Get(assembly, "m_puzzlePrefabs"), "photo", photo);

            // The decryption letter: two manuscripts of six tiles (the tutorial points at the
            // sixth), each to lay in a 3x2 area of the grid; their words are punched as glyphs on
            // an eight-letter board. The press's animation calls OnPressDown.
            Component decryption = PrefabFor(typeof(Assets.Scripts.Core.Puzzle.DecryptionPuzzle)).GetComponent<Assets.Scripts.Core.Puzzle.DecryptionPuzzle>();
            IList letters = (IList)Get(decryption, "m_letters");
            while (letters.Count < 8)
                letters.Add(Part<TMPro.TextMeshPro>(decryption.gameObject, "letters_" + letters.Count));
            Component press = (Component)Get(decryption, "m_pressAnim");
            press.gameObject.AddComponent<Assets.Scripts.System.Tools.AnimationEventHolder>();
            ClipEvent pressEvent = press.gameObject.AddComponent<ClipEvent>();
            pressEvent.State = "Play";
            pressEvent.Function = "OnPressDown";
            List<GameObject> manuscripts = new List<GameObject> { Manuscript("letter_1", "KEY"), Manuscript("letter_2", "DOOR") };
            AddNode(Get(decryption, "m_puzzlePrefabs"), "letter", manuscripts);
            foreach (char glyph in "KEYDOR")
                AddNode(Get(decryption, "m_glyphAlfabet"), glyph.ToString(), Blank(typeof(Sprite), null, glyph.ToString(), null, 0));

            // The tube (TI_Tubus): one tool with its object script, and the three hot spots its
            // save keys name. The second shows once the first is inspected, the third once the
            // tube has opened; the opening clip (the bool "isPlay") ends with FinishDontDestroy.
            Assets.Scripts.Core.Level.ToolsInspection.ToolsInspectionPreset preset = Registered("Prefabs/Application/Levels/ToolsInspection/TI_Tubus").GetComponent<Assets.Scripts.Core.Level.ToolsInspection.ToolsInspectionPreset>();
            foreach (Component extra in preset.Tools.Skip(1).Cast<Component>().Concat(preset.Tools[0].HotSpots.Skip(3)).Append((Component)Get(preset, "initializeTI")))
                Object.DestroyImmediate(extra.transform.parent.gameObject);
            preset.Tools = preset.Tools.Take(1).ToList();
            preset.Tools[0].HotSpots = preset.Tools[0].HotSpots.Take(3).ToList();
            for (int i = 0; i < 3; i++)
                preset.Tools[0].HotSpots[i].name = preset.name + "_" + (i + 1);
            Assets.Scripts.Core.Level.ToolsInspection.ObjectScripts.TI_Tubus tube = Part<Assets.Scripts.Core.Level.ToolsInspection.ObjectScripts.TI_Tubus>(preset.gameObject, "TI_Tubus");
            Set(preset, "initializeTI", tube);
            Set(tube, "m_tubus_2", preset.Tools[0].HotSpots[1].gameObject);
            Set(tube, "m_tubus_3", preset.Tools[0].HotSpots[2].gameObject);
            preset.Tools[0].HotSpots[1].gameObject.SetActive(false);
            preset.Tools[0].HotSpots[2].gameObject.SetActive(false);
            GameObject opening = ((Component)Get(tube, "m_tubusAnimator")).gameObject;
            Object.DestroyImmediate(((Component)Get(tube, "m_eventHolder")).transform.parent.gameObject);
            Set(tube, "m_eventHolder", opening.AddComponent<Assets.Scripts.System.Tools.AnimationEventHolder>());
            ClipEvent openingEnd = opening.AddComponent<ClipEvent>();
            openingEnd.State = "isPlay";
            openingEnd.Function = "FinishDontDestroy";
        }

        /// <summary>
        /// A decryption manuscript: six tiles whose true places fill a 3x2 area of the grid (0.8),
        /// each lying below the area, and the word whose letters it punches.
        /// </summary>
        private static GameObject Manuscript(string name, string word)
        {
            GameObject manuscript = Engine.CreatePrefab(name);
            Component data = manuscript.AddComponent(s_game.GetType("Assets.Scripts.Core.Puzzle.DecryptionPuzzleData"));
            Fill(data, 0);
            foreach (Component blank in (IList)Get(data, "m_tiles"))
                Object.DestroyImmediate(blank.transform.parent.gameObject);
            List<Assets.Scripts.Core.Puzzle.DecryptionPuzzleItem> tiles = new List<Assets.Scripts.Core.Puzzle.DecryptionPuzzleItem>();
            for (int i = 0; i < 6; i++)
            {
                Assets.Scripts.Core.Puzzle.DecryptionPuzzleItem tile = Part<Assets.Scripts.Core.Puzzle.DecryptionPuzzleItem>(manuscript, "tiles_" + i);
                Tile(tile, new Vector3((i % 3 - 1) * 0.8f, i / 3 * 0.8f, -2f), new Vector3(1.2f * i - 3f, -2.5f, -2f));
                Set(tile, "m_shapePath", Square(0.35f).ToList());
                tiles.Add(tile);
            }
            Set(data, "m_tiles", tiles);
            Set(data, "m_areaPath", new List<Vector2> { new Vector2(-1.2f, -0.4f), new Vector2(-1.2f, 1.2f), new Vector2(1.2f, 1.2f), new Vector2(1.2f, -0.4f) });
            Set(data, "letters", word.Select(c => c.ToString()).ToList());
            Set(data, "positions", word.Select((c, i) => new Vector2(i + 1, 1)).ToList());
            return manuscript;
        }

        /// <summary>
        /// A puzzle tile: a unit square lying at its start, with the place it belongs.
        /// </summary>
        private static void Tile(Component tile, Vector3 truePosition, Vector3 start)
        {
            Set(tile, "m_truePosition", truePosition);
            tile.transform.localPosition = start;
            ((PolygonCollider2D)Get(tile, "m_collider")).points = Square(0.5f);
        }

        private static Vector2[] Square(float half)
        {
            return new[] { new Vector2(-half, -half), new Vector2(-half, half), new Vector2(half, half), new Vector2(half, -half) };
        }

        /// <summary>
        /// Adds a key-value entry (m_key, m_value) to a container's serialized list.
        /// </summary>
        private static void AddNode(object container, string key, object value)
        {
            IList list = (IList)Get(container, "m_list");
            list.Add(Node(PrefabScan.ElementType(list.GetType()), key, value));
        }

        /// <summary>
        /// A blank part of a prefab: a child object carrying the component, filled.
        /// </summary>
        private static T Part<T>(GameObject owner, string name) where T : Component
        {
            T part = Child(owner, name).AddComponent<T>();
            Fill(part, 1);
            return part;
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

        /// <summary>
        /// The minigame levels' prefabs: the item prefabs they hand to their builders, and the
        /// sets of pictures their levels are made from.
        /// </summary>
        private static void ConfigureMinigames()
        {
            // Associations: pictures that combine in pairs into a picture of the next generation.
            Component associations = PrefabFor(typeof(Assets.Scripts.Core.Level.Associations.LevelAssociations)).GetComponent<Assets.Scripts.Core.Level.Associations.LevelAssociations>();
            Set(associations, "m_levelItemObj", PrefabFor(typeof(Assets.Scripts.Core.Level.Associations.Associations_Element)));
            Set(associations, "m_commonPrefab", PrefabFor(typeof(Assets.Scripts.Core.Level.HO.HO_Element)));
            Set(associations, "m_leavesPrefab", PrefabFor(typeof(Assets.Scripts.Core.Level.HO.LeavesHO)));
            List<Assets.Scripts.Core.Level.Associations.AssociationsElementModel> models = new[] { "water", "fire", "seed", "sun", "stone", "wood", "sand", "salt", "ice" }
                .Select(key => new Assets.Scripts.Core.Level.Associations.AssociationsElementModel(key, new Sprite { name = key })).ToList();
            models.Add(new Assets.Scripts.Core.Level.Associations.AssociationsElementModel("steam", new Sprite { name = "steam" }, "water", "fire", 2));
            models.Add(new Assets.Scripts.Core.Level.Associations.AssociationsElementModel("plant", new Sprite { name = "plant" }, "seed", "sun", 2));
            models.Add(new Assets.Scripts.Core.Level.Associations.AssociationsElementModel("house", new Sprite { name = "house" }, "stone", "wood", 2));
            Set(associations, "m_modelList", models);

            // Associative series: series of four pictures, one of them out of line.
            Component series = PrefabFor(s_game.GetType("Assets.Scripts.Core.Level.AssociativeSeries.LevelAssociativeSeries")).GetComponent<Assets.Scripts.Core.Level.LevelBase>();
            Set(series, "m_levelItemObj", PrefabFor(typeof(Assets.Scripts.Core.Level.Associations.Associations_Element)));
            Set(series, "m_commonPrefab", PrefabFor(typeof(Assets.Scripts.Core.Level.HO.HO_Element)));
            Set(series, "m_leavesPrefab", PrefabFor(typeof(Assets.Scripts.Core.Level.HO.LeavesHO)));
            Type objective = s_game.GetType("Assets.Scripts.Core.Level.AssociativeSeries.AssociativeSeriesObjective");
            IList pool = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(objective));
            foreach ((string serie, int outOfLine) in new[] { ("apple pear hammer plum", 2), ("cat dog cow cup", 3), ("rose boot tulip lily", 1) })
                pool.Add(Activator.CreateInstance(objective, serie.Split(' ').Select(key => new Sprite { name = key }).ToList(), outOfLine));
            Set(series, "m_seriesPool", pool);

            // Outsider: the pool's pieces, the cards, and a slot for each piece of the largest
            // pool (nine, on hard levels).
            Component outsider = PrefabFor(s_game.GetType("Assets.Scripts.Core.Level.Outsider.LevelOutsider")).GetComponent<Assets.Scripts.Core.Level.LevelBase>();
            GameObject piece = PrefabFor(s_game.GetType("Assets.Scripts.Core.Level.Outsider.Outsider_Element"));
            Set(outsider, "m_levelItemObj", piece);
            // A piece is drawn by its own object: the level copies a piece and asks the copy for
            // its renderer.
            Component pieceItem = piece.GetComponent<Assets.Scripts.Core.Level.LevelItem>();
            Object.DestroyImmediate(((Component)pieceItem.GetType().GetField("m_spriteRenderer").GetValue(pieceItem)).gameObject);
            Set(pieceItem, "m_spriteRenderer", piece.AddComponent<SpriteRenderer>());
            Set(outsider, "m_cardPrefab", PrefabFor(typeof(Assets.Scripts.Core.Level.Card)));
            Set(outsider, "m_outsiderSlots", Enumerable.Range(0, 9).Select(i => Child(outsider.gameObject, "outsiderSlots_" + i).transform).ToList());

            // Pipeline: the lists of pieces are empty in the prefab (the level fills them), and a
            // piece for each type the level data names by its index (PepletsType: 0 is the start,
            // 4 the mix, 5 the finish). The pieces' shapes are art that is not here: each is a
            // tile with pipes whose open ends (0 right, 1 up, 2 left, 3 down) carry the trigger
            // colliders that meet a neighbour's at the shared edge.
            Component pipeline = PrefabFor(typeof(Assets.Scripts.Core.Level.Pepline.LevelPepline)).GetComponent<Assets.Scripts.Core.Level.Pepline.LevelPepline>();
            foreach (string list in new[] { "m_startItems", "m_CheckItems", "m_fildLogic" })
                EmptyList(pipeline, list);
            Set(pipeline, "m_peplitesObject", new[] { "0", "02", "01", "012", "0123", "2", "02 13" }.Select((pipes, type) => PipePiece(type, pipes.Split(' '))).ToList());

            // The level-begin window holds a picture for each level type and each modifier it
            // names: 13 and 31 of them.
            Component levelBegin = PrefabFor(typeof(Assets.Scripts.UI.Window.LevelBegin.LevelBegin)).GetComponent<Assets.Scripts.UI.Window.LevelBegin.LevelBegin>();
            Set(levelBegin, "m_listMainImage", Enumerable.Range(0, 13).Select(i => new Sprite { name = "listMainImage_" + i }).ToList());
            Set(levelBegin, "m_subModsImage", Enumerable.Range(0, 31).Select(i => new Sprite { name = "subModsImage_" + i }).ToList());

            // The tutorial panel's pictures, keyed by the tutorial steps that show one.
            Component tutorialPanel = PrefabFor(typeof(Assets.Scripts.Core.Level.TutorialCore.TutorialPanelUI)).GetComponent<Assets.Scripts.Core.Level.TutorialCore.TutorialPanelUI>();
            object tutorImages = tutorialPanel.GetType().GetField("m_tutorImages", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tutorialPanel);
            IList nodes = (IList)tutorImages.GetType().GetField("m_list", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tutorImages);
            foreach (string step in new[] { "138", "180" })
            {
                object node = Activator.CreateInstance(PrefabScan.ElementType(nodes.GetType()), true);
                Set(node, "m_key", step);
                Set(node, "m_value", new Sprite { name = "tutorial_" + step });
                nodes.Add(node);
            }
        }

        /// <summary>
        /// A list that the prefab holds empty, for the script to fill: its blank items go.
        /// </summary>
        private static void EmptyList(Component owner, string field)
        {
            FieldInfo info = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            foreach (Component item in (IList)info.GetValue(owner))
                Object.DestroyImmediate(item.gameObject);
            info.SetValue(owner, Activator.CreateInstance(info.FieldType));
        }

        /// <summary>
        /// A pipe piece: the tile (clicked through its BoxCollider, carried by a kinematic body
        /// so that its pipes' ends report their trigger contacts) with a pipe for each group of
        /// ends. An end sits on the tile's edge, half the tiles' spacing (1.2) from the centre.
        /// </summary>
        private static GameObject PipePiece(int type, string[] pipes)
        {
            GameObject piece = Engine.CreatePrefab("Peplet" + type);
            piece.AddComponent<BoxCollider>();
            piece.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            Assets.Scripts.Core.Level.Pepline.PeplineItem item = piece.AddComponent<Assets.Scripts.Core.Level.Pepline.PeplineItem>();
            List<Assets.Scripts.Core.Level.Pepline.Peplet> peplets = new List<Assets.Scripts.Core.Level.Pepline.Peplet>();
            foreach (string ends in pipes)
            {
                Assets.Scripts.Core.Level.Pepline.Peplet peplet = Child(piece, "pipe_" + ends).AddComponent<Assets.Scripts.Core.Level.Pepline.Peplet>();
                Set(peplet, "m_myItem", item);
                peplet.m_elements = ends.Select(end =>
                {
                    GameObject endObject = Child(peplet.gameObject, "end_" + end);
                    float angle = (end - '0') * Mathf.PI / 2f;
                    endObject.transform.localPosition = new Vector3(0.6f * Mathf.Cos(angle), 0.6f * Mathf.Sin(angle), 0f);
                    BoxCollider2D collider = endObject.AddComponent<BoxCollider2D>();
                    collider.isTrigger = true;
                    collider.size = new Vector2(0.2f, 0.2f);
                    Assets.Scripts.Core.Level.Pepline.PepletElement element = endObject.AddComponent<Assets.Scripts.Core.Level.Pepline.PepletElement>();
                    Set(element, "m_colider", collider);
                    Set(element, "m_myPeplet", peplet);
                    return element;
                }).ToList();
                Fill(peplet, 1);
                peplets.Add(peplet);
            }
            Set(item, "m_pepletElement", peplets);
            Fill(item, 0);
            return piece;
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
            // The minigames the story's quests open (Story/Quests), by the paths their controllers
            // load them from.
            Register("Prefabs/Application/Levels/LocationOverview/HotelRoom", typeof(Assets.Scripts.Core.Level.LocationOverview.LocationOverview));
            Register("Prefabs/Application/Levels/ToolsInspection/TI_Tubus", typeof(Assets.Scripts.Core.Level.ToolsInspection.ToolsInspectionPreset));
            Register("Prefabs/Application/Fingerprinting/glass", typeof(Assets.Scripts.Core.Fingerprinting.FingerprintingTool));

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
                Resources.Register(path, Engine.CreatePrefab(Path.GetFileName(path)));
        }

        // ---- Persistent listeners ----

        /// <summary>
        /// The UnityEvent wiring the prefabs hold: the fields, toggles and sliders whose scripts
        /// hear their own changes, and the buttons that their scripts disable.
        /// </summary>
        private static void Wire()
        {
            MonoBehaviour createProfile = PrefabFor(typeof(Assets.Scripts.UI.Window.CreateProfile.CreateProfile)).GetComponent<MonoBehaviour>();
            Wire(createProfile, "m_inputField", "OnTextChange");
            // The profile list's slots are made from the toggle prefab (its m_player), not a slot
            // of its own.
            MonoBehaviour slot = Registered(new GlobalConst().PlayerTogleObject).GetComponent<MonoBehaviour>();
            Wire(slot, "m_toggle", "OnChangeToggle");
            MonoBehaviour listPlayers = PrefabFor(typeof(Assets.Scripts.UI.Window.ListPlayers.ListPlayers)).GetComponent<MonoBehaviour>();
            SetPrefab(listPlayers, "m_player", slot);
            MonoBehaviour options = PrefabFor(typeof(Assets.Scripts.UI.Window.Options.Options)).GetComponent<MonoBehaviour>();
            Wire(options, "m_musicSlider", "OnMusicVolumeChange");
            Wire(options, "m_soundSlider", "OnSoundVolumeChange");
            Wire(options, "m_vSSlider", "OnVSSliderChange");
            Wire(options, "m_fullScreenToggle", "OnFullScreenChange");
            Wire(options, "m_systemPointerToggle", "OnSystemCursorChange");
            Wire(options, "m_soundToggle", "OnSoundToggleChange");
            Wire(options, "m_musicToggle", "OnMusicToggleChange");
            MonoBehaviour botDifficulty = PrefabFor(typeof(Assets.Scripts.UI.Window.BotDifficulty.BotDifficulty)).GetComponent<MonoBehaviour>();
            Wire(botDifficulty, "m_speedSlider", "OnSpeedChange");
            Wire(botDifficulty, "m_troubleSlider", "OnTroubleChange");
            Wire(PrefabFor(typeof(Assets.Scripts.UI.Window.BuyWindow.BuyWindow)).GetComponent<MonoBehaviour>(), "m_progres", "OnChangeProgres");
            // The buttons that their scripts disable: a click on a disabled one does nothing.
            Wire(createProfile, "m_buttonOk", "OnButtonOkClick");
            Wire(createProfile, "m_buttonCancle", "OnButtonCancleClick");
            Wire(listPlayers, "m_buttonNewProfile", "OnNewProfileClick");
            Wire(PrefabFor(typeof(Assets.Scripts.UI.Window.LevelComplete.LevelComplete)).GetComponent<MonoBehaviour>(), "m_buttonOk", "OnOkButtonClick");
        }

        private static void Wire(MonoBehaviour script, string control, string handler)
        {
            Listener listener = script.gameObject.AddComponent<Listener>();
            listener.Control = (UnityEngine.UI.Selectable)Get(script, control);
            listener.Target = script;
            listener.Method = handler;
        }
    }

    /// <summary>
    /// A persistent listener, as a prefab's data holds it: on each instance (Awake), the control's
    /// onValueChanged (a button's onClick) calls the script's handler, with the new value if it
    /// takes one. A click goes through the control: a button or toggle is clicked, a slider or
    /// field takes the value.
    /// </summary>
    public class Listener : MonoBehaviour
    {
        public UnityEngine.UI.Selectable Control;
        public MonoBehaviour Target;
        public string Method;

        private void Awake()
        {
            if (Control is UnityEngine.UI.Button button)
                button.onClick.AddListener(() => Call(null));
            else if (Control is UnityEngine.UI.Toggle toggle)
                toggle.onValueChanged.AddListener(value => Call(value));
            else if (Control is UnityEngine.UI.Slider slider)
                slider.onValueChanged.AddListener(value => Call(value));
            else
                ((TMPro.TMP_InputField)Control).onValueChanged.AddListener(value => Call(value));
        }

        private void Call(object value)
        {
            Engine.Call(Target, Method, Target.GetType().GetMethod(Method).GetParameters().Length == 0 ? null : new[] { value });
        }

        public void Click(string value)
        {
            if (Control is UnityEngine.EventSystems.IPointerClickHandler clicked)
                clicked.OnPointerClick(null);
            else if (Control is UnityEngine.UI.Slider slider)
                slider.value = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            else
                ((TMPro.TMP_InputField)Control).text = value;
        }
    }
}
