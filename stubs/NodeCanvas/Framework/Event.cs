// Stand-in for NodeCanvas.Framework.Event (NodeCanvas library): a named event sent to a graph, with an
// optional value.
namespace NodeCanvas.Framework
{
    public class Event
    {
        public string name;
        public object value;

        public Event(string name, object value = null)
        {
            this.name = name;
            this.value = value;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
