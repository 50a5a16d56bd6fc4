// The level's tutorials, as its scene holds them: the TutorialPresenter on the HUD (its panel with the shades and
// masks, the text container and its anchors, the lines with their key icons, the continue indicator, the video
// player, the effects and slow motions; the heal and map hints), InputIcons with a blank sprite for each key and
// button, the Tutorial assets of what shows one, the interactive tutorials beside the walker (their hooks on the
// walker's strike and its wind-up, as the scene's persistent calls would be), the tutorials of the skill and rune
// pickups and the shrine, and in this part's band of the level a map pickup whose collect tutorial names the map key.
// The words come from the "Tutorials" table (src/Data/Strings/Tutorials.*.json).
using System;
using System.Collections.Generic;
using System.Reflection;
using Combat;
using NodeCanvas.StateMachines;
using NodeCanvas.Tasks.Actions;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using UnityEngine.Video;
using Zalvavia.Input;
using Object = UnityEngine.Object;

namespace Host
{
    public static class TutorialsPart
    {
        /// <summary>The string table of this part's words (src/Data/Strings/Tutorials.*.json).</summary>
        public const string Table = "Tutorials";

        /// <summary>How many lines a tutorial can show.</summary>
        public const int LineCount = 3;

        /// <summary>The map pickup, in this part's band of the level (x = 6200 to 6600).</summary>
        public static readonly Vector2 MapPickupPosition = new Vector2(6300, 0);

        /// <summary>The world flag (and item ID) of the map pickup.</summary>
        public const string MapFlag = "old_map";

        internal static LocalizedString Words(string entry) => new LocalizedString(Table, entry);

        /// <summary>
        /// Builds the level's own tutorials and the Firestorm hint (called once from LevelScene.Build, after the walker
        /// and what BuildCore builds: the presenter, the InputIcons and the HUD's hints).
        /// </summary>
        public static void Build()
        {
            BuildMapPickup(MapPickupPosition, Object.FindObjectOfType<TutorialPresenter>(true));
            SetPickupTutorials();
            BuildInteractiveTutorials();
            HintsPart.BuildFirestormHint(HintsPart.FirestormHintPosition);
        }

        // ---------------------------------------------------------------- input icons

        /// <summary>InputIcons with a blank sprite, named after its field, for every key, mouse and gamepad icon.</summary>
        internal static InputIcons BuildInputIcons()
        {
            var icons = new GameObject("InputIcons").AddComponent<InputIcons>();
            FillSprites(icons, "");
            object xbox = icons.xbox, ps4 = icons.ps4;
            FillSprites(xbox, "xbox_");
            FillSprites(ps4, "ps4_");
            icons.xbox = (InputIcons.GamepadIcons)xbox;
            icons.ps4 = (InputIcons.GamepadIcons)ps4;
            return icons;
        }

        private static void FillSprites(object target, string prefix)
        {
            foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (field.FieldType == typeof(Sprite))
                {
                    field.SetValue(target, Engine.BlankSprite(prefix + field.Name));
                }
            }
        }

        // ---------------------------------------------------------------- presenter

