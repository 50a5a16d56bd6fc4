/*
 * Keeps the player's fury meter on top of Stat and runs Fury Mode. Combat events from EventCenter
 * feed Add, with gains scaled by a combo curve, artifact bonuses and an ActionHistory penalty for
 * repeated actions, while dropping the combo starts a delayed drain. Filling the meter calls
 * EnterFury through onBecomeFull; its FuryMode coroutine applies the two profile-selected effects,
 * empties the meter tick by tick and then calls EndFuryMode to undo them. While Fury Mode runs,
 * every gain path returns early and the selected effects react to attacks, skills and hits
 * instead.
 */
using System.Linq;
using Cinemachine.Utility;
using JetBrains.Annotations;
using System.Collections;
using System.Collections.Generic;
using UltEvents;
using UnityEngine.Serialization;
using UnityEngine;

namespace Combat
{
    [DisallowMultipleComponent]
    public class Fury : Stat
    {
        [SerializeField]
        private StatChangeOverTimeSettings drain = default;
        [SerializeField]
        private AnimationCurve comboMultiplierCurve = default;
        [SerializeField]
        private float comboEffectiveCap = default;
        [FormerlySerializedAs("furyProjectile")]
        [SerializeField]
        private ProjectileBase furyAttackProjectile = default;
        [SerializeField]
        private ProjectileBase furySpellProjectile = default;
        [SerializeField]
        private StatChangeOverTimeSettings furyModeManaRegen = default;
        [SerializeField]
        private StatChangeOverTimeSettings furyModeWardRegen = default;

        private StatChangeOverTime _furyModeManaRegenInstance;
        private StatChangeOverTime _furyModeWardRegenInstance;
        private StatChangeOverTime _drainInstance;
        private bool _furyModeActive;
        private Fjor _fjor;
        private ActionHistory _actionHistory;
        private Coroutine _drainCoroutine;
        private Coroutine _furyCoroutine;
        /// <summary>
        /// Damage counted toward the next Lifesteal heal; cleared when Fury Mode starts, with any
        /// leftover carried over between heals.
        /// </summary>
        private int _damageDealtCounter;
        public bool CanGainFury { get; set; } = true;
        public bool FuryModeActive => _furyModeActive;
        public bool AnyFuryAssigned =>
            PlayerProfile.Current.FuryModeEffectA != FuryModeEffect.None ||
            PlayerProfile.Current.FuryModeEffectB != FuryModeEffect.None;

        //FuryModeEffects
        private int _damageDealtForLifesteal = 15;
        private float _damageLastTime;
        // End

        public const float FURY_BASE_DURATION = 6.5f;
        private const float FURY_DURATION_PER_RESOURCE_CONSUMED = 0.9f;
        /// <summary>
        /// Set after a fury gain from dealt damage and cleared one frame later by ResetDmgCD; until
        /// then OnPlayerDealtDamage ignores further hits.
        /// </summary>
        private bool _dealtDamageThisFrame;

        [UsedImplicitly]
        public void UseSkillConsumeAllForFury()
        {
            // Example: Rage 500 and Health 3 give (500 / 250 + 3 - 1) * 0.9 = 3.6 extra seconds,
            // 10.1 seconds in total.
            float durationBonus = (_fjor.Rage.CurrentValue/250+_fjor.Health.CurrentValue-1)*FURY_DURATION_PER_RESOURCE_CONSUMED;
            // Stopping one short of MaxValue keeps onBecomeFull from entering Fury with only the
            // base duration; once that happened, the longer EnterFury call below would return
            // early.
            Set(MaxValue-1);
            EnterFury(FURY_BASE_DURATION + durationBonus);
        }

        public bool IsFuryEffectActive(FuryModeEffect effect)
        {
            return FuryModeActive && (effect == PlayerProfile.Current.FuryModeEffectA || effect == PlayerProfile.Current.FuryModeEffectB);
        }

        /// <summary>
        /// Samples the curve at the combo as a fraction of comboEffectiveCap, e.g. combo 5 with a
        /// cap of 10 reads the curve at 0.5.
        /// </summary>
        private float ComboFuryGainMulti => comboMultiplierCurve.Evaluate(ComboCounter.CurrentCombo / comboEffectiveCap);

