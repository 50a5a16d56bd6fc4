// Stand-in for the enums of UnityEngine.Video (Unity engine).
namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip = 0,
        Url = 1
    }
}
