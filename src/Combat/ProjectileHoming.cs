/*
 * Homing movement: each fixed step turns the heading toward the target, then accelerates along it
 * up to a speed cap. If auto-detect is on and there is no target or the current one is dead, it
 * first looks for the nearest one. Turning slerps toward the target angle at a rotation speed that
 * grows by the rotation acceleration up to a maximum. Without a target it can instead spin by a
 * fixed random angle each step. Other components, such as the boomerang mod, change the
 * acceleration and speed properties during flight.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Combat
{
    public class ProjectileHoming : ProjectileBase
    {
        [Space]
        [SerializeField]
        bool useBasicOptions = true;

        [Header("Basic"), SerializeField, Range(0, 5000f)]
        float speed = 1000;

        [SerializeField, Range(0, 0.95f)]
        float responsiveness = 0.5f;

        [SerializeField] float autoDetectRadius = 400;

        [SerializeField] bool dontRotateIfNoTargetObject;
        [SerializeField] float noTargetRandomRotationMax;
        float _noTargetRandomRotation;

        [Header("Advanced")]
        [SerializeField] float moveAcceleration;

        [SerializeField] float moveSpeedMax;
        [FormerlySerializedAs("rotationSpeedBase"), SerializeField] float rotationSpeed;
        [SerializeField] float rotationAcceleration;
        [SerializeField] float rotationSpeedMax;
        [SerializeField] bool autoDetectClosestTarget;

        protected override void Awake()
        {
            base.Awake();
            // The spin per step is drawn once, between 75% and 100% of the maximum, so a maximum
            // of 4 gives 3 to 4 degrees.
            _noTargetRandomRotation = Random.Range(noTargetRandomRotationMax * 0.75f, noTargetRandomRotationMax);
        }

        public override void Move()
        {
            if (autoDetectClosestTarget)
            {
                if (!targetObject || (targetObjectCombatant && targetObjectCombatant.IsDead))
                {
                    SetTarget(Physics2DUtility.FindNearestTarget(transform.position, autoDetectRadius));
                }
            }

            if (dontRotateIfNoTargetObject && !targetObject)
            {
                if (noTargetRandomRotationMax != 0)
                {
                    // Spinning still raises the rotation speed, so turning toward a later target
                    // starts faster.
                    _rotationSteer.rotation *= Quaternion.Euler(0, 0, _noTargetRandomRotation);
                    RotationSpeed = Mathf.Min(RotationSpeedMax, RotationSpeed + RotationAcceleration * Time.fixedDeltaTime);
                }
            }
            else
            {
                RotateToTarget();
            }

            // In a fixed step deltaTime equals the fixed step. Acceleration is added to the
            // current velocity rather than replacing it, so turns bend the path gradually, and a
            // zero speed cap holds the projectile still.
            var newVel = Velocity + MoveAcceleration * Time.deltaTime * LocalForwardVector;
            Velocity = Vector2.ClampMagnitude(newVel, MoveSpeedMax);

            ZalvaviaDebug.DrawRay(transform.position, _rotationSteer.up * 100, Color.yellow);
        }

        #region Properties

        public float Responsiveness
		{
			get => responsiveness;
			set
			{
				responsiveness = value;
				// Setting responsiveness also resets the speed cap, e.g. 0.5 with speed 1000 gives
				// 500.
				MoveSpeedMax = (1 - responsiveness) * Speed;
			}
		}

		public float Speed
		{
			get => speed;
			set => speed = value;
		}

        public float RotationAcceleration { get => rotationAcceleration; set => rotationAcceleration = value; }

        public float RotationSpeedMax { get => rotationSpeedMax; set => rotationSpeedMax = value; }

        public float RotationSpeed { get => rotationSpeed; set => rotationSpeed = value; }

        public float MoveSpeedMax { get => moveSpeedMax; set => moveSpeedMax = value; }

        public float MoveAcceleration { get => moveAcceleration; set => moveAcceleration = value; }
        #endregion



        void RotateToTarget()
		{
            // Subtracting 90 degrees makes the rotation's up axis, not its right axis, point along
            // the direction. The slerp fraction is the fixed step times rotation speed, so speed
            // 50 with a 0.02 step closes the gap in one step.
            var targetRotation = Quaternion.AngleAxis(Mathf.Atan2(directionToTarget.y, directionToTarget.x) * Mathf.Rad2Deg - 90, Vector3.forward);
			_rotationSteer.rotation = Quaternion.Slerp(_rotationSteer.rotation, targetRotation, Time.fixedDeltaTime * RotationSpeed);
			RotationSpeed = Mathf.Min(RotationSpeedMax, RotationSpeed + RotationAcceleration * Time.fixedDeltaTime);
		}
    }
}
