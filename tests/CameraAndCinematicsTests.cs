/*
 * Drives a fully loaded level to check how the camera, the cutscene, the FPS counter and pad
 * rumble respond to the player's position, keys and hits. CameraAfter moves the player and lets
 * the camera settle for a number of frames before reading Camera.main. Each camera check compares
 * a settled height against the resting height measured 400 units left of the attractor. Positions,
 * scales and durations come from CameraPart and CinematicsPart, not literals.
 */
using Host;
using NUnit.Framework;
using StandIn;
using UnityEngine;
using XInputDotNetPure;

namespace Game.Tests
{
    /// <summary>
    /// The level's camera parts, cutscene, FPS counter and rumble as the level joins them: the attractor pulls the
    /// camera and lets it go, the offsetter shifts it, the look key raises it; the cutscene's timeline slows time
    /// while its clip plays and gives it back, then the hero line shows; the FPS counter follows Show FPS; a hit on
    /// the player rumbles.
    /// </summary>
    public class CameraAndCinematicsTests : ProfileFixture
    {
        protected override int Slot => 361;

        [SetUp]
        public void StartTheLevel() => StartLevel();

        /// <summary>
        /// Ninety frames by default give the camera time to settle after the move.
        /// </summary>
        private static Vector3 CameraAfter(float playerX, int frames = 90)
        {
            LevelManager.Player.Movement.SetPosition(new Vector2(playerX, 0));
            Engine.Step(frames);
            return Camera.main.transform.position;
        }

        [Test]
        public void TheAttractorPullsTheCameraTheOffsetterShiftsItAndTheLookKeyRaisesIt()
        {
            float resting = CameraAfter(CameraPart.AttractorTarget.x - 400).y;

            Vector3 pulled = CameraAfter(CameraPart.AttractorTarget.x);
            // Inside the attractor's area the camera's rise above the resting height matches the
            // attractor target's y, within 5.
            Assert.That(pulled.y - resting, Is.EqualTo(CameraPart.AttractorTarget.y).Within(5f));
            Assert.That(CameraAfter(CameraPart.AttractorTarget.x - 400).y, Is.EqualTo(resting).Within(1f), "out of the area it follows again");

            // The offsetter's shift is measured the same way, against the resting height.
            Assert.That(CameraAfter(CameraPart.OffsetterX).y - resting, Is.EqualTo(CameraPart.OffsetterShift).Within(2f));

            CameraAfter(0);
            Engine.Press("<Keyboard>/upArrow");
            Engine.Step(40);
            // Holding the up key for 40 frames raises the camera more than 50 units.
            Assert.That(Camera.main.transform.position.y, Is.GreaterThan(resting + 50f));
            Program.Run("release upArrow");
            Assert.That(Camera.main.transform.position.y, Is.EqualTo(resting).Within(1f));
        }

        [Test]
        public void TheCutsceneSlowsTimeWhileItsClipPlaysAndGivesItBack()
        {
            // The player starts 60 units before the cutscene and walks right into it.
            LevelManager.Player.Movement.SetPosition(new Vector2(CinematicsPart.CutsceneX - 60, 0));
            Program.Run("hold rightArrow 40");
            Assert.That(Time.timeScale, Is.EqualTo(1f), "before the clip starts");

            int frames = 0;
            // Waits for the slow time scale, giving up after 120 frames; frames++ counts only
            // after the scale check.
            while (Time.timeScale > CinematicsPart.SlowTimeScale + .01f && frames++ < 120)
            {
                Engine.Step(1);
            }
            Assert.That(Time.timeScale, Is.EqualTo(CinematicsPart.SlowTimeScale).Within(.01f));
            Assert.That(LevelManager.Player.Renderer.enabled, Is.False, "the stand-in plays the player's part");
            Assert.That(CinematicModeController.Active, Is.True);

            // The clip runs in scaled time, so its real length is its duration divided by the slow
            // scale; a 1 s clip at 0.25 takes 4 s of frames.
            Engine.Step((int)(CinematicsPart.ClipDuration / CinematicsPart.SlowTimeScale / Engine.FrameTime));
            Assert.That(Time.timeScale, Is.EqualTo(1f));
            Assert.That(LevelManager.Player.Renderer.enabled, Is.True);
            Assert.That(CinematicModeController.Active, Is.False);
            // The hero line shows after the cutscene ends.
            StringAssert.Contains("A hero wakes", Program.Screen(), "not a demo: the hero line");
        }

        [Test]
        public void TheLevelsFpsCounterFollowsShowFps()
        {
            try
            {
                // The preference is set on the type itself, so the finally block resets it or it
                // would carry into later tests.
                PlayerPreferences.showFPS = true;
                // The level is reloaded because the counter follows the preference only when the
                // level loads.
                LevelManager.LoadAtLastCheckpoint();
                Engine.Step(40);
                StringAssert.Contains("FPS", Program.Screen());

                PlayerPreferences.showFPS = false;
                LevelManager.LoadAtLastCheckpoint();
                Engine.Step(40);
                StringAssert.DoesNotContain("FPS", Program.Screen());
            }
            finally
            {
                PlayerPreferences.showFPS = false;
            }
        }

        [Test]
        public void AHitOnThePlayerRumblesThePad()
        {
            var player = LevelManager.Player;
            var enemy = GameObject.Find("ENEMY_Walker");
            // The player is put 30 units left of the walker, then the test waits up to 120 frames
            // for the walker's hit.
            player.Movement.SetPosition(new Vector2(enemy.transform.position.x - 30, 0));
            int health = player.Health.CurrentValue;

            int frames = 0;
            while (player.Health.CurrentValue == health && frames++ < 120)
            {
                Engine.Step(1);
            }
            Assert.That(player.Health.CurrentValue, Is.LessThan(health));
            // The hit drives the pad's left motor.
            Assert.That(GamePad.LastVibration(PlayerIndex.One).left, Is.GreaterThan(0f));
            Engine.Step(30);
            // Thirty frames later both motors are back to zero.
            Assert.That(GamePad.LastVibration(PlayerIndex.One), Is.EqualTo((0f, 0f)), "the motors stop after the rumble");
        }
    }
}
