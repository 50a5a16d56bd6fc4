// Stand-in for UnityEngine.InputSystem.InputControlExtensions (Input System package): the controls an event
// changes.
using System.Collections.Generic;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem
{
    public static class InputControlExtensions
    {
        /// <summary>
        /// Controls of the device whose value the event changes, with the magnitude in the event at or over
        /// the threshold (a threshold of 0 lists every changed control).
        /// </summary>
        public static IEnumerable<InputControl> EnumerateChangedControls(this InputEventPtr eventPtr,
            InputDevice device = null, float magnitudeThreshold = 0f)
        {
            device ??= eventPtr.device;
            if (device == null)
            {
                yield break;
            }
            foreach (InputControl control in device.allControls)
            {
                bool changed = !Equals(control.ReadValueAsObject(), ValueFrom(control, eventPtr));
                if (changed && control.MagnitudeFrom(eventPtr) >= magnitudeThreshold)
                {
                    yield return control;
                }
            }
        }

        private static object ValueFrom(InputControl control, InputEventPtr eventPtr)
        {
            return control switch
            {
                InputControl<float> f => f.ReadValueFromEvent(eventPtr),
                InputControl<Vector2> v => v.ReadValueFromEvent(eventPtr),
                _ => control.ReadValueAsObject(),
            };
        }
    }
}
