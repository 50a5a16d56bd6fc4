// Stand-in for UnityEngine.InputSystem.Controls.Vector2Control, StickControl and DpadControl (Input System
// package): two-axis controls. A stick holds x and y and derives up/down/left/right from them; a d-pad holds
// its four buttons and derives x and y.
using System;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem.Controls
{
    /// <summary>
    /// Two-axis controls read through their x and y axes. A stick stores both axes and derives each
    /// direction button from the positive part of one signed axis. A d-pad stores four buttons,
    /// reports x as right minus left and y as up minus down, and writes a value back as a press on
    /// one side only.
    /// </summary>
    public class Vector2Control : InputControl<Vector2>
    {
        public AxisControl x { get; protected set; }
        public AxisControl y { get; protected set; }

        internal Vector2 Evaluate(Func<AxisControl, float> readLeaf) => new Vector2(x.Evaluate(readLeaf), y.Evaluate(readLeaf));

        public override Vector2 ReadValue() => Evaluate(c => c.State);

        public override Vector2 ReadValueFromEvent(InputEventPtr inputEvent) => Evaluate(inputEvent.ReadLeaf);

        internal override float MagnitudeFrom(InputEventPtr eventPtr) => ReadValueFromEvent(eventPtr).magnitude;
    }

    public class StickControl : Vector2Control
    {
        public ButtonControl up { get; }
        public ButtonControl down { get; }
        public ButtonControl left { get; }
        public ButtonControl right { get; }

        public StickControl()
        {
            x = AddChild(new AxisControl { name = "x", displayName = "X" });
            y = AddChild(new AxisControl { name = "y", displayName = "Y" });
            up = AddChild(Direction("up", "Up", y, 1f));
            down = AddChild(Direction("down", "Down", y, -1f));
            left = AddChild(Direction("left", "Left", x, -1f));
            right = AddChild(Direction("right", "Right", x, 1f));
        }

        private static ButtonControl Direction(string controlName, string display, AxisControl axis, float sign)
        {
            return new ButtonControl
            {
                name = controlName,
                displayName = display,
                synthetic = true,
                Derive = read => Math.Max(0f, axis.Evaluate(read) * sign),
                WriteBack = (v, write) => write(axis, v * sign),
            };
        }
    }

    public class DpadControl : Vector2Control
    {
        public ButtonControl up { get; }
        public ButtonControl down { get; }
        public ButtonControl left { get; }
        public ButtonControl right { get; }

        public DpadControl()
        {
            up = AddChild(new ButtonControl { name = "up", displayName = "Up" });
            down = AddChild(new ButtonControl { name = "down", displayName = "Down" });
            left = AddChild(new ButtonControl { name = "left", displayName = "Left" });
            right = AddChild(new ButtonControl { name = "right", displayName = "Right" });
            x = AddChild(new AxisControl
            {
                name = "x",
                displayName = "X",
                synthetic = true,
                Derive = read => right.Evaluate(read) - left.Evaluate(read),
                WriteBack = (v, write) =>
                {
                    write(right, v > 0f ? 1f : 0f);
                    write(left, v < 0f ? 1f : 0f);
                },
            });
            y = AddChild(new AxisControl
            {
                name = "y",
                displayName = "Y",
                synthetic = true,
                Derive = read => up.Evaluate(read) - down.Evaluate(read),
                WriteBack = (v, write) =>
                {
                    write(up, v > 0f ? 1f : 0f);
                    write(down, v < 0f ? 1f : 0f);
                },
            });
        }
    }
}
