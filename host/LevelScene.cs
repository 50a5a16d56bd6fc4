// The first level, built from code as its scene file would be: the LevelManager with its player, the ground and the
// walls, the camera rig, the HUD, the game state and in-game menu, the input objects, and one each of an enemy, a
// collectible, a money pickup, a checkpoint and a character to talk to. The game works in pixels: the player's box is
// 20x40 and stands on the floor's top at y = 0.
using Cinemachine;
using Combat;
using NodeCanvas.StateMachines;
using StandIn;
using UnityEngine;
using Zalvavia.Input;
using Zalvavia.Physics;

namespace Host
{
    public static class LevelScene
    {
        /// <summary>The level's floor runs from x = -400 to 1200, its top at y = 0; walls stand at both ends.</summary>
        public const float FloorLeft = -400, FloorRight = 1200, WallHeight = 400;

        public static readonly Vector2 CheckpointPosition = new Vector2(0, 0);
        public static readonly Vector2 EnemyPosition = new Vector2(600, 0);

        private static int Layer(string name) => LayerMask.NameToLayer(name);

        public static void Build()
        {
            Engine.Build(() =>
            {
                var levelManager = new GameObject("LevelManager").AddComponent<LevelManager>();
                Engine.SetField(levelManager, "layerDamageable", (LayerMask)LayerMask.GetMask("Player", "Enemy", "Damageable"));
                Engine.SetField(levelManager, "ground", (LayerMask)LayerMask.GetMask("Default", "FG"));
                Engine.SetField(levelManager, "wallHit", MakeHit("WallHit", levelManager.transform, 1));
                Engine.SetField(levelManager, "poisonHit", MakeHit("PoisonHit", levelManager.transform, 1));

                InputSetup.BuildInputProvider();
                InputSetup.BuildEventSystem();
                new GameObject("GameplayInputHandler").AddComponent<GameplayInputHandler>();
                new GameObject("GameStateManager").AddComponent<GameStateManager>();
                new GameObject("ArtifactInventory").AddComponent<ArtifactInventory>();
                new GameObject("SkillTree").AddComponent<SkillTree>();
                BuildInventory();
                BuildIngameMenu();

                BuildGeometry();
                BuildCheckpoint(CheckpointPosition);
                var player = BuildPlayer(new Vector2(-200, 0));
                Engine.SetField(levelManager, "player", player);
                Engine.SetField(levelManager, "vCam", BuildCamera(player));

                var enemyPrefab = EnemyPrefab();
                Engine.SetField(levelManager, "enemyPrefabs", new[] { enemyPrefab });
                Object.Instantiate(enemyPrefab, EnemyPosition, Quaternion.identity).name = enemyPrefab.name;
                BuildCollectible(new Vector2(300, 0));
                BuildMoney(new Vector2(150, 0), 10);
                BuildTalker(new Vector2(-120, 0));
            });
        }

        // ---------------------------------------------------------------- level

        private static void BuildGeometry()
        {
            float width = FloorRight - FloorLeft;
            Block("Floor", new Vector2(FloorLeft + width / 2, -20), new Vector2(width, 40));
            Block("WallLeft", new Vector2(FloorLeft - 20, WallHeight / 2), new Vector2(40, WallHeight));
            Block("WallRight", new Vector2(FloorRight + 20, WallHeight / 2), new Vector2(40, WallHeight));
        }

        private static void Block(string name, Vector2 center, Vector2 size)
        {
            var go = new GameObject(name) { layer = Layer("Default") };
            go.transform.position = center;
            go.AddComponent<BoxCollider2D>().size = size;
        }

        /// <summary>
        /// A trigger on the Trigger layer that reacts to the player, its enter and exit events calling the given
        /// methods as the scene's persistent calls do.
        /// </summary>
        private static Trigger PlayerTrigger(Transform parent, Vector2 size, System.Action onEnter, System.Action onExit)
        {
            var go = new GameObject("Trigger") { layer = Layer("Trigger") };
            go.transform.SetParent(parent, false);
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = size;
            box.offset = new Vector2(0, size.y / 2);
            var trigger = go.AddComponent<Trigger>();
            if (onEnter != null) trigger.onEveryEnter.AddPersistentCall(onEnter);
            if (onExit != null) trigger.onEveryExit.AddPersistentCall(onExit);
            return trigger;
        }

