// The enemy kinds the game's code names, as prefabs built from code as their prefab files would be: each with its
// body (box, movement, animator, facing), health, poise, centre, money drop, display name and spawn effect, the
// behaviour graph its FSMOwner runs (src/<Kind>Graph.cs) and the attack, projectile and effect prefabs its tasks
// spawn. Art is blank: renderers keep no sprite. Their names come from the "Enemies" string table
// (src/Data/Strings/Enemies.en.json).
using Combat;
using NodeCanvas.StateMachines;
using StandIn;
using UnityEngine;
using UnityEngine.Localization;

namespace Host
{
    public static class EnemyKinds
    {
        /// <summary>The string table of the enemies' names (src/Data/Strings/Enemies.*.json).</summary>
        public const string Table = "Enemies";

        internal static LocalizedString Words(string entry) => new LocalizedString(Table, entry);

        /// <summary>
        /// What every enemy kind has: its body on the Enemy layer, health, poise, the behaviour owner, its centre (the
        /// eyes its graph looks from) and the combatant of the given kind with its money drop, name and spawn effect.
        /// The caller gives the owner its graph and makes the object a prefab.
        /// </summary>
        internal static T Body<T>(string name, Vector2 size, int health, int poise, int money, string entry) where T : Combatant
        {
            var go = new GameObject(name) { layer = LevelScene.Layer("Enemy") };
            var center = new GameObject("Center").transform;
            center.SetParent(go.transform, false);
            center.localPosition = new Vector3(0, size.y / 2, 0);
            LevelScene.AddCharacterBody(go, size, isPlayer: false);
            go.AddComponent<Health>().SetMaxAndCurrentValue(health);
            go.AddComponent<Poise>().SetMaxAndCurrentValue(poise);
            go.AddComponent<FSMOwner>();
            var enemy = go.AddComponent<T>();
            Engine.SetField(enemy, "center", center);
            Engine.SetField(enemy, "moneyDrop", money);
            enemy.displayName = Words(entry);
            Engine.SetField(enemy, "spawnFXPrefab", SpawnFX());
            return enemy;
        }

        /// <summary>The effect a summoned or spawned enemy plays as it appears: its sprite dissolves in.</summary>
        internal static SpriteDissolveEffect SpawnFX()
        {
            var go = new GameObject("SpawnFX");
            var effect = go.AddComponent<SpriteDissolveEffect>();
            go.AddComponent<AutoDestroy>().duration = new MinMaxRange(Combatant.SpawnFXDuration, Combatant.SpawnFXDuration);
            Engine.MakePrefab(go);
            return effect;
        }

        /// <summary>
        /// An area that hits once when it begins and then goes: the given faction's hit of the given damage over a box
        /// on the Trigger layer, checking the given layers as soon as it appears.
        /// </summary>
        internal static AreaOfEffect Blast(string name, Vector2 size, Vector2 offset, int damage, Faction faction, params string[] targets) =>
            Blast(name, size, offset, damage, faction, .5f, 0, targets);

        /// <summary>An area as above that lasts the given seconds and begins to hit after the given delay.</summary>
        internal static AreaOfEffect Blast(string name, Vector2 size, Vector2 offset, int damage, Faction faction, float lifetime, float delay, params string[] targets)
        {
            var area = Area(name, size, offset, damage, faction, targets);
            area.delayBeforeAutoDetect = delay;
            area.gameObject.AddComponent<AutoDestroy>().duration = new MinMaxRange(lifetime, lifetime);
            Engine.MakePrefab(area.gameObject);
            return area;
        }

        /// <summary>The area itself: the box, the hit and the detection that begins as soon as it appears.</summary>
        internal static AreaOfEffect Area(string name, Vector2 size, Vector2 offset, int damage, Faction faction, params string[] targets)
        {
            var go = new GameObject(name) { layer = LevelScene.Layer("Trigger") };
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = size;
            box.offset = offset;
            var hit = go.AddComponent<Hit>();
            hit.damage = damage;
            hit.knockback = new Vector2(120, 80);
            var area = go.AddComponent<AreaOfEffect>();
            Engine.SetField(area, "faction", faction);
            Engine.SetField(area, "targetLayers", (LayerMask)LayerMask.GetMask(targets));
            Engine.SetField(area, "startDetectingAutomatically", true);
            return area;
        }

        // ---------------------------------------------------------------- guardian

        /// <summary>
        /// The catacomb guardian: a big, slow enemy whose CatacombGuardian parries a swing from the side it faces while
        /// it stands guard; it stands facing left, the way the player comes.
        /// </summary>
        internal static Combatant Guardian()
        {
            var guardian = Body<CatacombGuardian>("ENEMY_CataGuardian", new Vector2(28, 40), 12, 20, 15, "guardian_name");
            guardian.transform.localScale = new Vector3(-1, 1, 1);
            var shadow = LevelScene.Child<SpriteRenderer>(guardian.transform, "Shadow");
            guardian.GetComponent<FSMOwner>().graph = GuardianGraph.Create(guardian, LevelScene.StrikePrefab(), guardian.Center.gameObject, shadow);
            Engine.MakePrefab(guardian.gameObject);
            return guardian;
        }

