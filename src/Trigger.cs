/*
 * Tracks which game objects are inside a 2D trigger collider, filtered by one of six target rules,
 * and raises callbacks on enter and exit. OnTriggerEnter2D and OnTriggerExit2D pick matching
 * colliders according to reactTo and pass their object to CountEntered or CountExited. Those two
 * keep _objectsInside and _colliderCounts in step, then fire the first-time and every-time events
 * and the OnEntered/OnExited hooks for subclasses. TargetInside and TargetInsideTime read that
 * shared state, pruning destroyed objects first. SimulateEnter, SimulateExit and ForceTrigger feed
 * null through the same path.
 */
using System;
using System.Collections.Generic;
using Combat;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

public class Trigger : TriggerBase
{
	private enum TriggerTargets
	{
		Player,
		Enemies,
		Combatants,
		SpecificObject,
		LayerMask,
		Tag
	}

	[SerializeField]
	private TriggerTargets reactTo;

	/// <summary>
	/// Used only by the SpecificObject case, which matches this object or any of its children.
	/// </summary>
	[SerializeField]
	private GameObject specificObject;

	[SerializeField]
	[FormerlySerializedAs("mask")]
	private LayerMask layerMask;

	[SerializeField]
	[TagSelector]
	private string tag;

	public GameObjectEvent onFirstEnter;

	public GameObjectEvent onFirstExit;

	public GameObjectEvent onEveryEnter;

	public GameObjectEvent onEveryExit;

	/// <summary>
	/// Never reset, so onFirstEnter and onFirstExit each fire only once for the component's
	/// lifetime.
	/// </summary>
	private int _enteredTimes;

	private int _exitedTimes;

	private float _lastEnteredTime;
	/// <summary>
	/// A set, so a second collider on the same object adds no extra entry; an object is removed
	/// only once none of its colliders still overlaps.
	/// </summary>
	private readonly HashSet<GameObject> _objectsInside = new HashSet<GameObject>();

	/// <summary>
	/// Per-object count of overlapping colliders. Null never becomes a key, because Dictionary
	/// throws on a null key, which is why the count updates skip null.
	/// </summary>
	private readonly Dictionary<GameObject, int> _colliderCounts = new Dictionary<GameObject, int>();

	[UsedImplicitly]
	private void SimulateEnter()
	{
		// Passes null, which goes into _objectsInside as an ordinary entry but never into
		// _colliderCounts.
		CountEntered(null);
	}

	[UsedImplicitly]
	private void SimulateExit()
	{
		CountExited(null);
	}

	private void Start()
	{
		
	}

	public bool TargetInside
	{
		get
		{
			// An empty set skips the scan. Otherwise destroyed objects are pruned first, which
			// also drops a null entry left by a simulated enter, so the result can turn false
			// here.
			if (_objectsInside.Count == 0)
			{
				return false;
			}
			CheckForDestroyedTargets();
			return _objectsInside.Count > 0;
		}
	}

	public void SetLayerMask(LayerMask mask)
	{
		layerMask = mask;
	}

	public HashSet<GameObject> ObjectsInside()
	{
		// Returns the live set, not a copy, so a caller that modifies it changes what this trigger
		// treats as inside.
		return _objectsInside;
	}

	public float TargetInsideTime
	{
		get
		{
			if (!TargetInside)
			{
				return 0f;
			}

			// _lastEnteredTime is set only when the set grows to one entry. If one object enters
			// at 5 s and another at 7 s, the value read at 10 s is 5.
			return Time.time - _lastEnteredTime;
		}
	}

	public void ForceTrigger()
	{
		CountEntered(null);
	}

	private void CheckForDestroyedTargets()
	{
		_objectsInside.RemoveWhere((GameObject x) => x == null);
	}

	protected virtual void OnEntered(GameObject obj)
	{
		
	}

	protected virtual void OnExited(GameObject obj)
	{
		
	}

