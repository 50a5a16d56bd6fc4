/*
 * Fills a shop list with one ItemUI per Shopkeeper.Current item, marking each as sold, affordable
 * or too expensive. Each button's sibling index doubles as its item index for Shopkeeper calls,
 * which holds because the list is rebuilt in item order. Submitting an item it can buy opens a
 * confirm menu and remembers the button. OnBuyConfirm and OnBuyCancel then use that button, and
 * selecting a button fills in the icon, description and price panel.
 */
using System.Collections.Generic;
using System.Linq;
using Zalvavia.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.Serialization;
using UnityEngine.UI;
using AudioEffect = Audio.AudioEffect;

public class ShopMenu : InteractionMenu<Shopkeeper>
{
    [SerializeField]
    private CanvasGroup itemCanvasGroup;

    [SerializeField]
    private LocalizedString buyString;
    [SerializeField]
    private LocalizedString sanctiteString;

    [SerializeField]
    private TMP_Text shopName = default;

    [SerializeField]
    private TMP_Text priceField = default;

    [SerializeField]
    private TMP_Text itemBuyConfirmText = default;

    [SerializeField]
    private Image currencyIcon = default;
    
    [SerializeField]
    private Image itemIcon = default;

    [SerializeField]
    private Image itemSlotIcon = default;

    [SerializeField]
    private UIMenu itemBuyConfirmMenu = default;

    [SerializeField]
    private MenuButton confirmMenuButtonToSelect = default;

    [SerializeField]
    private AudioEffect cantBuySound = default;

    [SerializeField]
    private AudioEffect boughtSound;
    
    [SerializeField]
    private TMP_Text itemDescription = default;

    [FormerlySerializedAs("buttonPrefab")]
    [SerializeField]
    private ItemUI itemUIPrefab;

    [SerializeField]
    private Transform itemsUIContainer;

    [SerializeField]
    private GameObject scrollView;

    private readonly List<ItemUI> _itemButtons = new List<ItemUI>();
    private int _itemSelected;

    /// <summary>
    /// The tint is light red, used for the price of an item the player cannot afford.
    /// </summary>
    private Color cannotBuyColor = new Color(1,0.4f,0.4f);

    public override void Open()
    {
        base.Open();
        foreach (var child in itemsUIContainer.GetAllDirectChildren())
        {
            Destroy(child.gameObject);
        }

        // Destroy takes effect only at the end of the frame, so the old children are detached now;
        // otherwise the new buttons' sibling indices would start after them and no longer match
        // item indices.
        itemsUIContainer.DetachChildren();

        scrollView.SetActive(true);
        _itemButtons.Clear();

        foreach (var trade in Shopkeeper.Current.Items)
        {
            var itemData = new ItemUIData(trade);
            var newItemUI = Instantiate(itemUIPrefab, itemsUIContainer);
            newItemUI.Init(itemData);
            
            _itemButtons.Add(newItemUI);
        }

        UpdateItemStatuses();
        // This requires at least one item: with an empty Items list, _itemButtons[0] throws
        // ArgumentOutOfRangeException.
        _itemButtons[0].Select();

        shopName.text = Shopkeeper.Current.DisplayName;

        // The bottom-left controls display is blocked while the shop is open and allowed again in
        // Close.
        IngameControlsDisplay.CanBotLeftBeShown = false;
    }

    private void UpdateItemStatuses()
    {
        for (int i = 0; i < _itemButtons.Count; i++)
        {
            var isSold = Shopkeeper.Current.IsSold(i);
            _itemButtons[i].UpdateCollectedStatus(isSold);
            // Sold items hide their cost; an unsold item shows it in white when affordable and in
            // cannotBuyColor when not.
            _itemButtons[i].SetMoneyCostShown(!isSold, Shopkeeper.Current.EnoughMoneyFor(i) ? Color.white : cannotBuyColor);
        }
    }

    public override void Close()
    {
        EventSystem.current.SetSelectedGameObject(null);
        base.Close();
        IngameControlsDisplay.CanBotLeftBeShown = true;
    }

