/*
 * Lobs one projectile in an arc toward the target, taking its direction and speed from the
 * horizontal and vertical gap to it. It then wires up target, source, caster and hit dealer,
 * activates the projectile and ends the action. Direction x is only the sign of the horizontal
 * gap.
 */
using System;
using Combat;
using Zalvavia.Input;
using ParadoxNotion;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions {
	using Framework;


	[Category("Combat")]
	public class ShootProjectileAlchemist : ActionTask<Transform> {
		[RequiredField]
		public BBParameter<Transform> sourcePosition;
		[RequiredField]
		public BBParameter<Transform> target;
		[RequiredField] public BBParameter<ProjectileBase> projectile;
		public BBParameter<float> speed;
		[Range(0, 200)]
		public float speedSpread;
		
		private Combatant _combatant;
		private Combatant combatant => _combatant ?? (_combatant = agent.GetComponent<Combatant>());


		protected override void OnExecute()
		{
			Shoot(projectile.value);
			EndAction();
		}

		private void Shoot(ProjectileBase prefab)
		{
			Vector2 sourcePos = sourcePosition.isNull ? agent.position : sourcePosition.value.position;
			
			var projInstance = Instantiate(prefab, sourcePos, Quaternion.identity);

			var toTarget = (Vector2)target.value.position - sourcePos;
			var dirVector = new Vector2(Mathf.Sign(toTarget.x), .6f);
			// Lerp clamps t, so y gains 1 at zero horizontal gap and nothing at 150 or more, plus
			// up to 1 more as the target rises 150 above; dx 75 and dy 0 give (1, 1.1).
			dirVector.y += Mathf.Lerp(1, 0, Mathf.Abs(toTarget.x)/150);
			dirVector.y += Mathf.Lerp(0, 1, toTarget.y/150);
			
			float adjustedSpeed = speed.value;
			// A distance of 125 keeps the speed and 250 or more gives 1.5x; targets 100 above
			// multiply by up to 1.5 more before the 50..300 clamp.
			adjustedSpeed *= Mathf.Lerp(.5f, 1.5f, toTarget.magnitude/250);
			adjustedSpeed *= Mathf.Lerp(1, 1.5f, toTarget.y/100);
			adjustedSpeed = Mathf.Clamp(adjustedSpeed, 50, 300);

			if (speedSpread != 0)
			{
				// Spread is applied after the clamp, so the final speed can leave 50..300 by up to
				// speedSpread.
				adjustedSpeed += UnityEngine.Random.Range(-speedSpread, speedSpread);
			}
			
			projInstance.InitialSpeed = adjustedSpeed;
			var combatant = target.value.GetComponent<Combatant>();
			projInstance.SetTarget(combatant ? combatant.Center : target.value);
			projInstance.SetDirection( dirVector);
			projInstance.GetComponentInChildren<AreaOfEffect>()?.SetHitDealer(this.combatant);

			var sourceCombatant = agent.GetComponent<Combatant>();
			projInstance.Source = sourceCombatant ? sourceCombatant.Center : agent;
			projInstance.Caster = sourceCombatant;
			projInstance.AoE?.SetHitDealer(sourceCombatant);
			
			projInstance.Activate();
		}
	}
}
