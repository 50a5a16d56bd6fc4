/*
 * Turns gameplay events into achievement unlocks and stat counters that persist between sessions.
 * On its first Start, AchievementManager loads one static AchievementProfile and then subscribes
 * one handler per event type. Each handler either bumps a counter in the profile or checks world,
 * inventory or skill state against a serialized Achievement asset, whose value acts as the
 * threshold. Unlock is the single funnel: it records the id in the profile, reports it to
 * StoreService and saves. AchievementProfile holds the counters, persists through SaveSystem and
 * reconciles with the store by keeping the larger of the local and store values.
 */
using System.Collections;
using System.Collections.Generic;
using UltEvents;
using UnityEngine;

/// <summary>
/// One asset per achievement. Its id is the asset's name, so renaming the asset changes the id
/// written to saves and sent to the store.
/// </summary>
[CreateAssetMenu(menuName = "Achievements/Achievement")]
public class Achievement : ScriptableObject
{
    /// <summary>
    /// Read as a count by most handlers and as seconds by the stun-duration check. Some checks need
    /// the counter to reach it, others to exceed it.
    /// </summary>
    public int value;
    public string id => name;
}

public class AchievementManager : Singleton<AchievementManager>
{
    /// <summary>
    /// Handlers read .value and .id from these assets directly, so every field a handler uses needs
    /// an asset assigned in the inspector.
    /// </summary>
    [SerializeField]
    Achievement killEnemyCount;
    [SerializeField]
    Achievement killEnemyWithCollisionCount;
    [SerializeField]
    Achievement killEnemyWithOwnProjectile;
    [SerializeField]
    Achievement killNonFlyingMidAir;
    [SerializeField]
    Achievement killManyEnemiesInOneHit;
    [SerializeField]
    Achievement killWitch;
    [SerializeField]
    Achievement killCrystalChief;
    [SerializeField]
    Achievement killTracker;
    [SerializeField]
    Achievement killCataGuardians;
    [SerializeField]
    Achievement killSpearHero;
    [SerializeField]
    Achievement killCaptain;
    [SerializeField]
    Achievement killFaust;
    [SerializeField]
    Achievement finishGame;
    [SerializeField]
    Achievement enterNestSecret;
    [SerializeField]
    Achievement unlockCata;

    [SerializeField]
    Achievement completeArenaOrBossNoDmgTaken;
    [SerializeField]
    Achievement completeArenaOrBossWithOneHP;
    [SerializeField]
    Achievement completeArenaOrBossInFury;

    [SerializeField]
    Achievement getAirDash;
    [SerializeField]
    Achievement getWallJump;
    [SerializeField]
    Achievement getSword;
    [SerializeField]
    Achievement getSpear;
    [SerializeField]
    Achievement getOneHP;
    [SerializeField]
    Achievement getOneMana;
    [SerializeField]
    Achievement getOneRuneSlot;
    [SerializeField]
    Achievement getAllMasteries;
    [SerializeField]
    Achievement getAllSpells;
    [SerializeField]
    Achievement getAllRunes;
    [SerializeField]
    Achievement getAllHP;
    [SerializeField]
    Achievement getAllMana;
    [SerializeField]
    Achievement getAllRuneSlots;
    [SerializeField]
    Achievement getMoney1;
    [SerializeField]
    Achievement getMoney2;
    [SerializeField]
    Achievement getFuryA;
    [SerializeField]
    Achievement getFuryB;

    [SerializeField]
    Achievement achieveComboCount;
    [SerializeField]
    Achievement killEnemyAfterStunnedDuration;
    [SerializeField]
    Achievement breakSanctiteDeposits;
    [SerializeField]
    Achievement triggerFuryCount;
    [SerializeField]
    Achievement stunQuicklyCount;
    [SerializeField]
    Achievement perfectBlockMultipleInQuickSuccession;
    [SerializeField]
    Achievement runeBuildMana;
    [SerializeField]
    Achievement runeBuildDark;
    [SerializeField]
    Achievement runeBuildElemental;
    [SerializeField]
    Achievement runeBuildCooldowns;
    [SerializeField]
    Achievement runeBuildTank;
    [SerializeField]
    Achievement runeBuildBroken;
    /// <summary>
    /// Static, so the profile and its counters outlive scene reloads; Start loads it only while it
    /// is still null.
    /// </summary>
    public static AchievementProfile prf;

