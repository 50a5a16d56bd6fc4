/*
 * Raises `onBecomeReady` on activation; `Trigger` starts the cooldown and raises `onTriggered`,
 * with no `Equipped` check.
 */
using Combat;
using UnityEngine;

public class ArtifactShieldOnce : Artifact
{
    protected override void OnActivate()
    {
        onBecomeReady.Invoke();
    }

    protected override void OnDeactivate()
    {
        
    }

    public void Trigger()
    {
        StartCooldown();
        onTriggered.Invoke();
    }
}
