// The level's masteries and skills, built as the scene holds them: the mastery menu that the checkpoint menu's
// Masteries entry opens (with its learn-confirm menu and the ItemUI prefab of its list; every level holds it, and the
// skill tree's skills of SkillTreePart: LevelScene.BuildCore builds both), the weapon view (BuildCore's too) naming the
// weapon under the keys once the spear is learned, the item database entries of a skill point and a rune slot, and, in
// this part's band of the level (x = 1300 to 2000), a shrine that grants a spell (on later uses its equipment menu,
// whose Skills and Runes open the skill and rune menus), a skill pickup (the spear) and a skill point pickup, each kept
// as used in the profile. The words come from the "Skills" string table (src/Data/Strings/Skills.*.json).
using System.Collections.Generic;
using Audio;
using Combat;
using StandIn;
using TMPro;
using UltEvents;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Zalvavia.Input;
using Zalvavia.UI;

namespace Host
{
    public static class MasteryPart
    {
        public static readonly Vector2 ShrinePosition = new Vector2(1400, 0);
        public static readonly Vector2 SkillPickupPosition = new Vector2(1600, 0);
        public static readonly Vector2 SkillPointPosition = new Vector2(1750, 0);

        /// <summary>The spell the shrine grants, and the skill the pickup grants.</summary>
        public const string ShrineSkill = "Firestorm", PickupSkill = "WeaponSpear";

        /// <summary>Builds the part into the level (call inside Engine.Build, after the HUD).</summary>
        public static void Build()
        {
            Transform hud = GameObject.Find("HUD").transform;
            AddItemDatabaseEntries();
            BuildShrine(hud, ShrinePosition);
            BuildSkillPickup(SkillPickupPosition);
            BuildSkillPointPickup(SkillPointPosition);
        }

        private static TMP_Text Text(string name, Transform parent, Vector2 position, string entry) =>
            TitleScene.Label(name, parent, position, entry == null ? null : SkillTreePart.Table, entry);

        private static MenuButton Button(string name, Transform parent, Vector2 position, string entry)
        {
            var button = TitleScene.Button<MenuButton>(name, parent, position, null);
            TitleScene.Localize(button.gameObject, button.GetComponentInChildren<TMP_Text>(true), SkillTreePart.Table, entry);
            return button;
        }

        /// <summary>A key view that shows the key of the given axis (InputSetup.Axes), its icon from InputIcons.</summary>
        internal static VirtualAxisView Key(string name, Transform parent, Vector2 position, string axis)
        {
            var view = LevelScene.AxisView(name, parent, position);
            Engine.SetField(view, "axis", InputSetup.Axes[axis]);
            return view;
        }

        // ---------------------------------------------------------------- mastery menu

