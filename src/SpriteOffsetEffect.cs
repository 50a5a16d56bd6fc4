/*
 * Moves a combatant's sprite by writing an offset into its material's _WorldOffset shader
 * property, combining a short kick on each hit with a continuous jitter while stunned. Awake can
 * subscribe to the combatant's hit, stun and unstun events, and OnPlay and OnStop reuse the stun
 * handlers. A tween drives _offsetFromHit, while a coroutine tweens _offsetFromShakeSmooth between
 * random points. Update adds the two and pushes the total to the material and the outline only
 * when it has changed.
 */
using System.Collections;
using Zalvavia;
using NUnit.Framework;
using UnityEngine;

public class SpriteOffsetEffect : EffectBase
{
    [SerializeField] private float strength = 1;
    [SerializeField] private bool autoPlayOnHitAndStun = true;
    [SerializeField] private new SpriteRenderer renderer;
    [SerializeField] private Combat.Combatant combatant;
    [SerializeField] private Transform outlineObj;
    private static readonly int offsetPropID = Shader.PropertyToID("_WorldOffset");
    private Material _mat;
    private Tween<float> activeTweenX;
    private Tween<Vector2> _shakeTween;
    private Vector2 _offsetFromShakePrevious;
    private Vector2 _offsetFromShake;
    private Vector2 _offsetFromShakeSmooth;
    private Vector2 _offsetFromHit;
    private Vector2 _lastOffset;
    private const float delayBetweenShakes = 0.044f;

    protected override void OnPlay()
    {
        OnStun();
    }

    protected override void OnStop()
    {
        OnUnStun();
    }
    
    private void Awake()
    {
        Assert.IsFalse(renderer.gameObject.IsAPrefab());
        // Reading renderer.material gives this renderer its own material instance, so the offset
        // does not move other sprites that share the material.
        _mat = renderer.material;
        Assert.IsNotNull(combatant);
        if (autoPlayOnHitAndStun)
        {
            combatant.onHitReceived.DynamicCalls += OnHit;
            combatant.onStun.DynamicCalls += OnStun;
            combatant.onUnstun.DynamicCalls += OnUnStun;
        }
    }

    private void OnHit(Combat.Hit h)
    {
        var yFactor = Random.Range(-0.4f, 0.4f);
        var xDir = h.XDirection;
        // A new hit stops the previous kick, so two tweens never write _offsetFromHit at once.
        if (activeTweenX)
        {
            activeTweenX.Stop();
        }
        
        // The kick starts at 7 times strength along the hit's x direction and eases to zero over
        // 0.13 s; with strength 1 and yFactor 0.2 it starts at (7·xDir, 1.4).
        activeTweenX = Tween.From(7f * strength).To(0).ForTime(0.13f).ForValue(distance =>
        {
            _offsetFromHit = new Vector2(distance * xDir, distance * yFactor);
        }).WithType(TweenType.EaseOut).Begin();
    }

    private Vector2 TotalOffset => _offsetFromShakeSmooth + _offsetFromHit;

    private void OnStun()
    {
        _shouldShake = true;
        // A repeated stun only sets the flag again; a running coroutine is not started a second
        // time.
        if (_shakeCor == null)
        {
            _shakeCor = StartCoroutine(ShakeCoroutine());
        }
    }

    private void OnUnStun()
    {
        _shouldShake = false;
        if (_shakeCor != null)
        {
            // Stopping the coroutine here skips its reset lines, so the shake offset is cleared
            // here instead.
            StopCoroutine(_shakeCor);
            _shakeCor = null;
            if (_shakeTween)
            {
                _shakeTween.Stop();
            }
            _offsetFromShakeSmooth = Vector2.zero;
            _offsetFromShake = Vector2.zero;
        }
    }

    private Coroutine _shakeCor;
    private bool _shouldShake;

    private IEnumerator ShakeCoroutine()
    {
        while (_shouldShake)
        {
            var shakeSpread = 0.54f;
            var limitAvoidingThreshold = shakeSpread / 2;
            _offsetFromShakePrevious = _offsetFromShake;
            _offsetFromShake = new Vector2(GenerateShakeOffset(shakeSpread), GenerateShakeOffset(shakeSpread));
            // Rerolls until the new point differs from the previous one by at least 0.27 on both
            // axes; for example, a previous x of 0.1 rejects any new x between -0.17 and 0.37.
            while ((_offsetFromShakePrevious.x > _offsetFromShake.x - limitAvoidingThreshold &&
                    _offsetFromShakePrevious.x < _offsetFromShake.x + limitAvoidingThreshold) ||
                   (_offsetFromShakePrevious.y > _offsetFromShake.y - limitAvoidingThreshold &&
                    _offsetFromShakePrevious.y < _offsetFromShake.y + limitAvoidingThreshold))
            {
                _offsetFromShake = new Vector2(GenerateShakeOffset(shakeSpread), GenerateShakeOffset(shakeSpread));
            }

            // Each step eases to the new point over exactly the wait time, so the smooth offset
            // glides from one point to the next without pausing.
            _shakeTween = Tween<Vector2>.From(_offsetFromShakePrevious).To(_offsetFromShake).ForTime(delayBetweenShakes)
                .WithType(TweenType.EaseInOut)
                .ForValue(x => _offsetFromShakeSmooth = x)
                .Begin();
            yield return new WaitForSeconds(delayBetweenShakes);
        }

        _offsetFromShakeSmooth = Vector2.zero;
        _offsetFromShake = Vector2.zero;
    }

    private void Update()
    {
        // Comparing against the last pushed value avoids a material write on frames where nothing
        // moved.
        if (_lastOffset != TotalOffset)
        {
            SetOffset(TotalOffset);
            _lastOffset = TotalOffset;
        }
    }

    private float GenerateShakeOffset(float radius)
    {
        return Random.Range(-radius, radius);
    }

    private void SetOffset(Vector2 offset)
    {
        _mat.SetVector(offsetPropID, new Vector4(offset.x, offset.y, 0, 0));
        if (outlineObj)
            outlineObj.localPosition = TotalOffset;
    }
}
