// The rune menu and the runes' cooldown bars on the HUD, built from code as the scene would hold them. The menu
// (ArtifactUIManager) opens from the checkpoint menu's Runes entry and escape closes it: at the top the five slot
// containers that the profile's rune slots fill, under them one entry for each rune named by its ID (shown once the
// rune is collected, with the slot marker named after it), and at the bottom the chosen rune's name, description and
// cooldown. The cooldown bars lie in the mana bar's cooldown group (which PlayerManaBar keeps at the bar's end as the
// bar grows), one for each rune kind CooldownBar knows; each shows only while its rune is equipped.
using System.Collections.Generic;
using Audio;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class RuneMenuPart
    {
        /// <summary>The runes that CooldownBar shows, in the order of its cooldown kinds.</summary>
        public static readonly string[] CooldownBarRunes = { "ShieldOnce", "StunAllOnLowLife", "StunOnce", "DamageWave", "SwapBuff", "LifeRegen" };

        public const int SlotContainers = 5, RunesPerRow = 8;

        public static void Build(Transform hud, Transform artifacts)
        {
            var menu = BuildMenu(hud, artifacts);
            var runesEntry = GameObject.Find("RunesBTN").GetComponent<ItemUI>();
            runesEntry.onClick.AddListener(menu.Open);
            // The checkpoint menu steps aside while the rune menu is over it, and comes back when it closes.
            Engine.SetField(runesEntry.GetComponentInParent<Zalvavia.UI.CheckpointMenu>(), "hideWhenNotHandlingInput", true);
            var cooldowns = Engine.GetField<RectTransform>(Object.FindObjectOfType<PlayerManaBar>(true), "cooldownGroup");
            for (int i = 0; i < CooldownBarRunes.Length; i++)
            {
                BuildCooldownBar(cooldowns, i, new Vector2(0f, -6f * i));
            }
        }

        internal static ArtifactUIManager BuildMenu(Transform hud, Transform artifacts)
        {
            var menu = TitleScene.Menu<ArtifactUIManager>("RuneMenu", hud);
            var root = menu.transform;
            TitleScene.Label("Title", root, new Vector2(0f, 115f), RunesPart.Table, "runes_title");

            var containers = new List<Transform>();
            for (int i = 0; i < SlotContainers; i++)
            {
                containers.Add(LevelScene.Graphic<Image>("SlotContainer" + (i + 1), root, new Vector2(-80f + 40f * i, 90f), new Vector2(32f, 24f)).transform);
            }
            Engine.SetField(menu, "slotsContainers", containers);

            var markers = LevelScene.Rect("SlotMarkers", root, Vector2.zero, Vector2.zero);
            var runes = new List<ItemUI>();
            var slotMarkers = new List<GameObject>();
            for (int i = 0; i < artifacts.childCount; i++)
            {
                string id = artifacts.GetChild(i).name;
                var position = new Vector2(-140f + 40f * (i % RunesPerRow), 50f - 26f * (i / RunesPerRow));
                slotMarkers.Add(LevelScene.Graphic<Image>("Slot_" + id, markers, position, new Vector2(36f, 24f)).gameObject);
                runes.Add(RuneItem(id, root, position));
            }
            Engine.SetField(menu, "runeReferences", runes);
            Engine.SetField(menu, "runeSlotReferences", slotMarkers);

            Engine.SetField(menu, "titleField", LevelScene.Graphic<TextMeshProUGUI>("RuneName", root, new Vector2(0f, -62f), new Vector2(300f, 12f)));
            Engine.SetField(menu, "descriptionField", LevelScene.Graphic<TextMeshProUGUI>("RuneDescription", root, new Vector2(0f, -76f), new Vector2(300f, 24f)));
            Engine.SetField(menu, "cooldownField", LevelScene.Graphic<TextMeshProUGUI>("RuneCooldown", root, new Vector2(0f, -92f), new Vector2(300f, 12f)));
            Engine.SetField(menu, "separator1", LevelScene.Graphic<Image>("Separator", root, new Vector2(0f, -100f), new Vector2(300f, 1f)).gameObject);
            Engine.SetField(menu, "attacksAndSkillInfoField", TitleScene.Label("AttacksAndSkillsInfo", root, new Vector2(0f, -108f), RunesPart.Table, "runes_attacks_and_skills"));

            var infoPanel = LevelScene.Rect("EquipmentItemInfoPanel", root, new Vector2(160f, -80f), new Vector2(120f, 40f)).gameObject.AddComponent<EquipmentItemInfoPanel>();
            Engine.SetField(infoPanel, "header", LevelScene.Graphic<TextMeshProUGUI>("Header", infoPanel.transform, new Vector2(0f, 10f), new Vector2(120f, 12f)));
            Engine.SetField(infoPanel, "description", LevelScene.Graphic<TextMeshProUGUI>("Description", infoPanel.transform, new Vector2(0f, -6f), new Vector2(120f, 24f)));

            Engine.SetField(menu, "artifactUIPrefab", Prefab(RuneItem("CollectedRune", null, Vector2.zero)));
            Engine.SetField(menu, "artifactUIEquippedPrefab", Prefab(RuneItem("EquippedRune", null, Vector2.zero)));
            var slot = LevelScene.Graphic<Image>("RuneSlot", null, Vector2.zero, new Vector2(32f, 24f)).gameObject;
            Engine.SetField(menu, "artifactUISlotPrefab", Engine.MakePrefab(slot));
            var equipFX = new GameObject("EquipFX");
            equipFX.AddComponent<AutoDestroy>().duration = new MinMaxRange(.5f, .5f);
            Engine.SetField(menu, "equipFXPrefab", Engine.MakePrefab(equipFX));

            Engine.SetField(menu, "cantSubmitFX", LevelScene.Child<AudioEffect>(root, "CantSubmitSound"));
            Engine.SetField(menu, "initiateMoveFX", LevelScene.Child<AudioEffect>(root, "InitiateMoveSound"));
            Engine.SetField(menu, "finishMoveFX", LevelScene.Child<AudioEffect>(root, "FinishMoveSound"));
            menu.onCancelPressed.AddListener(menu.Close);
            return menu;
        }

        /// <summary>A rune's entry: its icon (the entry's first child, as the menu colours it) and its name.</summary>
        internal static ItemUI RuneItem(string name, Transform parent, Vector2 position)
        {
            var rect = LevelScene.Rect(name, parent, position, new Vector2(36f, 24f));
            var image = rect.gameObject.AddComponent<Image>();
            var item = rect.gameObject.AddComponent<ItemUI>();
            item.targetGraphic = image;
            var icon = LevelScene.Graphic<Image>("Icon", rect, new Vector2(0f, 4f), new Vector2(16f, 16f));
            var label = LevelScene.Graphic<TextMeshProUGUI>("Name", rect, new Vector2(0f, -8f), new Vector2(36f, 8f));
            Engine.SetField(item, "_imageComponent", image);
            Engine.SetField(item, "_tmpTextComponent", label);
            Engine.SetField(item, "imageField", icon);
            Engine.SetField(item, "nameField", label);
            return item;
        }

        private static ItemUI Prefab(ItemUI item)
        {
            Engine.MakePrefab(item.gameObject);
            return item;
        }

        /// <summary>A cooldown bar: its background and the fill that shows how far the rune has recharged.</summary>
        internal static CooldownBar BuildCooldownBar(Transform group, int kind, Vector2 position)
        {
            var image = LevelScene.Graphic<Image>("CooldownBar_" + CooldownBarRunes[kind], group, position, new Vector2(40f, 4f));
            var bar = image.gameObject.AddComponent<CooldownBar>();
            Engine.SetField(bar, "barFill", LevelScene.Graphic<Image>("Fill", image.transform, Vector2.zero, new Vector2(40f, 4f)));
            Engine.SetField(bar, "type", kind);
            return bar;
        }
    }
}