    /// <summary>
    /// Runs as a coroutine and waits one frame, so loading and subscribing happen after the first
    /// frame's Start calls.
    /// </summary>
    IEnumerator Start()
    {
        yield return null;
        if (prf == null)
        {
            prf = SaveSystem.GetAchievements();
            // A null result means nothing was saved, so a fresh profile with zeroed counters is
            // used.
            if (prf == null)
            {
                prf = new AchievementProfile();
                Debug.Log("Created new achievement profile.");
            }
            // Reconciles the loaded or new profile with the store once per session, before any
            // handler can change it.
            prf.Merge();
        }
        // Subscriptions happen on every Start, including after a reload; OnDestroy removes them,
        // so each live manager is registered once.
        EventCenter.AddListener<EnemyDiedEvent>(EnemyDiedEvent);
        EventCenter.AddListener<EnemyStunnedEvent>(EnemyStunnedEvent);
        EventCenter.AddListener<FuryModeStartedEvent>(FuryModeStartedEvent);
        EventCenter.AddListener<ComboCounterAddedEvent>(ComboCounterAddedEvent);
        EventCenter.AddListener<MoneyPileBrokenEvent>(MoneyPileBrokenEvent);
        EventCenter.AddListener<ManaShardCollectedEvent>(ManaShardCollectedEvent);
        EventCenter.AddListener<LifeShardCollectedEvent>(LifeShardCollectedEvent);
        EventCenter.AddListener<SkillAllocatedEvent>(SkillAllocatedEvent);
        EventCenter.AddListener<SkillLearnedThroughUltEvent>(SkillLearnedThroughUltEvent);
        EventCenter.AddListener<MasteryAllocatedEvent>(MasteryAllocatedEvent);
        EventCenter.AddListener<CurrencyCollectedEvent>(CurrencyCollectedEvent);
        EventCenter.AddListener<RuneSlotCollectedEvent>(RuneSlotCollectedEvent);
        EventCenter.AddListener<RuneCollectedEvent>(RuneCollectedEvent);
        EventCenter.AddListener<RuneSetEquippedEvent>(RuneSetEquippedEvent);
        EventCenter.AddListener<PlayerPerfectBlockedEvent>(PlayerPerfectBlockedEvent);
        EventCenter.AddListener<TrialStartEvent>(TrialStartEvent);
        EventCenter.AddListener<TrialEndEvent>(TrialEndEvent);
        EventCenter.AddListener<BossAppearEvent>(BossAppearEvent);
        EventCenter.AddListener<BossDiedEvent>(BossDiedEvent);
        EventCenter.AddListener<PlayerTakenDamageEvent>(PlayerTakenDamageEvent);
        EventCenter.AddListener<MenuInteractionSubmitEvent<Checkpoint>>(MenuInteractionSubmitEventCP);
        EventCenter.AddListener<FlagAddedEvent>(FlagAddedEvent);

        // These window counters sit on the static profile. A reload can leave them mid-count, and
        // their decrement coroutines are stopped along with the old manager, so they restart from
        // zero here.
        prf.perfectBlocksRecently = 0;
        prf.stunsRecently = 0;
        prf.hitsTakenThisEncounter = 0;
        prf.killedThisFrame = 0;
    }
    /// <summary>
    /// Stats bumped without an unlock are persisted here, when a checkpoint menu is submitted, or
    /// at the next Unlock.
    /// </summary>
    private void MenuInteractionSubmitEventCP(MenuInteractionSubmitEvent<Checkpoint> e)
    {
        prf.Save();
        
    }
    private void OnDestroy()
    {
        // Returns early while quitting; otherwise the listeners go, so a reloaded scene's manager
        // is not heard twice.
        if (LifeCycleEvents.Quitting) return;
        EventCenter.RemoveListener<EnemyDiedEvent>(EnemyDiedEvent);
        EventCenter.RemoveListener<EnemyStunnedEvent>(EnemyStunnedEvent);
        EventCenter.RemoveListener<FuryModeStartedEvent>(FuryModeStartedEvent);
        EventCenter.RemoveListener<ComboCounterAddedEvent>(ComboCounterAddedEvent);
        EventCenter.RemoveListener<MoneyPileBrokenEvent>(MoneyPileBrokenEvent);
        EventCenter.RemoveListener<ManaShardCollectedEvent>(ManaShardCollectedEvent);
        EventCenter.RemoveListener<LifeShardCollectedEvent>(LifeShardCollectedEvent);
        EventCenter.RemoveListener<SkillAllocatedEvent>(SkillAllocatedEvent);
        EventCenter.RemoveListener<SkillLearnedThroughUltEvent>(SkillLearnedThroughUltEvent);
        EventCenter.RemoveListener<MasteryAllocatedEvent>(MasteryAllocatedEvent);
        EventCenter.RemoveListener<CurrencyCollectedEvent>(CurrencyCollectedEvent);
        EventCenter.RemoveListener<RuneSlotCollectedEvent>(RuneSlotCollectedEvent);
        EventCenter.RemoveListener<RuneCollectedEvent>(RuneCollectedEvent);
        EventCenter.RemoveListener<RuneSetEquippedEvent>(RuneSetEquippedEvent);
        EventCenter.RemoveListener<PlayerPerfectBlockedEvent>(PlayerPerfectBlockedEvent);
        EventCenter.RemoveListener<TrialStartEvent>(TrialStartEvent);
        EventCenter.RemoveListener<TrialEndEvent>(TrialEndEvent);
        EventCenter.RemoveListener<BossAppearEvent>(BossAppearEvent);
        EventCenter.RemoveListener<BossDiedEvent>(BossDiedEvent);
        EventCenter.RemoveListener<PlayerTakenDamageEvent>(PlayerTakenDamageEvent);
        EventCenter.RemoveListener<MenuInteractionSubmitEvent<Checkpoint>>(MenuInteractionSubmitEventCP);
        EventCenter.RemoveListener<FlagAddedEvent>(FlagAddedEvent);
    }

