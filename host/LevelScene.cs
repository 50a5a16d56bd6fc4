// The first level, built from code as its scene file would be: the LevelManager with its player, the ground and the
// walls, the camera rig, the HUD (health pips, mana bar, fury meter, money counter, hints, the dialogue box, the
// interaction prompt and the checkpoint menu), the game state and the in-game (pause) menu, the timer that loads the
// level again after the player's death, the input objects, and one each of an enemy, a collectible, a money pickup, a
// checkpoint and a character to talk to. The player carries its weapon's hit area, its dash stat and the Interactor;
// the DropSpawner holds the coins a defeated enemy drops. The game works in pixels: the player's box is 14x40 (narrow enough for
// WallClingDetector's 10 px reach from its centre) and stands on the floor's top at y = 0. The level's words come from
// the "Level" string table (src/Data/Strings/Level.*.json), the pause menu's from the "UI" table. What every level
// holds (BuildCore) is shared with the second level (SecondLevel.cs); the rest is the first level's own.
using System.Collections.Generic;
using Audio;
using Cinemachine;
using Combat;
using NodeCanvas.StateMachines;
using StandIn;
using TMPro;
using UltEvents;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using Zalvavia.Input;
using Zalvavia.Physics;
using Zalvavia.UI;

namespace Host
{
    public static class LevelScene
    {
        /// <summary>The level's floor runs from x = -400 to 8600, its top at y = 0; walls stand at both ends.</summary>
        public const float FloorLeft = -400, FloorRight = 8600, WallHeight = 400;

        public static readonly Vector2 CheckpointPosition = new Vector2(0, 0);
        public static readonly Vector2 EnemyPosition = new Vector2(560, 0);

        /// <summary>
        /// The player's jump force as the scene sets it (under the code's default gravity): a held jump clears about
        /// 60 px, a tapped one about 35.
        /// </summary>
        public const float JumpForce = 180;

        /// <summary>Seconds from the player's death until the level loads again at the latest checkpoint.</summary>
        public const float DeathReloadDelay = 2;

        /// <summary>The string table of the level's words (src/Data/Strings/Level.*.json).</summary>
        public const string Table = "Level";

        /// <summary>What the villager says, one string table entry a line.</summary>
        public static readonly string[] VillagerLines = { "villager_line_1", "villager_line_2" };

        internal static int Layer(string name) => LayerMask.NameToLayer(name);

        internal static LocalizedString Words(string entry) => new LocalizedString(Table, entry);

        public static void Build()
        {
            StringTables.Load();
            Engine.Build(() =>
            {
                var (levelManager, player, ingameMenu, enemyPrefab) = BuildCore(new Vector2(-200, 0));
                BuildGeometry();
                BuildCheckpoint(CheckpointPosition);
                Object.Instantiate(enemyPrefab, EnemyPosition, Quaternion.identity).name = enemyPrefab.name;
                BuildCollectible(new Vector2(300, 0));
                BuildPlacedMoney(new Vector2(150, 0), 10);
                BuildTalker(new Vector2(-120, 0));
                PlacesPart.Build();
                MasteryPart.Build();
                CameraPart.Build();
                CountersPart.BuildDummy();
                TrialsPart.Build();
                CinematicsPart.Build();
                PropsPart.Build();
                MechanicsPart.Build();
                RunesPart.Build();
                TutorialsPart.Build();
                ShopPart.Build();
                EffectsPart.Build();
                EnemiesPart.Build();
                EnemyExtrasPart.Build();
                LevelExtrasPart.Build();
            });
        }

        /// <summary>
        /// What every level holds: the LevelManager with the scene collection, the managers and the input objects,
        /// the in-game menu with its map, the player, the camera rig, the HUD with the area title, the skill tree with
        /// the spells, the player's runes, the mastery, skill and rune menus that the checkpoint menu opens, the enemy
        /// prefab, the drop spawner, the AchievementManager, the InputIcons that the menus' key views draw from, the
        /// weapon view, the counters and rumble, the HUD's helpers, the tutorial presenter, the hints, the camera rig's
        /// parts and the player's effects. The level's own ground and content are built beside it.
        /// </summary>
        internal static (LevelManager, Fjor, UIMenu, Combatant) BuildCore(Vector2 playerPosition)
        {
            var levelManager = new GameObject("LevelManager").AddComponent<LevelManager>();
            Engine.SetField(levelManager, "layerDamageable", (LayerMask)LayerMask.GetMask("Player", "Enemy", "Damageable"));
            Engine.SetField(levelManager, "ground", (LayerMask)LayerMask.GetMask("Default", "FG"));
            Engine.SetField(levelManager, "wallHit", MakeHit("WallHit", levelManager.transform, 1));
            Engine.SetField(levelManager, "poisonHit", MakeHit("PoisonHit", levelManager.transform, 1));
            Engine.SetField(levelManager, "sceneCollection", PlacesPart.Collection());

            InputSetup.BuildInputProvider();
            InputSetup.BuildEventSystem();
            new GameObject("GameplayInputHandler").AddComponent<GameplayInputHandler>();
            new GameObject("GameStateManager").AddComponent<GameStateManager>();
            new GameObject("ArtifactInventory").AddComponent<ArtifactInventory>();
            new GameObject("SkillTree").AddComponent<SkillTree>();
            BuildAudioManager();
            BuildItemDatabase();
            BuildInventory();
            var ingameMenu = BuildIngameMenu();

            var player = BuildPlayer(playerPosition);
            BuildDeathReload(player, ingameMenu);
            Engine.SetField(levelManager, "player", player);
            Engine.SetField(levelManager, "vCam", BuildCamera(player));
            BuildHud();
            Transform hud = GameObject.Find("HUD").transform;
            PlacesPart.BuildAreaTitle(hud);
            SkillTreePart.Build();
            SkillMenuPart.Build(player);
            MasteryPart.BuildMasteryMenu(hud);
            RunesPart.BuildPlayerRunes();

            var enemyPrefab = EnemyPrefab();
            Engine.SetField(levelManager, "enemyPrefabs", new[] { enemyPrefab });
            BuildDropSpawner();
            AchievementsPart.Build();
            TutorialsPart.BuildInputIcons();
            MasteryPart.BuildWeaponView(hud);
            CountersPart.Build();
            UIHelpersPart.BuildHud(player);
            TutorialsPart.BuildPresenter(hud);
            HintsPart.Build(hud, player);
            CameraPart.BuildRig();
            EffectsPart.BuildPlayerEffects(player);
            return (levelManager, player, ingameMenu, enemyPrefab);
        }

