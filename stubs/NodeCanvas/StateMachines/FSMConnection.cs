// Stand-in for NodeCanvas.StateMachines.FSMConnection (NodeCanvas library): a transition between two states,
// taken when its condition is true (an event condition is true when its event is sent), or, without a
// condition, when the source state has finished.
using NodeCanvas.Framework;

namespace NodeCanvas.StateMachines
{
    public class FSMConnection
    {
        public FSMState sourceNode { get; internal set; }

        public FSMState targetNode { get; internal set; }

        /// <summary>
        /// Null for an "on finish" transition.
        /// </summary>
        public ConditionTask condition { get; internal set; }

        public override string ToString()
        {
            string when = condition != null ? condition.summaryInfo : "On Finish";
            return sourceNode.name + " -> " + targetNode.name + " (" + when + ")";
        }
    }
}
