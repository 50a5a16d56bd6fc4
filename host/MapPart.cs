// The world map, built from code as the levels' scene files would hold it: a canvas of its own beside the HUD with the
// map page (hidden until the map key opens it) and the tracker that keeps the player mark at the player's place. The
// page is the in-game menu's map menu, a TravelMenu that pauses the game while it is open, closed by the map key or
// escape; its MapScrollHandler scrolls the content, which holds one room per level (named by scene ID, shown once
// visited), each with its label, its chunks (revealed where the player has been) and its checkpoint, which a player
// who has learned CPTeleport selects by scrolling to it and travels to with enter. Map units: 1 for 100 px across,
// rooms 40 high. The words come from the "Places" string table.
using Coffee.UISoftMask;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zalvavia.UI;

namespace Host
{
    public static class MapPart
    {
        /// <summary>A level's room on the map: its scene, its centre and size in content, its chunks across it.</summary>
        private sealed class Room
        {
            public string SceneID;
            public Vector2 Center, Size;
            public Vector2 Checkpoint;
            public string[] Chunks;
        }

        private static readonly Room[] Rooms =
        {
            new Room
            {
                SceneID = LevelManager.NewGameSceneID, Center = new Vector2(0f, 0f), Size = new Vector2(90f, 40f),
                Checkpoint = LevelScene.CheckpointPosition, Chunks = new[] { "west", "east" },
            },
            new Room
            {
                SceneID = SecondLevel.SceneID, Center = new Vector2(56f, 0f), Size = new Vector2(12f, 40f),
                Checkpoint = SecondLevel.CheckpointPosition, Chunks = new[] { "hall" },
            },
        };

        /// <summary>Builds the map and makes it the in-game menu's map menu.</summary>
        internal static void Build(IngameMenuManager manager)
        {
            var canvas = new GameObject("MapCanvas", typeof(RectTransform), typeof(Canvas));
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(480f, 270f);
            var collection = PlacesPart.Collection();

            var map = LevelScene.Rect("Map", canvas.transform, Vector2.zero, new Vector2(400f, 220f));
            map.gameObject.SetActive(false);
            map.gameObject.AddComponent<ScrollRect>();
            var handler = map.gameObject.AddComponent<MapScrollHandler>();
            var viewport = LevelScene.Rect("Viewport", map, Vector2.zero, new Vector2(400f, 220f));
            var content = LevelScene.Rect("Content", viewport, Vector2.zero, new Vector2(400f, 220f));
            content.gameObject.AddComponent<MapRevealer>();
            foreach (Room room in Rooms)
            {
                BuildRoom(content, room, collection.SceneDatas.Find(x => x.name == room.SceneID).bounds);
            }
            var playerMark = Label("PlayerMark", content, Vector2.zero, "map_you").rectTransform;

            Engine.SetField(handler, "viewport", viewport);
            Engine.SetField(handler, "content", content);
            Engine.SetField(handler, "playerMark", playerMark);
            Engine.SetField(handler, "markerChildIndex", playerMark);
            Engine.SetField(handler, "otherMarks", new RectTransform[0]);
            Engine.SetField(handler, "marker1Prefab", Marker("Marker1", "map_marker_1"));
            Engine.SetField(handler, "marker2Prefab", Marker("Marker2", "map_marker_2"));
            var arrow = LevelScene.Rect("GoalArrow", null, Vector2.zero, new Vector2(12f, 12f));
            LevelScene.Rect("Icon", arrow, Vector2.zero, new Vector2(12f, 12f));
            Engine.MakePrefab(arrow.gameObject);
            Engine.SetField(handler, "goalArrowPrefab", arrow);
            Engine.SetField(handler, "currentCPfx", Hidden(LevelScene.Rect("CurrentCheckpointFX", map, Vector2.zero, new Vector2(16f, 16f))));
            var crucible = LevelScene.Rect("CrucibleIcon", map, new Vector2(180f, 100f), new Vector2(12f, 12f));
            Engine.SetField(handler, "crucibleWave", LevelScene.Graphic<TextMeshProUGUI>("Wave", crucible, new Vector2(12f, 0f), new Vector2(20f, 12f)));
            Engine.SetField(handler, "crucibleIcon", Hidden(crucible));
            Engine.SetField(handler, "travelTooltip", Hidden(Label("TravelTooltip", map, new Vector2(0f, -100f), "map_travel").rectTransform));
            var crosshair = LevelScene.Graphic<Image>("Crosshair", map, Vector2.zero, new Vector2(8f, 8f));
            Engine.SetField(handler, "crosshair", crosshair.gameObject.AddComponent<AnimatedGraphicDisplay>());
            var region = LevelScene.Rect("RegionName", map, new Vector2(0f, 100f), new Vector2(200f, 16f));
            var regionGroup = region.gameObject.AddComponent<CanvasGroup>();
            regionGroup.alpha = 0f;
            Engine.SetField(handler, "regionNameGroup", regionGroup);
            Engine.SetField(handler, "regionNameField", LevelScene.Graphic<TextMeshProUGUI>("Text", region, Vector2.zero, new Vector2(200f, 16f)));

            var travel = map.gameObject.AddComponent<TravelMenu>();
            Engine.SetField(travel, "canvasGroup", map.gameObject.AddComponent<CanvasGroup>());
            Engine.SetField(travel, "pause", true);
            travel.onCancelPressed.AddListener(travel.Close);
            manager.mapMenu = travel;

            var tracker = canvas.AddComponent<MapPlayerTracker>();
            Engine.SetField(tracker, "sceneCollection", collection);
            Engine.SetField(tracker, "content", content);
            Engine.SetField(tracker, "playerMark", playerMark);
        }

