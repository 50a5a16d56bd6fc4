/*
 * Tweens the screen vignette in over durationIn on play and restores it over durationOut on stop,
 * each limited to 0.1–3 s in the inspector.
 */
using UnityEngine;

public class VignetteEffect : EffectBase
{
    [Range(0.1f, 3)]
    [SerializeField] private float durationIn = 0.5f;
    [Range(0.1f, 3)] [SerializeField] private float durationOut = 0.5f;
    
    protected override void OnPlay()
    {
        ScreenUtility.TweenVignetteForScenario(durationIn);
    }

    protected override void OnStop()
    {
        ScreenUtility.TweenVignetteRestore(durationOut);
    }
}
