// Stand-in for UnityEngine.Timeline.TrackAsset, ITimelineClipAsset and ClipCaps (Unity Timeline package): a track
// makes its mixer when asked; there is no timeline player.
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
