// Stand-in for UnityEngine.PhysicsMaterial2D (Unity engine): a friction value, held only.
namespace UnityEngine
{
    public class PhysicsMaterial2D : Object
    {
        public float friction { get; set; } = 0.4f;
    }
}
