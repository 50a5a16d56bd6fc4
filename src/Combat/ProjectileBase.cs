/*
 * Abstract projectile that steers a Rigidbody2D toward a target transform or point and leaves
 * per-step movement to subclasses through Move. Awake creates a child steer transform whose up
 * axis is the projectile's heading and finds an area of effect. If the projectile is already
 * moving, Awake also gives it a random initial speed along that heading. Each fixed step
 * recomputes the direction to the target plus offset, fires the reach event when close enough,
 * then calls Move if still moving. Activate starts motion after an optional delay; Deactivate
 * stops it and clears reach listeners a frame later.
 */
using System.Collections;
using UltEvents;
using UnityEngine;
using UnityEngine.Serialization;

namespace Combat
{
	public abstract class ProjectileBase : MonoBehaviour
	{
		// actual movement functions into fixed update

		private const int REACH_THRESHOLD_SQR = 64;
		private const float REACH_VEL_FACTOR_SQR = .0001f;

		[SerializeField] private AreaOfEffect aoe;
		[SerializeField] protected Transform targetObject;
		[SerializeField] protected Combatant targetObjectCombatant;
		[SerializeField, FormerlySerializedAs("active")] bool activelyMoving;
		[SerializeField] bool rotateTowardsDirection;
		[SerializeField] bool flipTowardsDirection;
		public UltEvent onLaunch, onReachTarget;
        [SerializeField] float reachDistanceThresholdMultiplier = 1f;
        public float chanceOfOnLaunchEffect = 100;

        [SerializeField, FormerlySerializedAs("initialMoveSpeed"), MinMaxRange(0, 2000)] MinMaxRange initialVelocity;

        protected Vector2 _targetPoint;
		protected Vector2 _targetOffset;
		Vector2 _diff;

		protected Vector2 _directionToTarget;

		Transform _transform;
		protected Transform _rotationSteer;

        public float GravityScale => Body.gravityScale;
        public bool ActivelyMoving => activelyMoving;

        Rigidbody2D _body;
        /// <summary>
        /// The body is looked up on first use and cached; Velocity and GravityScale both read
        /// through it.
        /// </summary>
        public Rigidbody2D Body => _body ??= GetComponent<Rigidbody2D>();

        protected virtual void Awake()
		{
			_transform = transform;
			// The steer holds the heading apart from the visual rotation, so LocalForwardVector is
			// meaningful even when the projectile itself is not rotated.
			var steer = new GameObject(name + "_steer").transform;
			steer.SetParent(_transform, false);
			_rotationSteer = steer;

			if (!aoe)
			{
				aoe = GetComponent<AreaOfEffect>();
			}

			if (!aoe)
			{
				aoe = GetComponentInChildren<AreaOfEffect>();
			}

            // Projectiles not already moving get their initial velocity and launch event only when
            // Activate runs.
            if (!activelyMoving) return;
            EvaluateDirectionToTargetAndApplyOffset();
            Velocity = initialVelocity.GetRandomValue() * LocalForwardVector;
            DecideOnLaunchEvent();
		}

        void DecideOnLaunchEvent()
        {
            // The chance is on a 0 to 100 scale: 0 never fires and 100 or more always fires.
            // Otherwise an integer roll from 0 to 99 is compared with at-or-below, so a chance of
            // 30 fires on 31 rolls in 100.
            if (chanceOfOnLaunchEffect == 0f) return;
            if (chanceOfOnLaunchEffect >= 100f)
            {
                onLaunch.Invoke();
                return;
            }

            if (Random.Range(0, 100) <= chanceOfOnLaunchEffect)
            {
                onLaunch.Invoke();
            }

        }
        
		void FixedUpdate()
		{
			if (rotateTowardsDirection)
			{
				// Rotation runs even when not moving; the zero check keeps a still body from being
				// turned toward a zero vector.
				if (Velocity.normalized != Vector2.zero)
				{
					transform.up = Velocity.normalized;
				}

				_rotationSteer.up = transform.up;
			}

			if (!activelyMoving) return;

			// A gravity-affected body counts as a plain throw: moving is switched off on its first
			// moving step, after which only the optional rotation runs.
			if (Body.gravityScale > 0f)
			{
				// if released a normal throw projectile, then no targeting needed
				activelyMoving = false;
				return;
			}

			_diff = _targetPoint - (Vector2) _transform.position;

			// This recomputes the difference with the offset included, so the reach test measures
			// distance to the offset aim point.
			EvaluateDirectionToTargetAndApplyOffset();

			// The squared distance must be below 64 times the multiplier plus the squared speed
			// times 0.0001. At speed 1000 with multiplier 1 that is 64 + 100, so arrival counts
			// within about 12.8 units.
			if (_diff.sqrMagnitude < REACH_THRESHOLD_SQR * reachDistanceThresholdMultiplier + Velocity.sqrMagnitude * REACH_VEL_FACTOR_SQR)
			{
				onReachTarget.Invoke();
			}

			// Reach listeners may deactivate the projectile, so moving is checked again before
			// Move.
			if (!activelyMoving) return;
			Move();

            if (flipTowardsDirection)
			{
				transform.localScale = transform.localScale.WithX(Velocity.x < -0.1f ? -1 : 1);
			}
		}

