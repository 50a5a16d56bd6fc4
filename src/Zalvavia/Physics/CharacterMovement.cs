/*
 * Defines the shared contract for character movers. Subclasses supply the force, gravity and
 * position API declared abstract here. This base owns the grounding events, the collision detector
 * reference, the lock flag that gates mutators, and the tick length. OnEnable runs Init, which
 * picks the tick length from the object's tag, caches the box collider and animator, and copies
 * the collider's world bounds into the detector. Grounded changes go through the IsGrounded
 * setter, which notifies listeners, and the nested Force class holds one clamped force accumulator
 * that reacts to the detector's contact flags.
 */
using System;
using UltEvents;
using UnityEngine;
using UnityEngine.Serialization;

namespace Zalvavia.Physics
{
    public abstract class CharacterMovement : MonoBehaviour
    {
        /// <summary>
        /// Length in seconds of one simulation tick; per-second velocities are multiplied by it, so
        /// 100 units per second moves 1.6 units per tick.
        /// </summary>
        public const float FIXED_DELTA_TIME = 0.016f;
        public const int PIXELS_PER_METER = 22;
        protected const float FIXED_DELTA_TIME_ENEMY = 0.016f;
        /// <summary>
        /// Tick length actually used, assigned in Init: the "Player" tag takes FIXED_DELTA_TIME and
        /// any other tag takes FIXED_DELTA_TIME_ENEMY; it stays zero until Init runs.
        /// </summary>
        protected float FIXED_DELTA_TIME_OPTIMIZED_IF_ENEMY;

        [FormerlySerializedAs("OnGrounded")]
        public UltEvent onGrounded;

        [FormerlySerializedAs("OnUngrounded")]
        public UltEvent onUngrounded;

        [SerializeField]
        private CharacterCollisionDetector collision;

        [Space]
        [SerializeField]
        private bool _isGrounded;

        /// <summary>
        /// Static, so assigning it on one character changes it for every mover.
        /// </summary>
        public static LayerMask Ground { get; set; }
        /// <summary>
        /// Fetched on first access, then served from the body field.
        /// </summary>
        public Rigidbody2D Body => body ?? (body = GetComponent<Rigidbody2D>());
        public bool LockPositionX { get; set; }

        [SerializeField]
        protected bool affectedByGravity = true;

        public bool GravityDamping { get; set; } = false;
        public bool CollidingRight => Collision.Right;
        public bool CollidingBottomRight => Collision.BelowRight;
        public bool CollidingLeft => Collision.Left;
        public bool CollidingBottomLeft => Collision.BelowLeft;
        public bool CollidingBelow => Collision.Below;
        public Vector2 ControlledMovement => controlledMovement;

        /// <summary>
        /// While true, the gravity setter and the subclass's force and controlled-movement mutators
        /// return without changing anything.
        /// </summary>
        public bool MovementForcesAndGravityLocked { get; set; }

        [SerializeField]
        [ReadOnly]
        protected Vector2 controlledMovement;

        protected Rigidbody2D body;
        protected Animator animator;

        public float TimeMidAir { get; set; }

        public bool AffectedByGravity
        {
            get => affectedByGravity;
            // Ignored while locked; turning gravity off also clears all forces through StopForces
            // unless dontStopForcesOnGravityDisable is set.
            set
            {
                if (MovementForcesAndGravityLocked) return;
                affectedByGravity = value;
                if (!value && !dontStopForcesOnGravityDisable) StopForces();
            }
        }

        public CharacterCollisionDetector Collision => collision;
        public BoxCollider2D BoxCol { get; private set; }

        public bool IsGrounded
        {
            get => _isGrounded;
            // Invokes the event before storing the value, so listeners still read the previous
            // state, and it fires on every assignment, not only on a change.
            protected set
            {
                if (value) onGrounded.Invoke();
                else onUngrounded.Invoke();
                _isGrounded = value;
            }
        }

        // how much force to add onto the objects we push
        [SerializeField]
        protected float characterPushForceBase = 10f;

        #region Force Struct

        /// <summary>
        /// Accumulates one force vector bounded by a per-instance maximum and reduces it on
        /// contact, using the detector it was built with.
        /// </summary>
        [Serializable]
        internal class Force
        {
            private const float WALL_ABSORPTION = 0.95f;
            private const float CEILING_ABSORPTION = .25f;

            private readonly CharacterCollisionDetector _collision;
            private readonly Vector2 _maxAbsoluteValue;
            public Vector2 value;

            public float X => value.x;
            public float Y => value.y;

            public Force(CharacterCollisionDetector collision, Vector2 maxAbsoluteValue)
            {
                _collision = collision;
                _maxAbsoluteValue = maxAbsoluteValue;
            }