	private void CountEntered(GameObject obj)
	{
		// The set and counts are updated before any event fires, so handlers already see the new
		// object in ObjectsInside.
		_objectsInside.Add(obj);
		if (!ReferenceEquals(obj, null))
		{
			// TryGetValue leaves count at 0 for a new object. The first collider therefore stores
			// 1, and a second collider on the same object stores 2.
			_colliderCounts.TryGetValue(obj, out int count);
			_colliderCounts[obj] = count + 1;
		}
		if (_objectsInside.Count == 1)
		{
			_lastEnteredTime = Time.time;
		}
		if (_enteredTimes == 0)
		{
			onFirstEnter.Invoke(obj);
		}

		_enteredTimes++;
		OnEntered(obj);
		onEveryEnter.Invoke(obj);
	}

	private void CountExited(GameObject obj)
	{
		// Only the last overlapping collider removes the object: with a count of 2, an exit just
		// drops it to 1. Objects that were never counted fall through to the Remove calls, which
		// leave the collections unchanged.
		if (!ReferenceEquals(obj, null) && _colliderCounts.TryGetValue(obj, out int count) && count > 1)
		{
			_colliderCounts[obj] = count - 1;
		}
		else
		{
			if (!ReferenceEquals(obj, null))
			{
				_colliderCounts.Remove(obj);
			}
			_objectsInside.Remove(obj);
		}
		// Exit events fire on every matching collider exit, even when the object stays inside
		// through another collider.
		if (_exitedTimes == 0)
		{
			onFirstExit.Invoke(obj);
		}

		_exitedTimes++;
		OnExited(obj);
		onEveryExit.Invoke(obj);
	}


	private void OnTriggerEnter2D(Collider2D other)
	{
		// Unity also sends trigger messages to disabled behaviours, so this check is what ignores
		// them. An object that leaves while the component is disabled stays in _objectsInside.
		if (!enabled)
		{
			return;
		}
		switch (reactTo)
		{
			case TriggerTargets.Player:
				if (other.CompareTag("Player"))
				{
					CountEntered(other.gameObject);
				}
				return;
			case TriggerTargets.Enemies:
				if (other.CompareTag("Enemy"))
				{
					CountEntered(other.gameObject);
				}
				return;
			case TriggerTargets.Combatants:
				if (other.GetComponent<Combatant>())
				{
					CountEntered(other.gameObject);
				}
				return;
			case TriggerTargets.SpecificObject:
				// specificObject itself is counted, not the child collider's object, so colliders
				// on several children share one entry and one count.
				if (other.gameObject == specificObject || other.transform.IsChildOf(specificObject.transform))
				{
					CountEntered(specificObject);
				}
				return;
			case TriggerTargets.LayerMask:
				if (other.IsInLayerMask(layerMask))
				{
					CountEntered(other.gameObject);
				}
				return;
			case TriggerTargets.Tag:
				if (other.CompareTag(tag))
				{
					CountEntered(other.gameObject);
				}
				break;
			// Reached only for a TriggerTargets value that names no member, such as an integer
			// cast to the enum.
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// Mirrors OnTriggerEnter2D case for case, so any change to a filter must be made in both.
	/// </summary>
	private void OnTriggerExit2D(Collider2D other)
	{
		if (!enabled)
		{
			return;
		}
		switch (reactTo)
		{
			case TriggerTargets.Player:
				if (other.CompareTag("Player"))
				{
					CountExited(other.gameObject);
				}
				return;
			case TriggerTargets.Enemies:
				if (other.CompareTag("Enemy"))
				{
					CountExited(other.gameObject);
				}
				return;
			case TriggerTargets.Combatants:
				if (other.GetComponent<Combatant>())
				{
					CountExited(other.gameObject);
				}
				return;
			case TriggerTargets.SpecificObject:
				if (other.gameObject == specificObject || other.transform.IsChildOf(specificObject.transform))
				{
					CountExited(specificObject);
				}
				return;
			case TriggerTargets.LayerMask:
				if (other.IsInLayerMask(layerMask))
				{
					CountExited(other.gameObject);
				}
				return;
			case TriggerTargets.Tag:
				if (other.CompareTag(tag))
				{
					CountExited(other.gameObject);
				}
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}
}
