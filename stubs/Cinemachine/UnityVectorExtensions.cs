// Stand-in for Cinemachine.Utility (Cinemachine package). The game imports the namespace but calls none of its
// extension methods, so the class is empty; it only makes the namespace exist.
namespace Cinemachine.Utility
{
    public static class UnityVectorExtensions
    {
    }
}
