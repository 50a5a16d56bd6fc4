/*
 * Disables dashing for the length of a trial: BeginTracking resets the count, stops dash
 * regeneration and spends all dash charge, EndTracking lets it regenerate again, and this class
 * never invokes OnSucceed.
 */
using UnityEngine.Localization;

public class DashDisabledTrialCondition : TrialCondition
{
	public override bool ShouldLoop => false;

	protected override LocalizedString GenerateGoalString()
	{
		return new LocalizedString(TableName, "DashDisabledTrialCondition");
	}

	public override void BeginTracking()
	{
		CurrentValue = 0;
		LevelManager.Player.Dash.CanRegenerate = false;
		LevelManager.Player.Dash.SpendAll();
		UpdateGoalView();
	}

	public override void EndTracking()
	{
		LevelManager.Player.Dash.CanRegenerate = true;
	}
}
