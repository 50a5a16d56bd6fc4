/*
 * Flashes a post-processing Volume by tweening its weight from 0 to 1 along an animation curve. It
 * plays on enable, only when Play is called, or by itself every 6–16 seconds. In the automatic
 * mode, Update counts down _timeUntilFlash and calls Play. The OnPlay hook then registers with
 * ScreenUtility, replaces any running tween and drives bloomVolume.weight. OnStop halts the tween,
 * zeroes the weight and disables the component, so the automatic countdown pauses until the next
 * play.
 */
using Zalvavia;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class BloomFlashEffect : EffectBase
{
    [SerializeField] private AnimationCurve curve;
    [SerializeField] private AnimationCurve curve2;
    [SerializeField] private Volume bloomVolume;
    [SerializeField] private bool playOnEnable;
    [SerializeField] private bool playManuallyOnly;
    [SerializeField] private bool unscaledTime;
    [SerializeField] private bool endOnZero;
    [SerializeField] private bool overrideDuration;
    [SerializeField] private float durationOverride;
    [SerializeField] private bool randomBetweenTwoCurves = true;

    private Tween<float> _tween;
    private float _timeUntilFlash;

    public bool Running => _tween;
    
    private void Start()
    {
        // In on-enable or manual-only mode there is no random countdown, so the timer is left as
        // it is.
        if (playOnEnable || playManuallyOnly) return;
        
        _timeUntilFlash = Random.Range(6f, 16f);
    }

    private void OnEnable()
    {
        if (playOnEnable && !playManuallyOnly)
        {
            Play();
        }
    }

    private void Update()
    {
        if (playOnEnable || playManuallyOnly) return;

        // Counts down in scaled game time; a timer of 8 at 0.016 s per frame reaches zero after
        // about 500 frames.
        _timeUntilFlash -= Time.deltaTime;

        if (_timeUntilFlash <= 0)
        {
            // The delay is re-rolled before playing, so the next automatic flash comes 6–16 s
            // after this one.
            _timeUntilFlash = Random.Range(6f, 16f);
            Play();
        }
    }
    
    #region Non-Instance Base Hooks

    protected override void OnPlay()
    {
        ScreenUtility.RegisterBloom(this);
        
        // Start re-rolls the countdown in automatic mode, so a manual play also pushes back the
        // next automatic flash. Setting enabled re-enables Update after OnStop turned it off.
        Start();
        enabled = true;
        
        // Stopping the previous tween keeps two tweens from writing bloomVolume.weight at the same
        // time.
        if (_tween)
        {
            _tween.Stop();
        }
        
        // The duration is durationOverride when overrideDuration is set, otherwise 1.4–1.7 s.
        // Random.Range(0, 2) yields 0 or 1, so each curve has even odds. When the tween ends,
        // EndOnZero runs.
        _tween = Tween.From(0f).To(1f).ForTime(overrideDuration ? durationOverride : Random.Range(1.4f, 1.7f))
            .WithCurve(randomBetweenTwoCurves ? (Random.Range(0, 2) > 0 ? curve : curve2) : curve)
            .ForValue(x =>
            {
                bloomVolume.weight = x;
            }).Callback(EndOnZero);

        if (unscaledTime)
        {
            _tween.UnscaledTime();
        }
        
        _tween.Begin();
    }

    private void EndOnZero()
    {
        // Without endOnZero, the weight stays at the curve's final value after the flash.
        if (endOnZero)
        {
            bloomVolume.weight = 0f;
        }
    }

    protected override void OnStop()
    {
        if (_tween)
        {
            _tween.Stop();
            _tween = null;
            
            // The weight is zeroed here only when a tween was held; EndOnZero below may zero it as
            // well.
            bloomVolume.weight = 0f;
        }
        
        EndOnZero();
        
        // Disabling stops Update, so automatic flashes cease until OnPlay sets enabled again.
        enabled = false;
    }
    
    #endregion
}
