/*
 * A general-purpose effect. When played, it can activate itself, detach from its parent, wait a
 * delay, and orient or scale its particles from a hit or its owning combatant. It then fires
 * onPlay and may later disable or destroy itself. Awake resolves the combatant and caches the
 * particle speed before any play. OnPlay decides whether to run, then calls DoPlay directly or
 * through WaitBeforePlay. DoPlay uses the base class's hit data when _fromHit is set and otherwise
 * derives direction from the combatant. OnStop cancels a pending delay and fires onStop.
 */
using System.Collections;
using UltEvents;
using UnityEngine;

public class GenericEffect : EffectBase
{
    [Space]
    public UltEvent onPlay;
    public UltEvent onStop;
    [Space]
    public bool flipToHitDirection;
    public bool multiplyParticlesByHitDamage;
    public bool unparentOnPlay;
    public float autoDestroyIn = 3;
    public float delay;
    public bool playOnAwake;
    public bool autoDestroy;
    public bool autoDisable;
    [SerializeField] private Combat.Combatant combatant;

    private ParticleSystem _particleSystem;
    private float _cachedParticleSpeed;
    private Coroutine _wait;

    private void Awake()
    {
        // Only these options look up the combatant and particle system; otherwise _particleSystem
        // stays null and particle scaling is skipped.
        if (flipToHitDirection || multiplyParticlesByHitDamage)
        {
            if (!combatant && transform.parent && transform.parent.parent)
            {
                combatant = transform.parent.parent.GetComponent<Combat.Combatant>();
                // Falls back to the great-grandparent, checking each parent level exists before
                // dereferencing it.
                if (!combatant && transform.parent && transform.parent.parent && transform.parent.parent.parent)
                {
                    combatant = transform.parent.parent.parent.GetComponent<Combat.Combatant>();
                }
            }
            
            _particleSystem = GetComponent<ParticleSystem>();
        
            if (_particleSystem)
            {
                // The original multiplier is cached so each play scales from the base value
                // instead of compounding earlier plays.
                _cachedParticleSpeed = _particleSystem.main.startSpeedMultiplier;
            }
        }

        if (playOnAwake)
        {
            Play();
        }
    }

    #region No Instance Base Hooks

    protected override void OnPlay()
    {
        // For an inactive object, autoDisable reactivates it. Otherwise play is abandoned unless
        // instantiable is set.
        if (!gameObject.activeSelf)
        {
            if (autoDisable)
            {
                gameObject.SetActive(true);
            }
            else if (!instantiable)
            {
                return;
            }
        }
        
        if (unparentOnPlay)
        {
            transform.SetParent(null);
        }
        
        if (delay > 0)
        {
            // The handle is kept so OnStop can cancel a play that is still waiting out its delay.
            _wait = StartCoroutine(WaitBeforePlay());
        }
        else
        {
            DoPlay();
        }
    }

    private IEnumerator WaitBeforePlay()
    {
        yield return new WaitForSeconds(delay);
        DoPlay();
    }

    private IEnumerator AutoDestroyOrDisable()
    {
        yield return new WaitForSeconds(autoDestroyIn);

        // When both flags are set, disabling takes precedence over destroying.
        if (autoDisable)
        {
            gameObject.SetActive(false);
        }
        else if (autoDestroy)
        {
            Destroy(gameObject);
        }
    }

    private void DoPlay()
    {
        if (_fromHit)
        {
            DoPlayWithHit();
            return;
        }
        // This assumes we're parented to the entity, that parents a Body that contains the sprite renderer
        if (combatant)
        {            
            // With no recorded hit, the direction is opposite to facing. Otherwise it is the hit's
            // XDirection times facing: XDirection 1 with facing -1 gives -1.
            Direction = Direction.WithX(combatant.LastHitReceived == null ? -combatant.Flippable.FacingDirection : combatant.LastHitReceived.XDirection * combatant.Flippable.FacingDirection);
        }

        if (flipToHitDirection)
        {
            // The x scale is set to exactly -1 or 1, discarding any other magnitude.
            transform.localScale = transform.localScale.WithX(Direction.x < 0 ? -1 : 1);
        }        
        
        if (multiplyParticlesByHitDamage && _particleSystem && combatant)
        {
            var main = _particleSystem.main;
            
            // The factor is sqrt(damage) / 2. Damage 16 gives 2, doubling particle speed. Damage
            // below 4 gives less than 1, which Max raises to 1.
            var factor = combatant.LastHitReceived ? Mathf.Sqrt(combatant.LastHitReceived.damage) / 2 : 1;
            main.startSpeedMultiplier = _cachedParticleSpeed * Mathf.Max(1, factor);
        }

        // A zero Up leaves the current rotation untouched.
        if (Up != Vector2.zero)
        {
            transform.up = Up;
        }
        

        onPlay.Invoke();
        
        if (autoDestroy || autoDisable)
        {
            StartCoroutine(AutoDestroyOrDisable());
        }
    }

    /// <summary>
    /// Relies on Direction and Multiplier already held by the base class, with no combatant lookup.
    /// </summary>
    private void DoPlayWithHit()
    {
        if (flipToHitDirection)
        {
            transform.localScale = transform.localScale.WithX(Direction.x < 0 ? -1 : 1);
        }
        
        if (multiplyParticlesByHitDamage && _particleSystem)
        {
            var main = _particleSystem.main;
            
            main.startSpeedMultiplier = _cachedParticleSpeed * Mathf.Max(1, Multiplier);
        }

        onPlay.Invoke();

        if (autoDestroy || autoDisable)
        {
            StartCoroutine(AutoDestroyOrDisable());
        }
    }

    protected override void OnStop()
    {
        // Only the delay is cancelled; an auto destroy or disable timer already started keeps
        // running.
        if (_wait != null) StopCoroutine(_wait);
        _wait = null;
        onStop.Invoke();
    }

    #endregion
}
