/*
 * Tweens the attached Volume's weight from 0 to multiplier over duration after delay, shaped by
 * curve, and calls onFinished at the end. The EffectBase hooks OnPlay and OnStop start and stop
 * the tween. OnEnable caches the Volume and plays if playOnEnable is set. Options can zero the
 * weight first, start at a random point, or loop.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UltEvents;
using Zalvavia;

[RequireComponent(typeof(Volume))]
public class VolumeEffect : EffectBase
{
    [SerializeField] float duration = 1f;
    [SerializeField] float delay;
    [SerializeField] float multiplier = 1;
    [SerializeField] AnimationCurve curve;
    [SerializeField] bool playOnEnable = true;
    [SerializeField] bool loop;
    [SerializeField] bool startFromZero;
    [SerializeField] bool randomizeStartProgress;
    [SerializeField] UltEvent onFinished;
    Volume _vol;
    Tween<float> _wghtTween;

    void OnEnable()
    {
        _vol = GetComponent<Volume>();
        if (playOnEnable)
            Play();
    }

    protected override void OnPlay()
    {
        // Stops the earlier tween so only one drives the weight.
        if (_wghtTween)
            _wghtTween.Stop();

        if(startFromZero)
            _vol.weight = 0;
        
        _wghtTween = Tween.From(0f).To(multiplier).ForTime(duration).In(delay).WithCurve(curve).Callback(onFinished.Invoke);
        if (randomizeStartProgress)
            _wghtTween.progress = UnityEngine.Random.Range(0f, 1f);
        if (loop)
            _wghtTween.Loop(true);
        _vol.TweenVolumeWeight(_wghtTween);
    }

    protected override void OnStop()
    {
        if (_wghtTween)
            _wghtTween.Stop();
    }
}
