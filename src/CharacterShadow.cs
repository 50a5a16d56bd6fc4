/*
 * Keeps a sprite shadow under a character each LateUpdate. Two downward rays, one on each side of
 * raycastOrigin, find the ground, and the shadow snaps to the higher hit. Its alpha fades with
 * distance to the ground. The final alpha is the product of that distance term, a half-second
 * fade-in after Awake and a multiplier tweened by SetVisible.
 */
using Zalvavia;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Simple but ugly and inefficient character shadow
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class CharacterShadow : MonoBehaviour
{
    [SerializeField, Tooltip("A hack to allow shadow size change in animation")] private Sprite queuedSprite;
    [SerializeField] private LayerMask ground;
    [SerializeField, Range(0, 100)] private float minDistance;
    [SerializeField, Range(0, 200)] private float maxDistance = 100;
    [SerializeField, Range(0, 1)] private float maxAlpha = 0.5f;
    [SerializeField] private Transform raycastOrigin;
    [SerializeField] private bool dontChangeYPos;
    [SerializeField] private float yOffsetFromGround;
    
    private const int rayOffset = 5;
    private float yOffsetFromModel;
    private SpriteRenderer shadow;
    private float _timeSinceAwake;
    private bool _visible;
    private Tween<float> _alphaTween;

    private void OnValidate()
    {
        // In the editor, an unset ray origin falls back to the parent transform.
        if (!raycastOrigin) raycastOrigin = transform.parent;
    }

    private void Awake()
    {
        _timeSinceAwake = 0;
        _visible = true;
        if (!shadow) shadow = GetComponent<SpriteRenderer>();
        // The starting local height is kept as an offset added above the ground point each frame.
        yOffsetFromModel = transform.localPosition.y;
    }
    
    [System.Obsolete]
    public void Toggle()
    {
        shadow.enabled = !shadow.enabled;
    }

    public void SetVisible(bool visible)
    {
        // Repeated calls with the same value do nothing, so a running fade is not restarted.
        if (_visible == visible) return;
        
        _visible = visible;
        if (_alphaTween) _alphaTween.Stop();
        // Stops any earlier tween first. Then fades from fully hidden to shown, or back, over 0.1
        // s, always starting from the endpoint rather than from the current value.
        _alphaTween = Tween.From(visible ? 0 : 1).To(visible ? 1 : 0).ForTime(0.1f).ForValue(x => _tweenAlphaMultiplier = x).Begin();
    }
    
    private void LateUpdate()
    {
        // A sprite put into queuedSprite, for example by an animation, is applied once and then
        // cleared.
        if (queuedSprite)
        {
            shadow.sprite = queuedSprite;
            queuedSprite = null;
        }

        var timedMultiplier = 1f;
        if (_timeSinceAwake < _timeToAppear)
        {
            _timeSinceAwake += Time.deltaTime;
            timedMultiplier = Mathf.Lerp(0, 1, _timeSinceAwake / _timeToAppear);
        }
        
        // Rays start rayOffset above the origin and 4 units to each side, so the reported
        // distances include that offset.
        var leftHit = Physics2D.Raycast((Vector2) raycastOrigin.position.PlusY(rayOffset).PlusX(-4), downCached, maxDistance, ground);
        var rightHit = Physics2D.Raycast((Vector2) raycastOrigin.position.PlusY(rayOffset).PlusX(4), downCached, maxDistance, ground);

        if (leftHit || rightHit)
        {
            float point;

            if (!leftHit) point = rightHit.point.y;
            else if (!rightHit) point = leftHit.point.y;
            else point = Mathf.Max(leftHit.point.y, rightHit.point.y);
            
            float dist;

            if (!leftHit) dist = rightHit.distance;
            else if (!rightHit) dist = leftHit.distance;
            else dist = Mathf.Min(leftHit.distance, rightHit.distance);
            
            transform.position = transform.position.WithY(Mathf.Round(point) + yOffsetFromModel + yOffsetFromGround);
            // A distance at or below minDistance gives 1, and one at or beyond maxDistance gives
            // 0. Squaring makes the shadow fade faster: with min 0, max 100 and a distance of 50,
            // the ratio is 0.5 and its square 0.25, which times maxAlpha 0.5 gives 0.125.
            var ratio = Mathf.InverseLerp(maxDistance, minDistance, dist);
            shadow.color = shadow.color.WithA(maxAlpha * ratio * ratio * timedMultiplier * _tweenAlphaMultiplier);
        }
        else
        {
            // With no ground in reach, the shadow becomes invisible but keeps its last position.
            shadow.color = shadow.color.WithA(0);
        }
    }
    
    private readonly Vector2 downCached = Vector2.down;

    private float _timeToAppear = 0.5f;
    private float _tweenAlphaMultiplier = 1f;
}
