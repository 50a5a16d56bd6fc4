// Stand-in for NodeCanvas.Tasks.Actions.ExecuteFunction (NodeCanvas library): calls a method of a component on the
// agent's object with the given arguments (an argument bound to a blackboard variable is read when it runs), then ends.
using System;
using System.Reflection;
using NodeCanvas.Framework;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    public class ExecuteFunction : ActionTask
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private Type _componentType;
        private string _methodName;
        private object[] _arguments;
        private MethodInfo _method;

        public ExecuteFunction()
        {
        }

        public ExecuteFunction(Type componentType, string methodName, params object[] arguments)
        {
            _componentType = componentType;
            _methodName = methodName;
            _arguments = arguments;
        }

        protected override string info => _componentType?.Name + "." + _methodName + "()";

        protected override string OnInit()
        {
            _method = _componentType?.GetMethod(_methodName, Flags, null,
                Array.ConvertAll(_arguments, a => a is BBParameter p ? p.GetType().GetGenericArguments()[0] : a.GetType()), null);
            return _method == null ? "no method " + _methodName : null;
        }

        protected override void OnExecute()
        {
            Component target = agent.GetComponent(_componentType);
            if (target)
            {
                // The method's return value is dropped here, while NodeCanvas's ExecuteFunction
                // can store it in a blackboard variable.
                _method.Invoke(target, Array.ConvertAll(_arguments, a => a is BBParameter p ? Value(p) : a));
            }
            EndAction();
        }

        private object Value(BBParameter parameter)
        {
            parameter.bb = blackboard;
            return parameter.GetType().GetProperty("value").GetValue(parameter);
        }
    }
}
