// The spells' part of the level, built from code as the scene would hold it: the spell states of the player's graph
// with the objects they use (the bolts, the lightning, the flame and drain bursts, the blink trail, the two ground
// attacks), the player's ward that the Ward spell fills and its BaseRageCost blackboard variable; the HUD's two
// SkillNameViews (what Skill 1 and Skill 2 cast); and the skill menu (SkillUIManager) that the checkpoint menu's Skills
// entry opens, where a collected spell is assigned to Skill 1 or Skill 2, or a fury slot. The key views show the keys the
// menu reads (their icons from the level's InputIcons).
// The menu's words come from the "Spells" string table (src/Data/Strings/Spells.*.json).
using System.Collections.Generic;
using Audio;
using Combat;
using NodeCanvas.StateMachines;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using Zalvavia.Input;

namespace Host
{
    public static class SkillMenuPart
    {
        /// <summary>The string table of the skill menu's words (src/Data/Strings/Spells.*.json).</summary>
        public const string Table = "Spells";

        /// <summary>The spells in the order of the menu's list; the slot of each is named after it.</summary>
        public static readonly string[] Spells =
        {
            "Heal", "Firestorm", "FlameRise", "Drain", "Earthshatter", "Ward",
            "Thunderbolt", "Barrage", "Blink", "BladeEcho", "Fissure", "Apotheosis",
        };

        /// <summary>Damage of a spell's bolt and of its bursts.</summary>
        public const int SpellDamage = 2;

        /// <summary>The ward points the Ward spell gives.</summary>
        public const int WardPoints = 2;

        internal static string Word(string entry) => new LocalizedString(Table, entry).GetLocalizedString();

        /// <summary>Builds the part into the level (call inside LevelScene.BuildCore, after the HUD).</summary>
        public static void Build(Fjor player)
        {
            BuildSpells(player);
            Transform hud = GameObject.Find("HUD").transform;
            BuildSkillNames(hud);
            BuildSkillMenu(hud.gameObject);
        }

        // ---------------------------------------------------------------- casting

        /// <summary>The spell states of the player's graph, over the SkillTree's spells, and the mana each costs.</summary>
        internal static void BuildSpells(Fjor player)
        {
            var owner = player.GetComponent<FSMOwner>();
            owner.blackboard.AddVariable("BaseRageCost", player.Rage.BaseRageCost);
            Transform tree = GameObject.Find("SkillTree").transform;
            PlayerGraph.AddSpells(owner.graph, new PlayerGraph.SpellParts
            {
                axis = id => InputSetup.Axes[id.ToLowerInvariant()],
                skill = id => tree.Find(id) ? tree.Find(id).GetComponent<Skill>() : null,
                center = player.Center,
                bolt = BoltPrefab("SpellBolt", false),
                echo = BoltPrefab("EchoBlade", true),
                lightning = LightningFX(player),
                flames = BurstPrefab("FlameRiseBurst", new Vector2(80f, 50f), false),
                drain = BurstPrefab("DrainBurst", new Vector2(60f, 40f), true),
                blinkTrail = BlinkTrailPrefab(),
                earthshatter = GroundAttack(player, "Earthshatter", .3f),
                fissure = GroundAttack(player, "Fissure", .6f),
            });
            // The ward the Ward spell fills; it starts empty.
            Engine.SetField(player.Ward, "maxValue", WardPoints);
            Engine.SetField(player.Ward, "startWithFull", false);
        }

