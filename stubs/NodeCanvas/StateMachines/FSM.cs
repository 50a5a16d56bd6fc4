// Stand-in for NodeCanvas.StateMachines.FSM (NodeCanvas library): a state machine built by code. Started, it
// enters its start state (whose actions execute); each update the current state's actions update, then the
// current state's transitions are checked in order and the first one that holds is taken. A sent event takes
// the first transition that waits for it (a CheckEvent condition).
using System.Collections.Generic;
using System.Linq;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Conditions;
using UnityEngine;
using Event = NodeCanvas.Framework.Event;

namespace NodeCanvas.StateMachines
{
    public class FSM : ITaskSystem
    {
        private const int MaxEventsPerBatch = 64;

        private List<FSMState> _states = new List<FSMState>();
        private readonly Queue<Event> _pendingEvents = new Queue<Event>();
        private FSMState _startState;
        private Component _agent;
        private IBlackboard _blackboard;
        private bool _busy;

        public string name { get; set; }

        public Component agent => _agent;

        public IBlackboard blackboard => _blackboard;

        public FSMState currentState { get; private set; }

        /// <summary>
        /// The state the graph starts in.
        /// </summary>
        public FSMState primeNode => _startState;

        public string currentStateTag => currentState?.tag;

        public bool isRunning { get; private set; }

        /// <summary>
        /// The event being handled right now, for CheckEvent; null otherwise.
        /// </summary>
        public Event handledEvent { get; private set; }

        /// <summary>
        /// Adds an action state; the first state added is the start state until SetStartState.
        /// </summary>
        public ActionState AddState(string stateName, string stateTag = null)
        {
            var state = new ActionState { name = stateName, tag = stateTag };
            return AddState(state);
        }

        public T AddState<T>(T state) where T : FSMState
        {
            state.FSM = this;
            _states.Add(state);
            if (_startState == null)
            {
                _startState = state;
            }
            if (state is ActionState actionState)
            {
                foreach (ActionTask action in actionState.actions)
                {
                    action.SetOwnerSystem(this);
                }
            }
            return state;
        }

        public void SetStartState(FSMState state)
        {
            _startState = state;
        }

        /// <summary>
        /// A transition taken when the condition holds; with no condition, when the state finishes.
        /// </summary>
        public FSMConnection AddTransition(FSMState from, FSMState to, ConditionTask condition)
        {
            var connection = new FSMConnection { sourceNode = from, targetNode = to, condition = condition };
            condition?.SetOwnerSystem(this);
            from.outConnections.Add(connection);
            return connection;
        }

        /// <summary>
        /// A transition taken when the state's actions have all ended.
        /// </summary>
        public FSMConnection AddFinishTransition(FSMState from, FSMState to)
        {
            return AddTransition(from, to, null);
        }

        /// <summary>
        /// Starts the graph with the owner's agent and blackboard and enters the start state.
        /// </summary>
        public void StartGraph(Component ownerAgent, IBlackboard bb)
        {
            if (isRunning)
            {
                return;
            }
            _agent = ownerAgent;
            _blackboard = bb;
            isRunning = true;
            currentState = null;
            if (_startState != null)
            {
                RunBusy(() => EnterState(_startState));
            }
        }

        /// <summary>
        /// Leaves the current state (its running actions stop) and stops the graph.
        /// </summary>
        public void Stop()
        {
            if (!isRunning)
            {
                return;
            }
            isRunning = false;
            FSMState state = currentState;
            currentState = null;
            _pendingEvents.Clear();
            state?.Exit();
        }

        /// <summary>
        /// One frame: the current state's actions update, then its transitions are checked.
        /// </summary>
        public void UpdateGraph()
        {
            if (!isRunning || currentState == null)
            {
                return;
            }
            RunBusy(() =>
            {
                FSMState state = currentState;
                state.Update();
                if (isRunning && currentState == state)
                {
                    CheckTransitions(null);
                }
            });
        }

