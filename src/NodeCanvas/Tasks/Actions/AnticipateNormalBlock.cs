/*
 * Sets the agent's IsBlockWindow flag while the action runs and clears it on stop. If the agent is
 * inactive or disabled by then, the flag is left as it is.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

// ReSharper disable once CheckNamespace
namespace NodeCanvas.Tasks.Actions
{
    [Category("Combat")]
    [Name("AnticipateNormalBlock")]
    public class AnticipateNormalBlock : ActionTask<Fjor>
    {
        protected override void OnExecute()
        {
            agent.IsBlockWindow = true;
        }

        protected override void OnStop()
        {
            if (agent.isActiveAndEnabled)
            {
                agent.IsBlockWindow = false;
            }
        }
    }
}