    protected override void OnButtonSubmit(MenuButton target)
    {
        // This is a direct cast, so a button that is not an ItemUI throws here; the check below
        // catches only a null or destroyed button.
        var opt = (ItemUI)target;
        if (!opt)
        {
            return;
        }

        var itemIndex = target.transform.GetSiblingIndex();
        if (Shopkeeper.Current.CanBuy(itemIndex))
        {
            scrollView.SetActive(false);
            itemCanvasGroup.alpha = 0f;
            // Stored as an index into the list, matched by button, so confirm and cancel can find
            // the same button again.
            _itemSelected = _itemButtons.IndexOf(opt);
            // The confirm text is the localized buy prompt, the item name and then the price in a
            // rich-text colour followed by the localized currency word, separated by blank lines.
            itemBuyConfirmText.text = buyString.GetLocalizedString()+ "\n\n" +  opt.Data.DisplayName + "\n\n <color=#CCAED3>" + opt.Data.Price + "</color> "+ sanctiteString.GetLocalizedString()+"";
            itemBuyConfirmMenu.Open();
            confirmMenuButtonToSelect.Select();
        }
        else
        {
            cantBuySound.Play();
        }
    }

    public void OnBuyConfirm()
    {
        var itemIndex = _itemButtons[_itemSelected].transform.GetSiblingIndex();

        // When Buy fails, nothing changes and the confirm menu stays open.
        if (Shopkeeper.Current.Buy(itemIndex))
        {
            itemBuyConfirmMenu.Close();
            scrollView.SetActive(true);
            itemCanvasGroup.alpha = 1f;
            _itemButtons[_itemSelected].UpdateCollectedStatus(Shopkeeper.Current.IsSold(itemIndex));
            _itemButtons[_itemSelected].Select();
            // Every item is refreshed, not just the bought one, because spending money can make
            // other items unaffordable.
            UpdateItemStatuses();

            itemDescription.text = _itemButtons[_itemSelected].Data.Description;
            _itemButtons[_itemSelected].UpdateView();
            boughtSound.Play();
        }
    }

    public void OnBuyCancel()
    {
        itemBuyConfirmMenu.Close();
        itemCanvasGroup.alpha = 1f;
        scrollView.SetActive(true);
        _itemButtons[_itemSelected].Select();
    }

    public override void OnButtonSelect(MenuButton target)
    {
        var opt = (ItemUI)target;
        if (!opt)
        {
            return;
        }

        var itemIndex = target.transform.GetSiblingIndex();
        itemIcon.enabled = true;
        itemIcon.sprite = opt.Data.Icon;
        itemIcon.SetNativeSize();

        var isSold = Shopkeeper.Current.IsSold(itemIndex);

        itemDescription.text = opt.Data.Description;
        if (opt.Data.Kind == RewardKind.Rune)
        {
            // Only rune items get a cooldown line, looked up by ID; with a cooldown of 5, the text
            // gains a blank line, the cooldown label, ": 5", the short seconds label and a period.
            float cooldown = ArtifactInventory.GetArtifactByID(opt.Data.ID).Cooldown;
            if (cooldown > 0)
            {
                itemDescription.text += string.Format("\n\n{0}: {1}{2}.", StringDictionary.Cooldown, cooldown, StringDictionary.SecondsShort);
            }
        }
            
        itemDescription.color = isSold ? Color.gray : Color.white;
        itemDescription.SetNativeSize();
        itemIcon.color = isSold ? Color.gray : Color.white;

        if(itemSlotIcon)
        {
            itemSlotIcon.color = isSold ? Color.gray : Color.white;
        }

        var priceString = opt.Data.Price.ToString();
        opt.SetMoneyCostShown(!isSold, Shopkeeper.Current.EnoughMoneyFor(itemIndex) ? Color.white : cannotBuyColor);
        // Rich-text colour wraps only an unaffordable unsold price; sold prices stay plain and are
        // greyed by the colour below.
        priceField.text = isSold || Shopkeeper.Current.EnoughMoneyFor(itemIndex) ? priceString : $"<color={cannotBuyColor.ToHex()}>{priceString}</color>";
        if (isSold)
        {
            priceField.color = Color.gray;
            currencyIcon.color = Color.gray;
        }
        else
        {
            priceField.color = Color.white;
            currencyIcon.color = Color.white;
        }
    }
}
