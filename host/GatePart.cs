// The altar and its gate in the first level, built from code as the scene would hold them: two emblems to pick up
// (CollectibleMisc, each raising its world flag), the altar that takes them (ItemSubmitInteractable, with its prompt
// and the two flags) and opens the gate beyond it when they are handed in, and the SubmitItemMenu on the HUD that shows
// the emblems held and offers to place them only when both are; the emblems' entries in the level's ItemDatabase, which
// the collected-item popup shows. The gate opened is saved (a SavableState on the altar), and an emblem picked up stays
// gone (a SavableState on its flag). The calls that take an argument (save state 1, deactivate) are added as dynamic
// calls, since the UltEvents stand-in's persistent calls carry no arguments. Words from the "Shop" table.
using System.Collections.Generic;
using StandIn;
using UltEvents;
using UnityEngine;
using Zalvavia.UI;

namespace Host
{
    public static class GatePart
    {
        public const string SunFlag = "sun_emblem", MoonFlag = "moon_emblem";

        /// <summary>The world flag the altar's SavableState raises once the gate is opened.</summary>
        public const string GateOpenFlag = "altar_gate_open";

        public static readonly Vector2 SunEmblemPosition = new Vector2(2900, 0);
        public static readonly Vector2 AltarPosition = new Vector2(3000, 0);
        public static readonly Vector2 MoonEmblemPosition = new Vector2(3080, 0);
        public static readonly Vector2 GatePosition = new Vector2(3160, 0);

        /// <summary>The gate is taller than a jump clears.</summary>
        public static readonly Vector2 GateSize = new Vector2(20, 120);

        public static void Build(Transform hud)
        {
            var items = Engine.GetField<List<ItemData>>(Object.FindObjectOfType<ItemDatabase>(), "items");
            items.Add(new ItemData(RewardKind.Misc, SunFlag, ShopPart.Words("item_sun_emblem"), ShopPart.Words("item_sun_emblem_description"), null));
            items.Add(new ItemData(RewardKind.Misc, MoonFlag, ShopPart.Words("item_moon_emblem"), ShopPart.Words("item_moon_emblem_description"), null));
            BuildEmblem(SunEmblemPosition, SunFlag);
            BuildEmblem(MoonEmblemPosition, MoonFlag);
            BuildAltar(AltarPosition, BuildGate(GatePosition));
            BuildSubmitItemMenu(hud);
        }

        /// <summary>
        /// An emblem: walking over it collects it and it goes; its SavableState, on the same world flag, takes it
        /// away on load once it is held.
        /// </summary>
        internal static void BuildEmblem(Vector2 position, string flag)
        {
            var go = new GameObject("MiscCollect_" + flag);
            go.transform.position = position;
            var savable = go.AddComponent<SavableState>();
            Engine.SetField(savable, "useProfileStringID", true);
            Engine.SetField(savable, "stringID", flag);
            Engine.GetField<UltEvent>(savable, "onLoaded1").DynamicCalls += () => go.SetActive(false);
            var collectible = go.AddComponent<CollectibleMisc>();
            Engine.SetField(collectible, "worldFlag", flag);
            var trigger = LevelScene.PlayerTrigger(go.transform, new Vector2(20, 20), null, null);
            trigger.onFirstEnter.AddPersistentCall((System.Action)collectible.Collect);
            trigger.onFirstEnter.DynamicCalls += _ => go.SetActive(false);
        }

        /// <summary>The gate: a closed wall of the Default layer, as the level's walls, with its sprite.</summary>
        internal static Gate BuildGate(Vector2 position)
        {
            var go = new GameObject("Gate") { layer = LevelScene.Layer("Default") };
            go.transform.position = position;
            var box = go.AddComponent<BoxCollider2D>();
            box.size = GateSize;
            box.offset = new Vector2(0, GateSize.y / 2);
            go.AddComponent<SpriteRenderer>();
            var gate = go.AddComponent<Gate>();
            Engine.SetField(gate, "startClosed", true);
            return gate;
        }

        /// <summary>
        /// The altar: handing in the emblems toggles the gate open and saves it so; on load, the saved state takes
        /// the gate away.
        /// </summary>
        internal static ItemSubmitInteractable BuildAltar(Vector2 position, Gate gate)
        {
            var go = new GameObject("ItemSubmitAltar");
            go.transform.position = position;
            var savable = go.AddComponent<SavableState>();
            Engine.SetField(savable, "useProfileStringID", true);
            Engine.SetField(savable, "stringID", GateOpenFlag);
            Engine.GetField<UltEvent>(savable, "onLoaded1").DynamicCalls += () => gate.gameObject.SetActive(false);

            var altar = go.AddComponent<ItemSubmitInteractable>();
            LevelScene.PlayerTrigger(go.transform, new Vector2(80, 40), altar.OnPlayerEntered, altar.OnPlayerExited);
            Engine.SetField(altar, "setCam", false);
            Engine.SetField(altar, "promptText", ShopPart.Words("submit_prompt"));
            Engine.SetField(altar, "itemADisplayName", ShopPart.Words("item_sun_emblem"));
            Engine.SetField(altar, "itemBDisplayName", ShopPart.Words("item_moon_emblem"));
            Engine.SetField(altar, "itemAWorldFlag", SunFlag);
            Engine.SetField(altar, "itemBWorldFlag", MoonFlag);
            var submitted = Engine.GetField<UltEvent>(altar, "onItemSubmitted");
            submitted.AddPersistentCall((System.Action)gate.Toggle);
            submitted.DynamicCalls += () => savable.SetAndSaveState(1);
            return altar;
        }

        /// <summary>
        /// The altar's menu (InteractionMenu hides itself in its Awake, so it is built active): its title, one line an
        /// emblem shown while it is held, and the button that places them. Escape closes it.
        /// </summary>
        internal static SubmitItemMenu BuildSubmitItemMenu(Transform hud)
        {
            var root = LevelScene.Rect("SubmitItemMenu", hud, Vector2.zero, new Vector2(200f, 120f));
            var menu = root.gameObject.AddComponent<SubmitItemMenu>();
            Engine.SetField(menu, "canvasGroup", root.gameObject.AddComponent<CanvasGroup>());
            TitleScene.Label("Title", root, new Vector2(0f, 50f), ShopPart.Table, "submit_title");
            Engine.SetField(menu, "conditionalObjectA", TitleScene.Label("ItemA", root, new Vector2(0f, 20f), ShopPart.Table, "item_sun_emblem").gameObject);
            Engine.SetField(menu, "conditionalObjectB", TitleScene.Label("ItemB", root, new Vector2(0f, 0f), ShopPart.Table, "item_moon_emblem").gameObject);
            Engine.SetField(menu, "button", ShopPart.ConfirmButton("SubmitBTN", root, new Vector2(0f, -40f), "submit_button"));
            menu.onCancelPressed.AddListener(menu.Close);
            return menu;
        }
    }
}
