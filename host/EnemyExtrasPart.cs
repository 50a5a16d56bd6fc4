// The enemies' extra parts, built from code as the scene file would place them, in the band from x = -350 to -300: a
// sentinel (an enemy kind's body) standing guard facing right. Its aggro trigger takes the player, the first combatant that comes
// in, as its target (AggroToNeutral) and, on that first entry, sends a shockwave along the floor (ShockwaveInstantiator);
// an upward knockback makes it hang at the top of its arc (KnockbackGravityDamper). Beside it, an ambush: a fight whose
// graph, once the player comes near the floor's end, starts its wave (a walker) and shuts the gate at the band's
// right edge behind the player, and opens it again when the walker is dead (StartWave, ToggleGate, CheckWaveKillCount).
// Over the band, a crystal that, while the player stands in the band, fires its energy alongside the player's attacks
// (CoordinatedAttackSource); the energy breaks the crystal blocker it meets, which stays broken (CrystalEnergyProjectileMod,
// its SavableState), and is spent there, splitting into shards that hit enemies (ProjectileSplitMod). The player's
// first step into the band wakes a wisp behind the sentinel that homes on the player (ProjectileRefactored); the
// sentinel's ward sends a projectile coming at it back out (ProjectileReflector).
using Combat;
using StandIn;
using UnityEngine;

namespace Host
{
    public static class EnemyExtrasPart
    {
        public const float SentinelX = -350;

        /// <summary>The width of the sentinel's aggro trigger, centred on it.</summary>
        public const float AggroWidth = 30;

        /// <summary>The ambush's gate (open until the ambush), its eyes and how far they see, and its walker.</summary>
        public const float GateX = -302, AmbushEyesX = -385, AmbushSight = 30, AmbushWalkerX = -390;

        /// <summary>The crystal (the energy's source, at the height of an enemy's centre) and the blocker it breaks.</summary>
        public const float CrystalX = -300, CrystalY = 15, BlockerX = -340;

        /// <summary>The world flag the blocker's SavableState raises once it is broken.</summary>
        public const string BlockerFlag = "crystal_blocker_broken";

        public const string BlockerTag = "CrystalBlocker";

        public const int ShardCount = 3;

        /// <summary>Where the wisp rests, behind the sentinel, and the radius of the sentinel's ward.</summary>
        public const float WispX = -390, WispY = 15, WardRadius = 12;

        public static void Build()
        {
            BuildSentinel();
            BuildAmbush();
            BuildCrystal();
        }

        private static void BuildSentinel()
        {
            var sentinel = EnemyKinds.Body<Combatant>("ENEMY_Sentinel", new Vector2(20, 30), 6, 5, 5, "sentinel_name");
            sentinel.transform.position = new Vector2(SentinelX, 0);

            var damper = sentinel.gameObject.AddComponent<KnockbackGravityDamper>();
            Engine.SetField(damper, "dampCurve", AnimationCurve.Linear(0, .3f, 1, 1));
            Engine.SetField(damper, "uppercutDampCurve", AnimationCurve.Linear(0, .1f, 1, 1));

            var shockwave = sentinel.gameObject.AddComponent<ShockwaveInstantiator>();
            Engine.SetField(shockwave, "prefab", EnemyKinds.Shockwave().gameObject);
            Engine.SetField(shockwave, "bothSides", false);
            Engine.SetField(shockwave, "count", 2);

            var aggro = new GameObject("AggroTrigger") { layer = LevelScene.Layer("Trigger") };
            aggro.transform.SetParent(sentinel.transform, false);
            var box = aggro.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(AggroWidth, 40);
            box.offset = new Vector2(0, 20);
            var trigger = aggro.AddComponent<AggroToNeutral>();
            Engine.SetField(trigger, "owner", sentinel);
            trigger.onFirstEnter.AddPersistentCall((System.Action)shockwave.Activate);
        }

        /// <summary>
        /// The ambush: a fight (not a trial of the shrine: nothing begins it but its graph) with its one wave as its
        /// child, the FSMOwner running its graph, its eyes, and the gate it toggles.
        /// </summary>
        private static void BuildAmbush()
        {
            var gate = GatePart.BuildGate(new Vector2(GateX, 0));
            gate.name = "AmbushGate";
            Engine.SetField(gate, "startClosed", false);
            var go = new GameObject("Ambush");
            go.SetActive(false);
            go.transform.position = new Vector2(AmbushEyesX, 0);
            var fight = go.AddComponent<Fight>();
            var wave = ArenaPart.Wave(fight, "AmbushWave", true, ("ENEMY_Walker", AmbushWalkerX));
            var eyes = new GameObject("Eyes");
            eyes.transform.SetParent(go.transform, false);
            eyes.transform.localPosition = new Vector3(0, 20, 0);
            go.AddComponent<NodeCanvas.StateMachines.FSMOwner>().graph =
                AmbushGraph.Create(wave, new System.Collections.Generic.List<Gate> { gate }, eyes, AmbushSight, 1);
            go.SetActive(true);
        }