        /// <summary>
        /// A spell's bolt: a projectile that flies straight, its area hitting the enemies it meets, gone after two
        /// seconds; the echo blade homes and comes back to the player.
        /// </summary>
        internal static ProjectileBase BoltPrefab(string name, bool boomerang)
        {
            var go = new GameObject(name) { layer = LevelScene.Layer("Trigger") };
            var body = go.AddComponent<Rigidbody2D>();
            body.bodyType = RigidbodyType2D.Kinematic;
            body.gravityScale = 0;
            var circle = go.AddComponent<CircleCollider2D>();
            circle.isTrigger = true;
            circle.radius = 6;
            SpellHit(go);
            var area = go.AddComponent<AreaOfEffect>();
            Engine.SetField(area, "targetLayers", (LayerMask)LayerMask.GetMask("Enemy", "Damageable"));
            Engine.SetField(area, "faction", Faction.Player);
            Engine.SetField(area, "startDetectingAutomatically", true);
            ProjectileBase bolt;
            if (boomerang)
            {
                var homing = go.AddComponent<ProjectileHoming>();
                Engine.SetField(homing, "moveSpeedMax", 300f);
                Engine.SetField(homing, "moveAcceleration", 600f);
                Engine.SetField(homing, "rotationSpeed", 360f);
                Engine.SetField(homing, "rotationSpeedMax", 720f);
                Engine.SetField(go.AddComponent<ProjectileBoomerangMod>(), "timeBeforeReturn", new MinMaxRange(.5f, .5f));
                bolt = homing;
            }
            else
            {
                bolt = go.AddComponent<ProjectileSimple>();
                Engine.SetField(bolt, "maxVelocity", 300f);
            }
            go.AddComponent<AutoDestroy>().duration = new MinMaxRange(2f, 2f);
            Engine.MakePrefab(go);
            return bolt;
        }

        /// <summary>The lightning that strikes down from above the player as Thunderbolt is cast.</summary>
        internal static LightningStrikeEffect LightningFX(Fjor player)
        {
            var fx = LevelScene.Child<LightningStrikeEffect>(player.transform, "ThunderboltFX");
            Engine.SetField(fx, "pfx", LevelScene.Child<ParticleSystem>(fx.transform, "Particles"));
            return fx;
        }

        /// <summary>
        /// A ground attack under the player: walkers run along the floor from it (both ways with down held), a crack
        /// between them, and after the delay its area, stretched over the covered floor, hits what stands there.
        /// </summary>
        internal static GroundExpandingAttack GroundAttack(Fjor player, string name, float delay)
        {
            var go = new GameObject(name) { layer = LevelScene.Layer("Trigger") };
            go.transform.SetParent(player.transform, false);
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            SpellHit(go);
            var area = go.AddComponent<AreaOfEffect>();
            Engine.SetField(area, "targetLayers", (LayerMask)LayerMask.GetMask("Enemy", "Damageable"));
            Engine.SetField(area, "faction", Faction.Player);
            Engine.SetField(area, "hitDealer", (Combatant)player);
            var attack = go.AddComponent<GroundExpandingAttack>();
            Engine.SetField(attack, "aoe", area);
            Engine.SetField(attack, "col", box);
            Engine.SetField(attack, "delay", delay);
            Engine.SetField(attack, "height", 30f);
            Engine.SetField(attack, "pathPFX", LevelScene.Child<ParticleSystem>(go.transform, "PathParticles"));
            Engine.SetField(attack, "explodePFX", new[] { LevelScene.Child<ParticleSystem>(go.transform, "ExplodeParticles") });

            var walker = new GameObject(name + "Walker");
            walker.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            Engine.SetField(walker.AddComponent<GroundAilment>(), "velocity", 1f);
            Engine.MakePrefab(walker);
            Engine.SetField(attack, "walkerPrefab", walker.GetComponent<GroundAilment>());
            var crack = new GameObject(name + "Crack").AddComponent<SpriteRenderer>();
            Engine.MakePrefab(crack.gameObject);
            Engine.SetField(attack, "crackPrefab", crack);
            return attack;
        }

        /// <summary>
        /// A burst around the player's feet that hits what it covers once, gone after half a second; a lifesteal burst
        /// heals the player by what it hits.
        /// </summary>
        internal static AreaOfEffect BurstPrefab(string name, Vector2 size, bool lifesteal)
        {
            var go = new GameObject(name) { layer = LevelScene.Layer("Trigger") };
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = size;
            box.offset = new Vector2(0, size.y / 2);
            SpellHit(go);
            if (lifesteal)
            {
                go.AddComponent<LifestealHitEffect>().healAmount = 1;
            }
            var area = go.AddComponent<AreaOfEffect>();
            Engine.SetField(area, "targetLayers", (LayerMask)LayerMask.GetMask("Enemy", "Damageable"));
            go.AddComponent<AutoDestroy>().duration = new MinMaxRange(.5f, .5f);
            Engine.MakePrefab(go);
            return area;
        }