        // ---------------------------------------------------------------- level

        internal static void BuildGeometry()
        {
            float width = FloorRight - FloorLeft;
            Block("Floor", new Vector2(FloorLeft + width / 2, -20), new Vector2(width, 40));
            Block("WallLeft", new Vector2(FloorLeft - 20, WallHeight / 2), new Vector2(40, WallHeight));
            Block("WallRight", new Vector2(FloorRight + 20, WallHeight / 2), new Vector2(40, WallHeight));
        }

        internal static void Block(string name, Vector2 center, Vector2 size)
        {
            var go = new GameObject(name) { layer = Layer("Default") };
            go.transform.position = center;
            go.AddComponent<BoxCollider2D>().size = size;
        }

        /// <summary>
        /// A trigger on the Trigger layer that reacts to the player, its enter and exit events calling the given
        /// methods as the scene's persistent calls do.
        /// </summary>
        internal static Trigger PlayerTrigger(Transform parent, Vector2 size, System.Action onEnter, System.Action onExit)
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

        /// <summary>
        /// What keeps an object's use in the profile (a world flag named after the scene and the object, so the object's
        /// name must be its own in the scene): an object used before loads as used. Its calls take constant arguments,
        /// which the UltEvents stand-in's persistent calls don't, so they are added as the events' dynamic calls.
        /// </summary>
        internal static SavableState Savable(GameObject go, System.Action onLoadedAsUsed)
        {
            var state = go.AddComponent<SavableState>();
            Engine.SetField(state, "useProfileStringID", true);
            Engine.SetField(state, "useNameAsStringID", true);
            Engine.SetField(state, "appendSceneName", true);
            Engine.GetField<UltEvent>(state, "onLoaded1").DynamicCalls += onLoadedAsUsed;
            return state;
        }

        /// <summary>A one-time pickup: the first touch of its trigger marks it used, and once used it loads gone.</summary>
        internal static void SavedPickup(GameObject go, Trigger trigger)
        {
            var state = Savable(go, () => go.SetActive(false));
            trigger.onFirstEnter.DynamicCalls += _ => state.SetAndSaveState(1);
        }

        internal static void BuildCheckpoint(Vector2 position)
        {
            var go = new GameObject("Checkpoint");
            go.transform.position = position;
            var checkpoint = go.AddComponent<Checkpoint>();
            var trigger = PlayerTrigger(go.transform, new Vector2(60, 60), checkpoint.OnPlayerEntered, checkpoint.OnPlayerExited);
            Engine.SetField(checkpoint, "activeInteractTrigger", trigger.GetComponent<Collider2D>());
            Engine.SetField(checkpoint, "promptText", Words("checkpoint_prompt"));
        }

        // ---------------------------------------------------------------- player

        internal static Fjor BuildPlayer(Vector2 position)
        {
            var go = new GameObject("Player") { tag = "Player", layer = Layer("Player") };
            go.transform.position = position;
            var center = new GameObject("Center").transform;
            center.SetParent(go.transform, false);
            center.localPosition = new Vector3(0, 20, 0);

            AddCharacterBody(go, new Vector2(14, 40), isPlayer: true);
            go.AddComponent<Health>();
            go.AddComponent<Rage>();
            BuildFury(go);
            go.AddComponent<Poise>();
            go.AddComponent<Ward>();
            go.AddComponent<WallClingDetector>();
            Engine.SetField(go.AddComponent<PlayerDashStat>(), "maxValue", 1);
            // The player's graph checks IsInteractableInRange on it, so that the block key interacts when something
            // is in range and blocks otherwise.
            go.AddComponent<Interactor>();
            var fsmOwner = go.AddComponent<FSMOwner>();

            var actor = go.AddComponent<DialogueActor>();
            Engine.SetField(actor, "displayName", Words("player_name"));
            Engine.SetField(actor, "typingSound", Child<AudioEffect>(go.transform, "TypingSound"));

            var fjor = go.AddComponent<Fjor>();
            Engine.SetField(fjor, "jumpForce", JumpForce);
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

            var axes = InputSetup.Axes;
            fsmOwner.graph = PlayerGraph.Create(axes["horizontal"], axes["vertical"], axes["jump"],
                axes["primaryAttack"], axes["block"], axes["dash"], BuildWeapon(fjor));
            return fjor;
        }

