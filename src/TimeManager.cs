using UnityEngine;

/// <summary>
/// Owns Time.timeScale: pausing, hit-stop freezes measured in physics ticks, and slow motion that follows a curve over
/// its normalized duration. Its one instance is made on first use and kept across scene loads.
/// </summary>
public class TimeManager : MonoBehaviour
{
    /// <summary>
    /// When set, nothing here or in the time dilation track touches Time.timeScale.
    /// </summary>
    public static bool DBG_timeScaleLocked;

    /// <summary>
    /// Whether the time scale goes back to 1 when a slow motion runs out; each SlowMotion call sets it back to true.
    /// </summary>
    public static bool ShouldRestoreTimeOnSlowMoEnd = true;

    public static float GlobalTimeSinceStartup => Time.unscaledTime;

    private static TimeManager _instance;

    private bool _paused;
    private float _freezeUntil;
    private AnimationCurve _slowMotionCurve;
    private float _slowMotionStart;
    private float _slowMotionDuration;
    private float _flowScale = 1f;
    private bool _frozen;

    private static TimeManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("TimeManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<TimeManager>();
            }
            return _instance;
        }
    }

    public static void PauseTime()
    {
        Instance._paused = true;
        Instance.Apply();
    }

    public static void ResumeTime()
    {
        Instance._paused = false;
        Instance.Apply();
    }

    /// <summary>
    /// Unpauses and ends any freeze and slow motion: time flows at scale 1 again.
    /// </summary>
    public static void RestoreTimeFlow()
    {
        var tm = Instance;
        tm._paused = false;
        tm._freezeUntil = 0;
        tm._slowMotionCurve = null;
        tm._flowScale = 1f;
        tm.Apply();
    }

    /// <summary>
    /// Stops time for the given number of fixed ticks of real time; a longer freeze already running is kept.
    /// </summary>
    public static void FreezeTicks(float ticks)
    {
        var tm = Instance;
        tm._freezeUntil = Mathf.Max(tm._freezeUntil, Time.unscaledTime + ticks * Time.fixedDeltaTime);
        tm.Apply();
    }

    /// <summary>
    /// Scales time by the curve, evaluated from 0 to 1 over the duration in real seconds.
    /// </summary>
    public static void SlowMotion(float duration, AnimationCurve timeScale)
    {
        var tm = Instance;
        ShouldRestoreTimeOnSlowMoEnd = true;
        tm._slowMotionCurve = timeScale;
        tm._slowMotionStart = Time.unscaledTime;
        tm._slowMotionDuration = duration;
        tm._flowScale = timeScale.Evaluate(0);
        tm.Apply();
    }

    public static void StopSlowMotion()
    {
        var tm = Instance;
        tm._slowMotionCurve = null;
        tm._flowScale = 1f;
        tm.Apply();
    }

    private void Update()
    {
        if (_slowMotionCurve == null && !_frozen)
        {
            return;
        }
        if (_slowMotionCurve != null)
        {
            float t = _slowMotionDuration > 0 ? (Time.unscaledTime - _slowMotionStart) / _slowMotionDuration : 1f;
            if (t >= 1f)
            {
                _flowScale = ShouldRestoreTimeOnSlowMoEnd ? 1f : _slowMotionCurve.Evaluate(1f);
                _slowMotionCurve = null;
            }
            else
            {
                _flowScale = _slowMotionCurve.Evaluate(t);
            }
        }
        Apply();
    }

    private void Apply()
    {
        if (DBG_timeScaleLocked)
        {
            return;
        }
        _frozen = Time.unscaledTime < _freezeUntil;
        Time.timeScale = _paused || _frozen ? 0f : _flowScale;
    }
}
