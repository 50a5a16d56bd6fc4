// Stand-in for UnityEngine.Playables.PlayableGraph (Unity engine): makes the nodes of the playables created in
// it. The PlayableDirector evaluates them.
namespace UnityEngine.Playables
{
    public struct PlayableGraph
    {
        internal Playable AddNode(PlayableBehaviour behaviour, int inputCount)
        {
            PlayableNode node = new PlayableNode(behaviour, inputCount);
            return new Playable(node);
        }
    }
}
