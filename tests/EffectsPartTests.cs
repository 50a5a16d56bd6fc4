/*
 * Plays a level through ProfileFixture, with a script language run by Program.Run ("press",
 * "hold", "wait" with a key and a frame count), and checks the effects joined to the player's and
 * the walker's events. Frame counts are derived from the game's own constants divided by
 * Engine.FrameTime, and the int casts truncate, so each wait can land up to one frame short of the
 * full duration.
 */
using System.Linq;
using Combat;
using Host;
using NodeCanvas.StateMachines;
using NUnit.Framework;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The effects as the level joins them to the player's and the walker's events: a strike blocked perfectly slows
    /// time, which then flows again; the walker's death leaves its ghost; a swing plays the slash animation on a copy;
    /// the crossfade sets the player down at its place.
    /// </summary>
    public class EffectsPartTests : ProfileFixture
    {
        /// <summary>
        /// Slot 401 is the slot that ProfileFixture starts this fixture's level in.
        /// </summary>
        protected override int Slot => 401;

        [SetUp]
        public void StartTheLevel() => StartLevel();

        [Test]
        public void AStrikeBlockedPerfectlySlowsTimeForAMomentAndTheWalkersDeathLeavesItsGhost()
        {
            var walker = Object.FindObjectsOfType<Combatant>().Single(c => c.name == "ENEMY_Walker");
            LevelManager.Player.Movement.SetPosition(walker.Position.PlusX(-30));
            // The loop waits at most 300 frames for the walker's state machine to enter "Windup".
            // The player stands 30 units to its left so the walker attacks.
            for (int frame = 0; frame < 300 && ((FSMState)walker.FSMOwner.GetCurrentState()).name != "Windup"; frame++)
            {
                Engine.Step(1);
            }
            // This steps to 0.05 s before the windup ends, so the 6-frame press of k that follows
            // falls where the block counts as perfect.
            Engine.Step((int)((EnemyPatrolGraph.WindupDuration - .05f) / Engine.FrameTime));
            Program.Run("press k 6");
            Assert.That(Time.timeScale, Is.LessThan(1f));
            // Two frames beyond the slow motion's duration give a margin for the truncating cast
            // before time has to be back at 1.
            Engine.Step((int)(EffectsPart.SlowMotionDuration / Engine.FrameTime) + 2);
            Assert.That(Time.timeScale, Is.EqualTo(1f));

            for (int frame = 0; frame < 200 && !walker.IsDead; frame++)
            {
                // Each iteration runs one command: every 20th a j press, the rest single-frame
                // waits. That gives at most 200 commands to kill the walker.
                Program.Run(frame % 20 == 0 ? "press j 0" : "wait 1");
            }
            Assert.That(walker.IsDead, Is.True);
            // The ghost is found by the clone name of its sprite renderer.
            Assert.That(Object.FindObjectsOfType<SpriteRenderer>().Count(r => r.name == "Ghost(Clone)"), Is.GreaterThanOrEqualTo(1));
        }

        [Test]
        public void ASwingPlaysTheSlashAnimationOnACopyThatIsGoneOnceTheSwingHasEnded()
        {
            Program.Run("press j 3");
            Assert.That(GameObject.Find("SlashAnimationFX_Instance"), Is.Not.Null);
            // Waiting the attack's duration in frames must be enough for the slash copy to be
            // destroyed.
            Program.Run("wait " + (int)(PlayerGraph.AttackDuration / Engine.FrameTime));
            Assert.That(GameObject.Find("SlashAnimationFX_Instance"), Is.Null);
        }

        [Test]
        public void TheCrossfadeSetsThePlayerDownAtItsPlaceWhileTheScreenIsDark()
        {
            var player = LevelManager.Player;
            // The player starts 20 units short of the crossfade trigger, and holding right for 8
            // frames carries it across.
            player.Movement.SetPosition(new Vector2(EffectsPart.CrossfadeTriggerX - 20, 0));
            Engine.Step(5);
            Program.Run("hold rightArrow 8");
            // Right after crossing, the player has not been moved yet: it is still more than 30
            // units short of the target.
            Assert.That(player.transform.position.x, Is.LessThan(EffectsPart.CrossfadeTargetX - 30));

            // One second plus 5 frames covers the crossfade, after which the player is expected
            // within 1 unit of the target, with gravity on again and facing right.
            Engine.Step((int)(1f / Engine.FrameTime) + 5);
            Assert.That(player.transform.position.x, Is.EqualTo(EffectsPart.CrossfadeTargetX).Within(1f));
            Assert.That((player.Movement.AffectedByGravity, player.FacingDirection), Is.EqualTo((true, 1)));
        }
    }
}
