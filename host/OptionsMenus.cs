// The title's options menus, built from code as the scene file holds them. The main menu's Options button opens the
// options hub (Game, Graphics, Audio, Keyboard layout, Keyboard binds, Back); each entry opens its menu, and Back or
// escape closes a menu back to the one below it. The hub and the game options hide while a menu above them has the
// input, as the main menu does.
// - Game options (GameOptionsMenu): one row a setting, its value to the right; the menu steps the selected row's value
//   on left/right and on enter, by the rows' names. The language row opens the languages menu.
// - Graphics options (GraphicsOptionsMenu): v-sync, FPS counter, display mode, resolution, stepped the same way.
// - Audio options (AudioOptionsMenu): a slider from 0 to 10 for each of sound, music and ambience.
// - Languages (LanguagesMenu): a button a locale, made from its prefab when the menu opens; enter chooses.
// - Keyboard layout (KBControlSchemeMenu): layouts A and B side by side, left/right moves between them (their
//   selection scrolls the view) and enter chooses one.
// - Keyboard binds: a row an action; enter, then a key, rebinds it (the row's RebindActionUI), Reset to default
//   resets them (InputBindManager); closing saves the binds. The RebindActionUI entries stand under the
//   InputBindManager's containers, which are active from the scene's start so that its Awake finds them.
using System;
using System.Collections.Generic;
using StandIn;
using TMPro;
using UltEvents;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Samples.RebindUI;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace Host
{
    public static class OptionsMenus
    {
        private const float RowHeight = 60f;

        /// <summary>The keyboard binds a player can change: the action, its row's name and its row's word.</summary>
        internal static readonly (string action, string row, string entry)[] KeyboardBinds =
        {
            ("Gameplay/Jump", "JumpBTN", "binds_jump"),
            ("Gameplay/Attack", "AttackBTN", "binds_attack"),
            ("Gameplay/Block", "BlockBTN", "binds_block"),
            ("Gameplay/Dash", "DashBTN", "binds_dash"),
            ("Gameplay/Interact", "InteractBTN", "binds_interact"),
            ("Gameplay/Map", "MapBTN", "binds_map"),
            ("Gameplay/Skill1", "Skill1BTN", "binds_skill1"),
            ("Gameplay/Skill2", "Skill2BTN", "binds_skill2"),
        };

        /// <summary>The options hub that the main menu's Options button opens, with the menus it leads to.</summary>
        public static UIMenu Build(Transform canvas)
        {
            var hub = TitleScene.Menu<UIMenu>("OptionsMenu", canvas);
            Engine.SetField(hub, "hideWhenNotHandlingInput", true);
            TitleScene.Label("Title", hub.transform, new Vector2(0f, 300f), TitleScene.Table, "options_title");

            var arrows = BuildArrowsSound(canvas);
            var gameOptions = BuildGameOptions(canvas, arrows);
            var graphicsOptions = BuildGraphicsOptions(canvas, arrows);
            var audioOptions = BuildAudioOptions(canvas);
            var bindsMenu = BuildKeyboardBinds(canvas);
            var layoutMenu = BuildKeyboardLayout(canvas, hub);

            var entries = new (string name, string entry, UIMenu menu)[]
            {
                ("GameBTN", "options_game", gameOptions),
                ("GraphicsBTN", "options_graphics", graphicsOptions),
                ("AudioBTN", "options_audio", audioOptions),
                ("KeyboardLayoutBTN", "options_keyboard_layout", layoutMenu),
                ("KeyboardBindsBTN", "options_keyboard_binds", bindsMenu),
            };
            MenuButton first = null;
            for (int i = 0; i < entries.Length; i++)
            {
                var button = TitleScene.Button<MenuButton>(entries[i].name, hub.transform, new Vector2(0f, 180f - i * RowHeight), entries[i].entry);
                button.onClick.AddListener(entries[i].menu.Open);
                first ??= button;
            }
            var back = TitleScene.Button<MenuButton>("BackBTN", hub.transform, new Vector2(0f, 180f - entries.Length * RowHeight), "menu_back");
            back.onClick.AddListener(hub.Close);
            hub.onCancelPressed.AddListener(hub.Close);
            Engine.SetField(hub, "defaultButton", first);
            Engine.SetField(layoutMenu, "toSelectIfGamepad", first);
            return hub;
        }

        /// <summary>The sound the game and graphics options play when left or right steps a value.</summary>
        internal static Audio.AudioEffect BuildArrowsSound(Transform canvas)
        {
            var sound = new GameObject("ArrowsSFX").AddComponent<Audio.AudioEffect>();
            sound.transform.SetParent(canvas, false);
            var preferences = UnityEngine.Object.FindObjectOfType<PlayerPreferences>();
            Engine.SetField(sound, "group", Engine.GetField<AudioGroup>(preferences, "uiAsset"));
            return sound;
        }

        internal static GameOptionsMenu BuildGameOptions(Transform canvas, Audio.AudioEffect arrows)
        {
            var menu = TitleScene.Menu<GameOptionsMenu>("GameOptionsMenu", canvas);
            Engine.SetField(menu, "hideWhenNotHandlingInput", true);

            // The shade behind the rows, faded out while brightness is selected.
            var shade = TitleScene.Rect("Shade", menu.transform, Vector2.zero, new Vector2(1920f, 1080f)).gameObject.AddComponent<Image>();
            shade.color = new Color(0f, 0f, 0f, 0.6f);
            Engine.SetField(menu, "shade", shade);

            var rows = new (string name, string entry, string field)[]
            {
                ("ControlsDisplayBTN", "options_controls_display", "controlsDisplayModeTextField"),
                ("ScreenshakeBTN", "options_screenshake", "screenshakeTextField"),
                ("LanguageBTN", "options_language", "languageTextField"),
                ("TutorialsBTN", "options_tutorials", "tutorialsTextField"),
                ("WeaponSwapModeBTN", "options_weapon_swap", "weaponSwapModeTextField"),
                ("TypingSoundsBTN", "options_typing_sounds", "typingSoundsField"),
                ("BrightnessBTN", "options_brightness", "brightnessTextField"),
            };
            var buttons = Rows(menu, "options_game", rows);
            buttons["LanguageBTN"].onClick.AddListener(BuildLanguages(canvas).Open);

            SetString(menu, "controlsShowAllString", "options_controls_show_all");
            SetString(menu, "controlsNoneString", "options_controls_none");
            SetString(menu, "controlsOnlySkillsString", "options_controls_only_skills");
            SetString(menu, "swapModeHoldForPrimaryString", "options_swap_hold_primary");
            SetString(menu, "swapModeHoldForSecondaryString", "options_swap_hold_secondary");
            SetString(menu, "swapModePressString", "options_swap_press");
            SetString(menu, "onString", "options_on");
            SetString(menu, "offString", "options_off");
            SetString(menu, "shakeLowString", "options_shake_low");
            SetString(menu, "shakeNormalString", "options_shake_normal");
            SetString(menu, "brightnessNormalString", "options_brightness_normal");
            Engine.SetField(menu, "onArrowsPressed", arrows);
            Engine.SetField(menu, "selectedButton", buttons["ControlsDisplayBTN"].transform);
            Engine.SetField(menu, "defaultButton", buttons["ControlsDisplayBTN"]);
            return menu;
        }

        internal static GraphicsOptionsMenu BuildGraphicsOptions(Transform canvas, Audio.AudioEffect arrows)
        {
            var menu = TitleScene.Menu<GraphicsOptionsMenu>("GraphicsOptionsMenu", canvas);
            var rows = new (string name, string entry, string field)[]
            {
                ("VsyncBTN", "options_vsync", "vsyncTextField"),
                ("ShowFPSBTN", "options_show_fps", "fpsTextField"),
                ("DisplayModeBTN", "options_display_mode", "displayModeTextField"),
                ("ResolutionBTN", "options_resolution", "resolutionTextField"),
            };
            var buttons = Rows(menu, "options_graphics", rows);

            SetString(menu, "offAndFPSCapString", "options_vsync_off_capped");
            SetString(menu, "windowedString", "options_windowed");
            SetString(menu, "fullscreenString", "options_fullscreen");
            SetString(menu, "borderlessString", "options_borderless");
            SetString(menu, "onString", "options_on");
            SetString(menu, "offString", "options_off");
            Engine.SetField(menu, "onArrowsPressed", arrows);
            Engine.SetField(menu, "selectedButton", buttons["VsyncBTN"].transform);
            Engine.SetField(menu, "defaultButton", buttons["VsyncBTN"]);
            return menu;
        }

        /// <summary>The audio options: a slider from 0 to 10 for each of sound, music and ambience, and Back.</summary>
        internal static AudioOptionsMenu BuildAudioOptions(Transform canvas)
        {
            var menu = TitleScene.Menu<AudioOptionsMenu>("AudioOptionsMenu", canvas);
            TitleScene.Label("Title", menu.transform, new Vector2(0f, 300f), TitleScene.Table, "options_audio");
            var sound = Slider("SoundSlider", menu.transform, new Vector2(0f, 120f), "options_sound", menu.SetSoundVolume);
            var music = Slider("MusicSlider", menu.transform, new Vector2(0f, 60f), "options_music", menu.SetMusicVolume);
            var ambience = Slider("AmbienceSlider", menu.transform, new Vector2(0f, 0f), "options_ambience", menu.SetAmbienceVolume);
            var back = TitleScene.Button<MenuButton>("BackBTN", menu.transform, new Vector2(0f, -120f), "menu_back");
            back.onClick.AddListener(menu.Close);
            menu.onCancelPressed.AddListener(menu.Close);
            Engine.SetField(menu, "soundSlider", sound);
            Engine.SetField(menu, "musicSlider", music);
            Engine.SetField(menu, "ambienceSlider", ambience);
            Engine.SetField(menu, "defaultButton", back);
            return menu;
        }

        /// <summary>The languages menu: its buttons are made from the prefab under the container when it opens.</summary>
        internal static LanguagesMenu BuildLanguages(Transform canvas)
        {
            var menu = TitleScene.Menu<LanguagesMenu>("LanguagesMenu", canvas);
            TitleScene.Label("Title", menu.transform, new Vector2(0f, 300f), TitleScene.Table, "languages_title");
            var container = TitleScene.Rect("Languages", menu.transform, new Vector2(0f, 0f), new Vector2(400f, 400f));
            container.gameObject.AddComponent<VerticalLayoutGroup>().spacing = 12f;
            menu.onCancelPressed.AddListener(menu.Close);

            var prefab = TitleScene.Button<MenuButton>("LanguageBTN", null, Vector2.zero, null);
            Engine.MakePrefab(prefab.gameObject);

            var note = TitleScene.Menu<UIMenu>("LanguageNoteDialog", canvas);
            TitleScene.Label("Note", note.transform, new Vector2(0f, 60f), TitleScene.Table, "languages_note");
            var ok = TitleScene.Button<MenuButton>("OkBTN", note.transform, Vector2.zero, "languages_note_ok");
            ok.onClick.AddListener(note.Close);
            note.onCancelPressed.AddListener(note.Close);
            Engine.SetField(note, "defaultButton", ok);

            Engine.SetField(menu, "languageButtonPrefab", prefab);
            Engine.SetField(menu, "buttonsContainer", container);
            Engine.SetField(menu, "languageNoteDialog", note);
            Engine.SetField(menu, "languageNoteOk", ok);
            return menu;
        }

        /// <summary>
        /// The keyboard layout choice: A on the left, B on the right of a scrolled view; selecting one scrolls the
        /// view to it, submitting it chooses it.
        /// </summary>
        internal static KBControlSchemeMenu BuildKeyboardLayout(Transform canvas, UIMenu hub)
        {
            var menu = TitleScene.Menu<KBControlSchemeMenu>("KBControlSchemeMenu", canvas);
            TitleScene.Label("Title", menu.transform, new Vector2(0f, 300f), TitleScene.Table, "kb_layout_title");
            var viewport = TitleScene.Rect("Scroll", menu.transform, Vector2.zero, new Vector2(1000f, 400f));
            var content = TitleScene.Rect("Content", viewport, new Vector2(500f, 0f), new Vector2(2000f, 400f));
            var scroll = viewport.gameObject.AddComponent<ScrollRect>();
            Engine.SetField(scroll, "m_Viewport", viewport);
            Engine.SetField(scroll, "m_Content", content);
            TitleScene.Label("KeysA", content, new Vector2(-500f, -80f), TitleScene.Table, "kb_layout_a_keys");
            TitleScene.Label("KeysB", content, new Vector2(500f, -80f), TitleScene.Table, "kb_layout_b_keys");

            var a = TitleScene.Button<MenuButton>("LayoutABTN", menu.transform, new Vector2(-250f, -250f), "kb_layout_a");
            var b = TitleScene.Button<MenuButton>("LayoutBBTN", menu.transform, new Vector2(250f, -250f), "kb_layout_b");
            a.OnSelected.AddListener(menu.SetToLeft);
            b.OnSelected.AddListener(menu.SetToRight);
            a.onClick.AddListener(menu.ChooseA);
            b.onClick.AddListener(menu.ChooseB);
            menu.onCancelPressed.AddListener(menu.Close);

            Engine.SetField(menu, "scroll", scroll);
            Engine.SetField(menu, "fromIngameOrMainMenu", true);
            Engine.SetField(menu, "toOpenIfGamepad", hub);
            Engine.SetField(menu, "defaultButton", a);
            return menu;
        }

        /// <summary>
        /// The keyboard binds menu: a row an action showing its key, and Reset to default. Each row's RebindActionUI
        /// stands under the InputBindManager's keyboard container; the menu's opening refreshes their texts and its
        /// closing saves the binds.
        /// </summary>
        internal static UIMenu BuildKeyboardBinds(Transform canvas)
        {
            var menu = TitleScene.Menu<UIMenu>("KeyboardBindsMenu", canvas);
            TitleScene.Label("Title", menu.transform, new Vector2(0f, 340f), TitleScene.Table, "binds_title");
            TitleScene.Label("Hint", menu.transform, new Vector2(0f, 290f), TitleScene.Table, "binds_hint");

            var manager = new GameObject("InputBindManager").AddComponent<InputBindManager>();
            var kbContainer = new GameObject("KeyboardBinds").transform;
            var gamepadContainer = new GameObject("GamepadBinds").transform;
            kbContainer.SetParent(manager.transform, false);
            gamepadContainer.SetParent(manager.transform, false);

            MenuButton first = null;
            for (int i = 0; i < KeyboardBinds.Length; i++)
            {
                var (actionPath, row, entry) = KeyboardBinds[i];
                var button = TitleScene.Button<MenuButton>(row, menu.transform, new Vector2(0f, 220f - i * RowHeight), entry);
                var value = TitleScene.Label("Value", button.transform, new Vector2(420f, 0f), null, null);

                var rebind = new GameObject(row.Replace("BTN", "Bind")).AddComponent<RebindActionUI>();
                rebind.transform.SetParent(kbContainer, false);
                var reference = InputSetup.Reference(actionPath);
                Engine.SetField(rebind, "_action", reference);
                Engine.SetField(rebind, "_bindingId", KeyboardBinding(reference.action).ToString());
                Engine.SetField(rebind, "_bindingText", value);
                rebind.UpdateBindingDisplay();

                button.onClick.AddListener(rebind.StartInteractiveRebind);
                menu.onOpenAnimationBegan.AddListener(rebind.UpdateBindingDisplay);
                first ??= button;
            }
            var reset = TitleScene.Button<MenuButton>("ResetBTN", menu.transform, new Vector2(0f, 220f - KeyboardBinds.Length * RowHeight), "binds_reset");
            reset.onClick.AddListener(manager.ResetCustomBindsKB);
            var back = TitleScene.Button<MenuButton>("BackBTN", menu.transform, new Vector2(0f, 220f - (KeyboardBinds.Length + 1) * RowHeight), "menu_back");
            back.onClick.AddListener(menu.Close);
            menu.onCancelPressed.AddListener(menu.Close);
            menu.onClose.AddListener(menu.SaveBindsToDisk);

            UIHelpersPart.BuildDuplicateBindPopup(canvas, menu);
            Engine.SetField(manager, "kbBindContainer", kbContainer);
            Engine.SetField(manager, "gamepadBindContainer", gamepadContainer);
            Engine.SetField(menu, "defaultButton", first);
            return menu;
        }

        /// <summary>The id of the action's keyboard binding, as the scene file names it.</summary>
        internal static Guid KeyboardBinding(InputAction action)
        {
            foreach (InputBinding binding in action.bindings)
            {
                if (binding.path != null && binding.path.StartsWith("<Keyboard>/"))
                {
                    return binding.id;
                }
            }
            throw new InvalidOperationException("The controls bind no key to " + action.name);
        }

        /// <summary>
        /// The menu's title, a row of each (button name, label entry, value field): a button with its label, and the
        /// value's text to its right, set as the menu's field; then a Back button that, like cancel, closes the menu.
        /// </summary>
        internal static Dictionary<string, MenuButton> Rows(UIMenu menu, string title, (string name, string entry, string field)[] rows)
        {
            TitleScene.Label("Title", menu.transform, new Vector2(0f, 300f), TitleScene.Table, title);
            var buttons = new Dictionary<string, MenuButton>();
            for (int i = 0; i < rows.Length; i++)
            {
                var button = TitleScene.Button<MenuButton>(rows[i].name, menu.transform, new Vector2(-200f, 180f - i * RowHeight), rows[i].entry);
                var value = TitleScene.Label("Value", button.transform, new Vector2(420f, 0f), null, null);
                Engine.SetField(menu, rows[i].field, value);
                buttons[rows[i].name] = button;
            }
            var back = TitleScene.Button<MenuButton>("BackBTN", menu.transform, new Vector2(0f, 180f - rows.Length * RowHeight), "menu_back");
            back.onClick.AddListener(menu.Close);
            menu.onCancelPressed.AddListener(menu.Close);
            return buttons;
        }

        internal static void SetString(UIMenu menu, string field, string entry)
        {
            Engine.SetField(menu, field, new LocalizedString(TitleScene.Table, entry));
        }

        internal static MenuSlider Slider(string name, Transform parent, Vector2 position, string entry, Action<float> onChanged)
        {
            var rect = TitleScene.Rect(name, parent, position, new Vector2(400f, 48f));
            var slider = rect.gameObject.AddComponent<MenuSlider>();
            slider.minValue = 0f;
            slider.maxValue = 10f;
            slider.wholeNumbers = true;
            slider.visualSelection = parent.GetComponent<UIMenu>();
            TitleScene.Label("Label", rect, Vector2.zero, TitleScene.Table, entry);
            Engine.GetField<UltEvent<float>>(slider, "onVolumeValueChanged").AddPersistentCall(onChanged);
            return slider;
        }
    }
}