    private void FlagAddedEvent(FlagAddedEvent e)
    {
        // Flag ids are lower-cased before comparing, so any casing of the flag name matches.
        if (e.id.ToLowerInvariant() == "game_complete")
        {
            Unlock(finishGame);
        }
        if (e.id.ToLowerInvariant() == "enter_nest_secret")
        {
            Unlock(enterNestSecret);
        }
        if (e.id.ToLowerInvariant() == "game_complete")
        {
            Unlock(finishGame);
        }
        // Needs both statue flags: whichever statue completes second finds the other one already
        // among the world flags.
        if ((e.id.ToLowerInvariant() == "catastatuerightcomplete" && PlayerProfile.HasWorldFlag("catastatueleftcomplete")) || (e.id.ToLowerInvariant() == "catastatueleftcomplete" && PlayerProfile.HasWorldFlag("catastatuerightcomplete"))) 
        {
            Unlock(killCataGuardians);
        }
        if ((e.id.ToLowerInvariant() == "cataentranceunlocked")) 
        {
            Unlock(unlockCata);
        }
        if ((e.id.ToLowerInvariant() == "received_sword"))
        {
            Unlock(getSword);
        }
    }

    private void MoneyPileBrokenEvent(MoneyPileBrokenEvent e)
    {
        // Persists across sessions. Unlocks once the total reaches the asset value; with value 20,
        // the 20th pile unlocks it.
        prf.moneyPilesBroken++;
        if (prf.moneyPilesBroken >= breakSanctiteDeposits.value)
        {
            Unlock(breakSanctiteDeposits);
        }
    }

    private void EnemyStunnedEvent(EnemyStunnedEvent e)
    {

        // Enemies whose maximum poise is below 10 don't count toward the quick-stun achievement.
        if (e.comb.Poise.MaxValue < 10) return;
        // A sliding window: each stun adds one now and the coroutine below removes it five seconds
        // later, so the counter equals the stuns in the last five seconds. With value 3, stuns at
        // 0 s, 2 s and 4 s unlock it; stuns at 0 s, 2 s and 6 s do not, because the first has
        // expired by 5 s.
        prf.stunsRecently++;
        if (prf.stunsRecently >= stunQuicklyCount.value)
        {
            Unlock(stunQuicklyCount);
        }

        StartCoroutine(lc());

        IEnumerator lc()
        {
            yield return new WaitForSeconds(5);
            prf.stunsRecently--;
        }
    }