        /// <summary>
        /// The tutorial panel over the HUD: the full shade and the middle and top-middle shades, the masks over the
        /// mana bar, the screen's sides, the skills and the fury meter, the text container with its lines (each a text
        /// and the key icon after it) and the continue indicator, the anchors the container moves to, and the video.
        /// </summary>
        internal static TutorialPresenter BuildPresenter(Transform hud)
        {
            var root = LevelScene.Rect("TutorialPresenter", hud, Vector2.zero, new Vector2(480f, 270f));
            var presenter = root.gameObject.AddComponent<TutorialPresenter>();
            Engine.SetField(presenter, "canvasGroup", root.gameObject.AddComponent<CanvasGroup>());
            Engine.SetField(presenter, "shade", Shade("Shade", root, Vector2.zero, new Vector2(480f, 270f)));
            Engine.SetField(presenter, "middleShade", Shade("MiddleShade", root, Vector2.zero, new Vector2(480f, 90f)));
            Engine.SetField(presenter, "topMiddleShade", Shade("TopMiddleShade", root, new Vector2(0f, 80f), new Vector2(480f, 90f)));
            Engine.SetField(presenter, "manaMask", Mask("ManaMask", root, new Vector2(-200f, 104f), new Vector2(130f, 16f)));
            Engine.SetField(presenter, "screenLeftMask", Mask("ScreenLeftMask", root, new Vector2(-180f, 0f), new Vector2(120f, 270f)));
            Engine.SetField(presenter, "screenRightMask", Mask("ScreenRightMask", root, new Vector2(180f, 0f), new Vector2(120f, 270f)));
            Engine.SetField(presenter, "screenTopLeftSkills", Mask("SkillsMask", root, new Vector2(-180f, 70f), new Vector2(120f, 40f)));
            Engine.SetField(presenter, "screenBotRightFury", Mask("FuryMask", root, new Vector2(180f, -100f), new Vector2(120f, 40f)));

            var container = LevelScene.Rect("TextContainer", root, Vector2.zero, new Vector2(240f, 80f));
            Engine.SetField(presenter, "textContainer", container);
            Engine.SetField(presenter, "leftTextAnchor", LevelScene.Rect("LeftTextAnchor", root, new Vector2(-120f, 0f), Vector2.zero));
            Engine.SetField(presenter, "middleTextAnchor", LevelScene.Rect("MiddleTextAnchor", root, Vector2.zero, Vector2.zero));
            Engine.SetField(presenter, "middleTopTextAnchor", LevelScene.Rect("MiddleTopTextAnchor", root, new Vector2(0f, 80f), Vector2.zero));
            Engine.SetField(presenter, "bottomTextAnchor", LevelScene.Rect("BottomTextAnchor", root, new Vector2(0f, -80f), Vector2.zero));

            var fields = new TMP_Text[LineCount];
            var objects = new GameObject[LineCount];
            var effects = new EffectBase[LineCount];
            var views = new VirtualAxisView[LineCount];
            for (int i = 0; i < LineCount; i++)
            {
                var line = LevelScene.Rect("Line" + (i + 1), container, new Vector2(0f, 20f - 20f * i), new Vector2(240f, 16f));
                line.gameObject.SetActive(false);
                objects[i] = line.gameObject;
                fields[i] = LevelScene.Graphic<TextMeshProUGUI>("Text", line, new Vector2(-10f, 0f), new Vector2(200f, 16f));
                views[i] = LevelScene.AxisView("Key", line, new Vector2(104f, 0f));
                // The view keeps showing once enabled only with an axis set; the tutorial's own replaces it.
                Engine.SetField(views[i], "axis", InputSetup.Axes["submit"]);
                views[i].gameObject.SetActive(false);
                effects[i] = LevelScene.Effect(line, "LineFX");
            }
            Engine.SetField(presenter, "lineFields", fields);
            Engine.SetField(presenter, "lineObjects", objects);
            Engine.SetField(presenter, "lineEffects", effects);
            Engine.SetField(presenter, "axisViews", views);

            var indicator = TitleScene.Label("ContinueIndicator", container, new Vector2(0f, -44f), Table, "tutorial_continue");
            indicator.gameObject.SetActive(false);
            Engine.SetField(presenter, "continueIndicator", indicator.gameObject);
            Engine.SetField(presenter, "continueIndicatorFX", LevelScene.Effect(indicator.transform, "IndicatorFX"));
            Engine.SetField(presenter, "startEffect", LevelScene.Effect(root, "StartFX"));
            Engine.SetField(presenter, "slowMotion", SlowMotion(root, "SlowMotion", AnimationCurve.EaseInOut(0, 1, 1, 0)));
            Engine.SetField(presenter, "unslowMotion", SlowMotion(root, "UnslowMotion", AnimationCurve.EaseInOut(0, 0, 1, 1)));

            var video = LevelScene.Rect("Video", root, new Vector2(100f, 0f), new Vector2(200f, 112f)).gameObject;
            video.SetActive(false);
            Engine.SetField(presenter, "videoPlayer", video.AddComponent<VideoPlayer>());

            Engine.SetField(presenter, "healHint", MakeHint("HealHint", "hint_heal", InputSetup.Axes["heal"]));
            Engine.SetField(presenter, "mapHint", MakeHint("MapHint", "hint_map", InputSetup.Axes["map"]));
            return presenter;
        }

