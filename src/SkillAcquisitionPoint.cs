/*
 * An Interactable that grants the skill named by skillID the first time Activate runs; afterwards,
 * if offerEquipMenu is set, Activate sends a menu submit event instead. Range changes from the
 * Interactable base drive the in-range and out-of-range events, and with offerEquipMenu they also
 * start and stop a stat-change effect on the player's Rage stat. AlreadyActivated decides both the
 * prompt text and whether a spent point without an equip menu still announces itself.
 */
using System.Collections;
using System.Collections.Generic;
using Combat;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Localization;
using UltEvents;

public class SkillAcquisitionPoint : Interactable
{
    [SerializeField] private LocalizedString promptText;
    [SerializeField] private LocalizedString promptTextEquipment;

    [SerializeField] private bool offerEquipMenu;
    
    [SerializeField] private StatChangeOverTimeSettings manaRegenNearby;
    
    [SerializeField]
    private Tutorial tutorial;

    [SerializeField] private float delayBeforeTutorial;
    
    //Or movement skill
    [SerializeField] private string skillID;
    
    [SerializeField] private UltEvent onActivated;

    [SerializeField] private UltEvent onFirstInteracted;

    /// <summary>
    /// Remembered so ReInitInteraction can tell whether the player is still inside when it runs.
    /// </summary>
    private bool _playerInRange;

    private StatChangeOverTime _regenInstance;

    [UsedImplicitly]
    public bool AlreadyActivated { get; set; }

    public override string PromptText => AlreadyActivated ? promptTextEquipment.GetLocalizedString() : promptText.GetLocalizedString();

    public override void OnPlayerEntered()
    {
        _playerInRange = true;
        
        if (offerEquipMenu)
        {
            // Any previous regen instance is stopped before a new one starts, so re-entering or
            // ReInitInteraction does not stack effects.
            if (_regenInstance)
            {
                _regenInstance.Stop();
            }
            
            _regenInstance = StatChangeOverTime.InstantiateFor(LevelManager.Player.Rage, manaRegenNearby);
        }

        // A used point without an equip menu stays silent, so the player is no longer prompted.
        if (AlreadyActivated && !offerEquipMenu)
        {
            return;
        }

        EventCenter.Invoke(new InteractableInRangeEvent(this));
    }

    public override void OnPlayerExited()
    {
        _playerInRange = false;

        if (offerEquipMenu && _regenInstance)
        {
            _regenInstance.Stop();
        }

        if (AlreadyActivated && !offerEquipMenu)
        {
            return;
        }
        
        EventCenter.Invoke(new InteractableOutOfRangeEvent(this));
    }

    protected override void OnInteracted()
    {
        // The cancel listener is added on every interaction and removed in OnInteractionEnded, so
        // cancelling a menu ends the interaction through the base class.
        EventCenter.AddListener<MenuInteractionCancelEvent<SkillAcquisitionPoint>>(OnInteractionCancel);
        // Raised on every OnInteracted call; nothing here limits it to the first.
        onFirstInteracted.Invoke();
    }

    void OnInteractionCancel(MenuInteractionCancelEvent<SkillAcquisitionPoint> e)
    {
        EndInteraction();
    }

    protected override void OnInteractionEnded()
    {
        EventCenter.RemoveListener<MenuInteractionCancelEvent<SkillAcquisitionPoint>>(OnInteractionCancel);
        EventCenter.Invoke(new InteractionStoppedEvent<SkillAcquisitionPoint>(this));
    }

    public void Activate()
    {
        if (!AlreadyActivated)
        {
            EventCenter.Invoke(new SkillAllocatedEvent(skillID));
            onActivated.Invoke();

            // The collected hint is shown only for skills that have an icon.
            if (SkillTree.GetSkill(skillID).Icon != null)
            {
                HintPresenter.ShowItemCollected(RewardKind.Skill, skillID);
            }

            if (tutorial)
            {
                StartCoroutine(PlayTutorialDelayed());
            }
            
            //Remove interaction
            EventCenter.Invoke(new InteractableOutOfRangeEvent(this));
            
            //Otherwise, PlayerInteraction throws when finding the Interactable that collided
            Invoke(nameof(ReInitInteraction), 0.8f);

            // Set last, after the events above have been raised.
            AlreadyActivated = true;
        }
        else if (offerEquipMenu)
        {
            // After activation, only points with an equip menu react.
            EventCenter.Invoke(new MenuInteractionSubmitEvent<SkillAcquisitionPoint>(this));
        }
    }

    private IEnumerator PlayTutorialDelayed()
    {
        if (delayBeforeTutorial > 0f)
        {
            yield return new WaitForSeconds(delayBeforeTutorial);
        }
        
        tutorial.Show();
    }
    
    /// <summary>
    /// Needed after interaction or will not find interactable,
    /// THen player reenter won't be triggered.
    /// </summary>
    private void ReInitInteraction()
    {
        // Re-entering restarts the regen effect and re-announces the point, but only when the menu
        // is offered and the player never left.
        if (offerEquipMenu && _playerInRange)
        {
            OnPlayerEntered();
        }
    }
}