        // ---------------------------------------------------------------- exploding

        /// <summary>Damage of the exploding enemy's blast (a hazard's: ten times that to the enemies it catches).</summary>
        public const int ExplosionDamage = 2;

        /// <summary>The exploding enemy: small and quick, it runs at the player and bursts, its blast killing it too.</summary>
        internal static Combatant Exploding()
        {
            var enemy = Body<Combatant>("ENEMY_Exploding", new Vector2(18, 20), 6, 3, 5, "exploding_name");
            var blast = Blast("ExplodingBlast", new Vector2(80, 60), Vector2.zero, ExplosionDamage, Faction.Hazards, "Player", "Enemy");
            enemy.GetComponent<FSMOwner>().graph = ExplodingEnemyGraph.Create(blast.gameObject, enemy.Center.gameObject);
            Engine.MakePrefab(enemy.gameObject);
            return enemy;
        }

        // ---------------------------------------------------------------- floating

        /// <summary>Damage of the floating enemy's shot.</summary>
        public const int ShotDamage = 1;

        /// <summary>
        /// The floating enemy (tagged FloatingEnemy, as the fights' waves tell it apart): a flier that hovers, aims a
        /// ray with its gun and shoots; its shot steers towards the point it was aimed at, and a perfect block sends it
        /// back.
        /// </summary>
        internal static Combatant Floating()
        {
            var enemy = Body<Combatant>("ENEMY_Floater", new Vector2(20, 20), 6, 3, 5, "floating_name");
            enemy.gameObject.tag = "FloatingEnemy";
            Engine.SetField(enemy, "flying", true);
            var gun = new GameObject("Gun").transform;
            gun.SetParent(enemy.Center, false);
            var shot = Projectile<ProjectileHoming>("FloaterShot", ShotDamage, 0);
            shot.MoveSpeedMax = FloatingEnemyGraph.ShotSpeed;
            shot.MoveAcceleration = 200;
            shot.RotationSpeed = 2;
            shot.gameObject.AddComponent<ProjectileReflectableMod>();
            // Its faction keeps it off enemies until a reflection turns it the player's.
            Engine.SetField(shot.GetComponent<AreaOfEffect>(), "targetLayers", (LayerMask)LayerMask.GetMask("Player", "Enemy"));
            var ray = new GameObject("AimRay");
            ray.AddComponent<SpriteRenderer>();
            Engine.MakePrefab(ray);
            enemy.GetComponent<FSMOwner>().graph = FloatingEnemyGraph.Create(enemy, shot, ray, gun);
            Engine.MakePrefab(enemy.gameObject);
            return enemy;
        }

        /// <summary>
        /// A projectile: a small body on the Projectile layer that moves once activated (falling under the given
        /// gravity); with damage, its area hits the player once and takes the projectile away. Unspent, it goes after
        /// a while.
        /// </summary>
        internal static T Projectile<T>(string name, int damage, float gravity) where T : ProjectileBase
        {
            var go = new GameObject(name) { layer = LevelScene.Layer("Projectile") };
            var body = go.AddComponent<Rigidbody2D>();
            body.gravityScale = gravity;
            var circle = go.AddComponent<CircleCollider2D>();
            circle.isTrigger = true;
            circle.radius = 4;
            var autoDestroy = go.AddComponent<AutoDestroy>();
            autoDestroy.duration = new MinMaxRange(3, 3);
            if (damage > 0)
            {
                go.AddComponent<Hit>().damage = damage;
                var area = go.AddComponent<AreaOfEffect>();
                Engine.SetField(area, "targetLayers", (LayerMask)LayerMask.GetMask("Player"));
                Engine.SetField(area, "startDetectingAutomatically", true);
                area.OnAppliedHit.AddPersistentCall((System.Action)autoDestroy.ActivateImmediately);
            }
            var projectile = go.AddComponent<T>();
            Engine.MakePrefab(go);
            return projectile;
        }

        // ---------------------------------------------------------------- alchemist

        /// <summary>The potion falls under this much of the world's gravity.</summary>
        public const float PotionGravity = .5f;

        /// <summary>
        /// The alchemist: it lobs potions that summon one of the given enemies where they land, each summon fighting
        /// for it.
        /// </summary>
        internal static Combatant Alchemist(params Combatant[] summons)
        {
            var enemy = Body<Combatant>("ENEMY_Alchemist", new Vector2(20, 32), 8, 5, 10, "alchemist_name");
            var potion = Projectile<ProjectileSimple>("AlchemistPotion", 0, PotionGravity);
            var summon = potion.gameObject.AddComponent<SummonFromProjectile>();
            Engine.SetField(summon, "proj", potion);
            Engine.SetField(summon, "summonPrefabs", summons);
            Engine.GetField<UltEvents.UltEvent>(summon, "onTrigger").AddPersistentCall((System.Action)potion.GetComponent<AutoDestroy>().ActivateImmediately);
            enemy.GetComponent<FSMOwner>().graph = AlchemistGraph.Create(enemy, potion);
            Engine.MakePrefab(enemy.gameObject);
            return enemy;
        }

