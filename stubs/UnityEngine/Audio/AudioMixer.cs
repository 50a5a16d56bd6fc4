// Stand-in for UnityEngine.Audio.AudioMixer, AudioMixerGroup and AudioMixerSnapshot (Unity engine): a mixer keeps
// the values set on its exposed parameters and the snapshot last transitioned to; it mixes nothing.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        public bool SetFloat(string name, float value)
        {
            _floats[name] = value;
            return true;
        }

        /// <summary>False when nothing was set under <paramref name="name"/>.</summary>
        public bool GetFloat(string name, out float value)
        {
            return _floats.TryGetValue(name, out value);
        }

        public bool ClearFloat(string name)
        {
            return _floats.Remove(name);
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; set; }

        public void TransitionTo(float timeToReach)
        {
            if (audioMixer != null)
            {
                audioMixer.currentSnapshot = this;
            }
        }
    }
}
