// The level's skill tree, built as its scene holds it: SkillTree takes one Skill a child object, the skill's ID being
// the object's name. It holds every skill whose ID the game's code reads: the masteries learned at the checkpoint, the
// movement skills, the two weapons, the two fury slots and the twelve spells (Heal allocated, as a new profile has it
// in its second skill slot). The moves the mastery menu lists carry the keys it shows for them. Names and descriptions
// come from the "Skills" string table (src/Data/Strings/Skills.*.json); icons are blank placeholders.
using Combat;
using StandIn;
using UnityEngine;
using UnityEngine.Localization;
using Zalvavia.Input;

namespace Host
{
    public static class SkillTreePart
    {
        /// <summary>The string table of the skills' words (src/Data/Strings/Skills.*.json).</summary>
        public const string Table = "Skills";

        /// <summary>The spells, in the order of their fury effects (FuryModeEffect's values from RegenMana on).</summary>
        public static readonly string[] Spells =
        {
            "Heal", "Firestorm", "FlameRise", "Thunderbolt", "Barrage", "Drain",
            "Blink", "Earthshatter", "BladeEcho", "Ward", "Fissure", "Apotheosis",
        };

        /// <summary>The spells of the spear (weapon 1); the others belong to the first weapon (0).</summary>
        private static readonly string[] SpearSpells = { "Thunderbolt", "Barrage", "Blink", "BladeEcho", "Fissure", "Apotheosis" };

        internal static LocalizedString Words(string entry) => new LocalizedString(Table, entry);

        /// <summary>Adds the skills under the level's SkillTree object (call inside Engine.Build).</summary>
        public static void Build()
        {
            Transform tree = GameObject.Find("SkillTree").transform;
            var axes = InputSetup.Axes;

            // Masteries: learned at the checkpoint for money (CPTeleport for a skill point), each with its keys.
            Keys(Mastery(tree, "DoubleJump", 10, 0, 90), axes["jump"]);
            Keys(Mastery(tree, "BlockLessMana", 15, 0, 80), axes["block"]);
            Keys(Mastery(tree, "DashLessCooldown", 20, 0, 70), axes["dash"]);
            var spear = Add(tree, "WeaponSpear", weapon: 1);
            Keys(Mastery(tree, "DashRestoreAfterCombo", 30, 0, 60, spear), axes["primaryAttack"], axes["dash"]);
            Keys(Mastery(tree, "BarrierDash", 25, 0, 50), axes["dash"]);
            Keys(Mastery(tree, "CPTeleport", 0, 1, 40), axes["map"]);

            // The basic moves (the level's player dashes and wall-jumps from the start), then what is found in the world.
            foreach (string id in new[] { "Dash", "WallJump" })
            {
                var move = Add(tree, id);
                Keys(move, axes[id == "Dash" ? "dash" : "jump"]);
                Engine.SetField(move, "viewableBasicMove", true);
                Engine.SetField(move, "allocated", true);
            }
            Add(tree, "CrystalResonator");
            Engine.SetField(Add(tree, "WeaponSword"), "allocated", true);
            Add(tree, "FurySlotA");
            Add(tree, "FurySlotB");

            for (int i = 0; i < Spells.Length; i++)
            {
                string id = Spells[i];
                var spell = Add(tree, id, weapon: System.Array.IndexOf(SpearSpells, id) >= 0 ? 1 : 0);
                Engine.SetField(spell, "spell", true);
                Engine.SetField(spell, "furyModeEffect", (FuryModeEffect)(i + 1));
                Engine.SetField(spell, "allocated", id == "Heal");
            }
        }

        private static Skill Mastery(Transform tree, string id, int price, int skillPoints, int sortPriority,
            params Skill[] prerequisites)
        {
            var skill = Add(tree, id);
            Engine.SetField(skill, "canLearnAtCheckpoint", true);
            Engine.SetField(skill, "price", price);
            Engine.SetField(skill, "priceSkillPoints", skillPoints);
            Engine.SetField(skill, "sortPriority", sortPriority);
            Engine.SetField(skill, "prerequisites", prerequisites);
            return skill;
        }

        /// <summary>The keys the mastery menu shows for a move (the second one after a plus).</summary>
        private static void Keys(Skill skill, VirtualAxis axis1, VirtualAxis axis2 = null)
        {
            Engine.SetField(skill, "axis1", axis1);
            Engine.SetField(skill, "axis2", axis2);
        }

        /// <summary>One skill: its object named by its ID, its name, description, icon and weapon.</summary>
        private static Skill Add(Transform tree, string id, int weapon = 0)
        {
            var go = new GameObject(id);
            go.transform.SetParent(tree, false);
            var skill = id == "Heal" ? go.AddComponent<PlayerHeal>() : go.AddComponent<Skill>();
            Engine.SetField(skill, "localizedDisplayName", Words(id));
            Engine.SetField(skill, "localizedDescription", Words(id + "_description"));
            Engine.SetField(skill, "icon", Engine.BlankSprite(id));
            Engine.SetField(skill, "weaponId", weapon);
            return skill;
        }
    }
}
