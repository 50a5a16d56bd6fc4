/*
 * Counts collected items for a trial. Start hides the marker objects, and BeginTracking spawns one
 * prefab at each marker's position, resets the count and listens for collection events. Each event
 * adds one and succeeds once the count reaches GoalValue. EndTracking destroys the spawned items
 * that still exist and stops listening.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;

public class CollectItemsTrialCondition : TrialCondition
{
	private readonly List<Transform> _instances = new List<Transform>();
	
	[SerializeField] private CollectibleTrialItem prefab;
	[SerializeField] private GameObject[] positions;
	
	public override bool ShouldLoop => false;
	protected override bool ShowGoalValueProgress => true;

	protected override LocalizedString GenerateGoalString()
	{
		return new LocalizedString(TableName, "CollectItemsTrialCondition")
		{
			Arguments = new object[]{new { GoalValue }}
		};
	}

	protected override void Start()
	{
		base.Start();

		foreach (var g in positions)
		{
			g.SetActive(false);
		}
	}

	public override void BeginTracking()
	{
		_instances.Clear();
		
		foreach (var g in positions)
		{
			_instances.Add(Instantiate(prefab, g.transform.position, Quaternion.identity).transform);
		}
		
		CurrentValue = 0;
		EventCenter.AddListener<TrialItemCollectedEvent>(Trigger);
		UpdateGoalView();
	}
	
	public override void EndTracking()
	{
		foreach (var c in _instances)
		{
			if (c)
			{
				Destroy(c.gameObject);
			}
		}
		
		_instances.Clear();
		EventCenter.RemoveListener<TrialItemCollectedEvent>(Trigger);
	}
	
	/// <summary>
	/// Any TrialItemCollectedEvent counts, whichever instance raised it; since the check is &gt;=,
	/// any later event while still subscribed invokes OnSucceed again.
	/// </summary>
	private void Trigger(TrialItemCollectedEvent e)
	{
		CurrentValue++;
		UpdateGoalView();
		
		if (CurrentValue >= GoalValue)
		{
			OnSucceed.Invoke();
		}
	}
}
