/*
 * Interactable that starts a scene transition when used. After use it tells listeners it is out of
 * range, and it ignores later player enter and exit reports. A closed entrance never announces
 * itself as in range.
 */
using SceneGraph;
using UnityEngine;
using UnityEngine.Localization;

public class InteractableEntrance : Interactable
{
    [SerializeField]
    private SceneTransitionEntrance entrance;

    [SerializeField] private LocalizedString promptText;

    private bool _transitioning;

    [SerializeField] private bool closed;

    public override string PromptText => promptText.GetLocalizedString();

    public override void OnPlayerEntered()
    {
        if (_transitioning || closed) return;
        
        EventCenter.Invoke(new InteractableInRangeEvent(this));
    }

    public override void OnPlayerExited()
    {
        if (_transitioning) return;
        
        EventCenter.Invoke(new InteractableOutOfRangeEvent(this));
    }

    protected override void OnInteracted()
    {
        // When Interactor gets an out-of-range event for its current target, it interrupts that
        // target and drops it.
        entrance.PerformTransition();
        _transitioning = true;
        EventCenter.Invoke(new InteractableOutOfRangeEvent(this));
    }

    protected override void OnInteractionEnded()
    {
    }
}
