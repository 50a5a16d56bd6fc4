// Stand-in for UnityEngine.Playables.Playable and ScriptPlayable<T> (Unity engine): handles to a node of a
// PlayableGraph that holds its behaviour, its inputs and their weights; the PlayableDirector sets and evaluates them.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    /// <summary>A node of a graph: what Playable and ScriptPlayable handles point to.</summary>
    internal sealed class PlayableNode
    {
        public readonly PlayableBehaviour behaviour;
        public readonly List<Playable> inputs = new List<Playable>();
        public readonly List<float> weights = new List<float>();

        public PlayableNode(PlayableBehaviour behaviour, int inputCount)
        {
            this.behaviour = behaviour;
            for (int i = 0; i < inputCount; i++)
            {
                inputs.Add(Playable.Null);
                weights.Add(0f);
            }
        }
    }

    public interface IPlayable
    {
    }

    public struct Playable : IPlayable
    {
        internal readonly PlayableNode _node;

        internal Playable(PlayableNode node) => _node = node;

        public static Playable Null => default;

        public static Playable Create(PlayableGraph graph, int inputCount = 0)
        {
            return graph.AddNode(null, inputCount);
        }

        public int GetInputCount() => _node != null ? _node.inputs.Count : 0;

        public Playable GetInput(int inputPort) => _node.inputs[inputPort];

        public float GetInputWeight(int inputIndex) => _node.weights[inputIndex];
    }

    public struct ScriptPlayable<T> : IPlayable where T : class, IPlayableBehaviour, new()
    {
        private readonly PlayableNode _node;

        private ScriptPlayable(PlayableNode node) => _node = node;

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
        {
            return Create(graph, new T(), inputCount, false);
        }

        /// <summary>The new playable's behaviour is a copy of <paramref name="template"/>.</summary>
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            return Create(graph, template, inputCount, true);
        }

        private static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount, bool copy)
        {
            T behaviour = template == null ? new T() : copy && template is PlayableBehaviour b ? (T)b.Clone() : template;
            Playable playable = graph.AddNode(behaviour as PlayableBehaviour, inputCount);
            (behaviour as PlayableBehaviour)?.OnPlayableCreate(playable);
            return new ScriptPlayable<T>(playable._node);
        }

        public T GetBehaviour() => _node?.behaviour as T;

        public static implicit operator Playable(ScriptPlayable<T> playable) => new Playable(playable._node);

        /// <summary>Throws when the playable's behaviour is not a <typeparamref name="T"/>, as Unity does.</summary>
        public static explicit operator ScriptPlayable<T>(Playable playable)
        {
            if (playable._node != null && !(playable._node.behaviour is T))
            {
                throw new System.InvalidCastException("Incompatible handle: cannot cast a playable to ScriptPlayable<" + typeof(T).Name + ">");
            }
            return new ScriptPlayable<T>(playable._node);
        }
    }
}
