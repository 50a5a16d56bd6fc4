/*
 * Compares the combatant's health fraction with valueB, on a 0 to 1 scale, using the chosen
 * comparison and a 0.001 tolerance.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using ParadoxNotion;
using Combat;

namespace NodeCanvas.Tasks
{
	[Category("Combat")]
	public class CheckHPPercentage : ConditionTask 
	{
		[RequiredField]
		public BBParameter<Combatant> valueA;

		public CompareMethod checkType;

		[RequiredField, Range(0, 1)]
		public BBParameter<float> valueB;
		
		protected override string info{
			// valueB is shown multiplied by 100, so 0.25 reads as 25%.
			get{return "HP of " + valueA + OperationTools.GetCompareString(checkType) + (valueB.value*100) + "%";}
		}
		
		protected override bool OnCheck()
		{
			return OperationTools.Compare(valueA.value.Health.PercentageFull, valueB.value, checkType, 0.001f);
		}
	}
}
