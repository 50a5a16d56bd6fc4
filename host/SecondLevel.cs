// The second level, built from code as its scene file would be: what every level holds (LevelScene.BuildCore), a
// floor from x = 0 to 1200 between two walls, its checkpoint, the entrance at its west edge that leads back to the
// first level's east edge, the door that leads back to the first level's door, the spikes (a coin landing on them
// flies to the player), and the sword the player receives, which raises the world flag RECEIVED_SWORD once and saves
// it.
using StandIn;
using UnityEngine;

namespace Host
{
    public static class SecondLevel
    {
        public const string SceneID = "dreamhollow";

        public const float FloorLeft = 0, FloorRight = 1200;

        public static readonly Vector2 CheckpointPosition = new Vector2(600, 0);
        public static readonly Vector2 EdgeWestPosition = new Vector2(80, 0);
        public static readonly Vector2 DoorHollowPosition = new Vector2(300, 0);
        public static readonly Vector2 SwordPosition = new Vector2(450, 0);

        /// <summary>
        /// The world flag of the sword received: the Firestorm hint, the getSword achievement and the save's completion
        /// read it.
        /// </summary>
        public const string SwordFlag = "RECEIVED_SWORD";

        public static void Build()
        {
            StringTables.Load();
            Engine.Build(() =>
            {
                LevelScene.BuildCore(CheckpointPosition);
                float width = FloorRight - FloorLeft;
                LevelScene.Block("Floor", new Vector2(FloorLeft + width / 2, -20), new Vector2(width, 40));
                LevelScene.Block("WallLeft", new Vector2(FloorLeft - 20, LevelScene.WallHeight / 2), new Vector2(40, LevelScene.WallHeight));
                LevelScene.Block("WallRight", new Vector2(FloorRight + 20, LevelScene.WallHeight / 2), new Vector2(40, LevelScene.WallHeight));
                LevelScene.BuildCheckpoint(CheckpointPosition);
                PlacesPart.Entrance(PlacesPart.EdgeWest, EdgeWestPosition, faceLeft: false);
                PlacesPart.Door(PlacesPart.DoorHollow, DoorHollowPosition);
                PropsPart.BuildSpikes();
                MechanicsPart.BuildHazardCoins();
                // The sword, received as the first level's emblems are picked up: walking onto it raises its flag
                // (the manager unlocks getSword on it) and saves it; its SavableState, on that flag, takes it away on
                // load.
                GatePart.BuildEmblem(SwordPosition, SwordFlag);
                // Its entry in the item database, which the collected-item popup shows.
                Engine.GetField<System.Collections.Generic.List<ItemData>>(Object.FindObjectOfType<ItemDatabase>(), "items").Add(
                    new ItemData(RewardKind.Misc, SwordFlag, SkillTreePart.Words("WeaponSword"), SkillTreePart.Words("WeaponSword_description"), null));
            });
        }
    }
}
