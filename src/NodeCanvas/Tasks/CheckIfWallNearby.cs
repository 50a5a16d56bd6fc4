/*
 * Raycasts horizontally from the combatant's center to find a wall behind it, in front of it, or
 * on either side, within raycastDistance.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using ParadoxNotion;
using UltEvents;
using Combat;

namespace NodeCanvas.Tasks
{
	[Category("Combat")]
	public class CheckIfWallNearby : ConditionTask<Combatant> 
	{
		public enum Side{
			Behind, Front, Any
		}

		public float raycastDistance = 75;
		[BlackboardOnly]
		public BBParameter<Transform> saveResult;
		public Side side;

		protected override bool OnCheck()
		{
			// Any mode casts both left and right and never writes saveResult.
			if(side == Side.Any){
				return Physics2DUtility.RaycastForDefault(agent.Center.position, Vector2.left, raycastDistance) || Physics2DUtility.RaycastForDefault(agent.Center.position, Vector2.right, raycastDistance);
			}
			// Front follows the facing direction and Behind reverses it, so a facing of -1 with
			// Behind casts to the right.
			Vector2 _direction = Vector2.right * agent.Flippable.FacingDirection;
			if(side == Side.Behind){
				_direction *= -1;
			}
			RaycastHit2D _h = Physics2DUtility.RaycastForDefault(agent.Center.position, _direction, raycastDistance);
			// On a miss, saveResult keeps whatever it held before.
			if(_h){ 
				saveResult.value = _h.transform;
			}
			return _h;
		}

		protected override string info
		{
			get { return $"Wall {((side == Side.Behind) ? "behind " : ((side == Side.Front) ? "in front " : "nearby "))}({raycastDistance} px)"; }
		}

	}
}
