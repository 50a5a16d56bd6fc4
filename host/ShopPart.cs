// The shop of the first level, built from code as the scene would hold it: the shopkeeper with its trigger, prompt,
// name, camera and stock (one Tradeable a kind the code sells, each with its price and its own SavableState ID), a
// money pickup beyond it, and the ShopMenu on the HUD with its item list, details, buy-confirm menu and sounds; then the
// altar and its gate further on (GatePart). The shop's words come from the "Shop" string table
// (src/Data/Strings/Shop.en.json).
using Cinemachine;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using Zalvavia.UI;
using AudioEffect = Audio.AudioEffect;

namespace Host
{
    public static class ShopPart
    {
        /// <summary>The string table of the shop's and the gate's words (src/Data/Strings/Shop.en.json).</summary>
        public const string Table = "Shop";

        public static readonly Vector2 ShopkeeperPosition = new Vector2(2650, 0);
        public static readonly Vector2 MoneyPosition = new Vector2(2800, 0);
        public const int MoneyAmount = 40;

        /// <summary>
        /// The stock in list order (Shopkeeper's ids are indices into it): object name (the Tradeable's ID; a rune's is
        /// the ID of one of the player's runes), kind, price. Skills are left out: ItemDatabase throws
        /// NotImplementedException for a Tradeable skill. The names, descriptions and icons come from the ItemDatabase
        /// entries and the runes that the level holds.
        /// </summary>
        public static readonly (string name, RewardKind kind, int price)[] Stock =
        {
            ("ShopLifeShard", RewardKind.MaxHP, 30),
            ("ShopManaShard", RewardKind.MaxMana, 40),
            ("ShopRuneSlot", RewardKind.RuneSlot, 60),
            ("ShopSkillPoint", RewardKind.SkillPoint, 50),
            ("MoreStun", RewardKind.Rune, 80),
        };

        /// <summary>The SavableState ID of the first Tradeable; the others follow it.</summary>
        public const int FirstSavableID = 2501;

        internal static LocalizedString Words(string entry) => new LocalizedString(Table, entry);

        public static void Build()
        {
            Transform hud = GameObject.Find("HUD").transform;
            BuildShopkeeper(ShopkeeperPosition);
            LevelScene.BuildPlacedMoney(MoneyPosition, MoneyAmount);
            BuildShopMenu(hud);
            GatePart.Build(hud);
        }

        internal static Shopkeeper BuildShopkeeper(Vector2 position)
        {
            var go = new GameObject("Shopkeeper");
            go.transform.position = position;
            var shopkeeper = go.AddComponent<Shopkeeper>();
            LevelScene.PlayerTrigger(go.transform, new Vector2(120, 40), shopkeeper.OnPlayerEntered, shopkeeper.OnPlayerExited);
            Engine.SetField(shopkeeper, "promptText", Words("shop_prompt"));
            Engine.SetField(shopkeeper, "displayName", Words("shop_name"));

            // The camera that frames the trade: it waits at priority 0 until the interaction raises it, and shows
            // where the interaction puts it, at about the height the level's camera keeps over the floor.
            var vcam = new GameObject("ShopCamera").AddComponent<CinemachineVirtualCamera>();
            vcam.transform.SetParent(go.transform, false);
            vcam.transform.localPosition = new Vector3(0, 40, 0);
            vcam.Priority = 0;
            vcam.Follow = vcam.transform;
            Engine.SetField(shopkeeper, "cam", vcam.transform);
            Engine.SetField(shopkeeper, "setCam", true);

            var shop = new GameObject("Shop").transform;
            shop.SetParent(go.transform, false);
            Engine.SetField(shopkeeper, "shop", shop);
            for (int i = 0; i < Stock.Length; i++)
            {
                var item = new GameObject(Stock[i].name);
                item.transform.SetParent(shop, false);
                var tradeable = item.AddComponent<Tradeable>();
                Engine.SetField(tradeable, "kind", Stock[i].kind);
                Engine.SetField(tradeable, "price", Stock[i].price);
                Engine.SetField(item.AddComponent<SavableState>(), "persistentID", FirstSavableID + i);
            }
            return shopkeeper;
        }

