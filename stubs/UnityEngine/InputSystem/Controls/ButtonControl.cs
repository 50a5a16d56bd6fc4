// Stand-in for UnityEngine.InputSystem.Controls.ButtonControl (Input System package): an axis that counts as
// pressed from its press point, with the frame bookkeeping of presses.
namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : AxisControl
    {
        public const float DefaultPressPoint = 0.5f;

        internal int PressedFrame = -1;

        public float pressPoint { get; set; } = DefaultPressPoint;

        public bool isPressed => IsValueConsideredPressed(ReadValue());

        public bool wasPressedThisFrame => PressedFrame == InputSystem.FrameIndex;

        public bool IsValueConsideredPressed(float value) => value >= pressPoint;
    }

    public class KeyControl : ButtonControl
    {
    }
}
