/*
 * Holds IsPerfectBlockWindow true while the action runs. Unlike the normal block window, stop
 * clears the flag even when the agent is inactive.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

// ReSharper disable once CheckNamespace
namespace NodeCanvas.Tasks.Actions
{
    [Category("Combat")]
    [Name("AnticipatePerfectBlock")]
    public class AnticipatePerfectBlock : ActionTask<Fjor>
    {
        protected override void OnExecute()
        {
            agent.IsPerfectBlockWindow = true;
        }

        protected override void OnStop()
        {
            agent.IsPerfectBlockWindow = false;
        }
    }
}
