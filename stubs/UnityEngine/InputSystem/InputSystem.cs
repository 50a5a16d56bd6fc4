// Stand-in for UnityEngine.InputSystem.InputSystem (Input System package): the devices, and the input update
// that runs at the start of each frame: queued events are raised through onEvent, then applied to the
// controls' states, then pending rebinds and the enabled actions see the new state.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        private static readonly List<InputDevice> _devices = new List<InputDevice>();
        private static readonly Queue<InputEventData> _queue = new Queue<InputEventData>();

        internal static readonly List<InputAction> EnabledActions = new List<InputAction>();
        internal static readonly List<InputActionRebindingExtensions.RebindingOperation> Rebinds =
            new List<InputActionRebindingExtensions.RebindingOperation>();

        /// <summary>Counts input updates (one per frame); presses are stamped with it.</summary>
        internal static int FrameIndex;

        static InputSystem()
        {
            StandIn.Engine.FrameStarted += Update;
            // A keyboard is always present here from the start, while Unity adds only the devices
            // that the platform reports.
            AddDevice<Keyboard>();
        }

        /// <summary>Raised for each event before it changes the device's state.</summary>
        public static event Action<InputEventPtr, InputDevice> onEvent;

        public static IReadOnlyList<InputDevice> devices
        {
            get
            {
                EnsureInitialized();
                return _devices;
            }
        }

        public static TDevice AddDevice<TDevice>(string name = null) where TDevice : InputDevice, new()
        {
            var device = new TDevice();
            if (name != null)
            {
                device.name = name;
            }
            AddDevice(device);
            return device;
        }

        public static void AddDevice(InputDevice device)
        {
            if (device.added)
            {
                return;
            }
            _ = device.allControls;
            device.added = true;
            _devices.Add(device);
            device.MakeCurrent();
        }

        /// <summary>The first control of a connected device that the path names ("&lt;Gamepad&gt;/leftStick/up").</summary>
        public static InputControl FindControl(string path)
        {
            foreach (InputControl control in FindControls(path))
            {
                return control;
            }
            return null;
        }

        public static IEnumerable<InputControl> FindControls(string path)
        {
            EnsureInitialized();
            if (!InputControlPath.TryParse(path, out string layout, out string controlPath))
            {
                yield break;
            }
            foreach (InputDevice device in _devices.ToArray())
            {
                if (device.MatchesLayout(layout))
                {
                    InputControl control = device.TryGetChildControl(controlPath);
                    if (control != null)
                    {
                        yield return control;
                    }
                }
            }
        }

        /// <summary>Runs the input update now; the engine runs it at the start of every frame.</summary>
        public static void Update()
        {
            FrameIndex++;
            while (_queue.Count > 0)
            {
                ProcessEvent(_queue.Dequeue());
            }
            foreach (InputAction action in EnabledActions.ToArray())
            {
                action.UpdateFrameState();
            }
        }

        internal static void EnsureInitialized()
        {
        }

        internal static void QueueEvent(InputEventData inputEvent)
        {
            EnsureInitialized();
            _queue.Enqueue(inputEvent);
        }

        private static void ProcessEvent(InputEventData inputEvent)
        {
            InputDevice device = inputEvent.Device;
            if (!device.added)
            {
                return;
            }
            onEvent?.Invoke(new InputEventPtr(inputEvent), device);

            var buttons = new List<(ButtonControl button, bool wasPressed)>();
            foreach (InputControl control in device.allControls)
            {
                if (control is ButtonControl button)
                {
                    buttons.Add((button, button.isPressed));
                }
            }
            foreach (KeyValuePair<AxisControl, float> change in inputEvent.Values)
            {
                change.Key.State = change.Value;
            }
            var newlyPressed = new List<ButtonControl>();
            foreach ((ButtonControl button, bool wasPressed) in buttons)
            {
                bool isPressed = button.isPressed;
                if (isPressed && !wasPressed)
                {
                    button.PressedFrame = FrameIndex;
                    newlyPressed.Add(button);
                }
            }
            device.MakeCurrent();

            foreach (InputActionRebindingExtensions.RebindingOperation rebind in Rebinds.ToArray())
            {
                rebind.OnControlsPressed(newlyPressed);
            }
        }
    }

    /// <summary>Binding paths: "&lt;Layout&gt;/control/child".</summary>
    public static class InputControlPath
    {
        /// <summary>
        /// Only the "&lt;Layout&gt;/control/child" form is parsed, so FindControls and Matches give
        /// nothing here for paths with usages, wildcards, display names or no layout, all of which
        /// Unity's control paths accept.
        /// </summary>
        public static bool TryParse(string path, out string layout, out string controlPath)
        {
            layout = null;
            controlPath = null;
            if (string.IsNullOrEmpty(path) || path[0] != '<')
            {
                return false;
            }
            int close = path.IndexOf('>');
            if (close < 0 || close + 2 > path.Length || path[close + 1] != '/')
            {
                return false;
            }
            layout = path.Substring(1, close - 1);
            controlPath = path.Substring(close + 2);
            return true;
        }

        /// <summary>True when the path names the control (on a device of the path's layout or one derived from it).</summary>
        public static bool Matches(string path, InputControl control)
        {
            return TryParse(path, out string layout, out string controlPath)
                && control.device != null
                && control.device.MatchesLayout(layout)
                && string.Equals(control.PathInDevice, controlPath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
