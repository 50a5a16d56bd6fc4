// The game's scenes, built from code as their scene files would be: the objects with the game's components and their
// serialized fields set. Scene files are not written; this is the host's stand-in for them.
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    public static class Scenes
    {
        public const string First = LevelManager.MainMenuSceneID;

        public static void Register()
        {
            Engine.RegisterScene(LevelManager.MainMenuSceneID, BuildMainMenu);
        }

        private static void BuildMainMenu()
        {
            var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            new GameObject("EventSystem", typeof(EventSystem));
        }
    }
}
