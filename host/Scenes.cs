// The game's scenes, built from code as their scene files would be: the objects with the game's components and their
// serialized fields set, prefabs as templates. Scene files are not written; this is the host's stand-in for them.
using StandIn;
using UnityEngine;

namespace Host
{
    public static class Scenes
    {
        public const string First = LevelManager.MainMenuSceneID;

        public static void Register()
        {
            // The project's physics setting, in the level's pixels a second squared: a coin the drop spawner throws
            // comes down within about a second.
            Physics2D.gravity = new Vector2(0, -320);
            Engine.RegisterScene(LevelManager.MainMenuSceneID, TitleScene.Build);
            Engine.RegisterScene(LevelManager.NewGameSceneID, LevelScene.Build);
            Engine.RegisterScene(SecondLevel.SceneID, SecondLevel.Build);
        }
    }
}
