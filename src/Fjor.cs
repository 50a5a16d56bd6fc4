/*
 * Drives the player character as a Combatant: jump arcs, how an incoming hit is settled (perfect
 * block, dodge roll, block or a normal hit), and the side effects of a landed hit such as hitstop,
 * rage gain and screen shake. Awake hooks damage, death, knockback, stun and grounding callbacks,
 * subscribes to checkpoint and shop menu events, and starts a loop that every 0.06 s picks the
 * best visible target and records a safe ground position. The best target is written to the static
 * VisibleClosestHittable and VisibleClosestCombatant fields, so other code reads it without a
 * reference to this instance. ProcessJump depends on the multiplier, tick count and damping that
 * InitiateJump stores, and Catchup hands its result to the movement component as a pending offset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Audio;
using Combat;
using Zalvavia;
using Zalvavia.Input;
using Zalvavia.Physics;
using JetBrains.Annotations;
using NodeCanvas.Framework;
using UltEvents;
using UnityEngine;
using UnityEngine.Serialization;
using Event = NodeCanvas.Framework.Event;

public sealed class Fjor : Combatant
{
    /// <summary>
    /// Static, so the value is shared across instances; Awake clears both fields so a new player
    /// never starts with a target left over from a previous one.
    /// </summary>
    public static IHittable VisibleClosestHittable;
    public static Combatant VisibleClosestCombatant;

    public static bool anyHittableNearby
    {
        get { return VisibleClosestHittable != null; }
    }
    
    /// <summary>
    /// True only while gameplay input is active and the horizontal axis is past a 0.1 dead zone
    /// toward a side where movement reports no collision.
    /// </summary>
    [UsedImplicitly]
    public bool MovingAndNoObstacles
    {
        get
        {
            return GameplayInputHandler.Active&&
                   (
                       (InputProvider.Horizontal.AnalogValue > .1f && !Movement.CollidingRight) || 
                       (InputProvider.Horizontal.AnalogValue < -.1f && !Movement.CollidingLeft)
                       );
        }
    }

    //Hack fix for the prologue.
    public bool UsePrologueSword { get; set; }
    
    /// <summary>
    /// Healing is allowed below full health, and also at full health while poisoned, so healing can
    /// clear poison.
    /// </summary>
    [UsedImplicitly]
    public bool CanHeal
    {
        get { return !Health.IsFull || _poisoned; }
    }
    

    public const int BASE_MAX_HP = 5;
    public const int BASE_MAX_POISE = 3;
    public const int BASE_MAX_MANA = 500;
    public const float PERFECT_BLOCK_GRACE_DURATION = .25f;

    /// <summary>
    /// Set directly by Init from the saved profile; the UsingAltWeapon setter is the path that also
    /// saves the choice and raises the switch event.
    /// </summary>
    [SerializeField] private bool _usingAltWeapon;
    
    [SerializeField]
    private float jumpForce = 40;

    public float JumpForce
    {
        get => jumpForce;
        set => jumpForce = value;
    }

    
    
    /// <summary>
    /// Played by DealHit for hits of damage 7 or more; hits of 3 to 6 use _screenShakeOnHitLow.
    /// </summary>
    [SerializeField, FormerlySerializedAs("_screenShakeOnHitHigh")]
    private ScreenShakeEffect _screenShakeOnHitMedium;

    /// <summary>
    /// The getter also needs TouchingWall, so the flag reads false once contact is lost even if it
    /// was never cleared. The setter fires onWallCling only on a false to true change, so setting
    /// true repeatedly does not re-fire it.
    /// </summary>
    public bool WallClinging
    {
        get => _wallClinging && TouchingWall;
        set
        {
            if (!_wallClinging && value)
            {
                _wallClinging = true;
                onWallCling.Invoke();
                return;
            }

            _wallClinging = value;
        }
    }

    private bool _wallClinging;
    /// <summary>
    /// Width and height of the box that AssignNearestTarget searches around Center.
    /// </summary>
    private readonly Vector2 _targetingSize = new Vector2(330, 240);
    [SerializeField] private Audio.AudioEffect typingSound;

    [UsedImplicitly]
    public EightDirections MovementDirectionType
    {
        get { return InputProvider.MovementDirectionType; }
    }
    
    public bool NoYCatchup { get; set; }
    
    public bool HasAmulet
    {
        get { return PlayerProfile.HasWorldFlag("witchdefeated"); }
    }

    [SerializeField] private Audio.AudioEffect dmgTaken1Sound;
    [SerializeField] private Audio.AudioEffect dmgTaken2Sound;
    [SerializeField] private EffectBase groundedLightFX;

    public bool TP_IN { get; set; }

    /// <summary>
    /// Read through reflection-style binding; 170 is a fixed fall height with no setter.
    /// </summary>
    [UsedImplicitly]
    public float FallHeightForHardLand => 170;
    
    [SerializeField] private LayerMask damageables;
    public float LastPerfectBlockTime { get; private set; }
    private PlayerDashStat _dash;
    private Rage _rage;
    private Fury _fury;
    private DialogueActor _actor;
    private bool _atOneHP;
    private float _lastHitDealtTime;
    /// <summary>
    /// Percent chance to avoid a hit: 15 from the dodge artifact, plus 40 in the air or 20 on the
    /// ground while the fury dodge effect is active, so at most 55.
    /// </summary>
    private int DodgeChance =>
        (ArtifactInventory.IsActive<ArtifactDodgeChance>() ? 15 : 0) +
        (Fury.IsFuryEffectActive(FuryModeEffect.DodgeIfMidAir) ? (!IsGrounded ? 40 : 20) : 0);

    /// <summary>
    /// Restores the weapon choice from the saved profile; weapon 1 selects the alt weapon, and any
    /// other value leaves the current field value unchanged.
    /// </summary>
    public void Init()
    {
        if (PlayerProfile.Current.currentWeapon == 1)
        {
            _usingAltWeapon = true;
        }
    }

    /// <summary>
    /// Uses the side recorded by the knockback handler in Awake; does nothing when no hit has been
    /// received.
    /// </summary>
    public void FaceAccordingToHitReceived()
    {
        if(LastHitReceived)this.Flippable.Face(_facingRightFromRecentHit?1:-1);
    }

    /// <summary>
    /// The base Awake must run first because the handlers below subscribe to events and components
    /// it is expected to set up.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        VisibleClosestCombatant = null;
        VisibleClosestHittable = null;
        Poise.MaxValue = BASE_MAX_POISE;
        
        _pushableByAerialChars = false;
        
        onDeath.DynamicCalls += x =>
        {
            EventCenter.Invoke<PlayerDiedEvent>();
        };
        // Only while stunned: turn to face against the knockback and remember the side, e.g. a
        // knockback of x = -200 faces +200 and records facing right.
        onKnockedBack.DynamicCalls += kb =>
        {
            if (Stunned)
            {
                this.Flippable.Face(-kb.x);
                _facingRightFromRecentHit = kb.x < 0;
            }
        };
        
        onStun += () => StartCoroutine(ResetToSafePositionAfterStun());
        Movement.onGrounded += AssignLastSafeGroundPos;

        // Without a recorded last hit the power falls back to 1, so the lighter damage sound
        // plays.
        onDamageReceived.DynamicCalls += () =>
        {
            var hitPower = LastHitReceived? LastHitReceived.damage : 1;
            EventCenter.Invoke(new PlayerTakenDamageEvent(hitPower));
            if (hitPower == 1) dmgTaken1Sound.Play();
            else dmgTaken2Sound.Play();
        };
        
        //Events
        EventCenter.AddListener<MenuInteractionSubmitEvent<Checkpoint>>(OnCheckpointInteracted);
        EventCenter.AddListener<MenuInteractionCancelEvent<Checkpoint>>(OnCheckpointStopInteraction);
        
        EventCenter.AddListener<MenuInteractionSubmitEvent<Shopkeeper>>(OnShopMenuOpen);
        EventCenter.AddListener<MenuInteractionCancelEvent<Shopkeeper>>(OnShopMenuClose);
        
        Health.ProportionChanged += CheckForLowLife;
        LastSafeGroundPosition = transform.position;
        
        StartCoroutine(TrackThings());
        // Debug overrides from LevelManager, applied through LevelManager.Player rather than this
        // instance.
        if (LevelManager.DBG_OverrideMovementSpeed > 0)
        {
            LevelManager.Player.AddSpeedMultiplier("Console", LevelManager.DBG_OverrideMovementSpeed);
        }

        if (LevelManager.DBG_OverrideJumpForce > 0)
        {
            LevelManager.Player.jumpForce = LevelManager.DBG_OverrideJumpForce;
        }
    }

    #region Jumping
    
    
    /// <summary>
    /// Setting the maximum also refills JumpsLeft to the new value.
    /// </summary>
    public int MaxJumps
    {
        get => _maxJumps;
        set
        {
            _maxJumps = value;
            JumpsLeft = _maxJumps;
        }
    }

    public int JumpsLeft { get; set; }
    
    
    /// <summary>
    /// True only in the two-jump setup once no jumps remain, i.e. while the second jump is in
    /// progress.
    /// </summary>
    private bool IsDoubleJump
    {
        get
        {
            return MaxJumps == 2 && JumpsLeft == 0;
        }
    }
    
    private int MinTicks
    {
        get
        {
            if (!IsDoubleJump)
            {
                return 8;
            }

            return 10;
        }
    }

    /// <summary>
    /// Clears Y forces, suspends gravity for 8 ticks (10 for a double jump) and pushes up; the
    /// minTicks argument is not used for that suspension but is stored for ProcessJump. Resetting
    /// _jumpDamping to 1 restarts the speed decay that ProcessJump applies.
    /// </summary>
    [UsedImplicitly]
    public void InitiateJump(float multiplier = 1, int minTicks = 10, bool wallJumpUp = false)
    {
        
        _wallJumpUp = wallJumpUp;
        _jumpMultiplier = multiplier;
        _jumpMinTicks = minTicks;
        _jumpStatePushingDown = false;
        
        Movement.StopForcesY();
        Movement.DisableGravityForTicks(MinTicks);
        // A double jump gets 90% of the force, e.g. jumpForce 40 at multiplier 1 gives 36 instead
        // of 40.
        Movement.AddForceY(IsDoubleJump? jumpForce * .9f * _jumpMultiplier : jumpForce * _jumpMultiplier);
        _jumpDamping = 1f;
    }

    private bool _processedJumpLastFrame;
    private bool _jumpStatePushingDown;
    private bool _wallJumpUp;
    private float _jumpMultiplier;
    private int _jumpMinTicks;
    private float _jumpDamping = 1f;
    
    /// <summary>
    /// Runs each frame during a jump: it sets upward speed from a decaying curve, then, once
    /// gravity is back and jump is released, cuts the rise once with a downward push and stops
    /// checking.
    /// </summary>
    [UsedImplicitly]
    public void ProcessJump()
    {
        
        // Only feeds the check below, which comes down to TicksLeftUntilGravityRestores > 0, so
        // the cut is held off until gravity has returned.
        var ticksThatShouldNaturallyPass = IsDoubleJump? _jumpMinTicks : _jumpMinTicks - 2;
        var baseJumpSpeed = IsDoubleJump? 155 : 175;
        // Speed shrinks as damping grows, e.g. a single jump gives 175/1 - 10 = 165 on the first
        // frame and about 175/2.9 - 10 ≈ 50 once damping reaches 2.9; it never goes below 0.
        float jumpValue = Mathf.Max(0, baseJumpSpeed / _jumpDamping - 10);
        Movement.SetControlledMovementY(jumpValue);
        
        // Damping grows by about 19 per second on a first jump and 20 per second on a double jump,
        // so the rise slows over time whatever the frame rate.
        _jumpDamping += Time.deltaTime * (IsDoubleJump ? 20 : 19) * 1;

        // Set after the first cut, so the push below is applied once per jump.
        if (_jumpStatePushingDown)
            return;
        
        if (ticksThatShouldNaturallyPass - Movement.TicksLeftUntilGravityRestores < ticksThatShouldNaturallyPass)
            return;
        
        // Holding jump keeps the full arc; the short-hop cut only happens after release.
        if (InputProvider.Jump.IsPressed)
            return;

        var downPushAmount = IsDoubleJump ? .22f : .16f;
        
        // Above a speed of 20 existing Y forces are cleared before the push, so a fast rise does
        // not stack with it.
        if (jumpValue > 20) Movement.StopForcesY();
        Movement.AddForceY(jumpForce * downPushAmount);
        
        Movement.RestoreDisabledGravity();
        _jumpStatePushingDown = true;
    }
    
    [UsedImplicitly]
    public void EndJump()
    {
        Movement.SetControlledMovementY(0);
        Movement.RestoreDisabledGravity();
    }
    
    #endregion

    #region Timing
    
    /// <summary>
    /// Extra punishment applies only when the parrying target's object name starts with one of the
    /// listed prefixes.
    /// </summary>
    protected override void OnGotParried(Hit hit)
    {
        //Prevent infinite loop from super precise timing
        if (FSMOwner.GetCurrentState().tag == "PriorityAttack") return;
        
        if (IsPhasing) { return; }

        //Punish knockback from low poise, big enemy hits
        if (hit.Target.GameObject.name.StartsWith("ENEMY_CataGuardian") ||
            hit.Target.GameObject.name.StartsWith("ENEMY_Crawler") ||
            (hit.Target.GameObject.name.StartsWith("ENEMY_EmpireWitch")) && !hit.IsProjectile && !hit.isSpell)
        {
            Movement.SetControlledMovement(Vector2.zero);
            // Pushes the player away from the parrying source by 220 to 280 horizontally and 90 to
            // 120 upward, after zeroing controlled movement so it cannot cancel the push.
            ApplyKnockback(new Vector2(UnityEngine.Random.Range(220, 280) * Mathf.Sign(hit.SourceCenter.position.x - hit.Target.Center.position.x),
                UnityEngine.Random.Range(90, 120)));
            if (!_fury.IsFuryEffectActive(FuryModeEffect.CannotDie))
            {
                // Calls the base directly, so the artifact immunity and tripling in this class's
                // ReceivePoiseDamage do not apply; the int Range gives 0, 1 or 2.
                base.ReceivePoiseDamage(UnityEngine.Random.Range(0, 3));
                if (Stunned)
                {
                    onHeavyStunned.Invoke();
                }
            }

        }

        base.OnGotParried(hit);
    }

    private bool _justPerformedPerfectBlock;
    /// <summary>
    /// Checks run in a fixed order: dead, perfect-block window, the 0.25 s after a perfect block,
    /// dodge roll, block window, then the base hit. Earlier results win, so a perfect block is
    /// never turned into a dodge or a plain block.
    /// </summary>
    public override HitResult ReceiveHit(Hit hit)
    {
        if (IsDead) return HitResult.Ignored;
        
        //Perform perfect block?
        if (IsPerfectBlockWindow && (hit.type is HitSourceType.Default || hit.type is HitSourceType.BypassBlock))
        {
            PerfectBlockSuccess(hit);
            // PerfectBlocked is returned unless this same hit object is the last one received,
            // which yields Ignored.
            return _lastHitReceived != hit ? HitResult.PerfectBlocked : HitResult.Ignored;
        }

        // For 0.25 s after a perfect block every hit, whatever its type, counts as perfect-blocked
        // and is reflected when it is a reflectable projectile.
        if (_justPerformedPerfectBlock)
        {
            TryReflectIfProj(hit);
            return HitResult.PerfectBlocked;
        }

        //Dodge instead of hit?
        if (DodgeChance > 0 && !inGracePeriod)
        {
            // Range(0, 100) returns 0 to 99, so DodgeChance 15 succeeds on 15 of the 100 values. A
            // dodge also starts a 0.5 s grace period, which keeps the next roll and block check
            // from running.
            if (UnityEngine.Random.Range(0, 100) < DodgeChance)
            {
                StartGracePeriod(.5f);
                onDodged.Invoke();
                EventCenter.Invoke<PlayerDodgedEvent>();
                return HitResult.Ignored;
            }
        }
        
        //Perform block?
        if (!inGracePeriod && IsBlockWindow && (hit.type is HitSourceType.Default))
        {
            BlockSuccess(hit);
            return HitResult.Blocked;
        }

        //Perform regular hit
        var hitResult = base.ReceiveHit(hit);
        // A hazard that hurts sends the player back to safe ground (GameStateManager listens).
        if (hit.type == HitSourceType.Hazard && hitResult == HitResult.Success) EventCenter.Invoke<PlayerHurtByHazardEvent>();
        if (!Ward || Ward <= 0)
        {
            if (hit.poisonous && hitResult == HitResult.Success)
            {
                // Poison is rolled only when the hit landed; with the inclusive comparison, a
                // poisonChance of 1 always poisons.
                if (UnityEngine.Random.Range(0f, 1f) <= hit.poisonChance)
                {
                    Poison();
                }
            } 
        }
        
        return hitResult;
    }

    /// <summary>
    /// Every poise hit taken through this method is tripled, e.g. 1 becomes 3, unless the
    /// stun-immunity artifact is active, in which case it is dropped.
    /// </summary>
    public override void ReceivePoiseDamage(int amount)
    {
        if (ArtifactInventory.IsActive<ArtifactStunImmune>())
            return;

        base.ReceivePoiseDamage(amount * 3);
    }

    /// <summary>
    /// While the fury cannot-die effect is active, health is held at 1 instead and the death event
    /// does not fire.
    /// </summary>
    public override void Die(Hit hit)
    {
        if (_fury.IsFuryEffectActive(FuryModeEffect.CannotDie))
        {
            Health.Set(1);
            return;
        }

        IsDead = true;
        onDeath.Invoke(hit);
    }

    /// <summary>
    /// Closes the window at once so one press cannot perfect-block twice, then restarts the 0.25 s
    /// timer that keeps later hits counted as perfect blocks. It also faces the attacker, notifies
    /// listeners and the state machine, and grants the same length of grace.
    /// </summary>
    private void PerfectBlockSuccess(Hit hit)
    {
        LastPerfectBlockTime = Time.time;
        
        IsPerfectBlockWindow = false;
        
        // Any running timer is stopped first, so a second perfect block extends the window rather
        // than letting the older timer end it early.
        if (_PBWindowTurnOffAfterBlockCor != null) StopCoroutine(_PBWindowTurnOffAfterBlockCor);
        _PBWindowTurnOffAfterBlockCor = StartCoroutine(PBWindowTurnOffAfterBlock());
        _justPerformedPerfectBlock = true;
        
        if (hit.Source) Flippable.Face(hit.Source);
        EventCenter.Invoke(new PlayerPerfectBlockedEvent());
        onDidPerfectBlock.Invoke(hit);
        FSMOwner.SendEvent("PerfectBlock");
        StartGracePeriod(PERFECT_BLOCK_GRACE_DURATION);
        TryReflectIfProj(hit);
    }

    /// <summary>
    /// Needs both a reflect mod on the hit and a known dealer; it aims blockingHit at the dealer
    /// and reflects along the line from the projectile to the dealer's center.
    /// </summary>
    private void TryReflectIfProj(Hit hit)
    {
        var mod = hit.GetComponent<ProjectileReflectableMod>();

        if (mod && hit.Dealer != null)
        {
            blockingHit.Target = hit.Dealer;
            mod.Reflect(blockingHit, blockingHit.Target.Center.position - mod.transform.position);    
        }
    }
    
    private IEnumerator PBWindowTurnOffAfterBlock()
    {
        yield return new WaitForSeconds(PERFECT_BLOCK_GRACE_DURATION);
        _justPerformedPerfectBlock = false;
    }
    
    /// <summary>
    /// A plain block stores the hit as last received (cleared later by the reset coroutine), may
    /// spend a ready shield charge instead, reduces damage, then charges rage. Failing to pay the
    /// rage breaks the guard.
    /// </summary>
    private void BlockSuccess(Hit hit)
    {
        _lastHitReceived = hit;
        if (_resetLastHitReceivedCor != null) StopCoroutine(_resetLastHitReceivedCor);
        _resetLastHitReceivedCor = StartCoroutine(ResetLastHitReceived());
        
        // A ready shield artifact absorbs the hit with no damage or rage cost, starts half the
        // normal grace period, and skips the rest of the method.
        if (hit.type != HitSourceType.Hazard && ArtifactInventory.IsActive<ArtifactShieldOnce>())
        {
            var shieldOnceArt = (ArtifactShieldOnce)ArtifactInventory.GetArtifactByID("ShieldOnce");

            if (shieldOnceArt.IsReady)
            {
                shieldOnceArt.Trigger();
                StartGracePeriod(gracePeriod / 2f);
                return;
            }
        }

        //Poise reflect
        var rageCost = SkillTree.IsUnlocked("BlockLessMana") ? 75 : 150;
        if (ArtifactInventory.IsActive<ArtifactImperfectBlockImprove>())
        {
            rageCost += 50;
        }
        
        // Damage change passed to TakeDamage: -1 by default, -2 with the imperfect-block artifact
        // when rage covers the cost, and 0 with the heal-on-block artifact, which is checked last
        // and so overrides the others.
        var damageIncreaseAmount = -1;

        if (ArtifactInventory.IsActive<ArtifactImperfectBlockImprove>() && _rage >= rageCost)
        {
            damageIncreaseAmount = -2;
        }
         
        if (ArtifactInventory.IsActive<ArtifactHealOnBlock>())
        {
            damageIncreaseAmount = 0;
        }
        
        // When the reduced hit still deals exactly 1, 2 poise is restored, e.g. a 2 damage hit at
        // the default -1.
        if (hit.damage + damageIncreaseAmount == 1)
        {
            Poise.Restore(2);
        }

        //Mitigate only 1 damage
        TakeDamage(hit, damageIncreaseAmount);
        
        //Stun the player if he has been blocking too much
        if (!Rage.Spend(rageCost) && !IsDead)
        {
            // Spend returned false, so rage could not pay the cost: the rest is drained, the
            // player is stunned for twice the normal time, and knocked back at least 350
            // horizontally and 100 up, or 1.3x and 1.2x the hit's own knockback if larger.
            Rage.Spend(Rage.CurrentValue); //empty rage
            Stun(stunDuration * 2);
            ApplyKnockback(new Vector2(hit.XDirection *
                                       Mathf.Max(350, Mathf.Abs(hit.knockback.x * 1.3f)),
                Mathf.Max(100, hit.knockback.y * 1.2f)));
            onHeavyStunned.Invoke();
        }
        
        //Call event
        onDidNonPerfectBlock.Invoke(hit);
    }

    /// <summary>
    /// Normal Block doesn't count for this, only perfect block SHOULD count, but it doesn't matter since the windows are the same.
    /// </summary>
    public HitEvent onDidPerfectBlock;
    
    private Coroutine _PBWindowTurnOffAfterBlockCor;

    public HitEvent onDidNonPerfectBlock;
    

    /// <summary>
    /// Goes through this class's ReceivePoiseDamage, so the 3 becomes 9 unless the stun-immunity
    /// artifact is active; knockback is half the hit's plus a base of 100 horizontal and 30
    /// vertical, away from the source.
    /// </summary>
    protected override void ParrySuccess(Hit hit)
    {
        ReceivePoiseDamage(3);
        float posX = Mathf.Sign(Center.position.x - hit.SourceCenter.position.x);
        var knockback =new Vector2(posX * (100f+ hit.knockback.x/2), 30f + hit.knockback.y/2);
        ApplyKnockback(knockback, hit.knockbackType);
        Flippable.Face(hit.SourceCenter);
        onDidParry .Invoke(hit);
    }

    /// <summary>
    /// Side effects below run only when the base call returns Success; any other result is passed
    /// straight back.
    /// </summary>
    public override HitResult DealHit(Hit hit, IHittable target)
    {
        if (LevelManager.DBG_OverrideDamage > 0)
        {
            hit.damage = LevelManager.DBG_OverrideDamage;
        }

        var damageResult = base.DealHit(hit, target);
        if (damageResult != HitResult.Success)
        {
            return damageResult;
        }
        
        // Both flags compare against the last hit that triggered hitstop: within 16 ms means
        // recent, within 64 ms means a little ago.
        var wasHitRecently = _lastHitDealtTime +.016f > Time.time;
        var wasHitALittleAgo = _lastHitDealtTime +.064f  > Time.time;
        
        // The condition reduces to a non-projectile hit of at least 2 damage that is not within 16
        // ms of the last hitstop.
        if (!wasHitRecently && (!hit.IsProjectile && hit.damage >= 4 || !hit.IsProjectile && hit.damage >= 2))
        {
            // Hitstop length from damage clamped to 5 to 20: damage 2 gives (5+5)/10 = 1, damage
            // 12 gives 1.7, damage 30 gives 2.5.
            TimeManager.FreezeTicks((Mathf.Clamp(hit.damage, 5f, 20f) + 5)/10f);
            _lastHitDealtTime = Time.time;
        }
        
        
        // Reflectable projectiles grant no rage; every other hit does.
        if (!hit.IsProjectile ||
            !hit.GetComponent<ProjectileReflectableMod>())
        {
            #region Mana
            var rageAmount = (hit.isSpell ? 6 : 3);
            
            // Example: a melee hit of 2 gives 3 + (int)(9.36) = 12; a spell of 3 without the
            // mana-on-skill artifact gives 6 + (int)(3 × 4.68 × 0.33) = 6 + 4 = 10.
            rageAmount +=(int) (hit.damage * 4.68f * (UsePrologueSword? 1.05f : 1f) *
                                (hit.isSpell ? (ArtifactInventory.IsActive<ArtifactManaOnSkill>() ? 1.11f :.33f) :
                                    1f));

            if (ArtifactInventory.IsActive<ArtifactManaGainIncrease>())
                rageAmount *= 2;
            //If we're spamming damaging stuff, reduce rage received
            if (wasHitALittleAgo)
            {
                // Hits within 64 ms of the last hitstop keep a third (spells about a fifth), e.g.
                // 12 becomes round(3.96) = 4.
                rageAmount = Mathf.RoundToInt(rageAmount * (hit.isSpell ? .22f : .33f));
            }
            
            // The ramping spell artifact halves rage from non-spell hits; integer division rounds
            // down, e.g. 5 becomes 2.
            if (!hit.isSpell && ArtifactInventory.IsActive<ArtifactRampingSpellDamage>())
            {
                rageAmount /= 2;
            }
            
            _rage.Restore(rageAmount);
            #endregion
        }

        var hitPower = hit.damage;
        // Hits below 3 damage cause no screen shake.
        if (hitPower >= 3)
        {
           if (hitPower < 7)
                _screenShakeOnHitLow.Play();
            else
                _screenShakeOnHitMedium.Play();
        }

        EventCenter.Invoke(new PlayerDealtDamageEvent(hit.damage, target.CountAsCharacter, hit));
        return damageResult;
    }
    
    [UsedImplicitly]
    public void SendAttackedEvent()
    {
        EventCenter.Invoke<PlayerUsedAttackEvent>();
    }
    
    public bool IsPerfectBlockWindow { get; set; }
    public bool IsBlockWindow { get; set; }
    
    #endregion
    
    
    public bool HasAWeapon
    {
        get => _hasAWeapon;
        set => _hasAWeapon = value;
    }

    [SerializeField]
    private bool _hasAWeapon = true;

    private int _maxJumps = 1;

    public bool IsDashing { get; set; }
    
    /// <summary>
    /// Nothing happens when the value is unchanged; otherwise the profile stores 1 or 0 and the
    /// switch event carries the same number.
    /// </summary>
    public bool UsingAltWeapon
    {
        get => _usingAltWeapon;
        set
        {
            //Do nothing if we're already using the same weapon
            if (_usingAltWeapon == value)
            {
                return;
            }
            
            _usingAltWeapon = value;
            PlayerProfile.Current.currentWeapon = value ? 1:0;
            EventCenter.Invoke(new PlayerSwitchedWeaponEvent(value ? 1:0));
        }
    }

    /// <summary>
    /// 1 while the alt weapon is in use, otherwise 0, matching the number saved in the profile.
    /// </summary>
    public int WeaponID
    {
        get
        {
            if (!UsingAltWeapon)
            {
                return 0;
            }

            return 1;
        }
    }

    public Transform Climbable { get; set; }

    public Vector2 NearbyWallPos { get; set; }

    public bool TouchingWall { get; set; }
    public bool NearWall { get; set; }
    public Vector2 LastSafeGroundPosition { get; set; }
    
    //For more efficient component caching
    public PlayerDashStat Dash { get { return _dash ?? (_dash=GetComponent<PlayerDashStat>()); } }
    public Rage Rage { get { return _rage ?? (_rage = GetComponent<Rage>()); } }
    public Fury Fury { get { return _fury ?? (_fury = GetComponent<Fury>()); } }
    public DialogueActor DialogueActor { get { return _actor ?? (_actor = GetComponent<DialogueActor>()); } }
    
    /// <summary>
    /// Fires 0.1 s before the stun ends and only resets input axes, so input held during the stun
    /// does not carry over.
    /// </summary>
    private IEnumerator ResetToSafePositionAfterStun()
    {
        yield return new WaitForSeconds(StunTimeLeft - .1f);
        InputProvider.ResetAxes();
    }

        #region Wall Jump

    /// <summary>
    /// Scores up against down starting at -50, so with no input the answer is down. For example, up
    /// alone gives 50, toward the wall alone gives 150, and up while pushing away gives -250; a
    /// hazard just above adds 55, so a hazard alone gives 5 and picks up.
    /// </summary>
    public bool WallJumpUpPrioritized
        {
            get
            {
                int weightUpVsDown = -50;
                if (InputProvider.Vertical.AnalogValue > 0.5f)
                {
                    weightUpVsDown += 100;
                }
                else if (InputProvider.Vertical.AnalogValue < -0.5f)
                {
                    weightUpVsDown -= 100;
                }
                
                // True when the wall is to the right; together with horizontal input it tells
                // toward-wall (+200) from away-from-wall (-300).
                bool sameSide = (NearbyWallPos.x - transform.position.x > 0) ;
                if (InputProvider.Horizontal.AnalogValue > 0.125f)
                {
                    if (sameSide)
                    {
                        weightUpVsDown += 200;
                    }
                    else
                    {
                        weightUpVsDown -= 300;
                    }
                }
                else if (InputProvider.Horizontal.AnalogValue < -0.125f)
                {
                    if (!sameSide)
                    {
                        weightUpVsDown += 200;  
                    }
                    else
                    {
                        weightUpVsDown -= 300;
                    }
                }
                
                // Looks 20 units straight up from a point 20 above center and 5 ahead in the
                // facing direction.
                if(
                    Physics2DUtility.RaycastForHazard(Center.position.PlusY(20).PlusX(FacingDirection * 5), Vector2.up, 20)
                    )
                    weightUpVsDown += 55;
                
                return weightUpVsDown > 0;
            }
        }
        #endregion

    #region Targeting

    private readonly List<GameObject> _chainTargetsInRange = new List<GameObject>();

    /// <summary>
    /// Returns the nearest target in range with a clear line of sight, or null when the list is
    /// empty or every target is blocked.
    /// </summary>
    public GameObject ChainTarget
    {
        get
        {
            if (_chainTargetsInRange.Count <= 0)
                return null;
            
            //Check which target is closest and whose is visible
            float currentBestDistSquared = float.MaxValue;
            int currentBestTgtIndex = -1;
            
            for (var i = 0; i < _chainTargetsInRange.Count; i++)
            {
                //If we've already found a target that beats this one, move on
                var distSquared = (_chainTargetsInRange[i].transform.position - Center.position)
                    .sqrMagnitude;
                // Distance is compared first, so the raycast only runs for targets nearer than the
                // current best.
                if (currentBestDistSquared <= distSquared)
                    continue;
                
                //If we don't have a clear LOS to this target, go to the next
                var startPos = Center.position;
                var distToTgtVec = (_chainTargetsInRange[i].transform.position - startPos);
                var norm = distToTgtVec.normalized;
                var blocked = Physics2DUtility.RaycastForDefault(startPos, norm, distToTgtVec.magnitude);
                if (blocked)
                {
                    continue;
                }

                //Otherwise, if we are at least eligible, we are the current best target to target
                currentBestDistSquared = distSquared;
                currentBestTgtIndex = i;
            }

            if (currentBestTgtIndex == -1)
                return null;
            
            return _chainTargetsInRange[currentBestTgtIndex];
        }
    }
    
    /// <summary>
    /// The range callbacks add and remove entries with no duplicate check, so the list follows
    /// enter and exit calls exactly.
    /// </summary>
    public void OnChainTargetEnteredRange(GameObject t)
    {
        _chainTargetsInRange.Add(t);
    }
   
    public void OnChainTargetExitedRange(GameObject t)
    {
        _chainTargetsInRange.Remove(t);
    }

    /// <summary>
    /// Scores each hittable in the box by how well it lines up with movement input minus a distance
    /// penalty, and keeps the best overall and the best non-immune combatant. Both statics are
    /// cleared first, so they read null when nothing qualifies.
    /// </summary>
    private void AssignNearestTarget()
    {
        //Check if there's a target we can target
        Collider2D[] results = new Collider2D[10];
        // The buffer holds 10 colliders, so only 10 at most are considered per call.
        int hitCount = Physics2D.OverlapBoxNonAlloc(Center.position, _targetingSize, 0, results, damageables);
        
        //Check which target is closest and whose is visible
        float currentBestScore = float.MinValue; 
        float currentBestScoreCombatant = float.MinValue; 
        VisibleClosestHittable = null;
        VisibleClosestCombatant = null;

        // Get movement direction for bias
        Vector2 moveDir = InputProvider.MovementDirection.normalized;
        // Without movement input the dot stays 0, so the score is purely distance and the nearest
        // target wins.
        bool hasMovementInput = moveDir.sqrMagnitude > 0.01f;
        
        for (int i = 0; i < hitCount; i++)
        {
            if (results[i] == null)
                continue;
            
            // Try to get IHittable component
            IHittable hittable = results[i].GetComponent<IHittable>();
            if (hittable == null)
                continue;
                
            // Skip projectiles entirely
            if (hittable is ProjectileReflectableMod)
                continue;

            var toTarget = (results[i].transform.position - Center.position);
            
            var dist = toTarget.sqrMagnitude;
            // Line of sight is checked between centers, while the distance uses the collider's
            // transform position.
            if (!Physics2DUtility.HasLineOfSight(Center.position, hittable.Center.position))
                continue;
            
            //Otherwise, if we are at least eligible, we are the current best target to target
            var norm = toTarget.normalized;
            float dot = 0f;
            if (hasMovementInput)
            {
                dot = Vector2.Dot(moveDir, norm);
            }

            // Applied to squared distance: 40 units costs 1600 × 5e-05 = 0.08 and 100 units costs
            // 0.5, so a target straight ahead at 100 (1 - 0.5 = 0.5) loses to one off to the side
            // at 40 (0 - 0.08 = -0.08) only if that one is also roughly ahead.
            const float distanceWeight = -5e-05f; 
            float score = dot + dist * distanceWeight;
            
            if (score > currentBestScore)
            {
                currentBestScore = score;
                VisibleClosestHittable = hittable;
            }

            // Check if it's also a combatant for the combatant-specific tracking
            Combatant combatant = hittable as Combatant;
            // Immune combatants still count as the best hittable but never as the best combatant.
            if (combatant != null && score > currentBestScoreCombatant && !combatant.Immune)
            {   
                currentBestScoreCombatant = score;
                VisibleClosestCombatant = combatant;
            }
        }
    }

    /// <summary>
    /// Stores the current position only when the player is grounded, not stunned, has ground under
    /// both edges and the middle, and no hazard touches four points near the feet. Any failed check
    /// keeps the previous value.
    /// </summary>
    private void AssignLastSafeGroundPos()
    {
        if (!IsGrounded || Stunned)
            return;

        // Rays start 10 above the position and reach 30 down, at x offsets +8, -8 and 0.
        var checkOffset = new Vector2(0, 10);
        var zeroCheck = (Vector2)Position + checkOffset;
        var bottomCenter = (Vector2)Position + new Vector2(0, -4);

        var bottomCheck = Physics2DUtility.RaycastForDefault(zeroCheck + new Vector2(8, 0), Vector2.down, 30);
        if (!bottomCheck)
            return;

        bottomCheck = Physics2DUtility.RaycastForDefault(zeroCheck + new Vector2(-8, 0), Vector2.down, 30);
        if (!bottomCheck)
            return;

        bottomCheck = Physics2DUtility.RaycastForDefault(zeroCheck, Vector2.down, 30);
        // The middle ray must also hit at least 0.1 away; a hit right at its start point is
        // rejected.
        if (!bottomCheck || bottomCheck.distance < .100f)
            return;

        if (Physics2DUtility.OverlapPointForHazards(bottomCenter + new Vector2(8, 0)))
            return;
        if (Physics2DUtility.OverlapPointForHazards(bottomCenter + new Vector2(-8, 0)))
            return;
        if (Physics2DUtility.OverlapPointForHazards(bottomCenter + new Vector2(-6, 0).PlusY(-4)))
            return;
        if (Physics2DUtility.OverlapPointForHazards(bottomCenter + new Vector2(6, 0).PlusY(-4)))
            return;

        LastSafeGroundPosition = this.Position;
    }


    #endregion
    
    /// <summary>
    /// Finds the damageable nearest horizontally in a box ahead of the player and sets a movement
    /// offset toward its near top edge. The gap is shortened by startDistance - 5 and the vertical
    /// part is damped, or zeroed on the ground or when NoYCatchup is set.
    /// </summary>
    public void Catchup(float startDistance, float endDistance)
    {
        var results = new Collider2D[5];

        _catchUpStartDistanceX = startDistance;
        // Example: start 20, end 60 gives a width of 40; the search box below is 60 wide and 60
        // tall, centered 30 ahead.
        _catchupRangeWidth = endDistance - startDistance;
        
        _catchupBoxDetectCenter = Center.position.PlusX(FacingDirection * endDistance /2);
        var center = Center.position.PlusX(FacingDirection * (startDistance + _catchupRangeWidth/2));
        
        _catchupBoxDetectSize.x = endDistance;
        _catchupBoxDetectSize.y = _catchupRangeHeight;
        
        ZalvaviaDebug.DrawBox(_catchupBoxDetectCenter, _catchupBoxDetectSize, Color.yellow, .2f);
        
        Vector3 feetPos = Center.position.PlusX(FacingDirection * startDistance + _catchupRangeWidth/2);
        Vector2 size = new Vector2(_catchupRangeWidth, _catchupRangeHeight);
        
        ZalvaviaDebug.DrawBox(feetPos, size, Color.green, .2f);
        
        // At most 5 colliders are checked; with none the method returns without changing the
        // pending offset.
        int hitCount = Physics2D.OverlapBoxNonAlloc(_catchupBoxDetectCenter, _catchupBoxDetectSize, 0, results, damageables);
        
        if (hitCount == 0)
        {
            return;
        }
        var currentBestScore = float.PositiveInfinity;
        Collider2D bestResult = null;
        for (var i = 0; i < hitCount; i++)
        {
            
            var result = results[i];
            if(!result)
                continue;
            
            float distToRootX = Mathf.Abs(result.bounds.center.x - Center.position.x);
            // Keeps the collider whose bounds center is horizontally nearest the player's center;
            // on a tie the later collider wins.
            if (distToRootX > currentBestScore)
            {
                continue;
            }
            
            bestResult = result;
            currentBestScore = distToRootX;
        }

        if (!bestResult)
        {
            return;
        }

        // Target point is 8 below the top of the bounds, moved to the edge facing the player.
        var destination = bestResult.bounds.center.WithY(bestResult.bounds.max.y - 8);
        if (FacingDirection >= 0)
        {
            destination.x -= bestResult.bounds.extents.x;
        }
        else
        {
            destination.x += bestResult.bounds.extents.x;
        }

        ZalvaviaDebug.DrawBox(destination, Vector2.one * 10, Color.magenta, .5f);
        ZalvaviaDebug.DrawBox(destination, Vector2.one * 12, Color.magenta, .5f);
        ZalvaviaDebug.DrawBox(destination, Vector2.one * 14, Color.magenta, .5f); 
        var actualoffset = destination - Center.position.PlusY(6);
        // The horizontal gap is shortened toward zero by startDistance - 5 and clamped so it never
        // changes sign, e.g. a gap of 40 with start 20 becomes 25, and a gap of 10 becomes 0.
        var horVal = _catchUpStartDistanceX - 5;

        if (actualoffset.x > 0)
        {
            actualoffset.x -= horVal;
            if (actualoffset.x < 0)
                actualoffset.x = 0;
        }
        else
        {
            actualoffset.x += horVal;
            if (actualoffset.x > 0)
                actualoffset.x = 0;
        }

        // On the ground, or while NoYCatchup is set, the offset has no vertical part.
        if (IsGrounded || NoYCatchup)
        {
            actualoffset.y = 0;
        }
        else
        {
            // Moves y 15 toward 12 without passing it: 40 becomes 25, 20 becomes 12, 5 becomes 12,
            // and -30 becomes -15.
            actualoffset.y = actualoffset.y > 12? Mathf.Max(12, actualoffset.y - 15) : Mathf.Min(12, actualoffset.y + 15);
            
            // Lerp clamps its factor, so the weight drops from 1 to 0.75 over the first 10 units
            // of TimeMidAir and stays at 0.75 after that.
            var weightAlongCatchupDir = Mathf.Lerp(1, .75f, Movement.TimeMidAir / 10);   
            
            actualoffset.y*= weightAlongCatchupDir;
            
            // Downward offsets keep 20% and upward ones 60%, e.g. 25 at weight 1 becomes 15.
            if (actualoffset.y < 0)
            {
                actualoffset.y *= .2f;
            }
            else
            {
                actualoffset.y *= .6f;
            }
            
            
            // Small leftovers are zeroed: 12 × 0.6 = 7.2 falls under 8 and is dropped.
            if (actualoffset.y > 0 && actualoffset.y < 8)
            {
                actualoffset.y = 0;
            }
            else if (actualoffset.y < 0 && actualoffset.y > -4)
            {
                actualoffset.y = 0;
            }
        }

        ZalvaviaDebug.DrawLine(Center.position, Center.position + actualoffset, Color.magenta, .5f);
        ((CharacterMovementCustom)Movement).CatchupRemaining = actualoffset;
    }

    [System.Obsolete]
    [UsedImplicitly] 
    public void CatchUpToMeleeTarget(float multiplier = 1)
    {
    }

    /// <summary>
    /// Fires the low-life and recovered events only on a crossing of the 1 HP line, so repeated
    /// changes on the same side fire nothing.
    /// </summary>
    private void CheckForLowLife(float prop)
    {
        if (!_atOneHP && Health.CurrentValue<=1)
        {
            _atOneHP = true;
            EventCenter.Invoke(new PlayerReachedLowLifeEvent());
        }
        else if (_atOneHP && Health.CurrentValue >1)
        {
            _atOneHP = false;
            EventCenter.Invoke(new PlayerNoLongerOnLowLifeEvent());
        }
    }

    /// <summary>
    /// Loops every 0.06 s for as long as the object runs coroutines, refreshing the target statics
    /// and the safe ground position.
    /// </summary>
    private IEnumerator TrackThings()
    {
        while (true)
        {
            yield return new WaitForSeconds(.06f);
            AssignNearestTarget();
            AssignLastSafeGroundPos();
        }
    }

    /// <summary>
    /// Faces the wall, then places the player 9 units from it on the side facing away: a wall at x
    /// = 100 to the right gives x = 91.
    /// </summary>
    public void StickToNearbyWall()
    {
        var stickDist = 9;
        this.Flippable.Face(NearbyWallPos);
        this.SetPositionX(NearbyWallPos.x + stickDist * -FacingDirection);
    }

    private Coroutine _lockPosCor;
    /// <summary>
    /// Stops any pending unlock timer before clearing the lock, so it cannot fire later.
    /// </summary>
    public void UnlockPositionX()
    {
        if (_lockPosCor != null) StopCoroutine(_lockPosCor);
        Movement.LockPositionX = false;
    }

    /// <summary>
    /// Restarts the timer, so a new call replaces the remaining time of an earlier lock rather than
    /// adding to it.
    /// </summary>
    public void LockPositionX(float duration)
    {
        if (_lockPosCor != null) StopCoroutine(_lockPosCor);
        _lockPosCor = StartCoroutine(LockPositionXCor(duration));
    }

    /// <summary>
    /// Forces and controlled movement are cleared both on lock and on release, so no speed gathered
    /// before or during the lock carries on.
    /// </summary>
    private IEnumerator LockPositionXCor(float duration)
    {
        Movement.LockPositionX = true;
        Movement.StopForces();
        Movement.SetControlledMovement(Vector2.zero);
        yield return new WaitForSeconds(duration);
        Movement.StopForces();
        Movement.SetControlledMovement(Vector2.zero);
        Movement.LockPositionX = false;
    }

    /// <summary>
    /// Velocity and controlled movement are cleared before and after the teleport, so no motion
    /// carries across the move.
    /// </summary>
    public void ReturnToLastGroundedPos()
    {
        NullifyVelocity();
        Movement.SetControlledMovement(Vector2.zero);
        SetPosition(LastSafeGroundPosition);
        Movement.SetControlledMovement(Vector2.zero);
        NullifyVelocity();
    }
    #region Poise

    /// <summary>
    /// Sets both the maximum and current poise; RestoreMaxPoise puts back the base of 3.
    /// </summary>
    public void SetMaxPoise(int newVal)
    {
        Poise.SetMaxAndCurrentValue(newVal);
    }

    public void RestoreMaxPoise()
    {
        Poise.SetMaxAndCurrentValue(BASE_MAX_POISE);
    }
    
    #endregion
    #region Events

    [HideInInspector]
    public UltEvent onInitiateCheckPointActivation;
    
    /// <summary>
    /// While a checkpoint menu is open the player is immune, and health and rage are refilled
    /// before listeners are told; closing the menu through cancel ends the immunity.
    /// </summary>
    private void OnCheckpointInteracted(MenuInteractionSubmitEvent<Checkpoint> e)
    {
        Immune = true;
        
        Health.RestoreFull();
        Rage.RestoreFull();
        onInitiateCheckPointActivation.Invoke();
    }
    
    public UltEvent onDodged;
    public UltEvent onHeavyStunned;
    public UltEvent onWallCling;

    private void OnCheckpointStopInteraction(MenuInteractionCancelEvent<Checkpoint> e)
    {
        Immune = false;
    }

    /// <summary>
    /// The shop menu makes the player immune while open and clears it on cancel.
    /// </summary>
    private void OnShopMenuOpen(MenuInteractionSubmitEvent<Shopkeeper> e)
    {
        Immune = true;
    }
    private void OnShopMenuClose(MenuInteractionCancelEvent<Shopkeeper> e)
    {
        Immune = false;
    }
    
    #endregion

    /// <summary>
    /// Set by Catchup for each call and kept only for that call's debug drawing and gap maths.
    /// </summary>
    private float _catchupRangeWidth;
    private const float _catchupRangeHeight = 60;


    private Vector2 _catchupBoxDetectCenter;
    private Vector2 _catchupBoxDetectSize;

    private float _catchUpStartDistanceX;
    
    private bool _facingRightFromRecentHit;

    [SerializeField] ScreenShakeEffect _screenShakeOnHitLow;
}
