/*
 * Tests build a skill tree of Dash, DoubleJump and the spell Firestorm, plus a rune inventory
 * holding MoreStun. They drive skills, runes and trial conditions through their own methods and
 * through EventCenter events. They check the current profile, slot 7's saved profile and the
 * player returned by InactiveLevelPlayer. Every TrialGoalUpdated goal text is gathered in _goals
 * while a test runs, so tests can read the latest progress string, such as "(1/2)". MakeCondition
 * gives a started condition with its goal set and a list that grows on each OnSucceed. Kill makes
 * a freshly started enemy die from the player's hit of 5, either a spell or not.
 */
using System.Collections.Generic;
using Combat;
using NUnit.Framework;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Skills, runes and trial conditions, with the level's skill tree and rune inventory in place. The LevelManager and
    /// its player are held inactive: the skill tree and the hits only look them up.
    /// </summary>
    public class SkillAndTrialTests : ProfileFixture
    {
        protected override int Slot => 7;
        private Fjor _player;
        /// <summary>
        /// Goal texts in the order they were raised; tests read only the last entry.
        /// </summary>
        private readonly List<string> _goals = new List<string>();

        [SetUp]
        public void SetUp()
        {
            Engine.Build(() =>
            {
                // _player is kept for its jump count and as the source of hits in Kill.
                _player = InactiveLevelPlayer();

                var tree = new GameObject("SkillTree").AddComponent<SkillTree>();
                AddChild<Skill>(tree.transform, "Dash");
                AddChild<Skill>(tree.transform, "DoubleJump");
                // Setting the private spell flag makes Firestorm the tree's one spell, which lets
                // it take a spell slot.
                Engine.SetField(AddChild<Skill>(tree.transform, "Firestorm"), "spell", true);
                var runes = new GameObject("Artifacts").AddComponent<ArtifactInventory>();
                AddChild<ArtifactMoreStun>(runes.transform, "MoreStun");
            });
            Engine.Step(1);
            // The list is cleared before the listener is added, so it holds only this test's goal
            // updates; TearDown removes the same OnGoal delegate.
            _goals.Clear();
            EventCenter.AddListener<TrialGoalUpdated>(OnGoal);
        }

        [TearDown]
        public void TearDown()
        {
            EventCenter.RemoveListener<TrialGoalUpdated>(OnGoal);
        }

        [Test]
        public void ActivatingAShrineLearnsItsSkillOnceAndSavesItAsAllocated()
        {
            SkillAcquisitionPoint shrine = null;
            Engine.Build(() => shrine = new GameObject("Shrine").AddComponent<SkillAcquisitionPoint>());
            Engine.SetField(shrine, "skillID", "Dash");
            int learned = 0;
            // A named local function lets the very same handler be removed after the activations.
            void Learned(SkillLearnedThroughUltEvent e) => learned++;
            EventCenter.AddListener<SkillLearnedThroughUltEvent>(Learned);

            shrine.Activate();
            // Activating the shrine a second time must not learn Dash again, so learned stays at
            // 1.
            shrine.Activate();

            EventCenter.RemoveListener<SkillLearnedThroughUltEvent>(Learned);
            Assert.AreEqual((true, 1), (SkillTree.IsUnlocked("Dash"), learned));
            Assert.IsTrue(SaveSystem.GetProfile(Slot).skillDatas["Dash"].Collected);
        }

        [Test]
        public void DoubleJumpGivesTwoJumpsAndUnallocatingItTakesOneAway()
        {
            SkillTree.Learn("DoubleJump");
            // Learning DoubleJump gives 2 jumps; unallocating it drops back to 1 and clears its
            // Collected flag in the current profile.
            Assert.AreEqual(2, _player.MaxJumps);

            EventCenter.Invoke(new SkillUnallocatedEvent("DoubleJump"));
            Assert.AreEqual((1, false), (_player.MaxJumps, SkillTree.IsUnlocked("DoubleJump")));
            Assert.IsFalse(PlayerProfile.Current.skillDatas["DoubleJump"].Collected);
        }

        [Test]
        public void ALearnedSpellTakesItsOwnEmptySlotAndUnallocatingItEmptiesTheSlot()
        {
            SkillTree.Learn("Firestorm");
            // The new profile's slots start as "" and "Heal", so Firestorm fills the empty first
            // slot; unallocating it puts "" back.
            CollectionAssert.AreEqual(new[] { "Firestorm", "Heal" }, PlayerProfile.Current.skillSlots);

            EventCenter.Invoke(new SkillUnallocatedEvent("Firestorm"));
            CollectionAssert.AreEqual(new[] { "", "Heal" }, PlayerProfile.Current.skillSlots);
        }

        [Test]
        public void CollectingARuneRecordsItInTheProfile()
        {
            CollectibleRune pickup = null;
            Engine.Build(() => pickup = new GameObject("Rune").AddComponent<CollectibleRune>());
            Engine.SetField(pickup, "artifactID", "MoreStun");

            pickup.Collect();

            var saved = PlayerProfile.Current.artifacts["MoreStun"];
            // A collected rune is saved as collected but not equipped, and the level's rune
            // inventory marks it collected as well.
            Assert.AreEqual((true, false), (saved.Collected, saved.Equipped));
            Assert.IsTrue(ArtifactInventory.GetArtifactByID("MoreStun").Collected);
        }

        [Test]
        public void EquippingARuneActivatesItAndSavesItsSlotAndUnequippingClearsTheSlot()
        {
            // Equipping into slot 2 makes MoreStun active and saves slot 2; the event without a
            // slot unequips it and saves slot -1.
            EventCenter.Invoke(new RuneSetEquippedEvent("MoreStun", true, 2));
            var saved = SaveSystem.GetProfile(Slot).artifacts["MoreStun"];
            Assert.AreEqual((true, true, 2), (ArtifactInventory.IsActive<ArtifactMoreStun>(), saved.Equipped, saved.EquipmentSlot));

            EventCenter.Invoke(new RuneSetEquippedEvent("MoreStun", false));
            saved = SaveSystem.GetProfile(Slot).artifacts["MoreStun"];
            Assert.AreEqual((false, false, -1), (ArtifactInventory.IsActive<ArtifactMoreStun>(), saved.Equipped, saved.EquipmentSlot));
        }

        [Test]
        public void SkillUsesCountTowardTheGoalOnlyWhileTracked()
        {
            var condition = MakeCondition<UseSkillsTimesTrialCondition>(goal: 2, out var wins);
            var dash = SkillTree.GetSkill("Dash");

            condition.BeginTracking();
            // With a goal of 2, the first use gives no win, and the second reaches "(2/2)" and one
            // win.
            dash.SendUsedEvent();
            Assert.AreEqual(0, wins.Count);
            dash.SendUsedEvent();
            condition.EndTracking();
            // This use comes after EndTracking, so the win count stays at 1 and the last goal text
            // is still "(2/2)".
            dash.SendUsedEvent();

            Assert.AreEqual(1, wins.Count);
            StringAssert.EndsWith("(2/2)", _goals[_goals.Count - 1]);
        }

        [Test]
        public void CollectedTrialItemsCountTowardTheGoal()
        {
            var condition = MakeCondition<CollectItemsTrialCondition>(goal: 2, out var wins);
            CollectibleTrialItem item = null;
            Engine.Build(() => item = new GameObject("TrialItem").AddComponent<CollectibleTrialItem>());

            condition.BeginTracking();
            // After one item of two, no win has happened yet and the progress reads "(1/2)".
            item.Collect();
            Assert.AreEqual(0, wins.Count);
            StringAssert.EndsWith("(1/2)", _goals[_goals.Count - 1]);
            item.Collect();
            condition.EndTracking();

            Assert.AreEqual(1, wins.Count);
        }

        [Test]
        public void OnlyKillsBySpellsCountForDefeatWithSkills()
        {
            var condition = MakeCondition<DefeatWithSkillsTrialCondition>(goal: 1, out var wins);
            condition.BeginTracking();

            // A non-spell kill is ignored; the spell kill then meets the goal of 1.
            condition.EnemyDiedEventComb(Kill(isSpell: false));
            Assert.AreEqual(0, wins.Count);
            condition.EnemyDiedEventComb(Kill(isSpell: true));
            Assert.AreEqual(1, wins.Count);
        }

        /// <summary>
        /// Builds an enemy with 5 health and 5 poise and starts it for one frame. Then a 5-damage
        /// hit from the player kills it, so the returned Combatant is always dead.
        /// </summary>
        private Combatant Kill(bool isSpell)
        {
            Combatant enemy = null;
            Engine.Build(() => enemy = CombatTests.MakeEnemy("Enemy", health: 5, poise: 5));
            Engine.Step(1);
            var hit = new GameObject("Hit").AddComponent<Hit>();
            hit.damage = 5;
            hit.isSpell = isSpell;
            hit.Apply(_player.transform, _player.transform, enemy);
            Assert.IsTrue(enemy.IsDead);
            return enemy;
        }

        /// <summary>
        /// The condition is built with its private goalValue and started for one frame. The
        /// OnSucceed handler appends to the list handed back through wins, so only that list's
        /// count matters.
        /// </summary>
        private T MakeCondition<T>(int goal, out List<int> wins) where T : TrialCondition
        {
            T condition = null;
            Engine.Build(() =>
            {
                condition = new GameObject(typeof(T).Name).AddComponent<T>();
                Engine.SetField(condition, "goalValue", goal);
            });
            Engine.Step(1);
            var won = new List<int>();
            condition.OnSucceed += () => won.Add(won.Count);
            wins = won;
            return condition;
        }

        private void OnGoal(TrialGoalUpdated e) => _goals.Add(e.Goal);

        private static T AddChild<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            return go.AddComponent<T>();
        }
    }
}
