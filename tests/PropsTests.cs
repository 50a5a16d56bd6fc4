using Host;
using NUnit.Framework;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The levels' props as the levels join them: the second level's spikes hurt the player and send it back to safe
    /// ground; the first level's lift carries the player standing on it up and down.
    /// </summary>
    public class PropsTests : ProfileFixture
    {
        protected override int Slot => 381;

        [SetUp]
        public void StartTheLevel() => StartLevel();

        [Test]
        public void TheSpikesHurtThePlayerAndSendItBackToSafeGround()
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(SecondLevel.SceneID);
            Engine.Step(10);
            var player = LevelManager.Player;
            player.Movement.SetPosition(new Vector2(PropsPart.SpikesX - 60, 0));
            Engine.Step(20);
            int health = player.Health.CurrentValue;

            Program.Run("hold rightArrow 30");
            Assert.That(player.Health.CurrentValue, Is.EqualTo(health - 1));
            Engine.Step(120);
            Assert.That(player.transform.position.x, Is.LessThan(PropsPart.SpikesX - 20));
            Assert.That(player.Health.CurrentValue, Is.EqualTo(health - 1), "hurt once");
        }

        [Test]
        public void TheLiftCarriesThePlayerUpAndDown()
        {
            var player = LevelManager.Player;
            player.Movement.SetPosition(new Vector2(PropsPart.LiftX, 0));
            Engine.Step((int)(PropsPart.LiftPeriod * .5f / Engine.FrameTime));
            Assert.That(player.transform.position.y, Is.EqualTo(PropsPart.LiftRise).Within(5f));
            Engine.Step((int)(PropsPart.LiftPeriod * .5f / Engine.FrameTime));
            Assert.That(player.transform.position.y, Is.EqualTo(0f).Within(5f));
        }
    }
}
