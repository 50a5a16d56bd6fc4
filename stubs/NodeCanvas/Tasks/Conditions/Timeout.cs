// Stand-in for NodeCanvas.Tasks.Conditions.Timeout (NodeCanvas library): true once the state it is checked
// from has run for the timeout, in scaled seconds.
using NodeCanvas.Framework;
using NodeCanvas.StateMachines;

namespace NodeCanvas.Tasks.Conditions
{
    public class Timeout : ConditionTask
    {
        public BBParameter<float> timeout = 1f;

        protected override string info => "Wait " + timeout + " sec.";

        protected override bool OnCheck()
        {
            return ownerSystem is FSM fsm && fsm.currentState != null && fsm.currentState.elapsedTime >= timeout.value;
        }
    }
}
