/*
 * An interactable that plays an amulet-use sequence before it activates. Interact hides the
 * prompt, sends UseAmulet to the player's state machine and turns the player toward this object. A
 * coroutine then waits .55 seconds, shakes this object, runs the base interaction and ends the
 * interaction 2.5 seconds later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Localization;

public class CheckpointActivator : Interactable
{
    public override string PromptText => promptText.GetLocalizedString();

    [SerializeField]
    LocalizedString promptText;

    public override void Interact()
    {
        EventCenter.Invoke(new InteractableOutOfRangeEvent(this));

        LevelManager.Player.FSMOwner.SendEvent("UseAmulet");
        LevelManager.Player.Flippable.Face(this);
        StartCoroutine(DelayedActivate());
    }

    public override void OnPlayerEntered()
    {
        // The prompt is not shown again while the sequence is still running.
        if(!Interacting)
            EventCenter.Invoke(new InteractableInRangeEvent(this));
    }

    public override void OnPlayerExited()
    {
        EventCenter.Invoke(new InteractableOutOfRangeEvent(this));
    }

    protected override void OnInteracted(){}
    protected override void OnInteractionEnded(){}

    IEnumerator DelayedActivate()
    {
        yield return new WaitForSeconds(.55f);
        Shaker.ShakeOnePixelRadius(transform,16,2);

        // Calls the base Interact only now, after the wait and shake, not when the player presses
        // the button.
        base.Interact();

        yield return new WaitForSeconds(2.5f);

        EndInteraction();
    }
}