        protected override void Start()
        {
            base.Start();
            // Remembers the last 24 action names; an action already seen 3 or more times in that
            // window gets the minimum penalty factor of 0.2.
            _actionHistory = new ActionHistory(24, 3, 0.2f);
            _fjor = GetComponent<Fjor>();

            // Filling the meter enters Fury with the base duration through the parameterless
            // overload.
            onBecomeFull += EnterFury;

            EventCenter.AddListener<PlayerDealtDamageEvent>(OnPlayerDealtDamage);
            EventCenter.AddListener<PlayerPerfectBlockedEvent>(OnPlayerPerfectBlocked);
            EventCenter.AddListener<PlayerTakenDamageEvent>(OnPlayerTakenDamage);
            EventCenter.AddListener<PlayerUsedSkillEvent>(OnPlayerUsedSkill);
            EventCenter.AddListener<PlayerUsedAttackEvent>(OnPlayerUsedAttack);
            EventCenter.AddListener<ComboCounterDroppedEvent>(OnComboCounterDropped);
            EventCenter.AddListener<TrialStartEvent>(OnCombatStart);
            EventCenter.AddListener<MenuInteractionSubmitEvent<Checkpoint>>(OnCheckpointVisited);
            EventCenter.AddListener<MenuInteractionSubmitEvent<SkillAcquisitionPoint>>(OnCheckpointVisited);
        }

        private void EnterFury()
        {
            EnterFury(FURY_BASE_DURATION);
        }
        private void EnterFury(float duration)
        {
            // Fury Mode needs at least one effect slot filled and cannot restart while running.
            if (!AnyFuryAssigned)
                return;
            if (_furyModeActive)
                return;
            // Drops a leftover coroutine before starting a new one, so two FuryMode loops do not
            // drain the meter together.
            if (_furyCoroutine != null)
                StopCoroutine(_furyCoroutine);
            _furyCoroutine = StartCoroutine(FuryMode(duration));
        }

        private void OnPlayerUsedAttack(PlayerUsedAttackEvent e)
        {
            if (IsFuryEffectActive(FuryModeEffect.FireProjectiles))
            {
                var p = Instantiate(furyAttackProjectile, _fjor.Center.position.PlusX(_fjor.FacingDirection * 16), Quaternion.identity);
                var dirs = Vector2.right * _fjor.FacingDirection;
                // Adds a random vertical tilt without normalizing, so tilted shots also travel
                // slightly faster.
                dirs.y += UnityEngine.Random.Range(-0.3f, 0.3f);
                p.SetDirection(dirs, 0f);
                p.Velocity = dirs * p.InitialSpeed.GetRandomValue();
                p.Activate(0.2f);
            }
        }

        /// <summary>
        /// Checkpoints, skill acquisition points and trial starts all end Fury Mode and empty the
        /// meter.
        /// </summary>
        private void OnCheckpointVisited(MenuInteractionSubmitEvent<Checkpoint> e)
        {
            EndFuryMode();
            Set(0);
        }
        private void OnCheckpointVisited(MenuInteractionSubmitEvent<SkillAcquisitionPoint> e)
        {
            EndFuryMode();
            Set(0);
        }
        private void OnCombatStart(TrialStartEvent e)
        {
            EndFuryMode();
            Set(0);
        }

