// Stand-in for UnityEngine.InputSystem.LowLevel.InputEventPtr, StateEvent and DeltaStateEvent (Input System
// package): an input event of a device, carrying the new values of the controls it changes.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem.LowLevel
{
    public struct InputEventPtr
    {
        private readonly InputEventData _data;

        internal InputEventPtr(InputEventData data)
        {
            _data = data;
        }

        public InputDevice device => _data?.Device;

        public bool IsA<TOtherEvent>() where TOtherEvent : struct => _data != null && _data.EventType == typeof(TOtherEvent);

        /// <summary>The value the event gives a leaf control, else its current value.</summary>
        internal float ReadLeaf(AxisControl control)
        {
            if (_data != null && _data.Values.TryGetValue(control, out float v))
            {
                return v;
            }
            return control.State;
        }
    }

    internal sealed class InputEventData
    {
        public Type EventType = typeof(DeltaStateEvent);
        public InputDevice Device;
        public readonly Dictionary<AxisControl, float> Values = new Dictionary<AxisControl, float>();
    }

    /// <summary>An event carrying a device's whole state.</summary>
    public struct StateEvent
    {
    }

    /// <summary>An event carrying part of a device's state.</summary>
    public struct DeltaStateEvent
    {
    }
}
