/*
 * Passes only when the graph that owns this task is an FSM whose current state tag equals tag,
 * compared as an exact string. The FSM is resolved once in OnInit; in any other graph type, the
 * check always fails.
 */
using NodeCanvas.Framework;
using NodeCanvas.StateMachines;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks.Conditions
{
	[Category("✫ Utility")]
	public class CheckActiveStateTag : ConditionTask
	{
		[RequiredField]
		public BBParameter<string> tag;
		
		private static string[] tags;
		private FSM fsm;
		private bool foundFSM;

		protected override string info => $"Current state tag == {tag}";

		protected override string OnInit()
		{
			fsm = ownerSystem as FSM;
			foundFSM = fsm != null;
			return base.OnInit();
		}

		protected override bool OnCheck()
		{
			return foundFSM && fsm.currentStateTag == tag.value;
		}
	}
}
