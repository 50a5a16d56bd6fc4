using System.Collections.Generic;
using Host;
using NUnit.Framework;
using StandIn;
using UnityEngine;
using Zalvavia.Input;

namespace Game.Tests
{
    /// <summary>
    /// The input layer with the shipped controls: the InputProvider built as every scene holds it, started by
    /// InputProvider.Init as a scene's start-up does, and keys set as a player presses them. A recording handler is
    /// pushed on top at once, so the gameplay handler (which needs a whole level) is never the one updated. The
    /// provider does not poll its axes for its first 5 frames.
    /// </summary>
    public class InputTests
    {
        private Recorder _handler;

        /// <summary>
        /// Counts each callback the provider makes into a handler, so the tests can check which
        /// handler was started, updated or stopped, and how many times.
        /// </summary>
        private sealed class Recorder : IInputHandler
        {
            public int Started, Updated, Stopped;

            public void OnStartedHandlingInput() => Started++;

            public void OnInputUpdated(InputProvider inputProvider) => Updated++;

            public void OnStoppedHandlingInput() => Stopped++;
        }

        [SetUp]
        public void SetUp()
        {
            Engine.Reset();
            Engine.RethrowExceptions = true;
            // Releasing every control before the first step clears keys still held from an earlier
            // test.
            Engine.ReleaseAll();
            Engine.Step(1);
            Engine.Build(() =>
            {
                InputSetup.BuildInputProvider();
                new GameObject("GameplayInputHandler").AddComponent<GameplayInputHandler>();
            });
            // Init runs after Build, once the provider and gameplay handler exist.
            InputProvider.Init();
            _handler = new Recorder();
            InputProvider.PushHandler(_handler);
            // The recording handler gets no updates during these 5 frames, which is why the
            // handler-stack tests expect it at Updated 0.
            Engine.Step(5);
        }

        [TearDown]
        public void TearDown()
        {
            Engine.ReleaseAll();
            // The step between ReleaseAll and Reset lets the provider see the releases before the
            // engine is cleared.
            Engine.Step(1);
            Engine.Reset();
            Engine.RethrowExceptions = false;
        }

        // ---------------------------------------------------------------- axes

        [Test]
        public void AnAxisReportsItsKeyPressedThisFrameThenHeldThenReleased()
        {
            var jump = InputProvider.Jump;

            Engine.Press("<Keyboard>/space");
            Engine.Step(1);
            Assert.AreEqual((true, true, 1), (jump.JustBecamePressed, jump.IsPressed, jump.DigitalValue));
            // The pressed trigger can be taken only once per press: the second call returns false.
            Assert.IsTrue(jump.ConsumePressedTrigger());
            Assert.IsFalse(jump.ConsumePressedTrigger());

            Engine.Step(1);
            Assert.AreEqual((false, true), (jump.JustBecamePressed, jump.IsPressed));
            // TimeSincePressed has grown after one more frame.
            Assert.Greater(jump.TimeSincePressed, 0f);

            Engine.Release("<Keyboard>/space");
            Engine.Step(1);
            Assert.AreEqual((true, false, 0), (jump.JustBecameReleased, jump.IsPressed, jump.DigitalValue));
        }

        [Test]
        public void TheNegativeKeyOfAnAxisGivesANegativeValueAndSign()
        {
            Engine.Press("<Keyboard>/a");
            Engine.Step(1);

            Assert.AreEqual((-1f, -1), (InputProvider.Horizontal.AnalogValue, InputProvider.Horizontal.DigitalValue));
        }

        [Test]
        public void ATimedBlockHidesTheHeldKeyUntilItsTimeHasPassed()
        {
            var attack = InputProvider.PrimaryAttack;
            attack.BlockInput(0.5f);
            Engine.Press("<Keyboard>/j");

            // 20 frames are about 0.333 s, inside the 0.5 s block, so the held key reads as not
            // pressed. At 40 frames (about 0.667 s) the block has ended and the same held key
            // reads as pressed, with its trigger alive.
            Engine.Step(20);
            Assert.AreEqual((false, 0, false), (attack.IsPressed, attack.DigitalValue, attack.PressedTriggerAlive));

            Engine.Step(20);
            Assert.AreEqual((true, 1, true), (attack.IsPressed, attack.DigitalValue, attack.PressedTriggerAlive));
        }

