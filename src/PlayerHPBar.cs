/*
 * Shows the player's health and ward as rows of point widgets under this transform, one per point
 * of each MaxValue, health first and ward after. Start subscribes to both stats and the poison
 * events, builds the widgets with Init, then runs both change handlers once to sync them.
 * OnHPChange rebuilds everything whenever the child count no longer matches the two maxima, then
 * animates the points between the previous and current values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerHPBar : Singleton<PlayerHPBar>
{
    [SerializeField]
    private PlayerHealthPointUI healthPointPrefab;
    [SerializeField]
    private PlayerHealthPointUI wardPointPrefab;
    private readonly List<PlayerHealthPointUI> _healthPoints = new List<PlayerHealthPointUI>();
    private readonly List<PlayerHealthPointUI> _wardPoints = new List<PlayerHealthPointUI>();
    private Combat.Stat _hp;
    private Combat.Stat _ward;
    /// <summary>
    /// Kept so widgets created later in Init take the current poison look.
    /// </summary>
    private bool _poisoned;
    /// <summary>
    /// Offset from the last health point; needs at least one health point, since an empty list
    /// makes the index -1.
    /// </summary>
    public static Vector2 rightmostLifeShardPosition => Instance._healthPoints[Instance._healthPoints.Count - 1].transform.position.PlusX(16f).PlusY(-5f);

    private void Start()
    {
        _hp = LevelManager.Player.GetComponent<Combat.Health>();
        _ward = LevelManager.Player.GetComponent<Combat.Ward>();
        _hp.ProportionChanged += OnHPChange;
        _ward.ProportionChanged += OnWardChange;
        EventCenter.AddListener<PlayerPoisonedEvent>(SetPoisoned);
        EventCenter.AddListener<PlayerUnpoisonedEvent>(SetNormal);
        Init();
        OnWardChange(0f);
        OnHPChange(0f);
    }

    private void SetPoisoned(PlayerPoisonedEvent a)
    {
        if (_poisoned)
        {
            return;
        }
        _poisoned = true;
        foreach (PlayerHealthPointUI healthPoint in _healthPoints)
        {
            healthPoint.SetAsPoisoned();
        }
    }

    private void SetNormal(PlayerUnpoisonedEvent a)
    {
        if (!_poisoned)
        {
            return;
        }
        _poisoned = false;
        foreach (PlayerHealthPointUI healthPoint in _healthPoints)
        {
            healthPoint.SetAsNormal();
        }
    }

    private void Init()
    {
        _healthPoints.Clear();
        _wardPoints.Clear();
        foreach (Transform child in transform.GetAllDirectChildren())
        {
            Object.Destroy(child.gameObject);
        }
        // Destroy only takes effect at the end of the frame, so detaching the children drops
        // childCount to zero now, which the count check in OnHPChange depends on.
        transform.DetachChildren();
        for (int i = 0; i < _hp.MaxValue; i++)
        {
            PlayerHealthPointUI healthPoint = Object.Instantiate(healthPointPrefab, transform);
            _healthPoints.Add(healthPoint);
            healthPoint.InitAsFull(_hp.CurrentValue > i);
            if (_poisoned)
            {
                healthPoint.SetAsPoisoned();
            }
            else
            {
                healthPoint.SetAsNormal();
            }
        }
        for (int j = 0; j < _ward.MaxValue; j++)
        {
            PlayerHealthPointUI wardPoint = Object.Instantiate(wardPointPrefab, transform);
            _wardPoints.Add(wardPoint);
            if (_ward.CurrentValue <= j)
            {
                wardPoint.InitAsFull(false);
            }
            else
            {
                wardPoint.InitAsFull(true);
            }
        }
        // Forcing the layout gives the new widgets their positions in this frame, as
        // rightmostLifeShardPosition reads them.
        LayoutRebuilder.ForceRebuildLayoutImmediate(Instance.transform as RectTransform);
    }

    private void OnWardChange(float x)
    {
        if (_ward.PreviousValue < _ward.CurrentValue)
        {
            for (int i = _ward.PreviousValue; i < _ward.CurrentValue; i++)
            {
                _wardPoints[i].SetHealed();
            }
            return;
        }
        if (_ward.PreviousValue <= _ward.CurrentValue)
        {
            return;
        }
        // The loop stops at MaxValue, so a previous value above the maximum does not index past
        // the widget list.
        for (int j = _ward.CurrentValue; j < _ward.PreviousValue; j++)
        {
            if (j >= _ward.MaxValue)
            {
                break;
            }
            _wardPoints[j].SetDamaged();
        }
    }

    private void OnHPChange(float x)
    {
        // Subtracting the ward widgets leaves the health widget count; a different maximum health
        // triggers a full rebuild.
        if (transform.childCount - _ward.MaxValue != _hp.MaxValue)
        {
            Init();
        }
        if (CanvasUtility.StatsDisabled)
        {
            return;
        }
        if (_hp.PreviousValue < _hp.CurrentValue)
        {
            for (int i = _hp.PreviousValue; i < _hp.CurrentValue; i++)
            {
                _healthPoints[i].SetHealed();
            }
        }
        else if (_hp.PreviousValue > _hp.CurrentValue)
        {
            // Example with a maximum of 5: going from 4 to 2 marks points 2 and 3 damaged, then
            // the loop below sets points 4, 3 and 2 empty.
            for (int j = _hp.CurrentValue; j < _hp.PreviousValue; j++)
            {
                if (j >= _hp.MaxValue)
                {
                    break;
                }
                _healthPoints[j].SetDamaged();
            }
        }
        if (_hp.CurrentValue == _hp.MaxValue)
        {
            return;
        }
        // Every point from the top down to the current value is set empty, after any damage
        // animation started above.
        for (int i = _hp.MaxValue - 1; i >= _hp.CurrentValue; i--)
        {
            _healthPoints[i].SetAsEmpty();
        }
    }
}
