/*
 * Checks whether a combatant's horizontal velocity points toward or away from the agent transform,
 * and whether its speed meets a threshold comparison.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using ParadoxNotion;
using UltEvents;
using Combat;

namespace NodeCanvas.Tasks
{
	[Category("CharacterControl")]
	public class CheckCombatantVelocity : ConditionTask<Transform> 
	{
		public BBParameter<Combatant> combatant;
		public BBParameter<VelocityDirection> direction;
		[SliderField(0, 200)]
		public BBParameter<float> absValue;
		public CompareMethod absValueCheckType = CompareMethod.GreaterThan;
		public bool controlledMovementOnly;
		
		public enum VelocityDirection{
			Inward, Outward
		}

		protected override bool OnCheck()
		{
			if(!combatant.value){
				return false;
			}

			// This is positive when the agent lies to the right of the combatant. A velocity with
			// the same sign means the combatant is moving toward the agent.
			float _selfDirectionFromCombatant = agent.position.x - combatant.value.transform.position.x;
			// controlledMovementOnly reads only the controlled part of the movement instead of the
			// total velocity.
			float _combatantVelocity = controlledMovementOnly ? combatant.value.Movement.ControlledMovement.x : combatant.value.Movement.TotalVelocity.x;
			
			bool _movingInward = FloatExtensions.IsSameSign(_selfDirectionFromCombatant, _combatantVelocity);
			
			// Example: the agent is at x 100 and the combatant at 40, moving at +60. Both signs
			// are positive, so the movement is inward, and with Inward and GreaterThan 50 the
			// check passes.
			if(!_movingInward && direction.value == VelocityDirection.Outward || _movingInward && direction.value == VelocityDirection.Inward){
				if(OperationTools.Compare(Mathf.Abs(_combatantVelocity), absValue.value, absValueCheckType, 0.0001f)){
					return true;
				}
			}
			return false;
		}

		protected override string info
		{
			get{ 
				return string.Format("<b>{0}</b>'s moving {1} with speed{2}{3}", combatant.name, direction.value == VelocityDirection.Inward ? "Inward" : "Outward", OperationTools.GetCompareString(absValueCheckType), absValue.value);
			}
		}

	}
}
