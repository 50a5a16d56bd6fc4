using Host;
using NUnit.Framework;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The level's mechanics as the level joins them: the climb area lets the player climb its ledge.
    /// </summary>
    public class MechanicsTests
    {
        private const int Slot = 421;

        [SetUp]
        public void SetUp()
        {
            Engine.Reset();
            Engine.RethrowExceptions = true;
            SaveSystem.DeleteProfile(Slot);
            Scenes.Register();
            SaveSystem.SetCurrentProfile(Slot);
            LevelManager.LoadAtLastCheckpoint();
            Engine.Step(10);
        }

        [TearDown]
        public void TearDown()
        {
            Engine.RethrowExceptions = false;
            Engine.Reset();
            SaveSystem.DeleteProfile(Slot);
        }

        [Test]
        public void TheClimbAreaLetsThePlayerClimbItsLedge()
        {
            var player = LevelManager.Player;
            player.Movement.SetPosition(new Vector2(MechanicsPart.LedgeX - 40, 0));
            Engine.Step(20);
            Program.Run("hold rightArrow 20");
            Assert.That(player.Climbable, Is.Not.Null);
            Program.Run("hold upArrow 60");
            Assert.That(player.transform.position.y, Is.GreaterThan(MechanicsPart.LedgeHeight));
            Program.Run("hold rightArrow 20");
            Engine.Step(30);
            Assert.That(player.transform.position.y, Is.EqualTo(MechanicsPart.LedgeHeight).Within(1f));
        }
    }
}
