/*
 * Instantiates count enemies at targetPos plus offset, optionally spread on a circle edge or a
 * horizontal line and kept apart from earlier picks. Each enemy is initialised, plays its spawn
 * effect, optionally faces lookAt and is registered as the agent's summon.
 */
using System;
using System.Collections.Generic;
using Combat;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions {
	using Framework;


	
	[Category("Combat")]
	public class SpawnEnemy : ActionTask<Combatant> {
		[RequiredField]
		public BBParameter<Combatant> enemyPrefab;
		[RequiredField]
		public BBParameter<Vector2> targetPos;
		public BBParameter<Vector2> lookAt;
		public Vector2 offset;
		public bool randomOnHorizontalLine;
		[ShowIf("randomOnHorizontalLine", 1)]
		public float length;
		public bool randomOnCircleEdge;
		[ShowIf("randomOnCircleEdge", 1)]
		public float radius;
		public int count = 1;
		
		/// <summary>
		/// Offsets chosen during the current execution; they are cleared at the start so spacing
		/// only considers this batch.
		/// </summary>
		private List<Vector2> lastRnds = new List<Vector2>();
		
		protected override void OnExecute()
		{
			lastRnds.Clear();
			var pos = targetPos.value;
			for (int i = 0; i < count; i++)
			{
				if (randomOnCircleEdge)
				{
					int tries = 0;
					Vector2 rnd = Vector2.zero;
					do
					{
						// At most 11 samples are taken; if none keeps its distance, the last one
						// is used anyway.
						if (tries > 10) break;
						tries++;
						// Always exactly radius away from targetPos, and rejected if within 1.5
						// radius of an earlier pick.
						rnd = UnityEngine.Random.insideUnitCircle.normalized * radius;
					} while(lastRnds.Exists(x => Vector2.Distance(x, rnd) < radius * 1.5f));

					lastRnds.Add(rnd);
					pos = targetPos.value + rnd;
				}
				else if (randomOnHorizontalLine)
				{
					int tries = 0;
					Vector2 rnd = Vector2.zero;
					do
					{
						if (tries > 10) break;
						tries++;
						// Range is plus or minus length/2; the spacing is length/1.5/count, so
						// length 90 with count 3 gives 20.
						rnd = new Vector2(UnityEngine.Random.Range(-length, length), 0)/2f;
					} while(lastRnds.Exists(x => Vector2.Distance(x, rnd) < (length/1.5f/count)));

					lastRnds.Add(rnd);
					pos = targetPos.value + rnd;
				}

				var spawnedEnemy = Instantiate(enemyPrefab.value, pos + offset, Quaternion.identity);
				spawnedEnemy.InitOnArena();
				spawnedEnemy.PlaySpawnFX();

				if (lookAt != null && !lookAt.isNoneOrNull)
				{
					spawnedEnemy.Flippable.Face(lookAt.value);
				}

				agent.AddSummon(spawnedEnemy);
			}
			

			EndAction();
		}
	}
}
