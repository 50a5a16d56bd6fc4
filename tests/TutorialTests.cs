/*
 * Plays the first and second levels from the slot's profile using key commands. It checks tutorial
 * and hint panels through screen text, Time.timeScale and the key icon image, achievements through
 * captured console lines and the saved file, and world flags through the profile. SetUp and
 * TearDown form a pair: one moves into a fresh temp directory, redirects Console and clears
 * AchievementManager.prf; the other undoes each of those and restores the two options the tests
 * change. SetPreference writes PlayerPreferences' static fields by reflection and raises the
 * display-mode event, so visible UI updates at once.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using NodeCanvas.StateMachines;
using NUnit.Framework;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Zalvavia.Input;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// The level's achievements, tutorials and hints (host/AchievementsPart.cs, TutorialsPart.cs, HintsPart.cs): killing
    /// the walker unlocks its achievement once, saved and loaded again; the map pickup shows its tutorial with the map
    /// key until enter, and none with tutorials off; the walker's wind-up shows the block prompt before its strike,
    /// and the block key then blocks it, and the dash prompt, after which the dash goes through the strike; the sword
    /// in the second level raises its flag once, saved, and unlocks getSword, after which the Firestorm hint shows
    /// while the player is at it; the controls display follows its option. Each test runs in its own empty working
    /// directory, as the achievement file and the options are shared by all profiles.
    /// </summary>
    public class TutorialTests : ProfileFixture
    {
        protected override int Slot => 341;

        /// <summary>
        /// _previousDirectory is restored in TearDown, and _runDirectory is then deleted with
        /// everything written into it.
        /// </summary>
        private string _previousDirectory;
        private string _runDirectory;
        /// <summary>
        /// _console keeps the real console writer so it can be put back; _log collects every
        /// console line, including the achievement messages that tests count.
        /// </summary>
        private TextWriter _console;
        private StringWriter _log;

        [SetUp]
        public void StartInOwnDirectory()
        {
            _previousDirectory = Directory.GetCurrentDirectory();
            // The test's ID makes the directory name unique to each test.
            _runDirectory = Path.Combine(Path.GetTempPath(), "tutorials-" + TestContext.CurrentContext.Test.ID);
            Directory.CreateDirectory(_runDirectory);
            Directory.SetCurrentDirectory(_runDirectory);
            _console = Console.Out;
            _log = new StringWriter();
            Console.SetOut(_log);
            // Clearing the static achievement profile stops achievements loaded or unlocked in an
            // earlier test from carrying into this one.
            AchievementManager.prf = null;
        }

        [TearDown]
        public void LeaveOwnDirectory()
        {
            // The options are set back even when the test failed, because they are static and
            // would otherwise leak into the tests that follow.
            Console.SetOut(_console);
            Engine.Reset();
            AchievementManager.prf = null;
            SetPreference("_showTutorials", true);
            SetPreference("_controlsIngameDisplayMode", ControlsIngameDisplayMode.ShowOnlySkills);
            Directory.SetCurrentDirectory(_previousDirectory);
            Directory.Delete(_runDirectory, true);
        }

        /// <summary>Sets an option as the Game options menu does (the level has no PlayerPreferences to save it).</summary>
        private static void SetPreference(string field, object value)
        {
            // The target is null because the fields are static. A mistyped name makes GetField
            // return null, and SetValue then throws.
            typeof(PlayerPreferences).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
            EventCenter.Invoke(new IngameControlsDisplayModeChangedEvent());
        }


        /// <summary>
        /// Finds the key icon Image on a numbered line of the tutorial panel.
        /// </summary>
        private static Image Key(int line) =>
            Object.FindObjectOfType<TutorialPresenter>().transform.Find($"TextContainer/Line{line}/Key").GetComponent<Image>();

        [Test]
        public void KillingTheWalkerUnlocksItsAchievementOnceSavedAndLoadedOnTheNextStart()
        {
            // The level is played twice. Between starts, prf is cleared and the engine reset, so
            // the second start reads achievements back from the saved file. The log must then hold
            // exactly one unlock message across both starts.
            for (int start = 0; start < 2; start++)
            {
                var player = StartLevel();
                var walker = GameObject.Find("ENEMY_Walker").GetComponent<Combat.Combatant>();
                // The player stands 45 units left of the walker on the floor and swings up to ten
                // times, 20 frames per swing, until the walker dies.
                player.Movement.SetPosition(new Vector2(walker.transform.position.x - 45, 0));
                for (int swing = 0; swing < 10 && !walker.IsDead; swing++)
                {
                    Program.Run("press j 20");
                }
                Assert.That(walker.IsDead, Is.True);
                Assert.That(AchievementManager.prf.unlockedIDs, Does.Contain("killEnemyCount"));
                Engine.Reset();
                AchievementManager.prf = null;
            }

            Assert.That(_log.ToString().Split('\n').Count(l => l.Trim() == "Achievement Unlocked! killEnemyCount"), Is.EqualTo(1));
            Assert.That(File.ReadAllText(Path.Combine(Application.persistentDataPath, "achievs.prs")), Does.Contain("killEnemyCount"));
        }

        [Test]
        public void TheMapPickupPausesWithItsTutorialAndTheMapKeyUntilEnter()
        {
            var player = StartLevel();
            // Starting 20 units left of the pickup, the player walks right for 10 frames, and the
            // 200-frame wait lets the pickup open its tutorial. A timeScale of 0 shows the game is
            // paused.
            player.Movement.SetPosition(TutorialsPart.MapPickupPosition + new Vector2(-20, 0));
            Program.Run("hold rightArrow 10");
            Program.Run("wait 200");

            Assert.That(Time.timeScale, Is.EqualTo(0));
            Assert.That(Program.Screen(), Does.Contain("You found a map of this land. | Open it with | Continue"));
            Assert.That(Key(2).sprite, Is.SameAs(InputIcons.GetSprite("m")));
            Assert.That(Key(2).gameObject.activeInHierarchy, Is.True);

            // Enter closes the panel, and time runs again at scale 1.
            Program.Run("press enter 30");
            Assert.That(Time.timeScale, Is.EqualTo(1));
            Assert.That(Program.Screen(), Does.Not.Contain("Open it with"));
        }

        [Test]
        public void WithTutorialsOffThePickupShowsNone()
        {
            var player = StartLevel();
            // The option is switched off after the level has loaded; the map flag is still raised,
            // but no panel appears and time keeps running.
            SetPreference("_showTutorials", false);
            player.Movement.SetPosition(TutorialsPart.MapPickupPosition + new Vector2(-20, 0));
            Program.Run("hold rightArrow 10");
            Program.Run("wait 200");

            Assert.That(PlayerProfile.HasWorldFlag(TutorialsPart.MapFlag), Is.True);
            Assert.That(Time.timeScale, Is.EqualTo(1));
            Assert.That(Program.Screen(), Does.Not.Contain("You found a map"));
        }

        [Test]
        public void TheWalkersWindupShowsTheBlockPromptBeforeTheStrikeAndTheBlockKeyBlocksIt()
        {
            var player = StartLevel();
            // Five units inside the right edge of the block area, the 300-frame wait lets the
            // walker start its wind-up.
            player.Movement.SetPosition(new Vector2(TutorialsPart.BlockAreaRight - 5, 0));
            Program.Run("wait 300");

            Assert.That(Time.timeScale, Is.EqualTo(0));
            Assert.That(Program.Screen(), Does.Contain("It is about to strike! | Block with | Continue"));
            Assert.That(Key(2).sprite, Is.SameAs(InputIcons.GetSprite("k")));
            Assert.That(player.Health.CurrentValue, Is.EqualTo(player.Health.MaxValue), "the prompt comes before the strike");

            // Enter does not continue here. A single frame of the block key both resumes time and
            // puts the player in PerfectBlock.
            Program.Run("press enter 5");
            Assert.That(Time.timeScale, Is.EqualTo(0), "the block key, not enter, goes on");
            Program.Run("press k 1");
            Assert.That(Time.timeScale, Is.EqualTo(1));
            Assert.That(((FSMState)player.FSMOwner.GetCurrentState()).name, Is.EqualTo("PerfectBlock"));
            Program.Run("wait 30");
            Assert.That(player.Health.CurrentValue, Is.EqualTo(player.Health.MaxValue), "the strike is blocked");
        }

        [Test]
        public void TheWalkersWindupShowsTheDashPromptBeforeTheStrikeAndTheDashGoesThroughIt()
        {
            var player = StartLevel();
            var walker = GameObject.Find("ENEMY_Walker").GetComponent<Combat.Combatant>();
            // Player and walker are placed 45 units apart, close enough for the walker's wind-up
            // to raise the dash prompt within 60 frames.
            player.Movement.SetPosition(new Vector2(455, 0));
            walker.Movement.SetPosition(new Vector2(500, 0));
            Program.Run("wait 60");

            Assert.That(Time.timeScale, Is.EqualTo(0));
            Assert.That(Program.Screen(), Does.Contain("Dash through its strikes with"));
            Assert.That(player.Health.CurrentValue, Is.EqualTo(player.Health.MaxValue), "the prompt comes before the strike");

            Program.Run("wait 120");
            // The dash key is pressed; 40 frames later the player must be past the walker with
            // full health.
            Program.Run("press f");
            Program.Run("wait 40");
            Assert.That(player.transform.position.x, Is.GreaterThan(walker.transform.position.x), "past the walker");
            Assert.That(player.Health.CurrentValue, Is.EqualTo(player.Health.MaxValue), "the dash goes through the strike");
        }

        [Test]
        public void TheSwordInTheSecondLevelRaisesItsFlagOnceSavedAndUnlocksGetSword()
        {
            // Pointing the latest checkpoint at the second level makes StartLevel load that level.
            PlayerProfile.Current.sceneOfLatestCheckpoint = SecondLevel.SceneID;
            var player = StartLevel();
            player.Movement.SetPosition(SecondLevel.SwordPosition - new Vector2(20, 0));
            Program.Run("hold rightArrow 20");
            // The flag is read from the slot's saved profile, so the pickup must have saved it,
            // not only set it in memory.
            Assert.That(SaveSystem.GetProfile(Slot).worldFlags, Does.Contain("received_sword"));

            Engine.Reset();
            // After the reset the level is loaded again, and the pickup's object must be absent
            // because the flag was saved.
            StartLevel();
            Assert.That(GameObject.Find("MiscCollect_" + SecondLevel.SwordFlag), Is.Null, "gone on load once received");
            Assert.That(_log.ToString().Split('\n').Count(l => l.Trim() == "Achievement Unlocked! getSword"), Is.EqualTo(1));
        }

        [Test]
        public void OnceTheSwordIsReceivedTheFirestormHintShowsAtItsTriggerAndGoesWhenThePlayerWalksOn()
        {
            // The flag is set before the level loads, so the hint is live from the start.
            PlayerProfile.AddWorldFlag(SecondLevel.SwordFlag);
            var player = StartLevel();
            var hint = GameObject.Find("FirestormHint").GetComponentInChildren<CanvasGroup>();
            // Starting 80 units left of the hint, 30 frames of walking bring the player into its
            // trigger and full alpha; 90 more carry the player past it, and it fades to 0.
            player.Movement.SetPosition(HintsPart.FirestormHintPosition - new Vector2(80, 0));
            Program.Run("hold rightArrow 30");
            Assert.That(hint.alpha, Is.EqualTo(1));
            Program.Run("hold rightArrow 90");
            Assert.That(hint.alpha, Is.EqualTo(0));
        }

        [Test]
        public void ForceBlockPutsTheStandingPlayerInItsBlock()
        {
            var player = StartLevel();
            // One frame after FORCE_BLOCK, the standing player's state machine is in PerfectBlock.
            player.FSMOwner.SendEvent("FORCE_BLOCK");
            Engine.Step(1);
            Assert.That(((FSMState)player.FSMOwner.GetCurrentState()).name, Is.EqualTo("PerfectBlock"));
        }

        [Test]
        public void TheControlsDisplayShowsTheBottomLeftControlsOnlyWhenTheOptionShowsAll()
        {
            StartLevel();
            var display = Object.FindObjectOfType<IngameControlsDisplay>();
            // Under the default ShowOnlySkills option, the attack entry is inactive and only the
            // skill controls show.
            Assert.That(display.transform.Find("attack").gameObject.activeSelf, Is.False);
            Assert.That(Program.Screen(), Does.Contain("Skill 1 | Skill 2").And.Not.Contain("Attack"));

            // Each change shows on screen at once, because SetPreference raises the display-mode
            // event.
            SetPreference("_controlsIngameDisplayMode", ControlsIngameDisplayMode.ShowAll);
            Assert.That(Program.Screen(), Does.Contain("Skill 1 | Skill 2 | Attack | Dash | Block | Swap weapon"));

            SetPreference("_controlsIngameDisplayMode", ControlsIngameDisplayMode.ShowOnlySkills);
            Assert.That(Program.Screen(), Does.Not.Contain("Attack"));
        }
    }
}
