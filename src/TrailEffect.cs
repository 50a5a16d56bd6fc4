/*
 * Fades the trail material's alpha from 0 to 1, shaped by curve, over duration seconds after delay
 * whenever the effect plays, and stops that fade on stop.
 */
using Zalvavia;
using UnityEngine;

[RequireComponent(typeof(TrailRenderer))]
public class TrailEffect : EffectBase
{
    private TrailRenderer _ren;
    private Material _mat;

    [SerializeField]
    private float delay;
    [SerializeField]
    private float duration = 1f;
    [SerializeField]
    private AnimationCurve curve;

    [SerializeField]
    private bool playOnEnable = true;

    private Tween<float> _alphaTween;

    private bool _awaken;

    private void Awake()
    {
        if (_awaken) return;
        _awaken = false;
        _ren = GetComponent<TrailRenderer>();
        _mat = _ren.material;
    }

    private void OnEnable()
    {
        if (playOnEnable)
            Play();
    }

    protected override void OnPlay()
    {
        // Fetches _ren and _mat before they are tweened.
        Awake();
        // Stopping the earlier fade keeps two tweens from driving the same alpha.
        if (_alphaTween) _alphaTween.Stop();
        _alphaTween = Tween.From(0f).To(1f).ForTime(duration).In(delay).WithCurve(curve);
        TweenUtility.TweenAlpha(_mat, _alphaTween);
    }

    protected override void OnStop()
    {
        if (_alphaTween) _alphaTween.Stop();
    }
}
