// The level's arena, built from code as its scene file would be: two walls that emerge segment by segment around the
// shrine of trials and sink again (EmergingWall) and the arena lights beside them (a Toggleable), the fights' waves of
// enemies placed in the scene and spawned from LevelManager's enemy prefabs (the walker, and the warden: a boss made
// from the walker), the reinforcements that join a fight on a timer, and the trial HUD: the goal and timer (TrialGoalUI), the announcement ("Trial complete"), the wave
// banner of a crucible (ArenaWaveUI) and the boss's bar (BossStatBar). Art is blank: the wall segments play blank
// frames. The words come from the "TrialsHost" string table (src/Data/Strings/TrialsHost.en.json).
using System.Collections.Generic;
using Combat;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace Host
{
    public static class ArenaPart
    {
        /// <summary>The arena's walls stand at these x; the player fights between them.</summary>
        public const float WallLeftX = 3500, WallRightX = 4200, WallHeight = 160;

        /// <summary>The boss's prefab name and its ID in a wave ("ENEMY_" and the ID).</summary>
        public const string BossName = "ENEMY_Warden";

        /// <summary>The boss's health: ten of the player's swings.</summary>
        public const int BossHealth = 20;

        internal static LocalizedString Words(string entry) => new LocalizedString(TrialsPart.Table, entry);

        /// <summary>
        /// LevelManager's enemy prefabs as the level sets them, with the warden added: the walker made a boss, with
        /// its name and more health.
        /// </summary>
        internal static void AddBossPrefab()
        {
            var levelManager = Object.FindObjectOfType<LevelManager>(true);
            var prefabs = new List<Combatant>(Engine.GetField<List<Combatant>>(levelManager, "enemyPrefabs"));
            var boss = LevelScene.EnemyPrefab();
            boss.name = BossName;
            boss.isBoss = true;
            boss.displayName = Words("boss_name");
            boss.Health.SetMaxAndCurrentValue(BossHealth);
            prefabs.Add(boss);
            Engine.SetField(levelManager, "enemyPrefabs", prefabs);
        }

        internal static Combatant Prefab(string name) =>
            Engine.GetField<List<Combatant>>(Object.FindObjectOfType<LevelManager>(true), "enemyPrefabs").Find(x => x.name == name);

        // ---------------------------------------------------------------- arena

        /// <summary>
        /// The arena the shrine's fights use: its walls close once the camera has turned to it, then it is ready;
        /// when the fight ends they sink again.
        /// </summary>
        internal static Arena BuildArena(TrialGroup owner)
        {
            var go = new GameObject("Arena");
            go.transform.position = new Vector2((WallLeftX + WallRightX) / 2, 0);
            var arena = go.AddComponent<Arena>();
            Engine.SetField(arena, "owner", owner);
            Engine.SetField(arena, "delayBetweenCameraAndWallsClose", .3f);
            var lights = go.AddComponent<Toggleable>();
            var glow = LevelScene.Effect(go.transform, "ArenaLights");
            lights.onTurnOn.AddPersistentCall((System.Action)glow.Play);
            lights.onTurnOff.AddPersistentCall((System.Action)glow.Stop);
            Engine.SetField(arena, "walls", new List<ToggleableBase>
            {
                Wall("WallLeft", go.transform, WallLeftX), Wall("WallRight", go.transform, WallRightX), lights,
            });
            return arena;
        }

        /// <summary>
        /// A wall that emerges from the floor: its bottom, two middle and its top segment each play their frames and
        /// then start the next; each segment's box blocks the way once the next one begins.
        /// </summary>
        private static EmergingWall Wall(string name, Transform parent, float x)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.position = new Vector2(x, 0);
            var wall = go.AddComponent<EmergingWall>();
            var preview = new GameObject("EditorPreview");
            preview.transform.SetParent(go.transform, false);
            Engine.SetField(wall, "editorPreview", preview);
            Engine.SetField(wall, "midSectionsCount", 2);
            Engine.SetField(wall, "botPrefab", Segment("WallBottom"));
            Engine.SetField(wall, "midPrefab", Segment("WallMiddle"));
            Engine.SetField(wall, "topPrefab", Segment("WallTop"));
            return wall;
        }

        private static MinimalAnimation Segment(string name)
        {
            var go = new GameObject(name) { layer = LevelScene.Layer("Default") };
            LevelScene.Child<ParticleSystem>(go.transform, "Particles");
            go.AddComponent<SpriteRenderer>();
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(20, WallHeight);
            box.offset = new Vector2(0, WallHeight / 2);
            var animation = go.AddComponent<MinimalAnimation>();
            animation.playOnAwake = true;
            animation.sprites = new Sprite[3];
            Engine.MakePrefab(go);
            return animation;
        }

        // ---------------------------------------------------------------- waves

        /// <summary>
        /// A wave of the fight: the enemies placed under it (copies of the prefabs, hidden; the wave records their IDs
        /// and places and spawns them from LevelManager's prefabs when it begins), in the fight's first wave set.
        /// </summary>
        internal static FightWave Wave(Fight fight, string name, bool final, params (string prefab, float x)[] enemies)
        {
            var go = new GameObject(name);
            go.transform.SetParent(fight.transform, false);
            var wave = go.AddComponent<FightWave>();
            wave.waveSet = 1;
            wave.isFinalWaveInSet = final;
            foreach (var (prefab, x) in enemies)
            {
                var enemy = Object.Instantiate(Prefab(prefab), new Vector2(x, 0), Quaternion.identity, go.transform);
                enemy.name = prefab;
                enemy.gameObject.SetActive(false);
                wave.instantiatedCombatants.Add(enemy);
            }
            return wave;
        }

        /// <summary>
        /// Walkers that join a trial while it runs, among its toggleables: a TimedSpawner shows each after its delay
        /// and sets the player as its target; a MonsterKillTracker plays an effect once all of them are defeated.
        /// </summary>
        internal static void Reinforcements(Trial trial, params (float x, float delay)[] walkers)
        {
            var go = new GameObject("Reinforcements");
            go.transform.SetParent(trial.transform, false);
            go.SetActive(false);
            var entries = new List<UnityStandardAssets.Utility.TimedSpawner.Entry>();
            foreach (var (x, delay) in walkers)
            {
                var walker = Object.Instantiate(Prefab("ENEMY_Walker"), new Vector2(x, 0), Quaternion.identity, go.transform);
                walker.name = "ENEMY_Walker";
                walker.gameObject.SetActive(false);
                entries.Add(new UnityStandardAssets.Utility.TimedSpawner.Entry { target = walker.gameObject, delay = delay });
            }
            go.AddComponent<UnityStandardAssets.Utility.TimedSpawner>().entries.entries = entries.ToArray();
            var tracker = go.AddComponent<MonsterKillTracker>();
            Engine.GetField<UltEvents.UltEvent>(tracker, "onComplete").AddPersistentCall((System.Action)LevelScene.Effect(go.transform, "DefeatedFX").Play);
            Engine.SetField(trial, "toggleables", go);
        }

        // ---------------------------------------------------------------- HUD

        /// <summary>The trial HUD: goal and timer at the top, the announcement in the middle, the wave banner, the boss bar.</summary>
        internal static void BuildUI(Transform hud)
        {
            var goal = LevelScene.Rect("TrialGoalUI", hud, new Vector2(0f, 110f), new Vector2(200f, 30f));
            var goalUI = goal.gameObject.AddComponent<TrialGoalUI>();
            Engine.SetField(goalUI, "canvasGroup", goal.gameObject.AddComponent<CanvasGroup>());
            Engine.SetField(goalUI, "timeField", LevelScene.Graphic<TextMeshProUGUI>("Time", goal, new Vector2(0f, 8f), new Vector2(60f, 12f)));
            Engine.SetField(goalUI, "goalField", LevelScene.Graphic<TextMeshProUGUI>("Goal", goal, new Vector2(0f, -8f), new Vector2(200f, 12f)));
            Engine.SetField(goalUI, "pulseSound", LevelScene.Child<Audio.AudioEffect>(goal, "PulseSound"));

            var announcement = LevelScene.Rect("AnnouncementUI", hud, new Vector2(0f, 40f), new Vector2(240f, 30f));
            var announcementUI = announcement.gameObject.AddComponent<AnnouncementUI>();
            var group = announcement.gameObject.AddComponent<CanvasGroup>();
            group.alpha = 0f;
            Engine.SetField(announcementUI, "canvasGroup", group);
            Engine.SetField(announcementUI, "bg", LevelScene.Graphic<Image>("Background", announcement, Vector2.zero, new Vector2(240f, 30f)));
            Engine.SetField(announcementUI, "textField", LevelScene.Graphic<TextMeshProUGUI>("Text", announcement, Vector2.zero, new Vector2(240f, 24f)));

            var wave = LevelScene.Rect("ArenaWaveUI", hud, new Vector2(0f, 70f), new Vector2(120f, 16f));
            var waveUI = wave.gameObject.AddComponent<ArenaWaveUI>();
            Engine.SetField(waveUI, "canvasGroup", wave.gameObject.AddComponent<CanvasGroup>());
            Engine.SetField(waveUI, "textField", LevelScene.Graphic<TextMeshProUGUI>("Text", wave, Vector2.zero, new Vector2(120f, 16f)));
            Engine.SetField(waveUI, "waveString", Words("wave"));

            BuildBossBar(hud);
        }

        /// <summary>
        /// The boss's health bar at the bottom: its name, the fill over its background and "current / max". It is
        /// built active so that its Awake registers it and its listeners at load; as a debug-only bar its Start then
        /// hides it (outside debug mode) until a boss appears.
        /// </summary>
        private static void BuildBossBar(Transform hud)
        {
            var root = LevelScene.Rect("BossStatBar", hud, new Vector2(0f, -110f), new Vector2(300f, 20f));
            var bar = root.gameObject.AddComponent<BossStatBar>();
            var background = LevelScene.Graphic<Image>("Background", root, Vector2.zero, new Vector2(300f, 8f));
            var fill = LevelScene.Graphic<Image>("Fill", root, Vector2.zero, new Vector2(300f, 8f));
            Engine.SetField(bar, "debugOnly", true);
            Engine.SetField(bar, "bg", background);
            Engine.SetField(bar, "barFill", fill);
            Engine.SetField(bar, "numbers", LevelScene.Graphic<TextMeshProUGUI>("Numbers", root, new Vector2(120f, 10f), new Vector2(60f, 12f)));
            Engine.SetField(bar, "text", LevelScene.Graphic<TextMeshProUGUI>("Name", root, new Vector2(0f, 10f), new Vector2(200f, 12f)));
            Engine.SetField(bar, "colorsToSet", new[] { fill });
            Engine.SetField(bar, "damageEffectMovement", AnimationCurve.EaseInOut(0, 0, 1, 1));
        }
    }
}
