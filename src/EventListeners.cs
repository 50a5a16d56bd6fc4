/*
 * Components that run a configured UltEvent once, the first time a given game event is raised
 * after Start. Each one subscribes to EventCenter in Start and removes its own handler right after
 * invoking the action, so later events of that type do nothing.
 */
using System;
using UltEvents;
using UnityEngine;

public class ChaosBindCompleteEventListener : MonoBehaviour
{
	[SerializeField]
	private UltEvent action;

	private void Start()
	{
		EventCenter.AddListener<ChaosBindCompleteEvent>(OnChaosBindComplete);
	}

	private void OnChaosBindComplete(ChaosBindCompleteEvent e)
	{
		action.Invoke();
		EventCenter.RemoveListener<ChaosBindCompleteEvent>(OnChaosBindComplete);
	}
}

public class CollectorAppearedEventListener : MonoBehaviour
{
	[SerializeField]
	private UltEvent action;

	private void Start()
	{
		EventCenter.AddListener<CollectorAppearedEvent>(OnCollectorAppeared);
	}

	private void OnCollectorAppeared(CollectorAppearedEvent e)
	{
		action.Invoke();
		EventCenter.RemoveListener<CollectorAppearedEvent>(OnCollectorAppeared);
	}
}

[Obsolete]
public class CPVisitedEventListener : MonoBehaviour
{
	
}