        private void OnComboCounterDropped(ComboCounterDroppedEvent e)
        {
            if (_furyModeActive)
                return;
            StartDrain();
        }
        private void OnPlayerTakenDamage(PlayerTakenDamageEvent e)
        {
            if (_furyModeActive)
                return;
            // Taking 2 damage adds 180 + 2 * 60 = 300 before artifact bonuses; combo and
            // repetition do not affect this path.
            int baseAmount = 180;
            Add(baseAmount + (e.Damage*60));
        }
        private void OnPlayerDealtDamage(PlayerDealtDamageEvent e)
        {
            if (!e.IsCharacter)
                return;
            if (_dealtDamageThisFrame)
                return;
            if (IsFuryEffectActive(FuryModeEffect.Lifesteal))
            {
                if (_damageLastTime + 0.05f <= Time.time)
                {
                    _damageLastTime = Time.time;
                    // Example: a counter of 12 plus a 5-damage hit reaches 17, heals 1 and keeps
                    // 2; a single hit heals at most 1 however large.
                    _damageDealtCounter += e.Damage;
                    if (_damageDealtCounter >= _damageDealtForLifesteal)
                    {
                        _damageDealtCounter %= _damageDealtForLifesteal;
                        _fjor.Health.Restore(1);
                    }
                }
            }
            // The per-frame guard is only set on the gain path below, so during Fury Mode only the
            // 0.05 second throttle limits Lifesteal.
            if (_furyModeActive)
                return;
            StopDrain();
            // Repeating the same hit object's name lowers the gain; a 2-damage hit gives (100 +
            // 34) * combo multiplier * penalty, truncated to an int.
            float penalty = _actionHistory.EvaluateAction(e.Hit.name);
            Add((int)((100 + e.Damage*17)*ComboFuryGainMulti*penalty));
            _dealtDamageThisFrame = true;
            StartCoroutine(ResetDmgCD());
        }

        private IEnumerator ResetDmgCD()
        {
            yield return null;
            _dealtDamageThisFrame = false;
        }

        private void OnPlayerPerfectBlocked(PlayerPerfectBlockedEvent e)
        {
            if (_furyModeActive)
                return;
            StopDrain();
            // The flat 550 is unaffected by combo and repetition; only the 250 part is scaled, so
            // at a combo multiplier of 1 a perfect block gains between 600 and 800.
            Add((int)(550 + 250*ComboFuryGainMulti*_actionHistory.EvaluateAction("PerfectBlock")));
        }

        private void OnPlayerUsedSkill(PlayerUsedSkillEvent e)
        {
            // This effect fires four projectiles in random directions for any skill, not only
            // spells, and returns before the fury gain code.
            if (IsFuryEffectActive(FuryModeEffect.CastWhenUsingSpell))
            {
                for (int i = 0; i < 4; i++)
                {
                    var p = Instantiate(furySpellProjectile, _fjor.Center.position, Quaternion.identity);
                    var dirs = UnityEngine.Random.insideUnitCircle;
                    p.SetDirection(dirs, 0f);
                    p.Activate(0);
                }
                return;
            }

            if (_furyModeActive)
                return;
            if (!e.skill.IsSpell)
                return;
            var eskill = e.skill.name;
            if (eskill == "Heal" || eskill == "Ward")
                return;
            StopDrain();
            Add((int)(100 + 400 * ComboFuryGainMulti * _actionHistory.EvaluateAction(e.skill.name)));
        }

        private void Add(int amount)
        {
            if (!CanGainFury)
                return;
            if (!AnyFuryAssigned)
                return;
            int intended = amount;
            // Artifact bonuses add up: with both active the multiplier is 2.05, so 300 becomes
            // 615.
            float multi =
                1 +
                (ArtifactInventory.IsActive<ArtifactFuryGainTradeoff>() ? 0.75f : 0) +
                (ArtifactInventory.IsActive<ArtifactFuryOnLowMana>() ? 0.3f : 0);
            intended = (int) (amount * multi);
            // Restore can fill the stat and, through onBecomeFull, start Fury Mode at once, which
            // sets _furyModeActive before the drain check below.
            Restore(intended);
            if (ComboCounter.CurrentCombo <= 0 && _drainInstance == false && !_furyModeActive)
                StartDrain();
        }

        private void StopDrain()
        {
            if (_drainInstance)
                _drainInstance.Stop();
            if (_drainCoroutine != null)
                StopCoroutine(_drainCoroutine);
        }

        private void StartDrain()
        {
            StopDrain();
            _drainCoroutine = StartCoroutine(StandbyDrain());
        }

