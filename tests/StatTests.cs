/*
 * Tests make stats on their own objects with Make, then call Spend, Reduce, Restore and the like,
 * and check CurrentValue along with counts of the stat's events. Make writes the private maxValue
 * and runs an optional configure step in the same build. It then steps one frame, so the stat
 * starts full. Every test starts from a reset engine with RethrowExceptions on, so exceptions
 * thrown while the engine runs reach the test; TearDown turns it off again.
 */
using System;
using System.Collections.Generic;
using Combat;
using NUnit.Framework;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    public class StatTests
    {
        [SetUp]
        public void SetUp()
        {
            Engine.Reset();
            Engine.RethrowExceptions = true;
        }

        [TearDown]
        public void TearDown() => Engine.RethrowExceptions = false;

        /// <summary>A stat of the given max on its own object, started (full) by one frame.</summary>
        private static T Make<T>(int max, Action<T> configure = null) where T : Stat
        {
            T stat = null;
            Engine.Build(() =>
            {
                stat = new GameObject("Target").AddComponent<T>();
                Engine.SetField(stat, "maxValue", max);
                configure?.Invoke(stat);
            });
            Engine.Step(1);
            return stat;
        }

        // ---------------------------------------------------------------- amounts

        [Test]
        public void SpendRefusesMoreThanThereIsAndOtherwiseTakesTheAmount()
        {
            Ward stat = Make<Ward>(10);
            int reduced = 0;
            stat.onReduced += () => reduced++;

            // 11 is more than the 10 held, so Spend returns false, takes nothing and raises no
            // onReduced. Spending 4 then leaves 6 and raises it once.
            Assert.IsFalse(stat.Spend(11));
            Assert.AreEqual((10, 0), (stat.CurrentValue, reduced));
            Assert.IsTrue(stat.Spend(4));
            Assert.AreEqual((6, 1), (stat.CurrentValue, reduced));
        }

        [Test]
        public void ReduceAndRestoreClampToZeroAndMax()
        {
            Ward stat = Make<Ward>(10);

            // 15 from 10 stops at 0, and 25 added to 0 stops at the max of 10.
            stat.Reduce(15);
            Assert.AreEqual(0, stat.CurrentValue);
            stat.Restore(25);
            Assert.AreEqual(10, stat.CurrentValue);
        }

        [Test]
        public void RestoreFullFillsToMax()
        {
            Ward stat = Make<Ward>(10);
            stat.Reduce(7);

            stat.RestoreFull();

            Assert.AreEqual(10, stat.CurrentValue);
            Assert.IsTrue(stat.IsFull);
        }

        [Test]
        public void RestoreDelayedAddsOneAfterTheDelayButNothingToADepletedStat()
        {
            Ward hurt = Make<Ward>(10);
            Ward empty = Make<Ward>(10);
            hurt.Reduce(5);
            empty.Reduce(10);

            // Both stats get one point after 0.5 s. The stat at 0 gets nothing, while the stat at
            // 5 reaches 6 only once the delay has passed.
            hurt.RestoreDelayed(1, 0.5f);
            empty.RestoreDelayed(1, 0.5f);
            // 25 frames fall short of the delay, and the further 10 pass it.
            Engine.Step(25);
            Assert.AreEqual(5, hurt.CurrentValue);
            Engine.Step(10);

            Assert.AreEqual((6, 0), (hurt.CurrentValue, empty.CurrentValue));
        }

        // ---------------------------------------------------------------- events

        [Test]
        public void ReducingRaisesOnReducedAndReachingZeroOnDepletedButAnEmptyStatRaisesNeither()
        {
            Ward stat = Make<Ward>(10);
            int reduced = 0, depleted = 0;
            stat.onReduced += () => reduced++;
            stat.onDepleted += () => depleted++;

            stat.Reduce(4);
            Assert.AreEqual((1, 0), (reduced, depleted));
            // 20 from 6 reaches 0 and raises both events once; a further Reduce on an empty stat
            // raises neither.
            stat.Reduce(20);
            Assert.AreEqual((2, 1), (reduced, depleted));
            stat.Reduce(1);
            Assert.AreEqual((2, 1), (reduced, depleted));
        }

        [Test]
        public void ProportionChangedReportsEachChangeAsAFractionOfMax()
        {
            Ward stat = Make<Ward>(10);
            var changes = new List<float>();
            stat.ProportionChanged += changes.Add;

            // 10 to 7 reports -3/10 = -0.3, and 7 to 9 reports +2/10 = 0.2.
            stat.Reduce(3);
            stat.Restore(2);

            Assert.AreEqual(2, changes.Count);
            Assert.AreEqual(-0.3f, changes[0], 1e-5);
            Assert.AreEqual(0.2f, changes[1], 1e-5);
        }

        [Test]
        public void RefillingRaisesOnBecomeFullOnlyAfterTheLevelsFirstFifthOfASecond()
        {
            Ward stat = Make<Ward>(10);
            int full = 0;
            stat.onBecomeFull += () => full++;

            // A refill this early in the level raises no onBecomeFull.
            stat.Reduce(2);
            stat.Restore(2);
            Assert.AreEqual(0, full);

            // After 12 frames, Restore(5) on 8 clamps at 10 and raises the event once; RestoreFull
            // on a full stat does not raise it again.
            Engine.Step(12);
            stat.Reduce(2);
            stat.Restore(5);
            stat.RestoreFull();
            Assert.AreEqual(1, full);
        }

        // ---------------------------------------------------------------- kinds of stat

        [Test]
        public void LastChanceHealthSurvivesAnExactlyLethalHitOfTwoOrMoreButNotOfOne()
        {
            // lastChance is set in the same build as maxValue, before the stat starts.
            Health health = Make<Health>(3, h => Engine.SetField(h, "lastChance", true));

            // 3 from 3 would be exactly lethal but leaves 1, while 1 from 1 goes to 0.
            health.Reduce(3);
            Assert.AreEqual(1, health.CurrentValue);
            health.Reduce(1);
            Assert.AreEqual(0, health.CurrentValue);
        }

        [Test]
        public void DepletedPoiseRefillsAtOnce()
        {
            Poise poise = Make<Poise>(5);
            int depleted = 0;
            poise.onDepleted += () => depleted++;

            // Depleting poise raises onDepleted once and fills it straight back to 5.
            poise.Reduce(5);

            Assert.AreEqual((1, 5), (depleted, poise.CurrentValue));
        }

        [Test]
        public void RageSpendsItsSkillCostOnlyWhenItHoldsItAndOtherwiseSignalsOutOfMana()
        {
            Rage rage = Make<Rage>(800);
            int outOfMana = 0;
            void OnOut(UseSkillOutOfManaEvent e) => outOfMana++;
            EventCenter.AddListener<UseSkillOutOfManaEvent>(OnOut);

            // From 800, the first spend leaves 300, so a cost of 500. The second spend needs 500
            // of the 300, so it fails and raises one UseSkillOutOfManaEvent.
            bool first = rage.SpendMana();
            bool second = rage.SpendMana();

            EventCenter.RemoveListener<UseSkillOutOfManaEvent>(OnOut);
            Assert.AreEqual((true, false), (first, second));
            Assert.AreEqual((300, 1), (rage.CurrentValue, outOfMana));
        }
    }
}
