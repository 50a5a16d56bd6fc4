// Stand-in for NodeCanvas.Tasks.Actions.SetProperty (NodeCanvas library): sets a property of a component on the
// agent's object to a value, then ends.
using System;
using System.Reflection;
using NodeCanvas.Framework;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    public class SetProperty : ActionTask
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private Type _componentType;
        private string _propertyName;
        private PropertyInfo _property;

        /// <summary>
        /// This is a fixed value that is never read from the blackboard, unlike NodeCanvas's
        /// SetProperty, whose value is a parameter that can be bound to a blackboard variable.
        /// </summary>
        public object setValue;

        public SetProperty()
        {
        }

        public SetProperty(Type componentType, string propertyName, object value)
        {
            _componentType = componentType;
            _propertyName = propertyName;
            setValue = value;
        }

        protected override string info => "Set " + _componentType?.Name + "." + _propertyName + " = " + setValue;

        protected override string OnInit()
        {
            _property = _componentType?.GetProperty(_propertyName, Flags);
            return _property == null || !_property.CanWrite ? "no settable property " + _propertyName : null;
        }

        protected override void OnExecute()
        {
            Component target = agent.GetComponent(_componentType);
            if (target)
            {
                _property.SetValue(target, setValue);
            }
            EndAction();
        }
    }
}
