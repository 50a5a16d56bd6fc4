// Stand-in for NodeCanvas.Framework.ConditionTask and ConditionTask<T> (NodeCanvas library): a check that a
// transition asks each time it is evaluated (OnCheck), optionally inverted.
using UnityEngine;

namespace NodeCanvas.Framework
{
    public abstract class ConditionTask : Task
    {
        public bool invert;

        /// <summary>
        /// The result of OnCheck (inverted when asked) with the owner's agent and blackboard; false
        /// when the task cannot bind its agent or failed OnInit.
        /// </summary>
        public bool Check(Component ownerAgent, IBlackboard bb)
        {
            if (!Set(ownerAgent, bb))
            {
                return false;
            }
            return invert ? !OnCheck() : OnCheck();
        }

        protected virtual bool OnCheck()
        {
            return true;
        }
    }

    /// <summary>
    /// A condition whose agent is the T component on the graph's object (or the override object).
    /// </summary>
    public abstract class ConditionTask<T> : ConditionTask where T : Component
    {
        public override System.Type agentType => typeof(T);

        public new T agent => base.agent as T;

        internal override Component FindAgentOn(GameObject host, Component fallback)
        {
            return host.GetComponent<T>();
        }
    }
}
