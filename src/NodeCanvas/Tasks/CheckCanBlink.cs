/*
 * Passes when Fjor.VisibleClosestCombatant evaluates to true; the agent is not read.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using Combat;

namespace NodeCanvas.Tasks
{
	[Category("Combat")]
	public class CheckCanBlink : ConditionTask<Combatant> 
	{

		protected override bool OnCheck()
		{
			return Fjor.VisibleClosestCombatant;
		}
	}
}