        private static void SpellHit(GameObject go)
        {
            var hit = go.AddComponent<Hit>();
            hit.damage = SpellDamage;
            hit.isSpell = true;
            hit.knockback = new Vector2(60, 40);
        }

        /// <summary>The trail the blink leaves behind the player.</summary>
        internal static TrailDissolveEffect BlinkTrailPrefab()
        {
            var go = new GameObject("BlinkTrail");
            Engine.SetField(go.AddComponent<TrailDissolveEffect>(), "ren", go.AddComponent<SpriteRenderer>());
            go.AddComponent<AutoDestroy>().duration = new MinMaxRange(1f, 1f);
            Engine.MakePrefab(go);
            return go.GetComponent<TrailDissolveEffect>();
        }

        // ---------------------------------------------------------------- HUD

        /// <summary>Under the mana bar: the Skill 1 and Skill 2 keys, each with the name of the spell it casts.</summary>
        internal static void BuildSkillNames(Transform hud)
        {
            for (int i = 0; i < 2; i++)
            {
                var root = LevelScene.Rect("SkillName" + (i + 1), hud, new Vector2(-200f, 74f - 14f * i), new Vector2(100f, 12f));
                var view = root.gameObject.AddComponent<SkillNameView>();
                var key = MasteryPart.Key("Key", root, new Vector2(-44f, 0f), i == 0 ? "skill1" : "skill2");
                Engine.SetField(view, "skillID", i);
                Engine.SetField(view, "text", LevelScene.Graphic<TextMeshProUGUI>("Name", root, new Vector2(8f, 0f), new Vector2(80f, 12f)));
                Engine.SetField(view, "buttonImage", key.GetComponent<Image>());
            }
        }

        // ---------------------------------------------------------------- menu

