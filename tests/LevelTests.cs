/*
 * Drives the running game from outside, as a player would. Each test resets the engine, clears its
 * profile slot and registers the scenes, then picks the slot and loads the last checkpoint. Input
 * goes in either as Program.Run lines such as "hold rightArrow 30", "press k 10", "wait 60" and
 * "release k", or through Engine.Press and Engine.Step, which advance a given number of frames.
 * The checks read positions, the FSM state, PlayerProfile.Current fields and the text that
 * Program.Screen() returns. The profile slot must be chosen before LoadAtLastCheckpoint, and
 * LevelManager.Player must be read only after the scene has been stepped.
 */
using System.Collections.Generic;
using System.IO;
using Combat;
using Host;
using NodeCanvas.StateMachines;
using NUnit.Framework;
using StandIn;
using UnityEngine;
using UnityEngine.Localization;
using Zalvavia.UI;

namespace Game.Tests
{
    /// <summary>
    /// The first level: a new profile starts it at its checkpoint with the profile's stats, the player runs and jumps
    /// under the keys, clings to a wall, rests at the checkpoint and talks to the villager (the interact key is the
    /// Block action's, k); j swings the weapon at the enemy until it dies and drops its money, k blocks its strike
    /// and f dashes; escape pauses the game under the in-game menu, and a dead player comes back at the checkpoint. The coin
    /// and the life shard picked up stay gone once the saved game is continued. The second level's HUD shows the controls
    /// and its checkpoint menu the shard counts, its swing plays the slash and holding up raises its camera, as the first
    /// level's do.
    /// </summary>
    public class LevelTests
    {
        // A slot no other test uses; DeleteProfile also clears slot + 10.
        private const int Slot = 43;

        /// <summary>
        /// Runs before every test, so that no scene, listener or saved profile from an earlier test
        /// decides where this one starts.
        /// </summary>
        [SetUp]
        public void SetUp()
        {
            Engine.Reset();
            // Set for the length of each test and cleared again in TearDown before the reset, so
            // the setting never outlives the test that set it.
            Engine.RethrowExceptions = true;
            // Deleting the slot before the test as well as after it means a save left behind by an
            // aborted run cannot change the new game's start.
            SaveSystem.DeleteProfile(Slot);
            // Scenes are registered after Engine.Reset, both here and in the restart test, so
            // LoadAtLastCheckpoint finds them.
            Scenes.Register();
        }

        [TearDown]
        public void TearDown()
        {
            Engine.RethrowExceptions = false;
            Engine.Reset();
            SaveSystem.DeleteProfile(Slot);
        }

        /// <summary>
        /// Loads the latest checkpoint of the slot's profile; the first test shows this is
        /// NewGameSceneID on an empty profile. It then steps 10 frames so the scene and the player
        /// are in place before Player is read.
        /// </summary>
        private static Fjor StartNewGame()
        {
            SaveSystem.SetCurrentProfile(Slot);
            LevelManager.LoadAtLastCheckpoint();
            Engine.Step(10);
            return LevelManager.Player;
        }

        [Test]
        public void NewGameStartsAtTheCheckpointWithTheProfileStats()
        {
            var player = StartNewGame();

            Assert.That(LevelManager.ActiveSceneID, Is.EqualTo(LevelManager.NewGameSceneID));
            Assert.That(player, Is.Not.Null);
            Assert.That(player.transform.position.x, Is.EqualTo(LevelScene.CheckpointPosition.x).Within(.01f));
            Assert.That(player.transform.position.y, Is.EqualTo(LevelScene.CheckpointPosition.y).Within(.01f));
            Assert.That(player.IsGrounded, Is.True);
            // A fresh profile starts with full health and full Rage at the BASE_MAX values, while
            // Fury has a positive maximum but starts empty.
            Assert.That(player.Health.MaxValue, Is.EqualTo(Fjor.BASE_MAX_HP));
            Assert.That(player.Health.CurrentValue, Is.EqualTo(Fjor.BASE_MAX_HP));
            Assert.That(player.Rage.MaxValue, Is.EqualTo(Fjor.BASE_MAX_MANA));
            Assert.That(player.Rage.CurrentValue, Is.EqualTo(Fjor.BASE_MAX_MANA));
            Assert.That(player.Fury.MaxValue, Is.GreaterThan(0));
            Assert.That(player.Fury.CurrentValue, Is.EqualTo(0));
            Assert.That(PlayerProfile.Current.visitedScenes, Does.Contain(LevelManager.NewGameSceneID));
        }

