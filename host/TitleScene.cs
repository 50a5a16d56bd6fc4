// The title scene, built from code as its scene file would be: the camera, the EventSystem with its UI module, the
// InputProvider, PlayerPreferences with its assets, FirstLaunchManager, and on the main canvas the selection
// indicators, the main menu (Start / Options / Quit), the save slot menu with its slot prefab and delete prompt, and
// the options menus. Menus open one another through their buttons' onClick and their onCancelPressed events, wired
// as the scene file wires them; FirstLaunchManager's onNonFirstLaunch starts the input and opens the main menu.
using System;
using StandIn;
using TMPro;
using UltEvents;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.UI;
using Zalvavia.Input;
using Zalvavia.UI;

namespace Host
{
    public static class TitleScene
    {
        /// <summary>The string table of the menus' words (src/Data/Strings/UI.*.json).</summary>
        public const string Table = "UI";

        public static void Build()
        {
            StringTables.Load();

            new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            InputSetup.BuildEventSystem();
            InputSetup.BuildInputProvider();
            BuildPlayerPreferences();

            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasUtility));
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920f, 1080f);
            BuildSelectionUI(canvas.transform);
            BuildFPSCounter(canvas.transform);

            var mainMenu = Menu<UIMenu>("MainMenu", canvas.transform);
            Engine.SetField(mainMenu, "hideWhenNotHandlingInput", true);
            var saveSlotMenu = BuildSaveSlotMenu(canvas.transform);
            var optionsMenu = OptionsMenus.Build(canvas.transform);

            var start = Button<MenuButton>("StartBTN", mainMenu.transform, new Vector2(0f, 60f), "menu_start");
            var options = Button<MenuButton>("OptionsBTN", mainMenu.transform, new Vector2(0f, 0f), "menu_options");
            var quit = Button<MenuButton>("QuitBTN", mainMenu.transform, new Vector2(0f, -60f), "menu_quit");
            start.onClick.AddListener(saveSlotMenu.Open);
            options.onClick.AddListener(optionsMenu.Open);
            quit.onClick.AddListener(mainMenu.ExitGame);
            Engine.SetField(mainMenu, "defaultButton", start);
            TitleExtras.Build(canvas.transform, mainMenu);

            var firstLaunch = new GameObject("FirstLaunchManager").AddComponent<FirstLaunchManager>();
            var onNonFirstLaunch = Engine.GetField<UltEvent>(firstLaunch, "onNonFirstLaunch");
            onNonFirstLaunch.AddPersistentCall((Action)InputProvider.Init);
            onNonFirstLaunch.AddPersistentCall((Action)mainMenu.Open);
            Engine.GetField<UltEvent>(firstLaunch, "onCredits").AddPersistentCall((Action)InputProvider.Init);
            Engine.GetField<UltEvent>(firstLaunch, "onCredits").AddPersistentCall((Action)mainMenu.Open);
        }

        /// <summary>The FPS counter text that PlayerPreferences turns on and off (hidden unless the option is on).</summary>
        public static void BuildFPSCounter(Transform canvas)
        {
            var fps = Rect("FPSCounter", canvas, new Vector2(-900f, 500f), new Vector2(200f, 40f));
            fps.gameObject.AddComponent<Text>();
            fps.gameObject.AddComponent<FPSCounter>();
        }

        /// <summary>PlayerPreferences with its audio group and font assets; its Awake loads or creates the prefs file.</summary>
        public static void BuildPlayerPreferences()
        {
            var preferences = new GameObject("PlayerPreferences").AddComponent<PlayerPreferences>();
            foreach (string field in new[] { "soundAsset", "musicAsset", "ambienceAsset", "uiAsset" })
            {
                var group = ScriptableObject.CreateInstance<AudioGroup>();
                group.name = field.Replace("Asset", string.Empty);
                Engine.SetField(preferences, field, group);
            }
            foreach (string field in new[] { "baseFont", "jaFallback", "cnFallback" })
            {
                var font = ScriptableObject.CreateInstance<TMP_FontAsset>();
                font.name = field;
                Engine.SetField(preferences, field, font);
            }
        }

        internal static void BuildSelectionUI(Transform canvas)
        {
            var selection = new GameObject("SelectionUI", typeof(RectTransform)).AddComponent<SelectionUI>();
            selection.transform.SetParent(canvas, false);

            var marker = Rect("Marker", selection.transform, Vector2.zero, new Vector2(24f, 24f)).gameObject.AddComponent<SelectionUIMarker>();
            Engine.SetField(marker, "particles", new GameObject("Particles").AddComponent<ParticleSystem>());
            Engine.SetField(marker, "changeFX", new GameObject("ChangeFX").AddComponent<ParticleSystem>());
            Engine.GetField<ParticleSystem>(marker, "particles").transform.SetParent(marker.transform, false);
            Engine.GetField<ParticleSystem>(marker, "changeFX").transform.SetParent(marker.transform, false);
            var itemFrame = Rect("ItemFrame", selection.transform, Vector2.zero, new Vector2(96f, 96f)).gameObject.AddComponent<SelectionUIItemFrame>();
            var downArrow = Rect("DownArrow", selection.transform, Vector2.zero, new Vector2(24f, 24f)).gameObject.AddComponent<SelectionUIDownArrow>();
            marker.gameObject.SetActive(false);
            downArrow.gameObject.SetActive(false);

            Engine.SetField(selection, "marker", marker);
            Engine.SetField(selection, "itemFrame", itemFrame);
            Engine.SetField(selection, "downArrow", downArrow);
        }

        internal static SaveSlotMenu BuildSaveSlotMenu(Transform canvas)
        {
            var menu = Menu<SaveSlotMenu>("SaveSlotMenu", canvas);
            Engine.SetField(menu, "hideWhenNotHandlingInput", false);
            Label("Title", menu.transform, new Vector2(0f, 300f), Table, "saves_title");

            var container = Rect("Slots", menu.transform, new Vector2(-300f, 0f), new Vector2(600f, 600f));
            // The header, then the slots one under another.
            container.gameObject.AddComponent<VerticalLayoutGroup>().spacing = 40f;
            Label("Header", container, new Vector2(0f, 260f), Table, "saves_header");
            var info = Label("Info", menu.transform, new Vector2(400f, 0f), null, null);

            var prompt = Menu<UIMenu>("DeletePrompt", canvas);
            Label("Question", prompt.transform, new Vector2(0f, 60f), Table, "saves_delete_question");
            var yes = Button<MenuButton>("YesBTN", prompt.transform, new Vector2(-100f, 0f), "saves_delete_yes");
            var no = Button<MenuButton>("NoBTN", prompt.transform, new Vector2(100f, 0f), "saves_delete_no");
            yes.onClick.AddListener(menu.ConfirmDelete);
            no.onClick.AddListener(prompt.Close);
            prompt.onCancelPressed.AddListener(prompt.Close);
            // However the prompt closes, the selection goes back to the slot it was asked for.
            prompt.onClose.AddListener(menu.CancelDelete);
            Engine.SetField(prompt, "defaultButton", no);
            // The keys stay on the prompt: Yes and No lead only to each other.
            yes.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnRight = no };
            no.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnLeft = yes };

            Engine.SetField(menu, "deletePrompt", prompt);
            Engine.SetField(menu, "slotPrefab", BuildSlotPrefab());
            Engine.SetField(menu, "slotContainer", container);
            Engine.SetField(menu, "infoField", info);
            Engine.SetField(menu, "completionStr", new LocalizedString(Table, "saves_completion"));
            Engine.SetField(menu, "sanctiteStr", new LocalizedString(Table, "saves_sanctite"));
            Engine.SetField(menu, "checkpointsStr", new LocalizedString(Table, "saves_checkpoints"));
            Engine.SetField(menu, "skillsStr", new LocalizedString(Table, "saves_skills"));
            Engine.SetField(menu, "runesStr", new LocalizedString(Table, "saves_runes"));
            Engine.SetField(menu, "lifeShardsStr", new LocalizedString(Table, "saves_life_shards"));
            Engine.SetField(menu, "manaShardsStr", new LocalizedString(Table, "saves_mana_shards"));
            Engine.SetField(menu, "emptySlotStr", new LocalizedString(Table, "saves_empty"));
            Engine.SetField(menu, "selectToStartStr", new LocalizedString(Table, "saves_select_to_start"));
            menu.onCancelPressed.AddListener(menu.Close);
            return menu;
        }

        /// <summary>The save slot prefab: a SaveSlotView with its label, and its delete button to its right.</summary>
        internal static SaveSlotView BuildSlotPrefab()
        {
            var slot = Button<SaveSlotView>("SaveSlot", null, Vector2.zero, null);
            var delete = Button<MenuButton>("DeleteBTN", slot.transform, new Vector2(260f, 0f), null);
            delete.GetComponentInChildren<TMP_Text>().text = "X";
            Engine.SetField(slot, "deleteButton", delete);
            Engine.MakePrefab(slot.gameObject);
            return slot;
        }

        /// <summary>A menu: inactive until opened, with its CanvasGroup.</summary>
        internal static T Menu<T>(string name, Transform canvas) where T : UIMenu
        {
            var rect = Rect(name, canvas, Vector2.zero, new Vector2(1920f, 1080f));
            rect.gameObject.SetActive(false);
            var canvasGroup = rect.gameObject.AddComponent<CanvasGroup>();
            var menu = rect.gameObject.AddComponent<T>();
            Engine.SetField(menu, "canvasGroup", canvasGroup);
            Engine.SetField(menu, "selectionType", SelectionUI.IndicatorType.Marker);
            return menu;
        }

        /// <summary>
        /// A menu button with its label; a string table entry drives the label through a LocalizeStringEvent on the
        /// button (MenuButton.SetTextIfAvailable turns it off when it writes the label itself).
        /// </summary>
        internal static T Button<T>(string name, Transform parent, Vector2 position, string entry) where T : MenuButton
        {
            var rect = Rect(name, parent, position, new Vector2(400f, 48f));
            var image = rect.gameObject.AddComponent<Image>();
            var button = rect.gameObject.AddComponent<T>();
            button.targetGraphic = image;
            var label = Label("Label", rect, Vector2.zero, null, null);
            Engine.SetField(button, "_imageComponent", image);
            Engine.SetField(button, "_tmpTextComponent", label);
            if (entry != null)
            {
                Localize(rect.gameObject, label, Table, entry);
            }
            return button;
        }

        /// <summary>A text; with a table and an entry, a LocalizeStringEvent beside it sets it.</summary>
        internal static TMP_Text Label(string name, Transform parent, Vector2 position, string table, string entry)
        {
            var rect = Rect(name, parent, position, new Vector2(400f, 48f));
            var text = rect.gameObject.AddComponent<TextMeshProUGUI>();
            if (entry != null)
            {
                Localize(rect.gameObject, text, table, entry);
            }
            return text;
        }

        internal static RectTransform Rect(string name, Transform parent, Vector2 position, Vector2 size)
        {
            var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
            if (parent != null)
            {
                rect.SetParent(parent, false);
            }
            rect.sizeDelta = size;
            rect.anchoredPosition = position;
            return rect;
        }

        internal static void Localize(GameObject holder, TMP_Text text, string table, string entry)
        {
            var localize = holder.AddComponent<LocalizeStringEvent>();
            Engine.SetField(localize, "_stringReference", new LocalizedString(table, entry));
            localize.OnUpdateString.AddListener(value => text.text = value);
        }
    }
}
