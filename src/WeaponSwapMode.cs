/// <summary>
/// Weapon switching modes: press, or hold for the secondary or primary weapon.
/// </summary>
public enum WeaponSwapMode
{
	Press,
	HoldForSecondary,
	HoldForPrimary
}
