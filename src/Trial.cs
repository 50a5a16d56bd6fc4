/*
 * Runs a single trial: a delayed start, optionally after turning an arena on, then a
 * TrialCondition and an optional timer that decide a win or a loss. Begin leads through BeginInit
 * and BeginCor, which waits delayBeforeStart, to BeginInternal, which publishes start events,
 * swaps the toggleables and subscribes to the condition and the timer. Win and Lose record the
 * elapsed time, run Cleanup, invoke their UltEvent, and then LateCleanup publishes TrialEndEvent
 * and turns the arena off. Three conditions are also defined: survive, which loops and tracks
 * nothing; a hit limit, which fails; and reaching a combo, which succeeds.
 */
using System.Collections;
using Combat;
using UltEvents;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Serialization;

public class Trial : MonoBehaviour
{
    protected enum TimerType
    {
        None,
        DefeatTimer,
        VictoryTimer
    }

    [SerializeField] private LocalizedString displayName;
    [SerializeField] private bool useArena;
    [SerializeField] protected float delayBeforeStart = 0.5f;
    /// <summary>
    /// Seconds given to the goal UI timer; TimeLimit reports 0 when timerType is None.
    /// </summary>
    [FormerlySerializedAs("timerTime")][SerializeField] protected int timeLimit = 60;
    [SerializeField] private GameObject toggleables;
    [SerializeField] private GameObject toggleablesInverse;
    [SerializeField] private Arena arena;
    [SerializeField] private CombatMusicIntensity musicIntensity = CombatMusicIntensity.Light;

    public UltEvent onComplete;
    public UltEvent onLose;

    /// <summary>
    /// With DefeatTimer the trial is lost when the UI timer finishes; with VictoryTimer it is won.
    /// </summary>
    [SerializeField] protected TimerType timerType;
    [SerializeField] private Reward reward;
    
    /// <summary>
    /// Found lazily by TrialCondition, or assigned by subclasses such as Fight.
    /// </summary>
    protected TrialCondition _trialCondition;

    private TrialGroup _owner;

    private float _timeStarted;

    protected TrialCondition TrialCondition => _trialCondition ??= GetComponent<TrialCondition>();

    public float TimeElapsed { get; private set; }
    public Reward Reward => reward;
    public string DisplayName => displayName.GetLocalizedString();
    public CombatMusicIntensity MusicIntensity => musicIntensity;
    public int TimeLimit => timerType is not TimerType.None ? timeLimit : 0;
    public string GoalString => TrialCondition.GoalString;
    public string ExtraInfo => TrialCondition.ExtraInfo;

    /// <summary>
    /// Sets the idle state, with toggleables hidden and the inverse shown; BeginInternal swaps
    /// them.
    /// </summary>
    protected virtual void Awake()
    {
        if (toggleables)
        {
            toggleables.SetActive(false);
        }

        if (toggleablesInverse)
        {
            toggleablesInverse.SetActive(true);
        }
    }

    /// <summary>
    /// If the arena is required and off, the start waits for arena.onReady; LateCleanup removes
    /// that handler.
    /// </summary>
    public void Begin()
    {
        if (useArena && arena && !arena.On)
        {
            arena.onReady.DynamicCalls += BeginInit;
            arena.TurnOn();
            return;
        }

        BeginInit();
    }

    private void BeginInit()
    {
        StartCoroutine(BeginCor());
    }

    private IEnumerator BeginCor()
    {
        yield return new WaitForSeconds(delayBeforeStart);
        BeginInternal();
    }

    protected virtual void BeginInternal()
    {
        // Stores the trial's position as the player's LastSafeGroundPosition.
        LevelManager.Player.LastSafeGroundPosition = transform.position;
        
        // An abandon request from the trial group counts as a loss; Cleanup removes this listener.
        EventCenter.AddListener<TrialGroupSubmittedTrialAbandonEvent>(Abandon);
        
        EventCenter.Invoke(new TrialGoalUpdated(string.Empty));
        EventCenter.Invoke(new TrialStartEvent(this));
        
        if (toggleables)
        {
            toggleables.SetActive(true);
        }

        if (toggleablesInverse)
        {
            toggleablesInverse.SetActive(false);
        }
        
        // Start time for TimeElapsed in Win and Lose.
        _timeStarted = Time.time;

        TrialCondition.BeginTracking();
        TrialCondition.OnFail += Lose;
        TrialCondition.OnSucceed += Win;
        
        TrialGoalUI.FadeIn();
        
        switch (timerType)
        {
            case TimerType.DefeatTimer:
                TrialGoalUI.BeginTimer(timeLimit);
                TrialGoalUI.OnTimerFinish += Lose;
                TrialGoalUI.SetToRedWhenLow = true;
                break;
            case TimerType.VictoryTimer:
                TrialGoalUI.BeginTimer(timeLimit);
                TrialGoalUI.OnTimerFinish += Win;
                TrialGoalUI.SetToRedWhenLow = false;
                break;
            case TimerType.None:
                break;
        }
    }