		void EvaluateDirectionToTargetAndApplyOffset()
		{
			// Until Awake has cached the transform this does nothing, and the direction stays as
			// it was.
			if (!_transform) return;
			
			// A target transform always wins. With only a point, a zero point is read as no target
			// and replaced by a point 1000 units ahead, so a point target exactly at the world
			// origin is replaced too.
			if (targetObject)
			{
				// The stored point holds no offset; the offset is added to the aim only.
				_targetPoint = targetObject.position;
			}
			else if(_targetPoint == Vector2.zero)
			{
				_targetPoint = (Vector2) transform.position + LocalForwardVector * 1000;
			}
			
			_diff = _targetPoint + TargetOffset - (Vector2) _transform.position;
			_directionToTarget = _diff.normalized;
		}

		IEnumerator ActivateTimer(float delay = 0)
		{
			if (delay != 0)
			{
				yield return new WaitForSeconds(delay);
			}

			// If the projectile started moving during the delay, the launch is not repeated.
			if (activelyMoving) yield break;

			activelyMoving = true;
			Velocity = initialVelocity.GetRandomValue() * LocalForwardVector;
			DecideOnLaunchEvent();
		}
		
		IEnumerator ClearReachTargetNextFrame()
		{
			yield return null; // wait for fixed update to finish so we won't cause null recursion loop from "Ult.Events.Clear();"
			onReachTarget.Clear();
		}
		
		public MinMaxRange InitialSpeed { get => initialVelocity; set => initialVelocity = value; }
        public Vector2 Velocity { get => Body.velocity; set => Body.velocity = value; }

        public Vector2 TargetOffset { get => _targetOffset; set => _targetOffset = value; }

		public abstract void Move();
		public Vector2 directionToTarget => _directionToTarget;
		public Vector2 LocalForwardVector => _rotationSteer.up;
		public Transform RotationSteer => _rotationSteer;

        public AreaOfEffect AoE => aoe;
        
		public Transform Source { get; set; }
        public Combatant Caster { get; set; }
        public Transform Target => targetObject;
        
		Vector2 _sourceLastPosition;
		/// <summary>
		/// Reading this stores the source's position while the source exists, so after the source
		/// is gone the last read or seeded position is returned.
		/// </summary>
		public Vector2 SourceLastPosition => Source != null ? _sourceLastPosition = Source.position : _sourceLastPosition;
		public void SetSrcLastPosition(Vector2 v) => _sourceLastPosition = v;

		public void SetTarget(Transform target)
		{
			targetObject = target;
			
			if (target)
			{
				targetObjectCombatant = target.GetComponent<Combatant>();
			}
			
			EvaluateDirectionToTargetAndApplyOffset();

			// Each SetTarget overload points the heading straight at the target, so the projectile
			// turns at once instead of steering.
			SetDirection(_directionToTarget);
		}
		
		public void SetTarget(Vector2 target)
		{
			_targetPoint = target;
			
			EvaluateDirectionToTargetAndApplyOffset();
			
			SetDirection(_directionToTarget);
		}

		public void SetTarget(Combatant target)
		{
			// The Combatant overload aims at the combatant's Center rather than its root
			// transform.
			targetObject = target != null ? target.Center : null;
			targetObjectCombatant = target;
			
			EvaluateDirectionToTargetAndApplyOffset();

			SetDirection(_directionToTarget);
		}
		
		public void Activate(float delay = 0)
		{
			// Returns when already moving or when the object is inactive, where a coroutine could
			// not be started.
			if (activelyMoving) return;

			if (!gameObject.activeInHierarchy) return;
			
			StartCoroutine(ActivateTimer(delay));
		}
		
		public void Deactivate()
		{
            activelyMoving = false;
			StartCoroutine(ClearReachTargetNextFrame());
		}
		
		public void DeactivateAndOverrideVelocity(float newVel = 0)
		{
			Deactivate();
			// Velocity is set along the last target direction, so the default of zero halts the
			// body.
			Velocity = newVel * _directionToTarget;
		}
		
		public void DestroyAfter(float delay)
		{
			if (gameObject)
			{
				Destroy(gameObject, delay);
			}
		}

		public void SetDirection(Vector2 dir, float snapAngle = 0)
		{
			if (!_rotationSteer)
			{
				var steer = new GameObject(name + "_steer").transform;
				steer.SetParent(_transform, false);
				_rotationSteer = steer;
			}
			
			// Only the steer turns unless rotation toward direction is enabled; velocity is left
			// as it is, so the new heading acts through Move or the next launch.
			_directionToTarget = dir.normalized.SnapTo(snapAngle);
            if (rotateTowardsDirection)
				transform.up = _directionToTarget;
			_rotationSteer.up = _directionToTarget;
		}
	}
}
