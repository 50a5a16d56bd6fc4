// Stand-in for UnityEngine.AudioClip (Unity engine): a named clip with a length; it holds no samples.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public int frequency { get; private set; } = 44100;

        public int channels { get; private set; } = 2;

        public int samples => Mathf.RoundToInt(length * frequency);

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                length = frequency > 0 ? (float)lengthSamples / frequency : 0f,
                channels = channels,
                frequency = frequency
            };
        }
    }
}
