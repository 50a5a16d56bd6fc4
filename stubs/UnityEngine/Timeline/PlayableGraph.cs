// Stand-in for UnityEngine.Playables.PlayableGraph (Unity engine): holds its playables and the connections made
// between them; Destroy tells their behaviours. There is no evaluation.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public struct PlayableGraph
    {
        private sealed class Nodes
        {
            public readonly List<PlayableNode> list = new List<PlayableNode>();
            public string name;
            public bool destroyed;
        }

        private readonly Nodes _nodes;

        private PlayableGraph(Nodes nodes) => _nodes = nodes;

        public static PlayableGraph Create() => Create(null);

        public static PlayableGraph Create(string name) => new PlayableGraph(new Nodes { name = name });

        public bool IsValid() => _nodes != null && !_nodes.destroyed;

        public string GetEditorName() => _nodes?.name;

        public int GetPlayableCount() => _nodes != null ? _nodes.list.Count : 0;

        /// <summary>Feeds <paramref name="source"/> into input <paramref name="destinationInputPort"/> of <paramref name="destination"/>.</summary>
        public bool Connect(Playable source, int sourceOutputPort, Playable destination, int destinationInputPort)
        {
            if (destination._node == null)
            {
                return false;
            }
            if (destination.GetInputCount() <= destinationInputPort)
            {
                destination.SetInputCount(destinationInputPort + 1);
            }
            destination._node.inputs[destinationInputPort] = source;
            return true;
        }

        /// <summary>Destroys every playable: each behaviour gets OnPlayableDestroy.</summary>
        public void Destroy()
        {
            if (_nodes == null || _nodes.destroyed)
            {
                return;
            }
            _nodes.destroyed = true;
            foreach (PlayableNode node in _nodes.list)
            {
                node.destroyed = true;
                node.behaviour?.OnPlayableDestroy(new Playable(node));
            }
        }

        internal Playable AddNode(PlayableBehaviour behaviour, int inputCount)
        {
            PlayableNode node = new PlayableNode(this, behaviour, inputCount);
            _nodes?.list.Add(node);
            return new Playable(node);
        }
    }
}