    private void RuneCollectedEvent(RuneCollectedEvent e)
    {
        // Checks the full inventory on each pickup instead of counting, so the result depends only
        // on ArtifactInventory's state.
        if (ArtifactInventory.AreAllCollected()) 
        {
            Unlock(getAllRunes);
        }
    }

    private void PlayerTakenDamageEvent(PlayerTakenDamageEvent e)
    {
        // Read only as zero or non-zero; it is reset when a Fight trial starts or a boss appears.
        prf.hitsTakenThisEncounter++; 
    }

    private void TrialStartEvent(TrialStartEvent e)
    {
        // Only Fight trials reset and judge the encounter; other trial types leave the counter
        // alone.
        if (e.t is not Fight) return;
        prf.hitsTakenThisEncounter = 0;
    }
    private void TrialEndEvent(TrialEndEvent e)
    {
        if (e.t is not Fight) return;
        if (prf.hitsTakenThisEncounter == 0)
        {
            Unlock(completeArenaOrBossNoDmgTaken);
        }
        // Health is truncated to int, so any health from 1.0 up to just below 2.0 counts as one
        // HP.
        if ((int)LevelManager.Player.Health == 1)
        {
            Unlock(completeArenaOrBossWithOneHP);
        }
        // Judged at the moment the encounter ends, not over its course.
        if (LevelManager.Player.Fury.FuryModeActive)
        {
            Unlock(completeArenaOrBossInFury);
        }
    }
    private void BossAppearEvent(BossAppearEvent e)
    {
        // Bosses reset on appearance and are judged on death, mirroring the trial path, so either
        // kind of encounter can grant the three encounter achievements.
        prf.hitsTakenThisEncounter = 0;
    }
    private void BossDiedEvent(BossDiedEvent e)
    {
        if (prf.hitsTakenThisEncounter == 0)
        {
            Unlock(completeArenaOrBossNoDmgTaken);
        }
        if ((int)LevelManager.Player.Health == 1)
        {
            Unlock(completeArenaOrBossWithOneHP);
        }
        if (LevelManager.Player.Fury.FuryModeActive)
        {
            Unlock(completeArenaOrBossInFury);
        }
    }

    private void PlayerPerfectBlockedEvent(PlayerPerfectBlockedEvent e)
    {
        // Same sliding window as stuns but three seconds long: the counter equals the perfect
        // blocks in the last three seconds.
        prf.perfectBlocksRecently++;
        if (prf.perfectBlocksRecently >= perfectBlockMultipleInQuickSuccession.value)
        {
            Unlock(perfectBlockMultipleInQuickSuccession);
        }
        StartCoroutine(ld());
        IEnumerator ld()
        {
            yield return new WaitForSeconds(3);
            prf.perfectBlocksRecently--;
        }
    }

