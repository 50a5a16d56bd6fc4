// Stand-in for UnityEngine.InputSystem.InputAction and InputActionType (Input System package): an action
// reads the controls its bindings name (the actuated one with the largest magnitude wins), with 2D-vector,
// 1D-axis and one-modifier composites, and keeps the frame it was last pressed in.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// An action keeps its bindings in order, with each composite followed by its part bindings.
    /// When enabled, it reads every bound control or composite and returns the value with the
    /// largest magnitude. Presses are tracked by frame: UpdateFrameState marks the frame in which
    /// IsPressed turns true, and WasPressedThisFrame compares that mark with the current frame
    /// index.
    /// </summary>
    public enum InputActionType
    {
        Value,
        Button,
        PassThrough,
    }

    public sealed class InputAction
    {
        internal readonly List<InputBinding> Bindings = new List<InputBinding>();

        private bool _wasPressed;
        private int _pressedFrame = -1;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.name = name;
            this.type = type;
            id = Guid.NewGuid();
            if (binding != null)
            {
                AddBinding(binding);
            }
        }

        public string name { get; }
        /// <summary>
        /// The type is stored but never changes how values are read here, whereas the Input System
        /// handles Button, Value and PassThrough actions differently.
        /// </summary>
        public InputActionType type { get; }
        public Guid id { get; internal set; }
        public InputActionMap actionMap { get; internal set; }
        public IReadOnlyList<InputBinding> bindings => Bindings;
        public bool enabled { get; private set; }

        public void Enable()
        {
            if (enabled)
            {
                return;
            }
            InputSystem.EnsureInitialized();
            enabled = true;
            _wasPressed = IsPressed();
            InputSystem.EnabledActions.Add(this);
        }

        public void Disable()
        {
            if (!enabled)
            {
                return;
            }
            enabled = false;
            _wasPressed = false;
            InputSystem.EnabledActions.Remove(this);
        }

        /// <summary>The value of the actuated bound control (or composite) with the largest magnitude; default when none.</summary>
        public TValue ReadValue<TValue>() where TValue : struct
        {
            object value = ReadValueAsObject();
            if (value == null)
            {
                return default;
            }
            if (value is TValue typed)
            {
                return typed;
            }
            throw new InvalidOperationException(
                $"Cannot read value of type '{typeof(TValue).Name}' from action '{name}' (its control gives '{value.GetType().Name}')");
        }

        public object ReadValueAsObject()
        {
            if (!enabled)
            {
                return null;
            }
            object best = null;
            float bestMagnitude = 0f;
            for (int i = 0; i < Bindings.Count; i++)
            {
                InputBinding binding = Bindings[i];
                if (binding.isComposite)
                {
                    int end = i + 1;
                    while (end < Bindings.Count && Bindings[end].isPartOfComposite)
                    {
                        end++;
                    }
                    Consider(ReadComposite(binding.effectivePath, i + 1, end), ref best, ref bestMagnitude);
                    i = end - 1;
                }
                else if (!binding.isPartOfComposite)
                {
                    foreach (InputControl control in InputSystem.FindControls(binding.effectivePath))
                    {
                        Consider(control.ReadValueAsObject(), ref best, ref bestMagnitude);
                    }
                }
            }
            return best;
        }

        public bool IsPressed() => Magnitude(ReadValueAsObject()) >= Controls.ButtonControl.DefaultPressPoint;

        public bool WasPressedThisFrame() => _pressedFrame == InputSystem.FrameIndex;

        /// <summary>
        /// Interactions and processors are dropped and nothing is returned, unlike the Input
        /// System, whose AddBinding keeps them and returns a binding syntax for further setup.
        /// </summary>
        public void AddBinding(string path, string interactions = null, string processors = null, string groups = null)
        {
            AddBinding(new InputBinding(path, name, groups));
        }

        public void AddBinding(InputBinding binding)
        {
            binding.action ??= name;
            if (binding.id == Guid.Empty)
            {
                binding.id = StableId($"{actionMap?.name}/{name}/{Bindings.Count}");
            }
            Bindings.Add(binding);
        }

        public override string ToString() => actionMap != null ? $"{actionMap.name}/{name}" : name;

        internal void UpdateFrameState()
        {
            bool pressed = IsPressed();
            if (pressed && !_wasPressed)
            {
                _pressedFrame = InputSystem.FrameIndex;
            }
            _wasPressed = pressed;
        }

        internal static Guid StableId(string key) => new Guid(MD5.HashData(Encoding.UTF8.GetBytes(key)));

        private object ReadComposite(string compositePath, int firstPart, int endPart)
        {
            float Part(string partName)
            {
                float result = 0f;
                for (int i = firstPart; i < endPart; i++)
                {
                    if (!string.Equals(Bindings[i].name, partName, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    foreach (InputControl control in InputSystem.FindControls(Bindings[i].effectivePath))
                    {
                        result = Math.Max(result, Magnitude(control.ReadValueAsObject()));
                    }
                }
                return result;
            }

            string kind = compositePath ?? string.Empty;
            int paren = kind.IndexOf('(');
            if (paren >= 0)
            {
                kind = kind.Substring(0, paren);
            }
            switch (kind.ToLowerInvariant())
            {
                case "2dvector":
                case "dpad":
                    var vector = new Vector2(Part("right") - Part("left"), Part("up") - Part("down"));
                    return vector.magnitude > 1f ? vector.normalized : vector;
                case "1daxis":
                case "axis":
                    return Part("positive") - Part("negative");
                case "buttonwithonemodifier":
                case "onemodifier":
                    return Part("modifier") >= Controls.ButtonControl.DefaultPressPoint ? Part("button") : 0f;
                default:
                    return null;
            }
        }

        private static void Consider(object value, ref object best, ref float bestMagnitude)
        {
            float magnitude = Magnitude(value);
            if (magnitude > bestMagnitude)
            {
                best = value;
                bestMagnitude = magnitude;
            }
        }

        private static float Magnitude(object value)
        {
            return value switch
            {
                float f => Math.Abs(f),
                Vector2 v => v.magnitude,
                _ => 0f,
            };
        }
    }
}