        private static void BuildCheckpoint(Vector2 position)
        {
            var go = new GameObject("Checkpoint");
            go.transform.position = position;
            var checkpoint = go.AddComponent<Checkpoint>();
            var trigger = PlayerTrigger(go.transform, new Vector2(60, 60), checkpoint.OnPlayerEntered, checkpoint.OnPlayerExited);
            Engine.SetField(checkpoint, "activeInteractTrigger", trigger.GetComponent<Collider2D>());
        }

        // ---------------------------------------------------------------- player

        private static Fjor BuildPlayer(Vector2 position)
        {
            var go = new GameObject("Player") { tag = "Player", layer = Layer("Player") };
            go.transform.position = position;
            var center = new GameObject("Center").transform;
            center.SetParent(go.transform, false);
            center.localPosition = new Vector3(0, 20, 0);

            AddCharacterBody(go, new Vector2(20, 40), isPlayer: true);
            go.AddComponent<Health>();
            go.AddComponent<Rage>();
            go.AddComponent<Fury>();
            go.AddComponent<Poise>();
            go.AddComponent<Ward>();
            go.AddComponent<WallClingDetector>();
            var fsmOwner = go.AddComponent<FSMOwner>();
            var axes = InputSetup.Axes;
            fsmOwner.graph = PlayerGraph.Create(axes["horizontal"], axes["vertical"], axes["jump"]);

            var fjor = go.AddComponent<Fjor>();
            Engine.SetField(fjor, "center", center);
            Engine.SetField(fjor, "faction", Faction.Player);
            Engine.SetField(fjor, "speed", (float)PlayerGraph.RunSpeed);
            Engine.SetField(fjor, "damageables", (LayerMask)LayerMask.GetMask("Enemy", "Damageable"));
            Engine.SetField(fjor, "blockingHit", MakeHit("BlockingHit", go.transform, 1));
            Engine.SetField(fjor, "parryHit", MakeHit("ParryHit", go.transform, 1));
            Engine.SetField(fjor, "dmgTaken1Sound", Child<Audio.AudioEffect>(go.transform, "DamageTakenSound"));
            Engine.SetField(fjor, "dmgTaken2Sound", Child<Audio.AudioEffect>(go.transform, "HeavyDamageTakenSound"));
            Engine.SetField(fjor, "_screenShakeOnHitLow", Child<ScreenShakeEffect>(go.transform, "ScreenShakeLow"));
            Engine.SetField(fjor, "_screenShakeOnHitMedium", Child<ScreenShakeEffect>(go.transform, "ScreenShakeMedium"));
            return fjor;
        }

        /// <summary>
        /// What every character of the level has: its box on the character's feet, the movement that collides with
        /// the ground, the animator the movement runs beside, and the facing.
        /// </summary>
        private static CharacterMovementCustom AddCharacterBody(GameObject go, Vector2 size, bool isPlayer)
        {
            var box = go.AddComponent<BoxCollider2D>();
            box.size = size;
            box.offset = new Vector2(0, size.y / 2);
            var body = go.AddComponent<Rigidbody2D>();
            body.bodyType = RigidbodyType2D.Kinematic;
            body.gravityScale = 0;
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<Animator>();
            go.AddComponent<SimpleAnimation>();
            go.AddComponent<Flippable>();
            var movement = go.AddComponent<CharacterMovementCustom>();
            Engine.SetField(movement, "isPlayer", isPlayer);
            return movement;
        }

        private static Hit MakeHit(string name, Transform parent, int damage)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            var hit = go.AddComponent<Hit>();
            hit.damage = damage;
            return hit;
        }

        // ---------------------------------------------------------------- enemy

        /// <summary>
        /// The walking enemy as a prefab: the scene holds a copy of it, and LevelManager lists it by name for
        /// the code that spawns enemies.
        /// </summary>
        private static Combatant EnemyPrefab()
        {
            var go = new GameObject("ENEMY_Walker") { layer = Layer("Enemy") };
            var center = new GameObject("Center").transform;
            center.SetParent(go.transform, false);
            center.localPosition = new Vector3(0, 15, 0);
            AddCharacterBody(go, new Vector2(24, 30), isPlayer: false);
            go.AddComponent<Health>().SetMaxAndCurrentValue(6);
            go.AddComponent<Poise>().SetMaxAndCurrentValue(5);
            var fsmOwner = go.AddComponent<FSMOwner>();
            fsmOwner.graph = EnemyPatrolGraph.Create(StrikePrefab(), center.gameObject);
            var enemy = go.AddComponent<Combatant>();
            Engine.SetField(enemy, "center", center);
            Engine.SetField(enemy, "moneyDrop", 5);
            Engine.MakePrefab(go);
            return enemy;
        }

