/*
 * Fury mode effects: None is the zero value, followed by thirteen effect kinds.
 */
namespace Combat
{
public enum FuryModeEffect
	{
		None,
		RegenMana,
		Lifesteal,
		IncreaseDamageAttacks,
		RegenWard,
		CannotDie,
		DodgeIfMidAir,
		FireProjectiles,
		StunPotencyAndResistance,
		CastWhenUsingSpell,
		AttackAndMoveSpeed,
		ReachFuryFaster,
		FuryLastsLonger,
		IncreaseDamageSpells
	}
}
