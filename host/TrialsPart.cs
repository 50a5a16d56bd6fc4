// The shrines of trials, built from code as their scene file would be: each a TrialGroup (an Interactable: the
// player's trigger, its prompt, its ID, the root of its trials, its texts, the origin of the money it drops, its
// effects), and the TrialMenu that k opens at either (one TrialOptionUI a trial, the selected one's goal, reward and
// best time). The shrine of trials in the middle of the arena holds the fights: the arena fight, the warden's fight
// (a boss), a fight to survive and a fight for each other trial condition; the crucible beside it one fight of wave
// sets; the shrine of relics left of the arena holds the relics to gather (CollectibleTrialItems) against a timer. A
// trial is locked until the one before it is won. The words come from the "TrialsHost" string table
// (src/Data/Strings/TrialsHost.en.json) and the goals from the game's "Trials" table (src/Data/Strings/Trials.en.json).
using Combat;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using Zalvavia.UI;

namespace Host
{
    public static class TrialsPart
    {
        /// <summary>The string table of the shrine's and the arena's words.</summary>
        public const string Table = "TrialsHost";

        /// <summary>The shrine of the fights stands between the arena's walls, the shrine of relics left of them.</summary>
        public static readonly Vector2 ShrinePosition = new Vector2(3850, 0), RelicShrinePosition = new Vector2(3380, 0);

        /// <summary>The crucible stands in the arena too, left of the shrine of trials.</summary>
        public static readonly Vector2 CruciblePosition = new Vector2(3650, 0);

        /// <summary>The shrines' IDs in the scene (the trials' completions are saved under them), and the crucible's.</summary>
        public const int ShrineID = 0, RelicShrineID = 1, CrucibleShrineID = 2, CrucibleID = 0;

        /// <summary>The arena fight's index under the shrine: the first in its menu.</summary>
        public const int ArenaFight = 0;

        /// <summary>The relics' time limit in seconds.</summary>
        public const int RelicsTimeLimit = 10;

        /// <summary>The arena fight's time limit in seconds, and the rewards of its first two fights.</summary>
        public const int ArenaFightTimeLimit = 60, ArenaFightReward = 50, BossFightReward = 100;

        // Trial.TimerType, as the scene sets it.
        private const int NoTimer = 0, DefeatTimer = 1, VictoryTimer = 2;

        private static LocalizedString Words(string entry) => new LocalizedString(Table, entry);

        public static void Build()
        {
            var canvas = new GameObject("TrialsHUD", typeof(RectTransform), typeof(Canvas));
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(480f, 270f);
            ArenaPart.BuildUI(canvas.transform);
            BuildTrialMenu(canvas.transform);
            ArenaPart.AddBossPrefab();
            var shrine = BuildShrine("TrialGroup", ShrinePosition, ShrineID, "shrine_name", out Transform trials);
            var arena = ArenaPart.BuildArena(shrine);
            BuildTrials(trials, arena);
            BuildShrine("RelicTrialGroup", RelicShrinePosition, RelicShrineID, "relic_shrine_name", out Transform relics);
            BuildRelicsTrial(relics);
            BuildCrucible(arena);
        }

        /// <summary>
        /// The shrine: k opens its menu while the player is in its trigger; its effect plays while a trial runs, and
        /// a won trial's money drops at its foot.
        /// </summary>
        private static TrialGroup BuildShrine(string name, Vector2 position, int id, string entry, out Transform trials)
        {
            var go = new GameObject(name);
            go.transform.position = position;
            var shrine = go.AddComponent<TrialGroup>();
            var trigger = LevelScene.PlayerTrigger(go.transform, new Vector2(60, 60), shrine.OnPlayerEntered, shrine.OnPlayerExited);
            trigger.onFirstEnter.AddPersistentCall((System.Action)shrine.RegisterDiscovered);
            trials = new GameObject("Trials").transform;
            trials.SetParent(go.transform, false);
            Engine.SetField(shrine, "setCam", false);
            Engine.SetField(shrine, "id", id);
            Engine.SetField(shrine, "trialRoot", trials);
            Engine.SetField(shrine, "displayName", Words(entry));
            Engine.SetField(shrine, "promptText", Words("shrine_prompt"));
            Engine.SetField(shrine, "winText", Words("trial_complete"));
            Engine.SetField(shrine, "loseText", Words("trial_failed"));
            Engine.SetField(shrine, "spawnProjectileOrigin", go.transform);
            Engine.SetField(shrine, "trialObjectFX", LevelScene.Effect(go.transform, "TrialObjectFX"));
            Engine.SetField(shrine, "trialObjectSpawnFX", LevelScene.Effect(go.transform, "TrialObjectSpawnFX"));
            return shrine;
        }

