// Stand-in for UnityEngine.Rigidbody2D (Unity engine): velocity, gravity and forces integrated each fixed step,
// moving the transform. No solver: bodies pass through each other.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        private static readonly List<Rigidbody2D> _all = new List<Rigidbody2D>();

        private Vector2 _force;
        private float _torque;
        private Vector2? _moveTarget;

        public RigidbodyType2D bodyType { get; set; } = RigidbodyType2D.Dynamic;

        public bool simulated { get; set; } = true;

        public Vector2 velocity { get; set; }

        /// <summary>Degrees per second.</summary>
        public float angularVelocity { get; set; }

        public float gravityScale { get; set; } = 1f;

        public float mass { get; set; } = 1f;

        public float drag { get; set; }

        public PhysicsMaterial2D sharedMaterial { get; set; }

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        /// <summary>Rotation about z, in degrees.</summary>
        public float rotation
        {
            get => transform.eulerAngles.z;
            set => transform.rotation = Quaternion.Euler(0f, 0f, value);
        }

        public Rigidbody2D()
        {
            _all.Add(this);
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }

            if (mode == ForceMode2D.Impulse)
            {
                velocity += force / Mathf.Max(mass, 0.0001f);
            }
            else
            {
                _force += force;
            }
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }

            if (mode == ForceMode2D.Impulse)
            {
                angularVelocity += torque / Inertia() * Mathf.Rad2Deg;
            }
            else
            {
                _torque += torque;
            }
        }

        /// <summary>Moves the body to the point at the next physics step.</summary>
        public void MovePosition(Vector2 position)
        {
            _moveTarget = position;
        }

        /// <summary>A box's or a circle's moment of inertia from the body's first collider; the mass alone without one.</summary>
        private float Inertia()
        {
            float m = Mathf.Max(mass, 0.0001f);
            var col = GetComponent<Collider2D>();
            if (col == null)
            {
                return m;
            }

            col.GetWorldShape(out _, out Vector2 half, out float radius);
            Vector2 size = 2f * (half + new Vector2(radius, radius));
            // Unity's Rigidbody2D derives inertia from all attached colliders about the centre of
            // mass; here only this one collider's shape counts, and a zero half-size takes the
            // circle formula. For example, a circle of radius 0.5 and mass 2 gives 2·0.25/2 =
            // 0.25, and a 2 by 1 box of mass 1 gives (4+1)/12 ≈ 0.42.
            float inertia = half == Vector2.zero
                ? m * radius * radius / 2f
                : m * (size.x * size.x + size.y * size.y) / 12f;
            return Mathf.Max(inertia, 0.0001f);
        }

        /// <summary>Live bodies in creation order; forgets destroyed ones.</summary>
        internal static List<Rigidbody2D> Live()
        {
            _all.RemoveAll(b => b == null);
            var live = new List<Rigidbody2D>(_all.Count);
            foreach (var body in _all)
            {
                if (body.simulated && body.gameObject != null && body.gameObject.activeInHierarchy)
                {
                    live.Add(body);
                }
            }

            return live;
        }

        /// <summary>One fixed step: gravity, forces and drag change the velocity, the velocity moves the transform.</summary>
        internal void Integrate(float dt)
        {
            if (bodyType == RigidbodyType2D.Static)
            {
                _force = Vector2.zero;
                _torque = 0f;
                _moveTarget = null;
                return;
            }

            if (bodyType == RigidbodyType2D.Dynamic)
            {
                float m = Mathf.Max(mass, 0.0001f);
                velocity += (Physics2D.gravity * gravityScale + _force / m) * dt;
                velocity *= 1f / (1f + drag * dt);
                if (_torque != 0f)
                {
                    angularVelocity += _torque / Inertia() * Mathf.Rad2Deg * dt;
                }
            }

            _force = Vector2.zero;
            _torque = 0f;

            if (_moveTarget.HasValue)
            {
                position = _moveTarget.Value;
                _moveTarget = null;
            }
            else if (velocity != Vector2.zero)
            {
                position += velocity * dt;
            }

            // Angular velocity is never damped in this stub, while Unity slows it by angularDrag
            // (0.05 by default), so a spun body here keeps turning forever.
            if (angularVelocity != 0f)
            {
                rotation += angularVelocity * dt;
            }
        }
    }
}