        /// <summary>Damage of one swing of the player's weapon.</summary>
        public const int SwingDamage = 2;

        /// <summary>
        /// The weapon: the swing's hit area in front of the player (Player/Attacks/Slash, its dealer the player as
        /// AreaOfEffect finds it two levels up), and the swing effect whose play and stop turn the area on and off.
        /// </summary>
        internal static GenericEffect BuildWeapon(Fjor player)
        {
            var attacks = new GameObject("Attacks").transform;
            attacks.SetParent(player.transform, false);
            var slash = new GameObject("Slash") { layer = Layer("Trigger") };
            slash.transform.SetParent(attacks, false);
            var box = slash.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(40, 36);
            box.offset = new Vector2(24, 18);
            var hit = slash.AddComponent<Hit>();
            hit.damage = SwingDamage;
            hit.knockback = new Vector2(60, 40);
            var area = slash.AddComponent<AreaOfEffect>();
            Engine.SetField(area, "targetLayers", (LayerMask)LayerMask.GetMask("Enemy", "Damageable"));
            Engine.SetField(area, "faction", Faction.Player);
            Engine.SetField(area, "hitDealer", (Combatant)player);

            var swing = Effect(attacks, "SwingFX");
            swing.onPlay.AddPersistentCall((System.Action)area.BeginOverlapDetection);
            swing.onStop.AddPersistentCall((System.Action)area.EndOverlapDetection);
            return swing;
        }

        /// <summary>
        /// The fury meter: it fills from hits dealt and taken up to its max, drains once a combo drops, and runs fury
        /// mode with the effects the profile has chosen.
        /// </summary>
        internal static void BuildFury(GameObject player)
        {
            var fury = player.AddComponent<Fury>();
            Engine.SetField(fury, "maxValue", 1000);
            Engine.SetField(fury, "startWithFull", false);
            Engine.SetField(fury, "comboEffectiveCap", 20f);
            Engine.SetField(fury, "comboMultiplierCurve", AnimationCurve.Linear(0, 1, 1, 2));
            Engine.SetField(fury, "drain", new StatChangeOverTimeSettings(true, -25, .1f));
            Engine.SetField(fury, "furyModeManaRegen", new StatChangeOverTimeSettings(true, 10, .1f));
            Engine.SetField(fury, "furyModeWardRegen", new StatChangeOverTimeSettings(true, 1, 2f));
        }

        /// <summary>
        /// What every character of the level has: its box on the character's feet, the movement that collides with
        /// the ground, the animator the movement runs beside, and the facing.
        /// </summary>
        internal static CharacterMovementCustom AddCharacterBody(GameObject go, Vector2 size, bool isPlayer)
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

        internal static Hit MakeHit(string name, Transform parent, int damage)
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
        internal static Combatant EnemyPrefab()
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
        internal static AreaOfEffect StrikePrefab()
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

        internal static void BuildCollectible(Vector2 position)
        {
            var go = new GameObject("LifeShard");
            go.transform.position = position;
            var collectible = go.AddComponent<CollectibleMaxHP>();
            Engine.SetField(collectible, "displayName", Words("item_life_shard"));
            Engine.SetField(collectible, "description", Words("item_life_shard_description"));
            Engine.SetField(collectible, "type", RewardKind.MaxHP);
            var trigger = PlayerTrigger(go.transform, new Vector2(20, 20), null, null);
            trigger.onFirstEnter.AddPersistentCall((System.Action)collectible.Collect);
            SavedPickup(go, trigger);
        }

        /// <summary>
        /// A coin the level places (not one the drop spawner spawns): named after its x, as its saved state is, it
        /// loads gone once collected.
        /// </summary>
        internal static GameObject BuildPlacedMoney(Vector2 position, int amount)
        {
            var go = BuildMoney(position, amount);
            go.name = "Money_" + position.x;
            var state = Savable(go, () => go.SetActive(false));
            Engine.GetField<UltEvent>(go.GetComponent<MoneyCollectible>(), "onCollect").DynamicCalls += () => state.SetAndSaveState(1);
            return go;
        }

        /// <summary>The generic entries of the item kinds that a pickup names in its hint.</summary>
        internal static void BuildItemDatabase()
        {
            var database = new GameObject("ItemDatabase").AddComponent<ItemDatabase>();
            Engine.SetField(database, "items", new List<ItemData>
            {
                new ItemData(RewardKind.MaxHP, null, Words("item_life_shard"), Words("item_life_shard_description"), null),
                new ItemData(RewardKind.MaxMana, null, Words("item_mana_shard"), Words("item_mana_shard_description"), null),
                new ItemData(RewardKind.Money, null, Words("item_money"), Words("item_money_description"), null),
            });
        }

