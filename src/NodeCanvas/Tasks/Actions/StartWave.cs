/*
 * Begins the referenced FightWave and ends in the same frame; the editor label shows NULL when no
 * wave is assigned.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks.Actions
{
	[Category("Combat")]
	public class StartWave : ActionTask
	{
		[RequiredField]
		public BBParameter<FightWave> wave;

		protected override void OnExecute() {
			wave.value.Begin();
			EndAction();
		}

		protected override string info => $"Start wave ({(wave.isNull ? "NULL" : wave.value.name)})";
	}
}
