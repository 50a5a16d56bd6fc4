/*
 * Five player state groups, declared on one line; Grounded is zero.
 */
using System;

public enum PlayerStateGroup
{
	Grounded, Aerial, Jumping, Action, Priority
}
