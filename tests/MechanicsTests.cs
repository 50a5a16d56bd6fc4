/*
 * Checks how the level's mechanics work together. SetUp loads the level through the fixture's
 * StartLevel, with profile slot 421, before every test. Each test then places the player with
 * Movement.SetPosition at coordinates from MechanicsPart or EffectsPart, or at fixed x values. It
 * advances with Engine.Step or scripted input and reads the player's position, profile fields, the
 * screen text or the state of scene objects. Where a test waits for a timed effect, it converts
 * that effect's duration to frames by dividing by Engine.FrameTime.
 */
using Host;
using NUnit.Framework;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The level's mechanics as the level joins them: the climb areas let the player climb its ledge from either
    /// side, so that the way back west passes it and the crossfade, played once; the shrine calls the collector,
    /// whose chaos bind leaves a mana shard; the dash anchor's barrier sends the player back to the spawn point it
    /// passed; a struck boulder breaks the cracked rock; a dropped coin on a hazard flies to the player; the birds fly
    /// off as the player comes up the ledge; the amulet stone lights the pond's sparkles.
    /// </summary>
    public class MechanicsTests : ProfileFixture
    {
        protected override int Slot => 421;

        /// <summary>
        /// Runs before every test, so each starts from a freshly loaded level.
        /// </summary>
        [SetUp]
        public void StartTheLevel() => StartLevel();

        [Test]
        public void TheClimbAreaLetsThePlayerClimbItsLedge()
        {
            var player = LevelManager.Player;
            // Placed 40 left of the ledge and walked right, the player must enter the climb area,
            // which sets Climbable.
            player.Movement.SetPosition(new Vector2(MechanicsPart.LedgeX - 40, 0));
            Engine.Step(20);
            Program.Run("hold rightArrow 20");
            Assert.That(player.Climbable, Is.Not.Null);
            // A short hold of up lifts the player off the floor. Letting go drops the player back
            // to y 0 within 1 unit.
            Program.Run("hold upArrow 10");
            Assert.That(player.transform.position.y, Is.GreaterThan(0));
            Program.Run("wait 60");
            Assert.That(player.transform.position.y, Is.EqualTo(0).Within(1f), "up let go: the player falls back");
            // A long hold climbs above LedgeHeight. Walking right then lands the player on top, at
            // LedgeHeight within 1 unit.
            Program.Run("hold upArrow 60");
            Assert.That(player.transform.position.y, Is.GreaterThan(MechanicsPart.LedgeHeight));
            Program.Run("hold rightArrow 20");
            Engine.Step(30);
            Assert.That(player.transform.position.y, Is.EqualTo(MechanicsPart.LedgeHeight).Within(1f));
        }

        [Test]
        public void WalkingBackWestThePlayerClimbsTheLedgeFromTheEastAndPassesTheCrossfade()
        {
            var player = LevelManager.Player;
            // Starts east of the ledge and climbs it while facing left. Then it walks far enough
            // west to end more than 200 units past the crossfade trigger.
            player.Movement.SetPosition(new Vector2(7825, 0));
            Engine.Step(10);
            Program.Run("hold leftArrow 20");
            Program.Run("hold upArrow 60");
            Assert.That(player.transform.position.y, Is.GreaterThan(MechanicsPart.LedgeHeight));
            Program.Run("hold leftArrow 300");
            Assert.That(player.transform.position.x, Is.LessThan(EffectsPart.CrossfadeTriggerX - 200));
        }
    
        [Test]
        public void TheShrineCallsTheCollectorWhoseChaosBindLeavesAManaShard()
        {
            var player = LevelManager.Player;
            // At the shrine on the ledge the call prompt must show, while the collector starts
            // inactive. Passing true to FindObjectOfType lets Unity find the inactive object.
            player.Movement.SetPosition(new Vector2(MechanicsPart.ShrineX, MechanicsPart.LedgeHeight));
            Engine.Step(20);
            StringAssert.Contains("Call the collector", Program.Screen());
            var collector = Object.FindObjectOfType<Collector>(true);
            Assert.That(collector.gameObject.activeSelf, Is.False);

            // After k the prompt goes away. Once SmokeDuration in frames has passed, the collector
            // is active, and 10 frames later the player must be held at CollectorX.
            Program.Run("press k 30");
            StringAssert.DoesNotContain("Call the collector", Program.Screen());
            Engine.Step((int)(CollectorGraph.SmokeDuration / Engine.FrameTime));
            Assert.That(collector.gameObject.activeSelf, Is.True);
            Engine.Step(10);
            Assert.That(player.transform.position.x, Is.EqualTo(MechanicsPart.CollectorX).Within(1f), "caught");
            // After the bind's duration the shard is present. Moving onto ShardX must add exactly
            // one mana shard.
            Engine.Step((int)(CollectorGraph.BindDuration / Engine.FrameTime));
            int shards = PlayerProfile.Current.manaShardsCollected;
            player.Movement.SetPosition(new Vector2(MechanicsPart.ShardX, MechanicsPart.LedgeHeight));
            Engine.Step(10);
            Assert.That(PlayerProfile.Current.manaShardsCollected, Is.EqualTo(shards + 1));
        }

        [Test]
        public void TheDashAnchorSendsThePlayerBackToItsSpawnPoint()
        {
            var player = LevelManager.Player;
            // Stepping just left of SpawnPointX lets the player pass the spawn point before being
            // moved to the barrier. Holding space there must send the player back to SpawnPointX.
            player.Movement.SetPosition(new Vector2(MechanicsPart.SpawnPointX - 10, MechanicsPart.LedgeHeight));
            Engine.Step(10);
            player.Movement.SetPosition(new Vector2(MechanicsPart.BarrierX, MechanicsPart.LedgeHeight));
            Engine.Step(10);
            Program.Run("hold space 20");
            Assert.That(player.transform.position.x, Is.EqualTo(MechanicsPart.SpawnPointX).Within(1f));
        }
    
        [Test]
        public void AStruckBoulderSlidesIntoTheCrackedRockAndBreaksIt()
        {
            var player = LevelManager.Player;
            player.Movement.SetPosition(new Vector2(MechanicsPart.BoulderX - 20, 0));
            Engine.Step(10);
            bool changed = false;
            // The flag records whether a LevelGeometryChangedEvent is raised during the swings.
            EventCenter.AddListener<LevelGeometryChangedEvent>(e => changed = true);
            // The swing must push the boulder more than 5 units right of its start, raise the
            // geometry event and activate the "Rubble" object.
            Program.Run("press j 60");
            Assert.That(GameObject.Find("Boulder").transform.position.x, Is.GreaterThan(MechanicsPart.BoulderX + 5));
            Assert.That(changed, Is.True);
            Assert.That(GameObject.Find("Rubble").activeSelf, Is.True);
        }

        [Test]
        public void ADroppedCoinOnAHazardFliesToThePlayer()
        {
            // Builds a tagged trigger on the "Trigger" layer at x 1000 as the hazard and puts the
            // player 100 units to its left.
            var hazard = new GameObject("Hazard") { tag = "Hazard", layer = LayerMask.NameToLayer("Trigger") };
            hazard.transform.position = new Vector2(1000, 0);
            hazard.AddComponent<BoxCollider2D>().isTrigger = true;
            LevelManager.Player.Movement.SetPosition(new Vector2(900, 0));
            var spawner = Object.FindObjectOfType<DropSpawner>(true);
            // Takes the spawner's "money5" prefab through Engine.GetField and drops it on the
            // hazard. Within 120 frames Inventory.Amount must grow by exactly 5.
            Object.Instantiate(Engine.GetField<Rigidbody2D>(spawner, "money5"), new Vector2(1000, 0), Quaternion.identity);
            int money = Inventory.Amount;
            Engine.Step(120);
            Assert.That(Inventory.Amount, Is.EqualTo(money + 5));
        }

        [Test]
        public void TheBirdsFlyOffAsThePlayerComesUpTheLedge()
        {
            var bird = GameObject.Find("Bird0").transform;
            var start = bird.position;
            // With the player just past the ledge's edge on top, the bird must move more than 20
            // units within 60 frames.
            LevelManager.Player.Movement.SetPosition(new Vector2(MechanicsPart.LedgeX + 10, MechanicsPart.LedgeHeight));
            Engine.Step(60);
            Assert.That((bird.position - start).magnitude, Is.GreaterThan(20f));
        }

        [Test]
        public void TheAmuletStoneLightsThePondsSparkles()
        {
            // At x -320 the amulet prompt must show and the pond's particle system must be empty.
            // After k it must have live particles.
            LevelManager.Player.Movement.SetPosition(new Vector2(-320, 0));
            Engine.Step(10);
            StringAssert.Contains("Raise the amulet", Program.Screen());
            var sparkles = Object.FindObjectOfType<AreaParticleEmitter>().GetComponent<ParticleSystem>();
            Assert.That(sparkles.particleCount, Is.Zero);
            Program.Run("press k 60");
            Assert.That(sparkles.particleCount, Is.GreaterThan(0));
        }
    }
}
