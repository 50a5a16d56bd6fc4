// Stand-in for NodeCanvas.Framework.ITaskSystem (NodeCanvas library): what owns a task (a graph) and gives
// it its agent, its blackboard and a place to send events.
using UnityEngine;

namespace NodeCanvas.Framework
{
    public interface ITaskSystem
    {
        /// <summary>
        /// The component on the object that runs the graph; typed tasks find their agent beside it.
        /// </summary>
        Component agent { get; }

        IBlackboard blackboard { get; }

        void SendEvent(string eventName, object value);
    }
}
