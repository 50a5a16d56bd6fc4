/*
 * Spawns one wave of enemies, whose types and positions Awake reads from the combatants placed
 * under it, and reports their deaths to its owning Fight. Begin resets per-run state and starts
 * BeginCor, which waits an optional delay and then, for each lineup entry, spawns at once or fires
 * a projectile from the owner's origin and spawns on impact. Spawn either instantiates a prefab or
 * reactivates the existing combatant, then sets facing, the death callback, arena setup and money.
 * In boss-with-summons mode the spawned enemy is tracked, and its damage starts summon waves at
 * health thresholds; End and KillAll finish those summon waves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Combat;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Serialization;
using static LevelManager;
using Object = UnityEngine.Object;

[ExecuteInEditMode]
public class FightWave : MonoBehaviour
{
    public enum FightProceedMode
    {
        DefeatAll,
        Timer,
        _Migrated
    }

    [SerializeField] private bool initiallyVisible;
    [SerializeField] private bool moveIfPlayerOnSameSide;

    /// <summary>
    /// Seconds after which Fight ends this wave even with enemies alive, unless the wave is final
    /// in its set.
    /// </summary>
    [SerializeField] private float timeUntilNextWave = 7f;
    /// <summary>
    /// Seconds BeginCor waits after onBegin before spawning.
    /// </summary>
    [SerializeField][FormerlySerializedAs("activationDelay")][FormerlySerializedAs("delayBeforeStart")][Space]private float delayBeforeSpawning;
    [SerializeField] private UltEvents.UltEvent onBegin;
    [FormerlySerializedAs("onComplete")][SerializeField] private UltEvents.UltEvent onEnd;
    [SerializeField][ReadOnly][Space] private int deadCount;
    [SerializeField] private bool facePlayerImmediately = true;
    /// <summary>
    /// When set, Spawn reuses the combatant at the same index in instantiatedCombatants; this
    /// matches the lineup because Awake built the lineup from that list in order, and the list is
    /// not cleared in this mode.
    /// </summary>
    [SerializeField][Space] private bool activateInsteadOfInstantiate;
    [SerializeField] private bool bossWithSummonsMode;
    /// <summary>
    /// Also makes DelayPostCompletion 2.8 seconds, which Fight waits before the next wave.
    /// </summary>
    [SerializeField] private bool dropAccumulatedMoneyOnComplete;

    /// <summary>
    /// Kept in threshold order; each entry's wave starts once the tracked boss's PercentageFull
    /// drops below its HPFraction.
    /// </summary>
    [SerializeField] private HpFractionAndWave[] summonWaves;

    [SerializeField] private bool overrideBossName;
    [SerializeField] private LocalizedString bossNameOverride;

    [HideInInspector] public FightProceedMode proceedMode;
    [HideInInspector] public UltEvents.UltEvent onStartedSpawning;
    [HideInInspector] public UltEvents.UltEvent onEnemyDied;
    public Action<Combatant> onEnemyDiedCmb;
    
    /// <summary>
    /// Fight ends a wave with this flag only after all active enemies die, and records set
    /// completion in a crucible.
    /// </summary>
    [FormerlySerializedAs("finalWaveInSet")][ReadOnly] public bool isFinalWaveInSet;
    [ReadOnly] public int waveSet;

    /// <summary>
    /// Projectiles still in flight; each is removed when it lands, and KillAll destroys the rest so
    /// they never spawn.
    /// </summary>
    private readonly List<ProjectileBase> _activeSpawnProjectiles = new();

    /// <summary>
    /// Pairs of prefab key and position, fixed after Awake; the count is TotalEnemyCount.
    /// </summary>
    private readonly List<(string, Vector2)> _combatantLineup = new();

    private Combatant _trackedBoss;
    /// <summary>
    /// Index of the last summon wave started, -1 before any.
    /// </summary>
    private int _lastSummonedWaveId;
    /// <summary>
    /// Combatants that already carry the death callback, so reused combatants do not get a second
    /// one on later runs.
    /// </summary>
    private readonly HashSet<Combatant> _deathHandlerAttached = new();
    
    [ReadOnly] public List<Combatant> instantiatedCombatants = new();

    public bool MoneyDropDuringFightEnabled { get; set; }
    public bool InitiallyVisible => initiallyVisible;
    public int DeadCount => deadCount;
    public int TotalEnemyCount => _combatantLineup.Count;
    public float TimeUntilNextWave => timeUntilNextWave;
    public Fight Owner { get; set; }

    public float DelayPostCompletion => dropAccumulatedMoneyOnComplete ? 2.8f : 0f;

    public void Begin()
    {
        deadCount = 0;
        _trackedBoss = null;
        _lastSummonedWaveId = -1;
        
        StartCoroutine(BeginCor());
    }

    public void End()
    {
        if (bossWithSummonsMode)
        {
            // Ending before any spawn leaves _trackedBoss null.
            if (_trackedBoss != null)
                _trackedBoss.onDamageReceived -= OnTrackedBossDamaged;

            foreach (var x in summonWaves)
            {
                x.Wave.End();
                x.Wave.KillAll();
            }
        }
        
        onEnd.Invoke();
        
        // Fight waits the 2.8 second DelayPostCompletion after this event before starting the next
        // wave.
        if (dropAccumulatedMoneyOnComplete)
        {
            EventCenter.Invoke<ShouldDropAccumulatedTrialMoney>();
        }
    }

    /// <summary>
    /// Starts, in order, every summon wave whose threshold the boss has passed, so one large hit
    /// can start several. For example, thresholds 0.75 and 0.5 with PercentageFull falling from 0.8
    /// to 0.4 start both. Each summon wave gets this wave's Owner and so the Fight's projectile
    /// settings.
    /// </summary>
    private void OnTrackedBossDamaged()
    {
        while (_lastSummonedWaveId + 1 < summonWaves.Length && summonWaves[_lastSummonedWaveId + 1].HPFraction > _trackedBoss.Health.PercentageFull)
        {
            _lastSummonedWaveId += 1;
            summonWaves[_lastSummonedWaveId].Wave.Owner = Owner;
            summonWaves[_lastSummonedWaveId].Wave.Begin();
        }
    }

    /// <summary>
    /// Kills only living combatants, destroys in-flight spawn projectiles, and ends and clears
    /// every summon wave whether or not boss mode is on.
    /// </summary>
    public void KillAll()
    {
        foreach (var e in instantiatedCombatants)
        {
            if (!e.IsDead) e.Die(null);
        }

        foreach (var x in _activeSpawnProjectiles)
        {
            MonoBehaviourExtensions.Destroy(x);
        }

        foreach (var x in summonWaves)
        {
            x.Wave.End();
            x.Wave.KillAll();
        }
        
        _activeSpawnProjectiles.Clear();
    }

    private void Awake()
    {
        // Only in play mode are combatants hidden and the lineup built.
        if (!Application.isPlaying) return;
        
        foreach (var c in instantiatedCombatants)
        {
            if (!initiallyVisible)
                c.gameObject.SetActive(false);
            
            // The key is the object name without "ENEMY_", cut at the first space; for example
            // "ENEMY_Slime (2)" gives "Slime". Spawn passes it to GetEnemyPrefabByID.
            _combatantLineup.Add((new string(c.name.Replace("ENEMY_", "").TakeWhile(x => x != ' ').ToArray()), c.transform.position));
        }
    }

    private IEnumerator BeginCor()
    {
        onBegin.Invoke();

        if (delayBeforeSpawning > 0f)
        {
            yield return new WaitForSeconds(delayBeforeSpawning);
        }
        
        // In instantiate mode the list is refilled with fresh spawns on each run.
        if (!activateInsteadOfInstantiate)
        {
            instantiatedCombatants.Clear();
        }

        var projectilePrefab = Owner.ProjectilePrefab;
        
        foreach (var entry in _combatantLineup)
        {
            ProjectileBase proj;
            Vector2 targetPos = entry.Item2;
            bool isFloating;
            
            // Places the enemy at the same distance from the wave, on the side away from the
            // player. For example, wave x 10, player x 4 and entry x 7 give a distance of 3 and a
            // target of 13.
            if (moveIfPlayerOnSameSide)
            {
                var selfPos = transform.position.x;
                var playerPos = Player.transform.position.x;
                var distFromPlayer = Mathf.Abs(transform.position.x - entry.Item2.x);
                var isPlayerRight = selfPos - playerPos > 0f;
                targetPos.x = isPlayerRight ? transform.position.x + distFromPlayer : transform.position.x - distFromPlayer;
            }

            // Two identical entries both resolve to the first one's index.
            var combID = _combatantLineup.IndexOf(entry);

            // Enemies tagged FloatingEnemy are never delivered by projectile.
            isFloating = activateInsteadOfInstantiate ? instantiatedCombatants[combID].CompareTag("FloatingEnemy") : GetEnemyPrefabByID(_combatantLineup[combID].Item1).CompareTag("FloatingEnemy");
            
            // Projectile delivery applies only when projectiles are on and the wave starts hidden.
            // The enemy spawns at the target with full health and poise when the projectile lands,
            // so the loop skips adding it now.
            if (projectilePrefab && !InitiallyVisible && !isFloating)
            {
                proj = Instantiate(projectilePrefab, Owner.ProjectileOrigin, Quaternion.identity);
                _activeSpawnProjectiles.Add(proj);
                proj.SetTarget(targetPos);
                proj.SetDirection(Vector2.up, 0f);
                proj.SetSrcLastPosition(targetPos.PlusY(7f));
                proj.Activate(0f);
                
                proj.onReachTarget += () =>
                                      {
                                          var e = Spawn(combID, targetPos, true);
                                          instantiatedCombatants.Add(e);
                                          
                                          proj.DestroyAfter(0.3f);
                                          proj.DeactivateAndOverrideVelocity(0f);
                                          _activeSpawnProjectiles.Remove(proj);
                                      };
                EventCenter.Invoke<TrialEnemySpawnFXBegin>();
                continue;
            }
            
            var enemy = Spawn(combID, targetPos, false);

            if (!activateInsteadOfInstantiate)
            {
                instantiatedCombatants.Add(enemy);
            }
        }
        
        // Fires once every entry has spawned or launched, not when projectile enemies land; Fight
        // then starts checking the wave.
        onStartedSpawning.Invoke();
    }

    /// <summary>
    /// restoreStats is true only for enemies delivered by projectile.
    /// </summary>
    private Combatant Spawn(int id, Vector2 pos, bool restoreStats) 
    {
        Combatant enemy;
        if (!activateInsteadOfInstantiate)
        {
            enemy = Instantiate(GetEnemyPrefabByID(_combatantLineup[id].Item1), pos, Quaternion.identity);
        }
        else
        {
            enemy = instantiatedCombatants[id];
        }

        if (overrideBossName && enemy.isBoss)
        {
            enemy.displayName = bossNameOverride;
        }

        if (!InitiallyVisible)
            enemy.gameObject.SetActive(true);

        if (restoreStats)
        {
            enemy.Health.RestoreFull();
            enemy.Poise.RestoreFull();
        }

        if (facePlayerImmediately)
        {
            enemy.Flippable.Face(Player);
        }

        // Taken after the optional turn, so the player-facing direction becomes the default.
        enemy.DefaultFacingDirection = enemy.Flippable.FacingDirection;

        // In instantiate mode every spawn is a new object and always gets the callback; in
        // activate mode HashSet.Add returns false for combatants already handled.
        if (!activateInsteadOfInstantiate || _deathHandlerAttached.Add(enemy))
        {
            enemy.onDeath.DynamicCalls += _ =>
                                          {
                                              deadCount++;
                                              onEnemyDied?.Invoke();
                                              onEnemyDiedCmb?.Invoke(enemy);
                                          };
        }

        if (!activateInsteadOfInstantiate)
        {
            // Fresh instances start with FSMOwner disabled; reused combatants keep their state.
            enemy.FSMOwner.enabled = false;
        }

        // Visible waves set up on the arena at once; hidden ones play spawn FX and pass 0.5.
        if (InitiallyVisible)
        {
            enemy.InitOnArena(0f);
        }
        else
        {
            enemy.PlaySpawnFX();
            enemy.InitOnArena(0.5f);
        }
            
        // Only ever turns money dropping on, never off.
        if (MoneyDropDuringFightEnabled)
        {
            enemy.CanDropMoney = true;
        }
            
        // The last enemy this wave spawns becomes the tracked boss.
        if (bossWithSummonsMode)
        {
            _trackedBoss = enemy;
            _trackedBoss.onDamageReceived += OnTrackedBossDamaged;
        }

        return enemy;
    }

    [System.Serializable]
    private struct HpFractionAndWave
    {
        public float HPFraction;
        public FightWave Wave;
    }
}
