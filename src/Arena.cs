/*
 * Drives a combat arena's lock-in sequence. TurnOn raises the virtual camera's priority, waits,
 * turns on every listed wall, shows the ceiling and then raises onReady; TurnOff reverses this. A
 * single _on flag makes both calls return early when repeated. At Start, the owner's completion
 * state decides whether one wall is raised silently and an idle camera is shown until the whole
 * group is completed; TurnOff hides that wall and camera only after completion.
 */
using Cinemachine;
using JetBrains.Annotations;
using System.Collections;
using System.Collections.Generic;
using UltEvents;
using UnityEngine;

public class Arena : MonoBehaviour
{
	[SerializeField] private bool turnOffCamOnTurnOff = true;
	
	[SerializeField] private CinemachineVirtualCameraBase vcam;
	[SerializeField] private GameObject ceiling;
	
	[SerializeField] private List<ToggleableBase> walls = new List<ToggleableBase>();
	[SerializeField] private EmergingWall wallToKeepClosedUntilCompletedAll;
	[SerializeField] private GameObject idleCameraUntilCompletedAll;

	[SerializeField] private TrialGroup owner;
	
	public UltEvent onBeginPreparing;
	public UltEvent onCloseWalls;
	public UltEvent onReady;
	public UltEvent onTurnedOff;
	
	private const float _delayBeforeReadyToSpawn = 0f;
	[SerializeField] private float delayBetweenCameraAndWallsClose = .5f;
	[SerializeField] private bool autoHideThatWall = true;
	
	private bool _on;
	public bool On => _on;
	
	private void Start()
	{
		if (ceiling)
		{
			ceiling.SetActive(false);
		}

		if (!owner)
		{
			return;
		}
		
		if (!owner.IsFullyCompleted())
		{
			if (wallToKeepClosedUntilCompletedAll)
			{
				wallToKeepClosedUntilCompletedAll.EmergeSilent = true;
				wallToKeepClosedUntilCompletedAll.TurnOn();
			}
			
			if (idleCameraUntilCompletedAll)
			{
				idleCameraUntilCompletedAll.SetActive(true);
			}
		}
		else
		{
			if (idleCameraUntilCompletedAll)
			{
				idleCameraUntilCompletedAll.SetActive(false);
			}
		}
	}

	[UsedImplicitly]
	public void TurnOff()
	{
		if (!_on)
		{
			return;
		}
		
		_on = false;
		
		if (ceiling)
		{
			ceiling.SetActive(false);
		}
		
		foreach (var c in walls)
		{
			if (c == null)
			{
				continue;
			}

			// The held-shut wall is skipped unless the owner reports full completion and
			// autoHideThatWall is set, so it stays up between runs.
			if (c == wallToKeepClosedUntilCompletedAll)
			{
				if (owner.IsFullyCompleted() && autoHideThatWall)
				{
					c.TurnOff();
				}

				continue;
			}
			
			c.TurnOff();
		}

		if (owner && owner.IsFullyCompleted() && idleCameraUntilCompletedAll)
		{
			idleCameraUntilCompletedAll.SetActive(false);
		}

		if (turnOffCamOnTurnOff && vcam)
		{
			vcam.Priority = 0;	
		}
		
		onTurnedOff.Invoke();
	}

	[UsedImplicitly]
	public void TurnOn()
	{
		if (_on)
		{
			return;
		}
		
		// Set before the coroutine starts, so a second TurnOn during the waits returns early
		// instead of starting a second sequence.
		_on = true;
		StartCoroutine(PrepareRoutine());
	}

	private IEnumerator PrepareRoutine()
	{
		onBeginPreparing.Invoke();
		
		if (vcam)
		{
			vcam.Priority = 100;
		}

		yield return new WaitForSeconds(delayBetweenCameraAndWallsClose);
		
		onCloseWalls.Invoke();

		foreach (var c in walls)
		{
			c?.TurnOn();
		}

		if (ceiling)
		{
			ceiling.SetActive(true);
		}

		yield return new WaitForSeconds(_delayBeforeReadyToSpawn);
		
		onReady.Invoke();
	}
}
