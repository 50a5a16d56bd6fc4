/*
 * Starts a level with the enemies' extra parts through ProfileFixture and checks each one by
 * placing the player near it, running input scripts and reading state back. The parts covered are
 * the sentinel's targeting and shockwave, the knockback gravity damper, the ambush gate, the
 * crystal blocker and the wisp. Each test calls StartLevel itself, since the fixture has no SetUp.
 */
using Combat;
using Host;
using NUnit.Framework;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The enemies' extra parts as the level joins them: the sentinel takes the player coming in as its target and
    /// sends a shockwave at it; an upward knockback eases its gravity only where the damper's rules allow.
    /// </summary>
    public class EnemyExtrasTests : ProfileFixture
    {
        protected override int Slot => 461;

        /// <summary>
        /// GameObject.Find returns null when no active object has this name, and GetComponent then
        /// throws, so the level must hold an active "ENEMY_Sentinel".
        /// </summary>
        private static Combatant Sentinel() => GameObject.Find("ENEMY_Sentinel").GetComponent<Combatant>();

        [Test]
        public void SentinelTakesThePlayerAsTargetAndSendsAShockwave()
        {
            var player = StartLevel();
            var sentinel = Sentinel();
            // 15 units past the sentinel is close enough that within 60 frames it targets the
            // player and its shockwave costs some health.
            player.Movement.SetPosition(new Vector2(EnemyExtrasPart.SentinelX + 15, 0));

            Program.Run("wait 60");
            Assert.That(sentinel.Target, Is.EqualTo(player.gameObject));
            Assert.That(player.Health.CurrentValue, Is.LessThan(player.Health.MaxValue));
        }

        [Test]
        public void UpwardKnockbackEasesGravityOnlyInTheAirOrOnALaunch()
        {
            StartLevel();
            var sentinel = Sentinel();
            float gravity = sentinel.Movement.Gravity;

            // The knockback is raised through the event itself with no real hit. 100 upward while
            // grounded must leave gravity as it was, while 200 counts as a launch and changes it.
            sentinel.onKnockedBack.Invoke(new Vector2(0, 100));
            Engine.Step(2);
            Assert.That(sentinel.Movement.Gravity, Is.EqualTo(gravity), "grounded, weak");

            sentinel.onKnockedBack.Invoke(new Vector2(0, 200));
            Engine.Step(2);
            Assert.That(sentinel.Movement.Gravity, Is.GreaterThan(gravity), "launch");
            Engine.Step(60);
            // 60 frames later gravity must be back to the value read before any knockback.
            Assert.That(sentinel.Movement.Gravity, Is.EqualTo(gravity), "restored");
        }

        [Test]
        public void AmbushShutsTheGateForItsWaveAndOpensItOnceTheWaveIsDead()
        {
            var player = StartLevel();
            var gate = GameObject.Find("AmbushGate").GetComponent<Collider2D>();
            // The gate's collider starts disabled, so the ambush shuts it only once the player is
            // 20 units past the ambush walker.
            Assert.That(gate.enabled, Is.False);
            player.Movement.SetPosition(new Vector2(EnemyExtrasPart.AmbushWalkerX + 20, 0));

            Program.Run("wait 30");
            Assert.That(gate.enabled, Is.True);
            Program.Run("press leftArrow 2");
            // Four 20-frame swings after turning left must kill the wave, and the disabled
            // collider then shows the gate open.
            for (int i = 0; i < 4; i++) Program.Run("press j 20");
            Assert.That(gate.enabled, Is.False);
        }

        [Test]
        public void CrystalEnergyBreaksTheBlockerForGoodAndSplitsIntoShards()
        {
            var player = StartLevel();
            var blocker = GameObject.Find("CrystalBlocker");
            player.Movement.SetPosition(new Vector2(EnemyExtrasPart.CrystalX - 15, 0));
            // The player is turned left by the two-frame press before it swings.
            Program.Run("press leftArrow 2");

            Program.Run("press j 10");
            Assert.That(blocker.activeSelf, Is.False);
            // The world flag in the profile records the break, so the blocker stays broken beyond
            // this scene's inactive object.
            Assert.That(PlayerProfile.HasWorldFlag(EnemyExtrasPart.BlockerFlag), Is.True);
            // Shards are counted by name prefix, so clone names such as "CrystalShard(Clone)"
            // still match.
            int shards = System.Array.FindAll(Object.FindObjectsOfType<ProjectileSimple>(), x => x.name.StartsWith("CrystalShard")).Length;
            Assert.That(shards, Is.EqualTo(EnemyExtrasPart.ShardCount));
        }

        [Test]
        public void WispWakesAndHomesUntilTheSentinelsWardSendsItBack()
        {
            var player = StartLevel();
            var wisp = GameObject.Find("Wisp").GetComponent<ProjectileRefactored>();
            player.Movement.SetPosition(new Vector2(EnemyExtrasPart.CrystalX - 15, 0));

            bool sentBack = false;
            float last = 0;
            for (int i = 0; i < 40; i++)
            {
                Engine.Step(1);
                // sentBack is set when the x velocity falls from above 100 on one frame to below
                // 10 on the next, a sharp turn-back within one step. Once set, the |= keeps it
                // true for the rest of the 40 frames.
                sentBack |= last > 100 && wisp.velocity.x < 10;
                last = wisp.velocity.x;
            }
            Assert.That(sentBack, Is.True);
        }
    }
}
