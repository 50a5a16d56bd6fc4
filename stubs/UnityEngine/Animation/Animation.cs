// Stand-in for UnityEngine.Animation and UnityEngine.AnimationState (Unity engine, legacy animation): keeps its
// clips and which one plays since when; a clip that does not loop ends after its length in scaled time. The
// default clip plays when enabled if playAutomatically.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        private readonly List<AnimationState> _states = new List<AnimationState>();
        private AnimationState _playing;

        public AnimationClip clip { get; set; }

        public bool playAutomatically { get; set; } = true;

        public WrapMode wrapMode { get; set; }

        public bool isPlaying => _playing != null && _playing.IsRunning;

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state = _states.Find(s => s.name == name);
                if (state == null && clip != null && clip.name == name)
                {
                    state = AddState(clip, name);
                }
                return state;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            _states.RemoveAll(s => s.name == newName);
            AddState(clip, newName);
        }

        public AnimationClip GetClip(string name) => this[name]?.clip;

        public bool Play() => clip != null && Play(clip.name);

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                return false;
            }
            _playing = state;
            state.Start();
            return true;
        }

        public bool IsPlaying(string name) => isPlaying && _playing.name == name;

        public void Stop()
        {
            _playing = null;
        }

        public void Stop(string name)
        {
            if (_playing != null && _playing.name == name)
            {
                _playing = null;
            }
        }

        private void OnEnable()
        {
            if (playAutomatically && clip != null)
            {
                Play();
            }
        }

        private AnimationState AddState(AnimationClip clip, string name)
        {
            AnimationState state = new AnimationState(this, clip, name);
            _states.Add(state);
            return state;
        }
    }

    public class AnimationState
    {
        private readonly Animation _owner;
        private float _seconds;
        private float _anchor;
        private float _speed = 1f;

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            _owner = owner;
            this.clip = clip;
            this.name = name;
            wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
        }

        public AnimationClip clip { get; }

        public string name { get; set; }

        public bool enabled { get; set; }

        public float weight { get; set; } = 1f;

        public WrapMode wrapMode { get; set; }

        public float length => clip != null ? clip.length : 0f;

        public float speed
        {
            get => _speed;
            set
            {
                time = time;
                _speed = value;
            }
        }

        /// <summary>Seconds since the state started, at its speed, in scaled time.</summary>
        public float time
        {
            get => _seconds + (Time.time - _anchor) * _speed;
            set
            {
                _seconds = value;
                _anchor = Time.time;
            }
        }

        public float normalizedTime
        {
            get => length > 0f ? time / length : 0f;
            set => time = value * length;
        }

        internal bool IsRunning
        {
            get
            {
                WrapMode mode = wrapMode == WrapMode.Default ? _owner.wrapMode : wrapMode;
                bool endless = mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever;
                return endless || time < length;
            }
        }

        internal void Start()
        {
            enabled = true;
            time = 0f;
        }
    }
}