        /// <summary>A hint asset with its line from this part's table and its key.</summary>
        internal static Hint MakeHint(string name, string entry, VirtualAxis axis)
        {
            var hint = LevelScene.MakeHint(name, null, axis);
            Engine.SetField(hint, "localizedString1", Words(entry));
            return hint;
        }

        private static Image Shade(string name, Transform parent, Vector2 position, Vector2 size)
        {
            var shade = LevelScene.Graphic<Image>(name, parent, position, size);
            shade.color = new Color(0f, 0f, 0f, .75f);
            return shade;
        }

        private static GameObject Mask(string name, Transform parent, Vector2 position, Vector2 size)
        {
            var mask = LevelScene.Rect(name, parent, position, size).gameObject;
            mask.SetActive(false);
            return mask;
        }

        private static SlowMotionEffect SlowMotion(Transform parent, string name, AnimationCurve timeScale)
        {
            var effect = LevelScene.Child<SlowMotionEffect>(parent, name);
            Engine.SetField(effect, "duration", .5f);
            Engine.SetField(effect, "timeScale", timeScale);
            return effect;
        }

        // ---------------------------------------------------------------- tutorial assets

        /// <summary>
        /// A Tutorial asset: its lines from this part's table and the key shown after the given line (none: no key);
        /// an interactive one goes on only with its key, not with submit.
        /// </summary>
        internal static Tutorial MakeTutorial(string name, string[] entries, VirtualAxis axis = null, int axisLine = 0, bool interactive = false)
        {
            var tutorial = ScriptableObject.CreateInstance<Tutorial>();
            tutorial.name = name;
            var lines = new List<LocalizedString>();
            foreach (string entry in entries)
            {
                lines.Add(Words(entry));
            }
            Engine.SetField(tutorial, "localizedLines", lines);
            Engine.SetField(tutorial, "axis1", axis);
            Engine.SetField(tutorial, "axis1PrecedingLine", axisLine);
            Engine.SetField(tutorial, "canProceedWithSubmitActions", !interactive);
            return tutorial;
        }

        // ---------------------------------------------------------------- map pickup

        /// <summary>
        /// The old map: walking onto it collects it (its world flag, the collected item's popup) and shows its
        /// tutorial, which names the map key; the map hint follows.
        /// </summary>
        internal static CollectibleMisc BuildMapPickup(Vector2 position, TutorialPresenter presenter)
        {
            var database = Object.FindObjectOfType<ItemDatabase>(true);
            Engine.GetField<List<ItemData>>(database, "items")
                .Add(new ItemData(RewardKind.Misc, MapFlag, Words("item_map"), Words("item_map_description"), Engine.BlankSprite("item_map")));

            var go = new GameObject("MiscCollect_" + MapFlag);
            go.transform.position = position;
            var collectible = go.AddComponent<CollectibleMisc>();
            Engine.SetField(collectible, "worldFlag", MapFlag);
            Engine.SetField(collectible, "collectTutorial",
                MakeTutorial("MapTutorial", new[] { "tutorial_map_1", "tutorial_map_2" }, InputSetup.Axes["map"], 1));
            var trigger = LevelScene.PlayerTrigger(go.transform, new Vector2(20, 20), null, null);
            trigger.onFirstEnter.AddPersistentCall((Action)collectible.Collect);
            trigger.onFirstEnter.AddPersistentCall((Action)presenter.ShowMapHint);
            LevelScene.SavedPickup(go, trigger);
            return collectible;
        }

