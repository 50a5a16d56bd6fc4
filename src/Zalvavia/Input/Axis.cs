/*
 * Named input actions: attacks, block, jump, dash, menu navigation, movement axes, map and one
 * entry per skill; PrimaryAttack is zero.
 */
namespace Zalvavia.Input
{
	public enum Axis
	{
		PrimaryAttack,
		ModifierSecondaryWeapon,

		Block,
		Jump,

		Dash,

		Interact,
		Submit,
		Cancel,
		CancelUI,

		Horizontal,
		Vertical, 

		Map,

		Heal,
		Thunderbolt,
		Drain,
		Hook,
		FlameRise,
		Blink,
		Earthshatter,
		Fissure,
		Firestorm,
		BladeEcho,
		Barrage,
		Ward,
		Apotheosis
	}
}
