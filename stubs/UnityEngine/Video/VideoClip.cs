// Stand-in for UnityEngine.Video.VideoClip (Unity engine): a named clip with its length; no frames.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public string originalPath { get; set; } = "";

        /// <summary>Seconds.</summary>
        public double length { get; set; }
    }
}
