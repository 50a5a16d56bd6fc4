/*
 * Teleports the agent beside the closest visible combatant and plays a trail effect between the
 * player and the new spot. The task fails at once if none is visible. The spot is 30 units on the
 * side of the target away from the agent, and 10 units below it. If geometry sits just above that
 * spot, it mirrors to the target's other side. It is lowered under any ceiling within 20 units.
 */
using Combat;
using Zalvavia;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
	[Category("Combat")]
	public class TeleportToCombatant : ActionTask<Combatant>
	{
		private const float X_OFFSET = 30;
		private const float Y_OFFSET = -10;
		private const float CEILING_OFFSET = 20;
		
		public TrailDissolveEffect fx;
		
		protected override void OnExecute() {
			if (!Fjor.VisibleClosestCombatant)
			{
				EndAction(false);
				return;
			}

			Vector3 targetPos = Fjor.VisibleClosestCombatant.Center.position;

			// dir is 1 when the agent is at or right of the target, which places the spot 30 units
			// left of the target.
			float dir = agent.Position.x >= targetPos.x ? 1 : -1;

			Vector2 teleportPos = new(
				targetPos.x - dir * X_OFFSET,
				targetPos.y + Y_OFFSET
			);

			if (Physics2DUtility.RaycastForDefaultAndFG(teleportPos.PlusY(5), Vector2.up, 5))
			{
				// Shifting 60 along dir moves from 30 units on one side to 30 units on the other.
				teleportPos = teleportPos.PlusX(60 * dir);
			}
			
			var ceiling = Physics2DUtility.RaycastForDefaultAndFG(teleportPos.WithY(targetPos.y), Vector2.up, CEILING_OFFSET);
			if (ceiling)
			{
				// Keeps 20 units of headroom below the ceiling; a hit 8 units up lowers the spot
				// by 12.
				teleportPos.y -= CEILING_OFFSET - ceiling.distance;
			}

			Vector3 dirToPlayer = (LevelManager.Player.Center.position - (Vector3)teleportPos).normalized;
			dirToPlayer *= 55;
			// The effect starts 55 units past the player, on the side away from the teleport spot.
			Vector3 moveTarget = LevelManager.Player.Center.position + dirToPlayer;

			var f = Object.Instantiate(fx, moveTarget, Quaternion.identity);
			
			agent.SetPosition(teleportPos);
			agent.Flippable.FlipUnlock(0);
			agent.Flippable.Face(targetPos);

			// The effect ends 16 units behind the player's facing direction and 16 up, relative to
			// the new spot.
			Vector2 playerFxMovePos = teleportPos.PlusX(LevelManager.Player.FacingDirection * -16).PlusY(16);
			f.SetMoveTarget(playerFxMovePos);
			f.Play();
			EndAction(true);
		}
	}
}
