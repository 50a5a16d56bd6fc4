// Stand-in for NodeCanvas.Framework.IBlackboard and the Blackboard component (NodeCanvas library): named
// variables that a graph's tasks read and write through their BBParameters.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NodeCanvas.Framework
{
    public interface IBlackboard
    {
        Variable<T> AddVariable<T>(string varName, T value);
        Variable GetVariable(string varName);
    }

    /// <summary>
    /// A component that keeps the variables of its object's graphs. A scene or the host adds them with
    /// AddVariable, as the inspector would.
    /// </summary>
    public class Blackboard : MonoBehaviour, IBlackboard
    {
        [NonSerialized] private Dictionary<string, Variable> _variables = new Dictionary<string, Variable>();
        // Instantiate copies this delegate as it is, so a copy of the object can find the blackboard it
        // was copied from and take its own copy of the variables.
        private Func<Blackboard> _origin;

        public Dictionary<string, Variable> variables
        {
            get
            {
                TakeOwnVariables();
                return _variables;
            }
        }

        private void Awake()
        {
            TakeOwnVariables();
        }

        /// <summary>
        /// A copy made by Instantiate gets its own variables, with references into the original's
        /// hierarchy pointed at the copy's.
        /// </summary>
        private void TakeOwnVariables()
        {
            Blackboard origin = _origin?.Invoke();
            if (ReferenceEquals(origin, this))
            {
                return;
            }
            _origin = () => this;
            if (origin is null)
            {
                return;
            }
            _variables = new Dictionary<string, Variable>();
            foreach (var pair in origin.variables)
            {
                Variable variable = pair.Value.Copy();
                variable.objectValue = HierarchyRemap.Remap(variable.objectValue, origin.gameObject, gameObject);
                _variables[pair.Key] = variable;
            }
        }

        public Variable<T> AddVariable<T>(string varName, T value)
        {
            var variable = new Variable<T>(varName, value);
            Add(variable);
            return variable;
        }

        public Variable GetVariable(string varName)
        {
            return varName != null && variables.TryGetValue(varName, out var variable) ? variable : null;
        }

        public T GetVariableValue<T>(string varName)
        {
            Variable variable = GetVariable(varName);
            return variable == null ? default : ValueConversion.To<T>(variable.objectValue);
        }

        private void Add(Variable variable)
        {
            variables[variable.name] = variable;
        }
    }
}
