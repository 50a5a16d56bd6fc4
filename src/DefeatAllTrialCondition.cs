/*
 * Supplies only the goal text; both tracking methods are empty, so this class neither counts
 * progress nor invokes OnSucceed.
 */
using UnityEngine.Localization;

public class DefeatAllTrialCondition : TrialCondition
{
	protected override LocalizedString GenerateGoalString()
	{
		return new LocalizedString(TableName, "DefeatAllTrialCondition");
	}

	public override bool ShouldLoop => false;
	
	public override void BeginTracking()
	{
		
	}
	
	public override void EndTracking()
	{
		
	}
}
