// The places of the levels, built from code as their scene files would be: the scene collection (the levels, their
// regions and bounds, and the transitions between their entrances), the area title on the HUD, and at the first
// level's east end (x = 7800 to 8600) a pair of teleporters, a door entered with the interact key (k) and the
// entrance at the edge before the right wall. The second level (SecondLevel.cs) holds the other side of both ways.
// The words come from the "Places" string table (src/Data/Strings/Places.*.json).
using SceneGraph;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;

namespace Host
{
    public static class PlacesPart
    {
        /// <summary>The string table of the places' words (src/Data/Strings/Places.*.json).</summary>
        public const string Table = "Places";

        public const string FirstRegion = "dream", SecondRegion = "hollow";

        /// <summary>The entrances: the first level's east edge and door, the second level's west edge and door.</summary>
        public const string EdgeEast = "EdgeEast", DoorFields = "DoorFields", EdgeWest = "EdgeWest", DoorHollow = "DoorHollow";

        public static readonly Vector2 EdgeEastPosition = new Vector2(8520, 0);
        public static readonly Vector2 DoorFieldsPosition = new Vector2(8300, 0);
        public static readonly Vector2 TeleporterWestPosition = new Vector2(7850, 1);
        public static readonly Vector2 TeleporterEastPosition = new Vector2(8100, 1);

        /// <summary>Seconds from a level's start until the area title shows the region's name.</summary>
        public const float AreaTitleDelay = .5f;

        internal static LocalizedString Words(string entry) => new LocalizedString(Table, entry);

        /// <summary>The first level's places, at its east end.</summary>
        public static void Build()
        {
            Teleporter(TeleporterWestPosition);
            Teleporter(TeleporterEastPosition);
            Door(DoorFields, DoorFieldsPosition);
            Entrance(EdgeEast, EdgeEastPosition, faceLeft: true);
        }

        /// <summary>
        /// The scene collection: both levels with their regions and world bounds (the map places the player mark by
        /// them), and the two ways between them, each an entrance of one level and its twin in the other.
        /// </summary>
        public static SceneCollection Collection()
        {
            var collection = ScriptableObject.CreateInstance<SceneCollection>();
            collection.name = "SceneCollection";
            collection.SceneDatas.Add(new SceneData
            {
                name = LevelManager.NewGameSceneID, regionID = FirstRegion,
                bounds = new Bounds(new Vector3(4100, 50), new Vector3(9000, 500)),
            });
            collection.SceneDatas.Add(new SceneData
            {
                name = SecondLevel.SceneID, regionID = SecondRegion,
                bounds = new Bounds(new Vector3(600, 50), new Vector3(1200, 500)),
            });
            collection.SceneTransitions.Add(new SceneTransitionData
            {
                SceneA = LevelManager.NewGameSceneID, EntranceA = EdgeEast, SceneB = SecondLevel.SceneID, EntranceB = EdgeWest,
            });
            collection.SceneTransitions.Add(new SceneTransitionData
            {
                SceneA = LevelManager.NewGameSceneID, EntranceA = DoorFields, SceneB = SecondLevel.SceneID, EntranceB = DoorHollow,
            });
            return collection;
        }

        /// <summary>
        /// An entrance at a level's edge: the player arrives at its position, facing into the level, and leaves
        /// through its trigger, which stands beside that point toward the wall (so an arrival does not send the
        /// player straight back) and is off in the scene until the entrance turns it on a second after its start.
        /// </summary>
        internal static SceneTransitionEntrance Entrance(string name, Vector2 position, bool faceLeft)
        {
            var go = new GameObject(name) { layer = LevelScene.Layer("Trigger") };
            go.transform.position = position;
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(40, 80);
            box.offset = new Vector2(faceLeft ? 60 : -60, 40);
            box.enabled = false;
            var entrance = go.AddComponent<SceneTransitionEntrance>();
            Engine.SetField(entrance, "faceLeft", faceLeft);
            return entrance;
        }

        /// <summary>A door: an entrance without a trigger of its own, entered with the interact key in its range.</summary>
        internal static void Door(string name, Vector2 position)
        {
            var go = new GameObject(name);
            go.transform.position = position;
            var entrance = go.AddComponent<SceneTransitionEntrance>();
            var door = go.AddComponent<InteractableEntrance>();
            LevelScene.PlayerTrigger(door.transform, new Vector2(40, 60), door.OnPlayerEntered, door.OnPlayerExited);
            Engine.SetField(door, "entrance", entrance);
            Engine.SetField(door, "promptText", Words("door_prompt"));
            Engine.SetField(door, "setCam", false);
        }

        /// <summary>
        /// A teleporter: a pad on the floor (a jump clears it) whose trigger, stepped into, puts the player on the ground
        /// below the other one.
        /// </summary>
        internal static void Teleporter(Vector2 position)
        {
            var go = new GameObject("Teleporter");
            go.transform.position = position;
            var teleporter = go.AddComponent<Teleporter>();
            var trigger = LevelScene.PlayerTrigger(go.transform, new Vector2(20, 8), null, null);
            trigger.onEveryEnter.AddPersistentCall((System.Action<GameObject>)teleporter.Perform);
        }

        /// <summary>
        /// The area title on the HUD, with the name of each region; a timer shows it a moment after the level starts,
        /// so that it names the region when the player arrives in a new one.
        /// </summary>
        internal static void BuildAreaTitle(Transform hud)
        {
            var root = LevelScene.Rect("AreaTitle", hud, new Vector2(0f, 60f), new Vector2(300f, 30f));
            var title = root.gameObject.AddComponent<AreaTitleUI>();
            var group = root.gameObject.AddComponent<CanvasGroup>();
            group.alpha = 0f;
            Engine.SetField(title, "canvasGroup", group);
            Engine.SetField(title, "textField", LevelScene.Graphic<TextMeshProUGUI>("Text", root, Vector2.zero, new Vector2(300f, 30f)));
            Engine.SetField(title, "regions", new[]
            {
                new AreaTitleUI.Region { id = FirstRegion, displayName = Words("region_" + FirstRegion) },
                new AreaTitleUI.Region { id = SecondRegion, displayName = Words("region_" + SecondRegion) },
            });
            var timer = LevelScene.Child<Timer>(root, "ShowTimer");
            Engine.SetField(timer, "time", AreaTitleDelay);
            Engine.GetField<UltEvents.UltEvent>(timer, "onComplete").AddPersistentCall((System.Action)AreaTitleUI.Show);
        }
    }
}
