/*
 * Drives the level's trial shrines with the program's key and wait commands, then checks the
 * screen text, the arena walls, the live enemies, the dropped coins and the saved profile that
 * each trial leaves behind. Every test first calls StartAt, which needs the scenes registered in
 * SetUp. ArenaEnemies and ArenaClosed read the live scene, so a test can kill a wave with Die and
 * check the walls directly. Condition and Case build a lone trial condition outside any trial and
 * route its succeed and fail events into a string the test reads back. Killed supplies made-up
 * kills, so each condition's rule can be tested on exact positions and factions.
 */
using System.Linq;
using Combat;
using Host;
using NUnit.Framework;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The level's shrines of trials: k at the shrine lists its trials; the arena fight closes the arena, spawns its
    /// waves, and once they are defeated announces "Trial complete", opens the arena, drops the reward (its coins come
    /// to rest at the shrine and all reach the player) and saves the best time, which the menu shows again after a
    /// restart; the relics' timer or "Abandon trial" fails a trial with no reward; the Crucible's Masteries, Skills and
    /// Runes open their menus; the warden's fight shows the boss bar until the warden dies.
    /// </summary>
    public class TrialTests : ProfileFixture
    {
        // A slot no other test uses; DeleteProfile also clears slot + 10.
        protected override int Slot => 301;

        /// <summary>
        /// Runs before each test so that every level load finds its scenes; the best-time test
        /// registers them again after its own Engine.Reset.
        /// </summary>
        [SetUp]
        public void RegisterTheScenes()
        {
            Scenes.Register();
        }

        /// <summary>Loads the level from the slot's profile and puts the player at the shrine.</summary>
        private Fjor StartAt(Vector2 shrine)
        {
            // The profile must be current before loading, because the level is loaded from that
            // profile's last checkpoint.
            SaveSystem.SetCurrentProfile(Slot);
            LevelManager.LoadAtLastCheckpoint();
            // Ten frames let the loaded level settle before the player is moved, and five more let
            // the move take effect before the caller's first command.
            Engine.Step(10);
            LevelManager.Player.Movement.SetPosition(shrine);
            Engine.Step(5);
            return LevelManager.Player;
        }

        /// <summary>
        /// Only enemies still alive are counted, so the dead of one wave do not swell the count of
        /// the next.
        /// </summary>
        private static Combatant[] ArenaEnemies() =>
            Object.FindObjectsOfType<Combatant>().Where(c => c.IsArenaEnemy && !c.IsDead).ToArray();

        /// <summary>
        /// All is true on an empty set, so a scene with no walls also counts as closed.
        /// </summary>
        private static bool ArenaClosed() => Object.FindObjectsOfType<EmergingWall>().All(w => w.Active);

        [Test]
        public void WinningTheArenaFightGivesItsRewardAndSavesItsBestTime()
        {
            StartAt(TrialsPart.ShrinePosition);
            Program.Run("press k 10");
            StringAssert.Contains("Arena fight", Program.Screen());
            StringAssert.Contains("Defeat all enemies", Program.Screen());

            // Enter starts the highlighted arena fight, and 90 frames give the walls time to
            // become active before ArenaClosed is checked.
            Program.Run("press enter 90");
            Assert.IsTrue(ArenaClosed());
            // The waves hold 2 and then 1 enemies. Each wave is killed at once with Die, and the
            // 90 frames that follow let the next wave spawn or, after the last wave, let the trial
            // complete.
            foreach (int count in new[] { 2, 1 })
            {
                var wave = ArenaEnemies();
                Assert.AreEqual(count, wave.Length);
                foreach (var enemy in wave)
                {
                    enemy.Die(null);
                }
                Program.Run("wait 90");
            }
            StringAssert.Contains("Trial complete", Program.Screen());
            Assert.IsFalse(Object.FindObjectsOfType<EmergingWall>().Any(w => w.Active));
            // Walking left and then back right sweeps the player over the dropped coins. The
            // currency is only checked as at least the reward because the enemies' drops add to it
            // too.
            Program.Run("hold leftArrow 10");
            Program.Run("hold rightArrow 20");
            Program.Run("wait 60");
            Assert.That(PlayerProfile.Current.currency, Is.GreaterThanOrEqualTo(TrialsPart.ArenaFightReward));

            // Single fails unless exactly one completion was written to the slot's saved profile,
            // so this checks the disk copy and not only the one in memory.
            var saved = SaveSystem.GetProfile(Slot).combatTrialsCompleted.Single();
            Assert.AreEqual((TrialsPart.ShrineID, TrialsPart.ArenaFight), (saved.trialGroupID, saved.battleID));
            Assert.That(saved.recordTime, Is.GreaterThan(0));
            // Once the arena fight is won, the shrine's list opens with The Warden selected.
            Program.Run("press k 10");
            StringAssert.Contains("selected: The Warden", Program.Screen());

            // A reset and a fresh load from the slot act as a restart, so the reward mark and the
            // best time below can only come from the saved profile.
            Engine.Reset();
            Scenes.Register();
            StartAt(TrialsPart.ShrinePosition);
            Program.Run("press k 10");
            // Up arrow moves the selection from The Warden back to the arena fight, whose entry
            // carries the best time.
            Program.Run("press upArrow 5");
            StringAssert.Contains("Reward received", Program.Screen());
            // The menu shows the record rounded to two places; for example, 12.3456 appears as
            // "Best time: 12.35s".
            StringAssert.Contains($"Best time: {System.Math.Round(saved.recordTime, 2)}s", Program.Screen());
        }

        [Test]
        public void TheCruciblesEntriesOpenTheMasterySkillAndRuneMenusAndEscapeComesBack()
        {
            StartAt(TrialsPart.CruciblePosition);
            Program.Run("press k 10");
            foreach (var opened in new[] { "selected: Double jump", "selected: Heal", "Heal | Runes |" })
            {
                Program.Run("press downArrow 3");
                Program.Run("press enter 10");
                StringAssert.Contains(opened, Program.Screen());
                Program.Run("press escape 10");
                StringAssert.Contains("Enter the crucible", Program.Screen());
            }
        }

        [Test]
        public void TheArenaFightsMoneyComesToRestAtTheShrineAndAllOfItReachesThePlayerComingBack()
        {
            var player = StartAt(TrialsPart.ShrinePosition);
            // money is the currency before the trial, and drops adds up the share of each enemy's
            // money that the trial banks, so the final total can be checked exactly.
            int money = PlayerProfile.Current.currency, drops = 0;
            Program.Run("press k 10");
            Program.Run("press enter 90");
            // Out of the coins' magnet reach while the money drops.
            player.Movement.SetPosition(TrialsPart.ShrinePosition + new Vector2(200, 0));
            for (int wave = 0; wave < 2; wave++)
            {
                // Each MoneyDrop is read before that enemy dies. For example, a MoneyDrop of 7
                // banks RoundToInt(5.6) = 6.
                foreach (var enemy in ArenaEnemies())
                {
                    // The trial banks 80% of each enemy's drop (Fight.OnEnemyDied).
                    drops += Mathf.RoundToInt(enemy.MoneyDrop * .8f);
                    enemy.Die(null);
                }
                Program.Run("wait 90");
            }
            // Unity names instantiated copies with a "(Clone)" suffix, so this keeps only the
            // coins spawned by the reward and skips any placed in the level.
            var coins = Object.FindObjectsOfType<MoneyCollectible>().Where(c => c.name.EndsWith("(Clone)")).ToArray();
            Assert.That(coins, Is.Not.Empty);
            foreach (var coin in coins)
            {
                // Every coin must lie still, with the bottom of its collider at floor height 0 and
                // within 40 units of the shrine's x.
                Assert.That(coin.GetComponent<Rigidbody2D>().velocity, Is.EqualTo(Vector2.zero));
                Assert.That(coin.GetComponent<CircleCollider2D>().bounds.min.y, Is.EqualTo(0).Within(.01f), "on the floor");
                Assert.That(coin.transform.position.x, Is.EqualTo(TrialsPart.ShrinePosition.x).Within(40));
            }

            // spawnSound and its _playedHere flag are non-public, so they are read by reflection
            // to confirm that the reward's spawn sound played.
            var spawnSound = Engine.GetField<Audio.AudioEffect>(Object.FindObjectOfType<DropSpawner>(), "spawnSound");
            Assert.That(Engine.GetField<bool>(spawnSound, "_playedHere"), Is.True, "the reward's spawn sound");

            // Walking left for 90 frames brings the player back from 200 units right of the shrine
            // to the resting coins, and the 60-frame wait lets them arrive. Equality then proves
            // that every coin reached the player.
            Program.Run("hold leftArrow 90");
            Program.Run("wait 60");
            Assert.That(PlayerProfile.Current.currency, Is.EqualTo(money + TrialsPart.ArenaFightReward + drops));
        }

        [Test]
        public void TheTimerOrAbandoningFailsATrialWithNoRewardAndOpensTheArena()
        {
            StartAt(TrialsPart.RelicShrinePosition);
            int money = PlayerProfile.Current.currency;
            Program.Run("press k 10");
            Program.Run("press enter 40");
            StringAssert.Contains("Collect 2 relics (0/2)", Program.Screen());
            // The time limit is in seconds, so multiplying by 60 gives the number of frames that
            // runs the relics timer out.
            Program.Run($"wait {TrialsPart.RelicsTimeLimit * 60}");
            StringAssert.Contains("Trial failed", Program.Screen());

            // The player is moved to the arena shrine and waits 120 frames before opening its
            // list.
            LevelManager.Player.Movement.SetPosition(TrialsPart.ShrinePosition);
            Program.Run("wait 120");
            Program.Run("press k 10");
            Program.Run("press enter 90");
            Assert.IsTrue(ArenaClosed());
            // Escape opens the menu, and four presses of down arrow reach "Abandon trial". The
            // selection is checked before Enter, and the final 60 frames give the walls and
            // enemies time to clear.
            void Abandon()
            {
                Program.Run("press escape 5");
                for (int i = 0; i < 4; i++)
                {
                    Program.Run("press downArrow 3");
                }
                StringAssert.Contains("selected: Abandon trial", Program.Screen());
                Program.Run("press enter 10");
                StringAssert.Contains("Trial failed", Program.Screen());
                Program.Run("wait 60");
            }
            Abandon();
            // After abandoning, no arena enemy is left alive and no wall is active.
            Assert.IsEmpty(ArenaEnemies());
            Assert.IsFalse(Object.FindObjectsOfType<EmergingWall>().Any(w => w.Active));

            // Abandoned once the trial has begun but while the walls still rise: they sink all the same.
            Program.Run("press k 10");
            // Forty-nine frames instead of 90 stop inside the window where the trial has begun but
            // no wall is active yet, as the next assertion checks.
            Program.Run("press enter 49");
            Assert.IsFalse(Object.FindObjectsOfType<EmergingWall>().Any(w => w.Active), "still rising");
            Abandon();
            Assert.IsFalse(Object.FindObjectsOfType<EmergingWall>().Any(w => w.Active || w.transform.childCount > 1));
            // Neither failure paid anything or recorded a completion.
            Assert.AreEqual(money, PlayerProfile.Current.currency);
            Assert.IsEmpty(PlayerProfile.Current.combatTrialsCompleted);
        }

        [Test]
        public void TheBossBarShowsTheWardensNameAndHealthUntilItDies()
        {
            SaveSystem.SetCurrentProfile(Slot);
            // The arena fight is marked done only in memory, before StartAt loads the level, so
            // that the shrine offers The Warden.
            PlayerProfile.Current.combatTrialsCompleted.Add(
                new CombatTrialCompletion(LevelManager.NewGameSceneID, TrialsPart.ShrineID, TrialsPart.ArenaFight, 10));
            StartAt(TrialsPart.ShrinePosition);
            Program.Run("press k 10");
            StringAssert.Contains("selected: The Warden", Program.Screen());
            // The boss bar shows a lowercase "warden", and the menu's capitalised "The Warden"
            // does not contain it, because the match is case-sensitive.
            StringAssert.DoesNotContain("warden", Program.Screen());

            Program.Run("press enter 100");
            var boss = ArenaEnemies().Single();
            Assert.IsTrue(boss.isBoss);
            StringAssert.Contains("warden", Program.Screen());
            // At the start the bar shows full health as "N / N".
            StringAssert.Contains($"{ArenaPart.BossHealth} / {ArenaPart.BossHealth}", Program.Screen());
            bool barDropped = false;
            // At most 20 attacks of 25 frames each, stopping as soon as the boss dies. barDropped
            // records whether the bar ever showed a lowered value while the boss was still alive,
            // which proves the bar follows health rather than only vanishing at death.
            for (int i = 0; i < 20 && !boss.IsDead; i++)
            {
                Program.Run("press j 25");
                barDropped |= boss.Health.CurrentValue < ArenaPart.BossHealth && !boss.IsDead &&
                    Program.Screen().Contains($"{boss.Health.CurrentValue} / {ArenaPart.BossHealth}");
            }
            Assert.IsTrue(barDropped);
            Assert.IsTrue(boss.IsDead);
            // The bar is gone once the warden dies.
            StringAssert.DoesNotContain("warden", Program.Screen());
            StringAssert.Contains("Trial complete", Program.Screen());
        }

        /// <summary>
        /// Builds a condition with its non-public goalValue set inside Engine.Build, then steps one
        /// frame. The succeed and fail handlers overwrite outcome, so result reports "none" until
        /// an event fires and then the latest event. BeginTracking comes last, so no event can fire
        /// before the handlers are attached.
        /// </summary>
        private static T Condition<T>(int goal, out System.Func<string> result) where T : TrialCondition
        {
            T condition = null;
            Engine.Build(() => Engine.SetField(condition = new GameObject(typeof(T).Name).AddComponent<T>(), "goalValue", goal));
            Engine.Step(1);
            string outcome = "none";
            condition.OnSucceed += () => outcome = "won";
            condition.OnFail += () => outcome = "failed";
            result = () => outcome;
            condition.BeginTracking();
            return condition;
        }

        /// <summary>An enemy at the offset from the player, killed by a hit of the faction (its last hit received).</summary>
        private static Combatant Killed(Vector2 offset, Faction faction, string layer = "Trigger", bool reflectable = false)
        {
            var player = LevelManager.Player;
            // The walker is placed at the player's current position plus the offset and gets ten
            // frames to settle before it is hit.
            var enemy = Object.Instantiate(LevelManager.GetEnemyPrefabByID("Walker"), player.Position + offset, Quaternion.identity);
            Engine.Step(10);
            var hit = new GameObject("Hit") { layer = LayerMask.NameToLayer(layer) }.AddComponent<Hit>();
            // Ninety-nine damage kills the walker with this single hit, as the assertion below
            // requires.
            hit.damage = 99;
            hit.Faction = faction;
            // With reflectable set, the hit also carries the projectile and reflectable-projectile
            // components; only such kills are expected to count for DefeatWithDeflects.
            if (reflectable)
            {
                hit.gameObject.AddComponent<ProjectileSimple>();
                hit.gameObject.AddComponent<ProjectileReflectableMod>();
            }
            hit.Apply(player.transform, player.transform, enemy);
            Assert.IsTrue(enemy.IsDead);
            return enemy;
        }

        [Test]
        public void KillsCountOnlyWhereTheConditionsRuleHolds()
        {
            var player = StartAt(TrialsPart.ShrinePosition);
            // Each condition has a goal of 1. Its miss kill must leave "none", and its kill must
            // make it "won". Distance: 80 units to the right misses and 100 to the left counts.
            // Mid-air: an enemy 200 units up counts. Indirectly: only an Enemy-faction hit counts.
            // Deflects: only a reflectable projectile counts.
            var cases = new (TrialCondition condition, System.Func<string> result, System.Func<Combatant> miss, System.Func<Combatant> kill)[]
            {
                Case<DefeatFromDistanceTrialCondition>(() => Killed(new Vector2(80, 0), Faction.Player), () => Killed(new Vector2(-100, 0), Faction.Player)),
                Case<DefeatMidAirTrialCondition>(() => Killed(new Vector2(30, 0), Faction.Player), () => Killed(new Vector2(30, 200), Faction.Player)),
                Case<DefeatIndirectlyTrialCondition>(() => Killed(new Vector2(30, 0), Faction.Player), () => Killed(new Vector2(30, 0), Faction.Enemy)),
                Case<DefeatWithDeflectsTrialCondition>(() => Killed(new Vector2(30, 0), Faction.Player, "Projectile"),
                    () => Killed(new Vector2(30, 0), Faction.Player, "Projectile", reflectable: true)),
            };
            // miss and kill are delegates, so each enemy is spawned only when the loop calls them,
            // after all four conditions are tracking. Kills are handed to one condition at a time
            // through EnemyDiedEventComb.
            foreach (var (condition, result, miss, kill) in cases)
            {
                condition.EnemyDiedEventComb(miss());
                Assert.AreEqual("none", result(), condition.name);
                condition.EnemyDiedEventComb(kill());
                Assert.AreEqual("won", result(), condition.name);
            }

            // A kill made while the player stands on the ground does not count. After the player
            // is raised 80 units, the enemy is placed relative to that new position, and the kill
            // counts.
            var fromAir = Condition<DefeatFromMidAirTrialCondition>(1, out var fromAirResult);
            fromAir.EnemyDiedEventComb(Killed(new Vector2(30, 0), Faction.Player));
            Assert.AreEqual("none", fromAirResult());
            player.Movement.SetPosition(player.Position + new Vector2(0, 80));
            fromAir.EnemyDiedEventComb(Killed(new Vector2(30, 80), Faction.Player));
            Assert.AreEqual("won", fromAirResult());
        }

        private static (TrialCondition, System.Func<string>, System.Func<Combatant>, System.Func<Combatant>) Case<T>(
            System.Func<Combatant> miss, System.Func<Combatant> kill) where T : TrialCondition
        {
            return (Condition<T>(1, out var result), result, miss, kill);
        }

        [Test]
        public void PlayerConditionsFollowTheirCountsAndLimits()
        {
            var player = StartAt(TrialsPart.ShrinePosition);
            var hit = new GameObject("Hit").AddComponent<Hit>();

            // With a limit of 2, the first hit leaves the condition at "none", and a hit received
            // while IsDead is true is not counted. The next hit, after revival, is the second
            // counted hit and fails the condition.
            Condition<HitsReceivedLimitTrialCondition>(2, out var hits);
            player.onHitReceived.Invoke(hit);
            Assert.AreEqual("none", hits());
            Engine.SetField(player, "IsDead", true);
            player.onHitReceived.Invoke(hit);
            Assert.AreEqual("none", hits());
            Engine.SetField(player, "IsDead", false);
            player.onHitReceived.Invoke(hit);
            Assert.AreEqual("failed", hits());

            // A ComboCounter is created before the combo condition. The dealt, taken, dealt
            // sequence leaves the combo at 1, because taking damage breaks it; the next dealt
            // event brings it to 2 and wins.
            new GameObject("ComboCounter").AddComponent<ComboCounter>();
            Condition<ReachComboTrialCondition>(2, out var combos);
            var dealt = new PlayerDealtDamageEvent(1, true, hit);
            EventCenter.Invoke(dealt);
            EventCenter.Invoke(new PlayerTakenDamageEvent(1));
            EventCenter.Invoke(dealt);
            Assert.AreEqual("none", combos());
            EventCenter.Invoke(dealt);
            Assert.AreEqual("won", combos());

            // While tracking, the dash is emptied and its regeneration stops; EndTracking lets it
            // regenerate again.
            var dash = Condition<DashDisabledTrialCondition>(0, out _);
            Assert.AreEqual((0, false), (player.Dash.CurrentValue, player.Dash.CanRegenerate));
            dash.EndTracking();
            Assert.IsTrue(player.Dash.CanRegenerate);
        }
    }
}
