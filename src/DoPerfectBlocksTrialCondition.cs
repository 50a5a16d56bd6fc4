/*
 * Counts the player's perfect blocks during a trial, adding Trigger to the player's
 * onDidPerfectBlock dynamic calls on BeginTracking and removing it on EndTracking.
 */
using Combat;
using UnityEngine;
using UnityEngine.Localization;

public class DoPerfectBlocksTrialCondition : TrialCondition
{
	public override bool ShouldLoop => true;

	protected override LocalizedString GenerateGoalString()
	{
		return new LocalizedString(TableName, "DoPerfectBlocksTrialCondition")
		{
			Arguments = new object[]{new { GoalValue }}
		};
	}

	public override void BeginTracking()
	{
		CurrentValue = 0;
		LevelManager.Player.onDidPerfectBlock.DynamicCalls += Trigger;
		UpdateGoalView();
	}
	
	public override void EndTracking()
	{
		LevelManager.Player.onDidPerfectBlock.DynamicCalls -= Trigger;
	}
	
	/// <summary>
	/// The Hit argument is ignored; every perfect block adds one, and OnSucceed fires once the
	/// count reaches GoalValue.
	/// </summary>
	private void Trigger(Hit h)
	{
		CurrentValue++;
		UpdateGoalView();
		
		if (CurrentValue >= GoalValue)
		{
			OnSucceed.Invoke();
		}
	}
}
