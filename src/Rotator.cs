/*
 * Either spins the object around z at a fixed speed or turns its up axis toward a target at a
 * capped rate, with an optional starting orientation. OnEnable picks the speed, with a random sign
 * if enabled. Start and every later enable apply the starting orientation, and _hasStartBeenCalled
 * keeps the first enable, which runs before Start, from doing it twice.
 */
using JetBrains.Annotations;
using UnityEngine;

public class Rotator : MonoBehaviour {
    [SerializeField] private float rotationSpeed = 1f;
    [SerializeField] private bool initToTarget = true;
    [SerializeField] private bool towardsATarget;
    [SerializeField] private Transform target;
    [SerializeField] private bool initToCustomRotation;
    [SerializeField] private bool snapshotTargetDirection;
    [SerializeField] private bool randomizeDirectionOnEnable;
    
    [SerializeField] public Transform initRotation;
    [SerializeField] private bool initToRandomRotation;

    private bool _hasStartBeenCalled;
    public float RotationSpeedFinal { get; set; }
    
    [UsedImplicitly]
    public Transform Target { get => target; set => target = value; }
    [UsedImplicitly]
    public Transform InitRotation  { get => initRotation; set => initRotation = value; }
    
    [UsedImplicitly]
    // For restoring data from serialization
    public bool InverseRotationSpeed { get; set; }

    void OnEnable() {
        RotationSpeedFinal = rotationSpeed;
        if (randomizeDirectionOnEnable)
            RotationSpeedFinal = Random.Range(0, 2) == 0 ? rotationSpeed : -rotationSpeed;
        if (_hasStartBeenCalled)
            OnStartOrEnable();
    }

    void Start() {
        _hasStartBeenCalled = true;
        OnStartOrEnable();
    }

    /// <summary>
    /// Order matters: a random rotation is applied first, a custom rotation then replaces it, and
    /// aiming at the target happens only when no custom rotation is used.
    /// </summary>
    void OnStartOrEnable() {
        if (initToRandomRotation)
            transform.up = Random.insideUnitCircle;
            
        if (initToCustomRotation) {
            // With initToCustomRotation set but no transform assigned, the method returns without
            // aiming at the target.
            if (!initRotation)
                return;
            transform.up = initRotation.up;
            return;
        }
        
        if (!initToTarget)
            return;
        
        if (!target) 
            return;
        
        transform.up = (target.position - transform.position).normalized;
    }

    void Update() {
        // snapshotTargetDirection forces plain spinning, so the target is then used only for the
        // starting aim.
        if (!towardsATarget || snapshotTargetDirection) {
            // The speed is in radians per second and is converted to degrees, so a speed of 1
            // turns about 57.3 degrees per second.
            var value = (InverseRotationSpeed ? -RotationSpeedFinal : RotationSpeedFinal) * Mathf.Rad2Deg * Time.deltaTime;
            transform.Rotate(0, 0, value);
        }
        else {
            if(!target || snapshotTargetDirection)
                return;
            
            var direction = (target.position - transform.position).normalized;
            // The up axis turns at most RotationSpeedFinal radians per second toward the target,
            // with no change in length.
            transform.up = Vector3.RotateTowards(transform.up, direction, RotationSpeedFinal * Time.deltaTime,
                0);   
        }
    }
}