        /// <summary>
        /// What spawns the money a defeated enemy drops: coins of 1, 5 and 15 as prefabs, dynamic bodies that the
        /// spawner throws, each with the solid collider the coin turns off as it flies (on a layer the characters' rays
        /// pass) and a magnet trigger reaching 80 around it that flies the coin to the player (with the homing that
        /// MechanicsPart.BuildHazardCoins gives it).
        /// </summary>
        internal static void BuildDropSpawner()
        {
            var spawner = new GameObject("DropSpawner").AddComponent<DropSpawner>();
            Engine.SetField(spawner, "spawnSound", Child<AudioEffect>(spawner.transform, "SpawnSound"));
            foreach (int amount in new[] { 1, 5, 15 })
            {
                var coin = BuildMoney(Vector2.zero, amount);
                coin.name = "Money" + amount;
                coin.layer = Layer("Ignore Raycast");
                coin.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
                var money = coin.GetComponent<MoneyCollectible>();
                var solid = coin.AddComponent<CircleCollider2D>();
                solid.radius = 4;
                Engine.SetField(money, "col", solid);
                var magnet = PlayerTrigger(coin.transform, new Vector2(160, 160), money.Magnet, null);
                magnet.transform.localPosition = new Vector2(0, -80);
                magnet.gameObject.SetActive(false);
                Engine.SetField(money, "magnetTrigger", magnet.gameObject);
                Engine.MakePrefab(coin);
                Engine.SetField(spawner, "money" + amount, coin.GetComponent<Rigidbody2D>());
            }
        }

        internal static GameObject BuildMoney(Vector2 position, int amount)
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
            return go;
        }

        internal static void BuildTalker(Vector2 position)
        {
            var go = new GameObject("Villager");
            go.transform.position = position;
            var actor = go.AddComponent<DialogueActor>();
            Engine.SetField(actor, "displayName", Words("villager_name"));
            Engine.SetField(actor, "typingSound", Child<AudioEffect>(go.transform, "TypingSound"));
            var inputHandler = go.AddComponent<ScenarioInputHandler>();
            var talker = go.AddComponent<InteractableWithDialogue>();
            var trigger = PlayerTrigger(go.transform, new Vector2(50, 40), talker.OnPlayerEntered, talker.OnPlayerExited);
            Engine.SetField(talker, "interactionTrigger", trigger.gameObject);
            Engine.SetField(talker, "setCam", false);
            Engine.SetField(talker, "promptText", Words("villager_prompt"));

            var dialogue = Child<Dialogue>(go.transform, "Dialogue");
            var statements = new List<DialogueStatement>();
            foreach (string line in VillagerLines)
            {
                statements.Add(new DialogueStatement { text = Words(line), onStatementShown = new UltEvent() });
            }
            Engine.SetField(dialogue, "dialogueStatements", statements);
            Engine.SetField(dialogue, "inputHandler", inputHandler);
            Engine.SetField(dialogue, "forcePlayerFaceTowards", true);
            Engine.SetField(talker, "dialogueToStartOnInteract", dialogue);
        }

        // ---------------------------------------------------------------- camera

        internal static CinemachineVirtualCamera BuildCamera(Fjor player)
        {
            var proxy = new GameObject("CameraFollowProxy").AddComponent<CameraFollowProxy>();
            proxy.transform.position = player.transform.position;

            var vcamGo = new GameObject("VirtualCamera");
            var vcam = vcamGo.AddComponent<CinemachineVirtualCamera>();
            vcamGo.AddComponent<CinemachineFramingTransposer>();
            vcam.Follow = proxy.transform;
            // The view is the HUD's 480 x 270 px.
            vcam.m_Lens.OrthographicSize = 135f;

            var cameraGo = new GameObject("Main Camera") { tag = "MainCamera" };
            cameraGo.AddComponent<Camera>();
            cameraGo.AddComponent<CinemachineBrain>();
            BuildScreenEffects(cameraGo.transform);
            return vcam;
        }

        /// <summary>
        /// The screen effects under the camera: the post-process volume (vignette, exposure) and the effect volumes
        /// that damage, poison, low life and death blend in, the cross-fade and overlay images, the pillar-box bars.
        /// </summary>
        internal static void BuildScreenEffects(Transform camera)
        {
            var go = new GameObject("ScreenUtility");
            go.transform.SetParent(camera, false);
            var screen = go.AddComponent<ScreenUtility>();
            var postProcess = Child<UnityEngine.Rendering.Volume>(go.transform, "PostProcess");
            var effects = postProcess.profile.components;
            effects.Add(ScriptableObject.CreateInstance<UnityEngine.Rendering.Universal.Vignette>());
            effects.Add(ScriptableObject.CreateInstance<UnityEngine.Rendering.Universal.ColorAdjustments>());
            Engine.SetField(screen, "postProcess", postProcess);
            foreach (string volume in new[] { "damageTakenEffects", "poisonFX", "lowlifeEffects", "deathFX" })
            {
                Engine.SetField(screen, volume, Child<UnityEngine.Rendering.Volume>(go.transform, volume));
            }
            Engine.SetField(screen, "damageTakenEffectsCurve", AnimationCurve.EaseInOut(0, 1, 1, 0));
            Engine.SetField(screen, "crossfadeImage", Child<Image>(go.transform, "Crossfade"));
            Engine.SetField(screen, "customOverlayImage", Child<Image>(go.transform, "CustomOverlay"));
            Engine.SetField(screen, "pillarBoxTop", Rect("PillarBoxTop", go.transform, Vector2.zero, new Vector2(480f, 40f)));
            Engine.SetField(screen, "pillarBoxBot", Rect("PillarBoxBottom", go.transform, Vector2.zero, new Vector2(480f, 40f)));
            Engine.SetField(screen, "furyFX", Child<SpriteRenderer>(go.transform, "FuryFX"));
        }

        // ---------------------------------------------------------------- HUD

