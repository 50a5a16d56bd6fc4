/*
 * Sends one or two GroundAilment walkers out along the ground from the caster and traces the strip
 * between them with crack sprites and a particle path. After delay seconds, it explodes across
 * that strip. The scene object only picks the launch type and clones itself; the clone runs the
 * whole attack and makes every state change. UpdatePathState samples the walker positions into
 * _xFront and _xBack every 0.1 s. Explode then stops the sampling, takes the final positions,
 * destroys the walkers, fits the box collider to the strip and detects overlaps for one frame, and
 * the clone removes itself 4 s later.
 */
using System.Collections;
using Combat;
using Zalvavia;
using Zalvavia.Input;
using JetBrains.Annotations;
using UltEvents;
using UnityEngine;

public class GroundExpandingAttack : MonoBehaviour {
    [SerializeField] private GroundAilment walkerPrefab;
    [SerializeField] private SpriteRenderer crackPrefab;

    [SerializeField] private AreaOfEffect aoe;
    [SerializeField] private BoxCollider2D col;
    [SerializeField] private ParticleSystem[] explodePFX;
    [SerializeField] private UltEvent onExplode;
    [SerializeField] private ParticleSystem pathPFX;

    [SerializeField] private float delay;
    [SerializeField] private float height;
    [SerializeField] private float velocityDual = 105f;
    [SerializeField] private float velocitySingular = 165f;
    [SerializeField] private float accelerationDual = -25f;
    [SerializeField] private float accelerationSingular = -40f;
    [SerializeField] private float startOffset = 5f;

    private float _xFront;
    private float _xBack;
    private float _y;
    /// <summary>
    /// In single-direction mode _xBack stays at the start point, so the strip runs from the start
    /// point to the one walker.
    /// </summary>
    private float Width => Mathf.Abs(_xBack - _xFront);
    private float MidPointX => (_xFront + _xBack) / 2f;

    // used for when we initiate from this copy
    // and the clone is the one to make the state changes
    private bool _dualDirection;
    /// <summary>
    /// Single launches start startOffset units ahead in the facing direction; dual launches start
    /// at the object itself.
    /// </summary>
    private Vector2 Origin => _dualDirection 
        ? transform.position
        : transform.position.PlusX(startOffset * _facingDirection);

    [UsedImplicitly]
    public void SetLaunchType() => _dualDirection = InputProvider.Vertical.DigitalValue < 0;

    [UsedImplicitly]
    public void Initiate() {
        var instance = Instantiate(this, transform.position, Quaternion.identity);
        // Instantiate copies only serialized fields, so this private flag has to be passed on by
        // hand.
        instance._dualDirection = _dualDirection;
        instance.InitiateAsInstance();
    }

    private void InitiateAsInstance() {
        _facingDirection = aoe.HitDealer.FacingDirection;
        
        _xFront = _xBack = Origin.x;
        // The strip's height comes from the caster's y position, not from the ground the walkers
        // snap to.
        _y = aoe.HitDealer.Position.y;

        // The walker's Awake has already run inside Instantiate, so its floor snap and its choice
        // to start moving use the prefab's own velocity and acceleration. Its movement loop reads
        // the values set below from the next frame on.
        _walkerForward = Instantiate(walkerPrefab, Origin, Quaternion.identity);
        _walkerForward.Direction = _facingDirection;
        _walkerForward.Velocity = velocitySingular;
        _walkerForward.Acceleration = accelerationSingular;

        if (_dualDirection) {
            _walkerBack = Instantiate(walkerPrefab, Origin, Quaternion.identity);
            _walkerBack.Direction = -_facingDirection;
            _walkerBack.Velocity = velocityDual;

            // In dual mode both walkers use the dual speed and acceleration, which overwrite the
            // single values just assigned.
            _walkerForward.Velocity = velocityDual;
            
            _walkerBack.Acceleration = accelerationDual;
            _walkerForward.Acceleration = accelerationDual;
        }

        _shouldUpdatePath = true;
        StartCoroutine(UpdatePathState());
        StartCoroutine(ExplodeAfterDelay());
        pathPFX.Play();
    }

