/*
 * Spawns a prefab at the arena wall returned for the agent, leveled to the arena center's height.
 * It records the instance in saveAsLeft when the agent is right of center, otherwise in
 * saveAsRight. dontOverride skips spawning when that slot already holds an object. Graph nodes can
 * then reference either side's instance.
 */
using Combat;
using Zalvavia;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
	[Category("GameObject")]
    public class InstantiateAtFarthestWall : ActionTask<Combatant>
    {
		public BBParameter<GameObject> prefab;

		public BBParameter<GameObject> saveAsLeft;
		public BBParameter<GameObject> saveAsRight;
		
		public bool flipInstanceTowardCenter;
		public bool dontOverride;

		protected override string info => "Spawn " + prefab + " at far wall.";

		protected override void OnExecute()
		{
			if (dontOverride)
			{
				// Each check guards the slot this run would fill: right of center writes
				// saveAsLeft, left writes saveAsRight.
				if (saveAsLeft.value && agent.IsAtRightFromArenaCenter)
				{
					return;
				}

				if (saveAsRight.value && !agent.IsAtRightFromArenaCenter)
				{
					return;
				}
			}
			
			var pos = agent.GetFurtherWallPosWithRelativeOffset(Vector2.zero);

			pos = pos.WithY(agent.ArenaCenter.y);

			var instance = Object.Instantiate(prefab.value, pos, Quaternion.identity);
			
			if (flipInstanceTowardCenter && agent.IsAtRightFromArenaCenter)
			{
				// Sets X scale to exactly -1 rather than negating it, so any other X scale the
				// prefab has is replaced.
				instance.transform.localScale = instance.transform.localScale.WithX(-1);
			}

			if (agent.IsAtRightFromArenaCenter)
			{
				saveAsLeft.value = instance;
			}
			else if(!agent.IsAtRightFromArenaCenter)
			{
				saveAsRight.value = instance;
			}
			
			EndAction();
		}
    }
}