        /// <summary>
        /// The HUD canvas: health pips and mana bar at the top left, the fury meter under them, the money counter at
        /// the top right, the hint at the bottom, the dialogue box, the interaction prompt and the checkpoint menu.
        /// </summary>
        internal static void BuildHud()
        {
            var canvas = new GameObject("HUD", typeof(RectTransform), typeof(Canvas), typeof(CanvasUtility));
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(480f, 270f);
            Transform hud = canvas.transform;
            TitleScene.BuildSelectionUI(hud);

            var hpBar = Rect("PlayerHPBar", hud, new Vector2(-200f, 120f), new Vector2(120f, 12f)).gameObject.AddComponent<PlayerHPBar>();
            Engine.SetField(hpBar, "healthPointPrefab", HealthPointPrefab("HealthPoint"));
            Engine.SetField(hpBar, "wardPointPrefab", HealthPointPrefab("WardPoint"));
            BuildManaBar(hud);
            BuildFuryUI(hud);
            BuildMoneyDisplay(hud);
            BuildHintPresenter(hud);
            BuildDialogueMenu(hud);
            BuildInteractionPrompt(hud);
            BuildCheckpointMenu(hud);
        }

        /// <summary>A health (or ward) pip prefab: its image with the base animation, and the glow, heal and damage overlays.</summary>
        internal static PlayerHealthPointUI HealthPointPrefab(string name)
        {
            var rect = Rect(name, null, Vector2.zero, new Vector2(10f, 10f));
            var point = rect.gameObject.AddComponent<PlayerHealthPointUI>();
            Engine.SetField(point, "img", rect.gameObject.AddComponent<Image>());
            Engine.SetField(point, "baseAnim", rect.gameObject.AddComponent<MinimalAnimation>());
            Engine.SetField(point, "glowImg", Graphic<Image>("Glow", rect, Vector2.zero, new Vector2(14f, 14f)));
            var heal = Graphic<Image>("Heal", rect, Vector2.zero, new Vector2(10f, 10f));
            var damage = Graphic<Image>("Damage", rect, Vector2.zero, new Vector2(10f, 10f));
            heal.gameObject.SetActive(false);
            damage.gameObject.SetActive(false);
            Engine.SetField(point, "healImg", heal);
            Engine.SetField(point, "dmgImg", damage);
            Engine.MakePrefab(rect.gameObject);
            return point;
        }

        /// <summary>The mana bar: the fill over its background, the section pieces it copies per mana orb, the ready effects.</summary>
        internal static void BuildManaBar(Transform hud)
        {
            var root = Rect("PlayerManaBar", hud, new Vector2(-200f, 104f), new Vector2(120f, 8f));
            var bar = root.gameObject.AddComponent<PlayerManaBar>();
            Engine.SetField(bar, "fillBackground", Rect("FillBackground", root, Vector2.zero, new Vector2(100f, 8f)));
            Engine.SetField(bar, "barFill", Graphic<Image>("Fill", root, Vector2.zero, new Vector2(100f, 8f)));
            Engine.SetField(bar, "barGlow", Rect("Glow", root, Vector2.zero, new Vector2(20f, 8f)));
            Engine.SetField(bar, "midSection", Rect("MidSection", root, new Vector2(0f, 0f), new Vector2(10f, 8f)));
            Engine.SetField(bar, "endSection", Rect("EndSection", root, new Vector2(100f, 0f), new Vector2(4f, 8f)));
            Engine.SetField(bar, "cooldownGroup", Rect("Cooldowns", root, new Vector2(110f, 0f), new Vector2(40f, 8f)));
            var separator = Rect("Separator", root, new Vector2(100f, 0f), new Vector2(3f, 8f)).gameObject;
            separator.SetActive(false);
            Engine.SetField(bar, "baseMaxManaSeparators", new List<GameObject> { separator });
            Engine.SetField(bar, "manaFullParticles", Child<ParticleSystem>(root, "ManaFullParticles"));
            Engine.SetField(bar, "outOfManaFX", Effect(root, "OutOfManaFX"));
            Engine.SetField(bar, "activeWhenReady", new[] { Rect("ReadyGlow", root, Vector2.zero, new Vector2(120f, 12f)).gameObject });
        }