        /// <summary>
        /// The tutorials of the skill pickup (the spear), the first rune pickup and the shrine, set on them where the
        /// level has them (found by name). CollectibleRune holds its tutorial but its Collect doesn't show it.
        /// </summary>
        internal static void SetPickupTutorials()
        {
            SetTutorial<CollectibleSkill>("WeaponSpearPickup", "collectTutorial",
                MakeTutorial("SpearTutorial", new[] { "tutorial_spear_1", "tutorial_spear_2" }, InputSetup.Axes["modifierSecondaryWeapon"], 1));
            SetTutorial<CollectibleRune>("RuneCollect_ShieldOnce", "collectTutorial",
                MakeTutorial("RuneTutorial", new[] { "tutorial_rune_1", "tutorial_rune_2" }, InputSetup.Axes["block"], 1));
            SetTutorial<SkillAcquisitionPoint>("SkillShrine", "tutorial",
                MakeTutorial("ShrineTutorial", new[] { "tutorial_shrine_1", "tutorial_shrine_2" }, InputSetup.Axes["skill1"], 1));
        }

        private static void SetTutorial<T>(string objectName, string field, Tutorial tutorial) where T : Component
        {
            var go = GameObject.Find(objectName);
            if (go)
            {
                Engine.SetField(go.GetComponent<T>(), field, tutorial);
            }
        }

        // ---------------------------------------------------------------- interactive tutorials

        /// <summary>
        /// The interactive tutorials left of the walker, each on its own area between x = 450 and 500 (dash, heal, then
        /// block nearest the walker). The walker strikes with a strike of its own, whose activation has the heal area
        /// look for the player for a frame; an area that finds the player (a detection that deals no hit) calls its
        /// tutorial's OnBeforeHitDealt. The block and dash areas are timed by the walker's wind-up instead, which starts
        /// the block area's timer: the dash area looks for the player for a frame as the wind-up begins, so that the
        /// dash then carries the player past the walker before the strike; the block area looks for the player from the
        /// attack's start (OnAttackBegun) until the moment before the strike lands (OnBeforeHitDealt), so that the
        /// prompt stops the game in time and the block key then blocks the strike. The fury tutorial stands beside
        /// them, with the level's skill menu where it has one.
        /// </summary>
        internal static void BuildInteractiveTutorials()
        {
            var root = new GameObject("InteractiveTutorials").transform;
            var strike = WalkerStrike();

            var dashArea = TutorialArea(root, "DashTutorial", 450, 465);
            var dash = dashArea.gameObject.AddComponent<InteractiveTutorialDash>();
            Engine.SetField(dash, "tutorial", MakeTutorial("DashTutorial", new[] { "tutorial_dash_1" }, InputSetup.Axes["dash"], interactive: true));
            Detected(dashArea).AddPersistentCall((Action)dash.OnBeforeHitDealt);

            var healArea = TutorialArea(root, "HealTutorialTrigger", 465, 480);
            strike.OnActivated.AddPersistentCall((Action)healArea.DetectOverlapsOneFrame);
            var heal = healArea.gameObject.AddComponent<HealTutorialTrigger>();
            var healTutorial = MakeTutorial("HealTutorial", new[] { "tutorial_heal_1" }, InputSetup.Axes["heal"]);
            Engine.SetField(heal, "tutorial", healTutorial);
            Engine.SetField(Object.FindObjectOfType<TutorialPresenter>(true), "healTutorial", healTutorial);
            Detected(healArea).AddPersistentCall((Action)heal.OnBeforeHitDealt);

            var blockArea = TutorialArea(root, "BlockTutorial", BlockAreaLeft, BlockAreaRight);
            var block = blockArea.gameObject.AddComponent<InteractiveTutorialBlock>();
            Engine.SetField(block, "tutorial",
                MakeTutorial("BlockTutorial", new[] { "tutorial_block_1", "tutorial_block_2" }, InputSetup.Axes["block"], 1, true));
            var timer = blockArea.gameObject.AddComponent<Timer>();
            Engine.SetField(timer, "time", EnemyPatrolGraph.WindupDuration - PlayerGraph.PerfectBlockWindow / 2);
            Engine.SetField(timer, "beginOnEnable", false);
            var attackBegun = Engine.GetField<UltEvents.UltEvent>(timer, "onBegin");
            attackBegun.AddPersistentCall((Action)blockArea.BeginOverlapDetection);
            attackBegun.AddPersistentCall((Action)block.OnAttackBegun);
            attackBegun.AddPersistentCall((Action)dashArea.DetectOverlapsOneFrame);
            var beforeHit = Engine.GetField<UltEvents.UltEvent>(timer, "onComplete");
            beforeHit.AddPersistentCall((Action)block.OnBeforeHitDealt);
            beforeHit.AddPersistentCall((Action)blockArea.EndOverlapDetection);
            var startTimer = new ExecuteFunction(typeof(Timer), nameof(Timer.StartTimer)) { agentIsOverride = true };
            startTimer.overrideAgent.value = timer.gameObject;
            WalkerWindup().AddAction(startTimer);

            var fury = LevelScene.Child<InteractiveTutorialFury>(root, "FuryTutorial");
            Engine.SetField(fury, "tutorial", MakeTutorial("FuryTutorial", new[] { "tutorial_fury_1" }));
            Engine.SetField(fury, "skillMenu", Object.FindObjectOfType<SkillUIManager>(true));
        }

