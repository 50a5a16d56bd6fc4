/*
 * When the player takes a hit from an `Enemy`-faction dealer while equipped and ready, fires
 * `projectile` from the player's center toward the hit's `SourceCenter`, then starts the cooldown.
 */
using Combat;
using UnityEngine;

public class ArtifactIceOnDamageTaken : Artifact
{
    [SerializeField] private ProjectileBase projectile;
    
    protected override void OnActivate()
    {
        LevelManager.Player.onHitReceived.DynamicCalls += OnTrigger;
    }

    protected override void OnDeactivate()
    {
        LevelManager.Player.onHitReceived.DynamicCalls -= OnTrigger;
    }

    private void OnTrigger(Hit hit)
    {
        if (!Equipped)
            return;
        
        if (!IsReady)
            return;

        // Hits with no dealer are dropped before its `Faction` is read.
        if (!hit.Dealer)
            return;
        
        if (hit.Dealer.Faction != Faction.Enemy)
            return;
        
        var spawned = Instantiate(projectile, LevelManager.Player.Center.position, Quaternion.identity);
        spawned.SetTarget(hit.SourceCenter);
        spawned.Activate();
        
        StartCooldown();
        onTriggered.Invoke();
    }
}
