// Stand-in for UnityEngine.Playables.PlayableBehaviour, IPlayableBehaviour and FrameData (Unity engine): the
// callbacks a playable's behaviour may override; the graph calls OnPlayableCreate, the PlayableDirector
// ProcessFrame and OnPlayableDestroy.
namespace UnityEngine.Playables
{
    public interface IPlayableBehaviour
    {
    }

    public abstract class PlayableBehaviour : IPlayableBehaviour, System.ICloneable
    {
        public virtual void OnPlayableCreate(Playable playable)
        {
        }

        public virtual void OnPlayableDestroy(Playable playable)
        {
        }

        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
        }

        public virtual object Clone() => MemberwiseClone();
    }

    public struct FrameData
    {
    }
}
