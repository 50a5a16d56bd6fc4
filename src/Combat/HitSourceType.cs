/*
 * Hit source kinds; Hazard is fixed at 4, so no member has 2 or 3.
 */
namespace Combat
{
	public enum HitSourceType
	{
		Default,
		BypassBlock,
		Hazard = 4
	}
}