        /// <summary>
        /// Every trial condition of the game in as few trials as that takes, one condition a trial (a fight without
        /// one defeats all, or survives under a victory timer).
        /// </summary>
        private static void BuildTrials(Transform root, Arena arena)
        {
            const string walker = "ENEMY_Walker";
            var fight = Fight(root, "trial_arena", arena, DefeatTimer, ArenaFightTimeLimit, ArenaFightReward);
            ArenaPart.Wave(fight, "Wave1", false, (walker, 3600), (walker, 4100));
            ArenaPart.Wave(fight, "Wave2", true, (walker, 3700));

            var boss = Fight(root, "trial_boss", arena, NoTimer, 0, BossFightReward);
            ArenaPart.Wave(boss, "BossWave", true, (ArenaPart.BossName, 4050));

            var survive = Fight(root, "trial_survive", arena, VictoryTimer, 20, 30);
            ArenaPart.Wave(survive, "Wave", true, (walker, 3600), (walker, 4100));
            ArenaPart.Reinforcements(survive, (3550, 5), (4150, 10));

            Condition<HitsReceivedLimitTrialCondition>(root, "trial_untouched", arena, 3, (walker, 3650));
            // The combo count that the combo trial reads runs among the trial's toggleables, only while it runs.
            var combo = Condition<ReachComboTrialCondition>(root, "trial_combo", arena, 5, (walker, 3650));
            var counter = new GameObject("ComboCounter");
            counter.transform.SetParent(combo.transform, false);
            counter.SetActive(false);
            counter.AddComponent<ComboCounter>();
            Engine.SetField(combo, "toggleables", counter);
            Condition<DashDisabledTrialCondition>(root, "trial_no_dash", arena, 0, (walker, 3650), (walker, 4050));
            Condition<DefeatFromDistanceTrialCondition>(root, "trial_distance", arena, 2, (walker, 3550), (walker, 4150));
            Condition<DefeatFromMidAirTrialCondition>(root, "trial_from_air", arena, 2, (walker, 3650), (walker, 4050));
            Condition<DefeatMidAirTrialCondition>(root, "trial_in_air", arena, 2, (walker, 3650), (walker, 4050));
            Condition<DefeatIndirectlyTrialCondition>(root, "trial_indirect", arena, 1, (walker, 3650));
            Condition<DefeatWithDeflectsTrialCondition>(root, "trial_deflect", arena, 1, (walker, 3650));
            Condition<DefeatWithSkillsTrialCondition>(root, "trial_skills", arena, 2, (walker, 3650), (walker, 4050));
            Condition<DoPerfectBlocksTrialCondition>(root, "trial_blocks", arena, 3, (walker, 3650));
            Condition<TriggerFuryTimesTrialCondition>(root, "trial_fury", arena, 1, (walker, 3650), (walker, 4050));
            Condition<UseSkillsTimesTrialCondition>(root, "trial_use_skills", arena, 3, (walker, 3650));
        }

        /// <summary>
        /// The crucible: one fight of waves in sets, announced by the wave banner as each set begins; a set reached
        /// is saved, and the menu then offers to start from it.
        /// </summary>
        private static void BuildCrucible(Arena arena)
        {
            const string walker = "ENEMY_Walker";
            var crucible = BuildShrine("CrucibleTrialGroup", CruciblePosition, CrucibleShrineID, "crucible_name", out Transform root);
            Engine.SetField(crucible, "isCrucible", true);
            Engine.SetField(crucible, "crucibleID", CrucibleID);
            Engine.SetField(crucible, "crucibleWavesQuickStart", new[] { 2 });
            var fight = Fight(root, "crucible_trial", arena, NoTimer, 0, 0);
            ArenaPart.Wave(fight, "Set1Wave1", false, (walker, 3600)).waveSet = 1;
            ArenaPart.Wave(fight, "Set1Wave2", true, (walker, 4100)).waveSet = 1;
            ArenaPart.Wave(fight, "Set2Wave1", true, (walker, 3600), (walker, 4100)).waveSet = 2;
        }