        /// <summary>
        /// The block tutorial's area, the one nearest the walker: a player standing between x = 473 and 507 is in it
        /// (the player's box is 14 px wide); the walker, back at x = 565 from its patrol, sees a player at 495 or more.
        /// A fight right at the walker (its first swing reaches it from x = 515) stays out of it.
        /// </summary>
        public const float BlockAreaLeft = 480, BlockAreaRight = 500;

        /// <summary>An area on the Trigger layer that looks for the player when told, and deals no hit of its own.</summary>
        private static AreaOfEffect TutorialArea(Transform parent, string name, float left, float right)
        {
            var go = new GameObject(name) { layer = LevelScene.Layer("Trigger") };
            go.transform.SetParent(parent, false);
            go.transform.position = new Vector2((left + right) / 2, 0);
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(right - left, 60f);
            box.offset = new Vector2(0f, 30f);
            go.AddComponent<Hit>();
            var area = go.AddComponent<AreaOfEffect>();
            Engine.SetField(area, "targetLayers", (LayerMask)LayerMask.GetMask("Player"));
            Engine.SetField(area, "dealAttachedHitAutomatically", false);
            return area;
        }

        /// <summary>What an area raises when it finds the player without dealing a hit.</summary>
        private static UltEvents.UltEvent Detected(AreaOfEffect area) => Engine.GetField<UltEvents.UltEvent>(area, "onPerfectBlockedHit");

        /// <summary>
        /// The walker's own strike: a copy of the strike its graph spawns, made a prefab of its own and set on its
        /// graph's spawn task, as a scene's enemy holds an attack of its own.
        /// </summary>
        private static AreaOfEffect WalkerStrike()
        {
            var walker = GameObject.Find("ENEMY_Walker").GetComponent<FSMOwner>();
            var spawn = walker.graph.GetAllTasksOfType<SpawnAreaOfEffect>()[0];
            var strike = Object.Instantiate(spawn.areaOfEffect.value);
            strike.name = "EnemyStrikeTutorial";
            Engine.MakePrefab(strike.gameObject);
            spawn.areaOfEffect.value = strike;
            return strike;
        }

        /// <summary>
        /// The wind-up of the walker's graph, where its attack begins (EnemyPatrolGraph: the chase is the first way out
        /// of its start state, and the wind-up the chase's first).
        /// </summary>
        private static ActionState WalkerWindup()
        {
            var graph = GameObject.Find("ENEMY_Walker").GetComponent<FSMOwner>().graph;
            var chase = graph.primeNode.outConnections[0].targetNode;
            return (ActionState)chase.outConnections[0].targetNode;
        }
    }
}
