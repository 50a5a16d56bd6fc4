/*
 * Spawns a blast 15 units above the target and a beam from the cast origin. The beam's movement
 * vector points at the blast but stops 15 units short of it.
 */
using Combat;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions {
	using Framework;


	[Category("Combat")]
	public class SpawnBlast : ActionTask<Combatant> {

		[RequiredField] public BBParameter<GameObject> blast;
		[RequiredField] public BBParameter<LightningStrikeEffect> beam;
		[RequiredField] public BBParameter<Transform> target;
		[RequiredField] public BBParameter<Transform> castOrigin;

		protected override void OnExecute()
		{
			Spawn();
			EndAction();
		}

		private void Spawn()
		{

			var v = target.value.position.PlusY(15);
			Instantiate(blast.value, v, Quaternion.identity);
			
			var beamObj = Instantiate(beam.value, castOrigin.value.position, Quaternion.identity);
			var dir = v - castOrigin.value.position;
			// A blast 100 units away gives an 85-unit vector in the same direction.
			beamObj.SetMovement(dir - dir.normalized * 15);
		}
	}
}
