/*
 * Pushes a CharacterMovement agent with a force, either every frame or once as an impulse.
 * OnExecute can roll one random offset and then calls Do. Do either builds a manual X/Y force,
 * optionally flipped by the Flippable facing value cached in OnInit, or aims a force of fixed size
 * from the agent toward a target transform or vector. With once set, the action ends after the
 * first push. Otherwise OnUpdate repeats Do, and each push is scaled by Time.deltaTime.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using Zalvavia.Physics;

namespace NodeCanvas.Tasks
{
	[Category("CharacterControl")]
	public class AddForce : ActionTask<CharacterMovement> 
	{
		public enum ForceType {Manual, AtDirection}
		public ForceType type;
		[ShowIf("type",0)]
		public BBParameter<float> forceX;
		[ShowIf("type",0)]
		public BBParameter<float> forceY;
		[ShowIf("type",0)]
		public bool relativeToFacedDirection;
		[ShowIf("type",0)]
		public bool onlyIfAerial;
		[ShowIf("type",0)]
		public bool onlyIfGrounded;
		[ShowIf("type",1)]
		public BBParameter<Transform> target;
		[ShowIf("type",1)]
		public BBParameter<Vector2> targetVector;
		[ShowIf("type",1)]
		public bool xOnly;
		[ShowIf("type",1)]
		public float force = 10f;
		[ShowIf("type",1)]
		public Vector2 offset;
		[Tooltip("If true, force will be applied as impluse")]
		public bool once = false;
		
		/// <summary>
		/// The random offset is rolled once per execution in OnExecute and reused by every Do call
		/// until the action starts again.
		/// </summary>
		public bool randomize;
		[ShowIf("randomize",1)]
		public float randomizeSpreadX = 10f;
		[ShowIf("randomize",1)]
		public float randomizeSpreadY = 10f;
		private Vector2 randomForceVector = Vector2.zero;

		private Flippable _flippable;

		protected override string OnInit(){
			_flippable = agent.GetComponent<Flippable>();
			return null;
		}

		protected override string info
		{
			get { 
				// The label creates targetVector when it is missing, so that it can show its value
				// in AtDirection mode.
				if(type == ForceType.AtDirection && targetVector == null){
					targetVector = new BBParameter<Vector2>();
				}
				return "Add force (" + (type == ForceType.Manual ? (forceX.value.ToString() + ", " + (forceY.value.ToString())) : (force.ToString() + " towards " + (target.isNull ? targetVector.value.ToString() : target.name))) + ")"; }
		}

		protected override void OnExecute()
		{
			if(randomize){
				randomForceVector = new Vector2(Random.Range(-randomizeSpreadX, randomizeSpreadX), Random.Range(-randomizeSpreadY, randomizeSpreadY));
			}

			Do();

			if(once){
				EndAction();
			}
		}

		protected override void OnUpdate(){
			Do();
		}

		private void Do(){
			// These ground checks run whatever the force type; with both flags set, Do never
			// pushes.
			if(onlyIfAerial && agent.IsGrounded){
				return;
			}
			if(onlyIfGrounded && !agent.IsGrounded){
				return;
			}

			Vector2 _force;

			if(type == ForceType.Manual){
				// Example: forceX 5 with a FacingDirection of -1 gives -5 when
				// relativeToFacedDirection is set.
				float facingForceX = relativeToFacedDirection ? forceX.value * _flippable.FacingDirection : forceX.value;
				_force = new Vector2(facingForceX, forceY.value);
			}
			else{
				if(target.value == null && targetVector.isNone) return;
				// The aim point is target, or targetVector when target is null, plus offset;
				// normalizing the difference and scaling by force gives a push of exactly force
				// units. Example: a point 30 right and 40 up with force 10 gives (6, 8). If the
				// point coincides with the agent, normalized yields zero and no push results.
				_force = (target.isNull ? (targetVector.value + offset) : ((Vector2)target.value.position + offset)) - (Vector2) agent.transform.position;
				_force = _force.normalized * force;
			}

			// Y is cleared after normalizing, so (6, 8) becomes (6, 0) and is not rescaled back up
			// to force.
			if(xOnly){
				_force.y = 0;
			}

			if(randomize){
				_force += randomForceVector;
			}

			// Continuous pushes are scaled by frame time so the push per second does not depend on
			// frame rate; impulses are applied unscaled.
			if(!once){
				_force *= Time.deltaTime;
			}

			agent.AddForce(_force);
		}
	}
}