        /// <summary>
        /// A room: named by its scene ID, its label above it, its chunks side by side across it (mask shapes, named so
        /// that the map reads them as chunks), and its checkpoint where the level's checkpoint stands in its bounds.
        /// </summary>
        private static void BuildRoom(RectTransform content, Room room, Bounds bounds)
        {
            var rect = LevelScene.Rect(room.SceneID, content, room.Center, room.Size);
            rect.gameObject.AddComponent<Image>();
            Label("Label", rect, new Vector2(0f, room.Size.y / 2 + 8f), "room_" + room.SceneID);
            float width = room.Size.x / room.Chunks.Length;
            for (int i = 0; i < room.Chunks.Length; i++)
            {
                var chunk = LevelScene.Rect(room.Chunks[i], rect, new Vector2(-room.Size.x / 2 + width * (i + .5f), 0f), new Vector2(width, room.Size.y));
                chunk.gameObject.AddComponent<Image>();
                chunk.gameObject.AddComponent<MaskingShape>();
            }

            Vector2 place = new Vector2((room.Checkpoint.x - bounds.min.x) / bounds.size.x - .5f,
                (room.Checkpoint.y - bounds.min.y) / bounds.size.y - .5f);
            var checkpoint = LevelScene.Rect("Checkpoint", rect, Vector2.Scale(place, room.Size), new Vector2(6f, 6f));
            var image = checkpoint.gameObject.AddComponent<Image>();
            var button = checkpoint.gameObject.AddComponent<CheckpointUI>();
            button.targetGraphic = image;
            Engine.SetField(button, "_imageComponent", image);
            LevelScene.Graphic<TextMeshProUGUI>("Name", checkpoint, new Vector2(0f, -8f), new Vector2(60f, 10f));
        }

        private static TMP_Text Label(string name, Transform parent, Vector2 position, string entry)
        {
            var label = TitleScene.Label(name, parent, position, PlacesPart.Table, entry);
            ((RectTransform)label.transform).sizeDelta = new Vector2(60f, 10f);
            return label;
        }

        /// <summary>A marker the player places on the map (the map copies it into its content).</summary>
        private static GameObject Marker(string name, string entry)
        {
            // Written here rather than localized on the template: a copy keeps the text it is made with.
            var marker = LevelScene.Graphic<TextMeshProUGUI>(name, null, Vector2.zero, new Vector2(30f, 10f));
            marker.text = PlacesPart.Words(entry).GetLocalizedString();
            Engine.MakePrefab(marker.gameObject);
            return marker.gameObject;
        }

        private static GameObject Hidden(RectTransform rect)
        {
            rect.gameObject.SetActive(false);
            return rect.gameObject;
        }
    }
}
