/*
 * Picks the single interactable the player can use. Range events from interactables set or clear a
 * static target, and each Update reads the interact button. Interact records the target as
 * CurrentlyInteractingWith until its onInteractionEnded fires. Target changes are rebroadcast as
 * InteractorTargetChanged events.
 */
using Audio;
using Zalvavia.Input;
using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// A global interactor tracking all interactables in the scene, determining which one to interact with.
/// </summary>
public class Interactor : MonoBehaviour
{
    public static Interactable InteractableInRange { get; private set; }
    public static Interactable CurrentlyInteractingWith { get; private set; }

    [UsedImplicitly]
    public bool IsInteractableInRange => InteractableInRange != null;

    public bool UseAttackButtonInstead { get; set; }
    

    private void Awake()
    {
        // Static state outlives any one interactor, so it is reset when a new one wakes.
        InteractableInRange = null;
        CurrentlyInteractingWith = null;
        InteractableInRange = null;
        EventCenter.AddListener<InteractableInRangeEvent>(OnInteractableEntered);
        EventCenter.AddListener<InteractableOutOfRangeEvent>(OnInteractableExited);
    }

    private void OnInteractableEntered(InteractableInRangeEvent e)
    {
        if (InteractableInRange == e.newInteractable) return;
        
        // A switch between targets is announced as a clear followed by the new target.
        if (InteractableInRange) EventCenter.Invoke(new InteractorTargetChanged(null));
        
        InteractableInRange = e.newInteractable;
        EventCenter.Invoke(new InteractorTargetChanged(InteractableInRange));
    }

    private void OnInteractableExited(InteractableOutOfRangeEvent e)
    {
        // Exit reports from anything other than the current target are ignored.
        if (e.oldInteractable != InteractableInRange) return;
        
        InteractableInRange.onInteractionEnded.DynamicCalls -= ResetCurInteractible;
        // Leaving range also ends any interaction still running with the target.
        InteractableInRange.Interrupt();
        InteractableInRange = null;;
        EventCenter.Invoke(new InteractorTargetChanged(null));
    }

    private void Update()
    {
        if (!InteractableInRange) return;

        if (!GameplayInputHandler.Active) return;

        if (LevelManager.IsTransitioning) return;
        
        if (UseAttackButtonInstead)
        {
            // The press trigger is consumed only while the button is held. The attack-button mode
            // skips the grounded-only check.
            if (InputProvider.PrimaryAttack.IsPressed && InputProvider.PrimaryAttack.ConsumePressedTrigger())
                Interact();
        }
        else
        {
            if (InputProvider.Block.IsPressed && InputProvider.Block.ConsumePressedTrigger())
                if (!InteractableInRange.GroundedOnly || LevelManager.Player.IsGrounded)
                    Interact();
        }
    }

    /// <summary>
    /// Faces the target, subscribes and sets CurrentlyInteractingWith before calling Interact, so a
    /// use that ends at once still clears it.
    /// </summary>
    private void Interact()
    {
        if (!InteractableInRange.CanInteract) return;

        LevelManager.Player.Flippable.Face(InteractableInRange);
        InteractableInRange.onInteractionEnded.DynamicCalls += ResetCurInteractible;
        CurrentlyInteractingWith = InteractableInRange;
        InteractableInRange.Interact();
        AudioManager.PlaySubmit();
    }

    private void ResetCurInteractible()
    {
        CurrentlyInteractingWith = null;
        // The target can already have been cleared by the time the end event fires.
        if (InteractableInRange)
            InteractableInRange.onInteractionEnded.DynamicCalls -= ResetCurInteractible;
    }
}
