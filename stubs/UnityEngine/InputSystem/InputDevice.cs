// Stand-in for UnityEngine.InputSystem.InputDevice (Input System package): the root control of a device,
// listing its controls and finding them by path.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Layouts;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem
{
    public class InputDevice : InputControl
    {
        private List<InputControl> _allControls;

        public InputDevice()
        {
            name = GetType().Name;
            displayName = name;
        }

        public InputDeviceDescription description { get; internal set; }

        /// <summary>The layout name: the device class's name ("Keyboard", "Gamepad", "DualShockGamepad", ...).</summary>
        public string layout => GetType().Name;

        public bool added { get; internal set; }

        public IReadOnlyList<InputControl> allControls
        {
            get
            {
                if (_allControls == null)
                {
                    _allControls = new List<InputControl>();
                    CollectControls(_allControls);
                    SetDevice(this);
                }
                return _allControls;
            }
        }

        public override object ReadValueAsObject() => null;

        internal override float MagnitudeFrom(InputEventPtr eventPtr) => 0f;

        /// <summary>True when the layout in a binding path ("Gamepad" of "&lt;Gamepad&gt;/buttonSouth") is this device's or a base of it.</summary>
        internal bool MatchesLayout(string layoutName)
        {
            for (Type t = GetType(); t != null && t != typeof(InputControl); t = t.BaseType)
            {
                if (string.Equals(t.Name, layoutName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The control at a path below the device, e.g. "space" or "leftStick/up"; null if none.</summary>
        public InputControl TryGetChildControl(string controlPath)
        {
            foreach (InputControl control in allControls)
            {
                if (string.Equals(control.PathInDevice, controlPath, StringComparison.OrdinalIgnoreCase))
                {
                    return control;
                }
            }
            return null;
        }

        public virtual void MakeCurrent()
        {
        }

        protected T Add<T>(T control, string controlName, string display) where T : InputControl
        {
            control.name = controlName;
            control.displayName = display;
            return AddChild(control);
        }

        protected ButtonControl Button(string controlName, string display) => Add(new ButtonControl(), controlName, display);
    }
}
