// Stand-in for UnityEngine.Audio.AudioMixer (Unity engine): a mixer keeps the values set on its exposed
// parameters; it mixes nothing.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            _floats[name] = value;
            return true;
        }
    }
}