        [Test]
        public void AnIndefiniteBlockLastsUntilTheAxisIsUnblocked()
        {
            var dash = InputProvider.Dash;
            dash.BlockInputIndefinite();
            Engine.Press("<Keyboard>/f");

            // 120 frames (2 s) go by with the key held and still no press seen.
            Engine.Step(120);
            Assert.IsFalse(dash.IsPressed);

            dash.UnblockInput();
            Engine.Step(1);
            // The key was held the whole time, yet right after the unblock it reports
            // JustBecamePressed as if freshly pressed.
            Assert.AreEqual((true, true), (dash.IsPressed, dash.JustBecamePressed));
        }

        // ---------------------------------------------------------------- input source

        [Test]
        public void TheInputSourceFollowsTheDeviceLastReallyUsed()
        {
            // This first tap sets the source to the keyboard before the listener is added, so only
            // the two later changes are recorded.
            Tap("<Keyboard>/e");
            var sources = new List<InputProvider.InputSources>();
            void Seen(InputProvider.InputSources s) => sources.Add(s);
            InputProvider.OnInputSourceUpdated.DynamicCalls += Seen;
            try
            {
                Engine.Press("<Gamepad>/buttonSouth");
                Engine.Step(1);
                Assert.AreEqual(InputProvider.InputSources.XBOXController, InputProvider.InputSource);
                // A release carries no real input: the source stays the gamepad.
                Engine.Release("<Gamepad>/buttonSouth");
                Engine.Step(1);
                Assert.AreEqual(InputProvider.InputSources.XBOXController, InputProvider.InputSource);

                Tap("<Keyboard>/e");
                Assert.AreEqual(InputProvider.InputSources.Keyboard, InputProvider.InputSource);
                // The list holds exactly one entry per change, so the gamepad release raised no
                // event.
                CollectionAssert.AreEqual(new[] { InputProvider.InputSources.XBOXController, InputProvider.InputSources.Keyboard }, sources);
            }
            finally
            {
                // The listener is removed in finally because OnInputSourceUpdated outlives this
                // test.
                InputProvider.OnInputSourceUpdated.DynamicCalls -= Seen;
            }
        }

        // ---------------------------------------------------------------- handler stack

        [Test]
        public void OnlyTheTopHandlerIsUpdatedAndTheOneBelowResumesWhenItIsPopped()
        {
            var top = new Recorder();
            InputProvider.PushHandler(top);
            Engine.Step(3);
            // The pushed handler is started once and updated on each of the 3 frames. The recorder
            // below is stopped when covered and gets no updates.
            Assert.AreEqual((1, 3), (top.Started, top.Updated));
            Assert.AreEqual((1, 0, 1), (_handler.Started, _handler.Updated, _handler.Stopped));

            InputProvider.PopHandler(top);
            Engine.Step(2);
            Assert.AreEqual((1, 3), (top.Stopped, top.Updated));
            // Popping stops top without more updates, and the recorder below is started a second
            // time and updated on both frames.
            Assert.AreEqual((2, 2), (_handler.Started, _handler.Updated));
        }

        [Test]
        public void PoppingAHandlerThatIsNotOnTopIsRefused()
        {
            var top = new Recorder();
            InputProvider.PushHandler(top);

            InputProvider.PopHandler(_handler);
            Engine.Step(2);

            // The refused pop leaves top running, with 2 updates. The recorder's one Stopped is
            // from being covered by the push, not from the pop.
            Assert.AreEqual((0, 2), (top.Stopped, top.Updated));
            Assert.AreEqual((1, 0), (_handler.Stopped, _handler.Updated));
        }

        /// <summary>
        /// A tap takes two frames: pressed on one step, released on the next.
        /// </summary>
        private static void Tap(string control)
        {
            Engine.Press(control);
            Engine.Step(1);
            Engine.Release(control);
            Engine.Step(1);
        }
    }
}
