/*
 * Spawns a shockwave at the source, or at the agent, and ends the action in the same call. If a
 * GroundAilment is in its hierarchy, the ailment gets a direction and, when one is set, a hit
 * dealer.
 */
using Combat;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace NodeCanvas.Tasks.Actions {
	[Category("Combat")]
	public class SpawnShockwave : ActionTask<Transform>
	{
		public BBParameter<Transform> sourcePosition;
		public BBParameter<Combatant> hitDealer;
		public BBParameter<int> direction;
		public bool invertDirection;
		
		[RequiredField] public BBParameter<Transform> shockwave;
		

		public override void OnCreate(ITaskSystem ownerSystem)
		{
			// Direction starts at 1 when the task is created.
			direction.value = 1;
		}

		protected override void OnExecute()
		{
			Spawn();
			EndAction();
		}

		private void Spawn()
		{
			Vector2 sourcePos = sourcePosition.isNull ? (Vector2) agent.position : (Vector2) sourcePosition.value.position;
			var obj = Instantiate(shockwave.value, sourcePos, Quaternion.identity);
			var ailment = obj.GetComponentInChildren<GroundAilment>();

			if (ailment)
			{
				// Direction 1 with invertDirection on gives -1.
				ailment.Direction = direction.value * (invertDirection ? -1 : 1);
				if (hitDealer != null && !hitDealer.isNoneOrNull)
				{
					ailment.SetHitDealer(hitDealer.value);
				}
			}
		}
	}
}
