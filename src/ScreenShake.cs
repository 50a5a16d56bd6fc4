/*
 * Serializable screen shake settings with inspector ranges for duration 0–30, intensity 0–15 and
 * frequency 0–60, plus intensity and frequency curves.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public struct Screenshake
{
	[Range(0.0f, 30.0f)] public float duration;
	[Range(0.0f, 15.0f)] public float intensityMultiplier;
	[Range(0.0f, 60.0f)] public float frequencyMultiplier;
	public AnimationCurve intensityCurve;
	public AnimationCurve frequencyCurve;
}
