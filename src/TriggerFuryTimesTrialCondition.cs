/*
 * A trial goal met by filling the player's fury a set number of times. Tracking resets the count
 * and subscribes to the fury-full callback; each fill updates the shown progress, and reaching the
 * goal reports success.
 */
using UnityEngine;
using UnityEngine.Localization;

public class TriggerFuryTimesTrialCondition : TrialCondition
{
    public override bool ShouldLoop => true;
    
    protected override LocalizedString GenerateGoalString()
    {
        var l = new LocalizedString(TableName, "TriggerFuryTimesTrialCondition");
        l.Arguments = new object[] { new {GoalValue} };
        return l;
    }

    public override void BeginTracking()
    {
        CurrentValue = 0;
        LevelManager.Player.Fury.onBecomeFull.DynamicCalls += Trigger;
        UpdateGoalView();
    }

    public override void EndTracking()
    {
        LevelManager.Player.Fury.onBecomeFull.DynamicCalls -= Trigger;
    }

    private void Trigger()
    {
        CurrentValue++;
        UpdateGoalView();
        
        if (CurrentValue >= GoalValue)
            OnSucceed();
    }
}
