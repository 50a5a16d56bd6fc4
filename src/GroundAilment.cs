/*
 * Snaps a ground-travelling hazard to the floor below its spawn point as it wakes, and destroys it
 * if no floor lies within reach or, when destroyInWalls is set, if a wall touches it. Instances
 * marked isConstruct record their snapped position in a static table that every instance shares. A
 * new construct less than 80 units from a recorded one is pushed out to 80 units from it, and
 * tries the other side if there is no floor there. When velocity or acceleration is non-zero, a
 * coroutine drives the Rigidbody2D sideways each frame until the floor ray fails, then fires
 * onTouchWall, halves the speed and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using Combat;
using UltEvents;
using UnityEngine;
using UnityEngine.Serialization;

public class GroundAilment : MonoBehaviour {
    [FormerlySerializedAs("_velocity")] 
    [Header("Moving requires Rigidbody2D!")]
    [SerializeField] private float velocity;
    [SerializeField] private float acceleration;

    /// <summary>
    /// Rays start 7 units above the position, so a point already on the floor still hits it.
    /// Because the downward ray is raycastHeight + RayOffset long, the floor must lie within
    /// raycastHeight below the object.
    /// </summary>
    private const float RayOffset = 7;
    [FormerlySerializedAs("heightDifferenceForDestroy")] [SerializeField] private float raycastHeight = 20;
    [SerializeField] private UltEvent onTouchWall;
    [SerializeField] private float onTouchWallDestroyDelay;
    [SerializeField] private AreaOfEffect[] childAreas;
    [SerializeField] private bool destroyInWalls = true;
    [FormerlySerializedAs("preventStacking")] [SerializeField] private bool isConstruct;

    private Rigidbody2D _body;

    private int _direction = 1;

    public void SetHitDealer(Combatant c) {
        foreach (var area in childAreas)
            area.SetHitDealer(c);
    }

    public int Direction {
        get => _direction;
        // Any non-negative value becomes 1 and any negative value becomes -1. The sprite is
        // mirrored by setting the local x scale to exactly 1 or -1, which replaces any other x
        // scale it had.
        set {
            if (value >= 0) {
                _direction = 1;
                transform.localScale = transform.localScale.WithX(1);
            } else {
                _direction = -1;
                transform.localScale = transform.localScale.WithX(-1);
            }
        }
    }

    public float Velocity {
        get => velocity;
        set => velocity = value;
    }

    public float Acceleration {
        get => acceleration;
        set => acceleration = value;
    }

    /// <summary>
    /// Static, so it is shared by all instances. Entries are added in Awake for constructs and
    /// removed in OnDisable or RemoveFromAliveConstructs.
    /// </summary>
    private static readonly Dictionary<GroundAilment, Vector2> AliveConstructPositions = new();
    private const float _minDistance = 80f;

    private void Awake() {
        var origin = transform.position.PlusY(RayOffset);

        var offset = 0f;

        var r = RayCastDown(origin);
        if (!r) {
            OnInvalidPosition();
            return;
        }
                
        var invalid = false;
        if (isConstruct) {
            // Only the first neighbour found within range decides the shift.
            foreach (var (key, val) in AliveConstructPositions) {
                // don't account for self.
                if (key == this)
                    continue;
            
                var xDiff = r.point.x - val.x;
                if (xDiff >= _minDistance || xDiff <= -_minDistance) continue;
                // The offset moves the point to exactly 80 units from the neighbour, on the side
                // it was already on. For example, a hit at x=130 with a neighbour at 100 gives
                // xDiff=30 and offset=80-30=50, so the origin moves to 180. Mathf.Sign(0) is 1, so
                // a point directly on a neighbour is pushed right.
                offset = Mathf.Sign(xDiff) * _minDistance - xDiff;
                invalid = true;
                break;
            }   
        }

        if (invalid) {
            origin.x += offset;
            r = RayCastDown(origin);
            // If there is no floor on that side, try the same distance on the opposite side of the
            // neighbour.
            if(!r) {
                // Continuing the example, an offset of 50 moves the origin from 180 to 180-160=20,
                // which is 80 units left of the neighbour at 100.
                origin.x -= 2 * Mathf.Sign(offset) * _minDistance;
                r = RayCastDown(origin);
            }
        }

        if (!r) {
            OnInvalidPosition();
            return;
        }

        // These wall probes are only 1 unit long and start from the possibly shifted origin, which
        // is 7 units above the floor point.
        if (destroyInWalls && (RayCastLeft(origin) || RayCastRight(origin)))
        {
            OnInvalidPosition();
            return;
        }

        // The rounded point is both the final position and the value recorded for later
        // constructs.
        var pos = r.point.Rounded();
        transform.position = pos;

        if (isConstruct)
            AliveConstructPositions.Add(this, pos);

        _body = GetComponent<Rigidbody2D>();

        // safe to do movement physics!
        if (Velocity.Approximately(0) && acceleration.Approximately(0))
            return;

        StartCoroutine(HandleMovement());
    }

    private void OnDisable() {
        if (isConstruct)
            AliveConstructPositions.Remove(this);
    }

    public void RemoveFromAliveConstructs() {
        AliveConstructPositions.Remove(this);
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the object is also moved 1000 units down
    /// for the rest of that frame.
    /// </summary>
    private void OnInvalidPosition() {
        Destroy(gameObject);
        transform.position = transform.position.PlusY(-1000);
    }

    private IEnumerator HandleMovement() {
        RaycastHit2D rayToFront;
        // The first yield lets a frame pass before movement starts. The loop keeps going only
        // while the floor hit lies strictly between 0.1 and the ray length. A ray that starts
        // inside a collider reports distance 0, so running into solid ground also ends the loop,
        // as does walking off a ledge.
        do {
            yield return null;
            rayToFront = RayCastDown(transform.position.PlusY(RayOffset));
            _body.velocity = _body.velocity.WithX(Velocity * Direction);
            Velocity += acceleration * Time.deltaTime;
        } while (rayToFront && rayToFront.distance.IsInRangeExclusive(0.1f, raycastHeight + RayOffset));
            

        onTouchWall.Invoke();
        _body.velocity /= 2;
        
        yield return new WaitForSeconds(onTouchWallDestroyDelay / 3f);
        Destroy(gameObject);
    }

    /// <summary>
    /// Layer mask 1 limits the hit to layer 0 only.
    /// </summary>
    private RaycastHit2D RayCastDown(Vector2 origin) => Physics2D.Raycast(origin, Vector2.down, raycastHeight + RayOffset, 1);

    private RaycastHit2D RayCastLeft(Vector2 origin) => Physics2D.Raycast(origin, Vector2.left, 1, 1);

    private RaycastHit2D RayCastRight(Vector2 origin) => Physics2D.Raycast(origin, Vector2.right, 1, 1);

}
