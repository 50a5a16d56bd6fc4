/*
 * Enumerates five knockback variants, with Default as the zero value.
 */
using UnityEngine;

namespace Combat
{
	public enum KnockbackType
	{
		Default,
		Light,
		Uppercut,
		BringDown,
		Parry
	}
}