        /// <summary>
        /// The mastery menu: the list of moves on the left (a scroll rect whose content holds one ItemUI a move), the
        /// right column with the selected move's name, description, video, keys, condition, costs and learn prompt,
        /// and the label of the other view with the key that switches to it. The checkpoint menu's Masteries entry
        /// opens it and escape closes it; while it is open the checkpoint menu hides.
        /// </summary>
        internal static MasteryMenu BuildMasteryMenu(Transform hud)
        {
            var menu = TitleScene.Menu<MasteryMenu>("MasteryMenu", hud);
            Transform root = menu.transform;
            Text("Title", root, new Vector2(0f, 120f), "mastery_title");
            Engine.SetField(menu, "learnConfirmString", SkillTreePart.Words("mastery_learn_confirm"));
            Engine.SetField(menu, "learnableMovesString", SkillTreePart.Words("mastery_learnable_moves"));
            Engine.SetField(menu, "basicMovesString", SkillTreePart.Words("mastery_basic_moves"));
            Engine.SetField(menu, "toggleViewModeField", Text("ToggleView", root, new Vector2(-120f, -120f), null));
            Key("ToggleViewKey", root, new Vector2(-180f, -120f), "modifierSecondaryWeapon");

            var scroll = LevelScene.Rect("Moves", root, new Vector2(-120f, 0f), new Vector2(180f, 200f));
            var scrollRect = scroll.gameObject.AddComponent<ScrollRect>();
            var viewport = LevelScene.Rect("Viewport", scroll, Vector2.zero, new Vector2(180f, 200f));
            var content = LevelScene.Rect("Content", viewport, Vector2.zero, new Vector2(180f, 200f));
            content.gameObject.AddComponent<VerticalLayoutGroup>().spacing = 4f;
            var autoScroll = scroll.gameObject.AddComponent<AutoScrollRect>();
            Engine.SetField(autoScroll, "viewport", viewport);
            Engine.SetField(autoScroll, "content", content);
            Engine.SetField(autoScroll, "canScrollTopArrow", LevelScene.Graphic<Image>("UpArrow", scroll, new Vector2(0f, 106f), new Vector2(8f, 6f)));
            Engine.SetField(autoScroll, "canScrollBottomArrow", LevelScene.Graphic<Image>("DownArrow", scroll, new Vector2(0f, -106f), new Vector2(8f, 6f)));
            Engine.SetField(menu, "scrollRect", scrollRect);
            Engine.SetField(menu, "itemsUIContainer", content);
            Engine.SetField(menu, "itemUIPrefab", ItemPrefab());

            var column = LevelScene.Rect("RightColumn", root, new Vector2(100f, 0f), new Vector2(200f, 220f));
            column.gameObject.AddComponent<VerticalLayoutGroup>().spacing = 4f;
            Engine.SetField(menu, "rightColumn", column);
            Engine.SetField(menu, "titleField", Text("Name", column, Vector2.zero, null));
            var video = LevelScene.Rect("Video", column, Vector2.zero, new Vector2(160f, 90f)).gameObject.AddComponent<VideoPlayer>();
            Engine.SetField(menu, "videoPlayer", video);
            Engine.SetField(menu, "descriptionField", Text("Description", column, Vector2.zero, null));
            Engine.SetField(menu, "separator", LevelScene.Rect("Separator", column, Vector2.zero, new Vector2(200f, 2f)).gameObject);
            var keys = LevelScene.Rect("Keys", column, Vector2.zero, new Vector2(200f, 16f));
            Engine.SetField(menu, "axesRoot", keys.gameObject);
            Engine.SetField(menu, "axis1", LevelScene.AxisView("Axis1", keys, new Vector2(-20f, 0f)));
            var plus = Text("Plus", keys, Vector2.zero, null);
            plus.text = "+";
            Engine.SetField(menu, "plusSign", plus.gameObject);
            Engine.SetField(menu, "axis2", LevelScene.AxisView("Axis2", keys, new Vector2(20f, 0f)));
            Engine.SetField(menu, "conditionField", Text("Condition", column, Vector2.zero, null));

            var cost = LevelScene.Rect("Cost", column, Vector2.zero, new Vector2(200f, 16f));
            Engine.SetField(menu, "costGameObject", cost.gameObject);
            Engine.SetField(menu, "moneyCostRoot", CostRoot("MoneyCost", cost, new Vector2(-50f, 0f), out var moneyField));
            Engine.SetField(menu, "priceMoneyField", moneyField);
            Engine.SetField(menu, "skillPointCostRoot", CostRoot("SkillPointCost", cost, new Vector2(50f, 0f), out var pointField));
            Engine.SetField(menu, "priceSkillPointField", pointField);
            var learn = LevelScene.Rect("Learn", column, Vector2.zero, new Vector2(200f, 16f));
            Engine.SetField(menu, "learnPromptButtonImg", Key("LearnKey", learn, new Vector2(-40f, 0f), "submit").gameObject);
            Engine.SetField(menu, "learnPromptText", Text("LearnPrompt", learn, Vector2.zero, "mastery_learn").gameObject);
            Engine.SetField(menu, "learnField", Text("LearnField", learn, new Vector2(60f, 0f), null));
            Engine.SetField(menu, "cantBuyColor", new Color(.6f, .6f, .6f));
            Engine.SetField(menu, "learnFX", LevelScene.Effect(root, "LearnFX"));
            Engine.SetField(menu, "cantLearnSound", LevelScene.Child<AudioEffect>(root, "CantLearnSound"));
            Engine.SetField(menu, "learnSound", LevelScene.Child<AudioEffect>(root, "LearnSound"));

            // The confirm menu lies beside the mastery menu: its Yes and No, and escape, answer the question.
            var confirm = TitleScene.Menu<UIMenu>("LearnConfirmMenu", hud);
            Engine.SetField(menu, "learnConfirmText", Text("Question", confirm.transform, new Vector2(0f, 40f), null));
            var yes = Button("YesBTN", confirm.transform, new Vector2(-60f, 0f), "mastery_yes");
            var no = Button("NoBTN", confirm.transform, new Vector2(60f, 0f), "mastery_no");
            yes.onClick.AddListener(menu.OnLearnConfirm);
            no.onClick.AddListener(menu.OnLearnCancel);
            confirm.onCancelPressed.AddListener(menu.OnLearnCancel);
            Engine.SetField(menu, "learnConfirmMenu", confirm);
            Engine.SetField(menu, "confirmMenuButtonToSelect", yes);

            var checkpointMenu = Object.FindObjectOfType<CheckpointMenu>(true);
            Engine.SetField(checkpointMenu, "hideWhenNotHandlingInput", true);
            Engine.GetField<ItemUI>(checkpointMenu, "masteryBtn").onClick.AddListener(menu.Open);
            menu.onCancelPressed.AddListener(menu.Close);
            return menu;
        }

