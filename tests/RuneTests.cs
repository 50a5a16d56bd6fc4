/*
 * Tests of the runes, run in the first level by Program.Run key presses and Engine steps. Results
 * are read from the screen text, the ArtifactInventory, the current and saved profile, and the
 * health of the player and enemy. Each test starts at the last checkpoint with the Walker enemy
 * found by name. Runes reach the fight either through pickups and the rune menu or directly
 * through RuneSetEquippedEvent, which skips the menu. Damage is checked against constants of
 * LevelScene, RunesPart and SkillMenuPart, and timed effects are stepped in frames that Frames
 * works out from seconds.
 */
using Combat;
using Host;
using NUnit.Framework;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The runes as the first level joins them: the pickups in the band x = 2000 to 2500 collect a rune (with its hint)
    /// and a rune slot, the checkpoint menu's Runes entry opens the rune menu where enter equips into a free slot and
    /// unequips, and the equipped runes act in the fight through the game's own events, their cooldown bars on the HUD;
    /// the second level finds the runes equipped in the first.
    /// </summary>
    public class RuneTests : ProfileFixture
    {
        /// <summary>
        /// The profile slot this fixture plays on; tests read SaveSystem.GetProfile(Slot) to see
        /// what the game saved.
        /// </summary>
        protected override int Slot => 241;

        private Fjor _player;
        private Combatant _enemy;

        [SetUp]
        public void StartTheLevel()
        {
            Scenes.Register();
            LevelManager.LoadAtLastCheckpoint();
            // Ten frames let the loaded level create the player and the enemy before they are
            // looked up.
            Engine.Step(10);
            _player = LevelManager.Player;
            // Found by object name, so renaming the enemy in the scene breaks every test here at
            // setup.
            _enemy = GameObject.Find("ENEMY_Walker").GetComponent<Combatant>();
        }

        private void Collect(Vector2 pickup)
        {
            // Moving onto the pickup and stepping five frames is enough for it to be collected;
            // callers check the result straight after.
            _player.Movement.SetPosition(pickup);
            Engine.Step(5);
        }

        /// <summary>At the checkpoint, interact and choose its menu's Runes entry.</summary>
        private void OpenTheRuneMenu()
        {
            // Assumes Runes is the third entry of the checkpoint menu, reached by two downArrow
            // presses, so a new entry above it breaks this helper.
            _player.Movement.SetPosition(LevelScene.CheckpointPosition);
            Program.Run("wait 5");
            Program.Run("press k 20");
            Program.Run("press downArrow");
            Program.Run("press downArrow");
            Program.Run("press enter 10");
        }

        /// <summary>
        /// Equipping always asks for slot 0 and unequipping passes -1. Raising the event directly
        /// bypasses the rune menu, so a test can equip runes it never collected.
        /// </summary>
        private static void SetEquipped(string id, bool equipped) =>
            EventCenter.Invoke(new RuneSetEquippedEvent(id, equipped, equipped ? 0 : -1));

        /// <summary>
        /// Rounds up, so e.g. 0.51 s at a frame time of 1/60 s is 30.6 and gives 31 frames.
        /// </summary>
        private static int Frames(float seconds) => Mathf.CeilToInt(seconds / Engine.FrameTime);

        [Test]
        public void PickupsCollectTheRuneWithItsHintAndASlotThatIsSaved()
        {
            Collect(RunesPart.ShieldRunePosition);
            // Checks the hint on screen, then that collection reached both the inventory and the
            // current profile.
            Assert.That(Program.Screen(), Does.Contain("New rune | Rune of the Aegis"));
            Assert.IsTrue(ArtifactInventory.GetArtifactByID("ShieldOnce").Collected);
            Assert.IsTrue(PlayerProfile.Current.artifacts["ShieldOnce"].Collected);

            Collect(RunesPart.RuneSlotPosition);
            // Read from this slot's save, so the slot pickup is saved at once. 2 is one more than
            // the single slot the full-slots test works with.
            Assert.AreEqual(2, SaveSystem.GetProfile(Slot).maxArtifactSlots);
        }

        [Test]
        public void TheMenuEquipsTheRuneIntoTheFreeSlotAndTheSaveKeepsIt()
        {
            Collect(RunesPart.ShieldRunePosition);
            OpenTheRuneMenu();
            Assert.That(Program.Screen(), Does.Contain("Rune of the Aegis | Stops one hit, then recharges. | Cooldown: 10s."));

            // Enter on the highlighted rune equips it into slot 0, the only free one.
            Program.Run("press enter 30");
            Assert.IsTrue(ArtifactInventory.IsActive<ArtifactShieldOnce>());
            var saved = SaveSystem.GetProfile(Slot).artifacts["ShieldOnce"];
            Assert.AreEqual((true, 0), (saved.Equipped, saved.EquipmentSlot));

            // Two escapes close the rune menu and then the checkpoint menu; the reload must then
            // find the rune still active from the profile.
            Program.Run("press escape 10");
            Program.Run("press escape 10");
            LevelManager.LoadAtLastCheckpoint();
            Engine.Step(10);
            Assert.IsTrue(ArtifactInventory.IsActive<ArtifactShieldOnce>());
        }

        [Test]
        public void TheSecondLevelFindsTheRuneEquippedInTheFirst()
        {
            // No save is called here, so the second level must find the rune in what the event
            // left in the profile.
            SetEquipped("ShieldOnce", true);
            UnityEngine.SceneManagement.SceneManager.LoadScene(SecondLevel.SceneID);
            Engine.Step(10);
            Assert.IsTrue(ArtifactInventory.IsActive<ArtifactShieldOnce>());
        }

        [Test]
        public void WithTheSlotsFullAnotherRuneIsRefusedUntilUnequippingFreesTheSlot()
        {
            Collect(RunesPart.ShieldRunePosition);
            Collect(RunesPart.WaveRunePosition);
            OpenTheRuneMenu();
            // The menu starts on the first collected rune, the wave; the shield's entry lies below it.
            Program.Run("press enter 30");
            // Enter on the shield is refused here because the wave already fills the single slot.
            Program.Run("press downArrow");
            Program.Run("press enter 30");
            Assert.IsTrue(ArtifactInventory.IsActive<ArtifactDamageWave>());
            Assert.IsFalse(ArtifactInventory.IsActive<ArtifactShieldOnce>());

            // Back up to the wave: enter now unequips it and frees the slot for the shield.
            Program.Run("press upArrow");
            Program.Run("press enter 30");
            Assert.IsFalse(ArtifactInventory.IsActive<ArtifactDamageWave>());
            Program.Run("press downArrow");
            Program.Run("press enter 30");
            Assert.IsTrue(ArtifactInventory.IsActive<ArtifactShieldOnce>());
        }

        [Test]
        public void CooldownBarsInTheManaBarsGroupShowOnlyWhileTheirRuneIsEquipped()
        {
            // The bars sit under PlayerManaBar/Cooldowns, each named CooldownBar_ followed by its
            // rune's id.
            var hud = GameObject.Find("PlayerManaBar").transform.Find("Cooldowns");
            var bar = hud.Find("CooldownBar_ShieldOnce");
            Assert.IsFalse(bar.gameObject.activeSelf);

            SetEquipped("ShieldOnce", true);
            Assert.IsTrue(bar.gameObject.activeSelf);
            // Only the equipped rune's bar shows; DamageWave's stays hidden.
            Assert.IsFalse(hud.Find("CooldownBar_DamageWave").gameObject.activeSelf);
            SetEquipped("ShieldOnce", false);
            Assert.IsFalse(bar.gameObject.activeSelf);
        }

        [Test]
        public void DamageWaveFollowsASwingAfterItsDelayOncePerCooldown()
        {
            SetEquipped("DamageWave", true);
            // 45 units left of the enemy is within swing reach, the spacing the melee tests here
            // use.
            _player.Movement.SetPosition(new Vector2(_enemy.transform.position.x - 45, 0));
            int health = _enemy.Health.CurrentValue, waves = 0;
            // Counting onTriggered calls separates one wave from two that both landed before the
            // check.
            ArtifactInventory.GetArtifactByID("DamageWave").onTriggered.DynamicCalls += () => waves++;

            Program.Run("press j 0");
            // A second attack inside the delay starts no second wave.
            EventCenter.Invoke<PlayerUsedAttackEvent>();
            // Right after the press only the swing has landed; the wave is still waiting out
            // RunesPart.WaveDelay.
            Assert.AreEqual(health - LevelScene.SwingDamage, _enemy.Health.CurrentValue);
            // Two frames of margin past the delay converted to frames.
            Engine.Step(Frames(RunesPart.WaveDelay) + 2);
            Assert.AreEqual(health - LevelScene.SwingDamage - RunesPart.WaveDamage, _enemy.Health.CurrentValue);
            Assert.AreEqual(1, waves);

            // The next swing adds swing damage only, since the rune is still cooling down.
            Program.Run("press j 30");
            Assert.AreEqual(health - 2 * LevelScene.SwingDamage - RunesPart.WaveDamage, _enemy.Health.CurrentValue);
        }

        [Test]
        public void DashDamageHitsTheEnemyTheDashRunsInto()
        {
            SetEquipped("DashDamage", true);
            _player.Movement.SetPosition(new Vector2(_enemy.transform.position.x - 40, 0));
            int health = _enemy.Health.CurrentValue;

            Program.Run("press f 20");
            // At 40 units the dash reaches the enemy, and the rune's hit costs exactly 1 health.
            Assert.AreEqual(health - 1, _enemy.Health.CurrentValue);
        }

        /// <summary>A hit of the enemy on the player, once the grace of the one before has passed.</summary>
        private HitResult Strike(int damage)
        {
            // One second first, so the grace after the previous hit has passed and this hit
            // counts.
            Engine.Step(Frames(1f));
            var hit = new GameObject("Strike").AddComponent<Hit>();
            hit.damage = damage;
            // No knockback, so repeated strikes leave the player where the test put them.
            hit.knockback = Vector2.zero;
            hit.Dealer = _enemy;
            // The result shows how the player met the hit, e.g. PerfectBlocked in the block test.
            return hit.Apply(_enemy.transform, _enemy.Center, _player);
        }

        [Test]
        public void TheDodgeRuneTriggersOnEachDodge()
        {
            SetEquipped("DodgeChance", true);
            int dodges = 0, triggered = 0;
            _player.onDodged.DynamicCalls += () => dodges++;
            ArtifactInventory.GetArtifactByID("DodgeChance").onTriggered.DynamicCalls += () => triggered++;
            // Dodging happens by chance, so 30 harmless strikes make at least one dodge likely.
            // The real check is that every dodge triggered the rune.
            for (int i = 0; i < 30; i++)
            {
                Strike(0);
            }
            Assert.That(dodges, Is.Positive);
            Assert.AreEqual(dodges, triggered);
        }

        [Test]
        public void IceAnswersAnEnemysHitAndTheLastPointOfHealthStunsTheEnemiesOnScreen()
        {
            SetEquipped("IceOnDamageTaken", true);
            SetEquipped("StunAllOnLowLife", true);
            // Out of the enemy's sight, in view of the camera.
            _player.Movement.SetPosition(new Vector2(_enemy.transform.position.x - 120, 0));
            // Sixty frames let the scene settle at the new position before the first strike.
            Engine.Step(60);

            Strike(1);
            // IsReady false shows the ice rune fired and is cooling down, and a ProjectileSimple
            // must now exist.
            Assert.IsFalse(ArtifactInventory.GetArtifactByID("IceOnDamageTaken").IsReady);
            Assert.IsNotNull(Object.FindObjectOfType<ProjectileSimple>());
            // One point off near full health is not the last point, so the stun rune stays quiet.
            Assert.IsFalse(_enemy.Stunned);

            // From 2 health a 1-damage strike leaves exactly 1, the last point, which triggers the
            // stun.
            _player.Health.Set(2);
            Strike(1);
            Assert.AreEqual(1, _player.Health.CurrentValue);
            Assert.IsTrue(_enemy.Stunned);
        }

        [Test]
        public void APerfectBlockHealsAndRestoresManaWithTheBlockRunes()
        {
            SetEquipped("HealOnBlock", true);
            SetEquipped("ManaOnBlock", true);
            // Spending mana and losing one health gives both block runes something to restore.
            _player.Rage.SpendManaAmount(300);
            _player.Health.Reduce(1);
            int mana = _player.Rage.CurrentValue;

            // Opens the perfect-block window directly instead of timing a block key.
            _player.IsPerfectBlockWindow = true;
            Assert.AreEqual(HitResult.PerfectBlocked, Strike(1));
            Assert.AreEqual(Fjor.BASE_MAX_HP, _player.Health.CurrentValue);
            // About 250 mana restored, with a tolerance of 10.
            Assert.AreEqual(mana + 250, _player.Rage.CurrentValue, 10);
        }

        [Test]
        public void LightningSometimesStrikesTheEnemiesAroundTheOneHitThenWaitsForItsCooldown()
        {
            var lightning = ArtifactInventory.GetArtifactByID("LightningOnHit");
            SetEquipped("LightningOnHit", true);
            // Set before the copy below, which is expected to start at 100 as well, so one bolt
            // shows as 99.
            _enemy.Health.SetMaxAndCurrentValue(100);
            // A second enemy that stands still beside the first.
            var beside = Object.Instantiate(_enemy, _enemy.transform.position + new Vector3(60, 0, 0), Quaternion.identity);
            // Disabling the copy's state machine keeps it still, so it stays beside the first
            // enemy.
            beside.GetComponent<NodeCanvas.StateMachines.FSMOwner>().enabled = false;
            _player.Movement.SetPosition(new Vector2(_enemy.transform.position.x - 45, 0));
            int swings = 0;
            // Swings until lightning fires, seen by IsReady turning false, giving up after 20
            // swings so an unlucky run fails instead of looping.
            while (lightning.IsReady && swings++ < 20)
            {
                Program.Run("press j 20");
            }
            Assert.IsFalse(lightning.IsReady);
            Assert.AreEqual(99, beside.Health.CurrentValue, "the bolt hits the enemy beside the one hit");
            // One more swing while lightning cools down must not strike the second enemy again.
            Program.Run("press j 20");
            Assert.AreEqual(99, beside.Health.CurrentValue);
        }

        /// <summary>Learns the spell and puts it on Skill 1 (i), the enemy standing still in view at the given distance.</summary>
        private void ReadySpell(string spell, float distance)
        {
            SkillTree.Learn(spell);
            // The slot is written straight into the profile, and the event tells the game the
            // assignment changed.
            PlayerProfile.Current.skillSlots[0] = spell;
            EventCenter.Invoke(new SkillAssignmentModifiedEvent());
            // The enemy is kept still so the given distance holds when the spell is cast.
            _enemy.GetComponent<NodeCanvas.StateMachines.FSMOwner>().enabled = false;
            _player.Movement.SetPosition(new Vector2(_enemy.transform.position.x - distance, 0));
            Engine.Step(30);
        }

        [Test]
        public void ACastSpellHealsWithHealOnSkillAndHitsHarderWithRampingSpellDamage()
        {
            SetEquipped("HealOnSkill", true);
            SetEquipped("RampingSpellDamage", true);
            // While equipped, HealOnSkill lowers max health by HPReduction; unequipping it at the
            // end restores BASE_MAX_HP.
            Assert.AreEqual(Fjor.BASE_MAX_HP - ArtifactHealOnSkill.HPReduction, _player.Health.MaxValue);
            ReadySpell("FlameRise", 30);
            _player.Health.Reduce(1);
            int health = _enemy.Health.CurrentValue;

            Program.Run("press i 30");
            Assert.AreEqual(_player.Health.MaxValue, _player.Health.CurrentValue);
            // RampingSpellDamage is expected to add 30%, rounded, e.g. a spell damage of 10
            // becomes 13.
            Assert.AreEqual(health - Mathf.RoundToInt(SkillMenuPart.SpellDamage * 1.3f), _enemy.Health.CurrentValue);

            SetEquipped("HealOnSkill", false);
            Assert.AreEqual(Fjor.BASE_MAX_HP, _player.Health.MaxValue);
        }

        [Test]
        public void ApotheosisStunsTheEnemiesOnScreenOnlyAtTheLastPointOfHealth()
        {
            SetEquipped("StunAllOnLowLife", true);
            ReadySpell("Apotheosis", 120);

            _player.Health.Set(2);
            Program.Run("press i 30");
            // At 2 health the cast does not stun; the rune waits for the last point.
            Assert.IsFalse(_enemy.Stunned);

            // Rage is filled so the first cast cannot hold back the second.
            _player.Rage.Set(_player.Rage.MaxValue);
            _player.Health.Set(1);
            Program.Run("press i 30");
            Assert.IsTrue(_enemy.Stunned);
        }

        [Test]
        public void ASwapChargesABladeThatOnlyAnAttackWithTheChargedWeaponThrows()
        {
            SetEquipped("SwapBuff", true);
            SkillTree.Learn("WeaponSpear");
            ReadySpell("Heal", 45);
            _enemy.Health.SetMaxAndCurrentValue(100);

            // Swapping to the spear and back charges the blade on the spear, so the swing with the
            // other weapon does swing damage only.
            Program.Run("press leftShift");
            Program.Run("press leftShift");
            Program.Run("press j 30");
            Assert.AreEqual(100 - LevelScene.SwingDamage, _enemy.Health.CurrentValue, "charged on the spear, thrown by the spear only");

            Program.Run("press leftShift");
            // Back at swing distance before the spear attack.
            _player.Movement.SetPosition(new Vector2(_enemy.transform.position.x - 45, 0));
            Program.Run("press j 30");
            // The spear's swing adds the thrown blade's 3 damage.
            Assert.AreEqual(100 - 2 * LevelScene.SwingDamage - 3, _enemy.Health.CurrentValue);
        }

        [Test]
        public void TheSpearBladeGivesTheDashBackWhenItHitsOnceDashRestoreAfterComboIsLearned()
        {
            SetEquipped("SwapBuff", true);
            SkillTree.Learn("WeaponSpear");
            SkillTree.Learn("DashRestoreAfterCombo");
            ReadySpell("Heal", 45);

            Program.Run("press leftShift");
            // Spending one dash gives the blade's hit one to give back.
            _player.Dash.SpendDash(1);
            Program.Run("press j 30");
            Assert.AreEqual(1, _player.Dash.DashesLeft);
        }
    }
}
