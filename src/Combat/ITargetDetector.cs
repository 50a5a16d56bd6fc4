/*
 * Contract for components that raise TargetChanged with the new target Transform.
 */
using UnityEngine;
using System;

namespace Combat
{
	public interface ITargetDetector
	{
		event Action<Transform> TargetChanged;
	}
}
