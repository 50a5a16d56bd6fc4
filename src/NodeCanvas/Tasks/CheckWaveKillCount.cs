/*
 * Passes once the wave's DeadCount reaches sufficientCount.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using ParadoxNotion;
using UltEvents;

namespace NodeCanvas.Tasks
{
	[Category("Combat")]
	public class CheckWaveKillCount : ConditionTask 
	{

		[RequiredField]
		public BBParameter<FightWave> wave;
		public int sufficientCount = 1;
		
		protected override bool OnCheck()
		{
			return wave.value.DeadCount >= sufficientCount;
		}

		protected override string info
		{
			// When the wave parameter is null, the label shows NULL in place of the total enemy
			// count.
			get { return string.Format("{0}/{1} in wave {2} dead", sufficientCount, wave.isNull ? "NULL" : wave.value.TotalEnemyCount.ToString(), (sufficientCount > 1) ? "are" : "is"); }
		}
	}
}
