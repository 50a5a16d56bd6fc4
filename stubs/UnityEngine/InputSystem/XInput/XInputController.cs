// Stand-in for UnityEngine.InputSystem.XInput.XInputController (Input System package): an Xbox pad.
using UnityEngine.InputSystem.Layouts;

namespace UnityEngine.InputSystem.XInput
{
    public class XInputController : Gamepad
    {
        public XInputController()
        {
            name = "XInputControllerWindows";
            displayName = "Xbox Controller";
            description = new InputDeviceDescription { interfaceName = "XInput", product = "Xbox Controller" };
        }
    }
}