        private static GameObject TrialObject(Transform root, string entry)
        {
            var go = new GameObject(entry);
            go.transform.SetParent(root, false);
            return go;
        }

        private static void SetTrial(Trial trial, string entry, int timer, int timeLimit, int money)
        {
            var reward = new Reward();
            Engine.SetField(reward, "kind", RewardKind.Money);
            Engine.SetField(reward, "amount", money);
            Engine.SetField(trial, "displayName", Words(entry));
            Engine.SetField(trial, "timerType", timer);
            Engine.SetField(trial, "timeLimit", timeLimit);
            Engine.SetField(trial, "reward", reward);
        }

        /// <summary>A fight in the arena; its waves are its children.</summary>
        private static Fight Fight(Transform root, string entry, Arena arena, int timer, int timeLimit, int money)
        {
            var fight = TrialObject(root, entry).AddComponent<Fight>();
            SetTrial(fight, entry, timer, timeLimit, money);
            Engine.SetField(fight, "useArena", true);
            Engine.SetField(fight, "arena", arena);
            return fight;
        }

        /// <summary>
        /// A fight of one wave under a trial condition with its goal: won when the wave is defeated, or, where the
        /// condition loops, once its goal is reached (the wave comes again until then).
        /// </summary>
        private static Fight Condition<T>(Transform root, string entry, Arena arena, int goal, params (string, float)[] enemies)
            where T : TrialCondition
        {
            var fight = Fight(root, entry, arena, NoTimer, 0, 20);
            Engine.SetField(fight.gameObject.AddComponent<T>(), "goalValue", goal);
            ArenaPart.Wave(fight, "Wave", true, enemies);
            return fight;
        }

        /// <summary>
        /// Relics to gather before the defeat timer runs out: one CollectibleTrialItem appears at each marker when
        /// the trial begins, and the player's touch collects it.
        /// </summary>
        private static void BuildRelicsTrial(Transform root)
        {
            var go = TrialObject(root, "trial_relics");
            var trial = go.AddComponent<Trial>();
            SetTrial(trial, "trial_relics", DefeatTimer, RelicsTimeLimit, 40);
            var condition = go.AddComponent<CollectItemsTrialCondition>();
            var markers = new[] { Marker(go.transform, 3320), Marker(go.transform, 3460) };
            Engine.SetField(condition, "goalValue", markers.Length);
            Engine.SetField(condition, "positions", markers);
            Engine.SetField(condition, "prefab", RelicPrefab());
        }

        private static GameObject Marker(Transform parent, float x)
        {
            var marker = new GameObject("RelicPosition");
            marker.transform.SetParent(parent, false);
            marker.transform.position = new Vector2(x, 0);
            return marker;
        }

        private static CollectibleTrialItem RelicPrefab()
        {
            var go = new GameObject("Relic");
            var relic = go.AddComponent<CollectibleTrialItem>();
            Engine.SetField(relic, "displayName", Words("relic"));
            var trigger = LevelScene.PlayerTrigger(go.transform, new Vector2(20, 20), null, null);
            trigger.onFirstEnter.AddPersistentCall((System.Action)relic.Collect);
            Engine.MakePrefab(go);
            return relic;
        }

        // ---------------------------------------------------------------- menu