        /// <summary>The enemy's strike: an area in front of it that hits the player once when it begins.</summary>
        private static AreaOfEffect StrikePrefab()
        {
            var go = new GameObject("EnemyStrike") { layer = Layer("Trigger") };
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(40, 30);
            box.offset = new Vector2(20, 15);
            var hit = go.AddComponent<Hit>();
            hit.damage = 1;
            var area = go.AddComponent<AreaOfEffect>();
            Engine.SetField(area, "targetLayers", (LayerMask)LayerMask.GetMask("Player"));
            go.AddComponent<AutoDestroy>();
            Engine.MakePrefab(go);
            return area;
        }

        // ---------------------------------------------------------------- pickups and characters

        private static void BuildCollectible(Vector2 position)
        {
            var go = new GameObject("LifeShard");
            go.transform.position = position;
            var collectible = go.AddComponent<CollectibleMaxHP>();
            var trigger = PlayerTrigger(go.transform, new Vector2(20, 20), null, null);
            trigger.onFirstEnter.AddPersistentCall((System.Action)collectible.Collect);
        }

        private static void BuildMoney(Vector2 position, int amount)
        {
            var go = new GameObject("Money");
            go.transform.position = position;
            var body = go.AddComponent<Rigidbody2D>();
            body.bodyType = RigidbodyType2D.Kinematic;
            var money = go.AddComponent<MoneyCollectible>();
            Engine.SetField(money, "amount", amount);
            var trigger = PlayerTrigger(go.transform, new Vector2(16, 16), money.Collect, null);
            trigger.gameObject.SetActive(false);
            Engine.SetField(money, "collectTrigger", trigger.gameObject);
        }

        private static void BuildTalker(Vector2 position)
        {
            var go = new GameObject("Villager");
            go.transform.position = position;
            var talker = go.AddComponent<InteractableWithDialogue>();
            var trigger = PlayerTrigger(go.transform, new Vector2(50, 40), talker.OnPlayerEntered, talker.OnPlayerExited);
            Engine.SetField(talker, "interactionTrigger", trigger.gameObject);
            Engine.SetField(talker, "setCam", false);
        }

        // ---------------------------------------------------------------- camera

        private static CinemachineVirtualCamera BuildCamera(Fjor player)
        {
            var proxy = new GameObject("CameraFollowProxy").AddComponent<CameraFollowProxy>();
            proxy.transform.position = player.transform.position;

            var vcamGo = new GameObject("VirtualCamera");
            var vcam = vcamGo.AddComponent<CinemachineVirtualCamera>();
            vcamGo.AddComponent<CinemachineFramingTransposer>();
            vcam.Follow = proxy.transform;

            var cameraGo = new GameObject("Main Camera") { tag = "MainCamera" };
            cameraGo.AddComponent<Camera>();
            cameraGo.AddComponent<CinemachineBrain>();
            return vcam;
        }

        // ---------------------------------------------------------------- menus

        private static void BuildInventory()
        {
            var go = new GameObject("Inventory");
            var inventory = go.AddComponent<Inventory>();
            Engine.SetField(inventory, "maxHpAddedFX", Effect(go.transform, "MaxHPAddedFX"));
            Engine.SetField(inventory, "maxManaAddedFX", Effect(go.transform, "MaxManaAddedFX"));
        }

        private static GenericEffect Effect(Transform parent, string name) => Child<GenericEffect>(parent, name);

        private static T Child<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        private static void BuildIngameMenu()
        {
            var go = new GameObject("IngameMenu");
            go.AddComponent<CanvasGroup>();
            var menu = go.AddComponent<IngameMenuManager>();
            var abandon = new GameObject("AbandonButton");
            abandon.transform.SetParent(go.transform, false);
            abandon.SetActive(false);
            menu.abandonButton = abandon;
        }
    }
}
