// Stand-in for NodeCanvas.StateMachines.IState, FSMState and ActionState (NodeCanvas library): a state of
// an FSM with a name, a tag and its outgoing transitions; an action state runs its actions while it is the
// current state and is finished when all of them have ended.
using System.Collections.Generic;
using NodeCanvas.Framework;
using UnityEngine;

namespace NodeCanvas.StateMachines
{
    public interface IState
    {
        string tag { get; }
    }

    public abstract class FSMState : IState
    {
        private List<FSMConnection> _outConnections = new List<FSMConnection>();
        private float _timeEntered;

        public string name { get; set; }

        public string tag { get; set; }

        public FSM FSM { get; internal set; }

        /// <summary>
        /// The transitions leaving this state, in the order they are checked.
        /// </summary>
        public List<FSMConnection> outConnections => _outConnections;

        /// <summary>
        /// Scaled time since the state was entered.
        /// </summary>
        public float elapsedTime => FSM != null && FSM.currentState == this ? Time.time - _timeEntered : 0f;

        public virtual bool isFinished => true;

        internal void Enter()
        {
            _timeEntered = Time.time;
            OnEnter();
        }

        internal void Update()
        {
            OnUpdate();
        }

        internal void Exit()
        {
            OnExit();
        }

        protected virtual void OnEnter()
        {
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnExit()
        {
        }

        internal virtual FSMState CloneState(GameObject original, GameObject copy)
        {
            var clone = (FSMState)MemberwiseClone();
            clone._outConnections = new List<FSMConnection>();
            clone.FSM = null;
            return clone;
        }

        public override string ToString()
        {
            return name;
        }
    }

    /// <summary>
    /// Runs its actions side by side: all execute on entering, the running ones update each frame, and
    /// the ones still running are stopped on leaving.
    /// </summary>
    public class ActionState : FSMState
    {
        private List<ActionTask> _actions = new List<ActionTask>();

        public List<ActionTask> actions => _actions;

        public override bool isFinished
        {
            get
            {
                foreach (ActionTask action in _actions)
                {
                    if (action.isRunning)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Adds an action; it joins the state's graph.
        /// </summary>
        public ActionTask AddAction(ActionTask action)
        {
            _actions.Add(action);
            if (FSM != null)
            {
                action.SetOwnerSystem(FSM);
            }
            return action;
        }

        protected override void OnEnter()
        {
            foreach (ActionTask action in _actions.ToArray())
            {
                if (FSM.currentState != this)
                {
                    return;
                }
                action.Execute(FSM.agent, FSM.blackboard);
            }
        }

        protected override void OnUpdate()
        {
            foreach (ActionTask action in _actions.ToArray())
            {
                if (FSM.currentState != this)
                {
                    return;
                }
                action.UpdateAction();
            }
        }

        protected override void OnExit()
        {
            foreach (ActionTask action in _actions.ToArray())
            {
                action.Stop();
            }
        }

        internal override FSMState CloneState(GameObject original, GameObject copy)
        {
            var clone = (ActionState)base.CloneState(original, copy);
            clone._actions = new List<ActionTask>();
            foreach (ActionTask action in _actions)
            {
                clone._actions.Add((ActionTask)action.Clone(original, copy));
            }
            return clone;
        }
    }
}
