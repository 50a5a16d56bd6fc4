// The UI helpers, built from code as their scene files hold them: the key binds menu's duplicate-bind popup (a rebind
// onto a key another action reads asks to keep it or revert it; revert is the default). Their words come from the
// "Props" string table (src/Data/Strings/Props.en.json).
using StandIn;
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
            TitleScene.Localize(button.gameObject, button.GetComponentInChildren<TMPro.TMP_Text>(true), Table, entry);
            return button;
        }
    }
}
