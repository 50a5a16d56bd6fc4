// Stand-in for UnityEngine.ParticleSystemForceField (Unity engine): keeps its shape and forces; moves no particle.
namespace UnityEngine
{
    public class ParticleSystemForceField : Behaviour
    {
        public ParticleSystemForceFieldShape shape { get; set; } = ParticleSystemForceFieldShape.Sphere;

        public float startRange { get; set; }

        public float endRange { get; set; } = 1f;

        public float length { get; set; }

        public ParticleSystem.MinMaxCurve directionX { get; set; }

        public ParticleSystem.MinMaxCurve directionY { get; set; }

        public ParticleSystem.MinMaxCurve directionZ { get; set; }

        public ParticleSystem.MinMaxCurve gravity { get; set; }

        public float gravityFocus { get; set; }

        public ParticleSystem.MinMaxCurve rotationSpeed { get; set; }

        public ParticleSystem.MinMaxCurve drag { get; set; }
    }
}
