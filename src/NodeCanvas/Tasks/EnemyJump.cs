/*
 * Launches a CharacterMovementCustom agent toward a target with one force in OnExecute, setting
 * drag to 0 for the flight and back to 1 in OnStop. The aim comes from the target transform, or
 * from a predicted position when accountForVelocity is set and the target has a Combatant.
 * targetVector overrides it when bound. There are two formulas: an alternate one capped at a
 * magnitude of 430, and a default one that grows with horizontal distance and is clamped by
 * maxDistanceMulti.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using Zalvavia.Physics;

namespace NodeCanvas.Tasks
{
	[Category("CharacterControl")]
	public class EnemyJump : ActionTask<CharacterMovementCustom> 
	{
		public BBParameter<Transform> target;
		public BBParameter<Vector2> targetVector;

		private Vector2 _targetVector;

		public float forceMulti = 1;
		public float maxDistanceMulti = 1;
		public float baseX = 120;

		public bool accountForVelocity = false;

		public bool useFixedY;
		[ShowIf("useFixedY", 1)]
		public float fixedY = 1;

		public bool useAltCalc = false;

		protected override void OnExecute()
		{
			if(useAltCalc){
				if(target != null && !target.isNoneOrNull){
					Combat.Combatant _c = target.value.GetComponent<Combat.Combatant>();
					_targetVector = (accountForVelocity && _c) ? _c.PredictedPosDiv3ExceptY : (Vector2)target.value.position;
				}
				if(targetVector != null && !targetVector.isNoneOrNull){ 
					_targetVector = targetVector.value;
				}

				Vector2 _pos = (Vector2)agent.transform.position;
				Vector2 _distance = _targetVector - _pos;

				// In the alternate formula, X is twice the distance shortened by 20 toward the
				// agent, and Y is 1.7 times the rise, clamped to 0 to 100, plus 140. Example: a
				// target 100 to the right at the same height gives (160, 140).
				float _x = ((_distance.x + (Mathf.Sign(_distance.x) * -20)) * 2f);
				float _y = Mathf.Clamp(_distance.y * 1.7f, 0f, 100f) + 140;

				Vector2 _force = new Vector2(_x, _y);
				_force = Vector2.ClampMagnitude(_force, 430);

				agent.Drag = 0f;
				agent.AddForce(_force);

				return; // ALT CALC
			}

			if(target != null && !target.isNoneOrNull){ 
				Combat.Combatant _c = target.value.GetComponent<Combat.Combatant>();
				_targetVector = (accountForVelocity && _c) ? _c.PredictedPosDiv3ExceptY : (Vector2)target.value.position;
			}
			if(targetVector != null && !targetVector.isNoneOrNull){ 
				_targetVector = targetVector.value;

				if(accountForVelocity && target != null && !target.isNoneOrNull){
					Combat.Combatant _c = target.value.GetComponent<Combat.Combatant>();
					// Leads the aim by the target's X velocity divided by 4.5, at most 30 either
					// way.
					if(_c) _targetVector.x += Mathf.Clamp(_c.Movement.TotalVelocity.x / 4.5f, -30f, 30f);
				}
			}
			
			Vector2 toTarget = (_targetVector) - (Vector2)agent.transform.position;
			
			float riseY = Mathf.Clamp(toTarget.y, 0, 120);
			// Horizontal distances under 10 give no X push; beyond that, X grows with the square
			// of the distance. Example: 100 to the right at the same height gives 80 + 120 = 200.
			float jumpX = Mathf.Abs(toTarget.x) < 10 ? 0 : Mathf.Sign(toTarget.x) * ((toTarget.x*toTarget.x * 0.008f) + baseX + (riseY / 2.6f));
			
			float distanceX = Mathf.Abs(toTarget.x);
			
			float jumpY = (distanceX*distanceX * 0.025f) + 84;
			Vector2 jumpForce = new Vector2(jumpX, jumpY);
			
			// In the same example Y is 334, which clamps to 200. The rise bonus is added after
			// clamping, so the final Y can exceed the cap.
			jumpForce = new Vector2(Mathf.Clamp(jumpForce.x, -440 * maxDistanceMulti, 440 * maxDistanceMulti), Mathf.Clamp(jumpForce.y, 110 * maxDistanceMulti, 200 * maxDistanceMulti));
			jumpForce.y += riseY * 1.5f;
			
			if(useFixedY){
				jumpForce.y = fixedY;
			}

			agent.Drag = 0f;
			agent.AddForce(jumpForce * forceMulti);
		}

		protected override void OnUpdate(){}

		protected override void OnStop(){
			agent.Drag = 1;
			base.OnStop();
		}
	}
}
