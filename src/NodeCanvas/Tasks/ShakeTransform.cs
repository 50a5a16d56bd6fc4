/*
 * Shakes the agent transform, either with a fixed count of shakes or along an animation curve over
 * a duration. With keepRunningUntilDone set, the action stays running until the shake's end
 * callback ends it.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks
{
	[Category("FX")]
	public class ShakeTransform : ActionTask<Transform> 
	{
		public bool curveMode;
		[ShowIf("curveMode", 0)]
		public int shakeCount = 4;
		[ShowIf("curveMode", 0)]
		public int framesBetweenShakes = 2;
		[ShowIf("curveMode", 1)]
		[SliderField(0, 10)]
		public BBParameter<float> strength;
		[ShowIf("curveMode", 1)]
		public BBParameter<AnimationCurve> curve;
		[ShowIf("curveMode", 1)]
		public BBParameter<float> duration;
        public bool keepRunningUntilDone;
		
		private float shakeTimeLeft;
		
		public override void OnCreate(ITaskSystem ownerSystem){
			base.OnCreate(ownerSystem);
			// Curve strength is reset to 1 whenever the task is created.
			strength.value = 1;
		}
		
		protected override void OnExecute()
		{
			if(curveMode){
				ShakeCurve();
			}
			else{
				ShakeFixed();
			}

			if(!keepRunningUntilDone){
				EndAction();
			}
		}

		private void ShakeFixed(){
			agent.Shake(shakeCount, framesBetweenShakes, OnShakeEnd);
		}
		
		private void ShakeCurve(){
			agent.Shake(curve.value, duration.value, strength.value, OnShakeEnd);
		}

		private void OnShakeEnd(){
			// The callback may fire after the action has already ended, so it ends the action only
			// while it is still running.
			if(isRunning){
				EndAction();
			}
		}
		
		protected override string info
		{
			get { return "Shake transform"; }
		}
	}
}
