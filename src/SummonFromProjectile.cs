/*
 * When the projectile's trigger touches a Default-layer collider with open space above it, spawns
 * one random combatant from summonPrefabs at this spot, aims it at the player and registers it
 * with the caster. It fires at most once per instance, and onTrigger still runs even when the
 * spawn is skipped.
 */
using System.Collections.Generic;
using Combat;
using UltEvents;
using UnityEngine;
using ParadoxNotion;

public class SummonFromProjectile : MonoBehaviour {
    [SerializeField] private ProjectileBase proj;
    [SerializeField] private UltEvent onTrigger;
    [SerializeField] private List<Combatant> summonPrefabs;

    private bool _triggered;

    private void OnTriggerEnter2D(Collider2D other) {
        if(!LayerMaskUtility.IsInLayerMask(other, 1 << LayerMask.NameToLayer("Default")))
            return;
        
        if (_triggered) return;
        // A hit within 30 units straight up cancels this touch without setting _triggered, so a
        // later touch can still summon.
        if(Physics2DUtility.RaycastForDefaultAndFG(transform.position, Vector2.up, 30))
            return;

        _triggered = true;
        Summon();
        onTrigger.Invoke();
    }

    private void Summon() {
        // Spawning happens only inside the screen rectangle expanded by 50 in world space;
        // otherwise the trigger is used up without a summon.
        if (!ScreenUtility.ScreenRectWorldSpace.ExpandBy(50).Contains(transform.position))
            return;
        
        var instance = Instantiate(summonPrefabs.TakeRandom(), transform.position, Quaternion.identity);
        instance.TrySetTargetToPlayer();

        // Without a caster, the summon is spawned but not registered with anyone.
        if (proj.Caster) 
            proj.Caster.AddSummon(instance);
    }
}
