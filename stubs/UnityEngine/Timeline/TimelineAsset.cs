// Stand-in for UnityEngine.Timeline.TimelineAsset and TimelineClip (Unity Timeline package): a timeline holds
// tracks, a track holds clips, each clip its playable asset over a stretch of the timeline's time with linear
// ease-in and ease-out. The PlayableDirector plays it.
using System.Collections.Generic;

namespace UnityEngine.Timeline
{
    public class TimelineAsset : Playables.PlayableAsset
    {
        private readonly List<TrackAsset> _tracks = new List<TrackAsset>();

        internal IReadOnlyList<TrackAsset> Tracks => _tracks;

        /// <summary>The end of the last clip, in seconds.</summary>
        public double duration
        {
            get
            {
                double end = 0;
                foreach (TrackAsset track in _tracks)
                {
                    foreach (TimelineClip clip in track.Clips)
                    {
                        end = System.Math.Max(end, clip.end);
                    }
                }
                return end;
            }
        }

        public T CreateTrack<T>(TrackAsset parent, string name) where T : TrackAsset, new()
        {
            var track = CreateInstance<T>();
            track.name = name;
            _tracks.Add(track);
            return track;
        }

        public override Playables.Playable CreatePlayable(Playables.PlayableGraph graph, GameObject owner)
        {
            return Playables.Playable.Null;
        }
    }

    public class TimelineClip
    {
        public double start;
        public double duration;
        public double easeInDuration;
        public double easeOutDuration;
        public Object asset;

        public double end => start + duration;

        /// <summary>0 outside the clip, rising over the ease-in and falling over the ease-out, 1 between.</summary>
        internal float WeightAt(double time)
        {
            if (time < start || time > end)
            {
                return 0f;
            }
            double weight = 1;
            if (easeInDuration > 0)
            {
                weight = System.Math.Min(weight, (time - start) / easeInDuration);
            }
            if (easeOutDuration > 0)
            {
                weight = System.Math.Min(weight, (end - time) / easeOutDuration);
            }
            return (float)weight;
        }
    }
}
