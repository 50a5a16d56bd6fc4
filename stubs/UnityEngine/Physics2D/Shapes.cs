// Part of the Physics2D stand-in: geometry of rounded boxes (a box of half extents grown by a radius), which
// cover boxes (radius 0), circles (half 0), points and the Minkowski sums that casts sweep.
namespace UnityEngine
{
    internal static class Shapes
    {
        /// <summary>Whether two rounded boxes overlap or touch.</summary>
        public static bool Overlap(Vector2 c1, Vector2 h1, float r1, Vector2 c2, Vector2 h2, float r2)
        {
            float gx = Mathf.Max(Mathf.Abs(c1.x - c2.x) - h1.x - h2.x, 0f);
            float gy = Mathf.Max(Mathf.Abs(c1.y - c2.y) - h1.y - h2.y, 0f);
            float r = r1 + r2;
            return gx * gx + gy * gy <= r * r;
        }

        public static Vector2 ClosestPoint(Vector2 center, Vector2 half, float radius, Vector2 p)
        {
            var inner = new Vector2(
                Mathf.Clamp(p.x, center.x - half.x, center.x + half.x),
                Mathf.Clamp(p.y, center.y - half.y, center.y + half.y));
            Vector2 d = p - inner;
            float m = d.magnitude;
            if (m <= radius)
            {
                return p;
            }

            return inner + d / m * radius;
        }

        /// <summary>
        /// Casts a ray (unit <paramref name="dir"/>) against a rounded box; a ray that starts inside hits at
        /// distance 0 with the normal facing back along the ray.
        /// </summary>
        public static bool Ray(Vector2 origin, Vector2 dir, float maxDistance, Vector2 center, Vector2 half, float radius,
            out float distance, out Vector2 normal)
        {
            distance = 0f;
            normal = -dir;
            if (Overlap(origin, Vector2.zero, 0f, center, half, radius))
            {
                return true;
            }

            // Slab test against the box grown by the radius.
            Vector2 outer = half + new Vector2(radius, radius);
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            Vector2 n = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? origin.x : origin.y;
                float d = axis == 0 ? dir.x : dir.y;
                float c = axis == 0 ? center.x : center.y;
                float h = axis == 0 ? outer.x : outer.y;
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (Mathf.Abs(o - c) > h)
                    {
                        return false;
                    }

                    continue;
                }

                float t1 = (c - h - o) / d;
                float t2 = (c + h - o) / d;
                float near = Mathf.Min(t1, t2);
                float far = Mathf.Max(t1, t2);
                if (near > tMin)
                {
                    tMin = near;
                    n = axis == 0 ? new Vector2(-Mathf.Sign(d), 0f) : new Vector2(0f, -Mathf.Sign(d));
                }

                tMax = Mathf.Min(tMax, far);
            }

            if (tMin < 0f || tMin > tMax || tMin > maxDistance)
            {
                return false;
            }

            if (radius > 0f)
            {
                // In a corner region the surface is the quarter circle around the box's corner.
                Vector2 p = origin + dir * tMin;
                float dx = Mathf.Abs(p.x - center.x) - half.x;
                float dy = Mathf.Abs(p.y - center.y) - half.y;
                if (dx > 0f && dy > 0f)
                {
                    var corner = new Vector2(
                        center.x + Mathf.Sign(p.x - center.x) * half.x,
                        center.y + Mathf.Sign(p.y - center.y) * half.y);
                    if (!Circle(origin, dir, corner, radius, out tMin) || tMin > maxDistance)
                    {
                        return false;
                    }

                    n = (origin + dir * tMin - corner).normalized;
                }
            }

            distance = tMin;
            normal = n;
            return true;
        }

        private static bool Circle(Vector2 origin, Vector2 dir, Vector2 center, float radius, out float t)
        {
            Vector2 f = origin - center;
            float b = Vector2.Dot(f, dir);
            float c = Vector2.Dot(f, f) - radius * radius;
            float disc = b * b - c;
            t = 0f;
            if (disc < 0f)
            {
                return false;
            }

            t = -b - Mathf.Sqrt(disc);
            return t >= 0f;
        }
    }
}
