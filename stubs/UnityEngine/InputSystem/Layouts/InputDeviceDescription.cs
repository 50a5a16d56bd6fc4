// Stand-in for UnityEngine.InputSystem.Layouts.InputDeviceDescription (Input System package): what a device
// reports about itself.
namespace UnityEngine.InputSystem.Layouts
{
    public struct InputDeviceDescription
    {
        private string _manufacturer;
        private string _product;
        private string _interfaceName;

        public string manufacturer { get => _manufacturer ?? string.Empty; set => _manufacturer = value; }
        public string product { get => _product ?? string.Empty; set => _product = value; }
        public string interfaceName { get => _interfaceName ?? string.Empty; set => _interfaceName = value; }
    }
}
