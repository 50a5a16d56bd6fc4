/*
 * Models a fighting character: it deals hits through Hit.Apply and reacts to the returned
 * HitResult, and receives hits through a chain of early exits in ReceiveHit before TakeDamage
 * scales the damage, lets Ward absorb part of it, reduces Health, then applies poise damage,
 * knockback, retargeting and a grace period. Timed states such as grace, stun, parry anticipation,
 * phasing and poison each run in a coroutine. The coroutine handle is kept in a field, so a new
 * request stops the old one and replaces it. A new target spreads to nearby idle combatants after
 * a short random delay, and bosses measure their arena with raycasts before their state machine
 * starts. FixedUpdate pushes overlapping characters apart and turns hard wall or floor impacts
 * during a stun into damage. Die tears the object down, kills its summons, drops money and freezes
 * time briefly. Many rules differ when the instance is a Fjor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zalvavia.Physics;
using JetBrains.Annotations;
using NodeCanvas.Framework;
using NodeCanvas.StateMachines;
using UltEvents;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Serialization;

namespace Combat
{
    /// <summary>
    /// Implements IHittable. DealHit, ParrySuccess, ReceiveHit, ReceivePoiseDamage, OnGotParried,
    /// Awake and Die are virtual, so subclasses can change the hit and death handling.
    /// </summary>
    public class Combatant : MonoBehaviour, IHittable
    {
        /// <summary>
        /// Flat poise damage added to the percentage part when this combatant's attack is
        /// perfect-blocked. With Poise.MaxValue 50 and poiseReducedPercentOnGotBlocked 0.2 the
        /// total is 6 + 10 = 16.
        /// </summary>
        private const int BasePoiseReducedOnGotBlocked = 6;
        /// <summary>
        /// Radius of the circle AggroAround searches for idle combatants that should take over this
        /// combatant's new target.
        /// </summary>
        [SerializeField] private float aggroAroundRadius = 65f;
        [SerializeField] private Faction faction = Faction.Enemy;
        [SerializeField] protected float speed = 50f;
        /// <summary>
        /// Per-axis multipliers that ApplyKnockback applies to incoming knockback. The stunned
        /// variant on the next line is used while more than 0.02 s of stun is left, or after death.
        /// </summary>
        [SerializeField] private Vector2 knockbackTakenMulti = Vector2.one;
        [SerializeField] private Vector2 knockbackTakenMultiStunned = Vector2.one;
        /// <summary>
        /// Floor for knockback in ReceiveKnockbackFrom for combatants that don't fly. It applies to
        /// positive x and to small upward y in the range [0, 20).
        /// </summary>
        [SerializeField] private Vector2 minimumKnockback = Vector2.one;
        [SerializeField] protected float stunDuration = 1.2f;
        /// <summary>
        /// Damage multiplier used only while not stunned. A value below 1 lets stunned combatants
        /// take relatively more damage.
        /// </summary>
        [SerializeField] protected float damageTakenMultiUnstunned = 1;
        [SerializeField] protected float gracePeriod = 0.032f;
        /// <summary>
        /// Fraction of Poise.MaxValue dealt as poise damage to this combatant when it is
        /// perfect-blocked. When it is parried, the fraction is scaled by 0.66.
        /// </summary>
        [SerializeField] private float poiseReducedPercentOnGotBlocked = 0.2f;
        /// <summary>
        /// When false, HandleEnemyCollision ignores pushes from characters whose movement is a
        /// CharacterMovementNative.
        /// </summary>
        protected bool _pushableByAerialChars = true;
        /// <summary>
        /// Every summon registered through AddSummon, so Die can kill all of them. _summonsAlive
        /// loses each entry when its onDeath fires and backs SummonCount.
        /// </summary>
        private readonly List<Combatant> _summons = new();
        private readonly List<Combatant> _summonsAlive = new();
        /// <summary>
        /// In ApplyKnockback, a grounded combatant's upward knockback below this value is set to
        /// zero, so weak hits don't lift it off the floor.
        /// </summary>
        private const float MinForceToDetachFromGround = 30f;
        /// <summary>
        /// Reused buffer for OverlapCollider. At most three overlapping colliders are seen per
        /// physics step, and HandleEnemyCollision clears the buffer after each use.
        /// </summary>
        private readonly Collider2D[] _pushOverlaps = new Collider2D[3];
        /// <summary>
        /// Speed multipliers keyed by id. EvaluateSpeed writes their product into Animation.Speed,
        /// and Speed reads it back from there.
        /// </summary>
        private readonly Dictionary<string, float> _speedMultipliers = new();

        public bool CanDropMoney { get; set; } = true;

        /// <summary>
        /// AtDeathsDoor is true below this fraction of maximum health, for example 3 of 10 HP
        /// (0.3).
        /// </summary>
        private const float deathsDoorThreshold = 0.333f;
        [NonSerialized][HideInInspector] public UltEvent onDeathGeneral = new();
        /// <summary>
        /// Static, so it is shared by every combatant. Die compares it with the current time to
        /// choose the length of its hit freeze, and writes it when it applies the longer freeze.
        /// </summary>
        private static float lastTimeAnyoneGotHit;
        [NonSerialized][HideInInspector] public CombatantEvent onTargetChanged = new();
        [NonSerialized][HideInInspector] public Vector2Event onKnockedBack = new();
        [NonSerialized][HideInInspector] public UltEvent onUnstun = new();

        public const float SpawnFXDuration = 0.5f;
        [SerializeField] private SpriteDissolveEffect spawnFXPrefab;

        [SerializeField] public bool isBoss;
        [SerializeField] public bool speedLocked;
        [SerializeField] private bool dontCleanupOnDeath;
        [SerializeField] private bool cleanupButKeepFSM;
        [SerializeField] private int moneyDrop;
        [SerializeField] public LocalizedString displayName;
        /// <summary>
        /// Lazily fetched and cached. The other component properties below follow the same pattern,
        /// so the first access on a frame pays for GetComponent.
        /// </summary>
        private SimpleAnimation Animation => _animation ?? (_animation = GetComponent<SimpleAnimation>());
        [SerializeField] protected Transform center;
        [SerializeField] private bool flying;

        /// <summary>
        /// Set and cleared by GraceCor. While it is true, ReceiveHit ignores Default and
        /// BypassBlock hits unless the hit sets bypassGracePeriod.
        /// </summary>
        [SerializeField] protected bool inGracePeriod;
        [SerializeField] protected bool immune;
        /// <summary>
        /// When true, an anticipated parry only succeeds if this combatant faces the hit's
        /// SourceCenter.
        /// </summary>
        [SerializeField] protected bool parryOnlyIfFacingTarget;
        [SerializeField] protected Hit blockingHit;
        /// <summary>
        /// Awake points its SourceCenter at this transform and clears its Target.
        /// AnticipateParryQuick can replace it with another Hit.
        /// </summary>
        [SerializeField] protected Hit parryHit;
        [SerializeField] protected Collider2D extraCollider;
        /// <summary>
        /// Deactivated by Die during cleanup. Null entries are skipped.
        /// </summary>
        [SerializeField] private List<GameObject> disableChildrenOnDeath;
        /// <summary>
        /// TakeDamage shows it when health first drops below deathsDoorThreshold and hides it when
        /// health rises back above. Die always hides it.
        /// </summary>
        [SerializeField] private GameObject deathsDoorIndicator;
        
        /// <summary>
        /// Uses the squared distance to avoid a square root. It needs LevelManager.Player to be
        /// set, and it scales the spear bonus in ReceiveHit.
        /// </summary>
        private float SqrDistanceToPlayer => (LevelManager.Player.Position - Position).sqrMagnitude;
        
        /// <summary>
        /// Each timed state keeps its coroutine handle here, so a restart can stop the previous run
        /// first.
        /// </summary>
        private Coroutine _graceCoroutine, _stunCoroutine, _poisonCor, _phaseCor, _parryAnticipateCor;
        /// <summary>
        /// ReceiveHit restarts this coroutine on every hit, so _lastHitReceived is cleared 0.1 s
        /// after the most recent hit rather than the first one.
        /// </summary>
        protected Coroutine _resetLastHitReceivedCor;
        private GameObject _target;
        private Transform _targetCenter;
        private Combatant _targetCombatant;
        
        /// <summary>
        /// While true, the Target setter refuses to clear the target when a player exists, and
        /// refuses to replace a target that is already set.
        /// </summary>
        [SerializeField] private bool doesNotLoseTarget;
        
        private Health _health;
        private Poise _poise;

        private Ward _ward;
        //components
        private CharacterMovement _movement;
        private Animator _animator;
        private SimpleAnimation _animation;
        private FSMOwner _fsmOwner;
        private SpriteRenderer _renderer;

        /// <summary>
        /// Countdowns in seconds. StunCor and GraceCor decrease them by Time.deltaTime each frame.
        /// </summary>
        private float _stunDurationLeft;
        private float _graceDurationLeft;
        /// <summary>
        /// Timestamps for throttles: hazard hits count once per 0.2 s, perfect-block reactions once
        /// per 0.26 s, and wall or floor impacts once per 0.5 s.
        /// </summary>
        private float _lastTimeHitByHazard;
        private float _lastTimeGotPerfectBlocked;
        private float _lastTimeGotWallHit;

        /// <summary>
        /// Read by ReceiveHit. While it is true, qualifying melee hits from other combatants become
        /// parries.
        /// </summary>
        private bool _anticipatingParry;
        /// <summary>
        /// Cached in Awake, so FixedUpdate checks a plain bool instead of doing a Unity object
        /// comparison every step.
        /// </summary>
        private bool _hasMovementComponent;
        protected bool _poisoned;
        /// <summary>
        /// Layer indices, despite the LayerMask type. Awake stores the starting layer and the
        /// "Phasing" layer, and Phase and Unphase switch between the two.
        /// </summary>
        private LayerMask _defaultLayerOfThis, _phasingLayer;
        private Flippable _flippable;
        private Collider2D _col;
        private ContactFilter2D _pushFilter;
        /// <summary>
        /// Counts blink hits. Each blink hit adds twice the previous count as bonus damage: the
        /// first adds 0, the second 2 and the third 4.
        /// </summary>
        private int _hitsTakenFromBlink;

        public HitEvent onHitReceived, onHitDealt, onDeath;

        public UltEvent onStun;

        public HitEvent onDidParry, onPerfectBlocked, onGotBlockedOrParried;
        public FloatEvent onGracePeriodStarted;
        public UltEvent onPoisoned, onPoisonDamageTaken, onAggro, onDamageReceived;
        /// <summary>
        /// Plain delegate called with the final damage after Ward and shield, and only when that
        /// damage is above zero.
        /// </summary>
        public Action<int> onDamageReceivedAmount;

        /// <summary>
        /// Set at the start of ReceiveHit and cleared 0.1 s later. StunInternal uses it to face the
        /// knockback, and FixedUpdate uses it to skip the floor impact right after a hit.
        /// </summary>
        protected Hit _lastHitReceived;

        public string DisplayName => displayName.GetLocalizedString();
        public Transform Center => center;

        public Vector2 Position => transform.position;

        /// <summary>
        /// Aim point 10 units up and ahead horizontally by the five-frame average x velocity
        /// divided by 3.5. An x velocity of 70 puts it 20 units ahead.
        /// </summary>
        public Vector2 PredictedPosDiv3ExceptY => transform.position.PlusY(10).PlusX(Movement.AvgVelocity5Frames.x / 3.5f);
        /// <summary>
        /// Same as above, but it shifts by the full averaged velocity, y included.
        /// </summary>
        public Vector2 PredictedPosDiv3 => (Vector2) transform.position.PlusY(10) + Movement.AvgVelocity / 3.5f;
        /// <summary>
        /// Captured once in Awake, from the spawn position.
        /// </summary>
        public Vector2 HomePosition { get; private set; }

        public int DefaultFacingDirection { get; set; }

        /// <summary>
        /// Written only when a stun begins from the unstunned state, so chained stuns keep the
        /// first start time.
        /// </summary>
        public float LastTimeContiniousStunBegan { get; private set; }

        public Combatant TargetCombatant => _targetCombatant;
        /// <summary>
        /// Requires TargetCombatant to be set, because it reads that combatant's prediction.
        /// </summary>
        public Vector2 TargetPredictedPos => TargetCombatant.PredictedPosDiv3ExceptY;

        public bool DoesNotLoseTarget
        {
            get => doesNotLoseTarget;
            set => doesNotLoseTarget = value;
        }

        public Transform TargetCenter => _targetCenter;
        public Health Health => _health ?? (_health = GetComponent<Health>());
        public Poise Poise => _poise ?? (_poise = GetComponent<Poise>());
        public Ward Ward => _ward ?? (_ward = GetComponent<Ward>());
        public FSMOwner FSMOwner => _fsmOwner ?? (_fsmOwner = GetComponent<FSMOwner>());
        public SpriteRenderer Renderer => _renderer ?? (_renderer = GetComponent<SpriteRenderer>());
        public CharacterMovement Movement => _movement ?? (_movement = GetComponent<CharacterMovement>());
        public Flippable Flippable => _flippable ?? (_flippable = GetComponent<Flippable>());
        
        /// <summary>
        /// Reduces incoming poise damage in ReceivePoiseDamage. StunInternal clears it, so armor
        /// ends with the first stun.
        /// </summary>
        public bool PoiseSuperArmor { get; set; }

        /// <summary>
        /// Compares against the current health. TakeDamage samples it before and after the health
        /// loss to find threshold crossings.
        /// </summary>
        public bool AtDeathsDoor => Health.PercentageFull < deathsDoorThreshold;

        public bool Immune
        {
            get => immune;
            set => immune = value;
        }

        public Hit LastHitReceived => _lastHitReceived;
        public bool Stunned { get; private set; }
        public bool Flying => flying;
        public bool IsGrounded => Movement.IsGrounded;
        public bool IsPhasing { get; private set; }
        public bool IsDead { get; protected set; }
        public bool IsArenaEnemy { get; set; }
        public bool ImmuneToKnockback { get; set; }

        /// <summary>
        /// These map the movement's world-side collisions to front and back using the current
        /// facing, so they flip when the combatant turns.
        /// </summary>
        public bool CollidingFront => Flippable.FacingRight ? Movement.CollidingRight : Movement.CollidingLeft;
        public bool CollidingBottomFront => Flippable.FacingRight ? Movement.CollidingBottomRight : Movement.CollidingBottomLeft;
        public bool CollidingBack => Flippable.FacingRight ? Movement.CollidingLeft : Movement.CollidingRight;
        public bool CollidingBottomBack => Flippable.FacingRight ? Movement.CollidingBottomLeft : Movement.CollidingBottomRight;
        public bool CollidingTop => Movement.Collision.Above;

        public Faction Faction => faction;
        public bool CountAsCharacter => true;
        /// <summary>
        /// Base speed times Animation.Speed, which EvaluateSpeed sets. Speed 50 with multipliers
        /// 0.5 and 1.2 gives 30.
        /// </summary>
        public float Speed => speed * Animation.Speed;
        public int MoneyDrop
        {
            get => moneyDrop;
            set => moneyDrop = value;
        }
        
        public float StunTimeLeft => _stunDurationLeft;

        public int SummonCount => _summonsAlive.Count;
        
        
        /// <summary>
        /// Removing the id first lets a duplicate id replace the old value instead of failing
        /// TryAdd. While speedLocked is set, both adding and removing do nothing, so earlier
        /// multipliers stay in effect.
        /// </summary>
        public void AddSpeedMultiplier(string id, float value)
        {
            if (speedLocked) return;
            _speedMultipliers.Remove(id);
            if (_speedMultipliers.TryAdd(id, value)) EvaluateSpeed();
        }

        /// <summary>
        /// Recomputes only when the id was actually present.
        /// </summary>
        public void RemoveSpeedMultiplier(string id)
        {
            if (speedLocked) return;
            if (_speedMultipliers.Remove(id)) EvaluateSpeed();
        }

        /// <summary>
        /// An empty dictionary yields a product of 1, which restores normal animation speed.
        /// </summary>
        private void EvaluateSpeed()
        {
            float f = 1f;
            foreach (var kv in _speedMultipliers)
                f *= kv.Value;
            Animation.Speed = f;
        }

        /// <summary>
        /// The summon is locked onto its target. Its onDeath listener removes it from the alive
        /// list only, so Die can still reach it through _summons. Adding the same summon twice
        /// lists it twice.
        /// </summary>
        public void AddSummon(Combatant c)
        {
            _summons.Add(c);
            _summonsAlive.Add(c);
            c.doesNotLoseTarget = true;
            c.onDeath.DynamicCalls += hit => _summonsAlive.Remove(c);
        }

        /// <summary>
        /// The setter keeps _targetCombatant and _targetCenter in sync, raises onTargetChanged, and
        /// on a new non-null target starts aggro spreading and raises onAggro.
        /// </summary>
        public GameObject Target
        {
            get => _target;
            set
            {
                if (_target == value) return;
                // Fjor instances ignore this setter entirely. SetTargetToNull is the way around
                // it.
                if (this is Fjor) return;

                //do not unset
                if (value == null && doesNotLoseTarget && LevelManager.Player != null)
                    return;
                //do not override
                if (value != null && _target && doesNotLoseTarget) return;

                _target = value;

                if (value)
                {
                    // If the new target has no Combatant, _targetCenter and _targetCombatant keep
                    // their previous values while _target changes.
                    var t = value.GetComponent<Combatant>();
                    if (t)
                    {
                        _targetCenter = t.Center;
                        _targetCombatant = t;
                    }

                    onTargetChanged.Invoke(t);
                    // onTargetChanged listeners may destroy or deactivate this object, and
                    // StartCoroutine needs a live, active GameObject, so both are checked first.
                    if (!this) return;
                    if (!gameObject.activeSelf) return;
                    StartCoroutine(AggroAround());
                    onAggro.Invoke();
                }
                else
                {
                    _targetCenter = null;
                    onTargetChanged.Invoke(null);
                }
            }
        }
        
  
        /// <summary>
        /// Waits a random 0.2–0.5 s, then hands the current target to combatants in range that have
        /// none. Their setters start their own AggroAround, so aggro can ripple outward in a chain.
        /// </summary>
        private IEnumerator AggroAround()
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.2f, 0.5f));
            var overlaps = Physics2DUtility.OverlapCircleForCombatants(Center.position, aggroAroundRadius);
            foreach (var v in overlaps)
            {
                if (v.Target == null)
                    v.Target = _target;
            }
        }

        /// <summary>
        /// Casts 460 units right, left and down from 10 units above the position. The center x is
        /// the midpoint of the wall hits and the center y is the floor hit: walls at x = 100 and x
        /// = 500 give x = 300. If either wall is missed, the center is the current position, and a
        /// missing wall is placed 180 units from the center.
        /// </summary>
        public void CalculateArenaBounds()
        {
            var skyPos = Position.PlusY(10);
            RaycastHit2D hitR = Physics2DUtility.RaycastForDefaultAndFG(skyPos, Vector2.right, 460),
                hitL = Physics2DUtility.RaycastForDefaultAndFG(skyPos, Vector2.left, 460),
                hitD = Physics2DUtility.RaycastForDefaultAndFG(skyPos, Vector2.down, 460);
            if (hitL && hitR)
            {
                ArenaCenter = new Vector2((hitL.point.x + hitR.point.x) / 2, hitD.point.y).Rounded();
            }
            else
            {
                ArenaCenter = Position;
            }

            ArenaR = (hitR ? hitR.point : ArenaCenter.PlusX(180)).Rounded();
            ArenaL = (hitL ? hitL.point : ArenaCenter.PlusX(-180)).Rounded();
        }

        /// <summary>
        /// Returns 9999 when no ceiling is found within 400 units above Center.
        /// </summary>
        public float GetCeilingHeight()
        {
            var hit = Physics2DUtility.RaycastForDefaultAndFG(Center.position, Vector2.up, 400);
            return !hit ? 9999 : hit.distance;
        }

        public Vector2 ArenaCenter { get; private set; }
        
        public Vector3 ArenaCenterVector3 => ArenaCenter.WithZ(0f);
        public Vector2 ArenaL { get; private set; }
        public Vector2 ArenaR { get; private set; }

        /// <summary>
        /// Raycasts 360 units left from 10 units up, then drops the hit point by 20 and adds the
        /// offset. The right-hand version negates offset.x, so a positive x offset always points
        /// away from the wall toward the room.
        /// </summary>
        private Vector2 GetLeftWallPosWithRelativeOffset(Vector2 offset)
        {
            return Position.PlusY(10)
                .RaycastForDefaultAndFG(Vector2.left, 360).point
                .PlusY(-20) + offset;
        }

        private Vector2 GetRightWallPosWithRelativeOffset(Vector2 offset)
        {
            return Position.PlusY(10)
                .RaycastForDefaultAndFG(Vector2.right, 360).point
                .PlusY(-20) + offset.MulX(-1f);
        }

        /// <summary>
        /// Chooses the wall on the opposite side of ArenaCenter from this combatant. ArenaCenter
        /// stays at zero until CalculateArenaBounds has run.
        /// </summary>
        [UsedImplicitly]
        public Vector2 GetFurtherWallPosWithRelativeOffset(Vector2 offset) =>
            IsAtRightFromArenaCenter
                ? GetLeftWallPosWithRelativeOffset(offset)
                : GetRightWallPosWithRelativeOffset(offset);

        public bool IsAtRightFromArenaCenter => transform.position.x - ArenaCenter.x > 0;

        /// <summary>
        /// Clears the target directly, without the setter's Fjor and doesNotLoseTarget guards.
        /// _targetCombatant is left as it was.
        /// </summary>
        public void SetTargetToNull()
        {
            if (_target == null) return;
            _target = null;
            _targetCenter = null;
            onTargetChanged.Invoke(null);
        }

        /// <summary>
        /// _targetCombatant is assigned before the setter runs, so it points at the player even if
        /// doesNotLoseTarget makes the setter refuse. Bosses don't turn to face the player here.
        /// </summary>
        public void TrySetTargetToPlayer()
        {
            if (IsDead) return;
            var player = LevelManager.Player;
            if (!player) return;
            _targetCombatant = LevelManager.Player;
            Target = player.gameObject;
            if (!isBoss) Flippable.Face(Target);
        }

        public void PlaySpawnFX()
        {
            if (!spawnFXPrefab) return;
            var spawnFX = Instantiate(spawnFXPrefab, transform);
            spawnFX.Renderer = Renderer;
            spawnFX.Play();
        }

        /// <summary>
        /// Marks the combatant as an arena enemy that drops no money and starts its FSM after the
        /// delay. BossAppearEvent fires at once, even when there is a delay.
        /// </summary>
        public void InitOnArena(float delay = 0)
        {
            CanDropMoney = false;
            IsArenaEnemy = true;
            if (!IsDead)
                StartCoroutine(FsmStartTimer(delay));
            if (isBoss)
                EventCenter.Invoke(new BossAppearEvent(this));
        }

        /// <summary>
        /// Order matters here. The combatant is rechecked for death after the delay, the FSM is
        /// started only if it isn't running yet, and immunity and grace are cleared. After one
        /// frame the target is reset and pointed at the player. doesNotLoseTarget is set last so it
        /// can't block those two assignments.
        /// </summary>
        private IEnumerator FsmStartTimer(float delay)
        {
            if (delay > 0) yield return new WaitForSeconds(delay);
            if (IsDead) yield break;

            if (isBoss)
                CalculateArenaBounds();
            if (!FSMOwner.enabled)
            {
                FSMOwner.enabled = true;
                FSMOwner.StartBehaviour();
            }
            immune = false;
            inGracePeriod = false;
            yield return null;
            Target = null;
            TrySetTargetToPlayer();
            doesNotLoseTarget = true;
        }

        public void SetAffectedByGravity(bool value) => Movement.AffectedByGravity = value;

        public void NullifyVelocity()
        {
            Movement.StopForces();
        }

        public void SetPosition(Vector2 newPos) => Movement.SetPosition(newPos);
        public void SetPosition(Transform newPosTransform) => Movement.SetPosition(newPosTransform.position);
        public void SetPositionY(float y) => Movement.SetPosition(new Vector2(transform.position.x, y));
        public void SetPositionX(float x) => Movement.SetPosition(new Vector2(x, transform.position.y));
        public void MovePos(Vector2 translation) => Movement.SetPosition(translation + (Vector2) transform.position);
        public void AddYForce(float force) => Movement.AddForce(new Vector2(0, force));

        /// <summary>
        /// Stamps this combatant as the Dealer, optionally forces the hit direction to this
        /// combatant's facing, applies the hit and reacts to the result. The result is returned so
        /// callers can branch on it.
        /// </summary>
        public virtual HitResult DealHit(Hit hit, IHittable target)
        {
            hit.Dealer = this;
            if (hit.sourceFacingDirectionIsHitDirection)
                hit.OverrideHitDirection(Flippable.FacingDirection);

            HitResult res = hit.Apply(transform, Center, target);
            switch (res)
            {
                case HitResult.Success:
                    onHitDealt.Invoke(hit);
                    break;
                case HitResult.Parried: 
                    OnGotParried(hit);
                    // A parried combatant that isn't the player takes 3 + round(MaxValue × percent
                    // × 0.66) poise damage: 50 and 0.2 give 3 + 7 = 10. It is pushed away from the
                    // target by (100 + kb.x/3, 20 + kb.y/2), so kb (90, 60) gives (130, 50), and
                    // it gets a grace period.
                    if (!CompareTag("Player"))
                    {
                        int poiseDamageAdded = 3 + Mathf.RoundToInt(Poise.MaxValue *
                                                                    poiseReducedPercentOnGotBlocked * 0.66f);
                        ReceivePoiseDamage(poiseDamageAdded);
                        float sign = Mathf.Sign(Center.position.x - hit.Target.Center.position.x);
                        Vector2 knockback = new Vector2(sign * (100 + hit.knockback.x / 3),
                            (20 + hit.knockback.y / 2f));
                        ApplyKnockback(knockback, hit.knockbackType);
                        StartGracePeriod();
                    }

                    if (target is Combatant c)
                        c.ParrySuccess(hit);
                    break;
                case HitResult.PerfectBlocked:
                    // Projectile hits, and repeats within 0.26 s of the last reaction, get no
                    // perfect-block reaction.
                    if (hit.IsProjectile || _lastTimeGotPerfectBlocked > Time.time - 0.26f)
                        break;

                    _lastTimeGotPerfectBlocked = Time.time;
                    // Combatants with a poise maximum below 5 are stunned for 2.5 s. The others
                    // take flat-plus-percentage poise damage instead.
                    if (_poise.MaxValue < 5) Stun(2.5f);
                    else
                    {
                        var poiseDamage = BasePoiseReducedOnGotBlocked + Mathf.RoundToInt(Poise.MaxValue * poiseReducedPercentOnGotBlocked);
                        ReceivePoiseDamage(poiseDamage);
                    }

                    // Pushed backward from its own facing as Parry-type knockback: 170 back and
                    // 110 up when grounded, 120 back and 40 up when airborne.
                    var xDir = -FacingDirection;
                    var kb = IsGrounded ? new Vector2(xDir * 170, 110) : new Vector2(xDir * 120, 40);
                    ApplyKnockback(kb, KnockbackType.Parry);
                    onPerfectBlocked.Invoke(hit);
                    break;
                case HitResult.Blocked:
                {
                    if (hit.IsProjectile) break;
                    // A blocked melee attacker is pushed a fixed 100 horizontally away from the
                    // target and 60 upward.
                    var signBlock = Mathf.Sign(Center.position.x - hit.Target.Center.position.x);
                    Vector2 knockbackBlock = new Vector2(signBlock * (100), (60));
                    ApplyKnockback(knockbackBlock, hit.knockbackType);
                    break;
                }
                case HitResult.Ignored: break;
                // Any HitResult value not handled above throws.
                default: throw new ArgumentOutOfRangeException();
            }

            return res;
        }

        /// <summary>
        /// The parrier turns toward the attacker's center. It gets a fixed knockback with x = −100
        /// × sign(own x − source x) and y = 60, then onDidParry fires.
        /// </summary>
        protected virtual void ParrySuccess(Hit hit)
        {
            if (hit.SourceCenter)
            {
                Flippable.Face(hit.SourceCenter);
                var sign = Mathf.Sign(Center.position.x - hit.SourceCenter.position.x);
                Vector2 knockback = new Vector2(-sign * (100), (60));
                ApplyKnockback(knockback, hit.knockbackType);
            }

            onDidParry.Invoke(hit);
        }

        /// <summary>
        /// The checks run in a fixed order, and each can return early: dead, immune, grace,
        /// phasing, parry, hazard throttle, then ShieldOnce. Only hits that pass all of them reach
        /// TakeDamage and return Success.
        /// </summary>
        public virtual HitResult ReceiveHit(Hit hit)
        {
            if (IsDead) return HitResult.Ignored;
            if (immune) return HitResult.Ignored;
            _lastHitReceived = hit;
            if (_resetLastHitReceivedCor is not null) StopCoroutine(_resetLastHitReceivedCor);
            // For a Fjor, a heavy-stun hit stuns for twice stunDuration even if the grace or
            // phasing checks later ignore it. This is skipped only when ArtifactStunImmune is
            // active and the ShieldOnce artifact is ready.
            _resetLastHitReceivedCor = StartCoroutine(ResetLastHitReceived());
            
            //jailor feature
            if (hit.stunType == StunType.Heavy && this is Fjor)
                if (!ArtifactInventory.IsActive<ArtifactStunImmune>() || !((ArtifactShieldOnce) ArtifactInventory.GetArtifactByID("ShieldOnce")).IsReady)
                    Stun(stunDuration*2);
            
            // Grace and phasing only filter Default and BypassBlock hits. Other hit types pass
            // through.
            if (inGracePeriod && !hit.bypassGracePeriod)
                if (hit.type is HitSourceType.Default or HitSourceType.BypassBlock)
                    return HitResult.Ignored;

            if (IsPhasing)
                if (hit.type is HitSourceType.Default or HitSourceType.BypassBlock)
                    return HitResult.Ignored;

            // A parry needs a Default hit from a source that has a Combatant, while anticipation
            // is active. Projectiles aimed at a Fjor can't be parried. A successful parry also
            // grants a third of the normal grace period.
            if (!(hit.IsProjectile && this is Fjor) && hit.type is HitSourceType.Default &&
                hit.Source.GetComponent<Combatant>() && _anticipatingParry)
                if (!parryOnlyIfFacingTarget || Flippable.IsFacingTransform(hit.SourceCenter))
                {
                    StartGracePeriod(gracePeriod / 3f);
                    return HitResult.Parried;
                }

            // A hazard hit within 0.2 s of the previous counted one is ignored, so standing in a
            // hazard doesn't deal damage every frame.
            if (hit.type == HitSourceType.Hazard)
            {
                if (Time.time - _lastTimeHitByHazard <= 0.2f) return HitResult.Ignored;
                _lastTimeHitByHazard = Time.time;
            }

            int dmgAdded = 0;

            // Spear bonus: Lerp moves from 0 toward a random part plus 20% of the damage as t =
            // squared player distance / 6900 grows. Lerp clamps t at 1, so the full bonus applies
            // from about 83 units away and none at point-blank range.
            if (hit.SpearHit)
                dmgAdded += Mathf.RoundToInt(Mathf.Lerp(0f, SystemRandom.Range(1, 3) + (hit.damage * 0.2f), SqrDistanceToPlayer / 6900f));

            //spear shop artifact
            if (this is Fjor && hit.type != HitSourceType.Hazard && ArtifactInventory.IsActive<ArtifactShieldOnce>())
            {
                // A ready ShieldOnce absorbs a non-hazard hit on a Fjor completely, triggers,
                // grants half a grace period and reports Blocked.
                var shieldOnce = (ArtifactShieldOnce) ArtifactInventory.GetArtifactByID("ShieldOnce");
                if (shieldOnce.IsReady)
                {
                    shieldOnce.Trigger();
                    StartGracePeriod(gracePeriod / 2);
                    return HitResult.Blocked;
                }
            }
            
            //blink skill
            if (hit.isBlink)
            {
                // The bonus uses the count before the increment, so blink hits ramp up: +0, +2,
                // +4, and so on.
                dmgAdded += _hitsTakenFromBlink * 2;
                _hitsTakenFromBlink++;
            }

            TakeDamage(hit, dmgAdded);

            return HitResult.Success;
        }

        /// <summary>
        /// Started by ReceiveHit. It keeps LastHitReceived readable for 0.1 s after a hit.
        /// </summary>
        protected IEnumerator ResetLastHitReceived()
        {
            yield return new WaitForSeconds(0.1f);
            _lastHitReceived = null;
        }

        public GameObject GameObject => gameObject;
        public int FacingDirection => Flippable.FacingDirection;

        /// <summary>
        /// Builds the final damage in order: flat additions, global multipliers, artifact
        /// adjustments, then Ward absorption. It then reduces Health and handles death, the
        /// deaths-door indicator, poise, knockback, retargeting, events and grace. Each step reads
        /// the value the step before produced.
        /// </summary>
        protected void TakeDamage(Hit hit, int dmgAdded = 0)
        {
            var dmg = hit.damage + dmgAdded;

            //balancing patch
            if (this is not Fjor && (int) hit.Faction == (int) Faction.Hazards && hit.damage < 4) dmg *= 10;

            // On a non-Fjor, hazard-faction hits under 4 damage are first multiplied by 10, so 2
            // becomes 20. When neither target nor dealer is a Fjor, Enemy and Neutral faction hits
            // are then multiplied by 6.
            if (this is not Fjor && hit.Dealer is not Fjor)
            {
                switch (hit.Faction)
                {
                    case Faction.Enemy:
                    case Faction.Neutral:
                        dmg *= 6;
                        break;
                }
            }
            
            //take more damage modifier
            if (this is not Fjor)
            {
                // Bonuses add to one multiplier before it is applied. A spell with
                // ArtifactStunOnce (no Heal slot) and the fury spell effect gives 1.701, so 10
                // damage becomes 17. Rounding only happens when some bonus applied.
                float mul = 1f;
                if (hit.isSpell)
                {
                    if (ArtifactInventory.IsActive<ArtifactStunOnce>() &&
                        !PlayerProfile.Current.skillSlots.Contains("Heal")) mul += 0.2f;
                    
                    if (ArtifactInventory.IsActive<ArtifactRampingSpellDamage>())
                        mul += ArtifactRampingSpellDamage.increase;

                    if (LevelManager.Player.Fury.IsFuryEffectActive(FuryModeEffect.IncreaseDamageSpells))
                        mul += 0.501f;
                }
                else if (LevelManager.Player.Fury.IsFuryEffectActive(FuryModeEffect.IncreaseDamageAttacks)) mul += 0.501f;
                if (mul > 1) dmg = Mathf.RoundToInt(dmg * mul);
            }
                
            //artifact shop
            if (this is Fjor && ArtifactInventory.IsActive<ArtifactFuryGainTradeoff>() && dmg != 0)
                dmg++;

            //damage taken multiplier
            if (!Stunned)
                dmg = Mathf.RoundToInt(dmg * damageTakenMultiUnstunned);

            //artifacts
            if (this is not Fjor)
            {
                // Before this point, a Fjor with ArtifactFuryGainTradeoff takes 1 extra on any
                // nonzero damage, and unstunned targets scale by damageTakenMultiUnstunned. Here,
                // ArtifactManaOnSkill cuts spell damage on non-Fjor targets to about 80%.
                if (hit.isSpell)
                {
                    if (ArtifactInventory.IsActive<ArtifactManaOnSkill>())
                        dmg = Mathf.RoundToInt(dmg * 0.801f);
                }
                else
                {
                    // With ArtifactManaRegen outside that scene, non-spell hits above 3 lose 1
                    // when they are at most 8, and are otherwise scaled by 0.8: 10 becomes 8.
                    if (ArtifactInventory.IsActive<ArtifactManaRegen>() && LevelManager.ActiveSceneID != "prologuedream" && dmg > 3)
                    {
                        if (dmg <= 8) dmg--;
                        else dmg = Mathf.RoundToInt(dmg * 0.8f);
                    }

                    if (Stunned || AtDeathsDoor)
                    {
                        // Against stunned or deaths-door targets (judged by health before this
                        // hit), ArtifactDamageVsLowLife adds 1 to damage of 3–5 and scales larger
                        // damage by 1.201: 10 becomes 12.
                        if (ArtifactInventory.IsActive<ArtifactDamageVsLowLife>() && dmg > 2)
                        {
                            if (dmg <= 5) dmg++;
                            else dmg = Mathf.RoundToInt(dmg * 1.201f);
                        }
                    }
                }
            }

            
            //ward
            int dmgBeforeWard = dmg;
            // A Fjor's Ward absorbs up to its current value and is reduced by the full pre-ward
            // damage. Ward 3 against 5 damage leaves 2 health damage.
            if (this is Fjor)
            {
                dmg = Mathf.Max(0, dmg - Ward.CurrentValue);
                Ward.Reduce(dmgBeforeWard);
            }
            else if (Ward && (int) (Stat) Ward > 0)
            {
                // A positive Ward on another combatant first scales the damage: spells by 0.5,
                // projectiles by 0.75, or 0.33 when the projectile's Source is this transform. The
                // result is floored with a minimum of 1, then the ward value is subtracted. A
                // projectile of 10 gives 7; against ward 4, health takes 3.
                float dmgFloat = dmgBeforeWard;
                if (hit.isSpell)
                {
                    dmgFloat *= 0.5f;
                }
                else if (hit.IsProjectile)
                {
                    if (hit.Source == transform)
                        dmgFloat *= 0.33f; //apale's greatbow
                    else dmgFloat *= 0.75f;
                }

                var dmgAfterAbsorptionDueMyCurse = Mathf.FloorToInt(dmgFloat);
                if (dmgAfterAbsorptionDueMyCurse == 0) dmgAfterAbsorptionDueMyCurse = 1;
                dmg = Mathf.Max(0, dmgAfterAbsorptionDueMyCurse - Ward.CurrentValue);
                Ward.Reduce(dmgAfterAbsorptionDueMyCurse);
                ZalvaviaDebug.SpawnFallingText(Center.position.PlusY(55), dmgAfterAbsorptionDueMyCurse.ToString(), hit.knockback * 0.1f, 0.7f);
            }
            

            // Sampled before the health loss, so the indicator only toggles when the threshold is
            // actually crossed.
            bool deathsDoorBefore = AtDeathsDoor;
            
            //HP loss (shield)
            if (this is Fjor && hit.type == HitSourceType.Hazard && ArtifactInventory.IsActive<ArtifactShieldOnce>())
            {
                // A ready ShieldOnce takes the whole hazard hit for a Fjor, with no health loss.
                // The rest of the method still runs with the computed damage for text, poise and
                // knockback.
                var shieldOnce = (ArtifactShieldOnce) ArtifactInventory.GetArtifactByID("ShieldOnce");
                if (shieldOnce.IsReady)
                {
                    shieldOnce.Trigger();
                    StartGracePeriod(gracePeriod / 2);
                }
                else this.Health.Reduce(dmg);
            }
            else Health.Reduce(dmg);

            ZalvaviaDebug.SpawnFallingText(Center.position.PlusY(35), dmg.ToString(), hit.knockback * 0.1f, 0.7f);
            
            
            //death
            if (Health.CurrentValue <= 0)
            {
                // Die can return without setting IsDead, for example on an inactive object, so
                // IsDead is checked again. A dying combatant gets only its facing and knockback;
                // poise, retargeting, events and grace are skipped.
                Die(hit);

                if (IsDead)
                {
                    if (Mathf.Abs(hit.knockback.x) > 40 || hit.knockback.y > 40 || hit.knockback.y < 40)
                        _flippable.Face(-hit.XDirection);
                    
                    ReceiveKnockbackFrom(hit, dmg);
                    return;
                }
            }

            //deaths door
            if(!deathsDoorBefore && AtDeathsDoor)
            {
                if (deathsDoorIndicator) deathsDoorIndicator.SetActive(true);
            }
            else if (deathsDoorBefore && !AtDeathsDoor)
            {
                if (deathsDoorIndicator) deathsDoorIndicator.SetActive(false);
            }
            
            
            //knockback and poise
            if (hit != LevelManager.PoisonHit)
            {
                // The shared PoisonHit skips poise and knockback. Hazards deal a flat 100 ×
                // multiplier poise damage, and other hits use damage × multiplier, truncated.
                // Hazard knockback passes 1 as the damage, so the zero-damage halving in
                // ReceiveKnockbackFrom doesn't apply.
                ReceivePoiseDamage(hit.type == HitSourceType.Hazard ? (int)(100f * hit.poiseDamageMultiplier) : (int)(dmg * hit.poiseDamageMultiplier));
                // Stunned may have just turned true, because the poise damage above can empty
                // Poise, whose Depleted event Awake wired to Stun.
                if (Stunned)
                {
                    if (Mathf.Abs(hit.knockback.x) > 40 || hit.knockback.y > 40 || hit.knockback.y < 40)
                        _flippable.Face(-hit.XDirection);
                }

                ReceiveKnockbackFrom(hit, hit.type != HitSourceType.Hazard ? dmg : 1);
            }

            //move to attack us
            if (faction is Faction.Enemy or Faction.Neutral)
                if (!Target && !isBoss && hit.Source)
                {
                    // Only Enemy or Neutral combatants that are not bosses and have no target
                    // retaliate. The player is accepted only while on screen, and other sources
                    // only if they have a Combatant.
                    var o = hit.Source.gameObject;
                    if (o.CompareTag("Player") && ScreenUtility.ScreenRectWorldSpace.Contains(o.transform.position))
                    {
                        Target = o;
                    }
                    else
                    {
                        var c = o.GetComponent<Combatant>();
                        if (c) Target = o;
                    }
                }
                    
            
            // BypassBlock hits halve the grace period, and gracePeriodMulti scales it. Hits that
            // dealt no damage get that value divided by 2.4. If the result is 0, StartGracePeriod
            // falls back to the full default, and a longer grace that is already running is kept.
            onHitReceived.Invoke(hit);
            var graceP = hit.type == HitSourceType.BypassBlock ? gracePeriod / 2f : gracePeriod;
            graceP *= hit.gracePeriodMulti;
            if (dmg > 0)
            {
                onDamageReceived.Invoke();
                onDamageReceivedAmount?.Invoke(dmg);
                if (!hit.doesntCauseGracePeriod)
                    StartGracePeriod(graceP);
            }
            else if(!hit.doesntCauseGracePeriod)
                StartGracePeriod(graceP / 2.4f);
        }


        /// <summary>
        /// For non-Fjor targets, poise damage is scaled by 1.2 with ArtifactMoreStun and by 1.33
        /// with the fury effect. Super armor then subtracts 1 and scales by 0.6, and the result is
        /// rounded away from zero: 10 becomes 12, then 15.96, then 8.976, then 9. Nothing happens
        /// without a Poise component.
        /// </summary>
        [UsedImplicitly]
        public virtual void ReceivePoiseDamage(int amount)
        {
            if (this is not Fjor)
            {
                float amountF = amount;
                
                if(ArtifactInventory.IsActive<ArtifactMoreStun>()) 
                    amountF*=1.2f;
                
                if (LevelManager.Player.Fury.IsFuryEffectActive(FuryModeEffect.StunPotencyAndResistance))
                    amountF*=1.33f;
                
                if (PoiseSuperArmor)
                {
                    amountF--;
                    amountF *= 0.6f;
                }

                amount = (int) Math.Round(amountF, MidpointRounding.AwayFromZero);
            }

            if (this.Poise) Poise.Reduce(amount);
        }

        /// <summary>
        /// Uses the serialized stunDuration. Awake also hooks Stun to Poise.Depleted, so emptying
        /// poise stuns.
        /// </summary>
        [UsedImplicitly] public void Stun() => StunInternal(stunDuration);

        [UsedImplicitly] public void Stun(float overrideDuration) => StunInternal(overrideDuration);

        /// <summary>
        /// Stops any pending stun countdown even when not stunned. It only clears the state, stops
        /// vertical forces and raises onUnstun if a stun was active.
        /// </summary>
        public void Unstun()
        {
            if (_stunCoroutine is not null)
            {
                StopCoroutine(_stunCoroutine);
                _stunCoroutine = null;
            }

            if (!Stunned) return;
            Stunned = false;
            _stunDurationLeft = 0;
            Movement.StopForcesY();
            onUnstun.Invoke();
        }

        /// <summary>
        /// Ignored when dead, at 0 HP or for a non-positive duration. The remaining time keeps the
        /// larger of the old and new values, so a short stun never cuts a long one short: 0.9 s
        /// left and a new 1.2 s scaled by 0.66 to 0.792 keeps 0.9.
        /// </summary>
        private void StunInternal(float duration)
        {
            if (IsDead) return;
            if (Health.CurrentValue <= 0) return;
            if (duration <= 0) return;
            if (!Stunned) LastTimeContiniousStunBegan = Time.time;

            if (_stunCoroutine is not null)
            {
                StopCoroutine(_stunCoroutine);
                _stunCoroutine = null;
            }
            
            float dur = duration;
            if(this is not Fjor && ArtifactInventory.IsActive<ArtifactMoreStun>())
                dur*=0.66f;


            _stunDurationLeft = Mathf.Max(_stunDurationLeft, dur);
            Stunned = true;
            PoiseSuperArmor = false;
            // Only non-Fjor combatants with a poise maximum above 10 broadcast EnemyStunnedEvent.
            if (this is not Fjor && Poise.MaxValue > 10) EventCenter.Invoke(new EnemyStunnedEvent(this));

            _stunCoroutine = StartCoroutine(StunCor());

            // If a hit in the last 0.1 s had a horizontal knockback above 50 in either direction,
            // the combatant turns against that hit's direction.
            if (_lastHitReceived)
                if (_lastHitReceived.knockback.x > 50 || _lastHitReceived.knockback.x < -50)
                    _flippable.Face(-_lastHitReceived.XDirection);

            onStun.Invoke();
        }

        /// <summary>
        /// Opens a parry window that closes on its own after two frames. A new call restarts that
        /// timer, and a given Hit replaces parryHit.
        /// </summary>
        public void AnticipateParryQuick(Hit hitOverride = null)
        {
            if (hitOverride) parryHit = hitOverride;
            _anticipatingParry = true;

            if (_parryAnticipateCor is not null) StopCoroutine(_parryAnticipateCor);

            _parryAnticipateCor = StartCoroutine(EndParryAnticipationAfterTwoFrames());
        }

        IEnumerator EndParryAnticipationAfterTwoFrames()
        {
            yield return null;
            yield return null;
            _anticipatingParry = false;
            _parryAnticipateCor = null;
        }

        /// <summary>
        /// Stops a pending quick-window timer so it can't close this window. The window stays open
        /// until AnticipateParryContiniousEnd.
        /// </summary>
        public void AnticipateParryContiniousBegin()
        {
            _anticipatingParry = true;
            if (_parryAnticipateCor is not null) StopCoroutine(_parryAnticipateCor);
        }

        public void AnticipateParryContiniousEnd() => _anticipatingParry = false;

        /// <summary>
        /// Moves to the Phasing layer and ignores characters, so other characters pass through.
        /// While IsPhasing is true, ReceiveHit ignores Default and BypassBlock hits.
        /// </summary>
        public void Phase()
        {
            if (Movement is CharacterMovementCustom movementCustom)
                movementCustom.DoesntPushOtherCharacters = true;

            gameObject.layer = _phasingLayer;
            Movement.Collision.IgnoreCharacters = true;
            IsPhasing = true;
        }

        /// <summary>
        /// Restarting replaces any earlier timed phase, so the combatant stays phased until the
        /// newest timer ends. Unphase runs only from the coroutine that finishes.
        /// </summary>
        public void PhaseFor(float time)
        {
            if (_phaseCor is not null) StopCoroutine(_phaseCor);
            _phaseCor = StartCoroutine(Cor());

            IEnumerator Cor()
            {
                Phase();
                yield return new WaitForSeconds(time);
                Unphase();
            }
        }

        public void Unphase()
        {
            Movement.Collision.IgnoreCharacters = false;
            gameObject.layer = _defaultLayerOfThis;
            IsPhasing = false;
            if (Movement is CharacterMovementCustom movementCustom)
                movementCustom.DoesntPushOtherCharacters = false;
        }

        /// <summary>
        /// Dead combatants ignore both calls. Before deactivating, it resets stun, phase, parry,
        /// poise, grace and movement state by hand, because the coroutines that would normally
        /// reset them are stopped here and by deactivation.
        /// </summary>
        public void SetActive(bool active)
        {
            if (IsDead) return;

            if (active)
            {
                gameObject.SetActive(true);
            }
            else
            {
                Unphase();
                Unstun();
                _lastHitReceived = null;
                _anticipatingParry = false;
                _parryAnticipateCor = null;
                Poise.RestoreFull();
                _graceDurationLeft = 0;
                inGracePeriod = false;
                StopAllCoroutines();
                if (Movement is CharacterMovementCustom movementCustom)
                    movementCustom.ResetState();
                else
                {
                    Movement.StopForces();
                    Movement.SetControlledMovement(Vector2.zero);
                }

                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Hook for subclasses. By default it only raises onGotBlockedOrParried.
        /// </summary>
        protected virtual void OnGotParried(Hit hit)
        {
            onGotBlockedOrParried.Invoke(hit);
        }

        /// <summary>
        /// Caches the layers, home position, default facing and components. It wires Stun to poise
        /// depletion and Unpoison to health restoration. Bosses measure the arena here only if
        /// their FSM is already enabled; otherwise FsmStartTimer does it. The push filter matches
        /// non-trigger colliders on the damageable layers.
        /// </summary>
        protected virtual void Awake()
        {
            _defaultLayerOfThis = gameObject.layer;
            _phasingLayer = LayerMask.NameToLayer("Phasing");
            HomePosition = transform.position;
            DefaultFacingDirection = Flippable.FacingDirection;

            if (this.Poise) Poise.Depleted += Stun;
            _col = GetComponent<Collider2D>();
            _movement = GetComponent<CharacterMovement>();
            _hasMovementComponent = _movement;

            Health.Restored += Unpoison;
            _renderer = GetComponent<SpriteRenderer>();
            if (isBoss && FSMOwner.enabled)
                CalculateArenaBounds();

            _pushFilter = new ContactFilter2D();
            _pushFilter.SetLayerMask(LevelManager.LayerDamageable);
            _pushFilter.useTriggers = false;
            if (parryHit)
            {
                parryHit.SourceCenter = transform;
                parryHit.Target = null;
            }
        }

        /// <summary>
        /// Character pushing runs every step. Wall and floor impacts are handled only for living,
        /// non-flying, stunned combatants, and only when more than 0.5 s has passed since the last
        /// impact.
        /// </summary>
        private void FixedUpdate()
        {
            if (_hasMovementComponent)
                HandleEnemyCollision();

            if (IsDead || flying || !Stunned || !(_lastTimeGotWallHit + 0.5f < Time.time)) return;

            // A wall impact needs a collision on the side of travel, with both the current and the
            // five-frame average horizontal velocity beyond 35 toward that wall.
            if (_movement.CollidingRight && _movement.TotalVelocity.x > 35 && _movement.AvgVelocity5Frames.x > 35 ||
                _movement.CollidingLeft && _movement.TotalVelocity.x < -35 && _movement.AvgVelocity5Frames.x < -35)
            {
                var velTimeDelta = Time.time - _lastTimeGotWallHit;
                // Ramp factors from the time since the last impact. At 0.7 s, dirFrameMul is 1 and
                // timeMul is 0.7.
                float dirFrameMul = Mathf.Clamp(velTimeDelta * 2f, 0, 1), 
                    timeMul = Mathf.Clamp(velTimeDelta * 1f, 0.6f, 1);
                int dir = _movement.TotalVelocity.x >= 0 ? -1 : 1;
                _flippable.Face(-dir);

                // Rebound example: x velocity 100 gives reaction −160 and dir −1, so the x force
                // is (−40 − 160) × timeMul and the y force is (80 − 32) × dirFrameMul.
                var reaction = -Mathf.Clamp((_movement.TotalVelocity.x * 1.6f), -180, 180);
                Movement.StopForcesX();
                Movement.MultiplyTotalForce(0.5f);
                _movement.AddForce((dir * 40 + reaction) * timeMul, (80 + reaction / 5) * dirFrameMul);
                if (this is not Fjor)
                {
                    // Non-Fjor combatants take the shared WallHit as damage, and the hit is
                    // reported as player damage. Setting _lastHitReceived also blocks the floor
                    // branch for 0.1 s.
                    _lastHitReceived = LevelManager.WallHit;
                    TakeDamage(LevelManager.WallHit);
                    EventCenter.Invoke(new PlayerDealtDamageEvent(LevelManager.WallHit.damage, true, LevelManager.WallHit));
                }
                _lastTimeGotWallHit = Time.time;
            }
            else if (_movement.AvgVelocity.y < -170
                     && IsGrounded
                     && !_lastHitReceived
                     && !_movement.CollidingRight
                     && !_movement.CollidingLeft)
            {
                // A floor slam needs a fast average fall below −170 while grounded, with no hit in
                // the last 0.1 s and no side contact.
                var velTimeDelta = Time.time - _lastTimeGotWallHit;
                float timeMul = Mathf.Clamp(velTimeDelta * 1f, 0f, 1);

                // Bounces upward by (80 + reaction/5) × timeMul, where reaction is minus twice the
                // averaged x velocity, clamped to ±180.
                var reaction = -Mathf.Clamp((_movement.AvgVelocity5Frames.x * 2f), -180, 180);
                Movement.StopForcesY();
                Movement.MultiplyTotalForce(0.75f);
                _movement.AddForceY((80 + reaction / 5) * timeMul);
                if (this is not Fjor)
                {
                    _lastHitReceived = LevelManager.WallHit;
                    TakeDamage(LevelManager.WallHit);
                    EventCenter.Invoke(new PlayerDealtDamageEvent(LevelManager.WallHit.damage, true, LevelManager.WallHit));
                }
                _lastTimeGotWallHit = Time.time;
            }
        }

        /// <summary>
        /// Sums unit vectors pointing away from each overlapping character that pushes, and hands
        /// the sum to the movement as its push direction. It is zero while this combatant ignores
        /// characters.
        /// </summary>
        private void HandleEnemyCollision()
        {
            if (Movement.Collision.IgnoreCharacters)
            {
                Movement.SetCharacterPushDir(Vector2.zero);
                return;
            }

            int overlaps = _col.OverlapCollider(_pushFilter, _pushOverlaps);
            // With no overlaps the loop below only sees the cleared buffer, so the direction stays
            // zero.
            if (overlaps <= 0) Movement.SetCharacterPushDir(Vector2.zero);

            Vector2 pushVector = Vector2.zero;

            foreach (var col in _pushOverlaps)
            {
                if (!col) continue;
                var ch = col.GetComponent<CharacterMovement>();
                // A collider without CharacterMovement is skipped and adds no push.
                if (!ch) continue;
                if (!_pushableByAerialChars && ch is CharacterMovementNative) continue;
                if (!ch.Collision.DoesntPushOtherCharacters)
                    pushVector += (Vector2) (transform.position - col.transform.position).normalized;
            }

            // OverlapCollider only writes the first entries it finds, so stale colliders from
            // earlier steps would otherwise be counted again.
            Movement.SetCharacterPushDir(pushVector);
            _pushOverlaps[0] = null;
            _pushOverlaps[1] = null;
            _pushOverlaps[2] = null;
        }

        /// <summary>
        /// A duration of 0 or less means the default gracePeriod. A shorter request than the time
        /// left is dropped: with 0.02 s left, a request for 0.016 is ignored.
        /// </summary>
        public void StartGracePeriod(float overrideDuration = 0)
        {
            var period = overrideDuration > 0 ? overrideDuration : gracePeriod;
            //if current grace duration outlasts new potential, don't
            if (period <= _graceDurationLeft) return;

            _graceDurationLeft = period;
            if (_graceCoroutine is not null) StopCoroutine(_graceCoroutine);
            _graceCoroutine = StartCoroutine(GraceCor());
            onGracePeriodStarted.Invoke(_graceDurationLeft);
        }

        /// <summary>
        /// Resets the state only when a grace coroutine handle exists.
        /// </summary>
        public void StopGracePeriod()
        {
            if (_graceCoroutine is not null)
            {
                StopCoroutine(_graceCoroutine);
                _graceDurationLeft = 0;
                inGracePeriod = false;
            }
        }

        /// <summary>
        /// Counts down frame by frame with Time.deltaTime, so timeScale affects it.
        /// </summary>
        private IEnumerator GraceCor()
        {
            inGracePeriod = true;
            while (_graceDurationLeft > 0)
            {
                yield return null;
                _graceDurationLeft -= Time.deltaTime;
            }

            _graceDurationLeft = 0;
            inGracePeriod = false;
        }

        /// <summary>
        /// After the countdown, a non-Fjor combatant that is airborne and not flying stays stunned
        /// until it is grounded with vertical force below 10. Holding the time left at 1 keeps
        /// ApplyKnockback using the stunned multipliers meanwhile.
        /// </summary>
        private IEnumerator StunCor()
        {
            while (_stunDurationLeft > 0)
            {
                yield return null;
                _stunDurationLeft -= Time.deltaTime;
            }

            //keep extending stun if flying
            if (!Movement.IsGrounded && !flying && this is not Fjor)
            {
                _stunDurationLeft = 1;
                yield return new WaitUntil(() => Movement.IsGrounded && Movement.TotalForce.y < 10);

                _stunDurationLeft = 0;
            }

            Stunned = false;
            Movement.StopForcesY();
            onUnstun.Invoke();
        }

        /// <summary>
        /// Needs a hit with a SourceCenter. The horizontal direction comes from the sign of own x
        /// minus source x.
        /// </summary>
        protected void ReceiveKnockbackFrom(Hit hit, float dmgAfterAbsorption)
        {
            if (!hit) return;
            if (!hit.SourceCenter) return;
            Vector2 knockback = Vector2.zero;
            var diff = Center.position.x - hit.SourceCenter.position.x;

            // For flyers, horizontal knockback only comes from hits with kb.x of at least 40,
            // using CalcKnockbackXRelToDmg. The vertical part ends up equal to the hit's own y.
            if (flying)
            {
                if (hit.knockback.x < 40) knockback.x = 0;
                else knockback = knockback.WithX(hit.CalcKnockbackXRelToDmg() * Mathf.Sign(diff) * hit.XDirection);

                if (knockback.y > 200) knockback.y *= 0.33f;
                else if (knockback.y > 0) knockback.y *= 0.66f;

                if (knockback.y > 0 && knockback.y < 50) knockback.y *= 0.33f;

                knockback.y = hit.knockback.y;

                ApplyKnockback(knockback, hit.knockbackType);
            }
            else
            {
                // Positive x is raised to minimumKnockback.x; negative x is kept. With minimum
                // (50, 30), a hit of (20, 10) becomes (50, 30).
                var knockbackX = hit.knockback.x > 0 ? Mathf.Max(minimumKnockback.x, hit.knockback.x) : hit.knockback.x;
                // A small upward value in [0, 20) is raised to at least minimumKnockback.y.
                var knockbackY = (hit.knockback.y < 20 && hit.knockback.y >= 0)
                    ? Mathf.Max(minimumKnockback.y, hit.knockback.y)
                    : hit.knockback.y;

                // An airborne uppercut loses lift the longer the combatant has been airborne. At
                // TimeMidAir 1.6 the y becomes about 0.67 of its value, and from 3.2 on it is a
                // third.
                if (hit.knockbackType == KnockbackType.Uppercut && !IsGrounded && !flying)
                {
                    knockbackY = Mathf.Lerp(knockbackY, knockbackY * 0.33f, Movement.TimeMidAir / 3.2f);
                    var hitFloor = Physics2DUtility.RaycastForDefault(transform.position, Vector2.down, 300);
                    // This writes knockback.y, which is replaced on the next line, so only the
                    // knockbackY scaling above changes the result.
                    if (hitFloor) knockback.y = Mathf.Lerp(knockback.y, 0.33f, hitFloor.distance / 300);
                }

                knockback = new Vector2(knockbackX, knockbackY);

                // A Fjor at 0 HP is thrown at least 350 horizontally and 125 upward.
                if (Health.CurrentValue <= 0 && this is Fjor)
                {
                    knockback.x = Mathf.Max(350, Mathf.Abs(knockback.x * 1.5f));
                    knockback.y = Mathf.Max(125, knockback.y * 1.2f);
                }

                //no damage dealth, halt the knockback
                if (dmgAfterAbsorption == 0 && hit.stunType == StunType.Default)
                {
                    // Hits that dealt no damage, with the default stun type, keep half the x and a
                    // quarter of the y.
                    knockback.x *= 0.5f;
                    knockback.y *= 0.25f;
                }

                // Points x away from the source, then applies the hit's own penalty multiplier.
                knockback.x *= Mathf.Sign(diff);
                knockback.x *= hit.CalcKbPenalizedMulti();
                ApplyKnockback(knockback, hit.knockbackType);
            }
        }

        /// <summary>
        /// Scales the knockback by the normal or stunned multipliers, blends it with the forces
        /// already acting according to its type, damps vertical knockback for flyers and grounded
        /// combatants, then adds it as a force.
        /// </summary>
        protected void ApplyKnockback(Vector2 kb, KnockbackType type = KnockbackType.Default)
        {
            if (ImmuneToKnockback) return;
            // Stun with more than 0.02 s left counts as a stun state. So does death.
            var weAreInAStunState = Stunned && _stunDurationLeft > 0.02f || IsDead;
            if (!flying && type == KnockbackType.BringDown && Stunned)
            {
                kb = Vector2.Scale(kb, knockbackTakenMultiStunned);
            }
            else
            {
                if (type == KnockbackType.Parry)
                {
                    // Parry knockback only moves 40% of the way toward the scaled x and 20% toward
                    // the scaled y, and drops y when the scaled y is below 2. (170, 110) with
                    // multipliers (0.5, 1) gives (136, 110).
                    var mul = Vector2.Scale(kb, weAreInAStunState ? knockbackTakenMultiStunned : knockbackTakenMulti);
                    kb.x = Mathf.Lerp(kb.x, mul.x, 0.4f);
                    if (mul.y < 2) kb.y = 0;
                    else kb.y = Mathf.Lerp(kb.y, mul.y, 0.2f);
                }
                else kb = Vector2.Scale(kb, weAreInAStunState ? knockbackTakenMultiStunned : knockbackTakenMulti);
            }

            // Default and Parry replace horizontal motion. For flyers, and for upward knockback
            // that doesn't beat the current upward force, the existing vertical motion is kept and
            // the knockback's y is dropped.
            if (type is KnockbackType.Default or KnockbackType.Parry)
            {
                if (!kb.x.Approximately(0)) Movement.StopForcesX();
                if (kb.y >= 0 && !flying) //precaution for not stopping knockback
                {
                    if (kb.y > Movement.TotalForce.y) Movement.StopForcesY();
                    else kb.y = 0;
                }
            }
            else if (type == KnockbackType.Light)
            {
                // Light knockback only damps the existing motion by 15% before adding.
                Movement.MultiplyTotalForce(0.85f);
            }
            else if (type == KnockbackType.Uppercut)
            {
                // An uppercut adds no lift when the combatant already rises at least that fast.
                // Otherwise existing forces are damped to 60%.
                if (kb.y <= Movement.TotalForce.y) kb.y = 0;
                else Movement.MultiplyTotalForce(0.6f);
            }

            if (flying && type != KnockbackType.BringDown)
            {
                // Flyers get half the lift, fading with height: nothing with no floor within 100
                // units, and half of that halved value at 50 units.
                kb.y /= 2f;
                var hitFloor =
                    Physics2DUtility.RaycastForDefaultAndFG(transform.position, Vector2.down, 100);
                if (!hitFloor) kb.y = 0;
                else kb.y = Mathf.Lerp(kb.y, 0, hitFloor.distance / 100);
            }

            // Small upward pushes on the ground are dropped; see MinForceToDetachFromGround.
            if (IsGrounded && kb.y < MinForceToDetachFromGround) kb.y = 0;

            Movement.AddForce(kb);
            // onKnockedBack only fires when something nonzero was actually added.
            if (!kb.x.Approximately(0) || !kb.y.Approximately(0))
                onKnockedBack.Invoke(kb);
        }

        /// <summary>
        /// Never kills: if the amount would reach the current health, 1 HP is left. Max 100 at 0.3
        /// with 20 current reduces by 19.
        /// </summary>
        public void ReduceHPByPercentageOfMax(float f)
        {
            var amount = Mathf.RoundToInt(Health.MaxValue * f);
            if (amount >= Health.CurrentValue) amount = Health.CurrentValue - 1;
            Health.Reduce(amount);
        }

        /// <summary>
        /// Only one poison runs at a time. After 3.5 s it clears and deals the shared PoisonHit
        /// once, unless health is 1 or less or the combatant is in grace, immune or dead.
        /// TakeDamage skips poise and knockback for that hit.
        /// </summary>
        [UsedImplicitly]
        public void Poison()
        {
            if (_poisoned) return;
            onPoisoned.Invoke();
            _poisoned = true;
            _poisonCor = StartCoroutine(Cor());
            if (this is Fjor) EventCenter.Invoke<PlayerPoisonedEvent>();

            IEnumerator Cor()
            {
                yield return new WaitForSeconds(3.5f);
                _poisoned = false;
                if (this is Fjor) EventCenter.Invoke<PlayerUnpoisonedEvent>();
                
                if (Health.CurrentValue <= 1 || inGracePeriod || Immune || IsDead) yield break;
                LevelManager.PoisonHit.SourceCenter = Center;
                LevelManager.PoisonHit.Target = this;
                TakeDamage(LevelManager.PoisonHit);
                onPoisonDamageTaken.Invoke();
            }
        }

        /// <summary>
        /// Hooked to Health.Restored in Awake, so healing cancels any pending poison damage.
        /// </summary>
        public void Unpoison()
        {
            if (!_poisoned) return;
            if (_poisonCor is not null) StopCoroutine(_poisonCor);

            _poisoned = false;
            if (this is Fjor) EventCenter.Invoke<PlayerUnpoisonedEvent>();
        }

        /// <summary>
        /// Guards against a destroyed object, repeat calls and inactive objects. Death events fire
        /// before teardown, so listeners see intact components. The FSM gets one update with IsDead
        /// set before any cleanup stops it.
        /// </summary>
        public virtual void Die(Hit hit)
        {
            if (this == null) return;
            if (IsDead) return;
            if (gameObject == null || !gameObject.activeInHierarchy) return;

            if (deathsDoorIndicator) deathsDoorIndicator.SetActive(false);
            
            IsDead = true;
            onDeath.Invoke(hit);
            onDeathGeneral.Invoke();

            FSMOwner.UpdateBehaviour();
            //disable collisions
            _movement.Collision.IgnoreCharacters = true;
            _movement.Collision.DoesntPushOtherCharacters = true;

            if (isBoss)
            {
                BossStatBar.current.RestoreColor();
                EventCenter.Invoke(new BossDiedEvent(this));
            }
            
            // Unless cleanup is skipped, the object stays in place for 2.5 s, invisible and
            // without movement or collision, and is then destroyed. cleanupButKeepFSM keeps only
            // the state machine running.
            if (!dontCleanupOnDeath)
            {
                if (!cleanupButKeepFSM)
                {
                    FSMOwner.StopBehaviour(true);
                    FSMOwner.enabled = false;
                }

                Movement.StopForces();
                Movement.enabled = false;
                Animation.animator.enabled = false;
                Renderer.enabled = false;
                Renderer.color = Color.clear;
                _col.enabled = false;
                if (extraCollider) extraCollider.enabled = false;

                foreach (var v in disableChildrenOnDeath)
                    if (v)
                        v.SetActive(false);

                Destroy(gameObject, 2.5f);
            }
            
            // Summons die with this combatant's last received hit, which may already be cleared.
            foreach (var v in _summons)
            {
                v.Die(_lastHitReceived);
            }
            _summons.Clear();
            
            // Disabling the component stops FixedUpdate.
            enabled = false;

            EventCenter.Invoke(new EnemyDiedEvent(this));

            if (LevelManager.MoneyDropsEnabled && CanDropMoney) DropSpawner.DropMoney(moneyDrop, Center.position, hit);
            // Killing hits freeze time for 0.75 + clamp(floor((MaxValue + 30) / 20), 1.5, 3)
            // ticks: max 50 gives 3.75 and max 10 gives 2.75.
            if (hit != null)
            {
                if (lastTimeAnyoneGotHit > Time.time + 0.032f)
                    TimeManager.FreezeTicks(.75f);
                else
                {
                    TimeManager.FreezeTicks(.75f +
                                            Mathf.Clamp(Mathf.FloorToInt((Health.MaxValue + 30) / 20f), 1.5f, 3f));
                    lastTimeAnyoneGotHit = Time.time;
                }
            }
        }

        /// <summary>
        /// The clone starts right away, drops no money and plays its spawn effect. It isn't added
        /// to _summons.
        /// </summary>
        public void SpawnAsSummon(Vector3 position)
        {
            var clone = Instantiate(this, position, Quaternion.identity);
            clone.InitOnArena(0);
            clone.PlaySpawnFX();
        }
        
        /// <summary>
        /// Forwards to the boss stat bar that is currently shown.
        /// </summary>
        [UsedImplicitly] public void SetBossHPBarColor(Color c) => BossStatBar.current.SetColor(c);
    }
}