        /// <summary>
        /// The trial menu (built active: InteractionMenu hides itself in its Awake): the shrine's name, the list of
        /// its trials, and the selected trial's goal, time limit, best time and reward; escape goes back.
        /// </summary>
        private static void BuildTrialMenu(Transform hud)
        {
            var menu = LevelScene.HudMenu<TrialMenu>("TrialMenu", hud, new Vector2(440f, 240f));
            var root = (RectTransform)menu.transform;
            menu.onCancelPressed.AddListener(menu.GoBack);

            var list = LevelScene.Rect("TrialList", root, Vector2.zero, new Vector2(440f, 240f));
            Engine.SetField(menu, "trialList", list.gameObject);
            Engine.SetField(menu, "trialName", LevelScene.Graphic<TextMeshProUGUI>("Name", list, new Vector2(0f, 110f), new Vector2(200f, 16f)));
            var buttons = LevelScene.Rect("Buttons", list, new Vector2(-120f, 0f), new Vector2(200f, 200f));
            buttons.gameObject.AddComponent<VerticalLayoutGroup>();
            Engine.SetField(menu, "trialButtonContainer", buttons);
            Engine.SetField(menu, "toRebuild", new[] { buttons });
            Engine.SetField(menu, "buttonPrefab", OptionPrefab());

            var info = LevelScene.Rect("Info", list, new Vector2(110f, 0f), new Vector2(200f, 200f));
            Engine.SetField(menu, "infoLayoutElement", info.gameObject.AddComponent<LayoutElement>());
            Engine.SetField(menu, "goalText", LevelScene.Graphic<TextMeshProUGUI>("Goal", info, new Vector2(0f, 40f), new Vector2(200f, 80f)));
            var rewardTitle = LevelScene.Graphic<TextMeshProUGUI>("RewardTitle", info, new Vector2(0f, -50f), new Vector2(200f, 12f));
            var reward = LevelScene.Graphic<TextMeshProUGUI>("Reward", info, new Vector2(0f, -66f), new Vector2(200f, 12f));
            var icon = LevelScene.Graphic<Image>("RewardIcon", info, new Vector2(-90f, -66f), new Vector2(12f, 12f));
            Engine.SetField(menu, "rewardTitleText", rewardTitle);
            Engine.SetField(menu, "rewardText", reward);
            Engine.SetField(menu, "rewardIcon", icon);
            Engine.SetField(menu, "allRewardObjects", new[] { rewardTitle.gameObject, reward.gameObject, icon.gameObject });
            Engine.SetField(menu, "cantStartSound", LevelScene.Child<Audio.AudioEffect>(root, "CantStartSound"));
            foreach (var (field, entry) in new[] { ("timelimitString", "menu_time_limit"), ("bestTimeString", "menu_best_time"),
                ("secondsString", "menu_seconds"), ("rewardReceivedString", "menu_reward_received"), ("rewardString", "menu_reward"),
                ("crucibleDescriptionString", "menu_crucible") })
            {
                Engine.SetField(menu, field, Words(entry));
            }

            // The crucible's page: its start (to the list of the wave sets to start from), the checkpoint's menus beside it.
            var crucible = LevelScene.Rect("Crucible", root, Vector2.zero, new Vector2(440f, 240f));
            crucible.gameObject.SetActive(false);
            Engine.SetField(menu, "crucibleRoot", crucible.gameObject);
            var start = TitleScene.Button<MenuButton>("StartBTN", crucible, new Vector2(0f, 40f), null);
            start.SetTextIfAvailable(Words("crucible_start").GetLocalizedString());
            start.onClick.AddListener(menu.OpenTrialList);
            Engine.SetField(menu, "crucibleFirstButton", start);
            var mastery = LevelScene.MenuItem("MasteryBTN", crucible, new Vector2(0f, 0f), "checkpoint_masteries");
            var skills = LevelScene.MenuItem("SkillsBTN", crucible, new Vector2(0f, -20f), "checkpoint_skills");
            var runes = LevelScene.MenuItem("RunesBTN", crucible, new Vector2(0f, -40f), "checkpoint_runes");
            mastery.onClick.AddListener(Object.FindObjectOfType<MasteryMenu>(true).Open);
            skills.onClick.AddListener(Object.FindObjectOfType<SkillUIManager>(true).Open);
            runes.onClick.AddListener(Object.FindObjectOfType<ArtifactUIManager>(true).Open);
            Engine.SetField(menu, "masteryBtn", mastery);
            Engine.SetField(menu, "skillsBtn", skills);
            Engine.SetField(menu, "runesBtn", runes);
            // The page steps aside while one of those menus is over it, as the checkpoint menu does.
            Engine.SetField(menu, "hideWhenNotHandlingInput", true);
        }

        /// <summary>A trial's entry: its name, and the lock and completed icons beside it.</summary>
        private static TrialOptionUI OptionPrefab()
        {
            var option = TitleScene.Button<TrialOptionUI>("TrialOption", null, Vector2.zero, null);
            ((RectTransform)option.transform).sizeDelta = new Vector2(200f, 12f);
            Engine.SetField(option, "lockIcon", LevelScene.Graphic<Image>("Lock", option.transform, new Vector2(-90f, 0f), new Vector2(8f, 8f)));
            Engine.SetField(option, "completedIcon", LevelScene.Graphic<Image>("Completed", option.transform, new Vector2(90f, 0f), new Vector2(8f, 8f)));
            Engine.MakePrefab(option.gameObject);
            return option;
        }
    }
}
