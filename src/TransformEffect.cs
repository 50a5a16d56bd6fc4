/*
 * Offsets a transform's local position along a curve-driven tween, scaled separately in X and Y,
 * around the position captured in Awake. Play starts the tween either at once or after a coroutine
 * delay in scaled or real time. Stop cancels both the pending delay and the tween, and can return
 * the object to its captured position. With playOnEnable, the effect starts on enable and stops on
 * disable.
 */
using Zalvavia;
using System.Collections;
using UltEvents;
using UnityEngine;
using UnityEngine.Serialization;

public class TransformEffect : EffectBase
{

    [SerializeField] float duration = .5f;
    [SerializeField, FormerlySerializedAs("curveY")] AnimationCurve curve;
    [SerializeField, Range(0f, 1f)] float startOffset;

    
    [SerializeField, FormerlySerializedAs("amplitude")] float amplitudeY = 1;
    [SerializeField] float amplitudeX = 1;
    [SerializeField] float delay = 0;
    [SerializeField] bool loop = false;
    [SerializeField] bool restoreOnStop;
    [SerializeField] bool unscaledTime;
    [SerializeField] UltEvent onFinish;

    [SerializeField, FormerlySerializedAs("playOnAwake")] bool playOnEnable;

    Tween<float> _tween;
    Vector3 _origin;
    Coroutine _wait;

    //a bit of an issue: if the local position changes, we do not update _origin
    //just as well JUST DON'T ANIMATE LOCAL POSITION THESE WAY ALONG WITH SOMETHING ELSE
    void Awake()
    {
        _origin = transform.localPosition;
    }

    void OnEnable () {

        if (playOnEnable) Play();
	}

    protected override void OnPlay()
    {
        // The wait ends without playing if the GameObject is deactivated.
        if (delay > 0)
            _wait = StartCoroutine(Wait());
        else
            DoPlay();
    }

    IEnumerator Wait()
    {
        // The cast to object is needed because the two branches have different types. With
        // unscaledTime, the delay uses real time, so it still elapses when Time.timeScale is 0.
        yield return unscaledTime ? (object)new WaitForSecondsRealtime(delay) : new WaitForSeconds(delay);
        DoPlay();
    }

    void DoPlay()
    {
        //interrupt
        if (_tween)
            _tween.Stop();

        _tween = Tween<float>.From(0f).To(1).WithCurve(curve).ForTime(duration).At(startOffset);
        if (restoreOnStop) _tween.Callback(() => transform.localPosition = _origin);
        if (loop) _tween.Loop(true);
        if (unscaledTime) _tween.UnscaledTime();
        if (onFinish != null) _tween.Callback(onFinish.Invoke);

        transform.TweenLocalPositionRelative(_tween, new Vector2(amplitudeX, amplitudeY));
    }

    void OnDisable()
    {
        if (playOnEnable) Stop();
    }

    protected override void OnStop()
    {
        // Cancels a delay that is still waiting, so DoPlay does not start after Stop.
        if (_wait != null) StopCoroutine(_wait);
        _wait = null;
        if (_tween) _tween.Stop();
        if (restoreOnStop)
            transform.localPosition = _origin;
    }

}
