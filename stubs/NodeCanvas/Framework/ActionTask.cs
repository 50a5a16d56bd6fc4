// Stand-in for NodeCanvas.Framework.ActionTask and ActionTask<T> (NodeCanvas library): an action that a
// state executes on entering, updates each frame while it runs, and that ends itself with EndAction or is
// stopped when its state is left (OnStop either way).
using UnityEngine;

namespace NodeCanvas.Framework
{
    public abstract class ActionTask : Task
    {
        private float _timeStarted;
        private bool? _lastResult;
        private bool _stopping;

        public bool isRunning { get; private set; }

        public bool isPaused { get; private set; }

        /// <summary>
        /// Scaled time since the action was executed (still read in OnStop).
        /// </summary>
        public float elapsedTime => isRunning || _stopping ? Time.time - _timeStarted : 0f;

        /// <summary>
        /// How the last run ended: true succeeded, false failed, null stopped from outside or still
        /// running.
        /// </summary>
        public bool? lastResult => _lastResult;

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
            _lastResult = null;
            if (!Set(ownerAgent, bb))
            {
                _lastResult = false;
                return false;
            }
            isRunning = true;
            isPaused = false;
            _timeStarted = Time.time;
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
                isPaused = false;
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

        public void Pause()
        {
            if (isRunning && !isPaused)
            {
                isPaused = true;
                OnPause();
            }
        }

        private void End(bool? success)
        {
            if (!isRunning)
            {
                return;
            }
            isRunning = false;
            isPaused = false;
            _lastResult = success;
            _stopping = true;
            try
            {
                OnStop();
            }
            finally
            {
                _stopping = false;
            }
        }

        internal override void ResetRuntimeState()
        {
            isRunning = false;
            isPaused = false;
            _stopping = false;
            _lastResult = null;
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

        protected virtual void OnPause()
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
