/*
 * Base for trial goals that count toward a target. Subclasses supply the localized goal text,
 * start and stop tracking, and report through OnSucceed or OnFail. UpdateGoalView publishes the
 * goal text, with a current/goal counter, as an event for the UI.
 */
using UnityEngine;
using UnityEngine.Localization;

public abstract class TrialCondition : MonoBehaviour
{
    public System.Action OnSucceed;
    public System.Action OnFail;
    [SerializeField] private int goalValue;
    [SerializeField] private int currentValue;
    protected const string TableName = "Trials";
    [SerializeField] private LocalizedString extraInfoLocalizedString;

    public System.Action<Combat.Combatant> EnemyDiedEventComb;
    public System.Action ItemCollectedEvent;

    protected int GoalValue => goalValue;

    protected int CurrentValue
    {
        get => currentValue;
        set => currentValue = value;
    }

    private LocalizedString GoalLocalizedString { get; set; }
    private LocalizedString ExtraInfoLocalizedString => extraInfoLocalizedString;

    public string GoalString => GoalLocalizedString.GetLocalizedString();

    public string ExtraInfo =>
        extraInfoLocalizedString != null && !ExtraInfoLocalizedString.IsEmpty
            ? ExtraInfoLocalizedString.GetLocalizedString()
            : null;

    public abstract bool ShouldLoop { get; }
    protected virtual bool ShowGoalValueProgress => true;

    public abstract void BeginTracking();
    public abstract void EndTracking();

    protected virtual void Start()
    {
        // GoalString throws until this runs, because the property is still null before Start.
        GoalLocalizedString = GenerateGoalString();
    }

    protected void UpdateGoalView()
    {
        var goalString = GoalString;

        // Goal 5 at count 2 gives "<goal> (2/5)"; a goal of 0 or less shows the text alone.
        if (ShowGoalValueProgress && GoalValue > 0)
            goalString = $"{goalString} ({CurrentValue}/{GoalValue})";
        
        EventCenter.Invoke(new TrialGoalUpdated(goalString));
    }

    protected abstract LocalizedString GenerateGoalString();
}
