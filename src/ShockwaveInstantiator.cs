/*
 * Spawns a sequence of prefab effects, either at a list of fixed transforms or stepping outward
 * along the Flippable's facing direction, with a delay between steps. It then waits
 * delayBeforeCountAsFinished and fires onFinished. ActivateTowardsTarget recomputes count from the
 * horizontal gap to a target before calling Activate, and the new count persists for later
 * activations and for EndPoint. Flippable and Combatant are fetched in Start from the same
 * GameObject, so Activate, EndPoint and the arena limit need Start to have run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Combat;
using UltEvents;

public class ShockwaveInstantiator : MonoBehaviour
{
    [SerializeField] private GameObject prefab;
    [SerializeField] private float initialSpacing = 20f;
    [SerializeField] private float spacing = 20f;
    [SerializeField] private float delay = 0.2f;
    [SerializeField] private float delayBeforeCountAsFinished = 1f;
    [SerializeField] private int count = 3;
    [SerializeField] private bool bothSides = true;
    
    [SerializeField] private bool useFixedPositions;
    /// <summary>
    /// Only used with fixed positions: the delay is applied after every second spawn instead of
    /// after each one.
    /// </summary>
    [SerializeField] private bool spawnInPairs;
    [SerializeField] private List<Transform> positions;

    /// <summary>
    /// When set, the first effect follows startFromUp and later ones alternate; each effect uses
    /// offsetForUp or offsetForDown for height.
    /// </summary>
    [SerializeField] private bool upAndDown;
    [SerializeField] private bool startFromUp = true;
    [SerializeField] private float offsetForUp;
    [SerializeField] private float offsetForDown = 180f;
    private Flippable _flippable;
    private Combatant _combatant;
    /// <summary>
    /// Extra distance added past the target so the wave reaches slightly beyond it.
    /// </summary>
    private const float _offsetBehindTarget = 55f;

    [SerializeField] private bool limitWithinArena;
    [SerializeField] private float maxDistanceFromArenaCenter = 160f;
    private Vector2 ArenaCenter => _combatant.ArenaCenter;
    /// <summary>
    /// Captured in Start, so EndPoint reports the spawn-time height even if the object later moves
    /// vertically.
    /// </summary>
    private float _initialY;
    
    /// <summary>
    /// Position of the last facing-side spawn. Example: initialSpacing 20, spacing 20 and count 3
    /// give 20 + 20 * 2 = 60 units ahead in the facing direction.
    /// </summary>
    public Vector2 EndPoint => transform
        .position
        .PlusX((initialSpacing + spacing * (count - 1)) * _flippable.FacingDirection)
        .WithY(_initialY);
    
    public UltEvent onFinished;
    
    private void Start()
    {
        _initialY = transform.position.y;
        _flippable = GetComponent<Flippable>();
        _combatant = GetComponent<Combatant>();
    }
    
    public void ActivateTowardsTarget(Transform target)
    {
        var diff = Mathf.Abs(transform.position.x - target.transform.position.x)
            + _offsetBehindTarget;

        // Example: a gap of 100 with spacing 20 gives (100 + 55) / 20 = 7.75, which rounds up to 8
        // effects. Because count is overwritten, later Activate calls reuse it.
        count = Mathf.CeilToInt(diff / spacing);

        if (count < 1)
        {
            // Falls back to 3 whenever the computed count is below 1.
            count = 3;
        }
        
        Activate();
    }
    
    public void ActivateTowardsTarget(Vector2 target)
    {
        var diff = Mathf.Abs(transform.position.x - target.x)
            + _offsetBehindTarget;

        count = Mathf.CeilToInt(diff / spacing);

        if (count < 1)
        {
            count = 3;
        }
        
        Activate();
    }
    
    public void Activate()
    {
        // Each call starts an independent coroutine; earlier ones are not stopped.
        StartCoroutine(ActivateCor());
    }

    private IEnumerator ActivateCor()
    {
        if (useFixedPositions)
        {
            var idx = 0;
            foreach (var position in positions)
            {
                Instantiate(prefab, position.position, Quaternion.identity);
                // idx counts spawns. With spawnInPairs, odd counts skip the wait, so four
                // positions spawn as 0+1, wait, 2+3, wait.
                if (spawnInPairs && ++idx % 2 != 0)
                {
                    continue;
                }

                yield return new WaitForSeconds(delay);
            }
        }
        else
        {
            var offsetX = initialSpacing;

            var sourcePos = transform.position;
            // The first effect follows startFromUp; when alternating, nextIsUp flips after each spawn.
            var nextIsUp = startFromUp;

            int i;
            for (i = 0; i < count; ++i)
            {
                // pos1 is ahead in the facing direction and pos2 is the mirror behind. Facing is
                // read each step, so a flip mid-wave changes direction.
                var pos1 = new Vector3(sourcePos.x + offsetX * _flippable.FacingDirection, sourcePos.y);

                var pos2 = new Vector3(sourcePos.x - offsetX * _flippable.FacingDirection, sourcePos.y);

                // Only the facing-side position is checked; once it leaves the arena the wave
                // stops.
                if (limitWithinArena && Mathf.Abs(ArenaCenter.x - pos1.x) > maxDistanceFromArenaCenter)
                {
                    break;
                }
                
                
                // Only the facing-side effect gets the up/down height offset and the flipped
                // orientation; the mirrored one spawns at the source height with default rotation.
                var fx = Instantiate(prefab, nextIsUp ?
                    pos1.PlusY(offsetForUp) :
                    pos1.PlusY(offsetForDown),
                    Quaternion.identity);

                fx.transform.up = nextIsUp ? transform.up : -transform.up;

                if (bothSides)
                {
                    Instantiate(prefab, pos2, Quaternion.identity);
                }
                
                if (i == count) break;
                
                offsetX += spacing;
                if (upAndDown)
                {
                    nextIsUp = !nextIsUp;
                }
                // The wait follows the spawn, so the first effect appears immediately and the last
                // wait adds to delayBeforeCountAsFinished.
                yield return new WaitForSeconds(delay);
            }
        }

        yield return new WaitForSeconds(delayBeforeCountAsFinished);
        
        // Fires after the full sequence, including when the arena limit cut it short.
        onFinished.Invoke();
    }
}
