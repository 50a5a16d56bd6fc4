using Host;
using NUnit.Framework;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests
{
    /// <summary>
    /// The key views of the masteries and spells with the level's InputIcons: the HUD's Skill 1 and 2 keys, the mastery
    /// menu's keys of the selected move and of its other view, the skill menu's back key and its cancel key while a spell
    /// is assigned, the slot keys, and the spear's new-skill hint with the swap key.
    /// </summary>
    public class KeyViewTests : ProfileFixture
    {
        protected override int Slot => 441;

        private static Sprite Icon(string name) => GameObject.Find(name).GetComponent<Image>().sprite;

        [Test]
        public void TheMenusTheHudAndTheNewSkillHintShowTheKeysTheCodeReads()
        {
            Scenes.Register();
            LevelManager.LoadAtLastCheckpoint();
            Engine.Step(10);
            Assert.That(GameObject.Find("SkillName1").transform.Find("Key").GetComponent<Image>().sprite, Is.SameAs(InputIcons.GetSprite("i")));
            Assert.That(GameObject.Find("SkillName2").transform.Find("Key").GetComponent<Image>().sprite, Is.SameAs(InputIcons.GetSprite("l")));

            Program.Run("press k 10");
            Program.Run("press enter 10");
            Assert.That(Icon("Axis1"), Is.SameAs(InputIcons.GetSprite("space")), "Double jump, on the jump key");
            Assert.That(Icon("ToggleViewKey"), Is.SameAs(InputIcons.GetSprite("leftShift")));
            Program.Run("press escape 10");

            Program.Run("press downArrow");
            Program.Run("press enter 10");
            Assert.That(Icon("Cancel"), Is.SameAs(InputIcons.GetSprite("backspace")));
            Program.Run("press enter");
            Assert.That(Icon("Cancel"), Is.SameAs(InputIcons.GetSprite("escape")));
            Assert.That(Icon("Key1"), Is.SameAs(InputIcons.GetSprite("l")));
            Program.Run("press escape");
            Program.Run("press escape");
            Program.Run("press escape 10");

            LevelManager.Player.Movement.SetPosition(MasteryPart.SkillPickupPosition);
            Engine.Step(5);
            Assert.That(Program.Screen(), Does.Contain("New skill | Spear"));
            Assert.That(GameObject.Find("HintView").transform.Find("Axis1").GetComponent<Image>().sprite,
                Is.SameAs(InputIcons.GetSprite("leftShift")));
        }
    }
}
