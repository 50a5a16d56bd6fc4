// The level's mechanics, built from code as its scene file would hold them. In the band from x = 7680 to 7800: a
// ledge with a climb area on each face (up held there climbs it); on the ledge, a shrine whose interaction calls
// the collector: its smoke puffs, it materializes, holds the player while it binds the chaos, and a mana shard
// appears; above the ledge, a dash anchor's barrier that sends a player jumping into it back to its spawn point at the
// ledge's edge. At the ledge's
// foot, a boulder the player's strikes send sliding into a cracked rock, which breaks into rubble and announces the
// changed geometry. Birds on the ledge fly off as the player comes up. The coins an enemy drops carry a sensor that
// magnets them to the player when they land on a hazard. Left of the checkpoint, an amulet stone whose activation
// lights the pond's sparkles. The walker enemy's prefab gets its activation distance. Then the decoration
// (DecorPart).
using Combat;
using NodeCanvas.StateMachines;
using StandIn;
using UltEvents;
using UnityEngine;

namespace Host
{
    public static class MechanicsPart
    {
        /// <summary>The ledge's left face and its height; a climb area stands against each of its faces.</summary>
        public const float LedgeX = 7720, LedgeHeight = 60;

        public const float ShrineX = 7785, CollectorX = 7755, ShardX = 7735;

        /// <summary>How high over the ledge the collector floats: what its catcher holds hangs 24 below it.</summary>
        public const float CollectorHover = 26;

        /// <summary>The dash anchor's barrier over the ledge (its bottom a jump above it), and its spawn point.</summary>
        public const float BarrierX = 7765, BarrierBottom = 105, SpawnPointX = 7730;

        /// <summary>The boulder at the ledge's foot, and the cracked rock it breaks.</summary>
        public const float BoulderX = 7688, RockX = 7708;

        public static void Build()
        {
            BuildClimbLedge();
            BuildCollectorShrine();
            BuildDashAnchor();
            BuildBoulder();
            BuildHazardCoins();
            BuildBirds();
            // The walker enemy's prefab wakes by distance.
            foreach (var enemy in Engine.GetField<System.Collections.Generic.List<Combatant>>(Object.FindObjectOfType<LevelManager>(), "enemyPrefabs"))
            {
                enemy.gameObject.AddComponent<ActivatableByDistance>();
            }
            DecorPart.Build();
            BuildAmuletStone();
        }

        /// <summary>
        /// A block from the ledge's face to the band's end, and a climb area at the top of each of its two faces whose
        /// trigger covers the face (the east one mirrored): the player entering it may climb if nothing blocks the
        /// space above.
        /// </summary>
        private static void BuildClimbLedge()
        {
            LevelScene.Block("Ledge", new Vector2((LedgeX + 7800) / 2, LedgeHeight / 2), new Vector2(7800 - LedgeX, LedgeHeight));
            foreach (float side in new[] { 1f, -1f })
            {
                var go = new GameObject("ClimbArea");
                go.transform.position = new Vector2(side > 0 ? LedgeX - 10 : 7800 + 10, LedgeHeight);
                go.transform.localScale = new Vector3(side, 1, 1);
                var area = go.AddComponent<ClimbArea>();
                var trigger = LevelScene.PlayerTrigger(go.transform, new Vector2(20, LedgeHeight), null, null);
                trigger.transform.localPosition = new Vector2(0, -LedgeHeight);
                trigger.onEveryEnter.AddPersistentCall((System.Action<GameObject>)area.OnPlayerEntered);
                trigger.onEveryExit.AddPersistentCall((System.Action<GameObject>)area.OnPlayerExited);
            }
        }
    

