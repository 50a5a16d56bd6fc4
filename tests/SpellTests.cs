/*
 * Tests start the level through StartLevel and drive the player with Program.Run command lines
 * such as "press l 40" and "hold rightArrow 20". They check the HUD text, the profile's skill
 * slots, Health, Rage and positions measured against LevelScene's points. Skills are set up either
 * with keys in the skill menu, or by SkillTree.Learn and writing PlayerProfile.Current.skillSlots
 * directly. In the second way, SkillAssignmentModifiedEvent is raised after the slots are written.
 */
using Combat;
using Host;
using NUnit.Framework;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The spells in the level: the checkpoint's Skills entry opens the skill menu, where a collected spell is assigned
    /// to Skill 1 (i) and the HUD names it; l casts the new profile's Heal when Rage has the mana, and with too little
    /// casts nothing and shows the out-of-mana feedback; a learned damaging spell's bolt flies to the enemy and hits.
    /// </summary>
    public class SpellTests : ProfileFixture
    {
        /// <summary>
        /// These tests use profile slot 221, apart from the slot 7 used by the shop and skill
        /// tests.
        /// </summary>
        protected override int Slot => 221;

        [Test]
        public void SkillMenuAssignsACollectedSpellToSkill1AndTheHudNamesIt()
        {
            StartLevel();
            Program.Run("press k 10");
            Program.Run("press downArrow");
            Program.Run("press enter 10");
            StringAssert.Contains("Heal | Locked", Program.Screen());

            Program.Run("press enter");
            Program.Run("press i");

            // Heal goes to Skill 1 and leaves Skill 2 empty.
            Assert.That(PlayerProfile.Current.skillSlots, Is.EqualTo(new[] { "Heal", "" }));
            // Two escapes back out of the menus to the HUD, where SkillName1 reads "Heal" and
            // SkillName2 is empty.
            Program.Run("press escape");
            Program.Run("press escape");
            Assert.That(GameObject.Find("SkillName1").GetComponentInChildren<TMPro.TMP_Text>().text, Is.EqualTo("Heal"));
            Assert.That(GameObject.Find("SkillName2").GetComponentInChildren<TMPro.TMP_Text>().text, Is.Empty);
        }

        [Test]
        public void HealRestoresHealthAndSpendsTheMana()
        {
            var player = StartLevel();
            // Health is taken 1 below max, because Heal at full health spends nothing, as the
            // Blink test shows.
            player.Health.Reduce(1);

            // l is the Skill 2 key, and the new profile's Heal sits in the second slot.
            Program.Run("press l 40");

            Assert.That(player.Health.CurrentValue, Is.EqualTo(Fjor.BASE_MAX_HP));
            // Rage starts full in the level, so ending below one skill cost shows a cost was
            // taken.
            Assert.That(player.Rage.CurrentValue, Is.LessThan(player.Rage.BaseRageCost));
        }

        [Test]
        public void WithTooLittleManaTheSpellCastsNothingAndTheManaBarTellsOfIt()
        {
            var player = StartLevel();
            Program.Run("wait 30"); // the bar shows the feedback at most once every .45 s of game time
            player.Health.Reduce(1);
            // One below the cost is too little for a cast.
            player.Rage.Set(player.Rage.BaseRageCost - 1);
            bool shown = false;
            // Hooks the onPlay of the mana bar's private outOfManaFX effect to see the feedback
            // play.
            Engine.GetField<GenericEffect>(Object.FindObjectOfType<PlayerManaBar>(), "outOfManaFX").onPlay.DynamicCalls += () => shown = true;

            Program.Run("press l 40");

            Assert.That(player.Health.CurrentValue, Is.EqualTo(Fjor.BASE_MAX_HP - 1));
            Assert.That(shown, Is.True);
        }

        [Test]
        public void ALearnedSpellsBoltFliesToTheEnemyAndHitsIt()
        {
            var player = StartLevel();
            SkillTree.Learn("Firestorm");
            // The player is placed 200 units left of the enemy, so the bolt has a short flight to
            // make.
            player.Movement.SetPosition(LevelScene.EnemyPosition - new Vector2(200, 0));
            var enemy = GameObject.Find("ENEMY_Walker").GetComponent<Combatant>();

            Program.Run("press i 3");
            Assert.That(GameObject.Find("SpellBolt(Clone)"), Is.Not.Null);
            // Three frames after casting, the bolt exists but has not hit yet; after 60 more
            // frames, the enemy has lost health.
            Assert.That(enemy.Health.CurrentValue, Is.EqualTo(enemy.Health.MaxValue));

            Program.Run("wait 60");
            Assert.That(enemy.Health.CurrentValue, Is.LessThan(enemy.Health.MaxValue));
        }

        [Test]
        public void AfterSwappingTheSlotsSpellsSkill2CastsTheSpellThatWasOnSkill1()
        {
            StartLevel();
            SkillTree.Learn("Firestorm");
            PlayerProfile.Current.skillSlots[0] = "Heal";
            PlayerProfile.Current.skillSlots[1] = "Firestorm";
            EventCenter.Invoke(new SkillAssignmentModifiedEvent());

            // With Firestorm moved to the second slot, l now casts the bolt and no longer casts
            // Heal.
            Program.Run("press l 3");
            Assert.That(GameObject.Find("SpellBolt(Clone)"), Is.Not.Null);
        }

        [Test]
        public void HealAtFullHealthAndBlinkWithNoEnemyInViewSpendNothing()
        {
            var player = StartLevel();
            SkillTree.Learn("Blink");
            PlayerProfile.Current.skillSlots[0] = "Blink";
            EventCenter.Invoke(new SkillAssignmentModifiedEvent());

            Program.Run("press l 20");
            Program.Run("press i 20");

            // Full Rage and an unchanged position show that neither cast spent mana and Blink did
            // not move the player.
            Assert.That(player.Rage.CurrentValue, Is.EqualTo(player.Rage.MaxValue));
            Assert.That(player.transform.position.x, Is.EqualTo(LevelScene.CheckpointPosition.x).Within(.01f));
        }

        [Test]
        public void TheCombatStanceHoldsThePlayerUntilItEnds()
        {
            var player = StartLevel();

            player.FSMOwner.SendEvent("START_COMBAT_STANCE");
            Program.Run("hold rightArrow 20");
            Assert.That(player.transform.position.x, Is.EqualTo(LevelScene.CheckpointPosition.x).Within(.01f));

            player.FSMOwner.SendEvent("END_COMBAT_STANCE");
            Program.Run("hold rightArrow 20");
            // Once the stance ends, holding right moves the player more than 20 units.
            Assert.That(player.transform.position.x, Is.GreaterThan(LevelScene.CheckpointPosition.x + 20));
        }
    }
}
