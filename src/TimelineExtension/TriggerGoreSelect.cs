/*
 * Pauses a timeline at this clip to ask for a rating choice, then either resumes it or cuts away
 * with a blood transition. The behaviour reaches the PlayableDirector through the graph's
 * resolver, and the popup calls back into OnGoreChoiceEvent. On the non-gore path, the
 * transition's completion callback stops the director and hides the popup.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace TimelineExtension
{
    [Serializable]
    public class TriggerGoreSelectClip : PlayableAsset, ITimelineClipAsset
    {
        public bool _ExecuteInEditMode;

        public ClipCaps clipCaps { get { return ClipCaps.None; } }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<TriggerGoreSelectBehaviour>.Create(graph);
            var behaviour = playable.GetBehaviour();
            behaviour._clip = this;
            behaviour._onBehaviouerPlayCalled = false;
            behaviour._Resolver = graph.GetResolver();
            return playable;
        }
    }

    [Serializable]
    public class TriggerGoreSelectBehaviour : PlayableBehaviour
    {
        public TriggerGoreSelectClip _clip;
        public IExposedPropertyTable _Resolver;

        public bool _onBehaviouerPlayCalled;

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            if (!Application.isPlaying)
                return;

            // When no rating choice is needed, the clip passes without pausing.
            if(!UIManager._instance.ShouldShowRatingsSelect())
                return;

            if(_onBehaviouerPlayCalled)
                return;
            // Set before the popup opens, so any later OnBehaviourPlay on this playable returns
            // early instead of asking again.
            _onBehaviouerPlayCalled = true;

            UIManager._instance.ShowRatingSelectPopup(OnGoreChoiceEvent);

            // Holds the timeline on this clip until the choice arrives.
            var director = _Resolver as PlayableDirector;
            director.Pause();
        }

        public void OnGoreChoiceEvent(bool gore)
        {
            var director = _Resolver as PlayableDirector;

            if (gore)
            {
                director.Resume();
            }else{


                UIManager._instance.StartBloodTransitionCharacterSelectToLevelIntro(OnTransitionCompleteEvent);
            }
        }

        private void OnTransitionCompleteEvent()
        {
            var director = _Resolver as PlayableDirector;
            director.Stop();

            UIManager._instance._ratingSelectPopup.Hide();

        }
    }
}
