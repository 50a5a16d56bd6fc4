// Stand-in for UnityEngine.InputSystem.InputControl and InputControl<TValue> (Input System package): a named
// control of a device, with its path, display name and value.
using System.Collections.Generic;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        private readonly List<InputControl> _children = new List<InputControl>();

        public string name { get; internal set; }
        public string displayName { get; internal set; }
        public InputControl parent { get; internal set; }
        public InputDevice device { get; internal set; }

        /// <summary>True for controls whose value is computed from other controls (a stick's up, left, ...).</summary>
        public bool synthetic { get; internal set; }

        /// <summary>"/Keyboard/space", "/Gamepad/leftStick/up": the device's name, then the control names.</summary>
        public string path => parent == null ? "/" + name : parent.path + "/" + name;

        /// <summary>The path below the device, e.g. "leftStick/up".</summary>
        internal string PathInDevice => parent == null ? string.Empty
            : parent.parent == null ? name
            : parent.PathInDevice + "/" + name;

        public abstract object ReadValueAsObject();

        internal abstract float MagnitudeFrom(InputEventPtr eventPtr);

        internal T AddChild<T>(T child) where T : InputControl
        {
            child.parent = this;
            _children.Add(child);
            return child;
        }

        internal void SetDevice(InputDevice owner)
        {
            device = owner;
            foreach (InputControl child in _children)
            {
                child.SetDevice(owner);
            }
        }

        internal void CollectControls(List<InputControl> into)
        {
            foreach (InputControl child in _children)
            {
                into.Add(child);
                child.CollectControls(into);
            }
        }

        public override string ToString() => $"{GetType().Name}:{path}";
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        public abstract TValue ReadValue();

        /// <summary>The value the control would have once the event is applied.</summary>
        public abstract TValue ReadValueFromEvent(InputEventPtr inputEvent);

        public override object ReadValueAsObject() => ReadValue();
    }
}
