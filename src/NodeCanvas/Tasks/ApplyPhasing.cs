/*
 * Gives the Combatant agent phasing, either for a set number of seconds, ending at once, or for as
 * long as the action runs, with OnStop removing it.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using Combat;

namespace NodeCanvas.Tasks
{
	[Category("CharacterControl")]
	[Description("Target has Phasing while this action is running.")]
	public class ApplyPhasing : ActionTask<Combatant> 
	{
		public bool applyForSeconds;
		public float seconds;

		protected override void OnExecute()
		{
			if(applyForSeconds){
				agent.PhaseFor(seconds);
				EndAction();
			} else {
				agent.Phase(); // No duration specified, rely on OnStop to unphase
			}
		}

		protected override void OnStop()
		{
			if(!applyForSeconds){
				agent.Unphase();
			}
		}
	}
}
