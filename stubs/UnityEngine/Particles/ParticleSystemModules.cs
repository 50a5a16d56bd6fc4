// Stand-in for the modules of UnityEngine.ParticleSystem (Unity engine): structs whose properties read and write
// values kept on their system; only the main module's start values and duration change what the system does.
namespace UnityEngine
{
    public partial class ParticleSystem
    {
        private readonly ModuleValues _main = new ModuleValues();
        private readonly ModuleValues _emission = new ModuleValues();
        private readonly ModuleValues _shape = new ModuleValues();
        private readonly ModuleValues _velocityOverLifetime = new ModuleValues();
        private readonly ModuleValues _noise = new ModuleValues();
        private readonly ModuleValues _trails = new ModuleValues();
        private readonly ModuleValues _colorOverLifetime = new ModuleValues();
        private readonly ModuleValues _sizeOverLifetime = new ModuleValues();
        private readonly ModuleValues _externalForces = new ModuleValues();

        public MainModule main => new MainModule(_main);

        public EmissionModule emission => new EmissionModule(_emission);

        public ShapeModule shape => new ShapeModule(_shape);

        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(_velocityOverLifetime);

        public NoiseModule noise => new NoiseModule(_noise);

        public TrailModule trails => new TrailModule(_trails);

        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(_colorOverLifetime);

        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule(_sizeOverLifetime);

        public ExternalForcesModule externalForces => new ExternalForcesModule(_externalForces);

        public struct MainModule
        {
            private readonly ModuleValues _v;

            internal MainModule(ModuleValues values) => _v = values;

            public float duration { get => _v.Get(5f); set => _v.Set(value); }
            public bool loop { get => _v.Get(true); set => _v.Set(value); }
            public bool prewarm { get => _v.Get(false); set => _v.Set(value); }
            public bool playOnAwake { get => _v.Get(true); set => _v.Set(value); }
            public int maxParticles { get => _v.Get(1000); set => _v.Set(value); }
            public MinMaxCurve startDelay { get => _v.Get(new MinMaxCurve(0f)); set => _v.Set(value); }
            public float startDelayMultiplier { get => startDelay.Multiplier; set => startDelay = startDelay.WithMultiplier(value); }
            public MinMaxCurve startLifetime { get => _v.Get(new MinMaxCurve(5f)); set => _v.Set(value); }
            public float startLifetimeMultiplier { get => startLifetime.Multiplier; set => startLifetime = startLifetime.WithMultiplier(value); }
            public MinMaxCurve startSpeed { get => _v.Get(new MinMaxCurve(5f)); set => _v.Set(value); }
            public float startSpeedMultiplier { get => startSpeed.Multiplier; set => startSpeed = startSpeed.WithMultiplier(value); }
            public MinMaxCurve startSize { get => _v.Get(new MinMaxCurve(1f)); set => _v.Set(value); }
            public float startSizeMultiplier { get => startSize.Multiplier; set => startSize = startSize.WithMultiplier(value); }
            public MinMaxCurve startRotation { get => _v.Get(new MinMaxCurve(0f)); set => _v.Set(value); }
            public float startRotationMultiplier { get => startRotation.Multiplier; set => startRotation = startRotation.WithMultiplier(value); }
            public MinMaxGradient startColor { get => _v.Get(new MinMaxGradient(Color.white)); set => _v.Set(value); }
            public MinMaxCurve gravityModifier { get => _v.Get(new MinMaxCurve(0f)); set => _v.Set(value); }
            public float gravityModifierMultiplier { get => gravityModifier.Multiplier; set => gravityModifier = gravityModifier.WithMultiplier(value); }
            public ParticleSystemSimulationSpace simulationSpace { get => _v.Get(ParticleSystemSimulationSpace.Local); set => _v.Set(value); }
            public Transform customSimulationSpace { get => _v.Get<Transform>(null); set => _v.Set(value); }
            public float simulationSpeed { get => _v.Get(1f); set => _v.Set(value); }
            public bool useUnscaledTime { get => _v.Get(false); set => _v.Set(value); }
            public ParticleSystemScalingMode scalingMode { get => _v.Get(ParticleSystemScalingMode.Local); set => _v.Set(value); }
            public ParticleSystemStopAction stopAction { get => _v.Get(ParticleSystemStopAction.None); set => _v.Set(value); }
        }

        public struct EmissionModule
        {
            private readonly ModuleValues _v;

            internal EmissionModule(ModuleValues values) => _v = values;

            public bool enabled { get => _v.Get(true); set => _v.Set(value); }
            public MinMaxCurve rateOverTime { get => _v.Get(new MinMaxCurve(10f)); set => _v.Set(value); }
            public float rateOverTimeMultiplier { get => rateOverTime.Multiplier; set => rateOverTime = rateOverTime.WithMultiplier(value); }
            public MinMaxCurve rateOverDistance { get => _v.Get(new MinMaxCurve(0f)); set => _v.Set(value); }
            public float rateOverDistanceMultiplier { get => rateOverDistance.Multiplier; set => rateOverDistance = rateOverDistance.WithMultiplier(value); }
        }

        public struct ShapeModule
        {
            private readonly ModuleValues _v;

            internal ShapeModule(ModuleValues values) => _v = values;

