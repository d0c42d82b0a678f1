// Stand-in for UnityEngine.Timeline (Unity's Timeline package): a timeline is a list of clip assets with their start and duration.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [Flags]
    public enum ClipCaps
    {
        None = 0
    }

    public interface ITimelineClipAsset
    {
    }

    [Serializable]
    public class TimelineClip
    {
        public PlayableAsset asset;
        public double start;
        public double duration;

        public double end
        {
            get { return start + duration; }
        }
    }

    public class TimelineAsset : PlayableAsset
    {
        // Stand-in only: the clips (Unity keeps them on tracks).
        public List<TimelineClip> clips = new List<TimelineClip>();

        public override double duration
        {
            get
            {
                double end = 0d;
                foreach (var clip in clips)
                    end = Math.Max(end, clip.end);
                return end;
            }
        }

        // Each clip's asset makes its playable, active from the clip's start to its end.
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            foreach (var clip in clips)
            {
                Playable playable = clip.asset.CreatePlayable(graph, owner);
                if (playable.Node == null)
                    continue;
                playable.Node.Start = clip.start;
                playable.Node.End = clip.end;
            }
            return new Playable();
        }
    }
}
