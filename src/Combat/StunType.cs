/*
 * Two stun strengths: Default, the zero value, and Heavy.
 */
using UnityEngine;

namespace Combat
{
	public enum StunType
	{
		Default,
		Heavy
	}
}