        /// <summary>
        /// The shrine (an InteractableGeneric) on the ledge: its interaction shows the collector's smoke and starts it;
        /// the smoke's signal materializes the collector, whose appearance ends the interaction; the chaos bind it
        /// then completes shows the mana shard it leaves.
        /// </summary>
        private static void BuildCollectorShrine()
        {
            var collectorGo = new GameObject("Collector");
            collectorGo.transform.position = new Vector2(CollectorX, LedgeHeight + CollectorHover);
            collectorGo.AddComponent<FSMOwner>().graph = CollectorGraph.Collector();
            var collector = collectorGo.AddComponent<Collector>();
            // Its catcher's area reaches the shrine; what it catches hangs just over the ledge until the bind is done.
            var catcher = collectorGo.AddComponent<CharacterCatcher>();
            var reach = LevelScene.Child<AreaOfEffect>(collectorGo.transform, "CatchArea");
            reach.gameObject.layer = LevelScene.Layer("Trigger");
            var area = reach.gameObject.AddComponent<BoxCollider2D>();
            area.isTrigger = true;
            area.size = new Vector2(80, 80);
            Engine.SetField(reach, "startDetectingAutomatically", true);
            Engine.SetField(reach, "hitContinuously", true);
            Engine.SetField(reach, "tickDuration", .1f);
            Engine.SetField(reach, "dealAttachedHitAutomatically", false);
            Engine.SetField(reach, "faction", Faction.Neutral);
            Engine.SetField(reach, "targetLayers", (LayerMask)LayerMask.GetMask("Player"));
            Engine.SetField(catcher, "aoe", reach);

            var smoke = new GameObject("CollectorSmoke");
            smoke.SetActive(false);
            smoke.transform.position = collectorGo.transform.position;
            var smokeFsm = smoke.AddComponent<FSMOwner>();
            smokeFsm.graph = CollectorGraph.Smoke();
            smoke.AddComponent<SignalUltEventWrapper>().e = new UltEvent();
            smoke.GetComponent<SignalUltEventWrapper>().e.AddPersistentCall((System.Action)collector.Materialize);
            Engine.SetField(collector, "smokeAppearFSM", smokeFsm);
            Engine.SetField(smoke.AddComponent<ChildActivator>(), "beginOnEnable", true);
            new GameObject("Puff").transform.SetParent(smoke.transform, false);

            // While it binds the chaos, its runes flicker on and off, and it pulls the player in.
            var runes = new GameObject("ChaosRunes");
            runes.transform.SetParent(collectorGo.transform, false);
            for (int i = 0; i < 3; i++)
            {
                LevelScene.Child<SpriteRenderer>(runes.transform, "Rune" + i);
            }
            Engine.SetField(runes.AddComponent<ToggleGameobjectsRandomly>(), "doOnEnable", true);
            var pull = new GameObject("Pull").AddComponent<PushCharacterTowards>();
            pull.transform.SetParent(collectorGo.transform, false);
            pull.charMovements = new System.Collections.Generic.List<Zalvavia.Physics.CharacterMovement> { Object.FindObjectOfType<Fjor>().GetComponent<Zalvavia.Physics.CharacterMovement>() };
            Engine.SetField(pull, "playOnEnable", true);
            Engine.SetField(pull, "varyOverTime", true);
            Engine.SetField(pull, "maxDistance", 80f);
            Engine.SetField(pull, "forceByDistance", AnimationCurve.EaseInOut(0, 1, 1, 0));
            Engine.SetField(pull, "duration", CollectorGraph.BindDuration);
            Engine.SetField(pull, "forceOverTime", AnimationCurve.EaseInOut(0, 1, 1, 0));
            var orbit = new GameObject("Orbit");
            orbit.transform.SetParent(collectorGo.transform, false);
            orbit.AddComponent<ParticleSystem>();
            orbit.AddComponent<OrbitingParticles>();

            var shrineGo = new GameObject("Shrine");
            shrineGo.transform.position = new Vector2(ShrineX, LedgeHeight);
            var shrine = shrineGo.AddComponent<InteractableGeneric>();
            Engine.SetField(shrine, "promptText", Words("shrine_prompt"));
            Engine.SetField(shrine, "setCam", false);
            var trigger = LevelScene.PlayerTrigger(shrineGo.transform, new Vector2(30, 40), shrine.OnPlayerEntered, shrine.OnPlayerExited);
            shrine.onInteractionBegan = new UltEvent();
            shrine.onInteractionBegan.AddPersistentCall((System.Action)shrineGo.AddComponent<Shakable>().Shake);
            shrine.onInteractionBegan.AddPersistentCall((System.Action)Activator(shrineGo, smoke).Do);
            shrine.onInteractionBegan.AddPersistentCall((System.Action)collector.StartAppear);
            shrine.onInteractionEnded = new UltEvent();

            var shard = new GameObject("ManaShard");
            shard.transform.position = new Vector2(ShardX, LedgeHeight);
            var collectible = shard.AddComponent<CollectibleMaxMana>();
            Engine.SetField(collectible, "displayName", LevelScene.Words("item_mana_shard"));
            Engine.SetField(collectible, "description", LevelScene.Words("item_mana_shard_description"));
            Engine.SetField(collectible, "type", RewardKind.MaxMana);
            var shardTrigger = LevelScene.PlayerTrigger(shard.transform, new Vector2(20, 20), null, null);
            shardTrigger.onFirstEnter.AddPersistentCall((System.Action)collectible.Collect);
            // Built hidden, the shard wakes as it appears, and hides again then if it was taken before.
            LevelScene.SavedPickup(shard, shardTrigger);
            // The shard's two halves drift apart, shake and join as it appears.
            var conjunctor = shard.AddComponent<CollectiblesConjunctor>();
            var halves = new[] { Half(shard.transform, "HalfA", -4), Half(shard.transform, "HalfB", 4) };
            Engine.SetField(conjunctor, "collectiblePartsParents", halves);
            Engine.SetField(conjunctor, "shakableCollectibleParts", halves);
            foreach (string curve in new[] { "dragCurve", "joinCurve", "whileChargingShakeCurve" })
            {
                Engine.SetField(conjunctor, curve, AnimationCurve.EaseInOut(0, 0, 1, 1));
            }
            shard.SetActive(false);

            var appeared = shrineGo.AddComponent<CollectorAppearedEventListener>();
            Engine.SetField(appeared, "action", Persistent(shrine.Interrupt));
            var bound = shrineGo.AddComponent<ChaosBindCompleteEventListener>();
            var onBound = Persistent(Activator(shrineGo, shard).Do);
            onBound.AddPersistentCall((System.Action)conjunctor.StartShow);
            Engine.SetField(bound, "action", onBound);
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

        /// <summary>
        /// The boulder (a body without gravity, on the Damageable layer so that the player's strikes reach it and it
        /// doesn't stand in the way) whose hit responder slides it along the strike, and its contact trigger, which
        /// hits the cracked rock; the rock's hit responder throws its rubble, shakes it and announces the change.
        /// </summary>
        private static void BuildBoulder()
        {
            var go = new GameObject("Boulder") { layer = LevelScene.Layer("Damageable") };
            go.transform.position = new Vector2(BoulderX, 0);
            var body = go.AddComponent<Rigidbody2D>();
            body.gravityScale = 0;
            var circle = go.AddComponent<CircleCollider2D>();
            circle.radius = 8;
            circle.offset = new Vector2(0, 8);
            var boulder = go.AddComponent<Boulder>();
            Engine.SetField(boulder, "xForceMultiplier", 100f);
            Engine.SetField(boulder, "stopPoint", 1000f);
            Engine.SetField(boulder, "hit", LevelScene.MakeHit("BoulderHit", go.transform, 1));
            var responder = go.AddComponent<HitResponder>();
            Engine.GetField<HitEvent>(responder, "onHit").AddPersistentCall((System.Action<Combat.Hit>)boulder.OnHit);
            var contact = LevelScene.PlayerTrigger(go.transform, new Vector2(16, 16), null, null);
            Engine.SetField(contact, "reactTo", System.Enum.Parse(typeof(Trigger).GetNestedType("TriggerTargets", System.Reflection.BindingFlags.NonPublic), "Tag"));
            Engine.SetField(contact, "tag", "BoulderTarget");
            contact.onEveryEnter.AddPersistentCall((System.Action<GameObject>)boulder.OnContact);

            var rock = new GameObject("CrackedRock") { tag = "BoulderTarget", layer = LevelScene.Layer("Trigger") };
            rock.transform.position = new Vector2(RockX, 0);
            var box = rock.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(8, 16);
            box.offset = new Vector2(0, 8);
            var rubble = new GameObject("Rubble");
            rubble.transform.SetParent(rock.transform, false);
            for (int i = 0; i < 3; i++)
            {
                var piece = LevelScene.Child<PhysicsParticle>(rubble.transform, "Piece" + i);
                piece.gameObject.AddComponent<Rigidbody2D>();
                Engine.SetField(piece, "destroyCollisionCount", 2);
            }
            rubble.SetActive(false);
            var emitter = rock.AddComponent<Rigidbody2DEmitter>();
            Engine.SetField(emitter, "corpseGroup", rubble.transform);
            Engine.SetField(emitter, "baseForceX", new MinMaxRange(-20, 20));
            Engine.SetField(emitter, "baseForceY", new MinMaxRange(40, 60));
            var rockResponder = rock.AddComponent<HitResponder>();
            var onHit = Engine.GetField<HitEvent>(rockResponder, "onHit");
            onHit.AddPersistentCall((System.Action<Combat.Hit>)emitter.EmitCorpse);
            onHit.AddPersistentCall((System.Action)rock.AddComponent<Shakable>().Shake);
            onHit.AddPersistentCall((System.Action)rock.AddComponent<ChangeableLevelGeometry>().Changed);
        }

        /// <summary>
        /// The drop spawner's coins (built by the level) each get a hazard sensor and the homing that flies them: a
        /// coin landing on a hazard flies to the player.
        /// </summary>
        internal static void BuildHazardCoins()
        {
            var spawner = Object.FindObjectOfType<DropSpawner>(true);
            foreach (int amount in new[] { 1, 5, 15 })
            {
                var coin = Engine.GetField<Rigidbody2D>(spawner, "money" + amount);
                var sensor = new GameObject("HazardSensor") { layer = LevelScene.Layer("Trigger") };
                sensor.transform.SetParent(coin.transform, false);
                var box = sensor.AddComponent<BoxCollider2D>();
                box.isTrigger = true;
                box.size = new Vector2(8, 8);
                Engine.SetField(sensor.AddComponent<MoneyOnHazardTrigger>(), "money", coin.GetComponent<MoneyCollectible>());
                var homing = coin.gameObject.AddComponent<Combat.ProjectileHoming>();
                Engine.SetField(homing, "initialVelocity", new MinMaxRange(60, 60));
                Engine.SetField(homing, "moveSpeedMax", 300f);
                Engine.SetField(homing, "moveAcceleration", 600f);
                Engine.SetField(homing, "rotationSpeed", 360f);
                Engine.SetField(homing, "rotationSpeedMax", 720f);
                Engine.SetField(coin.GetComponent<MoneyCollectible>(), "onMagnetBegin", homing);
            }
        }

        private static Transform Half(Transform shard, string name, float x)
        {
            var half = LevelScene.Child<SpriteRenderer>(shard, name).transform;
            half.localPosition = new Vector2(x, 0);
            return half;
        }

        /// <summary>Two birds at the ledge's far end, and the trigger on the ledge that startles them.</summary>
        private static void BuildBirds()
        {
            var flock = new GameObject("Birds").transform;
            flock.position = new Vector2(7790, LedgeHeight);
            var scare = LevelScene.PlayerTrigger(flock, new Vector2(80, 40), null, null);
            scare.transform.position = new Vector2(7760, LedgeHeight);
            for (int i = 0; i < 2; i++)
            {
                var bird = LevelScene.Child<Bird>(flock, "Bird" + i);
                bird.transform.localPosition = new Vector2(4 * i, 2 + 2 * i);
                var body = bird.gameObject.AddComponent<Rigidbody2D>();
                body.gravityScale = 0;
                Engine.SetField(bird, "center", scare.transform);
                Engine.SetField(bird, "body", body);
                Engine.SetField(bird, "flyAnim", new AnimationClip());
                Engine.SetField(bird, "anim", bird.gameObject.AddComponent<SimpleAnimation>());
                Engine.SetField(bird, "fxOnFly", LevelScene.Effect(bird.transform, "FlyFX"));
                scare.onFirstEnter.AddPersistentCall((System.Action)bird.Fly);
            }
        }

        /// <summary>
        /// The amulet stone left of the checkpoint (a CheckpointActivator): the player's interaction raises the amulet,
        /// and the stone's activation lights the sparkles over the pond.
        /// </summary>
        private static void BuildAmuletStone()
        {
            var stone = new GameObject("AmuletStone");
            stone.transform.position = new Vector2(-330, 0);
            var activator = stone.AddComponent<CheckpointActivator>();
            Engine.SetField(activator, "promptText", Words("amulet_prompt"));
            Engine.SetField(activator, "setCam", false);
            LevelScene.PlayerTrigger(stone.transform, new Vector2(20, 40), activator.OnPlayerEntered, activator.OnPlayerExited);
            activator.onInteractionBegan = Persistent(Object.FindObjectOfType<AreaParticleEmitter>().Play);
            activator.onInteractionEnded = new UltEvent();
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