    private void Explode() {
        // Clearing the flag ends the path loop at its next 0.1 s tick, and that loop then destroys
        // the crack sprites.
        _shouldUpdatePath = false;
        
        pathPFX.Stop();

        // A walker that has already destroyed itself tests false here, so the edge keeps the last
        // position sampled by the path loop.
        if (_walkerForward) {
            _xFront = _walkerForward.transform.position.x;
            Destroy(_walkerForward.gameObject);
            _walkerForward = null;
        }

        if (_walkerBack) {
            _xBack = _walkerBack.transform.position.x;
            Destroy(_walkerBack.gameObject);
            _walkerBack = null;
        }

        // For example, with _xFront=260, _xBack=100, _y=0 and height=40, the box is 160 by 40 with
        // its world centre at (180, 20), so its bottom edge sits on _y.
        SetCollider(_xFront, _xBack, _y, height);
        foreach (var p in explodePFX) {
            p.transform.position = new Vector2(MidPointX, _y);

            var shape = p.shape;
            shape.radius = Width / 2;
            
            p.Play();
        }
        
        onExplode.Invoke();
        // Overlaps are checked only after the collider has been resized to the final strip.
        aoe.DetectOverlapsOneFrame();
    }

    private void SetCollider(float x1, float x2, float y, float h) {
        var half = new Vector2(MidPointX, y + h * 0.5f);
        col.size = new Vector2(Width, h);
        // The world-space centre is turned into an offset in the collider's local space; the size
        // is not converted.
        col.offset = col.transform.InverseTransformPoint(half);
    }

    private IEnumerator ExplodeAfterDelay() {
        yield return new WaitForSeconds(delay);
        Explode();
        yield return new WaitForSeconds(4f);
        Destroy(gameObject);
    }

    // When launched in a single direction, the forward walker instance is the one that continues
    // to move. When moving in both directions, it effectively triggers twice
    private GroundAilment _walkerForward;
    private GroundAilment _walkerBack;
    private bool _shouldUpdatePath;
    private int _facingDirection;

    private IEnumerator UpdatePathState() {
        var crackForward = Instantiate(crackPrefab, Origin, Quaternion.identity);
        // The cracks start at zero length and are stretched on each tick.
        crackForward.size = crackForward.size.WithX(0);
        SpriteRenderer crackBack = null;
            
        if (_dualDirection) {
            crackBack = Instantiate(crackPrefab, Origin, Quaternion.identity);
            crackBack.transform.localScale = crackBack.transform.localScale.WithX(-1);
            crackBack.size = crackBack.size.WithX(0);
        }
        else if (_facingDirection == -1) {
            // In single mode the one crack is mirrored for a leftward launch.
            crackForward.transform.localScale = crackForward.transform.localScale.WithX(-1);
        }

        while (_shouldUpdatePath) {
            if (_walkerForward)
                _xFront = _walkerForward.transform.position.x;
            if (_walkerBack)
                _xBack = _walkerBack.transform.position.x;
                
            pathPFX.transform.position = new Vector2(MidPointX, _y);

            var shape = pathPFX.shape;
            shape.radius = Width / 2;

            var emission = pathPFX.emission;
            // The emission rate scales with the strip length, so a strip 100 units wide emits at a
            // multiplier of 20.
            emission.rateOverTimeMultiplier = Width / 5;

            if (_dualDirection) {
                // The mirrored crack is always paired with the walker whose Direction is -1: the
                // back walker when facing 1, and the forward walker otherwise. Each crack's length
                // is measured from this object's x.
                if (_facingDirection == 1) {
                    crackBack.size = crackBack.size.WithX(Mathf.Abs(transform.position.x - _xBack));
                    crackForward.size = crackForward.size.WithX(Mathf.Abs(transform.position.x - _xFront));
                }
                else {
                    crackBack.size = crackBack.size.WithX(Mathf.Abs(transform.position.x - _xFront));
                    crackForward.size = crackForward.size.WithX(Mathf.Abs(transform.position.x - _xBack));
                }
            }
            else
                crackForward.size = crackForward.size.WithX(Width);

            // update tick
            yield return new WaitForSeconds(.1f);
        }

        Destroy(crackForward.gameObject);
        if (crackBack)
            Destroy(crackBack.gameObject);
    }
}
