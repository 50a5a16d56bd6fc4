// Stand-in for UnityEngine.RaycastHit2D (Unity engine): what a raycast or cast hit; false when it hit nothing.
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }

        public Vector2 point { get; set; }

        public Vector2 normal { get; set; }

        /// <summary>Centre of the cast shape where it touched (the point itself for a ray).</summary>
        public Vector2 centroid { get; set; }

        public float distance { get; set; }

        /// <summary>Distance as a fraction of the query's length.</summary>
        public float fraction { get; set; }

        public Transform transform => collider != null ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }
}