        private IEnumerator FuryMode(float duration)
        {
            if (_furyModeActive)
                yield break;
            StopDrain();
            _damageDealtCounter = 0;
            _furyModeActive = true;
            ApplyFuryEffect(PlayerProfile.Current.FuryModeEffectA);
            ApplyFuryEffect(PlayerProfile.Current.FuryModeEffectB);
            _fjor.StartGracePeriod(1f);
            EventCenter.Invoke<FuryModeStartedEvent>();
            float tickTime = 0.1f;
            // With MaxValue 1000 and 6.5 seconds, 1000 / 6.5 * 0.1 truncates to 15 per tick;
            // FuryLastsLonger cuts that to 9.
            int reducitonPerTick = (int)(MaxValue / (duration) * tickTime);
            if (IsFuryEffectActive(FuryModeEffect.FuryLastsLonger))
                reducitonPerTick = (int)(reducitonPerTick * 0.6f);
            while (CurrentValue > 0)
            {
                Reduce(reducitonPerTick);
                yield return new WaitForSeconds(tickTime);
            }
            EndFuryMode();
        }

        private IEnumerator StandbyDrain()
        {
            // Waits two seconds before attaching the drain; StopDrain cancels this wait, so fury
            // gains from hits, perfect blocks and spells during it keep the meter from draining.
            yield return new WaitForSeconds(2f);
            if (_drainInstance)
                _drainInstance.Stop();
            _drainInstance = drain.InstantiateFor(this);
        }

        private void EndFuryMode()
        {
            // Clears the meter and repetition history even when Fury Mode is not running.
            ResetToZero();
            if (!_furyModeActive)
                return;
            if (_furyCoroutine != null)
                StopCoroutine(_furyCoroutine);
            EndAllFuryEffects();
            _furyModeActive = false;
            EventCenter.Invoke<FuryModeEndedEvent>();
        }

        private void ResetToZero()
        {
            _actionHistory.Reset();
            Set(0);
        }

        private void ApplyFuryEffect(FuryModeEffect e)
        {
            switch (e)
            {
                case FuryModeEffect.RegenMana:
                    _furyModeManaRegenInstance = furyModeManaRegen.InstantiateFor(_fjor.Rage);
                    break;
                case FuryModeEffect.RegenWard:
                    _furyModeWardRegenInstance = furyModeWardRegen.InstantiateFor(_fjor.Ward);
                    break;
                case FuryModeEffect.AttackAndMoveSpeed:
                    _fjor.AddSpeedMultiplier($"{FuryModeEffect.AttackAndMoveSpeed}", 1.2f);
                    break;
                case FuryModeEffect.StunPotencyAndResistance:
                    _fjor.SetMaxPoise(7);
                    break;
            }
        }

        /// <summary>
        /// Undoes every effect regardless of which two were applied; the speed key must match the
        /// one added in ApplyFuryEffect.
        /// </summary>
        private void EndAllFuryEffects()
        {
            if (_furyModeManaRegenInstance)
                _furyModeManaRegenInstance.Stop();
            if (_furyModeWardRegenInstance)
                _furyModeWardRegenInstance.Stop();
            _fjor.RestoreMaxPoise();
            _fjor.RemoveSpeedMultiplier($"{FuryModeEffect.AttackAndMoveSpeed}");
        }

        private class ActionHistory
        {
            private readonly int _capacity;
            private readonly int _maxPenaltyOccurrences;
            private readonly float _minScore;
            private readonly Queue<string> _actions;

            public void Reset()
            {
                _actions.Clear();
            }

            public ActionHistory(int capacity, int maxPenaltyOccurrences, float minScore)
            {
                _capacity = capacity;
                _maxPenaltyOccurrences = maxPenaltyOccurrences;
                _minScore = minScore;

                _actions = new Queue<string>(capacity);
            }

            public float EvaluateAction(string name)
            {
                // Occurrences are counted before this action is added, so the first use scores 1.
                var occurrences = _actions.Count(a => a == name);
                if (_actions.Count >= _capacity)
                    _actions.Dequeue();
                _actions.Enqueue(name);

                // With 3 occurrences for full penalty and a floor of 0.2: one prior use scores
                // 0.73, two score 0.47, three or more 0.2.
                var normalized = Mathf.Clamp((float)occurrences / _maxPenaltyOccurrences, 0, 1);
                return 1 - (normalized * (1 - _minScore));
            }
        }
    }
}
