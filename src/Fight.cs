/*
 * Runs a trial as a series of enemy waves taken from its active child FightWave components, and
 * decides when each wave ends and when the fight is won. Awake collects the waves and subscribes
 * to their enemy deaths. BeginInternal resets the counters, picks the first wave of StartFromSet
 * and calls Proceed. Proceed pauses Update and starts a coroutine that waits, then begins the next
 * wave, loops the waves or calls Win. Update runs once a wave has started spawning, and ends the
 * current wave by enemy count or by timer, which advances the index and calls Proceed again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Combat;
using UnityEngine;
using static UnityEngine.Mathf;
using Object = UnityEngine.Object;

[ExecuteInEditMode]
public class Fight : Trial
{
    /// <summary>
    /// Waves kept in child order and indexed by _currentWave; an index equal to Count means every
    /// wave has been started.
    /// </summary>
    private readonly List<FightWave> _waves = new();
    /// <summary>
    /// Seconds ProceedCor waits before each wave, on top of the previous wave's post-completion
    /// delay.
    /// </summary>
    [SerializeField] private float delayBetweenProceedings = 0.1f;

    [SerializeField] private bool spawnProjectiles;
    [SerializeField] private bool moneyCanDropDuringFight;
    [SerializeField] private ProjectileBase projectilePrefab;
    [SerializeField] private Transform projectileOrigin;

    /// <summary>
    /// Denominator of both progress ratios; BeginInternal recounts it so it covers only the waves
    /// from StartFromSet onward.
    /// </summary>
    private int _totalEnemyCount;
    private int _spawnedEnemyCount;
    /// <summary>
    /// Enemies begun but not yet dead, across waves. BeginWave adds a whole wave's count and each
    /// death subtracts one, so enemies still alive from earlier timed waves stay included.
    /// </summary>
    private int _activeEnemyCount;
    private int _deadEnemyCount;

    private float _timeSinceWaveStarted;
    /// <summary>
    /// Gate for Update: false while ProceedCor waits, set true by the wave's onStartedSpawning
    /// callback.
    /// </summary>
    private bool _shouldUpdate;

    /// <summary>
    /// Last spawn progress sent, so TrialProgressUpdatedEvent fires only when the value changes.
    /// </summary>
    private float _lastProgress;
    /// <summary>
    /// Post-completion delay of the wave that just ended, waited at the start of the next
    /// ProceedCor.
    /// </summary>
    private float _currentPostWaveDelay;

    /// <summary>
    /// BeginInternal starts at the first wave whose waveSet equals this, or at index 0 if none
    /// matches.
    /// </summary>
    public int StartFromSet { get; set; } = 1;

    /// <summary>
    /// Null when spawnProjectiles is off, which makes each FightWave spawn its enemies directly
    /// instead of sending projectiles.
    /// </summary>
    public ProjectileBase ProjectilePrefab => spawnProjectiles ? projectilePrefab : null;
    public Vector2 ProjectileOrigin => projectileOrigin.position;

    /// <summary>
    /// With 3 waves this is true for indices 0 to 2 and false at 3.
    /// </summary>
    private bool NotFinalWave => _waves.Count > _currentWave;
    /// <summary>
    /// For example, 6 dead of 12 gives 0.5; ProceedCor wins or loops only once this reaches 1.
    /// </summary>
    private float TotalProgress => (float)_deadEnemyCount / _totalEnemyCount;
    private float TotalSpawnProgress => (float)_spawnedEnemyCount / _totalEnemyCount;

    private int _currentWave = -1;
    private int _currentWaveSet = -1;

    protected override void Awake()
    {
        base.Awake();
        // Under ExecuteInEditMode, waves are gathered only while playing.
        if (!Application.isPlaying) return;

        for (var i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            // Inactive children are skipped, so they neither run nor add to the enemy total.
            if (!child.gameObject.activeSelf) continue;

            var wave = child.GetComponent<FightWave>();
            if (!wave) continue;

            _waves.Add(wave);
            wave.Owner = this;
            _totalEnemyCount += wave.TotalEnemyCount;

            // Enemy deaths from every gathered wave return here for counting and money.
            wave.onEnemyDiedCmb += OnEnemyDied;
        }
        
        // Without a TrialCondition component, a default one is added: survive for victory-timer
        // trials, defeat-all otherwise.
        if (!TrialCondition)
        {
            if (timerType is TimerType.VictoryTimer)
            {
                _trialCondition = gameObject.AddComponent<SurviveTrialCondition>();
            }
            else
            {
                _trialCondition = gameObject.AddComponent<DefeatAllTrialCondition>();
            }
        }

        _shouldUpdate = false;
        
        foreach (var wave in _waves)
        {
            wave.MoneyDropDuringFightEnabled = moneyCanDropDuringFight;
        }
    }

    /// <summary>
    /// In a crucible, finishing the last wave of a set records waveSet + 1 for that crucible, and
    /// saves only when the stored value changes; TryAdd seeds -1 when there is no entry yet. The
    /// wave is then ended, its post-completion delay stored and the index advanced before Proceed.
    /// </summary>
    private void EndWaveAndIncrement()
    {
        var tg = TrialGroup.CurrentRunning;
        if (tg && tg.IsCrucible && _waves[_currentWave].isFinalWaveInSet)
        {
            PlayerProfile.Current.crucibleIdAndWaveSetsReached.TryAdd(tg.CrucibleID, -1);

            if (PlayerProfile.Current.crucibleIdAndWaveSetsReached[tg.CrucibleID] != _waves[_currentWave].waveSet + 1)
            {
                PlayerProfile.Current.crucibleIdAndWaveSetsReached[tg.CrucibleID] = _waves[_currentWave].waveSet + 1;

                SaveSystem.SavePlayerProfile();
            }
        }

        _waves[_currentWave].End();
        _currentPostWaveDelay = _waves[_currentWave].DelayPostCompletion;
        ++_currentWave;
        
        Proceed();
    }
    
    private void Update()
    {
        if (!_shouldUpdate) return;

        _timeSinceWaveStarted += Time.deltaTime;

        if (!_lastProgress.Approximately(TotalSpawnProgress))
        {
            _lastProgress = TotalSpawnProgress;
            EventCenter.Invoke(new TrialProgressUpdatedEvent(TotalSpawnProgress));
        }

        // A wave that is final in its set waits until no active enemies remain. Other waves end
        // after 1.3 seconds with none alive, or when TimeUntilNextWave runs out even if enemies
        // are still alive.
        if (_waves[_currentWave].isFinalWaveInSet)
        {
            if (_activeEnemyCount == 0)
            {
                EndWaveAndIncrement();
            }
        }
        else
        {
            if (_timeSinceWaveStarted > 1.3f && _activeEnemyCount == 0 ||
                _timeSinceWaveStarted > _waves[_currentWave].TimeUntilNextWave)
            {
                EndWaveAndIncrement();
            }
        }
    }
    
    protected override void BeginInternal()
    {
        base.BeginInternal();

        _currentPostWaveDelay = 0f;
        _spawnedEnemyCount = 0;
        _deadEnemyCount = 0;
        _timeSinceWaveStarted = 0f;
        // For example, waves with sets [1, 1, 2, 2] and StartFromSet 2 give index 2.
        _currentWave = _waves.FindIndex(x => x.waveSet == StartFromSet);
        // Reset to 0 so that ProceedCor announces the first set in a crucible, unless that set is
        // itself 0.
        _currentWaveSet = 0;

        if (_currentWave == -1) _currentWave = 0;

        _activeEnemyCount = 0;

        // For example, waves of 4, 4 and 6 enemies, where only the 6 are in set 2 or later, with
        // StartFromSet 2, give a total of 6.
        _totalEnemyCount = 0;
        foreach (var wave in _waves)
        {
            if (wave.waveSet >= StartFromSet)
            {
                _totalEnemyCount += wave.TotalEnemyCount;
            }
        }

        Proceed();
    }

    private void Proceed()
    {
        // Update stays paused through the delays, so the finished wave's end condition is not
        // checked again.
        _shouldUpdate = false;
        StartCoroutine(ProceedCor());
    }

    private IEnumerator ProceedCor()
    {
        yield return new WaitForSeconds(delayBetweenProceedings);
        yield return new WaitForSeconds(_currentPostWaveDelay);

        // Cleanup sets _currentWave to -1, so a coroutine still waiting when the trial ends stops
        // here.
        if (_currentWave < 0) yield break;

        if (TrialGroup.CurrentRunning && TrialGroup.CurrentRunning.IsCrucible && NotFinalWave && _currentWaveSet != _waves[_currentWave].waveSet)
        {
            _currentWaveSet = _waves[_currentWave].waveSet;
            EventCenter.Invoke(new TrialWaveSetUpdated(_waves[_currentWave].waveSet));
        }

        _timeSinceWaveStarted = 0f;
        
        // Past the last wave, the fight is won, or restarted when the condition loops, only once
        // every counted enemy has died.
        if (NotFinalWave)
        {
            BeginWave();
        }
        else if (TotalProgress >= 1f)
        {
            if (TrialCondition && TrialCondition.ShouldLoop)
            {
                // The loop clears the death and spawn counts but keeps _totalEnemyCount, so
                // progress starts again from 0.
                _deadEnemyCount = 0;
                _spawnedEnemyCount = 0;
                _currentWave = 0;
                BeginWave();
            }
            else
            {
                Win();
            }
        }
    }

    /// <summary>
    /// The whole wave counts as spawned and active as soon as it begins, even while it is still
    /// waiting on its delay or its projectiles.
    /// </summary>
    private void BeginWave()
    {
        _waves[_currentWave].onStartedSpawning += () => { _shouldUpdate = true; };
        _waves[_currentWave].Begin();
        _activeEnemyCount += _waves[_currentWave].TotalEnemyCount;
        _spawnedEnemyCount += _waves[_currentWave].TotalEnemyCount;
    }

    /// <summary>
    /// Passes the death to the trial condition and adds a rounded share of the enemy's money to the
    /// running group: 66% in a crucible, 80% otherwise. For example, MoneyDrop 10 gives 7 or 8.
    /// </summary>
    private void OnEnemyDied(Combatant c)
    {
        _deadEnemyCount++;
        _activeEnemyCount--;

        TrialCondition.EnemyDiedEventComb?.Invoke(c);

        if (TrialGroup.CurrentRunning)
        {
            if (TrialGroup.CurrentRunning.IsCrucible)
            {
                TrialGroup.CurrentRunning.MoneyDropsAccumulated += RoundToInt(c.MoneyDrop * 0.66f);
            }
            else
            {
                TrialGroup.CurrentRunning.MoneyDropsAccumulated += RoundToInt(c.MoneyDrop * 0.8f);
            }
        }
    }

    protected override void Cleanup()
    {
        base.Cleanup();
        TrialCondition.EndTracking();

        foreach (var wave in _waves)
        {
            wave.KillAll();
        }

        // Clearing the flag and the index stops Update and makes any pending ProceedCor exit.
        _shouldUpdate = false;
        _currentWave = -1;
    }
}
