/*
 * Plays the masteries and skills through the same scripted input as the other level tests, using
 * profile slot 201 from the shared ProfileFixture. StartLevel registers the scenes, loads the last
 * checkpoint and can move the player to a given x, and tests call it again partway through to
 * check that an unlock, a spent pickup or a granted skill survives a reload. Peak measures jump
 * height so that learning DoubleJump can be checked by its effect rather than only by its flag.
 * Most checks read SkillTree.IsUnlocked, PlayerProfile.Current fields or the Program.Screen()
 * text.
 */
using Host;
using NUnit.Framework;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The level's masteries and skills: a mastery learned through the checkpoint's mastery menu (refused without the
    /// money, then learned once it is picked up, kept over a reload), the shrine that grants its spell once and then
    /// opens its equipment menu, whose Skills entry opens the skill menu, the skill and skill point pickups, and the
    /// weapon swap once the spear is learned.
    /// </summary>
    public class MasteryTests : ProfileFixture
    {
        /// <summary>
        /// Differs from the slots 43 and 421 used by the other level tests.
        /// </summary>
        protected override int Slot => 201;

        /// <summary>
        /// An x of 0 means the player stays at the checkpoint, so the exact position x = 0 cannot
        /// be asked for. After a move, two steps let the new position take effect.
        /// </summary>
        private static Fjor StartLevel(float x = 0)
        {
            Scenes.Register();
            LevelManager.LoadAtLastCheckpoint();
            Engine.Step(10);
            var player = LevelManager.Player;
            if (x != 0)
            {
                player.Movement.SetPosition(new Vector2(x, 0));
                Engine.Step(2);
            }
            return player;
        }

        /// <summary>The highest y the player reaches over the given input lines.</summary>
        private static float Peak(Fjor player, params string[] lines)
        {
            // The height is sampled only after each input line, not on every frame inside it. The
            // final 60-frame wait lands the player, so the next measurement starts from the
            // ground.
            float peak = player.transform.position.y;
            foreach (string line in lines)
            {
                Program.Run(line);
                peak = Mathf.Max(peak, player.transform.position.y);
            }
            Program.Run("wait 60");
            return peak;
        }

        [Test]
        public void AMasteryIsRefusedWithoutTheMoneyThenLearnedAndTakesEffect()
        {
            var player = StartLevel();
            // The same key sequence is run before and after learning. The difference between the
            // two peaks measures what the learned mastery adds.
            float oneJump = Peak(player, "press space 3", "press space 3", "wait 3", "press space 3", "wait 20");

            // k opens the checkpoint menu, and two enters reach the DoubleJump mastery. Without
            // money its price of 10 shows in red and no confirm prompt appears.
            Program.Run("press k 10");
            Program.Run("press enter 10");
            Program.Run("press enter 10");
            Assert.That(SkillTree.IsUnlocked("DoubleJump"), Is.False);
            Assert.That(Program.Screen(), Does.Contain("<color=\"red\">10</color>").And.Not.Contain("Learn this mastery?"));
            // Two escapes close both menu levels.
            Program.Run("press escape 10");
            Program.Run("press escape 10");

            // Walking 75 right and 75 back picks up the money and returns the player to the
            // checkpoint with exactly the 10 the mastery costs.
            Program.Run("hold rightArrow 75");
            Program.Run("hold leftArrow 75");
            Assert.That(PlayerProfile.Current.currency, Is.EqualTo(10));
            Program.Run("press k 10");
            Program.Run("press enter 10");
            Program.Run("press enter 10");
            Assert.That(Program.Screen(), Does.Contain("Learn this mastery?  Double jump"));
            // Confirming spends all 10 and unlocks DoubleJump.
            Program.Run("press enter 10");
            Assert.That(SkillTree.IsUnlocked("DoubleJump"), Is.True);
            Assert.That(PlayerProfile.Current.currency, Is.EqualTo(0));
            Program.Run("press escape 10");
            Program.Run("press escape 10");

            // The learned jump must peak more than 10 units higher than the single jump.
            float twoJumps = Peak(player, "press space 3", "press space 3", "wait 3", "press space 3", "wait 20");
            Assert.That(twoJumps, Is.GreaterThan(oneJump + 10));

            // Reloading must keep the unlock and give the player two jumps.
            player = StartLevel();
            Assert.That(SkillTree.IsUnlocked("DoubleJump"), Is.True);
            Assert.That(player.MaxJumps, Is.EqualTo(2));
        }

        [Test]
        public void TheShrineGrantsItsSpellOnceThenOpensItsMenuAndItsPromptComesBack()
        {
            // Twenty units left of the shrine, the "Pray" prompt must show. k grants
            // MasteryPart.ShrineSkill and shows the new-skill notice.
            StartLevel(MasteryPart.ShrinePosition.x - 20);
            Assert.That(Program.Screen(), Does.Contain("Pray"));
            Program.Run("press k 10");
            Assert.That(SkillTree.IsUnlocked(MasteryPart.ShrineSkill), Is.True);
            Assert.That(Program.Screen(), Does.Contain("New skill | Firestorm"));
            // The shrine's tutorial shows too; once its lines are out, enter closes it.
            Program.Run("wait 200");
            Program.Run("press enter 10");

            // Once the grant is done, k opens the shrine's Equipment menu. Escape closes it and
            // leaves the shorter "Equip" prompt.
            Program.Run("wait 60");
            Program.Run("press k 10");
            Assert.That(Program.Screen(), Does.Contain("Equipment"));
            Program.Run("press escape 30");
            Assert.That(Program.Screen(), Does.Contain("Equip").And.Not.Contain("Equipment"));

            // After a reload the first k goes straight to Equipment with no new-skill notice, so
            // the grant happens only once.
            StartLevel(MasteryPart.ShrinePosition.x - 20);
            Program.Run("press k 10");
            Assert.That(Program.Screen(), Does.Contain("Equipment").And.Not.Contain("New skill"));
        }

        [Test]
        public void TheShrinesMenuOpensTheSkillMenuWhereItsSpellGoesOnSkill2()
        {
            StartLevel(MasteryPart.ShrinePosition.x - 20);
            Program.Run("press k 10");
            Program.Run("wait 200");
            Program.Run("press enter 10");
            Program.Run("wait 60");
            Program.Run("press k 10");
            // The shrine menu lists Equipment, Skills and Runes. The enter, downArrow, enter and l
            // keys walk into the skill menu and put the spell on the second slot.
            Assert.That(Program.Screen(), Does.Contain("Equipment | Skills | Runes"));
            Program.Run("press enter 10");
            Program.Run("press downArrow");
            Program.Run("press enter");
            Program.Run("press l");
            // skillSlots must then hold an empty first slot and the shrine skill in the second.
            Assert.That(PlayerProfile.Current.skillSlots, Is.EqualTo(new[] { "", MasteryPart.ShrineSkill }));
        }

        [Test]
        public void ThePickupsGrantTheSpearAndASkillPointAndTheSwapKeyChangesTheWeapon()
        {
            // Starting 30 left of the skill pickup, holding right collects it, unlocks PickupSkill
            // and shows its notice.
            var player = StartLevel(MasteryPart.SkillPickupPosition.x - 30);
            Program.Run("hold rightArrow 20");
            Assert.That(SkillTree.IsUnlocked(MasteryPart.PickupSkill), Is.True);
            Assert.That(Program.Screen(), Does.Contain("New skill | Spear"));
            // The spear's tutorial shows too; once its lines are out, enter closes it.
            Program.Run("wait 200");
            Program.Run("press enter 30");
            // After the tutorial closes, the HUD shows "Sword" and the tutorial's "Continue" is
            // gone. leftShift must then switch to the alt weapon, with the HUD reading "texts:
            // Spear".
            Assert.That(Program.Screen(), Does.Contain("Sword").And.Not.Contain("Continue"));
            Program.Run("press leftShift 5");
            Assert.That(player.UsingAltWeapon, Is.True);
            Assert.That(Program.Screen(), Does.Contain("texts: Spear"));

            // Moving 30 left of the skill point and holding right collects it, giving exactly one
            // skill point.
            player.Movement.SetPosition(new Vector2(MasteryPart.SkillPointPosition.x - 30, 0));
            Program.Run("hold rightArrow 20");
            Assert.That(PlayerProfile.Current.skillPoints, Is.EqualTo(1));
            Assert.That(Program.Screen(), Does.Contain("Skill point"));

            // After a reload the skill point pickup must no longer be in the scene.
            StartLevel();
            Assert.That(Object.FindObjectOfType<CollectibleSkillPoint>(), Is.Null);
        }
    }
}
