/*
 * Tests set time states through TimeManager's static calls, step the engine and read
 * Time.timeScale. SetUp restores the time flow so no pause, freeze or slow motion carries over
 * between tests.
 */
using NUnit.Framework;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    public class TimeManagerTests
    {
        [SetUp]
        public void SetUp()
        {
            Engine.Reset();
            TimeManager.RestoreTimeFlow();
        }

        [Test]
        public void PauseStopsTimeUntilResumed()
        {
            TimeManager.PauseTime();
            Engine.Step(5);
            Assert.AreEqual(0f, Time.timeScale);
            TimeManager.ResumeTime();
            Assert.AreEqual(1f, Time.timeScale);
        }

        [Test]
        public void FreezeTicksStopsTimeForThatManyFixedStepsOfRealTime()
        {
            TimeManager.FreezeTicks(3);
            // One step into a 3-tick freeze, time is stopped; four more steps end it.
            Engine.Step(1);
            Assert.AreEqual(0f, Time.timeScale);
            Engine.Step(4);
            Assert.AreEqual(1f, Time.timeScale);
        }

        [Test]
        public void SlowMotionFollowsItsCurveThenRestoresUnlessTold()
        {
            // One second at 0.25 is still running after 30 steps and has ended after 70.
            TimeManager.SlowMotion(1f, AnimationCurve.Constant(0, 1, 0.25f));
            Engine.Step(30);
            Assert.AreEqual(0.25f, Time.timeScale, 1e-4);
            Engine.Step(40);
            Assert.AreEqual(1f, Time.timeScale);

            TimeManager.SlowMotion(0.5f, AnimationCurve.Constant(0, 1, 0.5f));
            // With restoring turned off, the scale stays at the curve's last value of 0.5.
            TimeManager.ShouldRestoreTimeOnSlowMoEnd = false;
            Engine.Step(60);
            Assert.AreEqual(0.5f, Time.timeScale, 1e-4);
        }

        [Test]
        public void PauseWinsOverAFreezeThatEnds()
        {
            TimeManager.FreezeTicks(1);
            TimeManager.PauseTime();
            // The 1-tick freeze ends within these 10 steps, yet the pause keeps the scale at 0.
            Engine.Step(10);
            Assert.AreEqual(0f, Time.timeScale);
        }
    }
}
