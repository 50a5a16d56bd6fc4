/*
 * Counts enemy deaths not caused by a player hit, subscribing to EnemyDiedEventComb between
 * BeginTracking and EndTracking and invoking OnSucceed once the count reaches GoalValue.
 */
using Combat;
using UnityEngine;
using UnityEngine.Localization;

public class DefeatIndirectlyTrialCondition : TrialCondition
{
	public override bool ShouldLoop => true;

	protected override LocalizedString GenerateGoalString()
	{
		return new LocalizedString(TableName, "DefeatIndirectlyTrialCondition")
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
		// Only deaths whose last hit came from the player faction are excluded; a death with no
		// recorded last hit counts.
		if (c.LastHitReceived != null && c.LastHitReceived.Faction == Faction.Player)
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
