// The level's cutscene, built from code as its scene file would hold it: a trigger at x = 6920 whose first enter
// plays a timeline (one TimeDilationTrack whose clip slows time while it plays) through a PlayableDirector, and
// enters the ScenarioManager's scenario (the stand-in player, which holds cinematic mode on, shown in the player's
// place); when the timeline stops, the scenario ends and the PrologueDemoEndHandler runs (not a demo: the
// announcement's hero line, from the "Level" table). Beside it the PlayerPrologueInitializer, which in this scene
// gives the player back its own sword and removes itself.
using StandIn;
using UltEvents;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Zalvavia.UI;

namespace Host
{
    public static class CinematicsPart
    {
        public const float CutsceneX = 6920;

        /// <summary>The time scale the cutscene's clip sets, from its start to its end after the trigger.</summary>
        public const float SlowTimeScale = .3f;
        public const double ClipStart = .5, ClipDuration = 1.5;

        public static void Build()
        {
            var root = new GameObject("Cutscene");
            root.transform.position = new Vector2(CutsceneX, 0);

            var director = root.AddComponent<PlayableDirector>();
            director.playableAsset = Timeline();

            var fake = new GameObject("FakeFjor");
            fake.transform.SetParent(root.transform, false);
            fake.AddComponent<SpriteRenderer>();
            fake.AddComponent<Flippable>();
            // Cinematic mode is on while the stand-in player is shown.
            fake.AddComponent<CinematicModeController>();
            fake.SetActive(false);
            var scenario = root.AddComponent<ScenarioManager>();
            Engine.SetField(scenario, "fakeFjor", fake);

            var endHandler = root.AddComponent<PrologueDemoEndHandler>();
            Engine.SetField(Object.FindObjectOfType<AnnouncementUI>(true), "firstHeroMidScreenLine", new LocalizedString(LevelScene.Table, "hero_line"));
            endHandler.ifNotDemo.AddPersistentCall((System.Action)AnnouncementUI.ShowFirstHeroMidScreenLine);
            var demoMenu = TitleScene.Menu<SelectDemoModeMenu>("SelectDemoModeMenu", root.transform);
            endHandler.ifDemo.AddPersistentCall((System.Action)demoMenu.Open);

            var trigger = LevelScene.PlayerTrigger(root.transform, new Vector2(40, 80), null, null);
            trigger.onFirstEnter.AddPersistentCall((System.Action)director.Play);
            trigger.onFirstEnter.AddPersistentCall((System.Action)scenario.EnterScenario);
            director.stopped += _ =>
            {
                scenario.ExitScenario();
                endHandler.Do();
            };

            var prologue = new GameObject("PlayerPrologueInitializer");
            prologue.SetActive(false);
            Engine.SetField(prologue.AddComponent<PlayerPrologueInitializer>(), "player", LevelManager.Player);
            prologue.SetActive(true);
        }

        /// <summary>The cutscene's timeline: one time dilation clip, easing in and out over a quarter second.</summary>
        private static TimelineAsset Timeline()
        {
            var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
            var clip = timeline.CreateTrack<TimeDilationTrack>(null, "Time").CreateClip<TimeDilationClip>();
            clip.start = ClipStart;
            clip.duration = ClipDuration;
            clip.easeInDuration = clip.easeOutDuration = .25;
            ((TimeDilationClip)clip.asset).template.timeScale = SlowTimeScale;
            return timeline;
        }
    }
}
