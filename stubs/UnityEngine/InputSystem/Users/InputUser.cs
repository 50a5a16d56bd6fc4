// Stand-in for UnityEngine.InputSystem.Users.InputUser (Input System package). src only imports the namespace;
// a user is an id and nothing more here.
namespace UnityEngine.InputSystem.Users
{
    public struct InputUser
    {
        public uint id { get; }
    }
}
