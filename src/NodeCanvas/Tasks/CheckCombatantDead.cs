/*
 * Passes when at least sufficientCount of the listed combatants report IsDead.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using NodeCanvas.Framework;
using UltEvents;
using ParadoxNotion.Design;
using Combat;

namespace NodeCanvas.Tasks
{

	[Category("Combat")]
	public class CheckCombatantDead : ConditionTask 
	{

		[RequiredField]
		public BBParameter<List<Combatant>> combatants;
		public int sufficientCount = 1;
		
		protected override bool OnCheck()
		{
			// Counts every dead entry. An empty list gives 0, so the check then fails unless
			// sufficientCount is 0 or less.
			int deadCount = 0;
			foreach(Combatant c in combatants.value){
				if(c.IsDead){ 
					deadCount++;
				}
			}
			return deadCount >= sufficientCount;
		}

		protected override string info
		{
			get { return string.Format("{0}/{1} Combatant{2} dead", sufficientCount, combatants.value.Count, (sufficientCount > 1) ? "s are" : " is"); }
		}
	}

}
