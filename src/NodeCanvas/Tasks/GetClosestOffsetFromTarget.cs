/*
 * Writes to result a point shifted horizontally from a target transform or vector, then ends. For
 * a positive xOffset the point lies on the far side of the target from the agent.
 */
using UnityEngine;
using NodeCanvas.Framework;

using ParadoxNotion.Design;

namespace NodeCanvas.Tasks
{
	[Category("CharacterControl")]
	public class GetClosestOffsetFromTarget : ActionTask<Transform> 
	{
		public bool useVector = false;
		[ShowIf("useVector", 0)]
		public BBParameter<Transform> target;
		[ShowIf("useVector", 1)]
		public BBParameter<Vector2> targetVector;

		public float xOffset = 0;
		public float yOffset = 0;

		public bool considerWallBehind = false;
		[ShowIf("considerWallBehind", 1)]
		public float maxDistanceToWallBehind = 50;

		public bool writeYFromSelf = false;

		public BBParameter<Vector2> result;


		protected override void OnExecute()
		{
			if(useVector ? targetVector.isNoneOrNull : target.isNoneOrNull){ 
				return;
			}

			// Example: agent at 0, target at 50 and xOffset 20 give a sign of 1 and a result x of
			// 70. A gap of 1 or less counts as the target being on the left.
			int _sign = ((useVector ? targetVector.value.x : target.value.position.x) - agent.position.x > 1) ? 1 : -1;

			if(considerWallBehind){
				// Casts away from the target, starting 50 units above the agent. A hit flips the
				// sign, so the point moves to the agent's side of the target.
				if(Physics2DUtility.RaycastForDefaultAndFG(agent.position.PlusY(50), Vector2.left * _sign, maxDistanceToWallBehind)){
					_sign *= -1;
				}
			}

			result.value = new Vector2(
				(useVector ? targetVector.value.x : target.value.position.x) + (xOffset * _sign), 
				writeYFromSelf ? agent.position.y : ((useVector ? targetVector.value.y : target.value.position.y) + yOffset));

			EndAction();
		}
	}
}
