/*
 * Fades all alpha keys of a LineRenderer gradient from startAlpha to endAlpha with a tween. The
 * tween can be delayed, curved, looped or started at a random point. onFinished is passed to the
 * tween as its callback.
 */
using Zalvavia;
using UltEvents;
using UnityEngine;
using UnityEngine.Serialization;

public class LineCrossfadeEffect : EffectBase
{
    private LineRenderer _ren;
    
    [SerializeField] private float startAlpha;
    [SerializeField] private float endAlpha = 1f;
    [SerializeField] private float duration = 1f;
    [SerializeField] private float delay;
    [SerializeField] [FormerlySerializedAs("playOnAwake")] private bool playOnEnable = true;
    [SerializeField] private AnimationCurve curve;
    [SerializeField] private bool loop;
    [SerializeField] private bool randomizeStartProgress;
    [SerializeField] private UltEvent onFinished;
    
    private Tween<float> _alphaTween;

    private void OnEnable()
    {
        // The renderer is fetched on every enable, before Play, because SetAlpha needs it.
        _ren = GetComponent<LineRenderer>();
        if (playOnEnable) Play();
    }

    protected override void OnPlay()
    {
        // Applying startAlpha right away keeps the old alpha from showing during the delay.
        SetAlpha(startAlpha);
        _alphaTween = Tween.From(startAlpha).To(endAlpha).ForTime(duration).In(delay).WithCurve(curve).Callback(onFinished.Invoke).ForValue(SetAlpha);
        // Progress is a random value in [0, 1], so looping lines sharing this effect fall out of
        // step.
        if (randomizeStartProgress) _alphaTween.progress = Random.Range(0f, 1f);
        if (loop) _alphaTween.Loop();
        _alphaTween.Begin();
    }
    
    private void SetAlpha(float a)
    {
        // The gradient and its key array are fetched, changed and assigned back. Edits to the
        // fetched copies don't reach the renderer until they are reassigned.
        Gradient gradient = _ren.colorGradient;
        GradientAlphaKey[] alphaKeys = gradient.alphaKeys;
        for (int i = 0; i < alphaKeys.Length; i++) alphaKeys[i].alpha = a;
        gradient.alphaKeys = alphaKeys;
        _ren.colorGradient = gradient;
    }

    protected override void OnStop()
    {
        // The tween exists only after a play, so this checks it before stopping.
        if (_alphaTween) _alphaTween.Stop();
    }
}
