/*
 * Plays the effect at a given transform, or with a plain Play when no transform is given. It can
 * be gated by a ground check and by a blackboard bool. A continuous effect keeps the action
 * running until OnStop stops it.
 */
using UnityEngine;

using NodeCanvas.Framework;
using UltEvents;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks
{
	[Category("FX")]
	public class PlayFX : ActionTask<EffectBase> 
	{

		public BBParameter<Transform> atPosition;

		public bool conditional;
		[ShowIf("conditional", 1)]
		public bool revertCondition;
		[BlackboardOnly]
		public BBParameter<bool> condition;
		[ShowIf("conditional", 1)]
		public bool condition50pxAboveGround;

		public bool isContiniousAndStopOnActionEnd;

		public override void OnCreate(NodeCanvas.Framework.ITaskSystem ownerSystem){
			base.agentIsOverride = true;
		}

		protected override void OnExecute()
		{
			if(conditional){
				// Casts 55 units down from atPosition, or from the agent when it is unset. A hit
				// means the ground is near, so the effect is skipped.
				if(condition50pxAboveGround && Physics2DUtility.RaycastForDefault(atPosition.isNoneOrNull ? agent.transform.position : atPosition.value.position, Vector2.down, 55)){
					EndAction();
					return;
				}
				if(!condition.isNoneOrNull){ 
					// Without revertCondition, the effect plays only when condition is true; with
					// it, only when it is false. An unbound condition never blocks playback.
					if((revertCondition) ? condition.value : !condition.value){
						EndAction();
						return;
					}
				}
			}

			if(atPosition != null && !atPosition.isNoneOrNull){ 
				agent.PlayAtPosition(atPosition.value);
			}
			else{
				agent.Play();
			}

			// One-shot effects end the action at once, so OnStop leaves them playing.
			if(!isContiniousAndStopOnActionEnd){ 
				EndAction();
			}
		}

		protected override void OnStop()
		{
			if(isContiniousAndStopOnActionEnd){
				agent.Stop();
			}
		}

		protected override string info
		{
			get { 
				try {
					return "Play FX <b>" + agent.name + "</b>";
				}
				catch {
					return "Play FX <color=\"red\">NULL</color>";
				}
			}
		}

	}

}
