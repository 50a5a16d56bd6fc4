/*
 * Timeline track that drives Time.timeScale. Each clip holds a target scale. The mixer blends the
 * weighted clip scales and fills any remaining weight with the scale that was current when the
 * mixer was created. It restores that scale when the mixer is destroyed. Every mixer callback does
 * nothing while TimeManager.DBG_timeScaleLocked is set.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class TimeDilationBehaviour : PlayableBehaviour
{
    public float timeScale = 1f;
}

[Serializable]
public class TimeDilationClip : PlayableAsset, ITimelineClipAsset
{
    public TimeDilationBehaviour template = new TimeDilationBehaviour ();

    /// <summary>
    /// Clips may extrapolate past their ends and blend where they overlap.
    /// </summary>
    public ClipCaps clipCaps { get { return ClipCaps.Extrapolation | ClipCaps.Blending; } }

    public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
    {
        return ScriptPlayable<TimeDilationBehaviour>.Create (graph, template);
    }
}

public class TimeDilationMixerBehaviour : PlayableBehaviour
{
    private float m_OldTimeScale = 1f;

    public override void OnPlayableCreate (Playable playable)
    {
        if (TimeManager.DBG_timeScaleLocked) { return; }
        // The starting scale is captured once, when the graph creates the mixer, and serves as
        // both the fill value and the restore value.
        m_OldTimeScale = Time.timeScale;
    }

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        if (TimeManager.DBG_timeScaleLocked) { return; }
        
        int inputCount = playable.GetInputCount ();

        float timeScale = 0f;
        float totalWeight = 0f;

        for (int i = 0; i < inputCount; i++)
        {
            float inputWeight = playable.GetInputWeight (i);

            totalWeight += inputWeight;

            ScriptPlayable<TimeDilationBehaviour> inputPlayable =
                (ScriptPlayable<TimeDilationBehaviour>)playable.GetInput(i);
            TimeDilationBehaviour input = inputPlayable.GetBehaviour ();

            timeScale += inputWeight * input.timeScale;
        }

        // Example: one clip with scale 0.2 at weight 0.5 and a starting scale of 1 gives 0.5 * 0.2
        // + 1 * 0.5 = 0.6. With no active clips the total weight is 0, so the starting scale
        // applies.
        Time.timeScale = timeScale + m_OldTimeScale * (1f - totalWeight);
    }

    public override void OnPlayableDestroy (Playable playable)
    {
        if (TimeManager.DBG_timeScaleLocked) { return; }
        Time.timeScale = m_OldTimeScale;
    }
}

[TrackColor(0.855f, 0.8623f, 0.870f)]
[TrackClipType(typeof(TimeDilationClip))]
public class TimeDilationTrack : TrackAsset
{
    public override Playable CreateTrackMixer (PlayableGraph graph, GameObject go, int inputCount)
    {
        return ScriptPlayable<TimeDilationMixerBehaviour>.Create (graph, inputCount);
    }
}
