// Stand-in helper, not a Unity API: the host sets the devices' controls here, as a player would press them.
// Each change is queued as an input event and takes effect in the input update at the start of the next
// frame (that frame sees wasPressedThisFrame).
using System;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;

namespace StandIn
{
    public static partial class Engine
    {
        /// <summary>Presses a button or key: "&lt;Keyboard&gt;/space", "&lt;Gamepad&gt;/buttonSouth", "&lt;Gamepad&gt;/leftStick/up".</summary>
        public static void Press(string controlPath) => SetControl(controlPath, 1f);

        public static void Release(string controlPath) => SetControl(controlPath, 0f);

        /// <summary>Sets a float control (a button, key, trigger or axis) to a value.</summary>
        public static void SetControl(string controlPath, float value)
        {
            if (ResolveControl(controlPath) is not AxisControl axis)
            {
                throw new ArgumentException($"No button or axis control at '{controlPath}'");
            }
            var inputEvent = new InputEventData { Device = axis.device };
            axis.Write(value, (leaf, v) => inputEvent.Values[leaf] = v);
            InputSystem.QueueEvent(inputEvent);
        }

        /// <summary>Releases every control of every device (one event a device).</summary>
        public static void ReleaseAll()
        {
            foreach (InputDevice device in InputSystem.devices)
            {
                var inputEvent = new InputEventData { Device = device, EventType = typeof(StateEvent) };
                foreach (InputControl control in device.allControls)
                {
                    if (control is AxisControl axis && axis.Derive == null)
                    {
                        inputEvent.Values[axis] = 0f;
                    }
                }
                InputSystem.QueueEvent(inputEvent);
            }
        }

        /// <summary>
        /// The control on the current device of the path's layout, else on the first such device. A gamepad path
        /// with no gamepad connected connects a plain one.
        /// </summary>
        private static InputControl ResolveControl(string controlPath)
        {
            if (!InputControlPath.TryParse(controlPath, out string layout, out string pathInDevice))
            {
                throw new ArgumentException($"Not a control path: '{controlPath}' (expected e.g. '<Keyboard>/space')");
            }
            InputDevice device = null;
            if (Keyboard.current != null && Keyboard.current.MatchesLayout(layout))
            {
                device = Keyboard.current;
            }
            else if (Gamepad.current != null && Gamepad.current.MatchesLayout(layout))
            {
                device = Gamepad.current;
            }
            else
            {
                foreach (InputDevice candidate in InputSystem.devices)
                {
                    if (candidate.MatchesLayout(layout))
                    {
                        device = candidate;
                        break;
                    }
                }
            }
            if (device == null && string.Equals(layout, "Gamepad", StringComparison.OrdinalIgnoreCase))
            {
                device = InputSystem.AddDevice<Gamepad>();
            }
            return device?.TryGetChildControl(pathInDevice);
        }
    }
}