    private void RuneSetEquippedEvent(RuneSetEquippedEvent e)
    {
        // Re-evaluated on every equip from the currently active runes. The mana, dark and
        // elemental builds each need all five listed runes.
        if (ArtifactInventory.IsActive<ArtifactManaOnSkill>()
            && ArtifactInventory.IsActive<ArtifactManaRegen>()
            && ArtifactInventory.IsActive<ArtifactManaOnBlock>()
            && ArtifactInventory.IsActive<ArtifactIncreaseMaxMana>()
            && ArtifactInventory.IsActive<ArtifactFuryOnLowMana>()) 
        {
            Unlock(runeBuildMana);
        }
        if (ArtifactInventory.IsActive<ArtifactRampingSpellDamage>()
            && ArtifactInventory.IsActive<ArtifactHealOnBlock>()
            && ArtifactInventory.IsActive<ArtifactFuryGainTradeoff>()
            && ArtifactInventory.IsActive<ArtifactHealOnSkill>()
            && ArtifactInventory.IsActive<ArtifactBuffOnLowLife>())
        {
            Unlock(runeBuildDark);
        }
        if (ArtifactInventory.IsActive<ArtifactShieldOnce>()
            && ArtifactInventory.IsActive<ArtifactDamageWave>()
            && ArtifactInventory.IsActive<ArtifactFireOnStun>()
            && ArtifactInventory.IsActive<ArtifactLightningOnHit>()
            && ArtifactInventory.IsActive<ArtifactIceOnDamageTaken>())
        {
            Unlock(runeBuildElemental);
        }
        // The cooldown build needs at least 4 of these 8 runes plus ArtifactReduceRuneCD. For
        // example, ShieldOnce, LightningOnHit, IceOnDamageTaken and FireOnStun give 4 and unlock
        // it only if ReduceRuneCD is also active.
        int countCooldownRunes = 0;
        if (ArtifactInventory.IsActive<ArtifactStunAllOnLowLife>()) countCooldownRunes++;
        if (ArtifactInventory.IsActive<ArtifactShieldOnce>()) countCooldownRunes++;
        if (ArtifactInventory.IsActive<ArtifactLightningOnHit>()) countCooldownRunes++;
        if (ArtifactInventory.IsActive<ArtifactIceOnDamageTaken>()) countCooldownRunes++;
        if (ArtifactInventory.IsActive<ArtifactFireOnStun>()) countCooldownRunes++;
        if (ArtifactInventory.IsActive<ArtifactLifeRegen>()) countCooldownRunes++;
        if (ArtifactInventory.IsActive<ArtifactSwapBuff>()) countCooldownRunes++;
        if (ArtifactInventory.IsActive<ArtifactDamageWave>()) countCooldownRunes++;

        if (countCooldownRunes >= 4 && ArtifactInventory.IsActive<ArtifactReduceRuneCD>())
        {
            Unlock(runeBuildCooldowns);
        }

        // The tank build needs at least 5 of these 9 runes, with no further condition.
        int countTankRunes = 0;
        if (ArtifactInventory.IsActive<ArtifactStunAllOnLowLife>()) countTankRunes++;
        if (ArtifactInventory.IsActive<ArtifactShieldOnce>()) countTankRunes++;
        if (ArtifactInventory.IsActive<ArtifactIceOnDamageTaken>()) countTankRunes++;
        if (ArtifactInventory.IsActive<ArtifactLifeRegen>()) countTankRunes++;
        if (ArtifactInventory.IsActive<ArtifactImperfectBlockImprove>()) countTankRunes++;
        if (ArtifactInventory.IsActive<ArtifactHealOnBlock>()) countTankRunes++;
        if (ArtifactInventory.IsActive<ArtifactManaOnBlock>()) countTankRunes++;
        if (ArtifactInventory.IsActive<ArtifactStunOnce>()) countTankRunes++;
        if (ArtifactInventory.IsActive<ArtifactHealOnSkill>()) countTankRunes++;

        if (countTankRunes >= 5)
        {
            Unlock(runeBuildTank);
        }

        // Needs these four runes; any other active runes don't matter.
        if (ArtifactInventory.IsActive<ArtifactImperfectBlockImprove>()
            && ArtifactInventory.IsActive<ArtifactLifeRegen>()
            && ArtifactInventory.IsActive<ArtifactHealOnSkill>()
            && ArtifactInventory.IsActive<ArtifactHealOnBlock>())
        {
            Unlock(runeBuildBroken);
        }
    }



    private void CurrencyCollectedEvent(CurrencyCollectedEvent e)
    {
        // The total accumulates across sessions. getMoney2 is checked only inside the getMoney1
        // branch, so it unlocks only once the total also reaches getMoney1's value.
        prf.moneyCollected += e.amount;
        if (prf.moneyCollected >= getMoney1.value)
        {
            Unlock(getMoney1);
            if (prf.moneyCollected >= getMoney2.value)
            {
                Unlock(getMoney2);
            }
        }
    }

    private void ComboCounterAddedEvent(ComboCounterAddedEvent e)
    {
        // Reads the live combo from ComboCounter rather than from the event.
        if (ComboCounter.CurrentCombo >= achieveComboCount.value)
        {
            Unlock(achieveComboCount);
        }
    }

