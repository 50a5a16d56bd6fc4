/*
 * Opens a parry-anticipation window on a Combatant. In continuous mode, execute begins the window
 * and the action keeps running until stopped, and stop ends the window. In quick mode, it makes
 * one quick anticipation call with hitOverride and finishes in the same frame.
 */
using Combat;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

// ReSharper disable once CheckNamespace
namespace NodeCanvas.Tasks.Actions
{
    [Category("Combat")]
    [Name("AnticipateParry")]
    public class AnticipateBlock : ActionTask<Combatant>
    {
        public Hit hitOverride;
        public bool continious;

        protected override void OnExecute()
        {
            if (continious)
            {
                agent.AnticipateParryContiniousBegin();
            }
            else
            {
                agent.AnticipateParryQuick(hitOverride);
                EndAction();
            }
        }

        protected override void OnStop()
        {
            // The end call is skipped when the agent is inactive or disabled at stop time.
            if (continious && agent.isActiveAndEnabled)
            {
                agent.AnticipateParryContiniousEnd();
            }
        }
    }
}