        // ---------------------------------------------------------------- tracker (boss)

        /// <summary>Damage of each of the tracker's moves.</summary>
        public const int TrackerHitDamage = 1;

        /// <summary>
        /// The tracker, a boss (AchievementManager names it by its prefab's name): it teleports about its arena and
        /// calls blasts, shockwaves, blades and wall spikes on the player, pulls the player in and summons the given
        /// enemy. Its vacuum's area, the pusher that pulls, the effect its blades come with and its cast animation (a
        /// blank clip) are its children.
        /// </summary>
        internal static Combatant Tracker(Combatant summon)
        {
            var boss = Body<Combatant>("ENEMY_EmpireTracker", new Vector2(24, 44), 8, 30, 30, "tracker_name");
            boss.isBoss = true;
            var parts = new TrackerGraph.Parts
            {
                wallMark = WallMark(),
                wallSpike = Blast("TrackerWallSpike", new Vector2(16, 60), new Vector2(0, 30), TrackerHitDamage, Faction.Enemy, 2, .3f, "Player").gameObject,
                blast = Blast("TrackerBlast", new Vector2(40, 40), Vector2.zero, TrackerHitDamage, Faction.Enemy, .7f, .4f, "Player").gameObject,
                blade = Blast("TrackerBlade", new Vector2(16, 40), Vector2.zero, TrackerHitDamage, Faction.Enemy, .6f, .1f, "Player").gameObject,
                beam = Beam(),
                shockwave = Shockwave(),
                teleportProjectile = Projectile<ProjectileSimple>("TrackerTeleportShot", 0, 0),
                summon = summon,
                dashFX = LevelScene.Effect(boss.transform, "DashFX"),
                castAnimation = LevelScene.Child<AdvancedAnimationEffect>(boss.transform, "CastAnimation"),
                castClip = new AnimationClip { name = "TrackerCast" },
            };
            parts.teleportProjectile.InitialSpeed = new MinMaxRange(200, 200);
            Engine.SetField(parts.teleportProjectile, "maxVelocity", 400f);

            var vacuum = new GameObject("VacuumArea") { layer = LevelScene.Layer("Trigger") };
            vacuum.transform.SetParent(boss.transform, false);
            var box = vacuum.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(300, 60);
            box.offset = new Vector2(0, 30);
            parts.vacuumArea = box;
            var pusher = LevelScene.Child<PushCharacterTowards>(boss.transform, "VacuumPusher");
            pusher.charMovements = new System.Collections.Generic.List<Zalvavia.Physics.CharacterMovement>();
            Engine.SetField(pusher, "maxDistance", 150f);
            Engine.SetField(pusher, "forceByDistance", AnimationCurve.Linear(0, 1, 1, .3f));
            Engine.SetField(pusher, "varyOverTime", true);
            Engine.SetField(pusher, "force", 8f);
            Engine.SetField(pusher, "duration", 1f);
            Engine.SetField(pusher, "forceOverTime", AnimationCurve.Linear(0, 1, 1, 1));
            parts.vacuumPusher = pusher;

            boss.GetComponent<FSMOwner>().graph = TrackerGraph.Create(boss, parts);
            Engine.MakePrefab(boss.gameObject);
            return boss;
        }

        /// <summary>The mark the tracker sets on its arena's wall as the fight begins (blank art).</summary>
        internal static GameObject WallMark()
        {
            var go = new GameObject("TrackerWallMark");
            go.AddComponent<SpriteRenderer>();
            Engine.MakePrefab(go);
            return go;
        }

        /// <summary>The beam a blast comes down with: a strike effect with its particles, gone soon after.</summary>
        internal static LightningStrikeEffect Beam()
        {
            var go = new GameObject("TrackerBeam");
            var beam = go.AddComponent<LightningStrikeEffect>();
            Engine.SetField(beam, "pfx", LevelScene.Child<ParticleSystem>(go.transform, "Particles"));
            Engine.SetField(beam, "playOnAwake", true);
            go.AddComponent<AutoDestroy>().duration = new MinMaxRange(.5f, .5f);
            Engine.MakePrefab(go);
            return beam;
        }

        /// <summary>A shockwave that runs along the floor until the floor ends or a wall stops it, hitting the player.</summary>
        internal static Transform Shockwave()
        {
            var go = new GameObject("TrackerShockwave");
            var body = go.AddComponent<Rigidbody2D>();
            body.bodyType = RigidbodyType2D.Kinematic;
            body.gravityScale = 0;
            var ailment = go.AddComponent<GroundAilment>();
            Engine.SetField(ailment, "velocity", 150f);
            var area = Area("Area", new Vector2(16, 16), new Vector2(0, 8), TrackerHitDamage, Faction.Enemy, "Player");
            area.transform.SetParent(go.transform, false);
            Engine.SetField(ailment, "childAreas", new[] { area });
            Engine.MakePrefab(go);
            return go.transform;
        }
    }
}
