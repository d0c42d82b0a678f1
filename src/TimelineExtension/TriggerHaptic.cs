/*
 * Defines a Timeline clip that carries an integer _hapticType and creates one
 * TriggerHapticBehaviour per clip instance. CreatePlayable hands the behaviour a reference to the
 * clip asset, clears its play flag and stores the graph's resolver. ClipCaps.None declares no
 * blending, looping or speed support.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace TimelineExtension
{
    [Serializable]
    public class TriggerHapticClip : PlayableAsset, ITimelineClipAsset
    {
        public int _hapticType;

        public ClipCaps clipCaps { get { return ClipCaps.None; } }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<TriggerHapticBehaviour>.Create(graph);
            var behaviour = playable.GetBehaviour();
            // The behaviour keeps a reference to the asset rather than a copy of _hapticType, so
            // edits to the asset are seen by live playables.
            behaviour._clip = this;
            behaviour._onBehaviouerPlayCalled = false;
            behaviour._Resolver = graph.GetResolver();
            return playable;
        }
    }

    [Serializable]
    public class TriggerHapticBehaviour : PlayableBehaviour
    {
        public TriggerHapticClip _clip;
        public IExposedPropertyTable _Resolver;

        public bool _onBehaviouerPlayCalled;

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
        }

        public override void OnPlayableDestroy(Playable playable)
        {
            base.OnPlayableDestroy(playable);

            if (!Application.isPlaying)
                return;

        }

        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            if (!Application.isPlaying)
                return;


        }
    }
}
