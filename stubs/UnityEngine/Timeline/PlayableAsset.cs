// Stand-in for UnityEngine.Playables.PlayableAsset and IPlayableAsset (Unity engine): an asset that makes a
// playable in a graph.
namespace UnityEngine.Playables
{
    public interface IPlayableAsset
    {
    }

    public abstract class PlayableAsset : ScriptableObject, IPlayableAsset
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }
}
