// Stand-in for NodeCanvas.StateMachines.FSMOwner (NodeCanvas library): the component that runs an FSM on its
// object. As a graph owner does, it starts the graph on Start (and on each later enable), stops it on
// disable, and updates it every frame while it runs; events sent to it go to the graph.
using System;
using NodeCanvas.Framework;
using UnityEngine;

namespace NodeCanvas.StateMachines
{
    public class FSMOwner : MonoBehaviour
    {
        [NonSerialized] private FSM _graph;
        [NonSerialized] private IBlackboard _blackboard;
        [NonSerialized] private bool _started;
        // Instantiate copies this delegate as it is, so a copy of the object can find the owner it was
        // copied from and take its own copy of that owner's graph.
        private Func<FSMOwner> _origin;

        /// <summary>
        /// The graph this owner runs. A copy of the object made by Instantiate runs its own copy of
        /// the original's graph, with references into the original's hierarchy pointed at the copy's.
        /// </summary>
        public FSM graph
        {
            get
            {
                TakeOwnGraph();
                return _graph;
            }
            set
            {
                if (_graph != null && _graph != value)
                {
                    _graph.Stop();
                }
                _graph = value;
                _origin = () => this;
            }
        }

        /// <summary>
        /// The variables of the graph: the Blackboard on this object unless set.
        /// </summary>
        public IBlackboard blackboard
        {
            get
            {
                if (_blackboard == null || (_blackboard is UnityEngine.Object unityObject && !unityObject))
                {
                    _blackboard = GetComponent<Blackboard>();
                }
                if (_blackboard == null || (_blackboard is UnityEngine.Object created && !created))
                {
                    _blackboard = gameObject.AddComponent<Blackboard>();
                }
                return _blackboard;
            }
            set => _blackboard = value;
        }

        public bool isRunning => graph != null && graph.isRunning;

        private void Awake()
        {
            TakeOwnGraph();
        }

        private void TakeOwnGraph()
        {
            FSMOwner origin = _origin?.Invoke();
            if (origin is null || ReferenceEquals(origin, this))
            {
                return;
            }
            FSM template = origin.graph;
            graph = template?.Clone(origin.gameObject, gameObject);
            if (origin._blackboard is Blackboard board && board)
            {
                _blackboard = (IBlackboard)HierarchyRemap.Remap(board, origin.gameObject, gameObject);
            }
        }

        private void Start()
        {
            _started = true;
            StartBehaviour();
        }

        private void OnEnable()
        {
            if (_started)
            {
                StartBehaviour();
            }
        }

        private void OnDisable()
        {
            StopBehaviour();
        }

        private void Update()
        {
            UpdateBehaviour();
        }

        /// <summary>
        /// Starts the graph; nothing when it already runs.
        /// </summary>
        public void StartBehaviour()
        {
            if (graph != null && !graph.isRunning)
            {
                graph.StartGraph(this, blackboard);
            }
        }

        public void StopBehaviour(bool success = true)
        {
            graph?.Stop();
        }

        public void RestartBehaviour()
        {
            StopBehaviour();
            StartBehaviour();
        }

        /// <summary>
        /// One frame of the graph, as the owner's Update does.
        /// </summary>
        public void UpdateBehaviour()
        {
            if (isRunning)
            {
                graph.UpdateGraph();
            }
        }

        public void SendEvent(string eventName)
        {
            graph?.SendEvent(eventName, null);
        }

        public IState GetCurrentState()
        {
            return graph?.currentState;
        }
    }
}
