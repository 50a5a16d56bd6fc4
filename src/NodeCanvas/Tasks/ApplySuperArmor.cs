/*
 * Turns on poise super armor for the Combatant agent while the action runs, and OnStop clears it
 * unless removeOnEnd is off.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using Combat;

namespace NodeCanvas.Tasks
{
	[Category("CharacterControl")]
	[Description("Target has Poise Super Armor while this action is running.")]
	public class ApplySuperArmor : ActionTask<Combatant> 
	{
		public bool removeOnEnd = true;

		protected override void OnExecute()
		{
			agent.PoiseSuperArmor = true;
			// Raises poise to at least 7 and never lowers a higher value.
			agent.Poise.Set(Mathf.Max((int)agent.Poise, 7));
		}

		protected override void OnStop()
		{
			if(removeOnEnd){ 
				agent.PoiseSuperArmor = false;
			}
		}
	}
}
