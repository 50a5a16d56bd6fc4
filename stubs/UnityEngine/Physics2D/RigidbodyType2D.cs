// Stand-in for UnityEngine.RigidbodyType2D and UnityEngine.ForceMode2D (Unity engine).
namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2,
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1,
    }
}
