/*
 * Lets a Timeline clip start the character-select-to-level-intro blood transition when playback
 * reaches it. CreatePlayable gives each behaviour a reference to its clip asset, so _showText is
 * read at play time. ClipCaps.None declares no blending, looping or speed support.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace TimelineExtension
{
    [Serializable]
    public class TriggerBloodTransitionClip : PlayableAsset, ITimelineClipAsset
    {
        public bool _showText;
        public bool _ExecuteInEditMode;

        public ClipCaps clipCaps { get { return ClipCaps.None; } }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<TriggerBloodTransitionBehaviour>.Create(graph);
            var behaviour = playable.GetBehaviour();
            behaviour._clip = this;
            behaviour._Resolver = graph.GetResolver();
            return playable;
        }
    }

    [Serializable]
    public class TriggerBloodTransitionBehaviour : PlayableBehaviour
    {
        public TriggerBloodTransitionClip _clip;
        public IExposedPropertyTable _Resolver;

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            // Editor previews and scrubbing also fire OnBehaviourPlay, and this check keeps them
            // from reaching UIManager.
            if (!Application.isPlaying)
                return;

            // _showText picks the variant with or without text, and neither variant passes a
            // completion callback.
            if (_clip._showText)
            {
                UIManager._instance.StartBloodTransitionCharacterSelectToLevelIntro(null);
            }else{
                UIManager._instance.StartBloodTransitionCharacterSelectToLevelIntroNoText(null);
            }
        }
    }
}
