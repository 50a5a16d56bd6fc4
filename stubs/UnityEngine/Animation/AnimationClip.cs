// Stand-in for UnityEngine.AnimationClip (Unity engine): a named clip that keeps its length, frame rate and wrap
// mode; it animates nothing.

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        /// <summary>Settable here: Unity computes it from the curves, which a stand-in clip does not have.</summary>
        public float length { get; set; }

        public float frameRate { get; set; } = 60f;

        public WrapMode wrapMode { get; set; }

        public bool isLooping => wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong;
    }
}
