// Stand-in for UnityEngine.Physics2D (Unity engine): raycasts, casts and overlap queries against the live
// colliders (boxes and circles in world space), gravity, and the fixed step that moves the bodies, sends
// the trigger and collision messages and keeps dynamic bodies out of the bodiless solid colliders.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        /// <summary>Whether raycasts, casts and Overlap* queries report trigger colliders.</summary>
        public static bool queriesHitTriggers { get; set; } = true;

        /// <summary>Whether a raycast or cast that starts inside a collider reports it (at distance 0).</summary>
        public static bool queriesStartInColliders { get; set; } = true;

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers)
        {
            var hits = Cast(origin, direction, distance, layerMask, Vector2.zero, 0f);
            return hits.Count > 0 ? hits[0] : default;
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, distance, layerMask, Vector2.zero, 0f).ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            var found = Overlap(point, Vector2.zero, 0f, layerMask);
            return found.Count > 0 ? found[0] : null;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return Overlap(point, Vector2.zero, radius, layerMask).ToArray();
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results,
            int layerMask = DefaultRaycastLayers)
        {
            return Fill(Overlap(point, Vector2.zero, radius, layerMask), results);
        }

        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle,
            int layerMask = DefaultRaycastLayers)
        {
            return Overlap(point, Abs(size) / 2f, 0f, layerMask).ToArray();
        }

        public static int OverlapBoxNonAlloc(Vector2 point, Vector2 size, float angle, Collider2D[] results,
            int layerMask = DefaultRaycastLayers)
        {
            return Fill(Overlap(point, Abs(size) / 2f, 0f, layerMask), results);
        }

        /// <summary>
        /// Fills <paramref name="results"/> with the colliders that overlap <paramref name="collider"/> and pass the
        /// filter; the collider itself and colliders on its own body are left out.
        /// </summary>
        public static int OverlapCollider(Collider2D collider, ContactFilter2D contactFilter, Collider2D[] results)
        {
            var found = new List<Collider2D>();
            if (collider == null || !collider.IsLive())
            {
                return 0;
            }

            var ownBody = collider.attachedRigidbody;
            foreach (var other in Collider2D.Live())
            {
                if (ReferenceEquals(other, collider)
                    || contactFilter.IsFilteringTrigger(other)
                    || contactFilter.IsFilteringLayerMask(other.gameObject)
                    || ownBody != null && ReferenceEquals(other.attachedRigidbody, ownBody))
                {
                    continue;
                }

                if (collider.Overlaps(other))
                {
                    found.Add(other);
                }
            }

            return Fill(found, results);
        }

        private static Vector2 Abs(Vector2 v) => new Vector2(Mathf.Abs(v.x), Mathf.Abs(v.y));

        private static bool Passes(Collider2D col, int layerMask)
        {
            return (layerMask & (1 << col.gameObject.layer)) != 0 && (queriesHitTriggers || !col.isTrigger);
        }

        private static int Fill(List<Collider2D> found, Collider2D[] results)
        {
            int count = Mathf.Min(found.Count, results.Length);
            for (int i = 0; i < count; i++)
            {
                results[i] = found[i];
            }

            return count;
        }

        /// <summary>Live colliders that overlap the rounded box (center, half, radius), in creation order.</summary>
        private static List<Collider2D> Overlap(Vector2 center, Vector2 half, float radius, int layerMask)
        {
            var found = new List<Collider2D>();
            foreach (var col in Collider2D.Live())
            {
                if (!Passes(col, layerMask))
                {
                    continue;
                }

                col.GetWorldShape(out Vector2 c, out Vector2 h, out float r);
                if (Shapes.Overlap(center, half, radius, c, h, r))
                {
                    found.Add(col);
                }
            }

            return found;
        }

        /// <summary>
        /// Sweeps a rounded box (a ray when both sizes are 0) from origin along direction, nearest hit first.
        /// Each collider is grown by the swept shape, so the sweep becomes a ray test.
        /// </summary>
        private static List<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float distance, int layerMask,
            Vector2 castHalf, float castRadius)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 dir = direction.sqrMagnitude > 0f ? direction.normalized : Vector2.zero;
            if (distance < 0f)
            {
                distance = Mathf.Infinity;
            }

            bool isRay = castHalf == Vector2.zero && castRadius <= 0f;
            foreach (var col in Collider2D.Live())
            {
                if (!Passes(col, layerMask))
                {
                    continue;
                }

                col.GetWorldShape(out Vector2 c, out Vector2 h, out float r);
                if (!Shapes.Ray(origin, dir, distance, c, h + castHalf, r + castRadius, out float t, out Vector2 normal)
                    || t <= 0f && !queriesStartInColliders)
                {
                    continue;
                }

                Vector2 centroid = origin + dir * t;
                hits.Add(new RaycastHit2D
                {
                    collider = col,
                    centroid = centroid,
                    point = isRay ? centroid : Shapes.ClosestPoint(c, h, r, centroid),
                    normal = normal,
                    distance = t,
                    fraction = float.IsInfinity(distance) || distance <= 0f ? 0f : t / distance,
                });
            }

            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        // ---- The fixed step: bodies, then contacts and their messages ----

        private static Dictionary<(Collider2D, Collider2D), bool> _contacts =
            new Dictionary<(Collider2D, Collider2D), bool>(PairComparer.Instance);

        /// <summary>Runs after each FixedUpdate pass (hooked into StandIn.Engine.PhysicsStep).</summary>
        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (var body in Rigidbody2D.Live())
            {
                body.Integrate(dt);
            }

            var cols = Collider2D.Live();
            int n = cols.Count;
            var bodies = new Rigidbody2D[n];
            var centers = new Vector2[n];
            var halves = new Vector2[n];
            var radii = new float[n];
            for (int i = 0; i < n; i++)
            {
                bodies[i] = cols[i].attachedRigidbody;
                cols[i].GetWorldShape(out centers[i], out halves[i], out radii[i]);
            }

            var current = new Dictionary<(Collider2D, Collider2D), bool>(PairComparer.Instance);
            var order = new List<(Collider2D, Collider2D)>();
            // A contact needs a body on one side: each collider with a body is tested against every other collider,
            // and each pair is kept once.
            for (int i = 0; i < n; i++)
            {
                Rigidbody2D bi = bodies[i];
                if (bi is null)
                {
                    continue;
                }

                for (int j = 0; j < n; j++)
                {
                    Rigidbody2D bj = bodies[j];
                    if (j == i || ReferenceEquals(bi, bj) || !(bj is null) && j < i)
                    {
                        continue;
                    }

                    bool trigger = cols[i].isTrigger || cols[j].isTrigger;
                    if (!trigger && !IsDynamic(bi) && !IsDynamic(bj))
                    {
                        continue;
                    }

                    if (Shapes.Overlap(centers[i], halves[i], radii[i], centers[j], halves[j], radii[j]))
                    {
                        var pair = i < j ? (cols[i], cols[j]) : (cols[j], cols[i]);
                        current[pair] = trigger;
                        order.Add(pair);
                    }
                }
            }

            var previous = _contacts;
            _contacts = current;

            foreach (var pair in previous)
            {
                if (!current.ContainsKey(pair.Key))
                {
                    Dispatch(pair.Key.Item1, pair.Key.Item2, pair.Value, "Exit2D");
                }
            }

            foreach (var pair in order)
            {
                Dispatch(pair.Item1, pair.Item2, current[pair], previous.ContainsKey(pair) ? "Stay2D" : "Enter2D");
            }

            Separate();
        }

        /// <summary>
        /// The one collision response: a dynamic body's solid collider that overlaps a solid collider of no body (the
        /// level's geometry) moves out of it the shorter way along x or y (the shapes taken as their bounding boxes);
        /// its speed into it stops, and friction takes that speed times the mixed friction off its speed along it. It
        /// runs after the messages, so that a collision's relative velocity is the one it hit with.
        /// </summary>
        private static void Separate()
        {
            var cols = Collider2D.Live();
            foreach (var col in cols)
            {
                var body = col.attachedRigidbody;
                if (col.isTrigger || !IsDynamic(body))
                {
                    continue;
                }

                foreach (var other in cols)
                {
                    if (other.isTrigger || other.attachedRigidbody != null || !col.Overlaps(other))
                    {
                        continue;
                    }

                    col.GetWorldShape(out Vector2 c1, out Vector2 h1, out float r1);
                    other.GetWorldShape(out Vector2 c2, out Vector2 h2, out float r2);
                    Vector2 d = c1 - c2;
                    float px = h1.x + h2.x + r1 + r2 - Mathf.Abs(d.x);
                    float py = h1.y + h2.y + r1 + r2 - Mathf.Abs(d.y);
                    if (px <= 0f || py <= 0f)
                    {
                        continue;
                    }

                    Vector2 normal = px < py ? new Vector2(Mathf.Sign(d.x), 0f) : new Vector2(0f, Mathf.Sign(d.y));
                    body.position += normal * Mathf.Min(px, py);
                    float into = Vector2.Dot(body.velocity, normal);
                    if (into < 0f)
                    {
                        Vector2 along = body.velocity - into * normal;
                        float slide = along.magnitude;
                        float friction = Mathf.Sqrt(col.friction * other.friction);
                        body.velocity = slide > 0f ? along * (Mathf.Max(0f, slide + into * friction) / slide) : Vector2.zero;
                    }
                }
            }
        }

        private static bool IsDynamic(Rigidbody2D body) => !(body is null) && body.bodyType == RigidbodyType2D.Dynamic;

        private static void Dispatch(Collider2D a, Collider2D b, bool trigger, string phase)
        {
            if (trigger)
            {
                Messages.Send(a, "OnTrigger" + phase, b);
                Messages.Send(b, "OnTrigger" + phase, a);
                return;
            }

            Vector2 va = Velocity(a);
            Vector2 vb = Velocity(b);
            Messages.Send(a, "OnCollision" + phase,
                new Collision2D { collider = b, otherCollider = a, relativeVelocity = vb - va });
            Messages.Send(b, "OnCollision" + phase,
                new Collision2D { collider = a, otherCollider = b, relativeVelocity = va - vb });
        }

        private static Vector2 Velocity(Collider2D col)
        {
            if (col == null)
            {
                return Vector2.zero;
            }

            var body = col.attachedRigidbody;
            return body != null ? body.velocity : Vector2.zero;
        }

        private sealed class PairComparer : IEqualityComparer<(Collider2D, Collider2D)>
        {
            public static readonly PairComparer Instance = new PairComparer();

            public bool Equals((Collider2D, Collider2D) x, (Collider2D, Collider2D) y)
            {
                return ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2);
            }

            public int GetHashCode((Collider2D, Collider2D) pair)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(pair.Item1) * 31
                    + System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(pair.Item2);
            }
        }
    }
}
