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
        private readonly Dictionary<int, PlayedState> _states = new Dictionary<int, PlayedState>();

        /// <summary>The state a layer plays: its hash, and its time in seconds.</summary>
        private sealed class PlayedState
        {
            public int hash;
            public float seconds;
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public bool applyRootMotion { get; set; }

        public bool keepAnimatorStateOnDisable { get; set; }

        /// <summary>Root motion of the last frame; nothing animates here, so it stays zero.</summary>
        public Vector3 deltaPosition => Vector3.zero;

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

        // Parameters.

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);

        public void SetFloat(int id, float value) => _floats[id] = value;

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
            _states[index] = new PlayedState { hash = stateNameHash, seconds = start };
        }

        /// <summary>Advances every played state by <paramref name="deltaTime"/>.</summary>
        public void Update(float deltaTime)
        {
            foreach (PlayedState state in _states.Values)
            {
                state.seconds += deltaTime;
            }
        }

        /// <summary>Forgets the played states and the parameters.</summary>
        public void Rebind()
        {
            _states.Clear();
            _floats.Clear();
        }

        /// <summary>A disabled Animator goes back to no state and default parameters unless told to keep them.</summary>
        private void OnDisable()
        {
            if (!keepAnimatorStateOnDisable)
            {
                Rebind();
            }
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
