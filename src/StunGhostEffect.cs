/*
 * On each stun of a combatant found two or three levels up, spawns a copy of its current sprite
 * behind it, offset along the hit direction. It tweens the copy outward while fading it out. The
 * last copy is destroyed when the combatant dies.
 */
using Zalvavia;
using UnityEngine;

using static Zalvavia.TweenUtility;
using static Zalvavia.Tween;

public class StunGhostEffect : MonoBehaviour
{
    [SerializeField] private SpriteRenderer ghostPrefab;
    [SerializeField] private float speed = 26f;

    private Combat.Combatant _combatant;
    private SpriteRenderer _lastInstance;

    private void Start()
    {
        if (!_combatant)
            _combatant = transform.parent.parent.GetComponent<Combat.Combatant>();
        if (!_combatant)
            _combatant = transform.parent.parent.parent.GetComponent<Combat.Combatant>();
        _combatant.onStun.DynamicCalls += OnStun;
        _combatant.onDeath.DynamicCalls += OnDeath;
    }

    private void OnStun()
    {
        var h = _combatant.LastHitReceived;
        // Uses the hit's x direction; with no recorded hit it uses the side opposite the
        // combatant's facing.
        var multiplier = h == null ? -_combatant.Flippable.FacingDirection : h.XDirection;
        _lastInstance = Instantiate(ghostPrefab, _combatant.Position.PlusX(multiplier * 4), Quaternion.identity);
        _lastInstance.sprite = _combatant.Renderer.sprite;
        _lastInstance.flipX = _combatant.Renderer.flipX;
        _lastInstance.flipY = _combatant.Renderer.flipY;
        // One below the combatant's sorting order, so the ghost draws behind it.
        _lastInstance.sortingOrder = _combatant.Renderer.sortingOrder - 1;

        var t = _lastInstance.transform;
        var p = t.localPosition;
        // Stronger knockback sends the ghost farther and shortens its fade: a knockback x of 40
        // gives speed 36, so it moves 36 units over 1 s and fades in 1.1 − 0.072 = 1.028 s.
        var currHitKnockback = h == null ? 10f : h.knockback.x / 4f;
        var actualSpeed = speed + currHitKnockback;
        var newPos = p.PlusX(actualSpeed * multiplier);
        _lastInstance.TweenAlpha(Tween<float>.From(1f).To(0f).ForTime(1.1f - (actualSpeed * 0.002f)).WithType(TweenType.EaseOut));
        t.TweenPosition(Tween<Vector2>.From(p).To(newPos).ForTime(1f).WithType(TweenType.EaseOut));
    }

    private void OnDeath(Combat.Hit h)
    {
        if (_lastInstance) Destroy(_lastInstance);
    }
}
