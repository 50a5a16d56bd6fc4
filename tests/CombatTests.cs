/*
 * Tests how a hit lands on a plain enemy Combatant built from components in code. SetUp builds the
 * enemy with 10 health and 5 poise at the origin, and a bare attacker transform 20 units to its
 * left. MakeHit makes a Hit with only its damage set, and Strike applies it from that attacker.
 * Tests that hit twice step three frames between, or use the bypass flag, to get past the grace
 * period. MakeEnemy is internal so BehaviourTaskTests builds its enemies the same way.
 */
using System;
using System.Collections.Generic;
using Combat;
using NodeCanvas.StateMachines;
using NUnit.Framework;
using StandIn;
using UnityEngine;
using Zalvavia.Physics;

namespace Game.Tests
{
    /// <summary>
    /// How a hit lands on a plain enemy Combatant. The level parts a hit reads are there as a level has them: the
    /// LevelManager with its player and the rune inventory. Both are held inactive, since only their lookups are
    /// used here (the player is not under test).
    /// </summary>
    public class CombatTests : ProfileFixture
    {
        protected override int Slot => 7;
        private Combatant _enemy;
        private Transform _attacker;

        [SetUp]
        public void SetUp()
        {
            Engine.Build(() =>
            {
                InactiveLevelPlayer();
                new GameObject("Artifacts").AddComponent<ArtifactInventory>();
                _enemy = MakeEnemy("Enemy", health: 10, poise: 5);
                _attacker = new GameObject("Attacker").transform;
                // The attacker stands left of the enemy at the origin.
                _attacker.position = new Vector3(-20, 0, 0);
            });
            Engine.Step(1);
        }


        [Test]
        public void AHitLandsAndTakesItsDamageFromHealth()
        {
            int reported = 0;
            _enemy.onDamageReceivedAmount += d => reported = d;

            Assert.AreEqual(HitResult.Success, Strike(MakeHit(3)));
            // 10 - 3 leaves 7, and the damage event reports the 3.
            Assert.AreEqual((7, 3), (_enemy.Health.CurrentValue, reported));
        }

        [Test]
        public void TheWardAbsorbsDamageFirstAndOnlyTheRestReachesHealth()
        {
            Combatant warded = null;
            Engine.Build(() => warded = MakeEnemy("Warded", health: 10, poise: 50, ward: 3));
            Engine.Step(1);

            // The ward of 3 takes the first 2 points whole, leaving 1 and health untouched.
            MakeHit(2).Apply(_attacker, _attacker, warded);
            Assert.AreEqual((1, 10), (warded.Ward.CurrentValue, warded.Health.CurrentValue));
            Engine.Step(3);
            // Of the 5 points the ward absorbs its last 1, and the other 4 take health from 10 to
            // 6.
            MakeHit(5).Apply(_attacker, _attacker, warded);
            Assert.AreEqual((0, 6), (warded.Ward.CurrentValue, warded.Health.CurrentValue));
        }

        [Test]
        public void BreakingPoiseStunsAndRefillsPoise()
        {
            int stuns = 0;
            _enemy.onStun += () => stuns++;

            Strike(MakeHit(3));
            // Three damage takes poise from 5 to 2 without a stun.
            Assert.AreEqual((false, 2), (_enemy.Stunned, _enemy.Poise.CurrentValue));
            Engine.Step(3);
            Strike(MakeHit(3));
            // The next 3 break poise: the enemy is stunned once and poise is refilled to its
            // maximum of 5.
            Assert.AreEqual((true, 1, 5), (_enemy.Stunned, stuns, _enemy.Poise.CurrentValue));
        }

        [Test]
        public void AHitThatEmptiesHealthKillsOnceAndTheBodyIsRemovedLater()
        {
            var hit = MakeHit(12);
            Hit onDeathHit = null;
            int deaths = 0, diedEvents = 0;
            _enemy.onDeath.DynamicCalls += h => { onDeathHit = h; deaths++; };
            // Counts only death events for this enemy, since the event is global.
            void Died(EnemyDiedEvent e) => diedEvents += e.comb == _enemy ? 1 : 0;
            EventCenter.AddListener<EnemyDiedEvent>(Died);

            Strike(hit);
            Engine.Step(3);
            var second = Strike(MakeHit(1));
            // The listener is removed before the asserts, so a failing assert cannot leave it
            // registered.
            EventCenter.RemoveListener<EnemyDiedEvent>(Died);

            // The 12 damage is more than the 10 health; health stops at 0 and the death fires
            // once.
            Assert.AreEqual((0, true, 1, 1), (_enemy.Health.CurrentValue, _enemy.IsDead, deaths, diedEvents));
            Assert.AreSame(hit, onDeathHit);
            // A hit on a dead enemy is ignored.
            Assert.AreEqual(HitResult.Ignored, second);
            Engine.Step(200);
            // After 200 frames the body is destroyed, and Unity's bool test on a destroyed object
            // is false.
            Assert.IsFalse(_enemy);
        }

