/*
 * On each hit the player deals while equipped and ready, rolls against `chance` (0.3). On success
 * it finds up to `maxBolts` colliders on `targetMask` within `radius` of the hit target and
 * shuffles them. Each one found gets a bolt effect and `boltHit`, credited to the original hit's
 * source. The cooldown starts only after a successful roll.
 */
using System.Collections;
using Combat;
using UnityEngine;

public class ArtifactLightningOnHit : Artifact
{
    public LayerMask targetMask;
    public GenericEffect fxPrefab;
    
    public Hit boltHit;

    public int radius = 110;
    public float chance = 0.3f;

    private const int maxBolts = 4;
    /// <summary>
    /// A fixed buffer of 4 avoids allocating per hit; any colliders beyond the fourth found are not
    /// hit.
    /// </summary>
    private readonly Collider2D[] _results = new Collider2D[maxBolts];

    private int _random;
    
    protected override void OnActivate()
    {
        LevelManager.Player.onHitDealt.DynamicCalls += OnTrigger;
    }

    protected override void OnDeactivate()
    {
        LevelManager.Player.onHitDealt.DynamicCalls -= OnTrigger;
    }

    private void OnTrigger(Hit hit)
    {
        if (!Equipped)
            return;
        
        if (!IsReady)
            return;

        if (Random.Range(0f, 1f) < chance)
        {
            // Clearing matters because the non-alloc query writes only as many slots as it finds;
            // stale colliders from a previous hit would otherwise be struck again.
            System.Array.Clear(_results, 0, maxBolts);
            Physics2D.OverlapCircleNonAlloc(hit.Target.Center.position, radius, _results, targetMask);
            
            // Fisher–Yates shuffle over all four slots, empty ones included. For example, i = 3
            // swaps slot 3 with a random slot from 0 to 3.
            for (var i = _results.Length - 1; i > 0; i--)
            {
                var r = Random.Range(0, i + 1);
                (_results[i], _results[r]) = (_results[r], _results[i]);
            }
            
            for (int i = 0; i < maxBolts; i++)
            {
                if (_results.Length <= i)
                    break;
                
                // Slots the query left empty stay null and are skipped.
                if (_results[i] == null)
                    continue;

                var faction = _results[i].GetComponent<IHittable>();

                StartCoroutine(SpawnFX(hit.Target.Center.position, faction.Center.position));
                boltHit.Apply(hit.Source, hit.SourceCenter, faction);
            }
            
            StartCooldown();
            onTriggered.Invoke();
        }
    }

    IEnumerator SpawnFX(Vector2 source, Vector2 target)
    {
        var fx = Instantiate(fxPrefab, source, Quaternion.identity);

        // The effect is created at the source and moved to the target one frame later.
        yield return null;
        
        fx.transform.position = target;
    }
}
