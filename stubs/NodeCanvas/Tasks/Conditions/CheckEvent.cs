// Stand-in for NodeCanvas.Tasks.Conditions.CheckEvent (NodeCanvas library): true while the graph handles
// the event of this name, so a transition with it is taken when the event is sent.
using NodeCanvas.Framework;
using NodeCanvas.StateMachines;

namespace NodeCanvas.Tasks.Conditions
{
    public class CheckEvent : ConditionTask
    {
        public BBParameter<string> eventName;

        public CheckEvent()
        {
        }

        protected override string info => "[" + eventName + "]";

        protected override bool OnCheck()
        {
            return ownerSystem is FSM fsm && fsm.handledEvent != null && fsm.handledEvent.name == eventName.value;
        }
    }
}
