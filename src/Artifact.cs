/*
 * Tracks an artifact's collected and equipped state and a cooldown timer that counts down each
 * frame. SetEquipped resets the timer, so a newly equipped or unequipped artifact is ready at
 * once. It raises the equip events and calls the subclass hooks: on equip the event comes before
 * OnActivate, and on unequip OnDeactivate comes before the event. Subclasses start the cooldown
 * with StartCooldown.
 */
using System.Collections.Generic;
using UltEvents;
using UnityEngine;

public abstract class Artifact : Collectible
{
    [Space]
    [SerializeField] bool collected;
    [SerializeField] bool equipped;
    
    [Space]
    [SerializeField] float cooldown;
    [SerializeField, ReadOnly] protected float timeUntilReady;

    [Space]
    public UltEvent onBecomeReady;
    public UltEvent onTriggered, onEquip, onUnequip;
    public List<DescriptionTags> tags;
    
    public enum DescriptionTags
    {
        Attack, Skill, Fury
    }

    public float Cooldown => cooldown * ArtifactReduceRuneCD.Multiplier;
    public bool IsReady => timeUntilReady <= 0;
    /// <summary>
    /// Fraction recharged, for example Cooldown 10 with 2.5 left gives 0.75.
    /// </summary>
    public float PercentageRecharged => (Cooldown - timeUntilReady) / Cooldown;
    public bool Collected => collected;
    public bool Equipped => equipped;
    
    public void SetEquipped(bool state)
    {
        // Repeating the current state raises no events and runs no hooks.
        if (equipped == state)
            return;
        
        equipped = state;
        if (equipped)
        {
            timeUntilReady = 0;
            onEquip.Invoke();
            OnActivate();
        }
        else
        {
            timeUntilReady = 0;
            OnDeactivate();
            onUnequip.Invoke();
        }
    }
    
    public override void Collect() => CollectibleRune.CollectGlobal(name);

    public void InitAsCollected()
    {
        if (collected)
            return;
        collected = true;
    }
    
    /// <summary>
    /// Cooldown, including its multiplier, is read once here, so a later multiplier change leaves a
    /// running timer as it is.
    /// </summary>
    protected void StartCooldown() => timeUntilReady = Cooldown;

    protected virtual void Update()
    {
        if (IsReady)
            return;
        
        timeUntilReady -= Time.deltaTime;
        // Clamps to zero so that IsReady stops further countdown and onBecomeReady fires once per
        // cooldown.
        if (timeUntilReady <= 0)
        {
            timeUntilReady = 0;
            onBecomeReady.Invoke();
        }
    }

    protected virtual void OnActivate()
    {
    }

    protected virtual void OnDeactivate()
    {
    }
}
