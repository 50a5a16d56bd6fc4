/*
 * Runs a `StatChangeOverTime` on the player's `Rage` with `regen` while active. Raises the static
 * `onEquipStatusModified` on activation and deactivation so `ArtifactManaRegen` can stop or
 * restart its own regen.
 */
using Combat;
using UnityEngine;

public class ArtifactManaGainIncrease : Artifact
{
    [SerializeField] private StatChangeOverTimeSettings regen;

    private StatChangeOverTime _changeComponent;
    
    public delegate void OnChanged();
    public static OnChanged onEquipStatusModified;
    
    protected override void OnActivate()
    {
        _changeComponent = StatChangeOverTime.InstantiateFor(LevelManager.Player.Rage, regen);
        onEquipStatusModified?.Invoke();
    }

    protected override void OnDeactivate()
    {
        _changeComponent.Stop();
        onEquipStatusModified?.Invoke();
    }
}
