/*
 * Contract for hit receivers: ReceiveHit returns a HitResult, alongside faction, center transform
 * and facing.
 */
using UnityEngine;

namespace Combat
{
	public interface IHittable
	{
		Faction Faction { get; }
		bool CountAsCharacter { get; }
		Transform Center { get; }

		HitResult ReceiveHit(Hit hit);
		GameObject GameObject { get; }
		int FacingDirection { get; }
	}
}