    private void RuneSlotCollectedEvent(RuneSlotCollectedEvent e)
    {
        // Thresholds 2 and 5 are fixed here; the assets' values are not read.
        if (PlayerProfile.Current.maxArtifactSlots >= 2)
        {
            Unlock(getOneRuneSlot);
        }
        if (PlayerProfile.Current.maxArtifactSlots >= 5)
        {
            Unlock(getAllRuneSlots);
        }
    }

    private void ManaShardCollectedEvent(ManaShardCollectedEvent e)
    {
        // The first-orb threshold is fixed at 1, while all-orbs compares PlayerProfile's count
        // with the asset value; the life handler below works the same way.
        if (PlayerProfile.Current.manaOrbsCollected >= 1)
        {
            Unlock(getOneMana);
        }
        if (PlayerProfile.Current.manaOrbsCollected >= getAllMana.value)
        {
            Unlock(getAllMana);
        }
    }

    private void LifeShardCollectedEvent(LifeShardCollectedEvent e)
    {
        if (PlayerProfile.Current.lifeOrbsCollected >= 1)
        {
            Unlock(getOneHP);
        }
        if (PlayerProfile.Current.lifeOrbsCollected >= getAllHP.value)
        {
            Unlock(getAllHP);
        }
    }

    private void MasteryAllocatedEvent(MasteryAllocatedEvent e)
    {
        if (SkillTree.AreAllMasteriesAllocated())
        {
            Unlock(getAllMasteries);
        }
    }

    private void SkillLearnedThroughUltEvent(SkillLearnedThroughUltEvent e)
    {
        // Wraps the id in a SkillAllocatedEvent and calls the handler directly, without publishing
        // through EventCenter, so skills learned this way get the same checks.
        SkillAllocatedEvent(new SkillAllocatedEvent(e.id));
    }
    private void SkillAllocatedEvent(SkillAllocatedEvent e)
    {
        // Ids are matched exactly and case-sensitively. At most one single-skill achievement fires
        // per call, but the all-spells check runs on every allocation.
        if (e.id == "WeaponSpear")
        {
            Unlock(getSpear);
        } 
        else if (e.id == "FurySlotA")
        {
            Unlock(getFuryA);
        }
        else if (e.id == "FurySlotB")
        {
            Unlock(getFuryB);
        }
        else if (e.id == "Dash")
        {
            Unlock(getAirDash);
        }
        else if (e.id == "WallJump")
        {
            Unlock(getWallJump);

        }

        if (SkillTree.AreAllSpellsAllocated())
        {
            Unlock(getAllSpells);
        }
    }

    private void FuryModeStartedEvent(FuryModeStartedEvent e)
    {
        // Persists across sessions; unlocks once the count of fury activations reaches the asset
        // value.
        prf.furyTriggered++;
        if (prf.furyTriggered >= triggerFuryCount.value)
        {
            Unlock(triggerFuryCount);
        }
    }

