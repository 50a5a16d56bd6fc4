/*
 * Listens for knockbacks on the combatant and, for dampTime seconds, scales the character's
 * gravity by an animation curve. A knockback with y of at least 150 always uses the uppercut
 * curve, which waits until upward force drops below 50. An airborne knockback with y from 10 up to
 * 150 uses the smaller curve, and grounded or weaker hits are ignored. Each new damping first
 * stops the running one and restores the cached gravity, so two curves never stack.
 */
using System.Collections;
using Combat;
using Zalvavia.Physics;
using UnityEngine;

public class KnockbackGravityDamper : MonoBehaviour {
    [SerializeField] private AnimationCurve dampCurve;
    [SerializeField] private AnimationCurve uppercutDampCurve;
    [SerializeField] private float dampTime = .4f;
    
    private Coroutine _reduceGravCor;
    private float _cachedgrav;
    private CharacterMovement _movement;
    private Combatant _combatant;

    private void Awake() {
        _movement = GetComponent<CharacterMovement>();
        _combatant = GetComponent<Combatant>();
        _combatant.onKnockedBack.DynamicCalls += Do;
        // Gravity is cached once here, and every restore writes back this value.
        _cachedgrav = _movement.Gravity;
    }
    
    void Do(Vector2 kb) {
        if (_combatant.IsDead)
            return;
            
        if (kb.y >= 150f) {
            if (_reduceGravCor != null) {
                StopCoroutine(_reduceGravCor);
                _movement.Gravity = _cachedgrav;
                _reduceGravCor = null;
            }
            _reduceGravCor = StartCoroutine(LargeUppercut());
            return;
        }

        if(_movement.IsGrounded || !(kb.y >= 10)) 
            return;
        
        if (_reduceGravCor != null) {
            StopCoroutine(_reduceGravCor);
            _movement.Gravity = _cachedgrav;
            _reduceGravCor = null;
        }
        _reduceGravCor = StartCoroutine(SmallUp());
    }


    IEnumerator LargeUppercut() {
        yield return new WaitUntil(() => _movement.TotalForce.y < 50);
        
        // The curve is sampled over 0 to just under 1. For example, with dampTime .4 and t .2 it
        // is evaluated at 0.5.
        for (float t = 0; t < dampTime; t += Time.deltaTime) {
            _movement.Gravity = _cachedgrav * uppercutDampCurve.Evaluate(t / dampTime);
            yield return null;
        }

        _movement.Gravity = _cachedgrav;
    }
    
    IEnumerator SmallUp() {
        for (float t = 0; t < dampTime; t += Time.deltaTime) {
            _movement.Gravity = _cachedgrav * dampCurve.Evaluate(t / dampTime);
            yield return null;
        }
        _movement.Gravity = _cachedgrav;
    }
}
