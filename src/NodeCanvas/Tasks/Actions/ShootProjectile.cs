/*
 * Spawns amount projectiles from a source transform, or from the agent when none is set, then
 * activates each one and ends the action at once. Each projectile gets its own direction, target,
 * source, caster and optional speed override. The direction comes from one of three paths: aiming
 * at the closest visible hittable, firing along the agent's facing, or aiming at a target
 * transform or blackboard vector with an optional arc. Random position, spread and a
 * facing-mirrored rotation are applied per projectile.
 */
using System;
using Cinemachine;
using Combat;
using Zalvavia.Input;
using ParadoxNotion;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions {
	using Framework;


	[Category("Combat")]
	public class ShootProjectile : ActionTask<Transform> {
		public BBParameter<Transform> sourcePosition;
		public BBParameter<Transform> target;
		public bool fireTowardFacing;
		public bool randomizePosition;
		[ShowIf("randomizePosition", 1)]
		public int randomizePositionAmount = 12;
		public int amount = 1;
		[BlackboardOnly] public BBParameter<Vector2> targetDirection;
		[BlackboardOnly] public BBParameter<Vector2> targetVector;
		[RequiredField]
		public BBParameter<Vector2> offsetFromTarget;
		[RequiredField] public BBParameter<ProjectileBase> projectile;
		[RequiredField, SliderField(0, 180)] public BBParameter<int> snapAngle;
		public bool doOverrideInitialSpeed = true;
		public BBParameter<float> overrideProjectileSpeed;
		public BBParameter<float> distanceFactorAgainstGravity;
		public BBParameter<float> dampDistanceFactor;
		public float rotation;
		public float extraSpeedFromDistanceFactor;
		public bool dampShootingDown;
		public bool directToMovement;
		public bool setTargetToClosestDamageable;
		public bool spread;
		public float spreadIntensity = .15f;
		public bool rotateTowardsMovementVector;
		
		
		
		private Combatant _combatant;
		private Flippable _flippable;

		
		/// <summary>
		/// Fetched lazily from the agent and cached.
		/// </summary>
		private Combatant combatant => _combatant ?? (_combatant = agent.GetComponent<Combatant>());
		private Flippable flippable => _flippable ?? (_flippable = agent.GetComponent<Flippable>());
		
		
		protected override string OnInit() {
			return base.OnInit();
		}

		protected override void OnExecute()
		{
			Shoot(projectile.value, snapAngle.value);
			EndAction();
		}

		private void Shoot(ProjectileBase prefab, int _snapAngle)
		{
			// An unset sourcePosition falls back to the agent.
			Vector2 sourcePos = sourcePosition.isNull ? agent.position : sourcePosition.value.position;

			for (int i = 0; i < amount; i++)
			{
				// When randomizePosition is on, each projectile starts anywhere within
				// randomizePositionAmount units of sourcePos.
				var projInstance = Instantiate(prefab, 
					randomizePosition ? sourcePos + UnityEngine.Random.insideUnitCircle * randomizePositionAmount : sourcePos,
					Quaternion.identity);


				if (combatant)
				{
					projInstance.AoE?.SetHitDealer(combatant);
				}

				Vector2 dirVector = offsetFromTarget.value;

				// Rotation is mirrored by the combatant's facing; without a Combatant the factor
				// stays 1.
				float mirroredRoationFactor = combatant ? combatant.FacingDirection : 1;
				
				if (setTargetToClosestDamageable)
				{
					// Aiming input built from the player's facing and vertical digital input; it
					// is zero when directToMovement is off.
					Vector2 directionalInput = directToMovement ? new Vector2(LevelManager.Player.Flippable.FacingDirection, InputProvider.Vertical.DigitalValue) : Vector2.zero;
					
					if (Fjor.anyHittableNearby)
					{
						var closestHittable = Fjor.VisibleClosestCombatant ? Fjor.VisibleClosestCombatant.Center : Fjor.VisibleClosestHittable.Center;
						projInstance.SetTarget( closestHittable );
						mirroredRoationFactor *= 2.5f;
						
						Vector2 toTarget = (Vector2)closestHittable.position - sourcePos;

						// Blends halfway between the unit vector to the hittable and the input,
						// then adds the offset; a target straight right (1,0) with input (1,1)
						// gives (1,0.5) before the offset.
						dirVector = Vector2.Lerp(toTarget.normalized, directionalInput, .5f) + offsetFromTarget.value;
					}
					else
					{
						dirVector = directionalInput + offsetFromTarget.value;
					}
					
					// Flips x so the shot never points against the agent's facing.
					if (fireTowardFacing)
					{
						if (dirVector.x < 0 && flippable.FacingDirection > 0)
						{
							dirVector.x *= -1;
						}
						else if (dirVector.x > 0 && flippable.FacingDirection < 0)
						{
							dirVector.x *= -1;
						}
					}
				}
				else if (targetDirection.isNoneOrNull)
				{
					if (fireTowardFacing && flippable)
					{
						// A zero x would stay zero when multiplied, so it becomes 1 first: offset
						// (0,0.5) with facing -1 gives (-1,0.5).
						if (dirVector.x == 0)
						{
							dirVector.x = 1;
						}
						dirVector.x *= flippable.FacingDirection;
					}
					else if (!target.isNoneOrNull || !targetVector.isNoneOrNull)
					{
						Vector2 toTarget = (!targetVector.isNoneOrNull ? targetVector.value : (target.isNoneOrNull ? Vector2.zero : (Vector2)target.value.position)) - sourcePos;
						Vector2 resultingOffset = offsetFromTarget.value;

						if (distanceFactorAgainstGravity != null)
						{
							// Raises y by dx squared times the factor, then keeps (1 -
							// dampDistanceFactor) of the result: dx 100, factor 0.001 and y 0 give
							// 10, and a damp of 0.5 halves that to 5.
							resultingOffset = resultingOffset.PlusY(toTarget.x * toTarget.x * distanceFactorAgainstGravity.value);
							resultingOffset.y -= dampDistanceFactor.value * resultingOffset.y;
						}
						
						dirVector = (toTarget + resultingOffset).normalized;
					}
				}

				if (spread)
				{
					// Noise is added to each component without renormalizing.
					dirVector.y += UnityEngine.Random.Range(-spreadIntensity, spreadIntensity);
					dirVector.x += UnityEngine.Random.Range(-spreadIntensity, spreadIntensity);
				}
				
				if (!target.isNull)
				{
					// This local shadows the combatant property only inside this block; Source and
					// Caster below still use the agent's Combatant.
					var combatant = target.value.GetComponent<Combatant>();
					projInstance.SetTarget( combatant ? combatant.Center : target.value );
				}
				
				// Rotates about z in degrees: rotation 10 with facing -1 while auto-aiming gives
				// -25.
				dirVector = Quaternion.Euler(0, 0, rotation * mirroredRoationFactor) * dirVector;
				projInstance.SetDirection( dirVector, _snapAngle );
				projInstance.Source = combatant ? combatant.Center : agent;
				projInstance.Caster = combatant;

				if (doOverrideInitialSpeed)
				{
					var resultingTargetVector = (!targetVector.isNoneOrNull
						? targetVector.value
						: (target.isNoneOrNull ? Vector2.zero : (Vector2)target.value.position)) - sourcePos;
					// Adds squared distance times the factor: base 100, distance 50 (2500) and
					// factor 0.01 give 125.
					float adjustedSpeed = overrideProjectileSpeed.value + resultingTargetVector.sqrMagnitude * extraSpeedFromDistanceFactor;
					// Lerp clamps t to 0..1, so shots with y of 0 or above keep full speed and y =
					// -1 gives 60%.
					if (dampShootingDown) adjustedSpeed = Mathf.Lerp(adjustedSpeed, adjustedSpeed * .6f, -(dirVector.y));
					projInstance.InitialSpeed = new MinMaxRange(adjustedSpeed, adjustedSpeed);
				}
				
				
				
				projInstance.Activate();
			}
		}
	}
}
