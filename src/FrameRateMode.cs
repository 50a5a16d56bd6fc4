/*
 * Frame pacing choices: sync every vertical blank, a cap, or unlimited.
 */
using UnityEngine;

public enum FrameRateMode
{
	SyncEveryVBlank,
	Capped,
	Unlimited
}
