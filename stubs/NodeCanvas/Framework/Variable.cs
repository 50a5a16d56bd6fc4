// Stand-in for NodeCanvas.Framework.Variable and Variable<T> (NodeCanvas library): a named value kept on a
// blackboard.

namespace NodeCanvas.Framework
{
    public abstract class Variable
    {
        public string name { get; set; }

        /// <summary>
        /// The value as an object; setting it converts to the variable's type where it can.
        /// </summary>
        public abstract object objectValue { get; set; }

        internal abstract Variable Copy();

        public override string ToString()
        {
            return name;
        }
    }

    public class Variable<T> : Variable
    {
        private T _value;

        public Variable()
        {
        }

        public Variable(string name, T value)
        {
            this.name = name;
            _value = value;
        }

        public override object objectValue
        {
            get => _value;
            set => _value = ValueConversion.To<T>(value);
        }

        internal override Variable Copy()
        {
            return new Variable<T>(name, _value);
        }
    }
}
