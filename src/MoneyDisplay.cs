/*
 * Shows the player's money with an icon, fading in whenever Inventory changes and fading out after
 * a quiet period. OnChange measures the difference from _amountBeforeAdded and, when it is not
 * zero, slides in a signed amount while the main text keeps the old total. Update folds that
 * amount into the total two seconds after the last change. Shop and trial menu events set
 * _shouldStayOpen, which keeps the display up until the matching cancel event.
 */
using Zalvavia;
using UnityEngine;

public class MoneyDisplay : AnimatedGraphicDisplay
{
    [SerializeField]
    private AnimatedGraphicDisplay icon;
    [SerializeField]
    private bool newlyAddedFromBottom;
    [SerializeField]
    private AnimatedGraphicDisplay newlyAddedAmountField;
    private float _timeLastChanged;
    private const float _showDuration = 5f;
    private bool _shouldStayOpen;
    private int _amountBeforeAdded;
    private int _newlyAddedAmount;
    private bool _showingNewlyAdded;
    private Tween<float> _newlyAddedPosTween;
    private Vector3 _newlyAddedStartingPos;
    protected override void Start()
    {
        base.Start();
        if (newlyAddedAmountField)
        {
            _newlyAddedStartingPos = newlyAddedAmountField.transform.localPosition;
        }
        // A time far in the past makes both of Update's age checks count as expired from the
        // start.
        _timeLastChanged = -100f;
        // Baseline for the signed difference; it moves only when Update folds a shown difference
        // into the total.
        _amountBeforeAdded = Inventory.Amount;
        Inventory.HasChanged += OnChange;
        EventCenter.AddListener<MenuInteractionSubmitEvent<Shopkeeper>>(OnShopkeeperInteracted);
        EventCenter.AddListener<MenuInteractionCancelEvent<Shopkeeper>>(OnShopkeeperStoppedInteraction);
        EventCenter.AddListener<MenuInteractionSubmitEvent<TrialGroup>>(OnTrialGroupInteracted);
        EventCenter.AddListener<MenuInteractionCancelEvent<TrialGroup>>(OnTrialGroupStoppedInteraction);
        SetText(0, Inventory.Amount.ToString());
        Hide(0f, 0f);
        icon.Hide(0f, 0f);
    }
    private void OnTrialGroupInteracted(MenuInteractionSubmitEvent<TrialGroup> e)
    {
        _shouldStayOpen = true;
        // Opening a menu while hidden reuses OnChange to show the display; with no pending
        // difference it just refreshes the total.
        if (!Showing)
        {
            OnChange();
        }
    }
    private void OnTrialGroupStoppedInteraction(MenuInteractionCancelEvent<TrialGroup> e)
    {
        _shouldStayOpen = false;
    }
    private void OnShopkeeperInteracted(MenuInteractionSubmitEvent<Shopkeeper> e)
    {
        _shouldStayOpen = true;
        if (!Showing)
        {
            OnChange();
        }
    }
    private void OnShopkeeperStoppedInteraction(MenuInteractionCancelEvent<Shopkeeper> e)
    {
        _shouldStayOpen = false;
        // Moving the last change 10 seconds back puts it past the 5 second show time, so the next
        // Update hides the display at once instead of waiting.
        _timeLastChanged -= 10f;
    }
    private void OnChange()
    {
        // Example: 100 before and 125 now gives 25, shown as "+25" while the main text still reads
        // 100; a further +10 before the fold shows "+35", since the baseline has not moved.
        _newlyAddedAmount = Inventory.Amount - _amountBeforeAdded;
        _timeLastChanged = Time.time;
        Show(0.2f);
        icon.Show(0.2f);
        if (_newlyAddedAmount == 0)
        {
            SetText(0, Inventory.Amount.ToString());
            return;
        }
        _showingNewlyAdded = true;
        if (_newlyAddedPosTween)
        {
            _newlyAddedPosTween.Stop();
        }
        if (newlyAddedAmountField)
        {
            // With newlyAddedFromBottom the amount starts 5 units below its resting spot and rises
            // into place; otherwise it drops in from 5 above.
            _newlyAddedPosTween = Tween<float>.From(_newlyAddedStartingPos.y + (newlyAddedFromBottom ? (-5) : 5)).To(_newlyAddedStartingPos.y).ForTime(0.2f)
                .WithType(TweenType.EaseOut)
                .ForValue(delegate(float y)
                {
                    newlyAddedAmountField.transform.localPosition = newlyAddedAmountField.transform.localPosition.WithY(y);
                })
                .Begin();
        }
        newlyAddedAmountField?.Show(0.2f);
        // Only positive values get a plus; negative ones already carry a minus from the int
        // conversion.
        newlyAddedAmountField?.SetText(0, ((_newlyAddedAmount > 0) ? "+" : string.Empty) + _newlyAddedAmount);
    }
    private void Update()
    {
        // Nothing happens until the display is showing and more than 2 seconds have passed since
        // the last change.
        if (!Showing || !(_timeLastChanged + 2f < Time.time))
        {
            return;
        }
        if (_showingNewlyAdded)
        {
            if (_newlyAddedPosTween)
            {
                _newlyAddedPosTween.Stop();
            }
            if (newlyAddedAmountField)
            {
                // The exit slide keeps the direction of the entry, ending 5 units past the resting
                // spot.
                _newlyAddedPosTween = Tween<float>.From(_newlyAddedStartingPos.y).To(_newlyAddedStartingPos.y + (newlyAddedFromBottom ? 5 : (-5))).ForTime(0.2f)
                    .WithType(TweenType.EaseOut)
                    .ForValue(delegate(float y)
                    {
                        newlyAddedAmountField.transform.localPosition = newlyAddedAmountField.transform.localPosition.WithY(y);
                    })
                    .Begin();
            }
            newlyAddedAmountField?.Hide(0.2f, 0f);
            _newlyAddedAmount = 0;
            // Resetting the baseline means the next change is measured from the total now shown.
            _amountBeforeAdded = Inventory.Amount;
            SetText(0, Inventory.Amount.ToString());
            _showingNewlyAdded = false;
        }
        // Hiding waits _showDuration seconds and is suppressed while a shop or trial menu is open.
        if (!_shouldStayOpen && _timeLastChanged + _showDuration < Time.time)
        {
            Hide(1f, 0f);
            icon.Hide(1f, 0f);
        }
    }
}
