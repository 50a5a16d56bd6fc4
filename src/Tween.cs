/*
 * Tween easing kinds, plus ITween exposing Update and a Finalized flag.
 */
using UnityEngine;

public enum TweenType
{
	EaseIn,
	EaseOut,
	EaseInOut,
	Linear,
	PingPong,
	EaseOutOvershoot,
	EyeBlink
}

public interface ITween
{
	bool Finalized { get; }
	void Update();
}