        /// <summary>The fury meter and the combo counter beside it ("x" and the count).</summary>
        internal static void BuildFuryUI(Transform hud)
        {
            var root = Rect("PlayerFuryUI", hud, new Vector2(-200f, 90f), new Vector2(60f, 8f));
            var fury = root.gameObject.AddComponent<PlayerFuryUI>();
            var meter = Rect("Fury", root, Vector2.zero, new Vector2(60f, 8f));
            Engine.SetField(fury, "canvasGroupFury", meter.gameObject.AddComponent<CanvasGroup>());
            Engine.SetField(fury, "barFill", Graphic<Image>("Fill", meter, Vector2.zero, new Vector2(50f, 6f)));
            Engine.SetField(fury, "mask", Graphic<Image>("Mask", meter, Vector2.zero, new Vector2(50f, 6f)));
            Engine.SetField(fury, "barFullParticles", Child<ParticleSystem>(meter, "BarFullParticles"));
            Engine.SetField(fury, "furyFullFX", Effect(meter, "FuryFullFX"));
            var combo = Rect("Combo", root, new Vector2(0f, -14f), new Vector2(40f, 12f));
            Engine.SetField(fury, "canvasGroupCombo", combo.gameObject.AddComponent<CanvasGroup>());
            var scalable = Rect("Scalable", combo, Vector2.zero, new Vector2(40f, 12f));
            Engine.SetField(fury, "scalableRoot", scalable);
            var textX = Graphic<TextMeshProUGUI>("X", scalable, new Vector2(-8f, 0f), new Vector2(8f, 12f));
            textX.text = "x";
            Engine.SetField(fury, "textX", textX);
            Engine.SetField(fury, "text", Graphic<TextMeshProUGUI>("Count", scalable, new Vector2(8f, 0f), new Vector2(24f, 12f)));
            Engine.SetField(fury, "scaleAnimCurve", AnimationCurve.EaseInOut(0, 1.3f, 1, 1));
            Engine.SetField(fury, "minFuryColor", new Color(.6f, .3f, .1f));
            Engine.SetField(fury, "maxFuryColor", new Color(1f, .6f, .2f));
            var glow = new GameObject("FuryModeCornerGlow").AddComponent<SpriteRenderer>();
            glow.transform.SetParent(root, false);
            glow.color = new Color(1f, .6f, .2f, 0f);
            Engine.SetField(fury, "furyModeCornerGlow", glow);
        }

        /// <summary>The money counter: the total, the coin icon beside it, and the amount just added above it.</summary>
        internal static void BuildMoneyDisplay(Transform hud)
        {
            var total = Graphic<TextMeshProUGUI>("MoneyDisplay", hud, new Vector2(200f, 120f), new Vector2(60f, 12f));
            var display = total.gameObject.AddComponent<MoneyDisplay>();
            var icon = Graphic<Image>("Icon", total.transform, new Vector2(-36f, 0f), new Vector2(10f, 10f));
            var added = Graphic<TextMeshProUGUI>("NewlyAdded", total.transform, new Vector2(0f, -12f), new Vector2(60f, 12f));
            Engine.SetField(display, "icon", icon.gameObject.AddComponent<AnimatedGraphicDisplay>());
            Engine.SetField(display, "newlyAddedAmountField", added.gameObject.AddComponent<AnimatedGraphicDisplay>());
        }

        /// <summary>
        /// The hint at the bottom of the screen (up to two key icons, two lines and an item icon) and the hints the
        /// presenter shows itself.
        /// </summary>
        internal static void BuildHintPresenter(Transform hud)
        {
            var root = Rect("HintView", hud, new Vector2(0f, -100f), new Vector2(200f, 40f));
            var view = root.gameObject.AddComponent<HintView>();
            var group = root.gameObject.AddComponent<CanvasGroup>();
            group.alpha = 0f;
            Engine.SetField(view, "canvasGroup", group);
            var plus = Graphic<TextMeshProUGUI>("Plus", root, new Vector2(-60f, 0f), new Vector2(8f, 12f));
            plus.text = "+";
            plus.gameObject.SetActive(false);
            Engine.SetField(view, "plusSign", plus.gameObject);
            Engine.SetField(view, "view1", AxisView("Axis1", root, new Vector2(-80f, 0f)));
            Engine.SetField(view, "view2", AxisView("Axis2", root, new Vector2(-40f, 0f)));
            Engine.SetField(view, "description", Graphic<TextMeshProUGUI>("Description", root, new Vector2(20f, 8f), new Vector2(160f, 12f)));
            Engine.SetField(view, "description2", Graphic<TextMeshProUGUI>("Description2", root, new Vector2(20f, -8f), new Vector2(160f, 12f)));
            Engine.SetField(view, "iconField", Graphic<Image>("Icon", root, new Vector2(-90f, 0f), new Vector2(16f, 16f)));
            Engine.SetField(view, "fadeInDuration", .2f);
            Engine.SetField(view, "fadeOutDuration", .5f);
            Engine.SetField(view, "onShow", Effect(root, "OnShowFX"));
            Engine.SetField(view, "soundOnShow", Effect(root, "OnShowSound"));

            var presenter = new GameObject("HintPresenter").AddComponent<HintPresenter>();
            presenter.transform.SetParent(hud, false);
            Engine.SetField(presenter, "hintView", view);
            Engine.SetField(presenter, "newSkillString", Words("hint_new_skill"));
            Engine.SetField(presenter, "newRuneString", Words("hint_new_rune"));
            Engine.SetField(presenter, "interactHint", MakeHint("InteractHint", "hint_interact", InputSetup.Axes["block"]));
            Engine.SetField(presenter, "collectHint", MakeHint("CollectHint", null, null, playSound: true, playVFX: true));
            Engine.SetField(presenter, "mapUnavailabelHint", MakeHint("MapUnavailableHint", "hint_map_unavailable", null));
            Engine.SetField(presenter, "noWeaponHint", MakeHint("NoWeaponHint", "hint_no_weapon", null));
        }

        internal static VirtualAxisView AxisView(string name, Transform parent, Vector2 position)
        {
            var image = Graphic<Image>(name, parent, position, new Vector2(16f, 16f));
            var view = image.gameObject.AddComponent<VirtualAxisView>();
            Engine.SetField(view, "img", image);
            var hold = Rect("Hold", image.transform, new Vector2(0f, -10f), new Vector2(16f, 4f)).gameObject;
            hold.SetActive(false);
            Engine.SetField(view, "holdIndicator", hold);
            return view;
        }

