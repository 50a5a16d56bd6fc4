/*
 * Counts deaths of enemies that are themselves airborne, subscribing to EnemyDiedEventComb between
 * BeginTracking and EndTracking and invoking OnSucceed once the count reaches GoalValue.
 */
using Combat;
using UnityEngine.Localization;

public class DefeatMidAirTrialCondition : TrialCondition
{
	public override bool ShouldLoop => true;

	protected override LocalizedString GenerateGoalString()
	{
		return new LocalizedString(TableName, "DefeatMidAirTrialCondition")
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
		// This checks the dying combatant's own grounded state, not the player's.
		if (c.IsGrounded)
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
