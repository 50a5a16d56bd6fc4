using System.Linq;
using Combat;
using NUnit.Framework;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The effects, played as the game's components and UltEvents play them. Frames are 1/60 s and a physics tick
    /// 0.02 s. Not reached here: ScreenShakeEffect, which needs the level's ScreenUtility with its post-processing
    /// volumes and camera rig to shake.
    /// </summary>
    public class EffectTests
    {
        [SetUp]
        public void SetUp()
        {
            // Reset and the first step run before any test builds, so every test starts from a
            // cleared engine one frame in.
            Engine.Reset();
            Engine.RethrowExceptions = true;
            Engine.Step(1);
        }

        [TearDown]
        public void TearDown()
        {
            // Rethrowing is switched off after the reset, so exceptions raised while the engine is
            // torn down do not fail the test.
            Engine.Reset();
            Engine.RethrowExceptions = false;
        }

        // ---------------------------------------------------------------- playing

        [Test]
        public void APrefabEffectPlaysOnANewCopyWhileASceneEffectPlaysInPlace()
        {
            GenericEffect prefab = null, scene = null;
            Engine.Build(() =>
            {
                prefab = new GameObject("Spark").AddComponent<GenericEffect>();
                prefab.transform.position = new Vector3(5, 3, 0);
                // Once MakePrefab has run, the prefab is not returned by FindObjectsOfType: the
                // count of 2 further down is the scene effect plus the one copy.
                Engine.MakePrefab(prefab.gameObject);
                scene = new GameObject("Dust").AddComponent<GenericEffect>();
            });
            int scenePlays = 0;
            // Counting through DynamicCalls shows that the scene effect's own onPlay ran, with no
            // copy made for it.
            scene.onPlay.DynamicCalls += () => scenePlays++;

            prefab.Play();
            // Single fails if playing the prefab made no copy or made more than one.
            var copy = Object.FindObjectsOfType<GenericEffect>().Single(e => e != scene);
            // The copy takes the prefab's name with Unity's "(Clone)" suffix and the prefab's
            // position.
            Assert.AreEqual(("Spark(Clone)", new Vector3(5, 3, 0)), (copy.name, copy.transform.position));

            scene.Play();
            Assert.AreEqual((2, 1), (Object.FindObjectsOfType<GenericEffect>().Length, scenePlays));
        }

        [Test]
        public void PlayingFromAHitGivesTheCopyTheHitsSideAndTheRootOfItsDamage()
        {
            GenericEffect prefab = null;
            Engine.Build(() =>
            {
                prefab = new GameObject("Blood").AddComponent<GenericEffect>();
                // flipToHitDirection is the setting that makes the copy's localScale.x follow the
                // hit's side, checked at the end.
                prefab.flipToHitDirection = true;
                Engine.MakePrefab(prefab.gameObject);
            });
            var hit = new GameObject("Hit").AddComponent<Hit>();
            hit.damage = 16;
            // Direction -1 is the side that the copy's Direction and mirrored scale must show.
            hit.OverrideHitDirection(-1);

            prefab.PlayFromHit(hit);

            var copy = Object.FindObjectOfType<GenericEffect>();
            // With 16 damage the expected Multiplier is 2, and the hit's side of -1 becomes the x
            // of Direction while y stays 1.
            Assert.AreEqual((new Vector2(-1, 1), 2f), (copy.Direction, copy.Multiplier));
            Assert.AreEqual(-1f, copy.transform.localScale.x);
        }

        // ---------------------------------------------------------------- time

        [Test]
        public void AStopFrameScaledByAHitOf12DamageFreezesTimeForThreeTicks()
        {
            StopFrameEffect stop = null;
            Engine.Build(() => stop = new GameObject("StopFrame").AddComponent<StopFrameEffect>());
            var hit = new GameObject("Hit").AddComponent<Hit>();
            hit.damage = 12;

            stop.PlayScaled(hit);
            // The freeze starts at once, with no step taken. With timeScale at 0 the effect can
            // only end by counting unscaled time.
            Assert.AreEqual(0f, Time.timeScale);
            // 3 ticks are 0.06 s of real time: frozen through frame 3, running again on frame 4.
            Engine.Step(3);
            Assert.AreEqual(0f, Time.timeScale);
            Engine.Step(1);
            Assert.AreEqual(1f, Time.timeScale);
        }

        [Test]
        public void ASlowMotionHoldsItsCurvesTimeScaleForItsDurationThenRestoresTime()
        {
            SlowMotionEffect slow = null;
            Engine.Build(() =>
            {
                slow = new GameObject("SlowMotion").AddComponent<SlowMotionEffect>();
                Engine.SetField(slow, "duration", 0.5f);
                Engine.SetField(slow, "timeScale", AnimationCurve.Constant(0, 1, 0.25f));
            });

            // 25 frames are about 0.417 s, under the 0.5 s duration, and 35 frames are about 0.583
            // s, past it. Scaled time at 0.25 would reach only about 0.146 s after 35 frames, so
            // the restore at the second check shows the duration is counted in real time.
            slow.Play();
            Engine.Step(25);
            Assert.AreEqual(0.25f, Time.timeScale);
            Engine.Step(10);
            Assert.AreEqual(1f, Time.timeScale);
        }

        // ---------------------------------------------------------------- motion

        [Test]
        public void AScaleEffectGrowsTheObjectFromATenthToItsFullSizePlusATenth()
        {
            ScaleEffect scale = null;
            Engine.Build(() =>
            {
                scale = new GameObject("Pop").AddComponent<ScaleEffect>();
                Engine.SetField(scale, "curve", AnimationCurve.Linear(0, 0, 1, 1));
            });

            // One frame in, the scale must still be under 0.2. After 32 frames (about 0.533 s) x
            // and y are expected at 1.1 while z stays at the starting tenth, so only x and y grow.
            scale.Play();
            Engine.Step(1);
            Assert.Less(scale.transform.localScale.x, 0.2f);
            Engine.Step(31);
            Assert.AreEqual(new Vector3(1.1f, 1.1f, 0.1f), scale.transform.localScale);
        }

        [Test]
        public void ASpriteShakeHidesTheSpriteBehindAShakingCopyAndShowsItAgainAfter()
        {
            SpriteRenderer sprite = null;
            SpriteShakeEffect shake = null;
            Engine.Build(() =>
            {
                // A Shaker component is built in the scene before the effect is played.
                new GameObject("Shaker").AddComponent<Shaker>();
                sprite = new GameObject("Body").AddComponent<SpriteRenderer>();
                shake = sprite.gameObject.AddComponent<SpriteShakeEffect>();
                Engine.SetField(shake, "shakeCount", 3);
            });

            shake.Play();
            Engine.Step(2);
            // Two frames in, the sprite is fully transparent and has one child, the shaking copy.
            Assert.AreEqual((0f, 1), (sprite.color.a, sprite.transform.childCount));
            // 3 shakes of 2 ticks each: 0.12 s.
            Engine.Step(10);
            // 12 frames are 0.2 s in all, well past the shakes, so the copy is gone and the
            // sprite's alpha is back to 1.
            Assert.AreEqual((1f, 0), (sprite.color.a, sprite.transform.childCount));
        }

        // ---------------------------------------------------------------- auto destroy

        [Test]
        public void AutoDestroyRemovesItsObjectWhenItsDurationHasPassed()
        {
            AutoDestroy auto = null;
            Engine.Build(() => auto = new GameObject("Debris").AddComponent<AutoDestroy>());
            // The duration is set after Build, so it only has to be in place before the first
            // step.
            auto.duration = 1f;

            Engine.Step(59);
            // The component's bool conversion is Unity's: it reads false once the object has been
            // destroyed. 59 frames are about 0.983 s, just short of the 1 s duration, and 62
            // frames are about 1.033 s, just past it.
            Assert.IsTrue(auto);
            Engine.Step(3);
            Assert.IsFalse(auto);
        }

        [Test]
        public void WithoutATimerOnStartAutoDestroyWaitsToBeActivated()
        {
            AutoDestroy auto = null;
            Engine.Build(() =>
            {
                auto = new GameObject("Debris").AddComponent<AutoDestroy>();
                // With the timer off at start, the two seconds (120 frames) below must pass
                // without the object being removed.
                auto.activateTimerOnStart = false;
                auto.duration = 1f;
            });

            Engine.Step(120);
            Assert.IsTrue(auto);
            auto.Activate();
            // 62 frames after Activate are about 1.033 s, so the 1 s timer counts from the
            // Activate call rather than from start.
            Engine.Step(62);
            Assert.IsFalse(auto);
        }
    }
}
