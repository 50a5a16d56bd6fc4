// Stand-in for UnityEngine.InputSystem.InputActionRebindingExtensions (Input System package): binding
// overrides, binding display strings and interactive rebinding, where the operation completes with the next
// control pressed and overrides the target binding with that control's path.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.DualShock;
using UnityEngine.InputSystem.XInput;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Overrides are written into the action's binding list and read back through effectivePath.
    /// Display strings come from a live control matching the path, or else from a prototype device
    /// created once per layout name and cached. A rebinding registers with the input system on
    /// Start and is fed pressed buttons. The first one that matches no canceling path completes it
    /// and overrides the target binding, or the first non-composite one, with the control's path,
    /// writing every gamepad as Gamepad.
    /// </summary>
    public static class InputActionRebindingExtensions
    {
        private static readonly Dictionary<string, InputDevice> Prototypes = new Dictionary<string, InputDevice>(StringComparer.OrdinalIgnoreCase);

        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, InputBinding bindingOverride)
        {
            // Only the override path is taken from the given binding; the Input System also
            // applies its override interactions and processors.
            ApplyBindingOverride(action, bindingIndex, bindingOverride.overridePath);
        }

        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path)
        {
            InputBinding binding = action.Bindings[bindingIndex];
            binding.overridePath = path;
            action.Bindings[bindingIndex] = binding;
        }

        public static void RemoveBindingOverride(this InputAction action, int bindingIndex)
        {
            ApplyBindingOverride(action, bindingIndex, (string)null);
        }

        public static void RemoveAllBindingOverrides(this InputAction action)
        {
            for (int i = 0; i < action.Bindings.Count; i++)
            {
                RemoveBindingOverride(action, i);
            }
        }

        public static string GetBindingDisplayString(this InputAction action, int bindingIndex,
            InputBinding.DisplayStringOptions options = default)
        {
            return GetBindingDisplayString(action, bindingIndex, out _, out _, options);
        }

        /// <summary>
        /// The display name of the bound control ("Space", "A"), with the binding's layout ("Keyboard") and its
        /// control path below the device ("space", "leftStick/up"). A composite shows its parts joined with "/".
        /// </summary>
        public static string GetBindingDisplayString(this InputAction action, int bindingIndex,
            out string deviceLayoutName, out string controlPath, InputBinding.DisplayStringOptions options = default)
        {
            deviceLayoutName = null;
            controlPath = null;
            InputBinding binding = action.Bindings[bindingIndex];
            if (binding.isComposite)
            {
                var parts = new List<string>();
                for (int i = bindingIndex + 1; i < action.Bindings.Count && action.Bindings[i].isPartOfComposite; i++)
                {
                    parts.Add(GetBindingDisplayString(action, i, options));
                }
                return string.Join("/", parts);
            }
            bool ignoreOverrides = (options & InputBinding.DisplayStringOptions.IgnoreBindingOverrides) != 0;
            string path = ignoreOverrides ? binding.path : binding.effectivePath;
            if (!InputControlPath.TryParse(path, out deviceLayoutName, out controlPath))
            {
                return string.Empty;
            }
            InputControl control = InputSystem.FindControl(path) ?? Prototype(deviceLayoutName)?.TryGetChildControl(controlPath);
            return control != null ? control.displayName : controlPath;
        }

        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1)
        {
            var operation = new RebindingOperation().WithAction(action);
            if (bindingIndex >= 0)
            {
                operation.WithTargetBinding(bindingIndex);
            }
            return operation;
        }

        private static InputDevice Prototype(string layout)
        {
            if (!Prototypes.TryGetValue(layout, out InputDevice device))
            {
                device = layout.ToLowerInvariant() switch
                {
                    "keyboard" => new Keyboard(),
                    "gamepad" => new Gamepad(),
                    "dualshockgamepad" => new DualShockGamepad(),
                    "xinputcontroller" => new XInputController(),
                    _ => null,
                };
                Prototypes[layout] = device;
            }
            return device;
        }

        public sealed class RebindingOperation : IDisposable
        {
            private readonly List<string> _cancelers = new List<string>();
            private Action<RebindingOperation> _onComplete;
            private Action<RebindingOperation> _onCancel;
            private int _bindingIndex = -1;

            public InputAction action { get; private set; }
            public InputControl selectedControl { get; private set; }
            public bool started { get; private set; }
            public bool completed { get; private set; }
            public bool canceled { get; private set; }

            public RebindingOperation WithAction(InputAction rebindAction)
            {
                action = rebindAction;
                return this;
            }

            public RebindingOperation WithTargetBinding(int bindingIndex)
            {
                _bindingIndex = bindingIndex;
                return this;
            }

            /// <summary>A press of a control matching the path cancels the operation.</summary>
            public RebindingOperation WithCancelingThrough(string binding)
            {
                _cancelers.Add(binding);
                return this;
            }

            public RebindingOperation OnComplete(Action<RebindingOperation> callback)
            {
                _onComplete = callback;
                return this;
            }

            public RebindingOperation OnCancel(Action<RebindingOperation> callback)
            {
                _onCancel = callback;
                return this;
            }

            /// <summary>
            /// No check is made that the action is disabled, unlike the Input System, which throws
            /// when an enabled action is rebound.
            /// </summary>
            public RebindingOperation Start()
            {
                InputSystem.EnsureInitialized();
                started = true;
                completed = false;
                canceled = false;
                selectedControl = null;
                if (!InputSystem.Rebinds.Contains(this))
                {
                    InputSystem.Rebinds.Add(this);
                }
                return this;
            }

            public void Cancel()
            {
                if (!started || completed || canceled)
                {
                    return;
                }
                canceled = true;
                InputSystem.Rebinds.Remove(this);
                _onCancel?.Invoke(this);
            }

            public void Dispose()
            {
                InputSystem.Rebinds.Remove(this);
            }

            /// <summary>
            /// Only button controls are passed in, so a bare axis or whole stick can never be
            /// selected, unlike the Input System, which also accepts actuated non-button controls.
            /// </summary>
            internal void OnControlsPressed(List<ButtonControl> pressed)
            {
                foreach (ButtonControl control in pressed)
                {
                    if (!started || completed || canceled)
                    {
                        return;
                    }
                    if (_cancelers.Exists(p => InputControlPath.Matches(p, control)))
                    {
                        Cancel();
                        return;
                    }
                    Complete(control);
                }
            }

            private void Complete(InputControl control)
            {
                selectedControl = control;
                completed = true;
                InputSystem.Rebinds.Remove(this);
                int index = _bindingIndex >= 0 ? _bindingIndex : action.Bindings.FindIndex(b => !b.isComposite);
                if (index >= 0)
                {
                    string layout = control.device is Gamepad ? "Gamepad" : control.device.layout;
                    action.ApplyBindingOverride(index, $"<{layout}>/{control.PathInDevice}");
                }
                _onComplete?.Invoke(this);
            }
        }
    }
}
