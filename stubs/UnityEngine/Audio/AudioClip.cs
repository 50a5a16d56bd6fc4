// Stand-in for UnityEngine.AudioClip (Unity engine): a named clip with a length; it holds no samples.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }
    }
}
