/*
 * Drives a screen overlay through ScreenUtility, using either a fixed color or a gradient, with a
 * tween that runs from 0 to 1 over duration and is shaped by curve. Playing may first wait for
 * delay in a coroutine, and stopping cancels that wait and stops the current tween. The
 * unscaledTime flag governs both the delay and the tween.
 */
using Zalvavia;
using System.Collections;
using UnityEngine;

public class ScreenOverlayEffect : EffectBase
{
    #region Fields

    private Tween<float> _tween;
    private Coroutine _wait;

    [SerializeField] private float duration = 0.5f;
    [SerializeField] private bool unscaledTime = true;

    [SerializeField] private bool useGradient;

    [ColorUsage(false)]
    [SerializeField] private Color color;
    [SerializeField] private Gradient gradient;
    [SerializeField] private AnimationCurve curve;

    [SerializeField] private float delay;
    [SerializeField] private bool playOnEnable;
    [SerializeField] private bool overrideCurrent;

    #endregion

    #region Methods

    private void OnEnable()
    {
        if (playOnEnable)
            Play();
    }
    protected override void OnPlay()
    {
        // Any positive delay goes through DelayOnPlay; zero or a negative value plays at once.
        if (delay > 0)
            _wait = StartCoroutine(DelayOnPlay());
        else
            DoPlay();
    }
    private void DoPlay()
    {
        // A new tween is built on every play and replaces the stored one, so OnStop reaches only
        // the most recent.
        _tween = Tween.From(0f).To(1f).ForTime(duration).WithCurve(curve);
        
        if (unscaledTime) _tween.UnscaledTime();

        // overrideCurrent is passed to ScreenUtility unchanged in both branches.
        if (useGradient)
            ScreenUtility.PlayOverlayGradient(gradient, _tween, overrideCurrent);
        else
            ScreenUtility.PlayOverlayColor(color, _tween, overrideCurrent);
    }
    protected override void OnStop()
    {
        if (_wait != null) StopCoroutine(_wait);
        _wait = null;
        // The tween is stopped only if it tests true.
        if (_tween) _tween.Stop();
    }
    /// <summary>
    /// The delay uses real time when unscaledTime is set; otherwise scaled time, which waits while the game is paused.
    /// </summary>
    private IEnumerator DelayOnPlay()
    {
        yield return unscaledTime ? (object)new WaitForSecondsRealtime(delay) : new WaitForSeconds(delay);
        DoPlay();
    }

    #endregion
}