        /// <summary>A cost: its icon and the amount beside it, hidden until the menu shows it.</summary>
        private static GameObject CostRoot(string name, Transform parent, Vector2 position, out TMP_Text amount)
        {
            var root = LevelScene.Rect(name, parent, position, new Vector2(40f, 12f));
            LevelScene.Graphic<Image>("Icon", root, new Vector2(-14f, 0f), new Vector2(10f, 10f));
            amount = Text("Amount", root, new Vector2(8f, 0f), null);
            root.gameObject.SetActive(false);
            return root.gameObject;
        }

        /// <summary>
        /// The list entry of a move, as a prefab: its name first (what the selection shows), its icon, the gradient of
        /// a learned move, the collected mark, the exclaim of a new one and its money and skill point costs.
        /// </summary>
        internal static ItemUI ItemPrefab()
        {
            var rect = LevelScene.Rect("MasteryItem", null, Vector2.zero, new Vector2(180f, 16f));
            var image = rect.gameObject.AddComponent<Image>();
            var item = rect.gameObject.AddComponent<ItemUI>();
            item.targetGraphic = image;
            var label = Text("Name", rect, new Vector2(-20f, 0f), null);
            Engine.SetField(item, "_imageComponent", image);
            Engine.SetField(item, "_tmpTextComponent", label);
            Engine.SetField(item, "nameField", label);
            Engine.SetField(item, "imageField", LevelScene.Graphic<Image>("Icon", rect, new Vector2(-80f, 0f), new Vector2(12f, 12f)));
            Engine.SetField(item, "gradient", LevelScene.Graphic<Image>("Gradient", rect, Vector2.zero, new Vector2(180f, 16f)));
            Engine.SetField(item, "collectedIndicator", LevelScene.Graphic<Image>("Collected", rect, new Vector2(80f, 0f), new Vector2(8f, 8f)));
            Engine.SetField(item, "exclaimIndicator", LevelScene.Graphic<Image>("Exclaim", rect, new Vector2(90f, 0f), new Vector2(6f, 12f)));
            Engine.SetField(item, "moneyCostRoot", CostRoot("MoneyCost", rect, new Vector2(50f, 0f), out var money));
            Engine.SetField(item, "moneyCostField", money);
            Engine.SetField(item, "skillPointsCostRoot", CostRoot("SkillPointCost", rect, new Vector2(70f, 0f), out var points));
            Engine.SetField(item, "skillPointsCostField", points);
            Engine.MakePrefab(rect.gameObject);
            return item;
        }

        // ---------------------------------------------------------------- weapon view

        /// <summary>
        /// The weapon view at the top right, under the money: the weapon's name and icon and the swap key; it stays
        /// clear until the spear is learned.
        /// </summary>
        internal static void BuildWeaponView(Transform hud)
        {
            var root = LevelScene.Rect("WeaponView", hud, new Vector2(200f, 96f), new Vector2(60f, 16f));
            var view = root.gameObject.AddComponent<WeaponView>();
            var container = LevelScene.Rect("Weapon", root, Vector2.zero, new Vector2(60f, 16f));
            Engine.SetField(view, "weaponContainer", container);
            Engine.SetField(view, "weaponImage", LevelScene.Graphic<Image>("Icon", container, new Vector2(-24f, 0f), new Vector2(12f, 12f)));
            Engine.SetField(view, "text", Text("Name", container, new Vector2(8f, 0f), null));
            Engine.SetField(view, "buttonImage", Key("SwapKey", root, new Vector2(-44f, 0f), "modifierSecondaryWeapon").GetComponent<Image>());
            Engine.SetField(view, "swordIcon", Engine.BlankSprite("SwordIcon"));
            Engine.SetField(view, "spearIcon", Engine.BlankSprite("SpearIcon"));
            Engine.SetField(view, "switchAudioFX", LevelScene.Child<AudioEffect>(root, "SwitchSound"));
        }

        // ---------------------------------------------------------------- shrine and pickups

        /// <summary>The item kinds the skill point and rune slot pickups name in their hints.</summary>
        internal static void AddItemDatabaseEntries()
        {
            var database = Object.FindObjectOfType<ItemDatabase>(true);
            var items = Engine.GetField<List<ItemData>>(database, "items");
            items.Add(new ItemData(RewardKind.SkillPoint, null, SkillTreePart.Words("item_skill_point"), SkillTreePart.Words("item_skill_point_description"), null));
            items.Add(new ItemData(RewardKind.RuneSlot, null, SkillTreePart.Words("item_rune_slot"), SkillTreePart.Words("item_rune_slot_description"), null));
        }

