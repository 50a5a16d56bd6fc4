/*
 * Tweens localScale from a 0.1 base by adding a 0 to 1 curved value to x and y, or to only one
 * axis. Each play stops the earlier tween and can loop or ignore timeScale.
 */
using Zalvavia;
using UnityEngine;

public class ScaleEffect : EffectBase
{
    [SerializeField] private AnimationCurve curve;
    [SerializeField] private float duration = 0.5f;
    [SerializeField] private bool loop;
    [SerializeField] private bool xOnly;
    [SerializeField] private bool yOnly;
    [SerializeField] private bool playOnAwake;
    [SerializeField] private bool unscaledTime;

    private Tween<float> _tween;

    private Vector3 _baseScale = new Vector3(0.1f, 0.1f, 0.1f);

    private void Awake()
    {
        if (playOnAwake) Play();
    }

    protected override void OnPlay()
    {
        if (_tween) _tween.Stop();
        
        // At value 1 the scale is (1.1, 1.1, 0.1). With xOnly, y gets 0 added and stays 0.1.
        _tween = Tween<float>.From(0f).To(1f).WithCurve(curve).ForTime(duration).ForValue(value =>
        {
            // The tween may keep calling after this component or its object is destroyed, so
            // writes are skipped then.
            if (this && transform)
                transform.localScale = _baseScale.PlusY(xOnly ? 0f : value).PlusX(yOnly ? 0f : value);
        });
        
        if (unscaledTime) _tween.UnscaledTime();
        if (loop) _tween.Loop();
        _tween.Begin();
    }

    protected override void OnStop()
    {
    }
}
