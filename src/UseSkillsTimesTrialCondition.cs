/*
 * A trial goal met by using skills a set number of times. Tracking resets the count and listens
 * for PlayerUsedSkillEvent; each use updates the shown progress, reaching the goal reports
 * success, and EndTracking removes the listener.
 */
using UnityEngine;
using UnityEngine.Localization;

public class UseSkillsTimesTrialCondition : TrialCondition
{
    public override bool ShouldLoop => true;
    
    protected override LocalizedString GenerateGoalString()
    {
        var l = new LocalizedString(TableName, "UseSkillsTimesTrialCondition");
        l.Arguments = new object[] { new {GoalValue} };
        return l;
    }

    public override void BeginTracking()
    {
        CurrentValue = 0;
        EventCenter.AddListener<PlayerUsedSkillEvent>(Trigger);
        UpdateGoalView();
    }

    public override void EndTracking()
    {
        EventCenter.RemoveListener<PlayerUsedSkillEvent>(Trigger);
    }

    private void Trigger(PlayerUsedSkillEvent a)
    {
        CurrentValue++;
        UpdateGoalView();
        
        if (CurrentValue >= GoalValue)
            OnSucceed();
    }
}
