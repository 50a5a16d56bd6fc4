/// <summary>
/// Reward categories; TrialMenu treats Money specially when showing or hiding the amount.
/// </summary>
public enum RewardKind
{
	Money,
	Rune,
	Skill,
	MaxHP,
	MaxMana,
	RuneSlot,
	Misc,
	SkillPoint
}