        [Test]
        public void PlayerRunsAndJumpsUnderTheKeys()
        {
            var player = StartNewGame();
            float startX = player.transform.position.x;

            // After holding right, the player must have moved more than 30 units and still be on
            // the floor at y 0, which the jump check below relies on as its ground height.
            Program.Run("hold rightArrow 30");
            Assert.That(player.transform.position.x, Is.GreaterThan(startX + 30));
            Assert.That(player.transform.position.y, Is.EqualTo(0).Within(.01f));

            float groundY = player.transform.position.y;
            // Just after the press the player must be airborne and over 30 units up. The wait then
            // gives the fall time to bring the player back to the same ground height.
            Program.Run("press space 8");
            Assert.That(player.IsGrounded, Is.False);
            Assert.That(player.transform.position.y, Is.GreaterThan(groundY + 30));
            Program.Run("wait 60");
            Assert.That(player.IsGrounded, Is.True);
            Assert.That(player.transform.position.y, Is.EqualTo(groundY).Within(.01f));
        }

        [Test]
        public void InteractingWithTheCheckpointSavesAndOpensItsMenuUntilEscape()
        {
            StartNewGame();

            // A single k at the checkpoint both records the scene as visited and latest checkpoint
            // and opens the CheckpointMenu; escape must then remove the menu.
            Program.Run("press k 10");
            Assert.That(PlayerProfile.Current.visitedCheckpoints, Does.Contain(LevelManager.NewGameSceneID));
            Assert.That(PlayerProfile.Current.sceneOfLatestCheckpoint, Is.EqualTo(LevelManager.NewGameSceneID));
            Assert.That(Object.FindObjectOfType<CheckpointMenu>(), Is.Not.Null);

            Program.Run("press escape 10");
            Assert.That(Object.FindObjectOfType<CheckpointMenu>(), Is.Null);
        }

        [Test]
        public void TalkingShowsTheVillagersLinesOneAfterAnother()
        {
            StartNewGame();
            // Resolves the villager's i-th line from LevelScene.Table when the test runs, so the
            // check follows whatever localized text is loaded rather than fixed wording.
            string Line(int i) => new LocalizedString(LevelScene.Table, LevelScene.VillagerLines[i]).GetLocalizedString();

            // Walks left to the villager. k opens the talk, and enter moves on to the second line.
            Program.Run("hold leftArrow 50");
            Program.Run("press k 120");
            Assert.That(Program.Screen(), Does.Contain(Line(0)));
            Program.Run("press enter 120");
            Assert.That(Program.Screen(), Does.Contain(Line(1)));
        }

        [Test]
        public void JumpingAgainstTheWallClingsToItAndSlidesSlowly()
        {
            var player = StartNewGame();
            // Holding left long enough brings the player up against the wall on that side.
            Program.Run("hold leftArrow 200");

            // Left stays held through the jump and the steps after it, so the player keeps pushing
            // into the wall; it is let go only after the slide has been measured.
            Engine.Press("<Keyboard>/leftArrow");
            Program.Run("hold space 12");
            Engine.Step(10);
            // The current NodeCanvas state is cast to FSMState to read its name, which must be
            // "WallCling".
            Assert.That(((FSMState)player.FSMOwner.GetCurrentState()).name, Is.EqualTo("WallCling"));
            Assert.That(player.WallClinging, Is.True);
            // The drop over the next 30 steps must be above 0 and below 5, so the player slides
            // down rather than sticking or falling.
            float y = player.transform.position.y;
            Engine.Step(30);
            Program.Run("release leftArrow");
            // Falling freely, half a second takes the player down more than 30 px.
            Assert.That(y - player.transform.position.y, Is.GreaterThan(0f).And.LessThan(5f));
        }

        /// <summary>The level's enemy, with the player put on the floor the given distance to its left.</summary>
        private static Combatant EnemyWithPlayerAt(Fjor player, float distance)
        {
            // Finds the enemy by its object name. Unity's GameObject.Find returns null when
            // nothing has that name, so GetComponent would then fail.
            var enemy = GameObject.Find("ENEMY_Walker").GetComponent<Combatant>();
            // Places the player at y 0, the floor, directly to the enemy's left.
            player.Movement.SetPosition(new Vector2(enemy.transform.position.x - distance, 0));
            return enemy;
        }

