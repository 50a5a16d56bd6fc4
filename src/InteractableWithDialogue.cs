/*
 * Interactable that starts a dialogue when used and hides its interaction trigger while dialogues
 * play. Awake links child dialogues to this object's actor. Only when both a dialogue and a
 * trigger are set does it subscribe to dialogue events, and the trigger comes back 0.4 s after any
 * dialogue ends. OnInteracted hooks EndInteraction onto the dialogue's finish event, and
 * OnInteractionEnded unhooks it.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Serialization;

public class InteractableWithDialogue : Interactable
{
    [SerializeField] private LocalizedString promptText;

    [SerializeField] private GameObject interactionTrigger;

    [FormerlySerializedAs("dialogue")] [SerializeField] private Dialogue dialogueToStartOnInteract;

    [UsedImplicitly]
    public Dialogue DialogueToStartOnInteract
    {
        get => dialogueToStartOnInteract;
        set => dialogueToStartOnInteract = value;
    }

    private void Awake()
    {
        // Every child dialogue gets this object's DialogueActor as owner, including dialogues that
        // are not started on interact.
        foreach (var d in GetComponentsInChildren<Dialogue>())
        {
            var actor = GetComponent<DialogueActor>();
            d.OwnerActor = actor;
        }

        if (!dialogueToStartOnInteract) return;

        if (!interactionTrigger) return;

        if (Dialogue.isAnyDialogueCurrentlyShown)
        {
            interactionTrigger.SetActive(false);
        }

        EventCenter.AddListener<DialogueStartedEvent>(OnDialogueStarted);
        EventCenter.AddListener<DialogueEndedEvent>(OnDialogueEnded);
    }

    private void OnDialogueStarted(DialogueStartedEvent e)
    {
    }

    private void OnDialogueEnded(DialogueEndedEvent e)
    {
        // This fires for the end of any dialogue, not just this one, and re-enables the trigger
        // after the delay.
        Invoke(nameof(EndDelayed), 0.4f);
    }

    public override string PromptText => promptText.GetLocalizedString();

    public override void OnPlayerEntered()
    {
        EventCenter.Invoke(new InteractableInRangeEvent(this));
    }

    public override void OnPlayerExited()
    {
        EventCenter.Invoke(new InteractableOutOfRangeEvent(this));
    }

    /// <summary>
    /// With no dialogue the object is always usable. Otherwise use is allowed only after 0.2 s have
    /// passed since the last dialogue finished: a dialogue ending at 10.0 s allows interaction
    /// after 10.2 s.
    /// </summary>
    public override bool CanInteract => (!dialogueToStartOnInteract || Dialogue.timeLastDialogueFinished + 0.2f < Time.time);

    protected override void OnInteracted()
    {
        if (dialogueToStartOnInteract)
        {
            dialogueToStartOnInteract.OnDialogueFinished.DynamicCalls += EndInteraction;
            dialogueToStartOnInteract.StartDialogue();
        }
    }

    protected override void OnInteractionEnded()
    {
        if (dialogueToStartOnInteract)
        {
            // Removing the handler added in OnInteracted stops handlers from piling up over
            // repeated interactions.
            dialogueToStartOnInteract.OnDialogueFinished.DynamicCalls -= EndInteraction;
        }

        EventCenter.Invoke(new InteractionStoppedEvent<InteractableWithDialogue>(this));
    }

    private void EndDelayed()
    {
        interactionTrigger.SetActive(true);
    }
}
