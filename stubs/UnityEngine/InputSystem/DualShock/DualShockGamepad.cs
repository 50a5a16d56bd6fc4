// Stand-in for UnityEngine.InputSystem.DualShock.DualShockGamepad (Input System package): a PlayStation pad,
// a gamepad with Sony's button names.
using UnityEngine.InputSystem.Layouts;

namespace UnityEngine.InputSystem.DualShock
{
    /// <summary>
    /// A gamepad whose face, start and select buttons carry PlayStation names instead of the
    /// generic ones.
    /// </summary>
    public class DualShockGamepad : Gamepad
    {
        public DualShockGamepad()
        {
            displayName = "DualShock4GamepadHID";
            name = "DualShock4GamepadHID";
            description = new InputDeviceDescription { manufacturer = "Sony Interactive Entertainment", product = "Wireless Controller" };
            buttonSouth.displayName = "Cross";
            buttonEast.displayName = "Circle";
            buttonWest.displayName = "Square";
            buttonNorth.displayName = "Triangle";
            startButton.displayName = "Options";
            selectButton.displayName = "Share";
        }
    }
}