        [Test]
        public void SwingingAtTheEnemyTakesItsHealthUntilItDiesAndDropsItsMoney()
        {
            var player = StartNewGame();
            // 45 units is close enough for a swing to reach the enemy.
            var enemy = EnemyWithPlayerAt(player, 45);
            var died = new List<Combatant>();
            void OnDied(EnemyDiedEvent e) => died.Add(e.comb);
            // The listener is removed in the finally block, so a failed assertion cannot leave it
            // subscribed for later tests.
            EventCenter.AddListener<EnemyDiedEvent>(OnDied);
            try
            {
                int health = enemy.Health.CurrentValue;
                // Each press must lower health by exactly SwingDamage, so the loop cannot spin on
                // a missed swing. For example, 30 health with 10 damage goes 30, 20, 10, 0 and
                // stops after three swings.
                while (!enemy.IsDead)
                {
                    Program.Run("press j 20");
                    Assert.That(enemy.Health.CurrentValue, Is.EqualTo(health - LevelScene.SwingDamage), "each swing lands once");
                    health = enemy.Health.CurrentValue;
                }
                Assert.That(health, Is.LessThanOrEqualTo(0));
                // One more swing at the dead enemy must not raise a second EnemyDiedEvent; the
                // list must hold that enemy exactly once.
                Program.Run("press j 20");
                Assert.That(died, Is.EqualTo(new[] { enemy }));

                int money = PlayerProfile.Current.currency;
                // Walks over the dropped money and waits for it to be collected. Currency must
                // grow by exactly MoneyDrop.
                Program.Run("hold rightArrow 40");
                Program.Run("wait 30");
                Assert.That(PlayerProfile.Current.currency, Is.EqualTo(money + enemy.MoneyDrop));
            }
            finally
            {
                EventCenter.RemoveListener<EnemyDiedEvent>(OnDied);
            }
        }

        [Test]
        public void HoldingBlockTakesTheEnemyStrikeWithoutDamage()
        {
            var player = StartNewGame();
            int blocks = 0;
            // Counts every non-perfect block the player makes.
            player.onDidNonPerfectBlock.DynamicCalls += hit => blocks++;
            EnemyWithPlayerAt(player, 30);
            int health = player.Health.CurrentValue;
            int mana = player.Rage.CurrentValue;

            // Holds k through the enemy's windup plus 0.2 s, converted to frames and truncated. If
            // WindupDuration were 0.5 s and FrameTime 1/60 s, that would be (int)(0.7 * 60) = 42
            // steps.
            Engine.Press("<Keyboard>/k");
            Engine.Step((int)((EnemyPatrolGraph.WindupDuration + .2f) / Engine.FrameTime));
            // The player must still be in the Block state when the strike lands; only then is k
            // released.
            Assert.That(((FSMState)player.FSMOwner.GetCurrentState()).name, Is.EqualTo("Block"));
            Program.Run("release k");

            // Exactly one block, no health lost, and some Rage spent.
            Assert.That(blocks, Is.EqualTo(1));
            Assert.That(player.Health.CurrentValue, Is.EqualTo(health));
            Assert.That(player.Rage.CurrentValue, Is.LessThan(mana), "a block costs mana");
        }

        [Test]
        public void DashingMovesFartherThanRunningInTheSameTime()
        {
            var player = StartNewGame();
            float x = player.transform.position.x;
            // The run is measured over 20 frames. The wait of 30 lets the player stop before the
            // dash is measured over the same count, and the dash must beat the run by half again
            // while staying at y 0.
            Program.Run("hold rightArrow 20");
            float run = player.transform.position.x - x;

            Program.Run("wait 30");
            x = player.transform.position.x;
            Program.Run("press f 20");
            float dash = player.transform.position.x - x;

            Assert.That(run, Is.GreaterThan(0));
            Assert.That(dash, Is.GreaterThan(run * 1.5f));
            Assert.That(player.transform.position.y, Is.EqualTo(0).Within(.01f));
        }

        [Test]
        public void EscapePausesUnderTheInGameMenuAndEscapeAgainResumes()
        {
            StartNewGame();
            string Entry(string entry) => new LocalizedString(TitleScene.Table, entry).GetLocalizedString();

            // Escape must set Time.timeScale to 0 and show the in-game menu with its first entry
            // selected; downArrow then selects the last-checkpoint entry. The entry texts come
            // from TitleScene.Table.
            Program.Run("press escape 10");
            Assert.That(Time.timeScale, Is.EqualTo(0f));
            Assert.That(Program.Screen(), Does.Contain("selected: " + Entry("pause_continue")));
            Program.Run("press downArrow");
            Assert.That(Program.Screen(), Does.Contain("selected: " + Entry("pause_last_checkpoint")));

            // A second escape must restore timeScale to 1 and remove the menu text from the
            // screen.
            Program.Run("press escape 10");
            Assert.That(Time.timeScale, Is.EqualTo(1f));
            Assert.That(Program.Screen(), Does.Not.Contain(Entry("pause_continue")));
        }

