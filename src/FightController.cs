/*
 * Runs one Fight from a list, chosen by index, and reports its result to listeners with that
 * index. StartFight sets the static Current and subscribes to the fight's completion and loss
 * events before calling Begin. Either event removes both handlers, clears Current and the index,
 * then invokes OnFightComplete or OnFightLose. Only one fight is tracked at a time, because the
 * handlers read the single _currentFightID.
 */
using System;
using System.Collections.Generic;
using Combat;
using UnityEngine;
using UnityEngine.Localization;
using Object = UnityEngine.Object;

[Obsolete]
public class FightController : MonoBehaviour
{
    /// <summary>
    /// Serialized entry that pairs a Fight with a display name, reward and music intensity;
    /// DisplayName looks up the localized string on each read.
    /// </summary>
    [Obsolete]
    [System.Serializable]
    public class FightData
    {
        [SerializeField] private Fight fight;
        [SerializeField] private LocalizedString displayName;
        [SerializeField] private Reward reward;
        [SerializeField] private CombatMusicIntensity musicIntensity = CombatMusicIntensity.Light;

        public Fight Fight
        {
            get => fight;
            set => fight = value;
        }

        public Reward Reward => reward;
        public string DisplayName => displayName.GetLocalizedString();
        public CombatMusicIntensity MusicIntensity => musicIntensity;
    }

    [SerializeField, ReadOnly] private float moneyDropMultiplier;
    
    [SerializeField, ReadOnly] private List<FightData> fights;
    [SerializeField, ReadOnly] private bool spawnProjectiles;
    [SerializeField, ReadOnly] private ProjectileBase projectilePrefab;
    [SerializeField, ReadOnly] private Transform projectileOrigin;

    /// <summary>
    /// -1 while no fight runs; StartFight uses the id unchecked, so it must be a valid index into
    /// fights.
    /// </summary>
    private int _currentFightID = -1;

    public Action<int> OnFightComplete;
    public Action<int> OnFightLose;
    /// <summary>
    /// Set to the controller whose fight is running, and null between fights.
    /// </summary>
    public static FightController Current;

    public List<FightData> Fights => fights;
    public int FightCount => fights.Count;
    public ProjectileBase ProjectilePrefab => spawnProjectiles ? projectilePrefab : null;
    public Vector2 ProjectileOrigin => projectileOrigin.position;

    public void StartFight(int id)
    {
        Current = this;
        _currentFightID = id;
        BeginFight();
    }

    private void BeginFight()
    {
        fights[_currentFightID].Fight.onComplete += OnComplete;
        fights[_currentFightID].Fight.onLose += OnLose;
        fights[_currentFightID].Fight.Begin();
    }

    private void OnComplete()
    {
        // Listeners receive the fight index captured before Cleanup resets it to -1.
        int id = _currentFightID;
        Cleanup();
        OnFightComplete?.Invoke(id);
    }

    private void OnLose()
    {
        int id = _currentFightID;
        Cleanup();
        OnFightLose?.Invoke(id);
    }

    /// <summary>
    /// Runs before listeners are invoked, so a listener that calls StartFight again keeps its new
    /// subscriptions.
    /// </summary>
    private void Cleanup()
    {
        fights[_currentFightID].Fight.onLose -= OnLose;
        fights[_currentFightID].Fight.onComplete -= OnComplete;

        _currentFightID = -1;
        Current = null;
    }
}
