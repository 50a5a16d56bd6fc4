// Stand-in for UnityEngine.AudioListener (Unity engine): keeps the global volume; hears nothing.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
