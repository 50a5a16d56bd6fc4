/*
 * Interactable that hands item submission to a menu. Using it makes it Current and sends a menu
 * submit event, then waits for a cancel event. A cancel ends the interaction, removes the listener
 * and clears Current. Each of the two items counts as available once the player profile holds its
 * world flag. Every ItemSubmittedEvent fires onItemSubmitted.
 */
using UltEvents;
using UnityEngine;
using UnityEngine.Localization;

public class ItemSubmitInteractable : Interactable
{
    /// <summary>
    /// Set only between OnInteracted and OnInteractionEnded, and null otherwise.
    /// </summary>
    public static ItemSubmitInteractable Current;

    [SerializeField] private LocalizedString promptText;

    [SerializeField] private LocalizedString itemADisplayName;
    [SerializeField] private LocalizedString itemBDisplayName;
    
    [SerializeField] private string itemAWorldFlag;
    [SerializeField] private string itemBWorldFlag;

    [SerializeField] private UltEvent onItemSubmitted;
    
    public bool ItemAAvailable => PlayerProfile.HasWorldFlag(itemAWorldFlag);
    public bool ItemBAvailable => PlayerProfile.HasWorldFlag(itemBWorldFlag);

    public override string PromptText => promptText.GetLocalizedString();
    
    public string ItemADisplayName => itemADisplayName.GetLocalizedString();
    public string ItemBDisplayName => itemBDisplayName.GetLocalizedString();

    public override void OnPlayerEntered()
    {
        EventCenter.Invoke(new InteractableInRangeEvent(this));
    }

    public override void OnPlayerExited()
    {
        EventCenter.Invoke(new InteractableOutOfRangeEvent(this));
    }

    protected override void OnInteracted()
    {
        Current = this;
        
        EventCenter.Invoke(new MenuInteractionSubmitEvent<ItemSubmitInteractable>(this));
        // Added for each interaction and removed in OnInteractionEnded, so cancels are heard only
        // while this instance is in use.
        EventCenter.AddListener<MenuInteractionCancelEvent<ItemSubmitInteractable>>(OnInteractionCancel);
    }

    private void OnInteractionCancel(MenuInteractionCancelEvent<ItemSubmitInteractable> e) => EndInteraction();

    protected override void OnInteractionEnded()
    {
        EventCenter.RemoveListener<MenuInteractionCancelEvent<ItemSubmitInteractable>>(OnInteractionCancel);
        Current = null;
    }

    private void Awake()
    {
        // Listens for the whole lifetime of the object, paired with the removal in OnDestroy,
        // whether or not this instance is Current.
        EventCenter.AddListener<ItemSubmittedEvent>(OnItemSubmitted);
    }

    private void OnDestroy()
    {
        EventCenter.RemoveListener<ItemSubmittedEvent>(OnItemSubmitted);
    }

    private void OnItemSubmitted(ItemSubmittedEvent e)
    {
        onItemSubmitted.Invoke();
    }
}
