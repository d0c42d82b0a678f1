// Stand-in for UnityEngine.Playables (Unity's playables module): a graph of script playables whose behaviours a director plays, pauses and destroys.
using System.Collections.Generic;

namespace UnityEngine
{
    public interface IExposedPropertyTable
    {
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing
    }

    public enum DirectorUpdateMode
    {
        DSPClock,
        GameTime,
        UnscaledGameTime
    }

    public struct FrameData
    {
    }

    /// <summary>
    /// Only these three callbacks exist here; Unity's PlayableBehaviour also has others, such as
    /// PrepareFrame and ProcessFrame.
    /// </summary>
    public abstract class PlayableBehaviour
    {
        public virtual void OnBehaviourPlay(Playable playable, FrameData info)
        {
        }

        public virtual void OnBehaviourPause(Playable playable, FrameData info)
        {
        }

        public virtual void OnPlayableDestroy(Playable playable)
        {
        }
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);

        // Unity's default for an asset that does not say: it never ends.
        public virtual double duration
        {
            get { return double.PositiveInfinity; }
        }
    }

    // One playable in a graph: its behaviour and the span of graph time it is active in.
    internal class PlayableNode
    {
        public PlayableBehaviour Behaviour;
        public double Start;
        public double End = double.PositiveInfinity;
        public bool Playing;
    }

    public struct Playable
    {
        internal readonly PlayableNode Node;

        internal Playable(PlayableNode node)
        {
            Node = node;
        }
    }

    public struct ScriptPlayable<T> where T : PlayableBehaviour, new()
    {
        private readonly PlayableNode _node;

        private ScriptPlayable(PlayableNode node)
        {
            _node = node;
        }

        /// <summary>
        /// inputCount is ignored here, while Unity gives the new playable that many inputs.
        /// </summary>
        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
        {
            return new ScriptPlayable<T>(graph.AddNode(new T()));
        }

        public T GetBehaviour()
        {
            return (T)_node.Behaviour;
        }

        public static implicit operator Playable(ScriptPlayable<T> playable)
        {
            return new Playable(playable._node);
        }
    }

    public struct PlayableGraph
    {
        internal class Data
        {
            public IExposedPropertyTable Resolver;
            public readonly List<PlayableNode> Nodes = new List<PlayableNode>();
            public bool Done;
            public bool Destroyed;
        }

        internal readonly Data Graph;

        internal PlayableGraph(Data graph)
        {
            Graph = graph;
        }

        internal PlayableNode AddNode(PlayableBehaviour behaviour)
        {
            var node = new PlayableNode { Behaviour = behaviour };
            Graph.Nodes.Add(node);
            return node;
        }

        public IExposedPropertyTable GetResolver()
        {
            return Graph == null ? null : Graph.Resolver;
        }

        public bool IsValid()
        {
            return Graph != null && !Graph.Destroyed;
        }

        public bool IsDone()
        {
            return IsValid() && Graph.Done;
        }
    }
}
