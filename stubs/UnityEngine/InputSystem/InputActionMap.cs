// Stand-in for UnityEngine.InputSystem.InputActionMap (Input System package): a named list of actions,
// enabled and disabled together.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// A named list of actions that adds each one with this map as owner, finds one by name
    /// ignoring case or by id, and enables or disables them all in turn.
    /// </summary>
    public sealed class InputActionMap
    {
        internal readonly List<InputAction> Actions = new List<InputAction>();

        public InputActionMap(string name = null)
        {
            this.name = name;
            id = Guid.NewGuid();
        }

        public string name { get; }
        public Guid id { get; internal set; }
        public InputActionAsset asset { get; internal set; }
        public IReadOnlyList<InputAction> actions => Actions;

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            var action = new InputAction(name, type) { actionMap = this };
            Actions.Add(action);
            if (binding != null)
            {
                action.AddBinding(binding);
            }
            return action;
        }

        /// <summary>By name (ignoring case) or id.</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            foreach (InputAction action in Actions)
            {
                if (string.Equals(action.name, actionNameOrId, StringComparison.OrdinalIgnoreCase)
                    || action.id.ToString() == actionNameOrId.Trim('{', '}'))
                {
                    return action;
                }
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'");
            }
            return null;
        }

        public void Enable()
        {
            foreach (InputAction action in Actions)
            {
                action.Enable();
            }
        }

        public void Disable()
        {
            foreach (InputAction action in Actions)
            {
                action.Disable();
            }
        }

        public override string ToString() => name;
    }
}
