/*
 * Runs a shop interaction. Awake collects every Tradeable under the shop transform, and each list
 * index is the id the buy and query methods take. Interacting optionally plays a start dialogue,
 * then slides the camera sideways, publishes this shop as Current and opens the trade menu through
 * EventCenter. Closing the menu clears Current, optionally plays an end dialogue while the camera
 * returns, and ends the interaction.
 */
using System;
using System.Collections.Generic;
using Zalvavia;
using UnityEngine;
using UnityEngine.Localization;

public class Shopkeeper : Interactable
{
  [SerializeField] private LocalizedString promptText;
  [SerializeField] private LocalizedString displayName;
  [SerializeField] private Transform shop;
  [SerializeField] private Dialogue startDialogue;
  [SerializeField] private Dialogue endDialogue;


  private readonly List<Tradeable> _inventory = new List<Tradeable>();

  private Tween<float> _camXTween;
  private bool         _shouldTweenCamX;
  /// <summary>
  /// Camera x offset applied while the trade menu is open.
  /// </summary>
  private const float  CamDistance = 80;

  /// <summary>
  /// Set only from Trade until the menu closes, so other code can reach the open shop.
  /// </summary>
  public static Shopkeeper Current;


  void Awake()
  {
    _inventory.Clear();
    _inventory.AddRange(shop.GetComponentsInChildren<Tradeable>());
  }

  public string DisplayName => displayName.GetLocalizedString();

  /// <summary>
  /// Both checks index _inventory, so an id out of range throws instead of returning false.
  /// </summary>
  public bool CanBuy(int id) => EnoughMoneyFor(id) && !IsSold(id);

  /// <summary>
  /// An equal amount is enough: 50 currency buys a 50-price item.
  /// </summary>
  public bool EnoughMoneyFor(int id) => PlayerProfile.Current.currency >= _inventory[id].Price;


  /// <summary>
  /// A rune counts as sold once collected anywhere, read from the artifact inventory. Any other
  /// kind counts as sold when its SavableState is 1, the value Buy writes.
  /// </summary>
  public bool IsSold(int id)
  {
    if (_inventory[id].Kind == RewardKind.Rune)
      return ArtifactInventory.GetArtifactByID(_inventory[id].ID).Collected;
    return _inventory[id].GetComponent<SavableState>().State == 1;
  }


  public List<Tradeable> Items => _inventory;

  public Tradeable GetTradeable(int id) => _inventory[id];

  /// <summary>
  /// Grants the reward first, then spends money and saves the sold state; an unrecognised kind
  /// throws before any money is spent.
  /// </summary>
  public bool Buy(int id)
  {
    if (!CanBuy(id)) return false;

    Tradeable tradeable = _inventory[id];

    switch (tradeable.Kind)
    {
      case RewardKind.Money: Debug.LogError("Cannot buy money!"); break;
      case RewardKind.Rune:
        CollectibleRune.CollectGlobal(tradeable.ID);
        break;
      case RewardKind.Skill:
        SkillTree.Learn(tradeable.name);
        break;
      case RewardKind.MaxHP:
        CollectibleMaxHP.CollectGlobal();
        break;
      case RewardKind.MaxMana:
        CollectibleMaxMana.CollectGlobal();
        break;
      case RewardKind.RuneSlot:
        CollectibleRuneSlot.CollectGlobal();
        break;
      case RewardKind.SkillPoint:
        CollectibleSkillPoint.CollectGlobal();
        break;
      default: throw new ArgumentOutOfRangeException();
    }
    Inventory.Spend(_inventory[id].Price);
    tradeable.GetComponent<SavableState>().SetAndSaveState(1);
    return true;
  }

  public override string PromptText => promptText.GetLocalizedString();

  public override void OnPlayerEntered() => EventCenter.Invoke(new InteractableInRangeEvent(this));

  public override void OnPlayerExited() => EventCenter.Invoke(new InteractableOutOfRangeEvent(this));

  protected override void OnInteracted()
  {
    // The start dialogue runs only when assigned and active in the hierarchy; otherwise the menu
    // opens at once and the camera jumps instantly.
    if (startDialogue && startDialogue.gameObject.activeInHierarchy)
    {
      // Stops any running tween so it cannot drag the camera away from the snapped x.
      if (_camXTween) _camXTween.Stop();
      cam.position = cam.position.WithX(GetInteractionCameraTargetPos().x);
      _shouldTweenCamX = true;
      startDialogue.StartDialogue();
      startDialogue.OnDialogueFinished.DynamicCalls += TradeAfterDialog;
      return;
    }
    _shouldTweenCamX = false;
    Trade();
  }

  private void TradeAfterDialog()
  {
    // Unsubscribes first so later interactions do not stack handlers, then waits 0.3 seconds
    // before opening the menu.
    startDialogue.OnDialogueFinished.DynamicCalls -= TradeAfterDialog;
    Invoke(nameof(Trade), 0.3f);
  }

  private void Trade()
  {
    // After dialogue, the camera eases over 0.8 seconds to the interaction x plus CamDistance.
    // Without dialogue, it moves by CamDistance at once from wherever it is.
    if (_shouldTweenCamX)
    {
      if (_camXTween) _camXTween.Stop();
      _camXTween = Tween.From(cam.position.x).To(GetInteractionCameraTargetPos().x + CamDistance).ForTime(0.8f).UnscaledTime()
                        .WithType(TweenType.EaseInOut);
      TweenUtility.TweenPositionX(cam, _camXTween);
    }
    else
      cam.transform.Translate(CamDistance, 0, 0);
    Current = this;
    EventCenter.Invoke(new MenuInteractionSubmitEvent<Shopkeeper>(this));
    // The listener is one-shot, so each menu opening pairs with exactly one close handler.
    EventCenter.AddListenerOnce<MenuInteractionCancelEvent<Shopkeeper>>(OnTradeMenuClosed);
  }

  private void OnTradeMenuClosed(MenuInteractionCancelEvent<Shopkeeper> e)
  {
    Current = null;
    // Here _shouldTweenCamX marks that the end dialogue is playing, and only then does the camera
    // ease back to the interaction x; otherwise the interaction ends with no camera move.
    if (endDialogue && endDialogue.gameObject.activeInHierarchy)
    {
      _shouldTweenCamX = true;
      endDialogue.StartDialogue();
      endDialogue.OnDialogueFinished.DynamicCalls += FinalizeAfterEndDialogue;
    }
    else
    {
      _shouldTweenCamX = false;
      EndInteraction();
    }
    if (_shouldTweenCamX)
    {
      if (_camXTween) _camXTween.Stop();
      _camXTween = Tween.From(cam.position.x).To(GetInteractionCameraTargetPos().x).ForTime(0.8f).UnscaledTime()
                        .WithType(TweenType.EaseInOut);
      TweenUtility.TweenPositionX(cam, _camXTween);
    }
  }

  protected override void OnInteractionEnded() => EventCenter.Invoke(new InteractionStoppedEvent<Shopkeeper>(this));

  private void FinalizeAfterEndDialogue()
  {
    endDialogue.OnDialogueFinished.DynamicCalls -= FinalizeAfterEndDialogue;
    EndInteraction();
  }
}
