// Stand-in for the modules of UnityEngine.ParticleSystem (Unity engine): structs whose properties read and write
// values kept on their system; only the main module's start values and duration change what the system does.
namespace UnityEngine
{
    public partial class ParticleSystem
    {
        private readonly ModuleValues _main = new ModuleValues();
        private readonly ModuleValues _emission = new ModuleValues();
        private readonly ModuleValues _shape = new ModuleValues();
        private readonly ModuleValues _trails = new ModuleValues();

        public MainModule main => new MainModule(_main);

        public EmissionModule emission => new EmissionModule(_emission);

        public ShapeModule shape => new ShapeModule(_shape);

        public TrailModule trails => new TrailModule(_trails);

        public struct MainModule
        {
            private readonly ModuleValues _v;

            internal MainModule(ModuleValues values) => _v = values;

            /// <summary>
            /// Setting the duration takes effect at any time in this stub, unlike Unity, which
            /// refuses the change and logs an error while the system is still playing or has live
            /// particles.
            /// </summary>
            public float duration { get => _v.Get(5f); set => _v.Set(value); }
            public bool loop { get => _v.Get(true); set => _v.Set(value); }
            public bool playOnAwake { get => _v.Get(true); set => _v.Set(value); }
            public int maxParticles { get => _v.Get(1000); set => _v.Set(value); }
            public MinMaxCurve startLifetime { get => _v.Get(new MinMaxCurve(5f)); set => _v.Set(value); }
            public MinMaxCurve startSpeed { get => _v.Get(new MinMaxCurve(5f)); set => _v.Set(value); }
            public float startSpeedMultiplier { get => startSpeed.Multiplier; set => startSpeed = startSpeed.WithMultiplier(value); }
            public MinMaxCurve startSize { get => _v.Get(new MinMaxCurve(1f)); set => _v.Set(value); }
            public MinMaxCurve startRotation { get => _v.Get(new MinMaxCurve(0f)); set => _v.Set(value); }
            public MinMaxGradient startColor { get => _v.Get(new MinMaxGradient(Color.white)); set => _v.Set(value); }
            public ParticleSystemSimulationSpace simulationSpace { get => _v.Get(ParticleSystemSimulationSpace.Local); set => _v.Set(value); }
            public float simulationSpeed { get => _v.Get(1f); set => _v.Set(value); }
            public bool useUnscaledTime { get => _v.Get(false); set => _v.Set(value); }
        }

        public struct EmissionModule
        {
            private readonly ModuleValues _v;

            internal EmissionModule(ModuleValues values) => _v = values;

            public bool enabled { get => _v.Get(true); set => _v.Set(value); }
            public MinMaxCurve rateOverTime { get => _v.Get(new MinMaxCurve(10f)); set => _v.Set(value); }
            public float rateOverTimeMultiplier { get => rateOverTime.Multiplier; set => rateOverTime = rateOverTime.WithMultiplier(value); }
        }

        public struct ShapeModule
        {
            private readonly ModuleValues _v;

            internal ShapeModule(ModuleValues values) => _v = values;

            public float radius { get => _v.Get(1f); set => _v.Set(value); }
        }

        public struct TrailModule
        {
            private readonly ModuleValues _v;

            internal TrailModule(ModuleValues values) => _v = values;

            public bool enabled { get => _v.Get(false); set => _v.Set(value); }
        }
    }
}
