/*
 * Tests the runes on the player of a loaded level. Setup loads the level at its last checkpoint
 * and keeps the player and the walker enemy. Each test equips runes by raising the same event the
 * rune menu raises, steps the engine by frames, and checks health, mana, speed, dash or dodge
 * counts. Strike is the only path by which damage reaches the player, always from the walker, and
 * it first steps ten frames so the previous hit's grace has ended. Waits for cooldowns go through
 * Frames, which rounds up so a wait never falls short.
 */
using Combat;
using Host;
using NUnit.Framework;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The runes on the level's player: the first level holds every rune under the player's Artifacts object, named by
    /// its ID; a rune is equipped and unequipped through the event the rune menu sends. Hits reach the player from the
    /// level's enemy.
    /// </summary>
    public class ArtifactTests : ProfileFixture
    {
        /// <summary>
        /// The profile slot this fixture works in; the dialogue tests read a saved profile back
        /// through the same property.
        /// </summary>
        protected override int Slot => 71;

        /// <summary>
        /// Cooldowns are read from RunesPart, so the waits below follow the rune data instead of
        /// fixed seconds.
        /// </summary>
        private static readonly float ShieldCooldown = RunesPart.Cooldown("ShieldOnce"), LifeRegenCooldown = RunesPart.Cooldown("LifeRegen");
        private const int ManaRegenPerTick = RunesPart.ManaRegenPerTick, ManaGainIncreasePerTick = RunesPart.ManaGainIncreasePerTick;

        private Fjor _player;
        private Transform _enemy;

        [SetUp]
        public void LoadTheLevelWithRunes()
        {
            Scenes.Register();
            // The level is reloaded for every test, so runes equipped in one test start unequipped
            // in the next; only the static flag in TearDown outlives it.
            LevelManager.LoadAtLastCheckpoint();
            // The 20 frames let the loaded level run before the player and the walker are looked
            // up.
            Engine.Step(20);
            _player = LevelManager.Player;
            _enemy = GameObject.Find("ENEMY_Walker").transform;
        }

        [TearDown]
        public void ResetTheRuneCooldownFlag()
        {
            // The rune cooldown flag is static: it would outlive the level.
            if (ArtifactReduceRuneCD.Active)
            {
                // Unequipping through the same event is what clears the flag.
                SetEquipped("ReduceRuneCD", false);
            }
        }

        /// <summary>
        /// The event carries 0 as its third value on equip and -1 on unequip.
        /// </summary>
        private static void SetEquipped(string id, bool equipped) =>
            EventCenter.Invoke(new RuneSetEquippedEvent(id, equipped, equipped ? 0 : -1));

        /// <summary>
        /// Returns the rune object from the inventory so a test can read its cooldown and ready
        /// state; the cast throws if the ID belongs to another rune type.
        /// </summary>
        private static T Equip<T>(string id) where T : Artifact
        {
            SetEquipped(id, true);
            return (T)ArtifactInventory.GetArtifactByID(id);
        }

        /// <summary>A hit from the level's enemy on the player, after the grace of the one before has passed.</summary>
        private HitResult Strike(int damage)
        {
            // Ten frames between hits get past the grace period a landed hit leaves.
            Engine.Step(10);
            var hit = new GameObject("Strike").AddComponent<Hit>();
            hit.damage = damage;
            // Zero knockback keeps the player where it stands between hits.
            hit.knockback = Vector2.zero;
            return hit.Apply(_enemy, _enemy, _player);
        }

        /// <summary>
        /// Rounds up to whole frames; for example, 0.98 s at a frame time of 1/60 s is ceil(58.8) =
        /// 59 frames.
        /// </summary>
        private static int Frames(float seconds) => Mathf.CeilToInt(seconds / Engine.FrameTime);

        [Test]
        public void ShieldOnceTakesOneHitAndIsSpentUntilItsCooldownEnds()
        {
            var shield = Equip<ArtifactShieldOnce>("ShieldOnce");
            int readied = 0;
            shield.onBecomeReady.DynamicCalls += () => readied++;

            // The first hit is absorbed: health stays at the maximum and the shield is spent, so
            // the second hit lands and takes one point.
            Assert.AreEqual(HitResult.Blocked, Strike(1));
            Assert.AreEqual((Fjor.BASE_MAX_HP, false), (_player.Health.CurrentValue, shield.IsReady));
            Assert.AreEqual(HitResult.Success, Strike(1));
            Assert.AreEqual(Fjor.BASE_MAX_HP - 1, _player.Health.CurrentValue);

            // One frame past the cooldown gives a margin so the ready check is not made on the
            // boundary frame.
            Engine.Step(Frames(ShieldCooldown) + 1);
            // onBecomeReady must fire exactly once as the cooldown ends.
            Assert.AreEqual((true, 1), (shield.IsReady, readied));
            Assert.AreEqual(HitResult.Blocked, Strike(1));
        }

        [Test]
        public void ReduceRuneCDCutsOtherRunesCooldownsWhileEquipped()
        {
            var shield = Equip<ArtifactShieldOnce>("ShieldOnce");
            Equip<ArtifactReduceRuneCD>("ReduceRuneCD");
            // With ReduceRuneCD the shield's cooldown is 60% of its own; a 10 s cooldown would
            // read 6 s.
            Assert.AreEqual(ShieldCooldown * .6f, shield.Cooldown, 1e-4);

            Strike(1);
            // Waiting only the shortened time proves the cut applies to a cooldown already
            // running.
            Engine.Step(Frames(ShieldCooldown * .6f) + 1);
            Assert.IsTrue(shield.IsReady);

            SetEquipped("ReduceRuneCD", false);
            // Unequipping restores the full cooldown at once.
            Assert.AreEqual(ShieldCooldown, shield.Cooldown, 1e-4);
        }

        [Test]
        public void ManaRegenRestoresRageOnlyWhileEquipped()
        {
            // Spending 300 must succeed. The 60 idle frames then show that nothing restores rage
            // without the rune.
            Assert.IsTrue(_player.Rage.SpendManaAmount(300));
            Engine.Step(60);
            Assert.AreEqual(Fjor.BASE_MAX_MANA - 300, _player.Rage.CurrentValue);

            SetEquipped("ManaRegen", true);
            Engine.Step(60);
            int regained = _player.Rage.CurrentValue - (Fjor.BASE_MAX_MANA - 300);
            // The gain is expected to be ten ticks over 60 frames, give or take one tick.
            Assert.AreEqual(10 * ManaRegenPerTick, regained, ManaRegenPerTick);

            SetEquipped("ManaRegen", false);
            int mana = _player.Rage.CurrentValue;
            Engine.Step(60);
            Assert.AreEqual(mana, _player.Rage.CurrentValue);
        }

        [Test]
        public void ManaRegenYieldsToManaGainIncrease()
        {
            SetEquipped("ManaRegen", true);
            SetEquipped("ManaGainIncrease", true);
            _player.Rage.SpendManaAmount(300);
            int mana = _player.Rage.CurrentValue;

            Engine.Step(60);
            // Only the ManaGainIncrease rate shows up in the gain, so ManaRegen adds nothing of
            // its own while both are equipped.
            Assert.AreEqual(10 * ManaGainIncreasePerTick, _player.Rage.CurrentValue - mana, ManaGainIncreasePerTick);
        }

        [Test]
        public void LifeRegenHealsOnePointPerCooldownAndIsTheOnlyHealing()
        {
            SetEquipped("LifeRegen", true);
            Strike(2);
            // This restore is refused: health stays two below the maximum, so only the rune heals
            // while it is equipped.
            _player.Health.Restore(1);
            Assert.AreEqual(Fjor.BASE_MAX_HP - 2, _player.Health.CurrentValue);

            // Each full cooldown heals exactly one point, so two waits bring 2 missing points back
            // to the maximum.
            Engine.Step(Frames(LifeRegenCooldown) + 1);
            Assert.AreEqual(Fjor.BASE_MAX_HP - 1, _player.Health.CurrentValue);
            Engine.Step(Frames(LifeRegenCooldown) + 1);
            Assert.AreEqual(Fjor.BASE_MAX_HP, _player.Health.CurrentValue);
        }

        [Test]
        public void DodgeChanceLetsThePlayerDodgeSomeHitsOnlyWithTheRune()
        {
            int dodged = 0;
            _player.onDodged.DynamicCalls += () => dodged++;
            // Resets the counter, then deals forty zero-damage hits half a second apart and
            // returns how many were dodged.
            int Dodges()
            {
                dodged = 0;
                for (int i = 0; i < 40; i++)
                {
                    Strike(0);
                    Engine.Step(Frames(.5f));
                }
                return dodged;
            }

            // Without the rune no hit is dodged.
            Assert.AreEqual(0, Dodges());
            SetEquipped("DodgeChance", true);
            // 15 in 100: about six of forty.
            Assert.That(Dodges(), Is.InRange(2, 14));
        }

        [Test]
        public void BuffOnLowLifeSpeedsThePlayerUpByTheHealthMissing()
        {
            float speed = _player.Speed;
            SetEquipped("BuffOnLowLife", true);

            Strike(2);
            // Two missing health points give speed × (1 + 2 × 0.016), that is 1.032 times the base
            // speed.
            Assert.AreEqual(speed * (1 + 2 * .016f), _player.Speed, 1e-3);
            Strike(2);
            // At one health left the rune adds a little more.
            Assert.AreEqual(speed * (1 + 4 * .016f + .048f), _player.Speed, 1e-3);
            _player.Health.RestoreFull();
            // Full health removes the bonus entirely.
            Assert.AreEqual(speed, _player.Speed, 1e-3);
        }

        [Test]
        public void ReduceDashCDShortensTheDashCooldown()
        {
            var dash = _player.GetComponent<PlayerDashStat>();
            // Steps 30 frames, dashes with the f key and checks the one dash is spent. It then
            // counts frames until a dash is back, stopping at 200 so a dash that never returns
            // ends the loop.
            int FramesUntilTheDashIsBack()
            {
                Engine.Step(30);
                Program.Run("press f 0");
                Assert.AreEqual(0, dash.DashesLeft);
                int frames = 0;
                while (dash.DashesLeft == 0 && frames < 200)
                {
                    Engine.Step(1);
                    frames++;
                }
                return frames;
            }

            int without = FramesUntilTheDashIsBack();
            SetEquipped("ReduceDashCD", true);
            int with = FramesUntilTheDashIsBack();

            Assert.AreEqual(Frames(.98f), without, 1);
            // The rune shortens the 0.98 s cooldown to 73% of it, 0.7154 s; both counts may be one
            // frame off.
            Assert.AreEqual(Frames(.98f * .73f), with, 1);
        }
    }
}
