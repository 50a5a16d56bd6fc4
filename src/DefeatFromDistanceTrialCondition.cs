/*
 * Counts enemy deaths far from the player, subscribing to EnemyDiedEventComb between BeginTracking
 * and EndTracking and invoking OnSucceed once the count reaches GoalValue.
 */
using Combat;
using UnityEngine;
using UnityEngine.Localization;

public class DefeatFromDistanceTrialCondition : TrialCondition
{
	private const int DISTANCE = 4;

	protected override LocalizedString GenerateGoalString()
	{
		return new LocalizedString(TableName, "DefeatFromDistanceTrialCondition")
		{
			Arguments = new object[]{new { GoalValue, DISTANCE }}
		};
	}

	public override bool ShouldLoop => true;
	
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
		// Squared distances are compared: a death 50 units away (2500 < 7744) is ignored, one 100
		// away (10000) counts.
		if ((c.Position - LevelManager.Player.Position).sqrMagnitude < Mathf.Pow(88, 2))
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
