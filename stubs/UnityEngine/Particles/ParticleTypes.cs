// Stand-in for UnityEngine.ParticleSystem.Particle and .EmitParams (Unity engine): one particle's values, and the
// values a caller gives to Emit in place of the main module's start values.
namespace UnityEngine
{
    public partial class ParticleSystem
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startLifetime { get; set; }
            public float remainingLifetime { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
            public float rotation { get; set; }
            public uint randomSeed { get; set; }
        }

        public struct EmitParams
        {
            private Vector3? _position;
            private Vector3? _velocity;
            private float? _startLifetime;
            private float? _startSize;
            private Color32? _startColor;
            private float? _rotation;

            public Vector3 position { get => _position ?? Vector3.zero; set => _position = value; }
            public Vector3 velocity { get => _velocity ?? Vector3.zero; set => _velocity = value; }
            public float startLifetime { get => _startLifetime ?? 0f; set => _startLifetime = value; }
            public float startSize { get => _startSize ?? 0f; set => _startSize = value; }
            public Color32 startColor { get => _startColor ?? new Color32(255, 255, 255, 255); set => _startColor = value; }
            public float rotation { get => _rotation ?? 0f; set => _rotation = value; }
            public bool applyShapeToPosition { get; set; }

            public void ResetPosition() => _position = null;
            public void ResetVelocity() => _velocity = null;
            public void ResetStartLifetime() => _startLifetime = null;
            public void ResetStartSize() => _startSize = null;
            public void ResetStartColor() => _startColor = null;
            public void ResetRotation() => _rotation = null;

            /// <summary>The particle the system would emit, with what was set here put in its place.</summary>
            internal Particle Apply(Particle particle)
            {
                if (_position.HasValue)
                {
                    particle.position = applyShapeToPosition ? particle.position + _position.Value : _position.Value;
                }
                if (_velocity.HasValue)
                {
                    particle.velocity = _velocity.Value;
                }
                if (_startLifetime.HasValue)
                {
                    particle.startLifetime = _startLifetime.Value;
                    particle.remainingLifetime = _startLifetime.Value;
                }
                if (_startSize.HasValue)
                {
                    particle.startSize = _startSize.Value;
                }
                if (_startColor.HasValue)
                {
                    particle.startColor = _startColor.Value;
                }
                if (_rotation.HasValue)
                {
                    particle.rotation = _rotation.Value;
                }
                return particle;
            }
        }
    }
}
