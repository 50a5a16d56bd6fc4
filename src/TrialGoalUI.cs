/*
 * Singleton HUD for the running trial: it shows goal text that arrives as TrialGoalUpdated events
 * and a countdown that Update renders as minutes:seconds. In the last five seconds the time pulses
 * once per second and may tint red. At zero it clears the timer, raises TrialTimerEnded and calls
 * OnTimerFinish once. EndTimer stops a running countdown without calling that callback.
 */
using System;
using Zalvavia;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class TrialGoalUI : Singleton<TrialGoalUI>
{
    [FormerlySerializedAs("textField")]
    [SerializeField]
    private TMP_Text timeField;

    [SerializeField]
    private TMP_Text goalField;

    [SerializeField]
    private CanvasGroup canvasGroup;

    /// <summary>
    /// Static facade over the instance field, so callers can set the finish callback without a
    /// reference.
    /// </summary>
    public static System.Action OnTimerFinish
    {
        get => Instance.OnTimerFinishI;
        set => Instance.OnTimerFinishI = value;
    }

    [SerializeField]
    private Audio.AudioEffect pulseSound;

    public static bool SetToRedWhenLow;

    private float _timeLeft;

    private Tween<float> _alphaTween;
    private Tween<float> _scaleTween;

    /// <summary>
    /// Next time-left threshold for a pulse: it starts at 5 and drops by one per pulse, so pulses
    /// fire near 5, 4, 3, 2 and 1 seconds left.
    /// </summary>
    private static float _nextPulseTime;
    private const float _pulseBeginTime = 5f;
    private const float _pulseStep = 1f;
    
    public System.Action OnTimerFinishI;

    private void Pulse()
    {
        if (_scaleTween)
            _scaleTween.Stop();


        _scaleTween = Tween.From(1.7f)
            .To(1f)
            .ForTime(0.28f)
            .WithType(TweenType.EaseOut);

        TweenUtility.TweenLocalScale(timeField.transform, _scaleTween);

        if (pulseSound)
            pulseSound.Play();
    }

    private void Awake()
    {
        canvasGroup.alpha = 0;
        timeField.text = string.Empty;
        goalField.text = string.Empty;

        EventCenter.AddListener<TrialGoalUpdated>(SetGoalText);
    }

    private void SetGoalText(TrialGoalUpdated e)
    {
        Instance.goalField.text = e.Goal;
    }

    public static void FadeIn()
    {
        if (Instance._alphaTween)
            Instance._alphaTween.Stop();

        Instance._alphaTween = Tween.From(0f)
            .To(1f)
            .ForTime(0.15f)
            .UnscaledTime();

        TweenUtility.TweenAlpha(Instance.canvasGroup, Instance._alphaTween);
    }

    public static void FadeOut()
    {
        if (Instance._alphaTween)
            Instance._alphaTween.Stop();

        Instance._alphaTween = Tween.From(1f)
            .To(0f)
            .ForTime(0.05f)
            .UnscaledTime();

        TweenUtility.TweenAlpha(Instance.canvasGroup, Instance._alphaTween);
    }

    public static void BeginTimer(float seconds)
    {
        Instance.timeField.color = Color.white;
        _nextPulseTime = _pulseBeginTime;
        Instance._timeLeft = seconds;
        EventCenter.Invoke<TrialTimerStarted>();
    }

    public static void EndTimer()
    {
        // Does nothing when no countdown is running, leaving the callback in place.
        if (Instance._timeLeft <= 0) return;
        Instance.CleanupTimer();
        Instance.OnTimerFinishI = null;
    }

    private void Update()
    {
        if (_timeLeft <= 0) return;

        _timeLeft -= Time.deltaTime;

        // One second is added so the display rounds up: 4.3 s left shows 0:05, and the final
        // fraction shows 0:01 rather than 0:00.
        var t = TimeSpan.FromSeconds(_timeLeft + 1);
        timeField.text = $"{(int)t.TotalMinutes}:{t.Seconds:00}";

        if (_timeLeft > 0 && _timeLeft <= _nextPulseTime)
        {
            _nextPulseTime--;

            // The tint deepens from light red to strong red as time left falls from 5 toward 0.
            if (SetToRedWhenLow)
                timeField.color = Color.Lerp(new Color(1f, 0.6f, 0.6f), new Color(1f, 0.3f, 0.3f),
                    (5f - _timeLeft) / 5f);

            Pulse();
        }

        if (!(_timeLeft <= 0)) return;

        CleanupTimer();
        OnTimerFinish();
        // Cleared so the callback fires once per timer.
        OnTimerFinishI = null;
    }

    private void CleanupTimer()
    {
        EventCenter.Invoke<TrialTimerEnded>();
        if (_alphaTween)
            _alphaTween.Stop();

        _timeLeft = 0;
        Instance.timeField.text = string.Empty;
    }
}
