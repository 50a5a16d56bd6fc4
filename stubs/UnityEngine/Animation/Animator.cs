// Stand-in for UnityEngine.Animator (Unity engine): keeps its parameters and, per layer, the state it was told
// to play and the time since; it evaluates no state machine and moves nothing.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> NamesByHash = new Dictionary<int, string>();

        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> _ints = new Dictionary<int, int>();
        private readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, PlayedState> _states = new Dictionary<int, PlayedState>();
        private float _speed = 1f;

        /// <summary>The state a layer plays: its hash, and its time in seconds at <c>anchor</c> (scaled time).</summary>
        private sealed class PlayedState
        {
            public int hash;
            public float seconds;
            public float anchor;
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public bool applyRootMotion { get; set; }

        public bool keepAnimatorStateOnDisable { get; set; }

        /// <summary>Root motion of the last frame; nothing animates here, so it stays zero.</summary>
        public Vector3 deltaPosition => Vector3.zero;

        public Quaternion deltaRotation => Quaternion.identity;

        public int layerCount => 1;

        public float speed
        {
            get => _speed;
            set
            {
                foreach (PlayedState state in _states.Values)
                {
                    state.seconds = StateSeconds(state);
                    state.anchor = Time.time;
                }
                _speed = value;
            }
        }

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            int hash = unchecked((int)~crc);
            NamesByHash[hash] = name ?? "";
            return hash;
        }

        internal static string LayerName(int layer)
        {
            return layer <= 0 ? "Base Layer" : "Layer " + layer;
        }

        internal static int FullPathHash(int layer, int shortNameHash)
        {
            return NamesByHash.TryGetValue(shortNameHash, out string name) ? StringToHash(LayerName(layer) + "." + name) : shortNameHash;
        }

        // Parameters. A trigger is a bool that stays set until reset (no transition consumes it here).

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);

        public void SetFloat(int id, float value) => _floats[id] = value;

        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);

        public float GetFloat(string name) => GetFloat(StringToHash(name));

        public float GetFloat(int id) => _floats.TryGetValue(id, out float value) ? value : 0f;

        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);

        public void SetInteger(int id, int value) => _ints[id] = value;

        public int GetInteger(string name) => GetInteger(StringToHash(name));

        public int GetInteger(int id) => _ints.TryGetValue(id, out int value) ? value : 0;

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);

        public void SetBool(int id, bool value) => _bools[id] = value;

        public bool GetBool(string name) => GetBool(StringToHash(name));

        public bool GetBool(int id) => _bools.TryGetValue(id, out bool value) && value;

        public void SetTrigger(string name) => SetBool(name, true);

        public void SetTrigger(int id) => SetBool(id, true);

        public void ResetTrigger(string name) => SetBool(name, false);

        public void ResetTrigger(int id) => SetBool(id, false);

        // States.

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        /// <summary>
        /// Plays the state from <paramref name="normalizedTime"/>; with the default (-Infinity) a state that
        /// already plays goes on and another one starts at 0.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int index = layer < 0 ? 0 : layer;
            if (float.IsNegativeInfinity(normalizedTime) && _states.TryGetValue(index, out PlayedState current) && current.hash == stateNameHash)
            {
                return;
            }
            float start = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * StateLength(stateNameHash);
            _states[index] = new PlayedState { hash = stateNameHash, seconds = start, anchor = Time.time };
        }

        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity)
        {
            PlayInFixedTime(StringToHash(stateName), layer, fixedTime);
        }

        public void PlayInFixedTime(int stateNameHash, int layer = -1, float fixedTime = float.NegativeInfinity)
        {
            float length = StateLength(stateNameHash);
            Play(stateNameHash, layer, float.IsNegativeInfinity(fixedTime) ? fixedTime : fixedTime / length);
        }

        /// <summary>No blending here: the target state plays at once.</summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
        {
            CrossFade(StringToHash(stateName), normalizedTransitionDuration, layer, normalizedTimeOffset, normalizedTransitionTime);
        }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
        {
            Play(stateHashName, layer, float.IsNegativeInfinity(normalizedTimeOffset) ? 0f : normalizedTimeOffset);
        }

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
        {
            CrossFadeInFixedTime(StringToHash(stateName), fixedTransitionDuration, layer, fixedTimeOffset, normalizedTransitionTime);
        }

        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
        {
            PlayInFixedTime(stateHashName, layer, fixedTimeOffset);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!_states.TryGetValue(layerIndex, out PlayedState state))
            {
                return new AnimatorStateInfo(0, layerIndex, 0f, 0f, 1f, false);
            }
            float length = StateLength(state.hash);
            AnimationClip clip = StateClip(state.hash);
            return new AnimatorStateInfo(state.hash, layerIndex, StateSeconds(state) / length, length, 1f, clip != null && clip.isLooping);
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(0, layerIndex, 0f, 0f, 1f, false);
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        /// <summary>Advances every played state by <paramref name="deltaTime"/> times the speed.</summary>
        public void Update(float deltaTime)
        {
            foreach (PlayedState state in _states.Values)
            {
                state.seconds += deltaTime * _speed;
            }
        }

        /// <summary>Forgets the played states and the parameters.</summary>
        public void Rebind()
        {
            _states.Clear();
            _floats.Clear();
            _ints.Clear();
            _bools.Clear();
        }

        /// <summary>A disabled Animator goes back to no state and default parameters unless told to keep them.</summary>
        private void OnDisable()
        {
            if (!keepAnimatorStateOnDisable)
            {
                Rebind();
            }
        }

        private float StateSeconds(PlayedState state)
        {
            return state.seconds + (Time.time - state.anchor) * _speed;
        }

        private AnimationClip StateClip(int hash)
        {
            return runtimeAnimatorController != null && NamesByHash.TryGetValue(hash, out string name) ? runtimeAnimatorController.FindClip(name) : null;
        }

        /// <summary>The length of the controller's clip named like the state, else one second.</summary>
        private float StateLength(int hash)
        {
            AnimationClip clip = StateClip(hash);
            return clip != null && clip.length > 0f ? clip.length : 1f;
        }
    }
}