    private void Abandon(TrialGroupSubmittedTrialAbandonEvent a)
    {
        Lose();
    }

    /// <summary>
    /// onLose listeners see the trial already cleaned up, but TrialEndEvent is not yet published.
    /// </summary>
    protected void Lose()
    {
        TimeElapsed = Time.time - _timeStarted;
        Cleanup();
        onLose.Invoke();
        LateCleanup();
    }
    
    protected void Win()
    {
        TimeElapsed = Time.time - _timeStarted;
        Cleanup();
        onComplete.Invoke();
        LateCleanup();
    }

    /// <summary>
    /// Undoes BeginInternal's subscriptions; Fight overrides it to also kill remaining enemies.
    /// </summary>
    protected virtual void Cleanup()
    {
        TrialCondition.EndTracking();
        TrialCondition.OnFail -= Lose;
        TrialCondition.OnSucceed -= Win;
        
        if (toggleables)
        {
            toggleables.SetActive(false);
        }
        
        // The timer is ended only when a timer type was set.
        if (timerType is not TimerType.None)
            TrialGoalUI.EndTimer();
        
        EventCenter.RemoveListener<TrialGroupSubmittedTrialAbandonEvent>(Abandon);
        
        TrialGoalUI.FadeOut();
    }

    private void LateCleanup()
    {
        EventCenter.Invoke(new TrialEndEvent(this));

        // Only trials using an arena turn it off.
        if (useArena)
        {
            arena.onReady.DynamicCalls -= BeginInit;
            arena.TurnOff();
        }
    }
}

/// <summary>
/// Tracks nothing and never decides the result, but loops, so Fight restarts its waves until a
/// victory timer wins.
/// </summary>
public class SurviveTrialCondition : TrialCondition
{
    protected override LocalizedString GenerateGoalString()
    {
        return new LocalizedString(TableName, "SurviveTrialCondition");
    }

    public override bool ShouldLoop => true;

    public override void BeginTracking()
    {
    }

    public override void EndTracking()
    {
    }
}

/// <summary>
/// Counts the hits the player receives and fails on reaching GoalValue while the player is alive;
/// for example, GoalValue 3 fails on the third hit. It never succeeds.
/// </summary>
public class HitsReceivedLimitTrialCondition : TrialCondition
{
    public override bool ShouldLoop => false;

    protected override LocalizedString GenerateGoalString()
    {
        var str = new LocalizedString(TableName, "HitsReceivedLimitTrialCondition");
        str.Arguments = new object[] { new { GoalValue } };
        return str;
    }

    public override void BeginTracking()
    {
        CurrentValue = 0;
        
        UpdateGoalView();
        
        LevelManager.Player.onHitReceived.DynamicCalls += Trigger;
    }

    public override void EndTracking()
    {
        LevelManager.Player.onHitReceived.DynamicCalls -= Trigger;
    }

    private void Trigger(Hit h)
    {
        ++CurrentValue;
        UpdateGoalView();
        
        if (CurrentValue >= GoalValue && !LevelManager.Player.IsDead)
        {
            OnFail.Invoke();
        }
    }
}

/// <summary>
/// Reads the current combo on each increment and succeeds once it reaches GoalValue; ShouldLoop
/// keeps Fight restarting its waves until then.
/// </summary>
public class ReachComboTrialCondition : TrialCondition
{
    public override bool ShouldLoop => true;

    protected override bool ShowGoalValueProgress => false;
    protected override LocalizedString GenerateGoalString()
    {
        var str = new LocalizedString(TableName, "ReachComboTrialCondition");
        str.Arguments = new object[] { new { GoalValue } };
        return str;
    }

    public override void BeginTracking()
    {
        CurrentValue = 0;
        EventCenter.AddListener<ComboCounterAddedEvent>(Trigger);
        UpdateGoalView();
    }

    public override void EndTracking()
    {
        EventCenter.RemoveListener<ComboCounterAddedEvent>(Trigger);
    }

    private void Trigger(ComboCounterAddedEvent e)
    {
        CurrentValue = ComboCounter.CurrentCombo;

        if (CurrentValue >= GoalValue)
        {
            OnSucceed.Invoke();
        }
    }
}
