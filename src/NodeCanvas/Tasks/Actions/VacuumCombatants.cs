/*
 * Finds CharacterMovement components on colliders overlapping areaOfEffect and hands them to the
 * pusher, then plays it. The task does not end itself. At most maxCount colliders are returned,
 * since the buffer size caps the query.
 */
using Zalvavia;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using Zalvavia.Physics;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
	[Category("Combat")]
	public class VacuumCombatants : ActionTask<Transform>
    {
		[RequiredField]
		public BBParameter<Collider2D> areaOfEffect;
		[RequiredField]
		public PushCharacterTowards pusher;
		[RequiredField]
		public ContactFilter2D filter;
		[RequiredField]
		public int maxCount = 10;

		protected override void OnExecute()
		{
			var overlaps = new Collider2D[maxCount];
			areaOfEffect.value.OverlapCollider(this.filter, overlaps);
			// Clearing first means the pusher only acts on this run's characters.
			pusher.charMovements.Clear();
			foreach (var collider2D in overlaps)
			{
				// Buffer slots past the number of overlaps stay null and are skipped here.
				if (collider2D)
				{
					CharacterMovement movement = collider2D.GetComponent<CharacterMovement>();
					if (movement)
					{
						pusher.charMovements.Add(movement);
					}
				}
			}
			pusher.Play();
		}
	}
}
