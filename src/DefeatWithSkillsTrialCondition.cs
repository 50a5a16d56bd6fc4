/*
 * Counts enemy deaths from spell hits, subscribing to EnemyDiedEventComb between BeginTracking and
 * EndTracking and invoking OnSucceed once the count reaches GoalValue.
 */
using Combat;
using UnityEngine.Localization;

public class DefeatWithSkillsTrialCondition : TrialCondition
{
	public override bool ShouldLoop => true;

	protected override LocalizedString GenerateGoalString()
	{
		return new LocalizedString(TableName, "DefeatWithSkillsTrialCondition")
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
		// A death with no last hit is skipped before isSpell is read.
		if (!c.LastHitReceived)
		{
			return;
		}
		
		if (!c.LastHitReceived.isSpell)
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
