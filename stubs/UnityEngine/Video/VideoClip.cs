// Stand-in for UnityEngine.Video.VideoClip (Unity engine): a named clip with its length and frame rate; no frames.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public string originalPath { get; set; } = "";

        /// <summary>Seconds.</summary>
        public double length { get; set; }

        public double frameRate { get; set; } = 30.0;

        public ulong frameCount => (ulong)System.Math.Round(length * frameRate);

        public uint width { get; set; }

        public uint height { get; set; }
    }
}