    private void EnemyDiedEvent(EnemyDiedEvent e)
    {
        // The kill count and mid-air kills count only when the last hit was dealt by Fjor. The
        // own-projectile, wall, many-in-one-hit, boss and stun checks run for any death.
        if (e.comb.LastHitReceived && e.comb.LastHitReceived.Dealer is Fjor)
        {
            prf.enemiesKilled++;
            // Counts player kills in the current frame; the coroutine at the end of this handler
            // clears it one frame later, so enemies killed together are counted together.
            prf.killedThisFrame++;
            if (prf.enemiesKilled >= killEnemyCount.value)
            {
                Unlock(killEnemyCount);
            }
            if (!e.comb.IsGrounded && !e.comb.Flying)
            {
                prf.nonFlyingEnemiesKilledMidAir++;
                // Here the counter must exceed the value: with value 10, the eleventh mid-air kill
                // unlocks it.
                if(prf.nonFlyingEnemiesKilledMidAir > killNonFlyingMidAir.value)
                {
                    Unlock(killNonFlyingMidAir);
                }
            }
        }
        if (e.comb.LastHitReceived)
        {
            // A projectile whose Source is the dying combatant's own transform means it was killed
            // by its own shot.
            if (e.comb.LastHitReceived.IsProjectile && e.comb.LastHitReceived.Source == e.comb.transform)
            {
                Unlock(killEnemyWithOwnProjectile);
            }
            // Wall collisions arrive as the shared LevelManager.WallHit instance, so a reference
            // comparison identifies them; the counter must exceed the value.
            if(e.comb.LastHitReceived == LevelManager.WallHit)
            {
                prf.enemiesKilledWithCollision++;
                if (prf.enemiesKilledWithCollision > killEnemyWithCollisionCount.value)
                {
                    Unlock(killEnemyWithCollisionCount);
                }
            }

        }
        // With value 3, the fourth player kill in the same frame unlocks it. The check runs on
        // every death, but only player kills raise the counter.
        if(prf.killedThisFrame > killManyEnemiesInOneHit.value)
        {
            Unlock(killManyEnemiesInOneHit);
        }

        if (e.comb.isBoss)
        {
            // Bosses are identified by object-name prefix. The first matching prefix wins, and
            // bosses without a listed prefix unlock nothing here.
            if(e.comb.name.StartsWith("ENEMY_Witch"))
            {
                Unlock(killWitch);
            }
            else if(e.comb.name.StartsWith("ENEMY_EmpireTracker"))
            {
                Unlock(killTracker);
            }
            else if(e.comb.name.StartsWith("ENEMY_CrystalChief"))
            {
                Unlock(killCrystalChief);
            }
            else if(e.comb.name.StartsWith("ENEMY_CataBoss"))
            {
                Unlock(killSpearHero);
            }
            else if(e.comb.name.StartsWith("ENEMY_EmpireCaptain"))
            {
                Unlock(killCaptain);
            }
            else if(e.comb.name.StartsWith("ENEMY_EmpireWitchDoctor"))
            {
                Unlock(killFaust);
            }
        }

        // The value is read as seconds: the enemy must still be stunned when it dies, and its
        // current stun must have lasted at least that long.
        if (e.comb.Stunned && Time.time - e.comb.LastTimeContiniousStunBegan >= killEnemyAfterStunnedDuration.value)
        {
            Unlock(killEnemyAfterStunnedDuration);
        }

        // Every death starts its own reset coroutine; each one sets zero, so several deaths in one
        // frame just clear the same counter.
        StartCoroutine(le());
        IEnumerator le()
        {
            yield return null;
            prf.killedThisFrame = 0;
        }
    }

    private void Unlock(Achievement a)
    {
        // An id already in the set returns before anything is reported or saved, so the store
        // hears each achievement once per profile.
        if (prf.unlockedIDs.Contains(a.id)) return;
        // A new unlock also saves the whole profile, including every stat counter.
        if (prf.unlockedIDs.Add(a.id))
        {
            //Achievement unlocked for the first time.
            Debug.Log("Achievement Unlocked! " + a.id);
            StoreService.UnlockAchievement(a.id);
            prf.Save();
        }
    }
}

/// <summary>
/// Persisted through SaveSystem. The JsonIgnore fields are per-session windows and restart at zero
/// after a load.
/// </summary>
public class AchievementProfile
{
    // Loading fills the set the constructor made, so it keeps comparing case-insensitively.
    [Newtonsoft.Json.JsonProperty(ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Reuse)]
    public HashSet<string> unlockedIDs;

    //stats
    public int enemiesKilled;
    public int nonFlyingEnemiesKilledMidAir;
    public int enemiesKilledWithCollision;
    public int furyTriggered;
    public int moneyCollected;
    public int moneyPilesBroken;
    [Newtonsoft.Json.JsonIgnore]
    public int perfectBlocksRecently;
    [Newtonsoft.Json.JsonIgnore]
    public int stunsRecently;
    [Newtonsoft.Json.JsonIgnore]
    public int killedThisFrame;
    [Newtonsoft.Json.JsonIgnore]
    public int hitsTakenThisEncounter;

    /// <summary>
    /// Used when loading, so a loaded profile starts from these defaults and the case-insensitive
    /// set before saved values are applied.
    /// </summary>
    [Newtonsoft.Json.JsonConstructor]
    public AchievementProfile()
    {
        unlockedIDs = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
        enemiesKilled = 0;
        nonFlyingEnemiesKilledMidAir = 0;
        enemiesKilledWithCollision = 0;
        furyTriggered = 0;
        moneyCollected = 0;
        moneyPilesBroken = 0;
        perfectBlocksRecently = 0;
        stunsRecently = 0;
        killedThisFrame = 0;
        hitsTakenThisEncounter = 0;
    }

