/*
 * Interactable that only announces range changes and tracks whether the player is inside. Using it
 * hides the prompt. When showPromptRightAfterEnd is set, it announces itself again one second
 * after the interaction ends.
 */
using UnityEngine;
using UnityEngine.Localization;

public class InteractableGeneric : Interactable
{
    [SerializeField] private LocalizedString promptText;
    [SerializeField] private bool showPromptRightAfterEnd;
    public override string PromptText => promptText.GetLocalizedString();

    private bool _playerInside;

    public override void OnPlayerEntered()
    {
        _playerInside = true;
        EventCenter.Invoke(new InteractableInRangeEvent(this));
    }

    public override void OnPlayerExited()
    {
        _playerInside = false;
        EventCenter.Invoke(new InteractableOutOfRangeEvent(this));
    }

    protected override void OnInteracted()
    {
        EventCenter.Invoke(new InteractableOutOfRangeEvent(this));
    }
    
    protected override void OnInteractionEnded()
    {
        if (showPromptRightAfterEnd && _playerInside) Invoke(nameof(ShowPrompt), 1);
    }

    private void ShowPrompt()
    {
        // Checked again because the player may leave during the one-second delay.
        if (_playerInside) EventCenter.Invoke(new InteractableInRangeEvent(this));
    }
}