        /// <summary>
        /// Takes the first transition from the current state that waits for this event. Sent while the
        /// graph is busy (inside an update), it is handled right after.
        /// </summary>
        public void SendEvent(string eventName, object value)
        {
            if (!isRunning || string.IsNullOrEmpty(eventName))
            {
                return;
            }
            _pendingEvents.Enqueue(new Event(eventName, value));
            if (!_busy)
            {
                RunBusy(null);
            }
        }

        private void RunBusy(System.Action work)
        {
            if (_busy)
            {
                work?.Invoke();
                return;
            }
            _busy = true;
            try
            {
                work?.Invoke();
                int handled = 0;
                while (_pendingEvents.Count > 0 && handled < MaxEventsPerBatch)
                {
                    Event e = _pendingEvents.Dequeue();
                    handled++;
                    if (isRunning && currentState != null)
                    {
                        CheckTransitions(e);
                    }
                }
                _pendingEvents.Clear();
            }
            finally
            {
                _busy = false;
            }
        }

        /// <summary>
        /// With no event: condition transitions and, once the state has finished, "on finish" ones.
        /// With an event: only the event transitions, which hold when they wait for it.
        /// </summary>
        private void CheckTransitions(Event e)
        {
            FSMState state = currentState;
            handledEvent = e;
            try
            {
                foreach (FSMConnection connection in state.outConnections.ToArray())
                {
                    if (Holds(connection, state, e))
                    {
                        EnterState(connection.targetNode);
                        return;
                    }
                }
            }
            finally
            {
                handledEvent = null;
            }
        }

        private bool Holds(FSMConnection connection, FSMState state, Event e)
        {
            bool isEventTransition = connection.condition is CheckEvent;
            if (e != null)
            {
                return isEventTransition && connection.condition.Check(_agent, _blackboard);
            }
            if (connection.condition == null)
            {
                return state.isFinished;
            }
            return !isEventTransition && connection.condition.Check(_agent, _blackboard);
        }

        private void EnterState(FSMState state)
        {
            FSMState old = currentState;
            handledEvent = null;
            if (old != null)
            {
                currentState = null;
                old.Exit();
            }
            if (!isRunning)
            {
                return;
            }
            currentState = state;
            state.Enter();
        }

        /// <summary>
        /// The action tasks of the given type in the graph's states, in the order the states were added.
        /// </summary>
        public List<T> GetAllTasksOfType<T>() where T : ActionTask
        {
            var tasks = new List<T>();
            foreach (FSMState state in _states)
            {
                if (state is ActionState actionState)
                {
                    tasks.AddRange(actionState.actions.OfType<T>());
                }
            }
            return tasks;
        }

        /// <summary>
        /// A fresh copy for another owner: same states, transitions and tasks, each task its own copy,
        /// references into the original object's hierarchy pointed at the copy's.
        /// </summary>
        internal FSM Clone(GameObject original, GameObject copy)
        {
            var clone = new FSM { name = name };
            var map = new Dictionary<FSMState, FSMState>();
            foreach (FSMState state in _states)
            {
                FSMState stateCopy = state.CloneState(original, copy);
                stateCopy.FSM = clone;
                if (stateCopy is ActionState actionState)
                {
                    foreach (ActionTask action in actionState.actions)
                    {
                        action.SetOwnerSystem(clone, false);
                    }
                }
                map[state] = stateCopy;
                clone._states.Add(stateCopy);
            }
            clone._startState = _startState != null ? map[_startState] : null;
            foreach (FSMState state in _states)
            {
                foreach (FSMConnection connection in state.outConnections)
                {
                    map[state].outConnections.Add(CloneConnection(connection, map[state], map[connection.targetNode], clone, original, copy));
                }
            }
            return clone;
        }

        private static FSMConnection CloneConnection(FSMConnection connection, FSMState from, FSMState to, FSM clone, GameObject original, GameObject copy)
        {
            ConditionTask condition = connection.condition != null ? (ConditionTask)connection.condition.Clone(original, copy) : null;
            condition?.SetOwnerSystem(clone, false);
            return new FSMConnection { sourceNode = from, targetNode = to, condition = condition };
        }

        public override string ToString()
        {
            return name ?? "FSM";
        }
    }
}
