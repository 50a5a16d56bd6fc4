// The level's mechanics, built from code as its scene file would hold them. In the band from x = 7680 to 7800: a
// ledge with a climb area on its left face (up held there climbs it); on the ledge, a shrine whose interaction calls
// the collector: its smoke puffs, it materializes, binds the chaos, and a mana shard appears; above the ledge, a dash
// anchor's barrier that sends a player jumping into it back to its spawn point at the ledge's edge.
using NodeCanvas.StateMachines;
using StandIn;
using UltEvents;
using UnityEngine;

namespace Host
{
    public static class MechanicsPart
    {
        /// <summary>The ledge's left face and its height; the climb area stands against that face.</summary>
        public const float LedgeX = 7720, LedgeHeight = 60;

        public const float ShrineX = 7785, CollectorX = 7755, ShardX = 7735;

        /// <summary>The dash anchor's barrier over the ledge (its bottom a jump above it), and its spawn point.</summary>
        public const float BarrierX = 7765, BarrierBottom = 105, SpawnPointX = 7730;

        public static void Build()
        {
            BuildClimbLedge();
            BuildCollectorShrine();
            BuildDashAnchor();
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
    

        /// <summary>
        /// The shrine (an InteractableGeneric) on the ledge: its interaction shows the collector's smoke and starts it;
        /// the smoke's signal materializes the collector, whose appearance ends the interaction; the chaos bind it
        /// then completes shows the mana shard it leaves.
        /// </summary>
        private static void BuildCollectorShrine()
        {
            var collectorGo = new GameObject("Collector");
            collectorGo.transform.position = new Vector2(CollectorX, LedgeHeight);
            collectorGo.AddComponent<FSMOwner>().graph = CollectorGraph.Collector();
            var collector = collectorGo.AddComponent<Collector>();

            var smoke = new GameObject("CollectorSmoke");
            smoke.SetActive(false);
            smoke.transform.position = collectorGo.transform.position;
            var smokeFsm = smoke.AddComponent<FSMOwner>();
            smokeFsm.graph = CollectorGraph.Smoke();
            smoke.AddComponent<SignalUltEventWrapper>().e = new UltEvent();
            smoke.GetComponent<SignalUltEventWrapper>().e.AddPersistentCall((System.Action)collector.Materialize);
            Engine.SetField(collector, "smokeAppearFSM", smokeFsm);

            var shrineGo = new GameObject("Shrine");
            shrineGo.transform.position = new Vector2(ShrineX, LedgeHeight);
            var shrine = shrineGo.AddComponent<InteractableGeneric>();
            Engine.SetField(shrine, "promptText", Words("shrine_prompt"));
            Engine.SetField(shrine, "setCam", false);
            var trigger = LevelScene.PlayerTrigger(shrineGo.transform, new Vector2(30, 40), shrine.OnPlayerEntered, shrine.OnPlayerExited);
            shrine.onInteractionBegan = new UltEvent();
            shrine.onInteractionBegan.AddPersistentCall((System.Action)Activator(shrineGo, smoke).Do);
            shrine.onInteractionBegan.AddPersistentCall((System.Action)collector.StartAppear);
            shrine.onInteractionEnded = new UltEvent();

            var shard = new GameObject("ManaShard");
            shard.transform.position = new Vector2(ShardX, LedgeHeight);
            var collectible = shard.AddComponent<CollectibleMaxMana>();
            Engine.SetField(collectible, "displayName", LevelScene.Words("item_mana_shard"));
            Engine.SetField(collectible, "description", LevelScene.Words("item_mana_shard_description"));
            Engine.SetField(collectible, "type", RewardKind.MaxMana);
            LevelScene.PlayerTrigger(shard.transform, new Vector2(20, 20), null, null)
                .onFirstEnter.AddPersistentCall((System.Action)collectible.Collect);
            shard.SetActive(false);

            var appeared = shrineGo.AddComponent<CollectorAppearedEventListener>();
            Engine.SetField(appeared, "action", Persistent(shrine.Interrupt));
            var bound = shrineGo.AddComponent<ChaosBindCompleteEventListener>();
            Engine.SetField(bound, "action", Persistent(Activator(shrineGo, shard).Do));
        }

        /// <summary>
        /// The dash anchor's barrier, a trigger that sends what touches it back to the current spawn point; the spawn
        /// point becomes current as the player passes it.
        /// </summary>
        private static void BuildDashAnchor()
        {
            var point = new GameObject("DashAnchorSpawnPoint").AddComponent<DashAnchorSpawnPoint>();
            point.transform.position = new Vector2(SpawnPointX, LedgeHeight);
            LevelScene.PlayerTrigger(point.transform, new Vector2(10, 40), point.Activate, null);

            var barrier = new GameObject("DashAnchor").AddComponent<DashAnchor>();
            barrier.transform.position = new Vector2(BarrierX, BarrierBottom);
            LevelScene.PlayerTrigger(barrier.transform, new Vector2(10, 40), null, null)
                .onEveryEnter.AddPersistentCall((System.Action<GameObject>)barrier.SendHit);
        }

        /// <summary>What shows an object when asked: an ActivateRandomObject with that one object.</summary>
        private static ActivateRandomObject Activator(GameObject holder, GameObject shown)
        {
            var activator = holder.AddComponent<ActivateRandomObject>();
            Engine.SetField(activator, "objects", new System.Collections.Generic.List<GameObject> { shown });
            return activator;
        }

        private static UltEvent Persistent(System.Action call)
        {
            var e = new UltEvent();
            e.AddPersistentCall(call);
            return e;
        }

        private static UnityEngine.Localization.LocalizedString Words(string entry) =>
            new UnityEngine.Localization.LocalizedString(UIHelpersPart.Table, entry);
    }
}
