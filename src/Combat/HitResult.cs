/*
 * Outcomes that IHittable.ReceiveHit returns for a hit; Success is zero.
 */
namespace Combat
{
	public enum HitResult
	{
		Success,
		Parried,
		Blocked,
		PerfectBlocked,
		Ignored
	}
}
