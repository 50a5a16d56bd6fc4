// Stand-in for UnityEngine.ParticleSystem.Particle and .EmitParams (Unity engine): one particle's values, and the
// values a caller gives to Emit in place of the main module's start values.
namespace UnityEngine
{
    public partial class ParticleSystem
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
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

            public Vector3 position { get => _position ?? Vector3.zero; set => _position = value; }
            public bool applyShapeToPosition { get; set; }

            /// <summary>The particle the system would emit, with what was set here put in its place.</summary>
            internal Particle Apply(Particle particle)
            {
                if (_position.HasValue)
                {
                    particle.position = applyShapeToPosition ? particle.position + _position.Value : _position.Value;
                }
                return particle;
            }
        }
    }
}
