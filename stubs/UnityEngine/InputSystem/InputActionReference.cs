// Stand-in for UnityEngine.InputSystem.InputActionReference (Input System package): an asset that points at
// one action.
namespace UnityEngine.InputSystem
{
    public class InputActionReference : ScriptableObject
    {
        private InputAction _action;

        public InputAction action => _action;

        public void Set(InputAction action)
        {
            // Any action is stored here, while Unity's Set throws for an action that belongs to no
            // action map of an asset.
            _action = action;
            name = action == null ? string.Empty : action.ToString();
        }

        public static InputActionReference Create(InputAction action)
        {
            var reference = CreateInstance<InputActionReference>();
            reference.Set(action);
            return reference;
        }

        public override string ToString() => _action == null ? "(none)" : _action.ToString();
    }
}
