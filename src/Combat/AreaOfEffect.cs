/*
 * Turns a 2D collider into a hit zone. While active, it finds targets on the chosen layers whose
 * faction differs from its own, and applies the attached Hit to them. BeginOverlapDetection
 * activates it, whether called directly, after a delay, for one physics step, or automatically
 * after Awake. Activation first sweeps the colliders already inside, then relies on trigger
 * callbacks or, with hitByTicks, on periodic overlap sweeps. A per-activation set of touched
 * objects prevents repeat hits unless hitContinuously is set, and EndOverlapDetection clears that
 * set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UltEvents;
using UnityEngine;
using UnityEngine.Serialization;

namespace Combat
{
    [RequireComponent(typeof(Hit))]
    public class AreaOfEffect : MonoBehaviour
    {
        /// <summary>
        /// When true, Awake starts detection at the end of the frame, plus delayBeforeAutoDetect
        /// seconds if that is positive.
        /// </summary>
        [SerializeField, FormerlySerializedAs("startDetectingAfterDelay"), FormerlySerializedAs("startDetectingImmediately")] private bool startDetectingAutomatically;
        
        [SerializeField] private bool catcher;
        [SerializeField] private bool extraGraceIfPerfectBlockedRecently;
        [FormerlySerializedAs("delay")] public float delayBeforeAutoDetect;
        /// <summary>
        /// Bypasses the per-activation duplicate check and enables OnTriggerStay2D detection, so a
        /// target can be hit on every physics step it stays inside.
        /// </summary>
        [SerializeField] private bool hitContinuously;
        [SerializeField] private bool callOnAppliedHitOnlyOnce;
        [SerializeField] private bool hitByTicks;
        /// <summary>
        /// Seconds waited before each overlap sweep when hitByTicks is set.
        /// </summary>
        [FormerlySerializedAs("delayBetweenHits")] [SerializeField] private float tickDuration;

        [SerializeField] private bool dealAttachedHitAutomatically = true;
        [SerializeField] private Faction faction = Faction.Enemy;
        [SerializeField] private Combatant hitDealer;
        public Hit Hit { get; private set; }
        
        [SerializeField] private LayerMask targetLayers;
        /// <summary>
        /// Objects hit during the current activation; they are recorded only when hitContinuously
        /// is false.
        /// </summary>
        private readonly HashSet<GameObject> _cachedTargets = new();

        [SerializeField] private bool canHitBeacons;
        
        [SerializeField] private UltEvent onAppliedHit;
        [SerializeField] private UltEvent onPerfectBlockedHit;

        [SerializeField] private UltEvent onActivated;
        [SerializeField] private UltEvent onDeactivated;

        /// <summary>
        /// Reset by each BeginOverlapDetection, so with callOnAppliedHitOnlyOnce the event fires
        /// once per activation.
        /// </summary>
        private bool _calledOnAppliedHit;

        private bool _initialEnable;

        private Collider2D _area;
        private ContactFilter2D _contactFilter;
        /// <summary>
        /// When a Trigger component is present, Active lives in _legacyActive and the collider's
        /// enabled flag is left alone.
        /// </summary>
        private bool _legacyHasTrigger;
        private bool _legacyActive;

        public System.Action<IHittable> overlapDetected;
        
        public bool Active 
        { 
            get
            {
                if (!_legacyHasTrigger)
                    return _area.enabled; 
                return _legacyActive;
            }
            private set
            {
                if (_legacyHasTrigger) { _legacyActive = value; return; }
                _area.enabled = value;
            }
        }

        public UltEvent OnAppliedHit => onAppliedHit;
        public UltEvent OnActivated => onActivated;
        public UltEvent OnDeactivated => onDeactivated;

        public Combatant HitDealer => hitDealer;
        public void SetHitDealer(Combatant c)
        {
            // Hit is fetched here as well, because this can run before Awake has assigned it.
            if (!Hit) Hit = GetComponent<Hit>();
            Hit.Dealer = c;
            hitDealer = c;
            if (c) Faction = c.Faction;
        }

        public Faction Faction 
        { 
            get => faction; 
            set => faction = value; 
        }
        
        private void Awake()
        {
            _legacyHasTrigger = GetComponent<Trigger>();

            _area = GetComponent<Collider2D>();
            if (!_area)
            {
                Debug.LogError("Attack area " + name + " doesn't have a trigger attached.");
            }
            else
            {
                _area.enabled = true;
            }
            
            Hit = GetComponent<Hit>();
            Hit.Faction = Faction;
            // Overlap sweeps see only targetLayers and include trigger colliders.
            _contactFilter.SetLayerMask(targetLayers);
            _contactFilter.useTriggers = true;

            // Without a Trigger component this disables the collider enabled just above, so
            // nothing is detected until a Begin call.
            Active = false;
            
            if (startDetectingAutomatically)
            {
                StartCoroutine(InitDetection());
            }
        }
        
        private IEnumerator InitDetection()
        {
            yield return new WaitForEndOfFrame();
            
            if (delayBeforeAutoDetect > 0) yield return new WaitForSeconds(delayBeforeAutoDetect);
            BeginOverlapDetection();
        }

        private void OnValidate()
        {
            if (Application.isPlaying) return;

            if (gameObject.layer == LayerMask.NameToLayer("Projectile"))
                return; //projectiles will set their own dealer

            // Searches for a Combatant on the grandparent, then the next two ancestors, then the
            // parent. A missing ancestor throws on the chained parent access, and the catch ends
            // the search.
            if (!hitDealer)
            {
                try
                {
                    if (!hitDealer) hitDealer = transform.parent.parent.GetComponent<Combatant>();
                    if (!hitDealer) hitDealer = transform.parent.parent.parent.GetComponent<Combatant>();
                    if (!hitDealer) hitDealer = transform.parent.parent.parent.parent.GetComponent<Combatant>();
                    if (!hitDealer) hitDealer = transform.parent.GetComponent<Combatant>();
                }
                catch
                {
                    // ignored
                }
            }
        }

        public bool HasHitInThisActivation(GameObject target)
        {
            return _cachedTargets.Contains(target);
        }
        
        public void BeginOverlapDetection()
        {
            // Re-entering would fire onActivated again and start a second tick coroutine.
            if (Active)
            {
                Debug.Log("Area of effect is already active! - " + name);
                return;
            }
            if (!_area) _area = GetComponent<Collider2D>();
            
            _calledOnAppliedHit = false;
            
            onActivated.Invoke();
            Active = true;
            
            // Check what's already inside
            _inside = new Collider2D[20];
            // Fills at most 20 slots; colliders beyond that are not seen by this sweep, and
            // unfilled slots stay null, which OnDetected skips.
            Physics2D.OverlapCollider(_area, _contactFilter, _inside);
            foreach (var c in _inside)
            {
                OnDetected(c);
            }
            if (hitByTicks) StartCoroutine(DetectByTicksContiniously());
        }

        public void EndOverlapDetection()
        {
            if (!Active) return;
            
            onDeactivated.Invoke();
            
            // Clearing lets the same targets be hit again on the next activation.
            _cachedTargets.Clear();
            Active = false;
        }

        public void BeginOverlapDetectionDelayed(float delay)
        {
            StartCoroutine(Routine());

            IEnumerator Routine()
            {
                yield return new WaitForSeconds(delay);
                BeginOverlapDetection();
            }
        }
        
        public void DetectOverlapsOneFrame()
        {
            BeginOverlapDetection();
            // StartCoroutine cannot run on an inactive object, so in that case detection stays
            // active until ended elsewhere.
            if (!gameObject.activeInHierarchy) return;
            StartCoroutine(FinishAfterOneFrame());
        }
        private IEnumerator FinishAfterOneFrame()
        {
            // Ends after the next physics step, giving that step's trigger callbacks a chance to
            // report overlaps.
            yield return new WaitForFixedUpdate();
            EndOverlapDetection();
        }

        /// <summary>
        /// Has strong risk of duplicate detections.
        /// </summary>
        private IEnumerator DetectByTicksContiniously()
        {
            // The loop re-checks Active only after each wait and sweep. Because the cache is
            // cleared every tick, each target can be hit once per tick, from at most 12 colliders
            // per sweep.
            while (Active)
            {
                yield return new WaitForSeconds(tickDuration);
                
                _inside = new Collider2D[12];
                _cachedTargets.Clear();
                Physics2D.OverlapCollider(_area, _contactFilter, _inside);
                foreach (var c in _inside)
                {
                    OnDetected(c);
                }
            }
        }

        private Collider2D[] _inside = new Collider2D[20];

        private void OnDetected(Collider2D col)
        {
            // Drops the null slots from sweep arrays and callbacks that arrive after deactivation.
            if (col == null || !Active) return;
            if (!targetLayers.HasLayer(col.gameObject.layer)) return;
            
            var target = col.GetComponent<IHittable>();
            HitResult result = HitResult.Ignored;
            
            if (target != null)
            {
                if (target.Faction == Faction) return;
                if (target.Faction == Combat.Faction.CrystalBeacon && !canHitBeacons) return;
                
                // HashSet.Add returns false for an object already hit in this activation.
                if (!hitContinuously && !_cachedTargets.Add(col.gameObject)) return;
                
                // Skips a Fjor that perfect-blocked within the last second; for example, a block
                // at 10.0 gives 11.0 > 10.8, so a hit at Time.time 10.8 is skipped.
                if (extraGraceIfPerfectBlockedRecently && target is Fjor targetFjor && targetFjor.LastPerfectBlockTime + 1 > Time.time)
                {
                    return;
                }
                
                overlapDetected?.Invoke(target);
                if (dealAttachedHitAutomatically)
                {
                    // With a dealer the hit goes through the Combatant. Otherwise Hit applies
                    // itself, using this transform for both positional arguments when it has no
                    // Source.
                    if (hitDealer) 
                        result = hitDealer.DealHit(Hit, target);
                    else
                        result = Hit.Source != null ? Hit.Apply(target) : Hit.Apply(transform, transform, target);
                }
                

                // Ignored also lands here, which includes every target when
                // dealAttachedHitAutomatically is false, because result keeps its initial value.
                if (result == HitResult.PerfectBlocked || result == HitResult.Ignored)
                {
                    onPerfectBlockedHit.Invoke();
                    return;
                }
                if (!callOnAppliedHitOnlyOnce || !_calledOnAppliedHit)
                {
                    onAppliedHit.Invoke();
                    _calledOnAppliedHit = true;
                }
            }
        }

        private void OnTriggerEnter2D(Collider2D col)
        {
            if (_initialEnable) return;
            
            // With hitByTicks, only the initial sweep and the timed sweeps detect targets.
            if (!hitByTicks)
                OnDetected(col);
        }

        private void OnTriggerStay2D(Collider2D col)
        {
            // Stay callbacks matter only for continuous hitting, since otherwise the duplicate
            // check would reject them anyway.
            if (hitContinuously)
            {
                if (!hitByTicks)
                    OnDetected(col); 
            }
        }
    }
}