    public void Reset()
    {
        // Replaces the set with a new case-insensitive one and zeroes every counter; it neither
        // saves nor informs the store.
        unlockedIDs = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
        enemiesKilled = 0;
        nonFlyingEnemiesKilledMidAir = 0;
        enemiesKilledWithCollision = 0;
        furyTriggered = 0;
        moneyCollected = 0;
        moneyPilesBroken = 0;
        perfectBlocksRecently = 0;
        stunsRecently = 0;
        killedThisFrame = 0;
        hitsTakenThisEncounter = 0;
    }

    public void Save()
    {
        // Writes the local save first, then pushes the six persistent counters and commits them
        // with StoreStats. Unlocked ids are not re-sent here, because Unlock reports them as they
        // happen.
        SaveSystem.SaveAchievements(this);
        SetStatAndSave(nameof(this.enemiesKilled), ref this.enemiesKilled);
        SetStatAndSave(nameof(this.nonFlyingEnemiesKilledMidAir), ref this.nonFlyingEnemiesKilledMidAir);
        SetStatAndSave(nameof(this.enemiesKilledWithCollision), ref this.enemiesKilledWithCollision);
        SetStatAndSave(nameof(this.furyTriggered), ref this.furyTriggered);
        SetStatAndSave(nameof(this.moneyCollected), ref this.moneyCollected);
        SetStatAndSave(nameof(this.moneyPilesBroken), ref this.moneyPilesBroken);
        StoreService.StoreStats();
    }

    internal static void SetStatAndSave(string id, ref int localValue)
    {
        // Only forwards the value to the store; the ref parameter is read, never written.
        StoreService.SetStat(id, localValue);
    }

    public void Merge()
    {
        // The local save is written before reconciling, so values raised by the merge reach disk
        // at the next Save. The store part runs only when SteamManager is initialized.
        SaveSystem.SaveAchievements(this);
        if (SteamManager.Initialized)
        {
            bool changedStore = false;
            bool changedLocal = false;
            // Every local id missing from the store is unlocked there; ids found only on the store
            // side are not copied into the set.
            foreach (var item in this.unlockedIDs)
            {
                if (!StoreService.GetAchievement(item))
                {
                    StoreService.UnlockAchievement(item);
                    changedStore = true;
                }
            }
            this.MergeAndSetStat(nameof(this.enemiesKilled), ref this.enemiesKilled, ref changedLocal, ref changedStore);
            this.MergeAndSetStat(nameof(this.nonFlyingEnemiesKilledMidAir), ref this.nonFlyingEnemiesKilledMidAir, ref changedLocal, ref changedStore);
            this.MergeAndSetStat(nameof(this.enemiesKilledWithCollision), ref this.enemiesKilledWithCollision, ref changedLocal, ref changedStore);
            this.MergeAndSetStat(nameof(this.furyTriggered), ref this.furyTriggered, ref changedLocal, ref changedStore);
            this.MergeAndSetStat(nameof(this.moneyCollected), ref this.moneyCollected, ref changedLocal, ref changedStore);
            this.MergeAndSetStat(nameof(this.moneyPilesBroken), ref this.moneyPilesBroken, ref changedLocal, ref changedStore);

            // The store is committed only when an achievement or stat was pushed to it.
            if (changedStore)
            {
                StoreService.StoreStats();
            }
        }
    }
    private void MergeAndSetStat(string id, ref int localValue, ref bool changedLocal, ref bool changedStore)
    {
        // Keeps the larger value on both sides. With local 12 and store 20, local becomes 20 and
        // the store is left alone; with local 30 and store 20, the store is set to 30 and
        // changedStore is raised.
        int storeValue = StoreService.GetStat(id);

        int maxValue = Mathf.Max(localValue, storeValue);
        if (maxValue != localValue)
        {
            localValue = maxValue;
            changedLocal = true;
        }
        if (maxValue != storeValue)
        {
            changedStore = true;
            StoreService.SetStat(id, maxValue);
        }
    }
}
