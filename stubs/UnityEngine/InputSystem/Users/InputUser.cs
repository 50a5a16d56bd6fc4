// Stand-in for UnityEngine.InputSystem.Users.InputUser (Input System package). src only imports the namespace;
// the type is here so that the namespace exists.
namespace UnityEngine.InputSystem.Users
{
    public struct InputUser
    {
    }
}
