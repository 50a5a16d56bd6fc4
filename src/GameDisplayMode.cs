/*
 * Window modes: fullscreen, borderless or windowed, with Fullscreen as the zero default.
 */
using UnityEngine;

public enum GameDisplayMode
{
	Fullscreen,
	Borderless,
	Window
}
