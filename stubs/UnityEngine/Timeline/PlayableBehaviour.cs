// Stand-in for UnityEngine.Playables.PlayableBehaviour, IPlayableBehaviour and FrameData (Unity engine): the
// callbacks a playable's behaviour may override; the graph only calls OnPlayableCreate and OnPlayableDestroy.
namespace UnityEngine.Playables
{
    public interface IPlayableBehaviour
    {
    }

    public abstract class PlayableBehaviour : IPlayableBehaviour, System.ICloneable
    {
        public virtual void OnGraphStart(Playable playable)
        {
        }

        public virtual void OnGraphStop(Playable playable)
        {
        }

        public virtual void OnPlayableCreate(Playable playable)
        {
        }

        public virtual void OnPlayableDestroy(Playable playable)
        {
        }

        public virtual void OnBehaviourPlay(Playable playable, FrameData info)
        {
        }

        public virtual void OnBehaviourPause(Playable playable, FrameData info)
        {
        }

        public virtual void PrepareFrame(Playable playable, FrameData info)
        {
        }

        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
        }

        public virtual object Clone() => MemberwiseClone();
    }

    public struct FrameData
    {
        public ulong frameId { get; set; }

        public float deltaTime { get; set; }

        public float weight { get; set; }

        public float effectiveWeight { get; set; }

        public float effectiveSpeed { get; set; }
    }
}
