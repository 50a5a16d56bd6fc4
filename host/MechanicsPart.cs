// The level's mechanics in the band from x = 7680 to 7800, built from code as its scene file would hold them: a ledge
// with a climb area on its left face (up held there climbs it).
using StandIn;
using UnityEngine;

namespace Host
{
    public static class MechanicsPart
    {
        /// <summary>The ledge's left face and its height; the climb area stands against that face.</summary>
        public const float LedgeX = 7720, LedgeHeight = 60;

        public static void Build()
        {
            BuildClimbLedge();
        }

        /// <summary>
        /// A block from the ledge's face to the band's end, and the climb area at the face's top whose trigger covers
        /// the face: the player entering it may climb if nothing blocks the space above.
        /// </summary>
        private static void BuildClimbLedge()
        {
            LevelScene.Block("Ledge", new Vector2((LedgeX + 7800) / 2, LedgeHeight / 2), new Vector2(7800 - LedgeX, LedgeHeight));
            var go = new GameObject("ClimbArea");
            go.transform.position = new Vector2(LedgeX - 10, LedgeHeight);
            var area = go.AddComponent<ClimbArea>();
            var trigger = LevelScene.PlayerTrigger(go.transform, new Vector2(20, LedgeHeight), null, null);
            trigger.transform.localPosition = new Vector2(0, -LedgeHeight);
            trigger.onEveryEnter.AddPersistentCall((System.Action<GameObject>)area.OnPlayerEntered);
            trigger.onEveryExit.AddPersistentCall((System.Action<GameObject>)area.OnPlayerExited);
        }
    }
}