        /// <summary>
        /// The shop's menu (InteractionMenu hides itself in its Awake, so it is built active): the shop's name, the
        /// list of items, the selected item's details, and the buy-confirm menu whose Yes and No confirm or cancel the
        /// buy. Escape closes the shop.
        /// </summary>
        internal static ShopMenu BuildShopMenu(Transform hud)
        {
            var menu = LevelScene.HudMenu<ShopMenu>("ShopMenu", hud, new Vector2(400f, 220f));
            var root = (RectTransform)menu.transform;
            Engine.SetField(menu, "shopName", LevelScene.Graphic<TextMeshProUGUI>("ShopName", root, new Vector2(0f, 100f), new Vector2(200f, 16f)));

            var scrollView = LevelScene.Rect("ScrollView", root, new Vector2(-100f, 0f), new Vector2(180f, 160f));
            scrollView.gameObject.AddComponent<ScrollRect>();
            var content = LevelScene.Rect("Content", scrollView, Vector2.zero, new Vector2(180f, 160f));
            content.gameObject.AddComponent<VerticalLayoutGroup>().spacing = 4f;
            Engine.SetField(menu, "scrollView", scrollView.gameObject);
            Engine.SetField(menu, "itemsUIContainer", content);
            Engine.SetField(menu, "itemUIPrefab", ItemPrefab());

            var details = LevelScene.Rect("Details", root, new Vector2(100f, 0f), new Vector2(180f, 160f));
            Engine.SetField(menu, "itemCanvasGroup", details.gameObject.AddComponent<CanvasGroup>());
            Engine.SetField(menu, "itemIcon", LevelScene.Graphic<Image>("Icon", details, new Vector2(0f, 50f), new Vector2(32f, 32f)));
            Engine.SetField(menu, "itemSlotIcon", LevelScene.Graphic<Image>("Slot", details, new Vector2(0f, 50f), new Vector2(40f, 40f)));
            Engine.SetField(menu, "itemDescription", LevelScene.Graphic<TextMeshProUGUI>("Description", details, new Vector2(0f, 0f), new Vector2(160f, 60f)));
            Engine.SetField(menu, "priceField", LevelScene.Graphic<TextMeshProUGUI>("Price", details, new Vector2(10f, -60f), new Vector2(60f, 16f)));
            Engine.SetField(menu, "currencyIcon", LevelScene.Graphic<Image>("CurrencyIcon", details, new Vector2(-30f, -60f), new Vector2(10f, 10f)));

            Engine.SetField(menu, "buyString", Words("shop_buy"));
            Engine.SetField(menu, "sanctiteString", Words("shop_currency"));
            Engine.SetField(menu, "cantBuySound", LevelScene.Child<AudioEffect>(root, "CantBuySound"));
            Engine.SetField(menu, "boughtSound", LevelScene.Child<AudioEffect>(root, "BoughtSound"));
            BuildBuyConfirmMenu(menu, root);
            menu.onCancelPressed.AddListener(menu.Close);
            return menu;
        }

        /// <summary>The buy-confirm menu: the question with the item and its price, Yes (selected first) and No.</summary>
        internal static void BuildBuyConfirmMenu(ShopMenu shop, Transform parent)
        {
            var confirm = TitleScene.Menu<UIMenu>("BuyConfirmMenu", parent);
            Engine.SetField(shop, "itemBuyConfirmMenu", confirm);
            Engine.SetField(shop, "itemBuyConfirmText", LevelScene.Graphic<TextMeshProUGUI>("Question", confirm.transform, new Vector2(0f, 40f), new Vector2(200f, 60f)));
            var yes = ConfirmButton("YesBTN", confirm.transform, new Vector2(0f, -20f), "shop_yes");
            var no = ConfirmButton("NoBTN", confirm.transform, new Vector2(0f, -50f), "shop_no");
            Engine.SetField(shop, "confirmMenuButtonToSelect", yes);
            yes.onClick.AddListener(shop.OnBuyConfirm);
            no.onClick.AddListener(shop.OnBuyCancel);
            confirm.onCancelPressed.AddListener(shop.OnBuyCancel);
        }

        internal static MenuButton ConfirmButton(string name, Transform parent, Vector2 position, string entry)
        {
            var button = TitleScene.Button<MenuButton>(name, parent, position, null);
            TitleScene.Localize(button.gameObject, Engine.GetField<TMP_Text>(button, "_tmpTextComponent"), Table, entry);
            return button;
        }

        /// <summary>
        /// The prefab of one row of the list: the item's name (the button's label), its icon, the sold mark, the money
        /// cost (its amount and coin) and the skill point cost, which shop items never have.
        /// </summary>
        internal static ItemUI ItemPrefab()
        {
            var rect = LevelScene.Rect("ShopItem", null, Vector2.zero, new Vector2(170f, 16f));
            var image = rect.gameObject.AddComponent<Image>();
            var item = rect.gameObject.AddComponent<ItemUI>();
            item.targetGraphic = image;
            var label = LevelScene.Graphic<TextMeshProUGUI>("Name", rect, new Vector2(10f, 0f), new Vector2(110f, 16f));
            Engine.SetField(item, "_imageComponent", image);
            Engine.SetField(item, "_tmpTextComponent", label);
            Engine.SetField(item, "nameField", label);
            Engine.SetField(item, "imageField", LevelScene.Graphic<Image>("Icon", rect, new Vector2(-75f, 0f), new Vector2(14f, 14f)));
            var sold = LevelScene.Graphic<Image>("Sold", rect, new Vector2(-75f, 0f), new Vector2(14f, 14f));
            sold.enabled = false;
            Engine.SetField(item, "collectedIndicator", sold);

            var money = LevelScene.Rect("MoneyCost", rect, new Vector2(65f, 0f), new Vector2(40f, 16f));
            Engine.SetField(item, "moneyCostRoot", money.gameObject);
            Engine.SetField(item, "moneyCostField", LevelScene.Graphic<TextMeshProUGUI>("Amount", money, new Vector2(6f, 0f), new Vector2(28f, 16f)));
            LevelScene.Graphic<Image>("Coin", money, new Vector2(-14f, 0f), new Vector2(8f, 8f));
            var skillPoints = LevelScene.Rect("SkillPointsCost", rect, new Vector2(65f, 0f), new Vector2(40f, 16f));
            skillPoints.gameObject.SetActive(false);
            Engine.SetField(item, "skillPointsCostRoot", skillPoints.gameObject);
            Engine.SetField(item, "skillPointsCostField", LevelScene.Graphic<TextMeshProUGUI>("Amount", skillPoints, Vector2.zero, new Vector2(28f, 16f)));
            Engine.MakePrefab(rect.gameObject);
            return item;
        }
    }
}
