// The level's remaining scene components, built from code as its scene file would hold them, on the objects they
// belong to: the arena's map icon (a LinkToMapIcon that the arena's start sets to state 1, and the map's mark
// "Icon_Arena.1" that the map shows, with its goal arrow, once the profile holds that state), the map setupper on the
// map's canvas, the store service beside the achievement manager that tells it, the room organizer on the virtual
// camera, the level bounds on the floor, the localization file manager on the LevelManager, and on the main camera its
// shadowmask image effect and a mirror camera that renders only while a water mirror is visible. The words come from
// the "LevelExtras" string table (src/Data/Strings/LevelExtras.en.json).
using Cinemachine;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class LevelExtrasPart
    {
        /// <summary>The arena's icon ID in the profile's map icon positions, and the state its start sets.</summary>
        public const string ArenaIconID = "Arena";
        public const int ArenaIconState = 1;

        public static void Build()
        {
            BuildArenaIcon();
            GameObject.Find("MapCanvas").AddComponent<MapSetupper>();
            Object.FindObjectOfType<AchievementManager>().gameObject.AddComponent<StoreService>();
            GameObject.Find("VirtualCamera").AddComponent<CinemachineRoomOrganizer>();
            GameObject.Find("Floor").AddComponent<LevelBounds>();
            Object.FindObjectOfType<LevelManager>().gameObject.AddComponent<LocalizationFileManager>();

            var camera = Camera.main.gameObject;
            var shadowmask = camera.AddComponent<ShadowmaskScreen>();
            shadowmask.shader = new Shader { name = "Hidden/Shadowmask" };
            shadowmask.alphaTexture = new RenderTexture { name = "ShadowmaskAlpha" };
            var mirror = new GameObject("MirrorCamera");
            mirror.transform.SetParent(camera.transform, false);
            mirror.AddComponent<Camera>();
            mirror.AddComponent<MirrorCameraControlActiveStatus>();
        }

        /// <summary>
        /// The arena's link to its map icon, set when the arena starts preparing, and the icon over the first level's room
        /// at the arena's place, named as the map reads it ("Icon_" ID "." state).
        /// </summary>
        private static void BuildArenaIcon()
        {
            var arena = Object.FindObjectOfType<Arena>();
            var link = arena.gameObject.AddComponent<LinkToMapIcon>();
            link.id = ArenaIconID;
            arena.onBeginPreparing += () => link.SetState(ArenaIconState);

            var handler = Object.FindObjectOfType<MapScrollHandler>(true);
            var content = Engine.GetField<RectTransform>(handler, "content");
            var room = (RectTransform)content.Find(LevelManager.NewGameSceneID);
            Bounds bounds = PlacesPart.Collection().SceneDatas.Find(x => x.name == LevelManager.NewGameSceneID).bounds;
            float x = ((ArenaPart.WallLeftX + ArenaPart.WallRightX) / 2 - bounds.min.x) / bounds.size.x - .5f;
            var icon = LevelScene.Graphic<Image>("Icon_" + ArenaIconID + "." + ArenaIconState, content,
                room.anchoredPosition + new Vector2(x * room.sizeDelta.x, 0f), new Vector2(8f, 8f)).rectTransform;
            var label = TitleScene.Label("Label", icon, new Vector2(0f, -8f), "LevelExtras", "map_arena");
            ((RectTransform)label.transform).sizeDelta = new Vector2(30f, 10f);
            Engine.SetField(handler, "otherMarks", new[] { icon });
        }
    }
}
