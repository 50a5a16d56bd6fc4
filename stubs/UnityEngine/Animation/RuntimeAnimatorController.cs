// Stand-in for UnityEngine.RuntimeAnimatorController (Unity engine): the controller asset of an Animator; it
// only lists its clips, which give the played states their lengths.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];

        internal AnimationClip FindClip(string stateName)
        {
            foreach (AnimationClip clip in animationClips)
            {
                if (clip != null && clip.name == stateName)
                {
                    return clip;
                }
            }
            return null;
        }
    }
}
