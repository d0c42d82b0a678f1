/*
 * Shows two localized cutscene intro lines on the cinematic overlay while a Timeline clip is
 * active, and clears them afterwards. Each clip asset hands its behaviour a reference to itself,
 * so the IDs and _yOffset are read when play begins. The overlay is reached through the UIManager
 * singleton, so whichever clip plays or stops last decides what is shown.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace TimelineExtension
{
    [Serializable]
    public class TriggerCutsceneIntroClip : PlayableAsset, ITimelineClipAsset
    {
        public bool _ExecuteInEditMode;

        public float _yOffset;
        public string _cutsceneIntroLocID1;
        public string _cutsceneIntroLocID2;

        public ClipCaps clipCaps { get { return ClipCaps.None; } }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<TriggerCutsceneIntroClipBehaviour>.Create(graph);
            var behaviour = playable.GetBehaviour();
            behaviour._clip = this;
            behaviour._onBehaviouerPlayCalled = false;
            behaviour._Resolver = graph.GetResolver();
            return playable;
        }
    }

    [Serializable]
    public class TriggerCutsceneIntroClipBehaviour : PlayableBehaviour
    {
        public TriggerCutsceneIntroClip _clip;
        public IExposedPropertyTable _Resolver;

        public bool _onBehaviouerPlayCalled;

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            if (!Application.isPlaying)
                return;

            if(_onBehaviouerPlayCalled)
                return;

            UIManager._instance._cinematicOverlayPopup.SetCutsceneIntroText(_clip._cutsceneIntroLocID1, _clip._cutsceneIntroLocID2, _clip._yOffset);
        }

        /// <summary>
        /// Clears the text again when the graph is destroyed, so it does not outlive the timeline
        /// even if no pause callback came first.
        /// </summary>
        public override void OnPlayableDestroy(Playable playable)
        {
            base.OnPlayableDestroy(playable);

            if (!Application.isPlaying)
                return;

            UIManager._instance._cinematicOverlayPopup.SetCutsceneIntroText(null, null, 0f);
        }

        /// <summary>
        /// Fires when the clip ends or the director pauses. Null IDs and a zero offset clear the
        /// intro text.
        /// </summary>
        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            if (!Application.isPlaying)
                return;

            UIManager._instance._cinematicOverlayPopup.SetCutsceneIntroText(null, null, 0f);
        }
    }
}
