// Stand-in for NodeCanvas.Framework.ActionTask and ActionTask<T> (NodeCanvas library): an action that a
// state executes on entering, updates each frame while it runs, and that ends itself with EndAction or is
// stopped when its state is left (OnStop either way).
using UnityEngine;

namespace NodeCanvas.Framework
{
    public abstract class ActionTask : Task
    {
        public bool isRunning { get; private set; }

        /// <summary>
        /// Starts the action (OnExecute) with the owner's agent and blackboard. An action that cannot
        /// bind its agent or fails OnInit ends at once as failed. True while it keeps running.
        /// </summary>
        public bool Execute(Component ownerAgent, IBlackboard bb)
        {
            if (isRunning)
            {
                return true;
            }
            if (!Set(ownerAgent, bb))
            {
                return false;
            }
            isRunning = true;
            OnExecute();
            return isRunning;
        }

        /// <summary>
        /// One frame of a running action (OnUpdate).
        /// </summary>
        public void UpdateAction()
        {
            if (isRunning)
            {
                OnUpdate();
            }
        }

        public void EndAction()
        {
            EndAction(true);
        }

        public void EndAction(bool success)
        {
            End(success);
        }

        /// <summary>
        /// Stops a running action from outside, as when its state is left.
        /// </summary>
        public void Stop()
        {
            End(null);
        }

        private void End(bool? success)
        {
            if (!isRunning)
            {
                return;
            }
            isRunning = false;
            OnStop();
        }

        internal override void ResetRuntimeState()
        {
            isRunning = false;
        }

        protected virtual void OnExecute()
        {
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnStop()
        {
        }
    }

    /// <summary>
    /// An action whose agent is the T component on the graph's object (or the override object).
    /// </summary>
    public abstract class ActionTask<T> : ActionTask where T : Component
    {
        public override System.Type agentType => typeof(T);

        public new T agent => base.agent as T;

        internal override Component FindAgentOn(GameObject host, Component fallback)
        {
            return host.GetComponent<T>();
        }
    }
}
