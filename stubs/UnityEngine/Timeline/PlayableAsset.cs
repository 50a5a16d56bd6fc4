// Stand-in for UnityEngine.Playables.PlayableAsset and IPlayableAsset (Unity engine): an asset that makes a
// playable in a graph.
namespace UnityEngine.Playables
{
    public interface IPlayableAsset
    {
        double duration { get; }

        Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    public abstract class PlayableAsset : ScriptableObject, IPlayableAsset
    {
        public virtual double duration => double.PositiveInfinity;

        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }
}
