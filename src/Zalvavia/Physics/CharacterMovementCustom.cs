/*
 * Moves a character kinematically from the animator's move callback, combining a fixed-tick
 * simulation of forces and input with per-frame root motion. Frame time is accumulated into ticks
 * of 0.016 s. Each tick walks _currentPosition toward _nextPosition in steps of at most 5 units
 * while refreshing collision, updates drag, friction and gravity on the external and gravity Force
 * accumulators, then computes the next target from the summed velocities, snaps it to ground and
 * clamps it against contacts. Between ticks the drawn position is interpolated from current to
 * next, then root motion plus lag catch-up is applied in collision-clamped chunks that shift both
 * positions. Grounding changes happen inside every collision refresh, and Init must run before the
 * first move callback because it builds both Force objects.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;


namespace Zalvavia.Physics
{
    [ExecuteInEditMode]
    public class CharacterMovementCustom : CharacterMovement
    {
        #region Inspector Settings

        public float gravityValue = -9.8f;

        /// <summary>
        /// Per-axis caps handed to the external Force in Init.
        /// </summary>
        [SerializeField]
        private Vector2 maxExternalForce = new Vector2(1000f, 1000f);

        [FormerlySerializedAs("_maxGravityForce")]
        [SerializeField]
        private Vector2 maxGravityForce = new Vector2(380f, 380f);

        /// <summary>
        /// Rebuilt in Init with the detector and its cap, replacing any serialized instance.
        /// </summary>
        [SerializeField]
        [ReadOnly]
        private Force externalForce;

        [SerializeField]
        [ReadOnly]
        private Force gravityForce;

        /// <summary>
        /// The linear drag.
        /// </summary>
        public float Drag { get; set; } = 1f;

        [SerializeField]
        [ReadOnly]
        private MovingObject movingPlatform;

        /// <summary>
        /// Scales only the x part of root motion.
        /// </summary>
        [SerializeField] [ReadOnly] 
        private float rootMotionMultiplier = 1f;

        [SerializeField]
        private bool preventFallingFromRootMotion;

        [SerializeField]
        private bool isPlayer;

        /// <summary>
        /// Seconds of frame time after which OnAnimatorMove also refreshes collision.
        /// </summary>
        private float _timeSinceUpdateCollisionInterval = 0.100f;

        /// <summary>The max distance to chip away per second in the case that the local avar is behind due to lag reasons</summary>
        private readonly Vector2 _maxCatchUpPerSecond = new(1900f, 1300f);

        #endregion

        /// <summary>
        /// Per-tick linear drag is the force times the multiplier times Drag, limited by the cap,
        /// and the caps scale with Drag.
        /// </summary>
        private const float LINEAR_DRAG_MULTI_AIR = 0.04f;
        private const float LINEAR_DRAG_MULTI_GROUNDED = 0.1f;
        private float LINEAR_DRAG_CAP_AIR => 8f * Drag;
        private float LINEAR_DRAG_CAP_GROUNDED => 20f * Drag;
        /// <summary>
        /// Subtracted from x after linear drag each tick. It is also the upward nudge used to step
        /// over a wall jut.
        /// </summary>
        private const float LINEAR_DRAG_FLAT = 1.5f;

        private const float ONE_WAY_JUMP_OFF_DELAY = 0.2f;
        private const float MOVING_PLATFORM_UNGROUND_IGNORE_DELAY = 0.3f;
        /// <summary>
        /// Seconds of air time over which damped gravity rises from zero to full strength.
        /// </summary>
        private const float GRAVITY_DAMPING_DURATION = 15f;

        // Physics-based (+ non-root motion based) positioning
        private Vector2 _currentPosition;
        /// <summary>
        /// _currentPosition is where the last tick ended and _nextPosition the target of the coming
        /// tick; the drawn position lies between them.
        /// </summary>
        private Vector2 _nextPosition;
        private float _timeSinceFixedStep;
        private Vector2 _accumulatedAnimatorDeltaPos;

        private float _lastGroundY;

        /// <summary>
        /// Only x is set, by SetCharacterPushDir, while both components feed the per-tick velocity
        /// sum.
        /// </summary>
        private Vector2 _charPushForce;

        // Snapping safety constant
        private const float maxMoveStep = 5f;
        /// <summary>
        /// Per-axis step limit while moving, so collision is re-checked at least every 5 units of
        /// travel.
        /// </summary>
        private const float maxMoveStepSqr = maxMoveStep * maxMoveStep;

        /// <summary>
        /// Position written to the transform at the end of each frame, and the reference
        /// ClampPositionByCollision compares against.
        /// </summary>
        private Vector3 _transformPosCached;

        private float _timeSinceUpdateCollision;
        public float DragCap => !IsGrounded ? LINEAR_DRAG_CAP_AIR : LINEAR_DRAG_CAP_GROUNDED;
        public float DragMulti => !IsGrounded ? LINEAR_DRAG_MULTI_AIR : LINEAR_DRAG_MULTI_GROUNDED;

        public void StopGravityForce() => gravityForce.Stop();
        public bool PreventFallingFromRootMotion { get => preventFallingFromRootMotion; set => preventFallingFromRootMotion = value; }
        public float FallBeginY { get; set; }
        /// <summary>
        /// This is the height set by the last fall 
        /// that caused IsGrounded to be true.
        /// When not grounded, the value is 0, and is
        /// updated when IsGrounded sets to true.
        /// 
        /// A value for how far the player fell the last time they landed on the ground.
        /// 
        /// </summary>
        public float FallHeight { get; set; }

        public bool YDragEnabled { get; set; }

        public bool IgnoreCharacters
        {
            get => Collision.IgnoreCharacters;
            set => Collision.IgnoreCharacters = value;
        }

        public bool DoesntPushOtherCharacters
        {
            get => Collision.DoesntPushOtherCharacters;
            set => Collision.DoesntPushOtherCharacters = value;
        }

        public override Vector2 TotalForce => externalForce.value + gravityForce.value;

        public override void MultiplyTotalForce(float multi)
        {
            externalForce.value *= multi;
            gravityForce.value *= multi;
        }

        /// <summary>
        /// Adds the animator's last delta position to the per-second terms; used for the smoothed
        /// averages and the ground-snap check.
        /// </summary>
        public override Vector2 TotalVelocity => controlledMovement + externalForce + gravityForce +
                                                 (Vector2)animator.deltaPosition;

        public override Vector2 AvgVelocity { get; protected set; }
        public override Vector2 AvgVelocity5Frames { get; protected set; }
        public override float Gravity { get => gravityValue; set => gravityValue = value; }

        public float RootMotionMultiplier { get => rootMotionMultiplier; set => rootMotionMultiplier = value; }

        public override int TicksLeftUntilGravityRestores { get; protected set; } = 0;

        public float LastGroundY => _lastGroundY;
        public Vector2 CatchupRemaining { get; set; }

        public void ResetFallBeginY() => FallBeginY = transform.position.y;

        /// <summary>
        /// Clears forces and motion and lifts the lock. Gravity is switched on through the field,
        /// bypassing the setter's force clearing. All positions are then synced to the transform
        /// and collision refreshed, which may ground or unground.
        /// </summary>
        public void ResetState()
        {
            externalForce.Stop();
            gravityForce.Stop();
            MovementForcesAndGravityLocked = false;
            affectedByGravity = true;

            _charPushForce = Vector2.zero;
            controlledMovement = Vector2.zero;
            _nextPosition = transform.position;
            _currentPosition = transform.position;
            _timeSinceUpdateCollision = 0;
            _transformPosCached = transform.position;

            UpdateCollision();
        }

        public override void StopForces()
        {
            if (MovementForcesAndGravityLocked) return;
            externalForce.Stop();
            gravityForce.Stop();
        }

        public override void StopForcesX()
        {
            if (MovementForcesAndGravityLocked) return;
            externalForce.StopX();
        }

        /// <summary>
        /// Clears the whole gravity force, not only its y, along with external y.
        /// </summary>
        public override void StopForcesY()
        {
            if (MovementForcesAndGravityLocked) return;
            externalForce.StopY();
            gravityForce.Stop();
        }

        public override void AddForce(Vector2 force)
        {
            if (MovementForcesAndGravityLocked) return;
            externalForce.Add(force);
        }

        public override void AddForceX(float force)
        {
            if (MovementForcesAndGravityLocked) return;
            // A zero force returns before any add or clamp.
            if (force == 0f) return;
            externalForce.Add(new Vector2(force, 0f));
        }

        public override void AddForceY(float force)
        {
            if (MovementForcesAndGravityLocked) return;
            externalForce.Add(new Vector2(0f, force));
        }

        /// <summary>
        /// Setting current and next to the same point keeps interpolation from sweeping the
        /// character back from its old spot.
        /// </summary>
        public override void SetPosition(Vector2 pos)
        {
            _currentPosition = pos;
            _nextPosition = pos;
            transform.position = pos;
            UpdateCollision();
        }

        /// <summary>
        /// Shifts only the tick target, so the change appears through interpolation and the next
        /// tick's collision-checked walk. When grounded with edge prevention on, x is dropped if
        /// the foot on that side has no ground, for example moving left with no bottom-left
        /// contact.
        /// </summary>
        public override void MoveNextPosition(Vector2 delta)
        {
            if (preventFallingFromRootMotion && IsGrounded)
            {
                // filter out falling off edges by root motion: 
                // simple check if base (i.e. feet) points are colliding with ground
                if ((delta.x < 0 && !CollidingBottomLeft) || (delta.x > 0 && !CollidingBottomRight))
                    delta = delta.WithX(0);
            }

            _nextPosition += delta;
        }

        /// <summary>
        /// Ignoring characters clears both components; otherwise x becomes dir.x times
        /// characterPushForceBase, so dir.x of -1 gives -10 with the default base.
        /// </summary>
        public override void SetCharacterPushDir(Vector2 dir)
        {
            if (IgnoreCharacters)
            {
                _charPushForce = Vector2.zero;
                return;
            }
            _charPushForce.x = dir.x * characterPushForceBase;
        }

        public override void AddForceOverTicks(Vector2 force, int frames, Action callback = null)
        {
            throw new NotSupportedException();
        }

        public override void StopAddingForceOverTicks()
        {
            throw new NotSupportedException();
        }

        public override void SetControlledMovement(Vector2 value)
        {
            if (MovementForcesAndGravityLocked) return;
            controlledMovement = value;
        }

        public override void SetControlledMovementY(float y)
        {
            if (MovementForcesAndGravityLocked) return;
            controlledMovement.y = y;
        }

        public override void SetControlledMovementX(float x)
        {
            if (MovementForcesAndGravityLocked) return;
            controlledMovement.x = x;
        }

        public override void JumpDownFromOneWay()
        {
            // Only while grounded; the detector ignores one-way platforms for 0.2 s.
            if (IsGrounded) StartCoroutine(DisableOneWayCollision(ONE_WAY_JUMP_OFF_DELAY));
        }

        public override void DisableGravityForTicks(int frames)
        {
            // Goes through the AffectedByGravity setter, so it is ignored while locked and clears
            // forces unless dontStopForcesOnGravityDisable is set; UpdateForces counts the ticks
            // down and turns gravity back on at zero.
            AffectedByGravity = false;
            TicksLeftUntilGravityRestores = frames;
        }

        public override void RestoreDisabledGravity()
        {
            if (MovementForcesAndGravityLocked) return;
            AffectedByGravity = true;
            TicksLeftUntilGravityRestores = 0;
        }

        protected override void Init()
        {
            // Records the fall start, syncs both positions to the transform, and evaluates
            // grounding against the detector's current contacts. Setting applyRootMotion hands
            // root motion to OnAnimatorMove.
            base.Init();

            FallBeginY = transform.position.y;
            _nextPosition = _currentPosition = transform.position;
            UpdateGroundedState();
            animator.applyRootMotion = true;

            externalForce = new(Collision, maxExternalForce);
            gravityForce = new(Collision, maxGravityForce);
        }

#region Movement Routine (replacement for Update method)

        /// <summary>
        /// Unity calls this instead of applying root motion itself, because applyRootMotion is on.
        /// Ticks and root motion update the cached position first, the averages then use the fresh
        /// velocity, and the transform is written once.
        /// </summary>
        private void OnAnimatorMove()
        {
            float deltaTime = Time.deltaTime;
            _transformPosCached = transform.position;

            ApplyNonRootMotionMovement(deltaTime);
            ApplyRootMotionMovement();

            // Frame-rate independent exponential smoothing: at a 0.016 s frame the factor is about
            // 0.09, closing 9% of the gap per frame, while rate 50 closes about 55%.
            AvgVelocity = AvgVelocity +
                (TotalVelocity - AvgVelocity) * (1f - Mathf.Exp(-6f * deltaTime));

            AvgVelocity5Frames = AvgVelocity5Frames +
                (TotalVelocity - AvgVelocity5Frames) * (1f - Mathf.Exp(-50f * deltaTime));
            transform.position = _transformPosCached;

            _timeSinceUpdateCollision += deltaTime;
            if (_timeSinceUpdateCollision > _timeSinceUpdateCollisionInterval) UpdateCollision();
        }

        /// <summary>
        /// Runs as many whole ticks as the accumulated time holds and carries the remainder; 0.02 s
        /// runs one tick and leaves 0.004, so alpha is 0.25 and the drawn position sits a quarter
        /// of the way from current to next.
        /// </summary>
        private void ApplyNonRootMotionMovement(float deltaTime)
        {
            _timeSinceFixedStep += deltaTime;
            while (_timeSinceFixedStep >= FIXED_DELTA_TIME_OPTIMIZED_IF_ENEMY)
            {
                UpdateInternalPhysics();
                _timeSinceFixedStep -= FIXED_DELTA_TIME_OPTIMIZED_IF_ENEMY;
            }
            
            float alpha = _timeSinceFixedStep / FIXED_DELTA_TIME_OPTIMIZED_IF_ENEMY;
            _transformPosCached = Vector2.Lerp(_currentPosition, _nextPosition, alpha);
        }

        private void ApplyRootMotionMovement()
        {
            Vector2 deltaTotal = GetRootMotionDelta();

            // Make sure X is locked if the locked state is changed in the middle of the animation
            if (LockPositionX) deltaTotal.x = 0.0f;

            // Each pass re-clamps against the latest contacts, takes at most 5 units per axis, and
            // shifts the cached, current and next positions alike so interpolation doesn't undo
            // root motion. The loop ends once both axes are consumed or zeroed by a wall or
            // ceiling.
            while (deltaTotal.x != 0.0f || deltaTotal.y != 0.0f)
            {
                ClampDeltaByCollision(ref deltaTotal);
                float deltaX = Mathf.Clamp(deltaTotal.x, -maxMoveStep, maxMoveStep);
                float deltaY = Mathf.Clamp(deltaTotal.y, -maxMoveStep, maxMoveStep);
                // Move by one chunk 
                deltaTotal.x -= deltaX;
                deltaTotal.y -= deltaY;

                _transformPosCached.x += deltaX;
                _transformPosCached.y += deltaY;
                _currentPosition.x += deltaX;
                _currentPosition.y += deltaY;
                _nextPosition.x += deltaX;
                _nextPosition.y += deltaY;
                UpdateCollision();
            }
        }

        private void UpdateInternalPhysics()
        {
            // Completes the previous tick's motion first. Current moves toward next in steps of at
            // most 5 per axis, re-running detection and re-clamping next after each step, and
            // jumps straight to next once the rest is within 5 units. Only then are forces updated
            // and a new target computed.
            Vector2 deltaTotal = _nextPosition - _currentPosition;

            // Internal physics
            while (deltaTotal.x != 0 || deltaTotal.y != 0)
            {
                // Extract delta one chunk at a time
                float deltaX = Mathf.Clamp(deltaTotal.x, -maxMoveStep, maxMoveStep);
                float deltaY = Mathf.Clamp(deltaTotal.y, -maxMoveStep, maxMoveStep);
                _currentPosition.x += deltaX;
                _currentPosition.y += deltaY;
                UpdateCollision();

                // Clamp next position by the collision sides
                _nextPosition = ClampPositionByCollision(_nextPosition);

                // Finish once the remaining delta fits in one step
                deltaTotal = _nextPosition - _currentPosition;
                if (deltaTotal.sqrMagnitude <= maxMoveStepSqr)
                {
                    _currentPosition = _nextPosition;
                    UpdateCollision();
                    break;
                }
            }

            UpdateForces();
            _nextPosition = ApplyForcesAndInputMovement(_nextPosition);

            // Ground can only change in Y; acquire the Y coordinate from the grounds
            if (IsGrounded && TotalVelocity.y <= 0 && !Collision.AboveLeft && !Collision.AboveRight)
            {
                float groundY = Collision.Below.point.y;
                _nextPosition.y = groundY;
                _lastGroundY = groundY;
            }

            // Final clamp keeps the new target out of walls and under low ceilings.
            _nextPosition = ClampPositionByCollision(_nextPosition);
        }


#endregion

        #region Updates

        private void UpdateCollision()
        {
            // Detection always runs at _currentPosition, and grounding may then flip and fire the
            // events.
            Collision.Update(_currentPosition);
            UpdateGroundedState();
        }

        private void UpdateForces()
        {
            // Order per tick: count down gravity disablement, absorb external force on contacts,
            // apply x drag and optional y drag, absorb gravity force, then apply ground friction
            // or gravity.
            if (TicksLeftUntilGravityRestores > 0)
            {
                // restore immunity to gravity after ticks
                if (--TicksLeftUntilGravityRestores <= 0) AffectedByGravity = true;
            }

            externalForce.ApplyCollisionForceAbsorbtion();

            // Handle linear drag
            if (Mathf.Abs(externalForce.X) > 0)
            {
                float drag = externalForce.value.x * DragMulti * Drag;
                if (externalForce.X > 0)
                {
                    float minDrag = Mathf.Min(DragCap, drag);
                    // Zeroed instead of overshooting past zero when the drag exceeds the force.
                    if (externalForce.X < minDrag) externalForce.value.x = 0;
                    else externalForce.value.x -= minDrag;
                }
                else
                {
                    float maxDrag = Mathf.Max(-DragCap, drag);
                    if (externalForce.X > maxDrag) externalForce.value.x = 0;
                    else externalForce.value.x -= maxDrag;
                }

                // Handle flat drag
                if (externalForce.X > 0 && externalForce.X > LINEAR_DRAG_FLAT)
                    externalForce.value.x -= LINEAR_DRAG_FLAT;
                else if (externalForce.X < 0 && externalForce.X < -LINEAR_DRAG_FLAT)
                    externalForce.value.x += LINEAR_DRAG_FLAT;
                else externalForce.value.x = 0;
            }

            // The same linear drag for y when enabled, without the flat step.
            if (YDragEnabled)
            {
                if (Mathf.Abs(externalForce.Y) > 0)
                {
                    float drag = externalForce.value.y * DragMulti * Drag;
                    if (externalForce.Y > 0)
                    {
                        float minDrag = Mathf.Min(DragCap, drag);
                        if (externalForce.value.y < minDrag) externalForce.value.y = 0;
                        else externalForce.value.y -= minDrag;
                    }
                    else
                    {
                        float maxDrag = Mathf.Max(-DragCap, drag);
                        if (externalForce.value.y > maxDrag) externalForce.value.y = 0;
                        else externalForce.value.y -= maxDrag;
                    }
                }
            }
            
            gravityForce.ApplyCollisionForceAbsorbtion();

            // With the default gravity of -9.8, external y under 9.8 is zeroed while grounded, so
            // only upward forces at least that strong survive.
            if (IsGrounded)
            {
                // Refreshes the platform reference when standing on a different collider than the
                // stored platform's.
                if (MovingPlatformChanged) UpdateMovingPlatformRef();
                float nativeFriction = 0;
                if (Body.sharedMaterial) nativeFriction = Body.sharedMaterial.friction;
                externalForce.ApplyGroundFriction(nativeFriction);

                // Don't go through the ground
                if (externalForce.Y < -Gravity) externalForce.StopY();
                // Holding the fall start at the current height while grounded makes the next
                // FallHeight measure from the apex of that fall.
                FallBeginY = _currentPosition.y;
            }
            else if (AffectedByGravity)
            {
                // While airborne, FallBeginY keeps the highest point reached.
                FallBeginY = Mathf.Max(FallBeginY, _currentPosition.y);
                TimeMidAir += FIXED_DELTA_TIME_OPTIMIZED_IF_ENEMY;

                // Gradually ramp gravity up over the damping duration
                float gravityDampingMulti = GravityDamping ? TimeMidAir / GRAVITY_DAMPING_DURATION : 1;
                // Damping gives a multiplier of TimeMidAir / 15, about 0.064 after 60 ticks of
                // 0.016 s and 1 after 15 s.
                var gravity = new Vector2(0f, Gravity * gravityDampingMulti);
                // Give force to external forces, making the character fall faster
                if (externalForce.Y > 0) externalForce.Add(gravity);
                else gravityForce.Add(gravity);
            }
        }
        #endregion

        #region Grounding Logic

        private void UpdateGroundedState()
        {
            // Called after every detection refresh; at most one transition runs.
            if (ReadyToGround) Ground();
            else if (ReadyToUnground) Unground();
        }

        // Ready to ground when it is not grounded, has grounded colliders, has no above colliders and is falling
        private bool ReadyToGround => !IsGrounded && Collision.Below && !Collision.Above &&
                                                  (controlledMovement + TotalForce).y <= 0f;

        private bool ReadyToUnground => IsGrounded && !Collision.Below;

        
        /// <summary>
        /// Clears vertical force, snaps to the ground, and computes FallHeight before setting the
        /// flag, so onGrounded listeners can read it; an apex at 140 and a landing at 60 give 80.
        /// </summary>
        private void Ground()
        {
            externalForce.value.y = 0.0f;
            gravityForce.value.y = 0.0f;
            AlignWithGround();

            TimeMidAir = 0f;
            FallHeight = FallBeginY - _currentPosition.y;
            UpdateMovingPlatformRef();

            IsGrounded = true;
        }

        private void Unground()
        {
            // The old platform's collider becomes the detector's ignored below collider for 0.3 s.
            if (movingPlatform)
            {
                StartCoroutine(DisableCollisionWith(movingPlatform.Collider, MOVING_PLATFORM_UNGROUND_IGNORE_DELAY));
                movingPlatform = null;
            }

            FallHeight = 0f;
            IsGrounded = false;
        }

        private void AlignWithGround()
        {
            // Snaps y to the ground hit, re-runs detection there and snaps again, since the hit
            // can differ at the new spot. The cached and next y follow, so interpolation starts on
            // the ground.
            _currentPosition = _currentPosition.WithY(Collision.Below.point.y);
            Collision.Update(_currentPosition);
            _currentPosition = _currentPosition.WithY(Collision.Below.point.y);

            _transformPosCached = _currentPosition;
            _nextPosition.y = _currentPosition.y;
        }

#endregion


        /// <summary>
        /// True only with a stored platform whose collider differs from the one below.
        /// </summary>
        private bool MovingPlatformChanged => movingPlatform && movingPlatform.Collider != Collision.Below.collider;

        /// <summary>
        /// Null when the ground collider has no MovingObject component.
        /// </summary>
        private void UpdateMovingPlatformRef() => movingPlatform = Collision.Below.collider.GetComponent<MovingObject>();

        private Vector2 GetCatchup()
        {
            // The per-frame limit is the per-second maximum times delta time, scaled from half to
            // full as the remainder nears 45 in x or 20 in y. Mathf.Lerp clamps the factor, so
            // negative remainders use the half limit. At 0.016 s with 10 left in x the limit is
            // about 18.6, so all 10 is spent.
            float deltaTime = Time.deltaTime;
            float maxCatchUpX = _maxCatchUpPerSecond.x * deltaTime;
            float maxCatchUpY = _maxCatchUpPerSecond.y * deltaTime;

            maxCatchUpX = Mathf.Lerp(maxCatchUpX / 2, maxCatchUpX, CatchupRemaining.x / 45);
            maxCatchUpY = Mathf.Lerp(maxCatchUpY / 2, maxCatchUpY, CatchupRemaining.y / 20);


            Vector2 deltaThisFrame = new(Mathf.Clamp(CatchupRemaining.x, -maxCatchUpX, maxCatchUpX),
                                                        Mathf.Clamp(CatchupRemaining.y, -maxCatchUpY, maxCatchUpY));
            CatchupRemaining -= deltaThisFrame;
            return deltaThisFrame;
        }

        private Vector2 GetRootMotionDelta()
        {
            // Root motion for this frame: x scaled, catch-up added, then x dropped at an
            // unsupported edge just as in MoveNextPosition.
            Vector2 deltaRootMotion = animator.deltaPosition;

            deltaRootMotion.x *= RootMotionMultiplier;                // LOCAL SLOWING

            deltaRootMotion += GetCatchup();                          // LAG FIXING

            if (preventFallingFromRootMotion && IsGrounded)
            {
                // filter out falling off edges by root motion: 
                // simple check if base (i.e. feet) points are colliding with ground
                if ((deltaRootMotion.x < 0 && !CollidingBottomLeft) ||
                    (deltaRootMotion.x > 0 && !CollidingBottomRight))
                    deltaRootMotion = deltaRootMotion.WithX(0);
            }

            return deltaRootMotion;
        }

        private Vector2 ApplyForcesAndInputMovement(Vector2 newPosition)
        {
            // Integrates one tick: 100 controlled x plus 50 force over 0.016 s moves 2.4 units; x
            // keeps the incoming value while LockPositionX is on.
            if (!LockPositionX)
                // Make position progression physically based (This might bother with the root deltaMovement)
                newPosition.x = _currentPosition.x +
                                (controlledMovement.x + TotalForce.x + _charPushForce.x) * FIXED_DELTA_TIME_OPTIMIZED_IF_ENEMY;
            newPosition.y = _currentPosition.y +
                            (controlledMovement.y + TotalForce.y + _charPushForce.y) * FIXED_DELTA_TIME_OPTIMIZED_IF_ENEMY;
            return newPosition;
        }

        /// <summary> Wall colliders need to clamp the x because position decimals </summary>
        private Vector2 ClampPositionByCollision(Vector2 newPosition)
        {
            // Direction is judged against the drawn position, and downward motion counts only when
            // the drop exceeds 1 unit.
            bool movingPositiveX = newPosition.x > _transformPosCached.x;
            bool movingNegativeX = newPosition.x < _transformPosCached.x;
            bool movingNegativeY = _transformPosCached.y - newPosition.y > 1f;

            // With exactly one side touching, x is placed so the hit lies ray length plus half the
            // box width from the center, unless the move is away from that wall.
            if ((Collision.Right || Collision.Left) && !(Collision.Right && Collision.Left))
            {
                if (Collision.Right && !movingNegativeX)
                {
                    newPosition.x = Collision.Right.point.x -
                                    (Collision.hRayLength + Collision.ColliderBounds.width * .5f);
                }
                else if (Collision.Left)
                {
                    if (!movingPositiveX)
                    {
                        newPosition.x = Collision.Left.point.x +
                                        (Collision.hRayLength + Collision.ColliderBounds.width * .5f);
                    }
                }
            }
            
            // Allow to move up and down stairs if all corners are colliding
            else if ((Collision.Right && Collision.Left) || (Collision.Below && Collision.Above))
            {

                // Probes points 8 to 32 units left and right of the box center, weighting near
                // probes 4 down to far ones 1, then shifts x by the free-weight difference over 3.
                // A fully free right against a fully blocked left gives 10, about 3.33 units
                // right, and a difference of at most 1 leaves x alone.
                if (Collision.AboveRight || Collision.AboveLeft) {
                    float[] trials = {8f, 16f, 24f, 32f};

                    float posWeightTotal = 0f, negWeightTotal = 0f;
                    for (int i = 0; i < trials.Length; i++)
                    {
                        float trial = trials[i];
                        float weight = trials.Length - i;
                        if (!Physics2DUtility.OverlapPointDefaultAndFG(Collision.ColliderBounds.center + Vector2.right * trial))
                            posWeightTotal += weight;
                        if (!Physics2DUtility.OverlapPointDefaultAndFG(Collision.ColliderBounds.center + Vector2.left * trial))
                            negWeightTotal += weight;
                    }
                    
                    float weightTotal = posWeightTotal - negWeightTotal; 
                    if (!(weightTotal <= 1 && weightTotal >= -1))
                        newPosition.x = _currentPosition.x + (weightTotal/3);
                }
            }

            // Cancel out fall height for low ceilings
            if (isPlayer && Collision.Above && !IsGrounded && !movingNegativeY)
            {
                // Casts 4 units up from 5 below the box top. A hit lowers y by 3 when the ceiling
                // is at the ray start and by 1 at its far end, and with no hit any rise is
                // cancelled.
                RaycastHit2D hit = Physics2DUtility.RaycastForDefaultAndFG(Collision.ColliderBounds.center.WithY(Collision.ColliderBounds.yMax - 5), Vector2.up, 4);
                if (hit)
                    newPosition.y = _currentPosition.y - Mathf.Lerp(3f, 1, hit.distance / 4f);
                else if (newPosition.y > _currentPosition.y)
                    newPosition.y = _currentPosition.y;
            }
            else if (isPlayer && Collision.Below)
            {
                // Casts 2 units down from 4 above the target; ground above the target lifts y 1.5
                // above the current position.
                RaycastHit2D avoidWallJut = Physics2DUtility.RaycastForDefaultAndFG(newPosition.PlusY(4), Vector2.down, 2);
                if (avoidWallJut && avoidWallJut.point.y > newPosition.y)
                    newPosition.y = _currentPosition.y + LINEAR_DRAG_FLAT;
            }

            return newPosition;
        }

        private void ClampDeltaByCollision(ref Vector2 delta)
        {
            // Zeroes root motion into a single touching wall and zeroes x when wedged between two
            // walls with no ceiling. Rising is blocked under a ceiling when nothing is below.
            bool movingPositiveX = delta.x > 0;
            bool movingNegativeX = delta.x < 0;
            bool movingNegativeY = delta.y < 0;

            if (!(Collision.Right && Collision.Left))
            {
                if (Collision.Right && !movingNegativeX)
                {
                    delta.x = 0.0f;
                }
                else if (Collision.Left && !movingPositiveX)
                {
                    delta.x = 0.0f;
                }
            }
            else if (Collision.Right && Collision.Left && !Collision.Above)
            {
                // when squashed between two walls, do not move at all
                delta.x = 0.0f;
            }

            if (Collision.Above && !Collision.Below && !movingNegativeY)
            {
                delta.y = 0.0f;
            }
        }


        private IEnumerator DisableOneWayCollision(float duration)
        {
            // Each call clears the flag at its own end, so overlapping calls end the ignore at the
            // first one's expiry.
            Collision.IgnoreOneWay = true;
            yield return new WaitForSeconds(duration);
            Collision.IgnoreOneWay = false;
        }

        private IEnumerator DisableCollisionWith(Collider2D col, float duration)
        {
            Collision.IgnoredBelowCollider = col;
            yield return new WaitForSeconds(duration);
            Collision.IgnoredBelowCollider = null;
        }
    }
}
