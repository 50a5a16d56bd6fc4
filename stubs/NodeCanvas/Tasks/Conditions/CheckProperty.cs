// Stand-in for NodeCanvas.Tasks.Conditions.CheckProperty (NodeCanvas library): reads a property of a component
// on the agent's object and compares it with a value (numbers by the compare method, anything else by equality).
using System;
using System.Reflection;
using NodeCanvas.Framework;
using ParadoxNotion;
using UnityEngine;

namespace NodeCanvas.Tasks.Conditions
{
    /// <summary>
    /// Looks up the property once in OnInit and caches the agent's component until the agent's
    /// object changes. Numbers other than bools are compared as floats within 0.0001, so an int 3
    /// equals 3.00005f. Any other value is compared by Equals, and every compare method except
    /// NotEqualTo counts as equality.
    /// </summary>
    public class CheckProperty : ConditionTask
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private Type _componentType;
        private string _propertyName;
        private PropertyInfo _property;
        private Component _target;

        public object checkValue;

        public CompareMethod checkType = CompareMethod.EqualTo;

        public CheckProperty()
        {
        }

        public CheckProperty(Type componentType, string propertyName, object value, CompareMethod compare = CompareMethod.EqualTo)
        {
            _componentType = componentType;
            _propertyName = propertyName;
            checkValue = value;
            checkType = compare;
        }

        protected override string info => _componentType?.Name + "." + _propertyName + OperationTools.GetCompareString(checkType) + checkValue;

        protected override string OnInit()
        {
            _property = _componentType?.GetProperty(_propertyName, Flags);
            return _property == null ? "no property " + _propertyName : null;
        }

        protected override bool OnCheck()
        {
            if (!_target || _target.gameObject != agent.gameObject)
            {
                _target = agent.GetComponent(_componentType);
            }
            if (!_target)
            {
                return false;
            }
            object value = _property.GetValue(_target);
            if (value is IConvertible && !(value is bool) && checkValue is IConvertible && !(checkValue is bool))
            {
                return OperationTools.Compare(Convert.ToSingle(value), Convert.ToSingle(checkValue), checkType, 0.0001f);
            }
            bool equal = Equals(value, checkValue);
            return checkType == CompareMethod.NotEqualTo ? !equal : equal;
        }
    }
}
