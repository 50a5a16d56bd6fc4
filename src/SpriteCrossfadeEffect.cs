/*
 * Fades a SpriteRenderer's alpha with a tween built from the serialized duration, delay, curve and
 * loop settings, and starts it from OnEnable when playOnEnable is set. OnPlay stops any running
 * tween before creating a new one. OnStop halts the tween and can set the alpha to zero.
 */
using UnityEngine;
using UnityEngine.Serialization;
using Zalvavia;
using UltEvents;
using System;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteCrossfadeEffect : EffectBase
{
    [SerializeField, FormerlySerializedAs("playOnAwake")] bool playOnEnable = true;

    //handles
    SpriteRenderer _ren;
    /// <summary>
    /// Looks up the SpriteRenderer on first use and caches it; OnValidate fills the same cache in
    /// the editor.
    /// </summary>
    SpriteRenderer Ren { get { return _ren ?? (_ren = GetComponent<SpriteRenderer>()); } }

    //settings
    [SerializeField] float duration = 1;
    [SerializeField] float delay = 0;
    [SerializeField] AnimationCurve curve;
    [SerializeField] bool loop;
    [SerializeField] float multiplier = 1;
    [SerializeField] bool startFromZero;
    [SerializeField] bool stopToZero;
    /// <summary>
    /// When set, each play moves the new tween to a random progress between 0 and 1, so the fade
    /// begins partway through.
    /// </summary>
    [SerializeField] bool randomizeStartProgress;
    [SerializeField] UltEvent onFinished;

    //runtime
    Tween<float> _alphaTween;

    void OnValidate()
    {
        if (!_ren) _ren = GetComponent<SpriteRenderer>();
    }

    void OnEnable()
    {
        if (playOnEnable) Play();
    }

    protected override void OnPlay()
    {
        //kill previous
        if (_alphaTween) _alphaTween.Stop();

        //start from 0
        if (startFromZero) Ren.color = Ren.color.WithA(0);

        //create a tween
        _alphaTween = Tween.From(0f).To(multiplier).ForTime(duration).In(delay).WithCurve(curve).Callback(onFinished.Invoke);

        //set randomized progress
        if (randomizeStartProgress) _alphaTween.progress = UnityEngine.Random.Range(0f, 1f);

        //loop
        if (loop) _alphaTween.Loop(true);


        //tween
        Ren.TweenAlpha(_alphaTween);
    }

    protected override void OnStop()
    {
        //kill tween
        if (_alphaTween) _alphaTween.Stop();

        //stop to 0
        if (stopToZero) Ren.color = Ren.color.WithA(0);
    }

}