            public bool enabled { get => _v.Get(true); set => _v.Set(value); }
            public ParticleSystemShapeType shapeType { get => _v.Get(ParticleSystemShapeType.Cone); set => _v.Set(value); }
            public float radius { get => _v.Get(1f); set => _v.Set(value); }
            public float radiusThickness { get => _v.Get(1f); set => _v.Set(value); }
            public float angle { get => _v.Get(25f); set => _v.Set(value); }
            public float arc { get => _v.Get(360f); set => _v.Set(value); }
            public Vector3 position { get => _v.Get(Vector3.zero); set => _v.Set(value); }
            public Vector3 rotation { get => _v.Get(Vector3.zero); set => _v.Set(value); }
            public Vector3 scale { get => _v.Get(Vector3.one); set => _v.Set(value); }
        }

        public struct VelocityOverLifetimeModule
        {
            private readonly ModuleValues _v;

            internal VelocityOverLifetimeModule(ModuleValues values) => _v = values;

            public bool enabled { get => _v.Get(false); set => _v.Set(value); }
            public ParticleSystemSimulationSpace space { get => _v.Get(ParticleSystemSimulationSpace.Local); set => _v.Set(value); }
            public MinMaxCurve x { get => _v.Get(new MinMaxCurve(0f)); set => _v.Set(value); }
            public MinMaxCurve y { get => _v.Get(new MinMaxCurve(0f)); set => _v.Set(value); }
            public MinMaxCurve z { get => _v.Get(new MinMaxCurve(0f)); set => _v.Set(value); }
            public float xMultiplier { get => x.Multiplier; set => x = x.WithMultiplier(value); }
            public float yMultiplier { get => y.Multiplier; set => y = y.WithMultiplier(value); }
            public float zMultiplier { get => z.Multiplier; set => z = z.WithMultiplier(value); }
            public MinMaxCurve speedModifier { get => _v.Get(new MinMaxCurve(1f)); set => _v.Set(value); }
            public float speedModifierMultiplier { get => speedModifier.Multiplier; set => speedModifier = speedModifier.WithMultiplier(value); }
        }

        public struct NoiseModule
        {
            private readonly ModuleValues _v;

            internal NoiseModule(ModuleValues values) => _v = values;

            public bool enabled { get => _v.Get(false); set => _v.Set(value); }
            public MinMaxCurve strength { get => _v.Get(new MinMaxCurve(1f)); set => _v.Set(value); }
            public float strengthMultiplier { get => strength.Multiplier; set => strength = strength.WithMultiplier(value); }
            public float frequency { get => _v.Get(0.5f); set => _v.Set(value); }
            public MinMaxCurve scrollSpeed { get => _v.Get(new MinMaxCurve(0f)); set => _v.Set(value); }
            public float scrollSpeedMultiplier { get => scrollSpeed.Multiplier; set => scrollSpeed = scrollSpeed.WithMultiplier(value); }
            public bool damping { get => _v.Get(true); set => _v.Set(value); }
            public int octaveCount { get => _v.Get(1); set => _v.Set(value); }
        }

        public struct TrailModule
        {
            private readonly ModuleValues _v;

            internal TrailModule(ModuleValues values) => _v = values;

            public bool enabled { get => _v.Get(false); set => _v.Set(value); }
            public float ratio { get => _v.Get(1f); set => _v.Set(value); }
            public MinMaxCurve lifetime { get => _v.Get(new MinMaxCurve(1f)); set => _v.Set(value); }
            public float lifetimeMultiplier { get => lifetime.Multiplier; set => lifetime = lifetime.WithMultiplier(value); }
            public float minVertexDistance { get => _v.Get(0.2f); set => _v.Set(value); }
            public bool worldSpace { get => _v.Get(false); set => _v.Set(value); }
            public bool inheritParticleColor { get => _v.Get(true); set => _v.Set(value); }
            public MinMaxGradient colorOverLifetime { get => _v.Get(new MinMaxGradient(Color.white)); set => _v.Set(value); }
            public MinMaxCurve widthOverTrail { get => _v.Get(new MinMaxCurve(1f)); set => _v.Set(value); }
            public float widthOverTrailMultiplier { get => widthOverTrail.Multiplier; set => widthOverTrail = widthOverTrail.WithMultiplier(value); }
            public MinMaxGradient colorOverTrail { get => _v.Get(new MinMaxGradient(Color.white)); set => _v.Set(value); }
        }

        public struct ColorOverLifetimeModule
        {
            private readonly ModuleValues _v;

            internal ColorOverLifetimeModule(ModuleValues values) => _v = values;

            public bool enabled { get => _v.Get(false); set => _v.Set(value); }
            public MinMaxGradient color { get => _v.Get(new MinMaxGradient(Color.white)); set => _v.Set(value); }
        }

        public struct SizeOverLifetimeModule
        {
            private readonly ModuleValues _v;

            internal SizeOverLifetimeModule(ModuleValues values) => _v = values;

            public bool enabled { get => _v.Get(false); set => _v.Set(value); }
            public MinMaxCurve size { get => _v.Get(new MinMaxCurve(1f)); set => _v.Set(value); }
            public float sizeMultiplier { get => size.Multiplier; set => size = size.WithMultiplier(value); }
        }

        public struct ExternalForcesModule
        {
            private readonly ModuleValues _v;

            internal ExternalForcesModule(ModuleValues values) => _v = values;

            public bool enabled { get => _v.Get(false); set => _v.Set(value); }
            public float multiplier { get => _v.Get(1f); set => _v.Set(value); }
        }
    }
}
