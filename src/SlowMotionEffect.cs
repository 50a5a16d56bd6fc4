/*
 * Starts a timed slow motion through TimeManager using a time-scale curve; on stop it ends the
 * slow motion early only when revertOnFinish is set.
 */
using UnityEngine;

public class SlowMotionEffect : EffectBase
{
    [SerializeField] private bool revertOnFinish = true;
    [SerializeField] private float duration;
    [SerializeField] private AnimationCurve timeScale;
    protected override void OnPlay()
    {
        TimeManager.SlowMotion(duration, timeScale);
        TimeManager.ShouldRestoreTimeOnSlowMoEnd = revertOnFinish;
    }

    protected override void OnStop()
    {
        if(revertOnFinish)
            TimeManager.StopSlowMotion();
    }
}
