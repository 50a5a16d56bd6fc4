// Stand-in for NodeCanvas.Framework.ITaskSystem (NodeCanvas library): what owns a task (a graph) and gives
// it a place to send events.

namespace NodeCanvas.Framework
{
    public interface ITaskSystem
    {
        void SendEvent(string eventName, object value);
    }
}
