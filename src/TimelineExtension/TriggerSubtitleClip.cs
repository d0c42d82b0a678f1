/*
 * Shows a pair of localized subtitle lines on the cinematic overlay for as long as a Timeline clip
 * plays. The clip passes itself to its behaviour, which reads the two IDs at play time and sends
 * them through the UIManager singleton. Pause and destroy both send null IDs to clear the overlay.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace TimelineExtension
{
    [Serializable]
    public class TriggerSubtitleClip : PlayableAsset, ITimelineClipAsset
    {
        public bool _ExecuteInEditMode;

        public string _subtitleLocID1;
        public string _subtitleLocID2;

        public ClipCaps clipCaps { get { return ClipCaps.None; } }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<TriggerSubtitleBehaviour>.Create(graph);
            var behaviour = playable.GetBehaviour();
            behaviour._clip = this;
            behaviour._onBehaviouerPlayCalled = false;
            behaviour._Resolver = graph.GetResolver();
            return playable;
        }
    }

    [Serializable]
    public class TriggerSubtitleBehaviour : PlayableBehaviour
    {
        public TriggerSubtitleClip _clip;
        public IExposedPropertyTable _Resolver;

        public bool _onBehaviouerPlayCalled;

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            // Keeps editor previews and scrubbing away from the runtime UIManager.
            if (!Application.isPlaying)
                return;

            if(_onBehaviouerPlayCalled)
                return;

            UIManager._instance._cinematicOverlayPopup.SetSubtitleText(_clip._subtitleLocID1, _clip._subtitleLocID2);
        }

        /// <summary>
        /// Destroying the graph mid-clip clears the subtitle too, so it does not stay on screen
        /// after the timeline is gone.
        /// </summary>
        public override void OnPlayableDestroy(Playable playable)
        {
            base.OnPlayableDestroy(playable);

            if (!Application.isPlaying)
                return;

            UIManager._instance._cinematicOverlayPopup.SetSubtitleText(null, null);
        }

        /// <summary>
        /// Called when the clip ends or the director pauses.
        /// </summary>
        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            if (!Application.isPlaying)
                return;

            UIManager._instance._cinematicOverlayPopup.SetSubtitleText(null, null);
        }
    }
}
