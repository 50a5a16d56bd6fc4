/*
 * Keeps the player's money and skill points in the current PlayerProfile, saving on every change,
 * and turns collection events into stat changes. Awake subscribes to currency, skill point, life
 * shard, mana shard and max-mana artifact events. Most handlers update the profile, set
 * MoneyChange and fire hasChanged so listeners can redraw. Every third life shard and every second
 * mana shard plays an effect at the HUD and raises the matching maximum 1.5 s later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using UltEvents;

public class Inventory : Singleton<Inventory>
{
    [HideInInspector] public UltEvent hasChanged = new();

    [SerializeField] private GenericEffect maxHpAddedFX;
    [SerializeField] private GenericEffect maxManaAddedFX;

    public static int Amount
    {
        get => PlayerProfile.Current.currency;
        // Each write stores to the profile and saves it at once, so every += or -= triggers one
        // save.
        private set
        {
            PlayerProfile.Current.currency = value;
            SaveSystem.SavePlayerProfile();
        }
    }

    public static int SkillPoints
    {
        get => PlayerProfile.Current.skillPoints;
        private set
        {
            PlayerProfile.Current.skillPoints = value;
            SaveSystem.SavePlayerProfile();
        }
    }

    /// <summary>
    /// Last money delta for hasChanged listeners: the amount spent or collected, or 0 when the
    /// change was not money. Spending also stores a positive value, so the number does not show
    /// direction.
    /// </summary>
    public static int MoneyChange { get; private set; } = 0;

    public static UltEvent HasChanged
    {
        get => Instance.hasChanged;
        set => Instance.hasChanged = value;
    }

    public static void Spend(int amount)
    {
        Instance.SpendMoneyInternal(amount);
    }

    public static void SpendSkillPoints(int amount)
    {
        Instance.SpendSkillPointsInternal(amount);
    }

    protected void Awake()
    {
        EventCenter.AddListener<CurrencyCollectedEvent>(OnMoneyCollected);
        EventCenter.AddListener<SkillPointCollectedEvent>(OnSkillPointsCollected);
        EventCenter.AddListener<LifeShardCollectedEvent>(OnLifeShardCollected);
        EventCenter.AddListener<ManaShardCollectedEvent>(OnManaShardCollected);
        EventCenter.AddListener<IncreaseMaxManaEquippedEvent>(OnMaxManaIncreaseEquipped);
    }

    private void SpendMoneyInternal(int amount)
    {
        // Spending more than is held does nothing and fires no event.
        if (Amount < amount)
        {
            return;
        }

        MoneyChange = amount;
        Amount -= amount;
        hasChanged.Invoke();
    }

    private void SpendSkillPointsInternal(int amount)
    {
        if (SkillPoints < amount)
        {
            return;
        }

        SkillPoints -= amount;
        MoneyChange = 0;
        hasChanged.Invoke();
    }

    private void OnLifeShardCollected(LifeShardCollectedEvent e)
    {
        // A profile shard count that is a multiple of 3 grants the bonus. The effect is moved to
        // the bar's rightmost shard and parented to the main camera so it moves with the view.
        if (PlayerProfile.Current.lifeShardsCollected % 3 == 0)
        {
            Vector2 healthBarPosition = PlayerHPBar.rightmostLifeShardPosition;
            maxHpAddedFX.transform.position = healthBarPosition;
            maxHpAddedFX.transform.SetParent(Camera.main?.transform);
            maxHpAddedFX.Play();
            StartCoroutine(AddMaxHPAfterDelay());
        }

        MoneyChange = 0;
        hasChanged.Invoke();
    }

    private IEnumerator AddMaxHPAfterDelay()
    {
        yield return new WaitForSeconds(1.5f);
        // The new maximum is the base plus collected life orbs, minus
        // ArtifactHealOnSkill.HPReduction while that artifact is active. Current HP is set to the
        // same value, and both stats are then saved.
        LevelManager.Player.Health.SetMaxAndCurrentValue(Fjor.BASE_MAX_HP + PlayerProfile.Current.lifeOrbsCollected
            - (ArtifactInventory.IsActive<ArtifactHealOnSkill>() ? ArtifactHealOnSkill.HPReduction : 0));
        PlayerProfile.Current.currentHP = LevelManager.Player.Health.CurrentValue;
        PlayerProfile.Current.currentMana = LevelManager.Player.Rage.CurrentValue;
        SaveSystem.SavePlayerProfile();
    }

    private void OnManaShardCollected(ManaShardCollectedEvent e)
    {
        // Every even mana shard count grants one mana step after the effect starts.
        if (PlayerProfile.Current.manaShardsCollected % 2 == 0)
        {
            Vector2 position = PlayerManaBar.manaCrystalPosition;
            maxManaAddedFX.transform.position = position;
            maxManaAddedFX.transform.SetParent(Camera.main?.transform);
            maxManaAddedFX.Play();
            StartCoroutine(AddMaxManaAfterDelay());
        }
    }

    private IEnumerator AddMaxManaAfterDelay()
    {
        yield return new WaitForSeconds(1.5f);
        CheckAndApplyManaChanges();
        SaveCurrentStats();
        hasChanged.Invoke();
    }

    private void OnMaxManaIncreaseEquipped(IncreaseMaxManaEquippedEvent e)
    {
        CheckAndApplyManaChanges();
    }

    private void CheckAndApplyManaChanges()
    {
        // Each two shards and each artifact INCREASE add ExtraMaxManaPerCollectible: 5 shards
        // without the artifact give BASE_MAX_MANA + 2 × ExtraMaxManaPerCollectible.
        int newManaValue = Fjor.BASE_MAX_MANA +
                           (PlayerProfile.Current.manaShardsCollected / 2 +
                            (ArtifactInventory.IsActive<ArtifactIncreaseMaxMana>() ? ArtifactIncreaseMaxMana.INCREASE : 0)) *
                           Combat.Rage.ExtraMaxManaPerCollectible;
        // An unchanged maximum skips the refill and MaxManaChangedEvent, so repeated calls with no
        // new shard or artifact do not refill mana.
        if (LevelManager.Player.Rage.MaxValue == newManaValue)
        {
            return;
        }

        LevelManager.Player.Rage.MaxValue = newManaValue;
        LevelManager.Player.Rage.RestoreFull();
        EventCenter.Invoke(new MaxManaChangedEvent());
    }

    private void SaveCurrentStats()
    {
        PlayerProfile.Current.currentHP = LevelManager.Player.Health.CurrentValue;
        PlayerProfile.Current.currentMana = LevelManager.Player.Rage.CurrentValue;
        SaveSystem.SavePlayerProfile();
    }

    private void OnMoneyCollected(CurrencyCollectedEvent e)
    {
        // Non-positive amounts are ignored, leaving MoneyChange and listeners untouched.
        if (e.amount <= 0)
        {
            return;
        }

        Amount += e.amount;
        MoneyChange = e.amount;
        hasChanged.Invoke();
    }

    private void OnSkillPointsCollected(SkillPointCollectedEvent e)
    {
        if (e.amount <= 0)
        {
            return;
        }

        SkillPoints += e.amount;
        // The lifetime total grows alongside the spendable count and is not reduced by spending.
        PlayerProfile.Current.skillPointsEverCollected += e.amount;
        MoneyChange = 0;
        hasChanged.Invoke();
    }
}