        /// <summary>
        /// The crystal, shown only while the player is in the band; its energy (no hit of its own) and the shards it
        /// splits into; the blocker, whose broken state is saved and takes it away on load.
        /// </summary>
        private static void BuildCrystal()
        {
            var blocker = new GameObject("CrystalBlocker");
            blocker.transform.position = new Vector2(BlockerX, 0);
            var savable = blocker.AddComponent<SavableState>();
            Engine.SetField(savable, "useProfileStringID", true);
            Engine.SetField(savable, "stringID", BlockerFlag);
            Engine.GetField<UltEvents.UltEvent>(savable, "onLoaded1").DynamicCalls += () => blocker.SetActive(false);
            var crystal = new GameObject("Crystal") { tag = BlockerTag, layer = LevelScene.Layer("Trigger") };
            crystal.transform.SetParent(blocker.transform, false);
            var box = crystal.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(10, 60);
            box.offset = new Vector2(0, 30);

            var shard = EnemyKinds.Projectile<ProjectileSimple>("CrystalShard", 1, 0);
            shard.InitialSpeed = new MinMaxRange(150, 150);
            var shardArea = shard.GetComponent<AreaOfEffect>();
            Engine.SetField(shardArea, "faction", Faction.Player);
            Engine.SetField(shardArea, "targetLayers", (LayerMask)LayerMask.GetMask("Enemy"));
            var energy = EnemyKinds.Projectile<ProjectileSimple>("CrystalEnergy", 0, 0);
            energy.InitialSpeed = new MinMaxRange(300, 300);
            Engine.SetField(energy, "maxVelocity", 400f);
            var mod = energy.gameObject.AddComponent<CrystalEnergyProjectileMod>();
            Engine.SetField(mod, "blockerTag", BlockerTag);
            Engine.GetField<UltEvents.UltEvent>(mod, "onHitBlocker").AddPersistentCall((System.Action)energy.GetComponent<AutoDestroy>().ActivateImmediately);
            var split = energy.gameObject.AddComponent<ProjectileSplitMod>();
            Engine.SetField(split, "count", ShardCount);
            Engine.SetField(split, "projectile", (ProjectileBase)shard);

            var source = new GameObject("CrystalSource");
            source.SetActive(false);
            source.transform.position = new Vector2(CrystalX, CrystalY);
            var attack = source.AddComponent<CoordinatedAttackSource>();
            Engine.SetField(attack, "projectile", (ProjectileBase)energy);
            Engine.SetField(attack, "onSpawnFX", LevelScene.Child<ParticleSystem>(source.transform, "SpawnFX"));
            var zone = new GameObject("CrystalZone");
            zone.transform.position = new Vector2((CrystalX + BlockerX) / 2, 0);
            var trigger = LevelScene.PlayerTrigger(zone.transform, new Vector2(CrystalX - BlockerX, 60), null, null);
            trigger.onEveryEnter.DynamicCalls += _ => source.SetActive(true);
            trigger.onEveryExit.DynamicCalls += _ => source.SetActive(false);
            trigger.onFirstEnter.AddPersistentCall((System.Action)BuildWisp().Activate);
            BuildWard(GameObject.Find("ENEMY_Sentinel").GetComponent<Combatant>());
        }

        /// <summary>The wisp: a projectile at rest above the floor's end until activated, then homing on the player until it reaches
        /// the player and goes.</summary>
        private static ProjectileRefactored BuildWisp()
        {
            var go = new GameObject("Wisp") { layer = LevelScene.Layer("Projectile") };
            go.transform.position = new Vector2(WispX, WispY);
            var body = go.AddComponent<Rigidbody2D>();
            body.gravityScale = 0;
            var circle = go.AddComponent<CircleCollider2D>();
            circle.isTrigger = true;
            circle.radius = 4;
            var wisp = go.AddComponent<ProjectileRefactored>();
            Engine.SetField(wisp, "body", body);
            Engine.SetField(wisp, "active", false);
            Engine.SetField(wisp, "aimMode", ProjectileRefactored.AimMode.Homing);
            Engine.SetField(wisp, "target", LevelManager.Player.Center);
            Engine.SetField(wisp, "initialMoveSpeed", new MinMaxRange(60, 60));
            Engine.SetField(wisp, "moveAcceleration", 200f);
            Engine.SetField(wisp, "moveSpeedMax", 150f);
            Engine.SetField(wisp, "rotationSpeed", 4f);
            Engine.SetField(wisp, "rotationSpeedMax", 10f);
            Engine.SetField(wisp, "rotationAcceleration", 4f);
            Engine.GetField<UltEvents.UltEvent>(wisp, "onReachTarget").DynamicCalls += () => go.SetActive(false);
            return wisp;
        }

        /// <summary>The sentinel's ward: a ring about its centre that reflects the projectiles entering it.</summary>
        private static void BuildWard(Combatant sentinel)
        {
            var go = new GameObject("Ward") { layer = LevelScene.Layer("Trigger") };
            go.transform.SetParent(sentinel.Center, false);
            var circle = go.AddComponent<CircleCollider2D>();
            circle.isTrigger = true;
            circle.radius = WardRadius;
            var reflector = go.AddComponent<ProjectileReflector>();
            Engine.SetField(reflector, "center", sentinel.Center);
            var ward = go.AddComponent<Trigger>();
            Engine.SetField(ward, "reactTo", System.Enum.Parse(typeof(Trigger).GetNestedType("TriggerTargets", System.Reflection.BindingFlags.NonPublic), "LayerMask"));
            ward.SetLayerMask(LayerMask.GetMask("Projectile"));
            ward.onEveryEnter.AddPersistentCall((System.Action<GameObject>)reflector.Reflect);
        }
    }
}