        /// <summary>
        /// The shrine: the block key near it grants its spell the first time (onFirstInteracted calls Activate), and
        /// opens its equipment menu after that, whose Skills and Runes entries open the level's skill and rune menus;
        /// nearby it regenerates mana. Escape closes the menu.
        /// </summary>
        internal static SkillAcquisitionPoint BuildShrine(Transform hud, Vector2 position)
        {
            var go = new GameObject("SkillShrine");
            go.transform.position = position;
            var shrine = go.AddComponent<SkillAcquisitionPoint>();
            LevelScene.PlayerTrigger(go.transform, new Vector2(60, 60), shrine.OnPlayerEntered, shrine.OnPlayerExited);
            Engine.SetField(shrine, "setCam", false);
            Engine.SetField(shrine, "promptText", SkillTreePart.Words("shrine_prompt"));
            Engine.SetField(shrine, "promptTextEquipment", SkillTreePart.Words("shrine_prompt_equipment"));
            Engine.SetField(shrine, "offerEquipMenu", true);
            Engine.SetField(shrine, "manaRegenNearby", new StatChangeOverTimeSettings(true, 10, .1f));
            Engine.SetField(shrine, "skillID", ShrineSkill);
            Engine.GetField<UltEvent>(shrine, "onFirstInteracted").AddPersistentCall((System.Action)shrine.Activate);
            var state = LevelScene.Savable(go, () => shrine.AlreadyActivated = true);
            Engine.GetField<UltEvent>(shrine, "onActivated").DynamicCalls += () => state.SetAndSaveState(1);

            var menu = TitleScene.Menu<SkillAcquisitionPointMenu>("SkillAcquisitionPointMenu", hud);
            menu.gameObject.SetActive(true);
            Text("Title", menu.transform, new Vector2(0f, 60f), "shrine_menu_title");
            var skills = LevelScene.MenuItem("SkillsBTN", menu.transform, new Vector2(0f, 20f), "checkpoint_skills");
            var runes = LevelScene.MenuItem("RunesBTN", menu.transform, new Vector2(0f, 0f), "checkpoint_runes");
            skills.onClick.AddListener(Object.FindObjectOfType<SkillUIManager>(true).Open);
            runes.onClick.AddListener(Object.FindObjectOfType<ArtifactUIManager>(true).Open);
            Engine.SetField(menu, "defaultButton", skills);
            // The menu steps aside while the rune menu is over it, as the checkpoint menu does.
            Engine.SetField(menu, "hideWhenNotHandlingInput", true);
            menu.onCancelPressed.AddListener(menu.Close);
            return shrine;
        }

        /// <summary>The skill pickup: walking onto it grants its skill and shows the collect hint with its name.</summary>
        internal static CollectibleSkill BuildSkillPickup(Vector2 position)
        {
            var go = new GameObject(PickupSkill + "Pickup");
            go.transform.position = position;
            var collectible = go.AddComponent<CollectibleSkill>();
            Engine.SetField(collectible, "skillID", PickupSkill);
            Engine.SetField(collectible, "displayName", SkillTreePart.Words(PickupSkill));
            Engine.SetField(collectible, "description", SkillTreePart.Words(PickupSkill + "_description"));
            Engine.SetField(collectible, "type", RewardKind.Skill);
            // The spear's hint names the key that swaps to it.
            Engine.SetField(collectible, "collectHint", LevelScene.MakeHint("SkillCollectHint", "hint_new_skill",
                InputSetup.Axes["modifierSecondaryWeapon"], playSound: true, playVFX: true));
            var trigger = LevelScene.PlayerTrigger(go.transform, new Vector2(20, 20), null, null);
            trigger.onFirstEnter.AddPersistentCall((System.Action)collectible.Collect);
            LevelScene.SavedPickup(go, trigger);
            return collectible;
        }

        /// <summary>The skill point pickup: walking onto it adds a skill point and shows the item database's hint.</summary>
        internal static CollectibleSkillPoint BuildSkillPointPickup(Vector2 position)
        {
            var go = new GameObject("SkillPoint");
            go.transform.position = position;
            var collectible = go.AddComponent<CollectibleSkillPoint>();
            Engine.SetField(collectible, "displayName", SkillTreePart.Words("item_skill_point"));
            Engine.SetField(collectible, "type", RewardKind.SkillPoint);
            var trigger = LevelScene.PlayerTrigger(go.transform, new Vector2(20, 20), null, null);
            trigger.onFirstEnter.AddPersistentCall((System.Action)collectible.Collect);
            LevelScene.SavedPickup(go, trigger);
            return collectible;
        }
    }
}
