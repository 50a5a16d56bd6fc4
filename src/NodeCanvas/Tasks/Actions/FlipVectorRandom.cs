/*
 * Randomly mirrors a blackboard Vector2 on its enabled axes. Each enabled axis is negated
 * independently with a 50% chance, so both, one or neither may flip. The task does not end itself.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
	[Category("✫ Utility")]
	public class FlipVectorRandom : ActionTask
	{
		public BBParameter<Vector2> vector;
        public bool x = true;
        public bool y;

        protected override void OnExecute()
		{
			// The integer Random.Range(0, 2) returns 0 or 1, giving a coin flip.
			if (Random.Range(0, 2) == 0 && x)
			{
				vector.value = vector.value.WithX(-vector.value.x);
			}

			if (Random.Range(0, 2) == 0 && y)
            {
                vector.value = vector.value.WithY(-vector.value.y);
            }
		}
	}
}
