/*
 * Builds a toggleable wall piece by piece from animated prefabs. TurnOn spawns a bottom section.
 * Each section's finish callback measures its top and stacks the next section there until
 * midSectionsCount middles exist, and the top section's finish marks the wall active. Each new
 * collider stays off until its section's animation finishes. TurnOff destroys every spawned
 * section, even mid-build. EmergeSilent suppresses onEmerge and stops each section's particle
 * child, and it is cleared on finish or turn-off.
 */
using System.Collections.Generic;
using UnityEngine;
using UltEvents;

public class EmergingWall : ToggleableBase
{
	/// <summary>
	/// With 2, the wall is built as bottom, two middles, then top: four sections spawned in
	/// sequence.
	/// </summary>
	[Range(0, 5)][SerializeField] private int midSectionsCount;
	[SerializeField] private UltEvent onEmerge;
	[SerializeField] private UltEvent onHide;
	[SerializeField] private bool startOn;

	[SerializeField] private MinimalAnimation botPrefab;
	[SerializeField] private MinimalAnimation midPrefab;
	[SerializeField] private MinimalAnimation topPrefab;

	[SerializeField] private GameObject editorPreview;
	
	private MinimalAnimation _botInstance;
	private MinimalAnimation _topInstance;
	private readonly List<MinimalAnimation> _midInstances = new List<MinimalAnimation>();

	public bool EmergeSilent { get; set; }
	
	private Collider2D _latestCol;
	
	private float _highestPointAlongUp;

	private SpriteRenderer _latestRen;
	private int _midSectionsSpawned;
	private bool _emerging;

	public bool StartOn
	{
		get => startOn;
		set => startOn = value;
	}

	public override void TurnOn()
	{
		// _active is set only when the top segment finishes. Until then _emerging blocks a repeat
		// TurnOn and lets TurnOff remove the partial wall.
		if (_active || _emerging)
		{
			return;
		}
		
		// Both TurnOn and TurnOff return early on an inactive object, so toggling it there changes
		// nothing.
		if (!gameObject.activeSelf)
		{
			return;
		}
		
		_highestPointAlongUp = 0;

		if (!EmergeSilent)
		{
			onEmerge.Invoke();
		}
		
		_midSectionsSpawned = 0;
		_emerging = true;
		AddBotSection();
	}

	public override void TurnOff()
	{
		if (!_active && !_emerging)
		{
			return;
		}
		
		if (!gameObject.activeSelf)
		{
			return;
		}
		
		_active = false;
		_emerging = false;
		EmergeSilent = false;
		
		if (_botInstance)
		{
			Destroy(_botInstance.gameObject);	
		}
		
		if (_topInstance)
		{
			Destroy(_topInstance.gameObject);	
		}

		foreach (var c in _midInstances)
		{
			if (c)
			{
				Destroy(c.gameObject);	
			}
		}
		
		_midInstances.Clear();
		
		onHide.Invoke();
	}

	void Awake()
	{
		editorPreview.SetActive(false);
		
		if (startOn)
		{
			TurnOn();
		}
	}
	
	private void AddBotSection()
	{
		_botInstance = Instantiate(botPrefab, transform);
		
		if (EmergeSilent)
			_botInstance.transform.GetChild(0).GetComponent<ParticleSystem>()?.Stop();
		
		_botInstance.transform.localPosition = Vector3.zero;
		
		_latestRen = _botInstance.GetComponent<SpriteRenderer>();
		_latestCol = _botInstance.GetComponent<Collider2D>();
		_latestCol.enabled = false;
		
		// SetHighestPoint is registered before AddMidSection so the finished section's height is
		// measured before the next section is placed on it.
		_botInstance.onFinished.AddListener(SetHighestPoint);
		_botInstance.onFinished.AddListener(AddMidSection);
	}
	private void AddMidSection()
	{
		// Enables the collider of the section that just finished, not of the one spawned below.
		_latestCol.enabled = true;
		
		if (_midSectionsSpawned < midSectionsCount)
		{
			_midSectionsSpawned++;

			MinimalAnimation i = Instantiate(midPrefab, transform);
			if (EmergeSilent)
				i.transform.GetChild(0).GetComponent<ParticleSystem>()?.Stop();
			
			i.transform.position = transform.position + transform.up * _highestPointAlongUp;
			
			_latestRen = i.GetComponent<SpriteRenderer>();
			_latestCol = i.GetComponent<Collider2D>();
			_latestCol.enabled = false;
			
			i.onFinished.AddListener(SetHighestPoint);
			i.onFinished.AddListener(AddMidSection);
			_midInstances.Add(i);
		}
		else
		{
			AddTopSection();
		}
	}
	private void AddTopSection()
	{
		_topInstance = Instantiate(topPrefab, transform);

		if (EmergeSilent)
			_topInstance.transform.GetChild(0).GetComponent<ParticleSystem>()?.Stop();
		
		_topInstance.transform.position = transform.position + transform.up * _highestPointAlongUp;

		_latestCol = _topInstance.GetComponent<Collider2D>();
		_latestCol.enabled = false;
		
		_topInstance.onFinished.AddListener(FinishAll);
	}

	private void FinishAll()
	{
		_latestCol.enabled = true;

		_emerging = false;
		_active = true;
		EmergeSilent = false;
	}

	private void SetHighestPoint()
	{
		_highestPointAlongUp = GetTopPointAlongBaseUp(_latestRen);
	}
	

	float GetTopPointAlongBaseUp(SpriteRenderer sr)
	{
		if (!sr) 
			return 0f;

		// Example: base at the origin with up (0,1), sprite top at local y 1 under scale 2 gives
		// world y 2, so the next section sits 2 units up; a null renderer gives 0.
		Bounds lb = sr.localBounds;
		Vector3 localTop = new Vector3(0f, lb.max.y, 0f);
		Vector3 worldTop = sr.transform.TransformPoint(localTop);

		Vector3 d = worldTop - transform.position;
		return Vector3.Dot(d, transform.up); // along base +Y
	}
	
}
