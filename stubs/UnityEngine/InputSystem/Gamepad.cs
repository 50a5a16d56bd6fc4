// Stand-in for UnityEngine.InputSystem.Gamepad (Input System package): a gamepad with the face, shoulder and
// stick buttons, triggers, d-pad and two sticks; the last one added or used is current.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Builds a gamepad from named buttons, a d-pad and two sticks, and keeps one static current
    /// pad that changes only when MakeCurrent is called on an instance; reading current first makes
    /// sure the input system is initialized.
    /// </summary>
    public class Gamepad : InputDevice
    {
        public Gamepad()
        {
            buttonSouth = Button("buttonSouth", "A");
            buttonEast = Button("buttonEast", "B");
            buttonWest = Button("buttonWest", "X");
            buttonNorth = Button("buttonNorth", "Y");
            leftShoulder = Button("leftShoulder", "Left Shoulder");
            rightShoulder = Button("rightShoulder", "Right Shoulder");
            leftTrigger = Button("leftTrigger", "Left Trigger");
            rightTrigger = Button("rightTrigger", "Right Trigger");
            startButton = Button("start", "Start");
            selectButton = Button("select", "Select");
            leftStickButton = Button("leftStickPress", "Left Stick Press");
            rightStickButton = Button("rightStickPress", "Right Stick Press");
            dpad = Add(new DpadControl(), "dpad", "D-Pad");
            leftStick = Add(new StickControl(), "leftStick", "Left Stick");
            rightStick = Add(new StickControl(), "rightStick", "Right Stick");
        }

        private static Gamepad _current;

        public static Gamepad current
        {
            get
            {
                InputSystem.EnsureInitialized();
                return _current;
            }
        }

        public ButtonControl buttonSouth { get; }
        public ButtonControl buttonEast { get; }
        public ButtonControl buttonWest { get; }
        public ButtonControl buttonNorth { get; }
        public ButtonControl leftShoulder { get; }
        public ButtonControl rightShoulder { get; }
        public ButtonControl leftTrigger { get; }
        public ButtonControl rightTrigger { get; }
        public ButtonControl startButton { get; }
        public ButtonControl selectButton { get; }
        public ButtonControl leftStickButton { get; }
        public ButtonControl rightStickButton { get; }
        public DpadControl dpad { get; }
        public StickControl leftStick { get; }
        public StickControl rightStick { get; }

        public override void MakeCurrent()
        {
            _current = this;
        }
    }
}
