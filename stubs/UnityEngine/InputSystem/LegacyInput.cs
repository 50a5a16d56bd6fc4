// Stand-in for UnityEngine.Input (Unity engine's legacy input manager), kept beside the Input System stand-in
// whose devices it reads: only the default "Horizontal" and "Vertical" axes (arrows, WASD, left stick), without
// smoothing.
using System;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static class Input
    {
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);

        public static float GetAxisRaw(string axisName)
        {
            Keyboard keyboard = Keyboard.current;
            Gamepad gamepad = Gamepad.current;
            float keys;
            float stick;
            switch (axisName)
            {
                case "Horizontal":
                    keys = keyboard == null ? 0f : Key(keyboard.rightArrowKey.isPressed || keyboard.dKey.isPressed)
                        - Key(keyboard.leftArrowKey.isPressed || keyboard.aKey.isPressed);
                    stick = gamepad?.leftStick.x.ReadValue() ?? 0f;
                    break;
                case "Vertical":
                    keys = keyboard == null ? 0f : Key(keyboard.upArrowKey.isPressed || keyboard.wKey.isPressed)
                        - Key(keyboard.downArrowKey.isPressed || keyboard.sKey.isPressed);
                    stick = gamepad?.leftStick.y.ReadValue() ?? 0f;
                    break;
                default:
                    throw new ArgumentException($"Input Axis {axisName} is not setup.");
            }
            return Math.Abs(stick) > Math.Abs(keys) ? stick : keys;
        }

        private static float Key(bool pressed) => pressed ? 1f : 0f;
    }
}
