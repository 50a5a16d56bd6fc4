/*
 * Counts enemy deaths from player-faction reflectable projectiles, subscribing to
 * EnemyDiedEventComb between BeginTracking and EndTracking and invoking OnSucceed once the count
 * reaches GoalValue.
 */
using Combat;
using UnityEngine.Localization;

public class DefeatWithDeflectsTrialCondition : TrialCondition
{
	public override bool ShouldLoop => true;

	protected override LocalizedString GenerateGoalString()
	{
		return new LocalizedString(TableName, "DefeatWithDeflectsTrialCondition")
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
		// All three checks must pass: projectile, ProjectileReflectableMod component, player
		// faction. Whether a deflect actually happened is not itself checked.
		if (c.LastHitReceived == null || !c.LastHitReceived.IsProjectile)
		{
			return;
		}
		
		if (!c.LastHitReceived.GetComponent<ProjectileReflectableMod>())
		{
			return;
		}
		
		if (c.LastHitReceived.Faction != Faction.Player)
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
