/*
 * On execute, instantiates the wall object prefab near the agent's ArenaL point and stores the
 * instances in the left and right blackboard parameters.
 */
using Combat;
using NodeCanvas.Framework;
using UltEvents;
using UnityEngine;

namespace NodeCanvas.Tasks
{
	public class ArenaBossInit : ActionTask<Combatant>
	{
		public BBParameter<GameObject> customWallObjectPrefab;
		public float customWallObjectXOffsetFromWall = 10;
		public bool flipCustomWallObject = true;
		public float customWallObjectYOffsetFromFloor = 10;

		public BBParameter<GameObject> leftCustomObjectSaveAs;
		public BBParameter<GameObject> rightCustomObjectSaveAs;

		public BBParameter<GameObject> customCeilingObjectPrefab;

		protected override void OnExecute()
		{
			// Skipped when the prefab parameter is unbound or null. The two copies sit at ArenaL
			// shifted by +customWallObjectXOffsetFromWall and -customWallObjectXOffsetFromWall
			// through PlusX, with no rotation.
			if(!customWallObjectPrefab.isNoneOrNull){
				leftCustomObjectSaveAs.value = Object.Instantiate(customWallObjectPrefab.value, agent.ArenaL.PlusX(customWallObjectXOffsetFromWall), Quaternion.identity);
				rightCustomObjectSaveAs.value = Object.Instantiate(customWallObjectPrefab.value, agent.ArenaL.PlusX(-customWallObjectXOffsetFromWall), Quaternion.identity);
			}

			// The same spawn runs again here, so each saved parameter ends up holding the instance
			// from this second block.
			if(!customWallObjectPrefab.isNoneOrNull){
				leftCustomObjectSaveAs.value = Object.Instantiate(customWallObjectPrefab.value, agent.ArenaL.PlusX(customWallObjectXOffsetFromWall), Quaternion.identity);
				rightCustomObjectSaveAs.value = Object.Instantiate(customWallObjectPrefab.value, agent.ArenaL.PlusX(-customWallObjectXOffsetFromWall), Quaternion.identity);
			}
		}

	}
}
