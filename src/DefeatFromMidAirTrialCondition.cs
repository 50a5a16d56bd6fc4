/*
 * Counts enemy deaths while the player is airborne, subscribing to EnemyDiedEventComb between
 * BeginTracking and EndTracking and invoking OnSucceed once the count reaches GoalValue.
 */
using Combat;
using UnityEngine.Localization;

public class DefeatFromMidAirTrialCondition : TrialCondition
{
	public override bool ShouldLoop => true;

	protected override LocalizedString GenerateGoalString()
	{
		return new LocalizedString(TableName, "DefeatFromMidAirTrialCondition")
		{
			Arguments = new object[]{new { GoalValue }}
		};
	}

	public override void BeginTracking()
	{
		CurrentValue = 0;
		EnemyDiedEventComb += Trigger;
		UpdateGoalView();
	}
	
	public override void EndTracking()
	{
		EnemyDiedEventComb -= Trigger;
	}
	
	private void Trigger(Combatant c)
	{
		// The player's grounded state is read when the death event arrives.
		if (LevelManager.Player.IsGrounded)
		{
			return;
		}
		
		CurrentValue++;
		UpdateGoalView();
		
		if (CurrentValue >= GoalValue)
		{
			OnSucceed.Invoke();
		}
	}
}
