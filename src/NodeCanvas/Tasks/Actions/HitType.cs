/*
 * Hit timing modes: one hit, continuous hits, or hits that end manually.
 */
namespace NodeCanvas.Tasks.Actions
{
	public enum HitType
	{
		Once,
		Continuous,
		ContinuousDontAutoEnd,
		ManualEnd
	}
}
