// Stand-in for UnityEngine.Timeline.TrackAsset, ITimelineClipAsset and ClipCaps (Unity Timeline package): a track
// holds its clips and makes its mixer when the PlayableDirector asks.
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [System.Flags]
    public enum ClipCaps
    {
        Extrapolation = 1 << 1,
        Blending = 1 << 4
    }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }

    public abstract class TrackAsset : PlayableAsset
    {
        private readonly List<TimelineClip> _clips = new List<TimelineClip>();

        internal IReadOnlyList<TimelineClip> Clips => _clips;

        /// <summary>A new clip at the start of the track, holding a new asset of type T.</summary>
        public TimelineClip CreateClip<T>() where T : ScriptableObject, IPlayableAsset
        {
            var clip = new TimelineClip { asset = CreateInstance<T>(), duration = 1 };
            _clips.Add(clip);
            return clip;
        }

        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return Playable.Create(graph, inputCount);
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            return Playable.Null;
        }
    }
}
