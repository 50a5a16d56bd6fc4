/*
 * Five boss teleport destinations, from near the furthest wall to a Custom one.
 */
namespace NodeCanvas.Tasks.Actions
{
	public enum BossTeleportType
	{
		NearFurthestWall,
		ArenaCenter,
		BehindPlayer,
		Custom,
		InFrontOfPlayer
	}
}