        [Test]
        public void AHitInTheGracePeriodIsIgnoredUnlessItBypassesIt()
        {
            Strike(MakeHit(1));
            // Struck again in the same frame, still within grace.
            var again = Strike(MakeHit(1));
            var bypass = MakeHit(1);
            bypass.bypassGracePeriod = true;

            Assert.AreEqual(HitResult.Ignored, again);
            Assert.AreEqual(HitResult.Success, Strike(bypass));
            // Both landed hits count: 10 - 1 - 1 = 8.
            Assert.AreEqual(8, _enemy.Health.CurrentValue);
        }

        [Test]
        public void AnImmuneCombatantIgnoresHits()
        {
            _enemy.Immune = true;

            Assert.AreEqual(HitResult.Ignored, Strike(MakeHit(4)));
            Assert.AreEqual(10, _enemy.Health.CurrentValue);
        }

        [Test]
        public void AMeleeHitInTheTwoFrameParryWindowIsParriedAndCostsTheAttackerPoise()
        {
            Combatant attacker = null;
            Engine.Build(() => attacker = MakeEnemy("Swordsman", health: 10, poise: 5));
            Engine.Step(1);
            attacker.transform.position = new Vector3(-20, 0, 0);
            var hit = MakeHit(3);

            // The window opens on this call, and the hit in the same frame is parried and takes no
            // health.
            _enemy.AnticipateParryQuick();
            var parried = attacker.DealHit(hit, _enemy);
            Assert.AreEqual(HitResult.Parried, parried);
            // 3 + 66% of the 20% share of max poise 5, rounded: 4.
            Assert.AreEqual((10, 1), (_enemy.Health.CurrentValue, attacker.Poise.CurrentValue));

            _enemy.AnticipateParryQuick();
            // Three frames are past the two-frame window, so the same hit lands: 10 - 3 = 7.
            Engine.Step(3);
            Assert.AreEqual(HitResult.Success, attacker.DealHit(hit, _enemy));
            Assert.AreEqual(7, _enemy.Health.CurrentValue);
        }

        [Test]
        public void AnAreaOfEffectPassesOverItsOwnFaction()
        {
            AreaOfEffect ally = null, foe = null;
            Engine.Build(() =>
            {
                ally = MakeArea("EnemyArea", Faction.Enemy);
                foe = MakeArea("PlayerArea", Faction.Player);
            });

            // Overlap detection deals its hit at once, with no frame stepped.
            ally.BeginOverlapDetection();
            // An Enemy-faction area passes over the enemy.
            Assert.AreEqual(10, _enemy.Health.CurrentValue);
            foe.BeginOverlapDetection();
            // A Player-faction area deals its 2 damage.
            Assert.AreEqual(8, _enemy.Health.CurrentValue);
        }

        /// <summary>
        /// The attacker transform is passed as both of the hit's source arguments.
        /// </summary>
        private HitResult Strike(Hit hit) => hit.Apply(_attacker, _attacker, _enemy);

        private static Hit MakeHit(int damage)
        {
            var hit = new GameObject("Hit").AddComponent<Hit>();
            hit.damage = damage;
            return hit;
        }

        private static AreaOfEffect MakeArea(string name, Faction faction)
        {
            var go = new GameObject(name);
            go.AddComponent<BoxCollider2D>().isTrigger = true;
            var area = go.AddComponent<AreaOfEffect>();
            // AreaOfEffect brings its own Hit, whose damage is set to 2.
            area.GetComponent<Hit>().damage = 2;
            Engine.SetField(area, "faction", faction);
            // Layer 0 is Unity's Default layer, where the enemy object sits.
            Engine.SetField(area, "targetLayers", (LayerMask)(1 << 0));
            return area;
        }

        internal static Combatant MakeEnemy(string name, int health, int poise, int ward = 0)
        {
            var go = new GameObject(name);
            go.AddComponent<BoxCollider2D>();
            go.AddComponent<Flippable>();
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<SimpleAnimation>();
            go.AddComponent<FSMOwner>();
            go.AddComponent<CharacterMovementCustom>();
            // Maximums go into each component's private maxValue field; a ward of 0 adds no Ward
            // component at all.
            Engine.SetField(go.AddComponent<Health>(), "maxValue", health);
            Engine.SetField(go.AddComponent<Poise>(), "maxValue", poise);
            if (ward > 0)
            {
                Engine.SetField(go.AddComponent<Ward>(), "maxValue", ward);
            }
            var combatant = go.AddComponent<Combatant>();
            // The Combatant's center is its own transform.
            Engine.SetField(combatant, "center", go.transform);
            return combatant;
        }
    }
}
