// Stand-in for UnityEngine.Timeline.TrackAsset, ITimelineClipAsset and ClipCaps (Unity Timeline package): a track
// makes its mixer when asked; there is no timeline player.
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [System.Flags]
    public enum ClipCaps
    {
        None = 0,
        Looping = 1 << 0,
        Extrapolation = 1 << 1,
        ClipIn = 1 << 2,
        SpeedMultiplier = 1 << 3,
        Blending = 1 << 4,
        AutoScale = 1 << 5 | SpeedMultiplier,
        All = ~None
    }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }

    public abstract class TrackAsset : PlayableAsset
    {
        public bool muted { get; set; }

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
