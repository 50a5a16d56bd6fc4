/*
 * Reacts to an enemy being stunned by a hit whose source is tagged `Player`, or dying to a
 * `Player`-faction dealer. While equipped and ready, it calls `ReduceHPByPercentageOfMax` with
 * 0.02 on that enemy, starts the cooldown and spawns `prefab` at the enemy's center.
 */
using Combat;
using UnityEngine;

public class ArtifactFireOnStun : Artifact
{
    public GameObject prefab;
    
    protected override void OnActivate()
    {
        EventCenter.AddListener<EnemyDiedEvent>(OnKill);
        EventCenter.AddListener<EnemyStunnedEvent>(OnStun);
    }
    
    protected override void OnDeactivate()
    {
        EventCenter.RemoveListener<EnemyStunnedEvent>(OnStun);
        EventCenter.RemoveListener<EnemyDiedEvent>(OnKill);
    }

    private void OnStun(EnemyStunnedEvent r)
    {
        // Stuns are attributed by the hit source's tag, while kills are attributed by the dealer's
        // faction.
        if (r.comb.LastHitReceived && r.comb.LastHitReceived.Source.CompareTag("Player"))
            Trigger(r.comb);
    }
    
    private void OnKill(EnemyDiedEvent r)
    {
        if (r.comb.LastHitReceived != null)
        {
            // With the null-conditional, a last hit that has no dealer does not trigger.
            if (r.comb.LastHitReceived.Dealer?.Faction == Faction.Player)
                Trigger(r.comb);
        }
    }

    private void Trigger(Combatant c)
    {
        if (!Equipped)
            return;
        
        if (!IsReady)
            return;
        
        c.ReduceHPByPercentageOfMax(0.02f);
        
        StartCooldown();
        
        Instantiate(prefab, c.Center.position, Quaternion.identity);
        onTriggered.Invoke();
    }
}
