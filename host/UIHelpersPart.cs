// The UI helpers, built from code as their scene files hold them: the key binds menu's duplicate-bind popup (a rebind
// onto a key another action reads asks to keep it or revert it; revert is the default; its buttons shift and glow
// when selected); on the level's HUD, the canvas scaler that matches the screen's aspect, the pixel snap of the
// health bar, the debug health bar with its stopwatch (shown in debug mode only), and in the checkpoint menu the
// shard counts and the runes entry that needs a collected rune. Their words come from the "Props" string table
// (src/Data/Strings/Props.en.json).
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem.Samples.RebindUI;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace Host
{
    public static class UIHelpersPart
    {
        /// <summary>The string table of the props' and UI helpers' words.</summary>
        public const string Table = "Props";

        /// <summary>
        /// The duplicate-bind popup over the key binds menu: its text, Apply (keep the new key) and Revert (give the
        /// action its key back; also on cancel). The rebind entries ask it through the rebinding sample's hook. The
        /// binds menu hides under the popup, and so gets its row selected again when the popup closes.
        /// </summary>
        internal static void BuildDuplicateBindPopup(Transform canvas, UIMenu bindsMenu)
        {
            Engine.SetField(bindsMenu, "hideWhenNotHandlingInput", true);
            var popup = TitleScene.Menu<UIMenu>("DuplicateBindPopup", canvas);
            var handler = new GameObject("UIDuplicateBindHandler").AddComponent<UIDuplicateBindHandler>();
            handler.transform.SetParent(canvas, false);
            var apply = Button("ApplyBTN", popup.transform, new Vector2(-220f, -60f), "bind_apply");
            var revert = Button("RevertBTN", popup.transform, new Vector2(220f, -60f), "bind_revert");
            apply.onClick.AddListener(handler.Apply);
            revert.onClick.AddListener(handler.Revert);
            popup.onCancelPressed.AddListener(handler.Revert);
            apply.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnRight = revert };
            revert.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnLeft = apply };
            Engine.SetField(popup, "defaultButton", revert);
            Engine.SetField(handler, "text", TitleScene.Label("Text", popup.transform, new Vector2(0f, 60f), null, null));
            Engine.SetField(handler, "popupWindow", popup);
            Engine.SetField(handler, "localisedStringAlreadyBound", new LocalizedString(Table, "bind_already_bound"));
            RebindActionUI.duplicateBindFound = UIDuplicateBindHandler.ShowBindOverridePopup;
        }

        /// <summary>A menu button whose label is an entry of this part's table.</summary>
        private static MenuButton Button(string name, Transform parent, Vector2 position, string entry)
        {
            var button = TitleScene.Button<MenuButton>(name, parent, position, null);
            var label = button.GetComponentInChildren<TMP_Text>(true);
            TitleScene.Localize(button.gameObject, label, Table, entry);
            var interaction = button.gameObject.AddComponent<UIButtonInteraction>();
            Engine.SetField(interaction, "visualsRoot", label.transform);
            Engine.SetField(interaction, "selectedGlow", Glow("Glow", button.transform));
            Engine.SetField(interaction, "selectedGlowNonMasked", Glow("GlowNonMasked", button.transform));
            return button;
        }

        private static GameObject Glow(string name, Transform button)
        {
            var glow = LevelScene.Graphic<Image>(name, button, Vector2.zero, new Vector2(400f, 48f)).gameObject;
            glow.SetActive(false);
            return glow;
        }

        /// <summary>
        /// The level's HUD helpers: the canvas scaler, the health bar's pixel snap, the debug health bar and stopwatch,
        /// and in the checkpoint menu the shard counts and the runes entry's condition (checked as the menu opens).
        /// </summary>
        internal static void BuildHud(Fjor player)
        {
            var hud = GameObject.Find("HUD");
            hud.AddComponent<CanvasScaler>();
            hud.AddComponent<AdaptiveCanvasScaler>();
            GameObject.Find("PlayerHPBar").AddComponent<UISnap>();

            var bar = LevelScene.Rect("DebugHealthBar", hud.transform, new Vector2(-200f, 60f), new Vector2(120f, 6f)).gameObject.AddComponent<StatBar>();
            Engine.SetField(bar, "observedStat", player.Health);
            Engine.SetField(bar, "barFill", LevelScene.Graphic<Image>("Fill", bar.transform, Vector2.zero, new Vector2(120f, 6f)));
            Engine.SetField(bar, "numbers", TitleScene.Label("Numbers", bar.transform, new Vector2(80f, 0f), null, null));
            Engine.SetField(bar, "debugOnly", true);
            LevelScene.Graphic<Text>("Stopwatch", bar.transform, new Vector2(0f, -10f), new Vector2(120f, 10f)).gameObject.AddComponent<StopwatchUI>();

            var menu = GameObject.Find("CheckpointMenu");
            Shards(menu.transform, "LifeShards", new Vector2(-80f, -50f), 2);
            Shards(menu.transform, "ManaShards", new Vector2(80f, -50f), 3);
            var condition = menu.AddComponent<Zalvavia.UI.EquipmentMenuButtonCondition>();
            Engine.SetField(condition, "equipmentMenuButton", GameObject.Find("RunesBTN").GetComponent<MenuButton>());
            menu.GetComponent<UIMenu>().onOpenAnimationBegan.AddListener(condition.Apply);
        }

        /// <summary>A shard count (a ResourceView of the given display type: 2 life shards, 3 mana shards).</summary>
        private static void Shards(Transform menu, string name, Vector2 position, int type)
        {
            var view = TitleScene.Label(name, menu, position, null, null).gameObject.AddComponent<ResourceView>();
            Engine.SetField(view, "textField", view.GetComponent<TMP_Text>());
            Engine.SetField(view, "type", System.Enum.ToObject(typeof(ResourceView).GetNestedType("DisplayType", System.Reflection.BindingFlags.NonPublic), type));
        }
    }
}
