using System.Collections.Generic;
using Combat;
using Host;
using NUnit.Framework;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The fury meter of the first level's player (max 1000, as the level sets it): it fills from the player's hits
    /// once a fury effect is chosen in the profile, and a full meter runs fury mode with the chosen effects until the
    /// meter drains. The player's hits land on the level's enemy; the hits the player takes come from an attacker
    /// standing apart, since a filling hit kills the enemy.
    /// </summary>
    public class FuryTests : ProfileFixture
    {
        protected override int Slot => 72;

        /// <summary>A hit whose fury gain alone, 100 + 17 a damage point, fills the meter.</summary>
        private const int FillingDamage = 60;

        private Fjor _player;
        private Combatant _enemy;
        private Transform _attacker;
        private readonly List<string> _events = new List<string>();

        [SetUp]
        public void StartTheLevel()
        {
            Scenes.Register();
            LevelManager.LoadAtLastCheckpoint();
            // A meter that fills in the first moments of a level does not report it.
            Engine.Step(20);
            _player = LevelManager.Player;
            _enemy = GameObject.Find("ENEMY_Walker").GetComponent<Combatant>();
            Engine.Build(() => _attacker = new GameObject("Attacker").transform);
            _events.Clear();
            EventCenter.AddListener<FuryModeStartedEvent>(OnStarted);
            EventCenter.AddListener<FuryModeEndedEvent>(OnEnded);
        }

        [TearDown]
        public void StopListening()
        {
            EventCenter.RemoveListener<FuryModeStartedEvent>(OnStarted);
            EventCenter.RemoveListener<FuryModeEndedEvent>(OnEnded);
        }

        private void OnStarted(FuryModeStartedEvent e) => _events.Add("started");

        private void OnEnded(FuryModeEndedEvent e) => _events.Add("ended");

        private static Hit MakeHit(string name, int damage)
        {
            var hit = new GameObject(name).AddComponent<Hit>();
            hit.damage = damage;
            hit.knockback = Vector2.zero;
            return hit;
        }

        private HitResult PlayerHitsTheEnemy(int damage)
        {
            Engine.Step(10);
            return _player.DealHit(MakeHit("Slash", damage), _enemy);
        }

        private void TheAttackerHitsThePlayer(int damage)
        {
            Engine.Step(10);
            MakeHit("Strike", damage).Apply(_attacker, _attacker, _player);
        }

        private static void Wait(float seconds) => Engine.Step(Mathf.CeilToInt(seconds / Engine.FrameTime));

        [Test]
        public void HitsDealtFillFuryOnlyOnceAFuryEffectIsChosen()
        {
            Assert.AreEqual(HitResult.Success, PlayerHitsTheEnemy(1));
            Assert.AreEqual(0, _player.Fury.CurrentValue);

            PlayerProfile.Current.FuryModeEffectA = FuryModeEffect.RegenMana;
            Assert.AreEqual(HitResult.Success, PlayerHitsTheEnemy(1));
            Assert.That(_player.Fury.CurrentValue, Is.GreaterThan(0));
        }

        [Test]
        public void AFullMeterStartsFuryModeWhichEndsWhenTheMeterHasDrained()
        {
            PlayerProfile.Current.FuryModeEffectA = FuryModeEffect.RegenMana;
            PlayerHitsTheEnemy(FillingDamage);
            Assert.IsTrue(_player.Fury.FuryModeActive);
            Assert.AreEqual(new[] { "started" }, _events);

            Wait(Fury.FURY_BASE_DURATION - .5f);
            Assert.That(_player.Fury.CurrentValue, Is.GreaterThan(0));
            Assert.AreEqual(new[] { "started" }, _events);
            Wait(1);
            Assert.AreEqual((false, 0), (_player.Fury.FuryModeActive, _player.Fury.CurrentValue));
            Assert.AreEqual(new[] { "started", "ended" }, _events);
        }

        [Test]
        public void AChosenEffectWorksOnlyDuringFuryMode()
        {
            // CannotDie: a lethal hit leaves the player at one health.
            PlayerProfile.Current.FuryModeEffectB = FuryModeEffect.CannotDie;
            Assert.IsFalse(_player.Fury.IsFuryEffectActive(FuryModeEffect.CannotDie));
            PlayerHitsTheEnemy(FillingDamage);
            Assert.IsTrue(_player.Fury.IsFuryEffectActive(FuryModeEffect.CannotDie));
            Assert.IsFalse(_player.Fury.IsFuryEffectActive(FuryModeEffect.RegenMana));

            Wait(1.1f);
            TheAttackerHitsThePlayer(Fjor.BASE_MAX_HP);
            Assert.AreEqual((1, false), (_player.Health.CurrentValue, _player.IsDead));

            Wait(Fury.FURY_BASE_DURATION);
            Assert.IsFalse(_player.Fury.IsFuryEffectActive(FuryModeEffect.CannotDie));
            TheAttackerHitsThePlayer(1);
            Assert.IsTrue(_player.IsDead);
        }

        [Test]
        public void TheMeterHoldsForTwoSecondsAfterAGainAndThenDrains()
        {
            PlayerProfile.Current.FuryModeEffectA = FuryModeEffect.RegenMana;
            PlayerHitsTheEnemy(2);
            int gained = _player.Fury.CurrentValue;

            Wait(1.9f);
            Assert.AreEqual(gained, _player.Fury.CurrentValue);
            Wait(.5f);
            Assert.That(_player.Fury.CurrentValue, Is.LessThan(gained));
            Wait(2);
            Assert.AreEqual(0, _player.Fury.CurrentValue);
        }

        [Test]
        public void NoFuryIsGainedDuringFuryMode()
        {
            PlayerProfile.Current.FuryModeEffectA = FuryModeEffect.RegenMana;
            PlayerHitsTheEnemy(FillingDamage);
            Wait(1.1f);
            int fury = _player.Fury.CurrentValue;

            TheAttackerHitsThePlayer(2);
            Assert.AreEqual(Fjor.BASE_MAX_HP - 2, _player.Health.CurrentValue);
            Assert.That(_player.Fury.CurrentValue, Is.LessThanOrEqualTo(fury));
        }
    }
}
