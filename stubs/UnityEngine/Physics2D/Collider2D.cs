// Stand-in for UnityEngine.Collider2D, BoxCollider2D and CircleCollider2D (Unity engine): shapes in world space
// (an axis-aligned box with rounded corners, or a circle) that the Physics2D queries and messages test.
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        private static readonly List<Collider2D> _all = new List<Collider2D>();

        public bool isTrigger { get; set; }

        public Vector2 offset { get; set; }

        public PhysicsMaterial2D sharedMaterial { get; set; }

        /// <summary>The Rigidbody2D on this object or the nearest parent, if any.</summary>
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        /// <summary>The collider's material friction, else its body's, else the default 0.4.</summary>
        public float friction
        {
            get
            {
                if (sharedMaterial != null)
                {
                    return sharedMaterial.friction;
                }

                var body = attachedRigidbody;
                return body != null && body.sharedMaterial != null ? body.sharedMaterial.friction : 0.4f;
            }
        }

        public Bounds bounds
        {
            get
            {
                GetWorldShape(out Vector2 center, out Vector2 half, out float radius);
                Vector2 size = 2f * (half + new Vector2(radius, radius));
                return new Bounds(new Vector3(center.x, center.y, transform.position.z), new Vector3(size.x, size.y, 0f));
            }
        }

        protected Collider2D()
        {
            _all.Add(this);
        }

        /// <summary>
        /// The shape in world space: every point within <paramref name="radius"/> of the box of half extents
        /// <paramref name="half"/> around <paramref name="center"/>.
        /// </summary>
        internal abstract void GetWorldShape(out Vector2 center, out Vector2 half, out float radius);

        /// <summary>Fills <paramref name="results"/> with the colliders this one overlaps that pass the filter.</summary>
        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            return Physics2D.OverlapCollider(this, contactFilter, results);
        }

        internal bool Overlaps(Collider2D other)
        {
            GetWorldShape(out Vector2 c1, out Vector2 h1, out float r1);
            other.GetWorldShape(out Vector2 c2, out Vector2 h2, out float r2);
            return Shapes.Overlap(c1, h1, r1, c2, h2, r2);
        }

        /// <summary>Whether the collider takes part in physics now: alive, enabled, active and simulated.</summary>
        internal bool IsLive()
        {
            if (this == null || gameObject == null || !enabled || !gameObject.activeInHierarchy)
            {
                return false;
            }

            var body = attachedRigidbody;
            return body == null || body.simulated;
        }

        /// <summary>Live colliders in creation order; forgets destroyed ones.</summary>
        internal static List<Collider2D> Live()
        {
            _all.RemoveAll(c => c == null);
            var live = new List<Collider2D>(_all.Count);
            foreach (var col in _all)
            {
                if (col.IsLive())
                {
                    live.Add(col);
                }
            }

            return live;
        }

        /// <summary>The world position of the local offset and the transform's rotation about z.</summary>
        protected Vector2 WorldCenter() => transform.TransformPoint(new Vector3(offset.x, offset.y, 0f));

        protected static Vector2 RotatedHalf(Vector2 half, float degrees)
        {
            float rad = degrees * Mathf.Deg2Rad;
            float c = Mathf.Abs(Mathf.Cos(rad));
            float s = Mathf.Abs(Mathf.Sin(rad));
            return new Vector2(c * half.x + s * half.y, s * half.x + c * half.y);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        public float edgeRadius { get; set; }

        internal override void GetWorldShape(out Vector2 center, out Vector2 half, out float radius)
        {
            Vector3 scale = transform.lossyScale;
            center = WorldCenter();
            half = RotatedHalf(new Vector2(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y)) / 2f,
                transform.eulerAngles.z);
            radius = edgeRadius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override void GetWorldShape(out Vector2 center, out Vector2 half, out float radius)
        {
            Vector3 scale = transform.lossyScale;
            center = WorldCenter();
            half = Vector2.zero;
            radius = this.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
        }
    }
}
