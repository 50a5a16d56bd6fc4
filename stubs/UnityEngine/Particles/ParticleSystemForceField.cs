// Stand-in for UnityEngine.ParticleSystemForceField (Unity engine): keeps its gravity; moves no particle.
namespace UnityEngine
{
    public class ParticleSystemForceField : Behaviour
    {
        public ParticleSystem.MinMaxCurve gravity { get; set; }
    }
}