        /// <summary>A hint asset: its first line from the string table (none: the presenter writes it), its key.</summary>
        internal static Hint MakeHint(string name, string entry, VirtualAxis axis, bool playSound = false, bool playVFX = false)
        {
            var hint = ScriptableObject.CreateInstance<Hint>();
            hint.name = name;
            if (entry != null)
            {
                Engine.SetField(hint, "localizedString1", Words(entry));
            }
            Engine.SetField(hint, "axis1", axis);
            Engine.SetField(hint, "playSound", playSound);
            Engine.SetField(hint, "playVFX", playVFX);
            return hint;
        }

        /// <summary>The dialogue box: its background, the text, and a name tag on each side.</summary>
        internal static void BuildDialogueMenu(Transform hud)
        {
            var root = Rect("DialogueMenu", hud, new Vector2(0f, 60f), new Vector2(207f, 50f));
            var menu = root.gameObject.AddComponent<DialogueMenu>();
            Engine.SetField(menu, "canvasGroup", root.gameObject.AddComponent<CanvasGroup>());
            Engine.SetField(menu, "bgImage", Graphic<Image>("Background", root, Vector2.zero, new Vector2(207f, 50f)));
            Engine.SetField(menu, "textField", Graphic<TextMeshProUGUI>("Text", root, Vector2.zero, new Vector2(170f, 40f)));
            NameTag(menu, "left", root, new Vector2(-80f, 30f));
            NameTag(menu, "right", root, new Vector2(80f, 30f));
        }

        internal static void NameTag(DialogueMenu menu, string side, Transform parent, Vector2 position)
        {
            var group = Rect(side == "left" ? "LeftName" : "RightName", parent, position, new Vector2(60f, 12f));
            Engine.SetField(menu, side + "NameGroup", group.gameObject.AddComponent<CanvasGroup>());
            Engine.SetField(menu, side + "NameField", Graphic<TextMeshProUGUI>("Name", group, Vector2.zero, new Vector2(60f, 12f)));
        }

        /// <summary>The prompt shown above the interactable in range ("Talk", "Rest").</summary>
        internal static void BuildInteractionPrompt(Transform hud)
        {
            var root = Rect("InteractionPrompt", hud, Vector2.zero, new Vector2(60f, 16f));
            var prompt = root.gameObject.AddComponent<InteractionPrompt>();
            Engine.SetField(prompt, "canvasGroup", root.gameObject.AddComponent<CanvasGroup>());
            Engine.SetField(prompt, "txt", Graphic<TextMeshProUGUI>("Text", root, new Vector2(8f, 0f), new Vector2(44f, 16f)));
            Engine.SetField(prompt, "img", Graphic<Image>("Key", root, new Vector2(-22f, 0f), new Vector2(12f, 12f)));
        }

        /// <summary>
        /// The checkpoint's menu: it opens when a checkpoint is interacted with (InteractionMenu hides itself in its
        /// Awake, so it is built active), and escape closes it.
        /// </summary>
        internal static void BuildCheckpointMenu(Transform hud)
        {
            var menu = HudMenu<CheckpointMenu>("CheckpointMenu", hud, new Vector2(200f, 120f));
            var root = (RectTransform)menu.transform;
            TitleScene.Label("Title", root, new Vector2(0f, 50f), Table, "checkpoint_title");
            var mastery = MenuItem("MasteryBTN", root, new Vector2(0f, 20f), "checkpoint_masteries");
            var skills = MenuItem("SkillsBTN", root, new Vector2(0f, 0f), "checkpoint_skills");
            var runes = MenuItem("RunesBTN", root, new Vector2(0f, -20f), "checkpoint_runes");
            Engine.SetField(menu, "masteryBtn", mastery);
            Engine.SetField(menu, "skillsBtn", skills);
            Engine.SetField(menu, "runesBtn", runes);
            Engine.SetField(menu, "defaultButton", mastery);
            menu.onCancelPressed.AddListener(menu.Close);
        }

        /// <summary>A checkpoint menu entry: its label and the exclaim mark of what is new behind it.</summary>
        internal static ItemUI MenuItem(string name, Transform parent, Vector2 position, string entry)
        {
            var rect = Rect(name, parent, position, new Vector2(160f, 16f));
            var image = rect.gameObject.AddComponent<Image>();
            var item = rect.gameObject.AddComponent<ItemUI>();
            item.targetGraphic = image;
            var label = TitleScene.Label("Label", rect, Vector2.zero, Table, entry);
            Engine.SetField(item, "_imageComponent", image);
            Engine.SetField(item, "_tmpTextComponent", label);
            Engine.SetField(item, "nameField", label);
            var exclaim = Graphic<Image>("Exclaim", item.transform, new Vector2(90f, 0f), new Vector2(6f, 12f));
            Engine.SetField(item, "exclaimIndicator", exclaim);
            return item;
        }

        /// <summary>
        /// A menu on the HUD, centred, with its CanvasGroup and the marker selection: built active, as an
        /// InteractionMenu hides itself in its Awake.
        /// </summary>
        internal static T HudMenu<T>(string name, Transform hud, Vector2 size) where T : UIMenu
        {
            var root = Rect(name, hud, Vector2.zero, size);
            var menu = root.gameObject.AddComponent<T>();
            Engine.SetField(menu, "canvasGroup", root.gameObject.AddComponent<CanvasGroup>());
            Engine.SetField(menu, "selectionType", SelectionUI.IndicatorType.Marker);
            return menu;
        }

