// Stand-in for NodeCanvas.Framework.BBParameter and BBParameter<T> (NodeCanvas library): a task's input or
// output that holds its own value, or is bound by name to a blackboard variable and then reads and writes
// that variable.

namespace NodeCanvas.Framework
{
    public abstract class BBParameter
    {
        private string _name;

        /// <summary>
        /// The blackboard a bound parameter reads and writes; set when its task is bound to a graph.
        /// </summary>
        public IBlackboard bb { get; set; }

        /// <summary>
        /// The variable this parameter is bound to; null or empty for a parameter with its own value.
        /// Setting a name binds it.
        /// </summary>
        public string name
        {
            get => _name;
            set
            {
                _name = value;
                if (!string.IsNullOrEmpty(value))
                {
                    useBlackboard = true;
                }
            }
        }

        /// <summary>
        /// True when the parameter is meant to use a blackboard variable (bound, or left without one).
        /// </summary>
        public bool useBlackboard { get; set; }

        /// <summary>
        /// Bound to a variable by name.
        /// </summary>
        public bool isDefined => !string.IsNullOrEmpty(_name);

        /// <summary>
        /// Set to use the blackboard but with no variable chosen.
        /// </summary>
        public bool isNone => useBlackboard && !isDefined;

        public abstract bool isNull { get; }

        public bool isNoneOrNull => isNone || isNull;

        internal BBParameter Copy()
        {
            return (BBParameter)MemberwiseClone();
        }

        internal abstract void RemapLocalValue(UnityEngine.GameObject original, UnityEngine.GameObject copy);
    }

    public class BBParameter<T> : BBParameter
    {
        private T _value;

        public BBParameter()
        {
        }

        public BBParameter(T value)
        {
            _value = value;
        }

        /// <summary>
        /// A bound parameter reads its variable (its own value while no blackboard holds the variable)
        /// and writes it, adding the variable when the blackboard lacks it.
        /// </summary>
        public T value
        {
            get
            {
                if (isDefined && bb != null)
                {
                    Variable variable = bb.GetVariable(name);
                    if (variable != null)
                    {
                        return ValueConversion.To<T>(variable.objectValue);
                    }
                }
                return _value;
            }
            set
            {
                if (isDefined && bb != null)
                {
                    Variable variable = bb.GetVariable(name);
                    if (variable == null)
                    {
                        bb.AddVariable(name, value);
                    }
                    else
                    {
                        variable.objectValue = value;
                    }
                    return;
                }
                _value = value;
            }
        }

        public override bool isNull
        {
            get
            {
                object v = value;
                if (v is UnityEngine.Object unityObject)
                {
                    return unityObject == null;
                }
                return v == null;
            }
        }

        internal override void RemapLocalValue(UnityEngine.GameObject original, UnityEngine.GameObject copy)
        {
            if (_value is UnityEngine.Object)
            {
                _value = (T)HierarchyRemap.Remap(_value, original, copy);
            }
            else if (_value is System.Collections.IList && typeof(T).IsGenericType && typeof(UnityEngine.Object).IsAssignableFrom(typeof(T).GetGenericArguments()[0]))
            {
                // A list of references gets its own list, each reference into the original pointed at the copy's.
                var items = (System.Collections.IList)System.Activator.CreateInstance(typeof(T));
                foreach (object item in (System.Collections.IList)_value)
                {
                    items.Add(HierarchyRemap.Remap(item, original, copy));
                }
                _value = (T)items;
            }
        }

        public static implicit operator BBParameter<T>(T value)
        {
            return new BBParameter<T>(value);
        }

        public override string ToString()
        {
            if (isDefined)
            {
                return "$" + name;
            }
            if (isNone)
            {
                return "NONE";
            }
            object v = value;
            if (v is UnityEngine.Object unityObject)
            {
                return unityObject != null ? unityObject.name : "NULL";
            }
            return v != null ? v.ToString() : "NULL";
        }
    }
}