        /// <summary>
        /// The skill menu on its own canvas (the HUD hides while it is open): the collected spells in a list on the
        /// left (a slot each, named after its spell; the spear's spells in the spear's container), the six equipped
        /// slots on the right (Skill 1 and 2 of the sword, of the spear, and the two fury slots) with the keys that
        /// assign to them, the chosen spell's name and descriptions, and the tooltips. The checkpoint menu's Skills entry opens
        /// it; escape closes it, or leaves the choosing of a slot.
        /// </summary>
        internal static SkillUIManager BuildSkillMenu(GameObject hud)
        {
            var canvas = new GameObject("SkillMenuCanvas", typeof(RectTransform), typeof(Canvas));
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(480f, 270f);
            var menu = TitleScene.Menu<SkillUIManager>("SkillMenu", canvas.transform);
            Transform root = menu.transform;

            Engine.SetField(menu, "lockedItemData", new ItemUIData(string.Empty, Word("spell_locked"), string.Empty, 0, RewardKind.Skill));
            Engine.SetField(menu, "emptyItemData", new ItemUIData(string.Empty, Word("spell_empty"), string.Empty, 0, RewardKind.Skill));
            Engine.SetField(menu, "titleField", LevelScene.Graphic<TextMeshProUGUI>("Title", root, new Vector2(100f, -60f), new Vector2(200f, 12f)));
            Engine.SetField(menu, "descriptionField", LevelScene.Graphic<TextMeshProUGUI>("Description", root, new Vector2(100f, -76f), new Vector2(200f, 12f)));
            Engine.SetField(menu, "descriptionFieldFury", LevelScene.Graphic<TextMeshProUGUI>("DescriptionFury", root, new Vector2(100f, -92f), new Vector2(200f, 12f)));

            var sword = LevelScene.Rect("CollectedSword", root, new Vector2(-120f, 0f), new Vector2(160f, 240f)).gameObject;
            var spear = LevelScene.Rect("CollectedSpear", root, new Vector2(-120f, 0f), new Vector2(160f, 240f)).gameObject;
            Transform tree = GameObject.Find("SkillTree").transform;
            var collected = new List<Transform>();
            for (int i = 0; i < Spells.Length; i++)
            {
                var parent = tree.Find(Spells[i]).GetComponent<Skill>().WeaponID == 1 ? spear : sword;
                collected.Add(LevelScene.Rect(Spells[i], parent.transform, new Vector2(0f, 100f - 16f * i), new Vector2(160f, 16f)));
            }
            Engine.SetField(menu, "slotsForCollected", collected);
            Engine.SetField(menu, "collectedSwordContainer", sword);
            Engine.SetField(menu, "collectedSpearContainer", spear);

            var equippedSpear = LevelScene.Rect("EquippedSpear", root, Vector2.zero, new Vector2(200f, 40f)).gameObject;
            var equipped = new List<Transform>();
            for (int i = 0; i < 6; i++)
            {
                Transform parent = i == 2 || i == 3 ? equippedSpear.transform : root;
                var slot = LevelScene.Rect("EquippedSlot" + i, parent, new Vector2(100f, 100f - 20f * i), new Vector2(160f, 16f));
                LevelScene.MenuItem("Item", slot, Vector2.zero, null);
                equipped.Add(slot);
            }
            Engine.SetField(menu, "slotsForEquipped", equipped);
            Engine.SetField(menu, "equippedSpearContainer", equippedSpear);
            Engine.SetField(menu, "hudToToggle", hud);

            Engine.SetField(menu, "assignTooltip", Tooltip("AssignTooltip", root, new Vector2(0f, -110f), "spell_assign_tooltip"));
            Engine.SetField(menu, "assignToAnotherSetTooltip", Tooltip("AssignToAnotherSetTooltip", root, new Vector2(0f, -124f), "spell_assign_other_set_tooltip"));
            Engine.SetField(menu, "swordAxes", new[] { Key(root, 0, "skill1"), Key(root, 1, "skill2") });
            Engine.SetField(menu, "spearAxes", new[] { Key(root, 2, "skill1"), Key(root, 3, "skill2") });
            Engine.SetField(menu, "furyBuffAxes", new[] { Key(root, 4, "primaryAttack"), Key(root, 5, "dash") });
            Engine.SetField(menu, "assignAudio", LevelScene.Child<AudioEffect>(root, "AssignSound"));
            Engine.SetField(menu, "assignFX", LevelScene.Effect(root, "AssignFX"));
            Engine.SetField(menu, "skillUIPrefab", SkillItemPrefab());
            var indicator = LevelScene.Graphic<Image>("AssignedItemIndicator", root, Vector2.zero, new Vector2(164f, 18f));
            Engine.SetField(menu, "assignedItemIndicator", indicator.gameObject);
            // Back closes the menu; while a spell is being assigned, the cancel key (the alternative) leaves that.
            var cancel = MasteryPart.Key("Cancel", root, new Vector2(200f, -124f), "cancelUI");
            Engine.SetField(cancel, "axisAltCancel", InputSetup.Axes["cancel"]);
            Engine.SetField(menu, "cancelButton", cancel);

            GameObject.Find("SkillsBTN").GetComponent<ItemUI>().onClick.AddListener(menu.Open);
            return menu;
        }

        private static GameObject Tooltip(string name, Transform parent, Vector2 position, string entry)
        {
            var text = LevelScene.Graphic<TextMeshProUGUI>(name, parent, position, new Vector2(300f, 12f));
            text.text = Word(entry);
            return text.gameObject;
        }

        /// <summary>The key that assigns to an equipped slot, beside it (shown while a spell is being assigned).</summary>
        private static GameObject Key(Transform root, int slot, string axis)
        {
            return MasteryPart.Key("Key" + slot, root, new Vector2(10f, 100f - 20f * slot), axis).gameObject;
        }

        /// <summary>A spell's entry in the menu (an ItemUI with its name), copied into each collected slot.</summary>
        internal static ItemUI SkillItemPrefab()
        {
            var item = LevelScene.MenuItem("SkillItem", null, Vector2.zero, null);
            Engine.SetField(item, "imageField", LevelScene.Graphic<Image>("Icon", item.transform, new Vector2(-70f, 0f), new Vector2(12f, 12f)));
            Engine.MakePrefab(item.gameObject);
            return item;
        }
    }
}