        internal static RectTransform Rect(string name, Transform parent, Vector2 position, Vector2 size) =>
            TitleScene.Rect(name, parent, position, size);

        internal static T Graphic<T>(string name, Transform parent, Vector2 position, Vector2 size) where T : Graphic =>
            Rect(name, parent, position, size).gameObject.AddComponent<T>();

        // ---------------------------------------------------------------- menus

        internal static void BuildInventory()
        {
            var go = new GameObject("Inventory");
            var inventory = go.AddComponent<Inventory>();
            Engine.SetField(inventory, "maxHpAddedFX", Effect(go.transform, "MaxHPAddedFX"));
            Engine.SetField(inventory, "maxManaAddedFX", Effect(go.transform, "MaxManaAddedFX"));
        }

        /// <summary>The audio manager with its mixer and the menu sounds (the level has no music of its own).</summary>
        internal static void BuildAudioManager()
        {
            var go = new GameObject("AudioManager");
            var audio = go.AddComponent<AudioManager>();
            Engine.SetField(audio, "foleyMixer", new UnityEngine.Audio.AudioMixer { name = "Foley" });
            Engine.SetField(audio, "submitSound", Child<AudioEffect>(go.transform, "SubmitSound"));
            Engine.SetField(audio, "submitFailSound", Child<AudioEffect>(go.transform, "SubmitFailSound"));
            Engine.SetField(audio, "deathSound", Child<AudioEffect>(go.transform, "DeathSound"));
        }

        internal static GenericEffect Effect(Transform parent, string name) => Child<GenericEffect>(parent, name);

        internal static T Child<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// The map of the in-game menu: its map menu, on a canvas of its own beside the HUD (host/MapPart.cs).
        /// </summary>
        internal static void BuildMap(Transform menu)
        {
            MapPart.Build(menu.GetComponent<IngameMenuManager>());
        }

        /// <summary>
        /// The in-game menu (escape opens it through GameplayInputHandler; GameStateManager pauses the game while it
        /// is open): its onOpen and onClose open and close the pause menu on it, whose entries are Continue, Load last
        /// checkpoint, Main menu, Quit and Abandon trial (shown only while a trial runs); escape closes it as Continue
        /// does. The map page lies beside it.
        /// </summary>
        internal static UIMenu BuildIngameMenu()
        {
            var go = new GameObject("IngameMenu", typeof(RectTransform), typeof(Canvas));
            ((RectTransform)go.transform).sizeDelta = new Vector2(1920f, 1080f);
            go.AddComponent<CanvasGroup>();
            var manager = go.AddComponent<IngameMenuManager>();
            BuildMap(go.transform);

            var pause = TitleScene.Menu<UIMenu>("PauseMenu", go.transform);
            var resume = TitleScene.Button<MenuButton>("ContinueBTN", pause.transform, new Vector2(0f, 120f), "pause_continue");
            var checkpoint = TitleScene.Button<MenuButton>("LastCheckpointBTN", pause.transform, new Vector2(0f, 60f), "pause_last_checkpoint");
            var mainMenu = TitleScene.Button<MenuButton>("MainMenuBTN", pause.transform, new Vector2(0f, 0f), "pause_main_menu");
            var quit = TitleScene.Button<MenuButton>("QuitBTN", pause.transform, new Vector2(0f, -60f), "menu_quit");
            var abandon = TitleScene.Button<MenuButton>("AbandonBTN", pause.transform, new Vector2(0f, -120f), "pause_abandon_trial");
            abandon.gameObject.SetActive(false);
            manager.abandonButton = abandon.gameObject;
            Engine.SetField(pause, "defaultButton", resume);

            manager.onOpen.AddListener(pause.Open);
            manager.onClose.AddListener(pause.Close);
            // The entries that leave the level close the menu first, so time flows again in the scene loaded next.
            UnityEngine.Events.UnityAction close = () => IngameMenuManager.SetActive(false);
            pause.onCancelPressed.AddListener(close);
            resume.onClick.AddListener(close);
            checkpoint.onClick.AddListener(close);
            checkpoint.onClick.AddListener(pause.LoadGameAtLastCheckpoint);
            mainMenu.onClick.AddListener(close);
            mainMenu.onClick.AddListener(pause.ToMainMenu);
            quit.onClick.AddListener(pause.ExitGame);
            abandon.onClick.AddListener(close);
            abandon.onClick.AddListener(pause.AbandonTrial);
            return pause;
        }

        /// <summary>
        /// What follows the player's death: its onDeath starts a timer (in game time, so it waits while the game is
        /// paused), and when the timer runs out the in-game menu's LoadGameAtLastCheckpoint loads the level again with
        /// the player at the latest checkpoint.
        /// </summary>
        internal static void BuildDeathReload(Fjor player, UIMenu menu)
        {
            var timer = new GameObject("DeathReloadTimer").AddComponent<Timer>();
            Engine.SetField(timer, "time", DeathReloadDelay);
            Engine.SetField(timer, "beginOnEnable", false);
            Engine.GetField<UltEvent>(timer, "onComplete").AddPersistentCall((System.Action)menu.LoadGameAtLastCheckpoint);
            player.onDeath.AddPersistentCall((System.Action)timer.StartTimer);
        }
    }
}