            public void Stop() => value = Vector2.zero;

            public void StopY() => value.y = 0f;

            public void StopX() => value.x = 0f;

            /// <summary>
            /// Runs once per tick: downward force becomes zero on ground, upward force keeps 25%
            /// against a ceiling, and force into a wall keeps 95%, so 100 into a right wall becomes
            /// 95, then 90.25.
            /// </summary>
            public void ApplyCollisionForceAbsorbtion()
            {
                if (_collision.Below && value.y < 0f) value.y = 0f;
                if (_collision.Above && value.y > 0f) value.y *= CEILING_ABSORPTION;
                if (_collision.Left && value.x < 0f) value.x *= WALL_ABSORPTION;
                if (_collision.Right && value.x > 0f) value.x *= WALL_ABSORPTION;
            }

            /// <summary>
            /// Lerps x toward zero by the ground collider's friction times the body material's
            /// friction; Mathf.Lerp clamps the factor to 0..1, so 0.4 and 0.5 give 0.2 and turn 100
            /// into 80. It reads the below collider, so it needs ground contact.
            /// </summary>
            public void ApplyGroundFriction(float nativeFriction)
            {
                float friction = _collision.Below.collider.friction * nativeFriction;
                value.x = Mathf.Lerp(value.x, 0, friction);
            }

            /// <summary>
            /// The sum is clamped between the negative and positive maximum vectors.
            /// </summary>
            public void Add(Vector2 force) => value = (value + force).Clamped(-_maxAbsoluteValue, _maxAbsoluteValue);

            /// <summary>
            /// Lets a Force stand in vector sums wherever a Vector2 is expected.
            /// </summary>
            public static implicit operator Vector2(Force collision) => collision.value;
        }

        #endregion

        public abstract void MultiplyTotalForce(float multi);
        public abstract float Gravity { get; set; }
        public abstract Vector2 TotalForce { get; }
        public abstract Vector2 TotalVelocity { get; }
        public abstract Vector2 AvgVelocity { get; protected set; }
        public abstract Vector2 AvgVelocity5Frames { get; protected set; }
        public abstract void StopForcesX();
        public abstract void StopForcesY();
        public abstract void StopForces();
        public abstract int TicksLeftUntilGravityRestores { get; protected set; }
        public abstract void DisableGravityForTicks(int minTicks);
        public abstract void RestoreDisabledGravity();
        public abstract void SetCharacterPushDir(Vector2 dir);
        public abstract void AddForce(Vector2 force);
        public abstract void AddForceX(float force);
        public abstract void AddForceY(float force);
        public abstract void SetPosition(Vector2 pos);
        public abstract void MoveNextPosition(Vector2 translation);
        public abstract void AddForceOverTicks(Vector2 force, int frames, Action callback = null);
        public abstract void StopAddingForceOverTicks();
        public abstract void SetControlledMovement(Vector2 value);
        public abstract void SetControlledMovementX(float x);
        public abstract void SetControlledMovementY(float y);
        public abstract void JumpDownFromOneWay();

        public void AddForce(float forceX, float forceY) => AddForce(new Vector2(forceX, forceY));

        protected Vector2 _forceToAddOverTime = new Vector2();
        protected float _framesLeftToAddForce = 0;

        protected System.Action _overTimeForceEndedCallback = null;

        private Transform _transform;

        public bool dontStopForcesOnGravityDisable = false;

        protected virtual void OnEnable() => Init();

        /// <summary>
        /// Runs on every enable, so components are fetched again and the detector's bounds
        /// refreshed each time.
        /// </summary>
        protected virtual void Init()
        {
            FIXED_DELTA_TIME_OPTIMIZED_IF_ENEMY =
                CompareTag("Player") ? FIXED_DELTA_TIME : FIXED_DELTA_TIME_ENEMY;
            BoxCol = GetComponent<BoxCollider2D>();
            animator = GetComponent<Animator>();
            UpdateBoxBounds();
        }

        /// <summary>Updates collider AND collision</summary>
        public void SetBoxBounds(Vector2 offset, Vector2 size)
        {
            // After resizing, the detector gets the new bounds and re-runs detection at the
            // transform position, so contacts match the new box at once rather than at the next
            // tick.
            if (!BoxCol) return;
            BoxCol.offset = offset;
            BoxCol.size = size;
            UpdateBoxBounds();
            Collision.Update(transform.position);
        }

        private void UpdateBoxBounds()
        {
            // Without a box collider the detector keeps its previous bounds, while baseobjdmg is
            // set to the object's name either way.
            if (BoxCol) collision.ColliderBounds = BoxCol.bounds.ToRect();
            collision.baseobjdmg = name;
        }
    }
}
