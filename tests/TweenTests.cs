/*
 * Runs tweens frame by frame with Engine.Step and checks three things: the value they write,
 * whether the tween still tests true, and how often the callback runs. ZeroToTen keeps the last
 * value in _value, counts passes that land on 10 in _endHits, and counts callbacks in _callbacks.
 * SetUp resets the engine and turns on RethrowExceptions, so an exception inside a tween update
 * fails the test; TearDown turns it off again.
 */
using NUnit.Framework;
using StandIn;
using UnityEngine;
using Zalvavia;

namespace Game.Tests
{
    /// <summary>
    /// Frames are 1/60 s, so a 0.5 s tween takes 30 frames; checks fall a frame or two either side of the due frame.
    /// </summary>
    public class TweenTests
    {
        private float _value;
        private int _endHits;
        private int _callbacks;

        [SetUp]
        public void SetUp()
        {
            Engine.Reset();
            Engine.RethrowExceptions = true;
            // The value -1 lies outside the tween's 0 to 10 range, so a value the tween never
            // wrote can be seen.
            _value = -1f;
            _endHits = 0;
            _callbacks = 0;
        }

        [TearDown]
        public void TearDown() => Engine.RethrowExceptions = false;

        private Tween<float> ZeroToTen(float seconds) =>
            Tween.From(0f).To(10f).ForTime(seconds).WithType(TweenType.Linear)
                .ForValue(v =>
                {
                    _value = v;
                    // A pass counts only if it writes exactly 10f, which the checks below expect
                    // at the end of every pass.
                    if (v == 10f) _endHits++;
                })
                .Callback(() => _callbacks++);

        [Test]
        public void ATweenIsLiveUntilItReachesItsEndAfterItsDurationThenCallsBackOnce()
        {
            Tween<float> tween = ZeroToTen(0.5f).Begin();

            // After 29 frames the tween is one frame short of its 30 and still live; two more
            // frames finish it. The 30 extra frames after that show the callback does not run
            // again.
            Engine.Step(29);
            Assert.IsTrue(tween);
            Assert.That(_value, Is.GreaterThan(0f).And.LessThan(10f));
            Assert.AreEqual(0, _callbacks);

            Engine.Step(2);
            Assert.IsFalse(tween);
            Assert.AreEqual((10f, 1), (_value, _callbacks));

            Engine.Step(30);
            Assert.AreEqual(1, _callbacks);
        }

        [Test]
        public void AMissingTweenTestsFalse()
        {
            Tween<float> none = null;

            Assert.IsFalse(none);
        }

        [Test]
        public void ADelayLeavesTheValueAloneForItsLengthThenTheTweenRunsItsFullDuration()
        {
            Tween<float> tween = ZeroToTen(0.5f).In(0.25f).Begin();

            // The 0.25-second delay is 15 frames, so after 14 frames nothing has been written. At
            // frame 44 the tween is still live, since the delay plus the run is 45 frames; by
            // frame 48 it has ended.
            Engine.Step(14);
            Assert.AreEqual(-1f, _value);
            Engine.Step(30);
            Assert.IsTrue(tween);
            Engine.Step(4);
            Assert.IsFalse(tween);
            Assert.AreEqual((10f, 1), (_value, _callbacks));
        }

        [Test]
        public void RepeatRunsThatManyExtraPassesAndCallsBackAfterTheLast()
        {
            Tween<float> tween = ZeroToTen(0.25f).Repeat(2).Begin();

            // Each pass lasts 15 frames, and Repeat(2) gives three passes, 45 frames in all. After
            // 40 frames two passes have ended and no callback has run; after 100 frames, all three
            // have ended and the callback has run once.
            Engine.Step(40);
            Assert.IsTrue(tween);
            Assert.AreEqual((2, 0), (_endHits, _callbacks));
            Engine.Step(60);
            Assert.IsFalse(tween);
            Assert.AreEqual((3, 1), (_endHits, _callbacks));
        }

        [Test]
        public void ALoopingTweenRunsUntilStoppedAndNeverCallsBack()
        {
            Tween<float> tween = ZeroToTen(0.25f).Loop().Repeat(1).Begin();

            // Loop keeps the tween going despite Repeat(1). In 200 frames, about 13 passes of 15
            // frames end, which is more than 10.
            Engine.Step(200);
            Assert.IsTrue(tween);
            Assert.That(_endHits, Is.GreaterThan(10));

            tween.Stop();
            float stoppedAt = _value;
            Engine.Step(20);
            Assert.IsFalse(tween);
            Assert.AreEqual((stoppedAt, 0), (_value, _callbacks));
        }

        [Test]
        public void StopEndsATweenWhereItIsWithoutItsCallback()
        {
            // After 10 of 30 frames the value is about a third of the way, so Stop leaves it below
            // 10, and no later frame changes it.
            Tween<float> tween = ZeroToTen(0.5f).Begin();
            Engine.Step(10);

            tween.Stop();
            float stoppedAt = _value;
            Engine.Step(40);

            Assert.IsFalse(tween);
            Assert.AreEqual((stoppedAt, 0), (_value, _callbacks));
            Assert.Less(stoppedAt, 10f);
        }

        [Test]
        public void AnUnscaledTweenRunsWhileTimeIsStoppedAndAScaledOneWaits()
        {
            // With time stopped, the unscaled tween still finishes within 40 frames. The scaled
            // one stays live, holding the start value 0 it has written.
            Time.timeScale = 0f;
            Tween<float> unscaled = ZeroToTen(0.5f).UnscaledTime().Begin();
            float scaledValue = -1f;
            Tween<float> scaled = Tween.From(0f).To(10f).ForTime(0.5f).ForValue(v => scaledValue = v).Begin();

            Engine.Step(40);

            Assert.IsFalse(unscaled);
            Assert.AreEqual((10f, 1), (_value, _callbacks));
            Assert.IsTrue(scaled);
            Assert.AreEqual(0f, scaledValue);
        }

        [Test]
        public void AUtilityTweenDrivesItsTargetAndKeepsTheOtherAxes()
        {
            var go = new GameObject("Target");
            // z is set to 3 so the check can show the scale tween leaves that axis alone.
            go.transform.localScale = new Vector3(1f, 1f, 3f);

            go.transform.TweenLocalScale(Tween.From(1f).To(2f).ForTime(0.5f));
            Engine.Step(31);

            Assert.AreEqual(new Vector3(2f, 2f, 3f), go.transform.localScale);
        }

        [Test]
        public void AUtilityTweenWhoseTargetIsDestroyedRunsOutHarmlessly()
        {
            var go = new GameObject("Target");
            int called = 0;
            // The callback still runs exactly once after the tween's target object is destroyed
            // partway through.
            go.transform.TweenLocalPositionX(Tween.From(0f).To(5f).ForTime(0.5f).Callback(() => called++));
            Engine.Step(5);

            Object.Destroy(go);
            Engine.Step(30);

            Assert.AreEqual(1, called);
        }
    }
}
