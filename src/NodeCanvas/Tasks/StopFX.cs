/*
 * Stops the assigned effect and ends at once; the label falls back to a red NULL when the agent's
 * name cannot be read.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks
{

	[Category("FX")]
	public class StopFX : ActionTask<EffectBase> 
	{
		public override void OnCreate(NodeCanvas.Framework.ITaskSystem ownerSystem){
			base.agentIsOverride = true;
		}

		protected override void OnExecute()
		{
			agent.Stop();

			EndAction();
		}

		protected override string info
		{
			get { 
				try {
					return "Stop FX <b>" + agent.name + "</b>";
				}
				catch {
					return "Stop FX <color=\"red\">NULL</color>";
				}
			}
		}

	}
}