        [Test]
        public void WhenThePlayerDiesTheLevelLoadsAgainWithThePlayerAtTheCheckpoint()
        {
            var player = StartNewGame();
            Program.Run("hold rightArrow 30");
            var enemy = GameObject.Find("ENEMY_Walker").transform;
            // A Hit whose damage equals the player's current health kills the player in one Apply,
            // with the enemy's transform given as its sources.
            var hit = new GameObject("Strike").AddComponent<Hit>();
            hit.damage = player.Health.CurrentValue;
            hit.Apply(enemy, enemy, player);
            Assert.That(player.IsDead, Is.True);

            // Waits out DeathReloadDelay in frames, plus 10 more so the reload can finish before
            // Player is read again.
            Engine.Step((int)(LevelScene.DeathReloadDelay / Engine.FrameTime) + 10);
            var respawned = LevelManager.Player;
            // The reload creates a new player object at full health at the checkpoint's x, rather
            // than reviving the old one.
            Assert.That(respawned, Is.Not.EqualTo(player));
            Assert.That(respawned.IsDead, Is.False);
            Assert.That(respawned.Health.CurrentValue, Is.EqualTo(respawned.Health.MaxValue));
            Assert.That(respawned.transform.position.x, Is.EqualTo(LevelScene.CheckpointPosition.x).Within(.01f));
        }

        [Test]
        public void ThePickedUpCoinAndLifeShardAreGoneWhenTheSavedGameLoadsAgain()
        {
            StartNewGame();
            // Holding right for 150 crosses both the coin and the life shard, giving exactly 10
            // currency and one shard.
            Program.Run("hold rightArrow 150");
            Assert.That((PlayerProfile.Current.currency, PlayerProfile.Current.lifeShardsCollected), Is.EqualTo((10, 1)));

            // A restart: the profile is read again from its file.
            Engine.Reset();
            // ResetCurrentProfile comes between the reset and StartNewGame, so that StartNewGame's
            // SetCurrentProfile loads the slot again.
            SaveSystem.ResetCurrentProfile();
            Scenes.Register();
            StartNewGame();
            // Both pickups must be missing from the reloaded scene, and walking the same path must
            // leave the totals at (10, 1).
            Assert.That(GameObject.Find("Money_150"), Is.Null);
            Assert.That(Object.FindObjectOfType<CollectibleMaxHP>(), Is.Null);
            Program.Run("hold rightArrow 150");
            Assert.That((PlayerProfile.Current.currency, PlayerProfile.Current.lifeShardsCollected), Is.EqualTo((10, 1)));
        }

        [Test]
        public void TheSecondLevelShowsTheControlsAndItsCheckpointMenuTheShardCounts()
        {
            SaveSystem.SetCurrentProfile(Slot);
            // Setting the latest checkpoint in memory before LoadAtLastCheckpoint is enough to
            // start in the second level; nothing is saved first.
            PlayerProfile.Current.sceneOfLatestCheckpoint = SecondLevel.SceneID;
            LevelManager.LoadAtLastCheckpoint();
            Engine.Step(10);
            // The HUD text must name the scene and list the three control labels.
            Assert.That(Program.Screen(), Does.Contain("scene: " + SecondLevel.SceneID).And.Contain("Heal | Skill 1 | Skill 2"));

            Program.Run("press k 10");
            // k opens the checkpoint menu, whose text must show the rune and heal entries with
            // both shard counts at zero.
            Assert.That(Program.Screen(), Does.Contain("Runes | Heal | 0 / 3 | 0 / 2"));
            Program.Run("press escape 10");
        }

        [Test]
        public void TheSecondLevelsSwingPlaysItsSlashAndHoldingUpRaisesTheCamera()
        {
            SaveSystem.SetCurrentProfile(Slot);
            PlayerProfile.Current.sceneOfLatestCheckpoint = SecondLevel.SceneID;
            LevelManager.LoadAtLastCheckpoint();
            // Thirty frames let the camera settle before its resting height is read.
            Engine.Step(30);
            float resting = Camera.main.transform.position.y;
            Assert.That(resting, Is.GreaterThan(0), "the blender's base offset");

            // Three frames after j, the slash effect's instance must exist. Holding up must then
            // raise the camera more than 50 units above its resting height.
            Program.Run("press j 3");
            Assert.That(GameObject.Find("SlashAnimationFX_Instance"), Is.Not.Null);
            Program.Run("hold upArrow 90");
            Assert.That(Camera.main.transform.position.y, Is.GreaterThan(resting + 50f));
        }
    }
}
