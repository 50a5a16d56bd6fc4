// Stand-in for UnityEngine.ParticleSystem (Unity engine): knows whether it plays and what it emitted. It plays
// when enabled if main.playOnAwake, and stops and clears when disabled. Emitted particles keep the values they
// were given and die after their lifetime in the system's time; nothing moves them, no rate or burst emits on
// its own and nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class ParticleSystem : Component
    {
        private readonly List<Live> _particles = new List<Live>();
        private readonly System.Random _random = new System.Random(0);
        private bool _playing;
        private float _clockAnchor = float.NaN;
        private float _playStart;

        /// <summary>A particle and the moment of the system's clock it was born.</summary>
        private struct Live
        {
            public Particle particle;
            public float birth;
        }

        public bool isPlaying => _playing && (main.loop || Elapsed < main.duration || particleCount > 0);

        public int particleCount
        {
            get
            {
                Prune();
                return _particles.Count;
            }
        }

        /// <summary>Playback position in seconds: since Play, looped over the duration (or held at its end).</summary>
        public float time
        {
            get
            {
                if (!_playing)
                {
                    return 0f;
                }
                float duration = main.duration;
                if (duration <= 0f)
                {
                    return 0f;
                }
                return main.loop ? Elapsed % duration : Mathf.Min(Elapsed, duration);
            }
            set => _playStart = Clock - value;
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.PlaySelf();
            }
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.StopSelf(stopBehavior);
            }
        }

        public void Emit(EmitParams emitParams, int count)
        {
            for (int i = 0; i < count; i++)
            {
                AddParticle(emitParams.Apply(NewParticle()));
            }
        }

        public int GetParticles(Particle[] particles) => GetParticles(particles, particles.Length);

        /// <summary>Copies the live particles, with their remaining lifetime as of now, and returns how many.</summary>
        public int GetParticles(Particle[] particles, int size)
        {
            Prune();
            float clock = Clock;
            int count = Mathf.Min(Mathf.Min(size, particles.Length), _particles.Count);
            for (int i = 0; i < count; i++)
            {
                Particle particle = _particles[i].particle;
                particle.remainingLifetime = particle.startLifetime - (clock - _particles[i].birth);
                particles[i] = particle;
            }
            return count;
        }

        /// <summary>Replaces the live particles with the first <paramref name="size"/> given; those with no lifetime left die.</summary>
        public void SetParticles(Particle[] particles, int size)
        {
            _particles.Clear();
            float clock = Clock;
            for (int i = 0; i < Mathf.Min(size, particles.Length); i++)
            {
                Particle particle = particles[i];
                if (particle.remainingLifetime > 0f)
                {
                    _particles.Add(new Live { particle = particle, birth = clock - (particle.startLifetime - particle.remainingLifetime) });
                }
            }
        }

        /// <summary>The system's own clock: seconds of (scaled, or unscaled) time at its simulation speed.</summary>
        private float Clock
        {
            get
            {
                if (float.IsNaN(_clockAnchor))
                {
                    _clockAnchor = Now;
                }
                return (Now - _clockAnchor) * main.simulationSpeed;
            }
        }

        private float Now => main.useUnscaledTime ? Time.unscaledTime : Time.time;

        private float Elapsed => Clock - _playStart;

        private void OnEnable()
        {
            if (main.playOnAwake)
            {
                PlaySelf();
            }
        }

        private void OnDisable()
        {
            StopSelf(ParticleSystemStopBehavior.StopEmittingAndClear);
        }

        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren)
            {
                return new[] { this };
            }
            List<ParticleSystem> systems = new List<ParticleSystem> { this };
            foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
            {
                if (child != this)
                {
                    systems.Add(child);
                }
            }
            return systems;
        }

        private void PlaySelf()
        {
            if (!isPlaying)
            {
                _playStart = Clock;
            }
            _playing = true;
        }

        private void StopSelf(ParticleSystemStopBehavior stopBehavior)
        {
            _playing = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
            {
                _particles.Clear();
            }
        }

        private Particle NewParticle()
        {
            MainModule settings = main;
            float lifetime = settings.startLifetime.Evaluate(time, (float)_random.NextDouble());
            Color color = settings.startColor.Evaluate(time, (float)_random.NextDouble());
            return new Particle
            {
                position = settings.simulationSpace == ParticleSystemSimulationSpace.World ? transform.position : Vector3.zero,
                startLifetime = lifetime,
                remainingLifetime = lifetime,
                startSize = settings.startSize.Evaluate(time, (float)_random.NextDouble()),
                startColor = color,
                rotation = settings.startRotation.Evaluate(time, (float)_random.NextDouble()),
                randomSeed = (uint)_random.Next()
            };
        }

        private void AddParticle(Particle particle)
        {
            Prune();
            if (_particles.Count < main.maxParticles && particle.remainingLifetime > 0f)
            {
                _particles.Add(new Live { particle = particle, birth = Clock - (particle.startLifetime - particle.remainingLifetime) });
            }
        }

        private void Prune()
        {
            float clock = Clock;
            _particles.RemoveAll(p => clock - p.birth >= p.particle.startLifetime);
        }
    }
}
