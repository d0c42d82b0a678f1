// Stand-in for UnityEngine.Playables.PlayableDirector (Unity's playables module): plays its asset for the asset's duration on the
// stand-in clock (scaled or unscaled per timeUpdateMode), telling each playable's behaviour when it starts, pauses and is destroyed; then stops.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour, IExposedPropertyTable
    {
        public PlayableAsset playableAsset;
        public DirectorUpdateMode timeUpdateMode = DirectorUpdateMode.GameTime;

        // Playback belongs to this director: a copy made by Instantiate starts stopped.
        [NonSerialized] private PlayableGraph _graph;
        [NonSerialized] private double _time;

        [field: NonSerialized] public PlayState state { get; private set; }

        public PlayableGraph playableGraph
        {
            get { return _graph; }
        }

        private double duration
        {
            get { return playableAsset == null ? 0d : playableAsset.duration; }
        }

        // Builds the graph if there is none (from time 0), or resumes a paused one; clips start on the next frame.
        public void Play()
        {
            if (!_graph.IsValid())
            {
                if (playableAsset == null)
                    return;

                _graph = new PlayableGraph(new PlayableGraph.Data { Resolver = this });
                _time = 0d;
                Playable root = playableAsset.CreatePlayable(_graph, gameObject);
                if (root.Node != null && !(playableAsset is Timeline.TimelineAsset))
                    root.Node.End = playableAsset.duration;
            }

            state = PlayState.Playing;
            PlayableDirectorDriver.Register(this);
        }

        public void Pause()
        {
            if (state != PlayState.Playing)
                return;

            state = PlayState.Paused;
            PauseActive();
        }

        public void Resume()
        {
            if (!_graph.IsValid() || state == PlayState.Playing)
                return;

            state = PlayState.Playing;
            PlayableDirectorDriver.Register(this);
        }

        public void Stop()
        {
            if (!_graph.IsValid())
                return;

            var graph = _graph;
            state = PlayState.Paused;
            PauseActive();
            graph.Graph.Destroyed = true;
            _graph = new PlayableGraph();
            _time = 0d;
            foreach (var node in graph.Graph.Nodes.ToArray())
                node.Behaviour.OnPlayableDestroy(new Playable(node));
        }

        private void PauseActive()
        {
            foreach (var node in _graph.Graph.Nodes.ToArray())
            {
                if (!node.Playing)
                    continue;
                node.Playing = false;
                node.Behaviour.OnBehaviourPause(new Playable(node), new FrameData());
            }
        }

        // One frame of playback; returns false once the director no longer plays.
        internal bool Tick()
        {
            if (state != PlayState.Playing || !_graph.IsValid())
                return false;
            if (!isActiveAndEnabled)
                return true;

            switch (timeUpdateMode)
            {
                case DirectorUpdateMode.GameTime:
                    _time += Time.deltaTime;
                    break;
                case DirectorUpdateMode.UnscaledGameTime:
                case DirectorUpdateMode.DSPClock:
                    _time += Time.unscaledDeltaTime;
                    break;
            }

            var graph = _graph;
            bool ended = _time >= duration;
            if (ended)
                graph.Graph.Done = true;

            foreach (var node in graph.Graph.Nodes.ToArray())
            {
                // A behaviour may pause or stop the director while it is told to play.
                if (state != PlayState.Playing || graph.Graph.Destroyed)
                    return state == PlayState.Playing;

                bool active = !ended && _time >= node.Start && _time < node.End;
                if (active && !node.Playing)
                {
                    node.Playing = true;
                    node.Behaviour.OnBehaviourPlay(new Playable(node), new FrameData());
                }
                else if (!active && node.Playing)
                {
                    node.Playing = false;
                    node.Behaviour.OnBehaviourPause(new Playable(node), new FrameData());
                }
            }

            if (ended && state == PlayState.Playing && !graph.Graph.Destroyed)
            {
                Stop();
                return false;
            }
            return state == PlayState.Playing;
        }
    }

    // Runs the playing directors once a frame, from a hidden object created on first use.
    internal class PlayableDirectorDriver : MonoBehaviour
    {
        private static PlayableDirectorDriver _instance;
        private static readonly List<PlayableDirector> _directors = new List<PlayableDirector>();

        internal static void Register(PlayableDirector director)
        {
            if (_instance == null)
            {
                _directors.Clear();
                var host = new GameObject("PlayableDirectorDriver");
                DontDestroyOnLoad(host);
                _instance = host.AddComponent<PlayableDirectorDriver>();
            }
            if (!_directors.Contains(director))
                _directors.Add(director);
        }

        private void Update()
        {
            foreach (var director in _directors.ToArray())
            {
                if (director == null || !director.Tick())
                    _directors.Remove(director);
            }
        }
    }
}
