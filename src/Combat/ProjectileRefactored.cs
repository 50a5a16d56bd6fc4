/*
 * Moves a 2D projectile through its Rigidbody2D toward either a followed Transform or a far-away
 * fixed point. Start caches the transform and reads the target position. If the projectile is
 * already active, Start gives it a starting velocity along the line to the target; an inactive one
 * waits until Activate switches it on after activateDelay. While active, Update refreshes the
 * target in Homing mode and recomputes the offset and direction that Rotate and Move share. It
 * fires onReachTarget when close, and otherwise turns and accelerates the body. Fixed mode faces
 * the target directly; Homing mode turns gradually and pushes along its own facing.
 */
using UnityEngine;
using System.Collections;

using UltEvents;
using UnityEngine.Serialization;

namespace Combat {
    public class ProjectileRefactored : MonoBehaviour {
        /// <summary>
        /// The reach test compares squared distances, so 36 means within 6 units while standing
        /// still. The speed factor widens this for fast projectiles: at 1000 units/s the squared
        /// speed of 1,000,000 times 0.0001 adds 100, giving a radius of sqrt(136), about 11.7.
        /// </summary>
        private const int REACHED_TARGET_SQR_THRESHOLD = 36;        
        private const float REACHED_TARGET_SQR_SPEED_FACTOR = 0.0001f;

        [SerializeField] protected Rigidbody2D body;

        [SerializeField] private Transform target;
        [SerializeField] private bool active = true;

        public enum AimMode {
            Fixed,
            Homing
        }
        
        [SerializeField] AimMode aimMode;
        
        [SerializeField] private bool useBasic = true;

        // Events
        
        [SerializeField] UltEvent onActivated;
        [SerializeField] UltEvent onReachTarget;
        [SerializeField] UltEvent onDestroy;
        [SerializeField] float activateDelay;
    
        [Header("Basic")]        
        [Range(0f, 5000f)]
        [SerializeField] float speed = 1000f;

        [Range(0f, .95f)]
        [SerializeField] float responsiveness = 0.5f;

        [MinMaxRange(0f, 500f)]
        [SerializeField] MinMaxRange initialMoveSpeed;

        [Header("Advanced")]
        [SerializeField] private float moveAcceleration;
        /// <summary>
        /// Move clamps the velocity to this every active frame, so an Init speed above it is cut
        /// back on the first Update after Init.
        /// </summary>
        [FormerlySerializedAs("maxMoveSpeed")] [SerializeField] private float moveSpeedMax;

        [SerializeField] private float rotationSpeed;
        [SerializeField] private float rotationAcceleration;
        [FormerlySerializedAs("maxRotationSpeed")] [SerializeField] private float rotationSpeedMax;

        /// <summary>
        /// targetPos, diff and direction are shared state. CalculateDiffAndDirection rewrites diff
        /// and direction from targetPos, and Update, Rotate and Move read them. direction is the
        /// unit offset, and it is zero when the projectile sits on the target.
        /// </summary>
        private Vector2 targetPos;
        private Vector2 direction;
        private Vector2 diff;

        private Transform thisTransform;

        public void Activate() {
            StartCoroutine(ActivateTimer());
        }

        /// <summary>
        /// active is checked both before and after the wait. An already active projectile, or one
        /// activated by another call during the delay, therefore does not run onActivated or Init
        /// again.
        /// </summary>
        IEnumerator ActivateTimer() {
            if (active) yield break;
            yield return new WaitForSeconds(activateDelay);
            if (active) yield break;
            active = true;
            onActivated.Invoke();
            Init();
        }

        public void SetTarget(Transform target) {
            this.target = target;
            UpdateTargetPos();
        }

        /// <summary>
        /// The target point is placed 10000 units along dir from the current position, so the
        /// projectile practically never reaches it. dir is not normalised, so its length scales
        /// that distance: dir (0,1) from (2,3) gives (2,10003).
        /// </summary>
        public void SetDirection(Vector2 dir) {
            if (aimMode != AimMode.Fixed) {
                Debug.Log("The projectile is not in fixed target mode, set target instead!", gameObject);
                return;
            }
            targetPos = (Vector2) transform.position + dir * 10000f;
        }

        public void SetInitialSpeed(MinMaxRange s) {
            initialMoveSpeed = s;
        }

        public void Destroy() {
            onDestroy.Invoke();
        }

        public Vector2 velocity {
            get => body.velocity;
            set => body.velocity = value;
        }
        
        public void RotateTowardsLocal(Vector2 point) 
        {        
            var normalized = point.normalized;
            // Atan2 measures from +x, and subtracting 90 makes the local up axis point along the
            // vector. For example, (1,0) gives -90 degrees, which turns up to face right.
            float angle = Mathf.Atan2(normalized.y, normalized.x) * Mathf.Rad2Deg - 90f;

            // Change the rotation of the attached object
            transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        }
    
        void Start () {
            thisTransform = transform;
            UpdateTargetPos();
            if (active) Init();
        }

        /// <summary>
        /// Init sets the velocity at a random speed from initialMoveSpeed along the current
        /// direction without turning the transform. It relies on thisTransform, which Start
        /// assigns.
        /// </summary>
        void Init() {
            // move forward (not aim) after init
            CalculateDiffAndDirection();
            body.velocity = initialMoveSpeed.GetRandomValue() * direction;
        }

        void Update () {
            if (!active) return;

            if (aimMode == AimMode.Homing) UpdateTargetPos();
            
            CalculateDiffAndDirection();
            
            // Returning here skips rotation and movement, so the body keeps its last velocity.
            // onReachTarget fires again on every frame that the projectile is in range and still
            // active.
            if (diff.sqrMagnitude < REACHED_TARGET_SQR_THRESHOLD + body.velocity.sqrMagnitude * REACHED_TARGET_SQR_SPEED_FACTOR) {
                onReachTarget.Invoke();
                return;
            }


            if (aimMode == AimMode.Homing) 
                Rotate();
            else transform.up = direction;// directly aim at the pos instead of rotating
            Move();
        }

        void UpdateTargetPos() {
            // Without a target, targetPos keeps its previous value, such as the point set by
            // SetDirection.
            if (!target) return;
            targetPos = target.position;
        }

        void CalculateDiffAndDirection() {
            diff = targetPos - (Vector2) thisTransform.position;
            direction = diff.normalized;
        }

        void Rotate() 
        {
            // ROTATIONS IN QUATERNIONS
            var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90f;
            var targetRotation = Quaternion.AngleAxis(angle, Vector3.forward);
            // The Slerp factor is deltaTime times rotationSpeed, so each frame covers that
            // fraction of the remaining angle. rotationSpeed itself then grows by
            // rotationAcceleration per second up to rotationSpeedMax, and this changes the
            // serialized value at runtime.
            transform.rotation = Quaternion.Slerp(transform.rotation,
                targetRotation,
                Time.deltaTime * rotationSpeed);
            rotationSpeed = Mathf.Min(rotationSpeedMax, rotationSpeed + rotationAcceleration * Time.deltaTime);
        }

        void Move() {
            // Fixed mode accelerates straight toward the target. Homing mode accelerates along the
            // current facing, so the path curves as Rotate turns the transform.
            var targetDirection = aimMode == AimMode.Fixed ? direction : LocalForwardVector;
            Vector2 v = body.velocity + moveAcceleration * Time.deltaTime * targetDirection;
            body.velocity = Vector2.ClampMagnitude(v, moveSpeedMax);
        }

        Vector2 LocalForwardVector => transform.up;
    }
}
