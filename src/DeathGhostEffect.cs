/*
 * When the owning combatant dies, spawns a copy of its current sprite that slides away
 * horizontally while fading out. Start finds the Combatant on the grandparent or the
 * great-grandparent and subscribes OnDeath to its death event. OnDeath copies the renderer's look
 * and picks the direction from the last hit received, or opposite to the combatant's facing. It
 * then tweens the ghost's position and alpha.
 */
using Zalvavia;
using NUnit.Framework;
using UnityEngine;

public class DeathGhostEffect : MonoBehaviour
{
    [SerializeField] private SpriteRenderer ghostPrefab;
    [SerializeField] private float speed = 26f;
    
    private Combat.Combatant _combatant;
    
    private void Start()
    {
        if (!_combatant)
        {
            // The grandparent is tried first, then the great-grandparent; each of these parent
            // levels must exist.
            _combatant = transform.parent.parent.GetComponent<Combat.Combatant>();
        }

        if (!_combatant)
        {
            _combatant = transform.parent.parent.parent.GetComponent<Combat.Combatant>();
        }
        
        Assert.IsNotNull(_combatant);
        
        _combatant.onDeath.DynamicCalls += OnDeath;
    }

    private void OnDeath(Combat.Hit h)
    {
        // With no recorded hit, the ghost moves away from where the combatant faces; otherwise it
        // follows the hit's horizontal direction.
        var xDir = _combatant.LastHitReceived == null ? -_combatant.Flippable.FacingDirection : _combatant.LastHitReceived.XDirection;
        var ghost = Instantiate(
            ghostPrefab,
            _combatant.Position.PlusX(xDir*4),
            Quaternion.identity);
        
        ghost.sprite = _combatant.Renderer.sprite;
        ghost.flipX = _combatant.Renderer.flipX;
        ghost.flipY = _combatant.Renderer.flipY;
        ghost.sortingOrder = _combatant.Renderer.sortingOrder;

        var t = ghost.transform;
        var pos = (Vector2)t.localPosition;
        // For example, knockback.x of 80 adds 10, giving a speed of 36. The ghost then travels 36
        // units and fades over 1 - 36 * 0.002 = 0.928 s.
        var adittionalSpeed = _combatant.LastHitReceived == null ? 10f : _combatant.LastHitReceived.knockback.x / 8f;
        var speed = this.speed + adittionalSpeed;
        var targetPos = pos.PlusX(speed * xDir);
        
        t.TweenPosition(Tween<Vector2>.From(pos).To(targetPos).ForTime(1f).WithType(TweenType.EaseOut));
        ghost.TweenAlpha(
            Tween.From(1f).To(0f).ForTime(1f - speed * 0.002f).WithType(TweenType.EaseOut)
        );
    }
}
