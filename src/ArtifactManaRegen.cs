/*
 * Runs a `Rage` regen while active and yields to `ArtifactManaGainIncrease`. When that artifact's
 * equip status changes, this one stops its regen if the other is active. If it has no regen
 * component, it starts one when the other is not active.
 */
using Combat;
using UnityEngine;

public class ArtifactManaRegen : Artifact
{
    [SerializeField] private StatChangeOverTimeSettings regen;

    private StatChangeOverTime _changeComponent;

    /// <summary>
    /// Subscribed on enable, so the handler runs whether or not this artifact itself is equipped.
    /// </summary>
    private void OnEnable()
    {
        ArtifactManaGainIncrease.onEquipStatusModified += OnEquipManaGainIncrease;
    }
    
    private void OnDisable()
    {
        ArtifactManaGainIncrease.onEquipStatusModified -= OnEquipManaGainIncrease;
    }

    void OnEquipManaGainIncrease()
    {
        if (_changeComponent)
        {
            if (ArtifactInventory.IsActive<ArtifactManaGainIncrease>())
            {
                _changeComponent.Stop();
                return;
            }
        }
        else
        {
            // With no regen component, a new one is made only when the gain artifact is not
            // equipped.
            if (ArtifactInventory.IsActive<ArtifactManaGainIncrease>())
                return;

            _changeComponent = StatChangeOverTime.InstantiateFor(LevelManager.Player.Rage, regen);
        }
    }
    
    protected override void OnActivate()
    {
        _changeComponent = StatChangeOverTime.InstantiateFor(LevelManager.Player.Rage, regen);
    }

    protected override void OnDeactivate()
    {
        if (_changeComponent)
            _changeComponent.Stop();
    }
}
