/*
 * Inspector-editable rumble settings: duration 0–10, left and right multipliers 0–1, and an
 * intensity curve.
 */
using System;
using UnityEngine;

[Serializable]
public struct GamepadVibrationSettings
{
	[Range(0.0f, 10.0f)] public float duration;
	[Range(0.0f, 1.0f)] public float intensityMultiplierLeft;
	[Range(0.0f, 1.0f)] public float intensityMultiplierRight;
	public AnimationCurve intensityCurve;
}
