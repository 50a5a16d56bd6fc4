/*
 * Defines a camera influence zone that registers with CameraFollowProxy while enabled and answers
 * two questions whenever it is polled: how strongly it pulls (GetWeight) and where it pulls toward
 * (GetMagnetizedPosition). The zone's anchor is the transform position shifted by offsetHorizontal
 * and offsetVertical. The enum type picks a circle, a vertical band, a one-sided lock band or a
 * horizontal tunnel. Band weights are eased with Mathf.SmoothDamp into the persistent _weight
 * field, so each GetWeight call advances that easing by one step. Lock types also call
 * ShouldEnactLock, which reads the live player position from LevelManager.
 */
using System;
using Zalvavia;
using JetBrains.Annotations;
using UnityEngine;

public class CameraAttractor : MonoBehaviour
{
    /// <summary>
    /// Selects the shape used by GetWeight, ShouldEnactLock, GetMagnetizedPosition and
    /// OnDrawGizmos. Circle measures 2D distance, the vertical bands and left/right locks measure
    /// horizontal distance, and LockBottom and HorizontalBandTunnel measure vertical distance.
    /// </summary>
    private enum EffectorType
    {
        Circle,
        VerticalBandMagnet,
        LockLeft,
        LockRight,
        LockBottom,
        HorizontalBandTunnel
    }
    
    /// <summary>
    /// Inner and outer radius bound the falloff ramp along the measured axis. Every shape except
    /// the tunnel is strongest inside innerRadius and fades out by outerRadius; the tunnel is the
    /// reverse.
    /// </summary>
    [SerializeField] private float innerRadius = 40f;
    [SerializeField] private float outerRadius = 120f;
    /// <summary>
    /// Half-extent across the band: the vertical half-height for the vertical and left/right lock
    /// bands, and the horizontal half-width for LockBottom and the tunnel.
    /// </summary>
    [SerializeField] private float edgeRadius = 200f;
    /// <summary>
    /// Read only by the tunnel, as the vertical half-height beyond which it has no effect.
    /// </summary>
    [SerializeField] private float edgeRadiusPerpendicular = 200f;
    /// <summary>
    /// The offsets shift the anchor used by the weight, the lock tests and the gizmos;
    /// GetMagnetizedPosition targets the unshifted transform position.
    /// </summary>
    [SerializeField] private float offsetVertical = 40f;
    [SerializeField] private float offsetHorizontal;
    
    /// <summary>
    /// How far past the anchor, on the locked side, the player can be while the lock still engages.
    /// </summary>
    private const float lockDistance = 300f;
    
    [SerializeField] private EffectorType type;

    /// <summary>
    /// When an axis flag is false, GetMagnetizedPosition keeps the proxy's own coordinate on that
    /// axis, so the zone pulls along the other axis only.
    /// </summary>
    [SerializeField] private bool setX = true;
    [SerializeField] private bool setY = true;
    /// <summary>
    /// Final multiplier on every nonzero weight GetWeight returns; FadeOut animates it down to
    /// zero.
    /// </summary>
    [SerializeField, Range(0f, 1f)] private float maxWeight = 1f;

    /// <summary>
    /// SmoothDamp time for band easing. Locking uses half of it, and lookahead uses half to ramp up
    /// and four times to ramp down.
    /// </summary>
    [SerializeField, Range(0f, 1f)] private float baseSmoothTime = 0.16f;
    /// <summary>
    /// Added to the transform position to form the target, but only for HorizontalBandTunnel.
    /// </summary>
    [SerializeField] private Vector2 offsetForTarget;
    /// <summary>
    /// A single SmoothDamp velocity shared by every easing of _weight, across all branches.
    /// </summary>
    private float _lockVelocity;
    /// <summary>
    /// Carries the eased weight between frames. The Circle branch overwrites it directly instead of
    /// easing it.
    /// </summary>
    private float _weight;
    
    [UsedImplicitly]
    public void FadeOut()
    {
        // The Tween helper writes each value into maxWeight, so the fade is permanent. After it
        // completes, GetWeight returns 0 until something else raises maxWeight.
        Tween.From(maxWeight).To(0f).ForTime(2f).ForValue(x => maxWeight = x).Begin();
    }

    private float _timeSinceAwake;
    private bool _thresholdTimePassed;
    
    void Start()
    {
        // If the player already stands in the lock region when the scene starts, the weight is
        // snapped to 1 and all easing state is zeroed, so the camera starts locked instead of
        // easing in.
        if (ShouldEnactLock)
        {
            _weight             = 1f;
            _lookaheadFactor    = 0f;
            _lookaheadVelocity  = 0f;
            _lockVelocity       = 0f;
        }
    }

    void OnEnable()
    {
        // Registration is tied to the enabled state, so a disabled attractor is no longer polled
        // through the proxy.
        CameraFollowProxy.Register(this);
    }

    void OnDisable()
    {
        CameraFollowProxy.Unregister(this);
    }

    /// <summary>
    /// True only for the three lock types, when the live player position lies on the locked side of
    /// the anchor within lockDistance and inside the band's edgeRadius on the other axis. It
    /// ignores the position passed to GetWeight.
    /// </summary>
    private bool ShouldEnactLock
    {
        get
        {
            var playerPos = LevelManager.Player.Position;
            var offsetPos = transform.position.PlusX(offsetHorizontal).PlusY(offsetVertical);

            bool VerticallyInside()
            {
                return playerPos.y < offsetPos.y + edgeRadius && playerPos.y > offsetPos.y - edgeRadius;
            }

            bool HorizontallyInside()
            {
                return playerPos.x < offsetPos.x + edgeRadius && playerPos.x > offsetPos.x - edgeRadius;
            }
            
            // Example with offsetHorizontal 0 and the anchor at x=0: a LockRight engages for
            // player x between 0 and 300, both ends excluded, while |y - anchor y| is less than
            // edgeRadius.
            if (type == EffectorType.LockRight 
                && playerPos.x > offsetPos.x 
                && playerPos.x < offsetPos.x + lockDistance 
                && VerticallyInside())
            {
                return true;
            }
            
            if (type == EffectorType.LockLeft 
                && playerPos.x < offsetPos.x 
                && playerPos.x > offsetPos.x - lockDistance 
                && VerticallyInside())
            {
                return true;
            }

            // LockBottom engages below the anchor, within lockDistance, and within edgeRadius
            // horizontally.
            if (type == EffectorType.LockBottom
                && playerPos.y < offsetPos.y
                && playerPos.y > offsetPos.y - lockDistance
                && HorizontallyInside())
            {
                return true;
            }

            return false;
        }
    }

    
    /// <summary>
    /// Returns the weight at a given player (or splitscreen‐center) position.
    /// </summary>
    public float GetWeight(Vector3 playerPos)
    {
        // The same anchor as ShouldEnactLock, but the inside tests here use the playerPos
        // argument, which may be a split-screen center.
        var offsetPos = transform.position.PlusX(offsetHorizontal)
            .PlusY(offsetVertical);

        bool VerticallyInside()
        {
            return playerPos.y < offsetPos.y + edgeRadius && playerPos.y > offsetPos.y - edgeRadius;
        }
        
        bool HorizontallyInside()
        {
            return playerPos.x < offsetPos.x + edgeRadius && playerPos.x > offsetPos.x - edgeRadius;
        }

        // Eases _weight one step toward the falloff value for the current type. It reuses
        // _lockVelocity, so switching between easing targets keeps the velocity already built up.
        void EvaluateWeightOnBand()
        {
            switch (type)
            {
                case EffectorType.LockBottom:
                {
                    // Vertical distance because LockBottom's band runs horizontally; the weight is
                    // 1 up to innerRadius and falls to 0 at outerRadius.
                    var dist = Mathf.Abs(playerPos.y - offsetPos.y);
                    
                    _weight = Mathf.SmoothDamp(
                        _weight,
                        1f - Mathf.InverseLerp(innerRadius, outerRadius, dist),
                        ref _lockVelocity,
                        baseSmoothTime
                    );
                
                    break;
                }
                
                // Not inverted: the target grows with vertical distance from the anchor. Example:
                // inner 40, outer 120 and a distance of 80 give a target of 0.5.
                case EffectorType.HorizontalBandTunnel:
                {
                    var dist = Mathf.Abs(playerPos.y - offsetPos.y);
                    
                    _weight = Mathf.SmoothDamp(
                        _weight,
                        Mathf.InverseLerp(innerRadius, outerRadius, dist),
                        ref _lockVelocity,
                        baseSmoothTime
                    );
                
                    break;
                }
                
                // VerticalBandMagnet, LockLeft and LockRight use horizontal distance. Example:
                // inner 40, outer 120 and |dx| 100 give 1 - 0.75 = 0.25.
                default:
                {
                    var dist = Mathf.Abs(playerPos.x - offsetPos.x);
                    
                    _weight = Mathf.SmoothDamp(
                        _weight,
                        1f - Mathf.InverseLerp(innerRadius, outerRadius, dist),
                        ref _lockVelocity,
                        baseSmoothTime
                    );
                
                    break;
                }
            }
        }
        
        switch (type)
        {
            case EffectorType.Circle:
                // Compared in squared units to avoid a square root, so the falloff is linear in
                // squared distance, not in distance.
                var dist = Vector2.SqrMagnitude(playerPos - offsetPos);
                
                // Outside both radii → no influence
                if (dist >= outerRadius * outerRadius)
                {
                    return 0f;
                }

                // Inside inner radius → full influence
                if (dist <= innerRadius * innerRadius)
                {
                    return maxWeight;
                }
                
                // Example: inner 40, outer 120 and a distance of 80 give 6400 against the range
                // 1600..14400. InverseLerp is 0.375, so _weight is 0.625 and the method returns
                // 0.625 * maxWeight.
                _weight = 1f - Mathf.InverseLerp(innerRadius * innerRadius, outerRadius * outerRadius, dist);
                
                break;
            case EffectorType.VerticalBandMagnet:

                // Outside the vertical band the weight is 0 at once, and _weight keeps its last
                // value for the next entry.
                if (!VerticallyInside())
                {
                    return 0f;
                }
                
                EvaluateWeightOnBand();
                break;
            
            case EffectorType.LockLeft:
            case EffectorType.LockRight:
                
                if (!VerticallyInside())
                {
                    return 0f;
                }

                // Before the lock engages, the weight follows the distance falloff. Once engaged,
                // it is eased to full weight at twice the normal speed.
                if (!ShouldEnactLock)
                {
                    EvaluateWeightOnBand();
                }
                else
                {
                    _weight = Mathf.SmoothDamp(
                        _weight,
                        1f,
                        ref _lockVelocity,
                        baseSmoothTime/2f
                    );
                }
                
                break;
            
            case EffectorType.LockBottom:
                
                if (!HorizontallyInside())
                {
                    return 0f;
                }

                if (!ShouldEnactLock)
                {
                    EvaluateWeightOnBand();
                }
                else
                {
                    _weight = Mathf.SmoothDamp(
                        _weight,
                        1f,
                        ref _lockVelocity,
                        baseSmoothTime/2f
                    );
                }
                
                break;
            case EffectorType.HorizontalBandTunnel:
                
                // The tunnel is gated in order: outside the horizontal extent gives 0, then beyond
                // edgeRadiusPerpendicular gives 0, then from outerRadius out gives full weight,
                // then within innerRadius gives 0. Only the ramp between inner and outer is eased.
                if (playerPos.x > offsetPos.x + edgeRadius ||
                    playerPos.x < offsetPos.x - edgeRadius)
                {
                    return 0f;
                }
                

                var distY = Mathf.Abs(playerPos.y - offsetPos.y);
                
                if (distY >= edgeRadiusPerpendicular)
                {
                    return 0f;
                }
                

                // This check comes before the inner one, so if outerRadius is not above
                // innerRadius, every distance below edgeRadiusPerpendicular and at or past
                // outerRadius returns maxWeight.
                if (distY >= outerRadius)
                {
                    return maxWeight;
                }
                
                if (distY <= innerRadius)
                {
                    return 0f;
                }

                EvaluateWeightOnBand();
                break;
            
            default:
                throw new ArgumentOutOfRangeException();
        }
            
        // Reached only by branches that updated _weight; early returns leave it unchanged.
        return _weight * maxWeight;
    }

    /// <summary>
    /// Lets the caller tell that this attractor is the tunnel type; the method itself only compares
    /// the type.
    /// </summary>
    public bool IsYOnly() => type == EffectorType.HorizontalBandTunnel;

    private float _lookaheadVelocity;   // for SmoothDamp
    private float _lookaheadFactor;     // current lookahead fraction [0..1]

    public Vector2 GetMagnetizedPosition(Vector2 proxyPos)
    {
        // Starts at full pull toward the unshifted transform position. Only the lock lookahead
        // below lowers combinedWeight.
        var targetPos = (Vector2)transform.position;
        var combinedWeight = 1f;

        // Compute a “lookahead” ramp only if this is a lock band and the lock is not yet enacted:
        if ((type == EffectorType.LockLeft || type == EffectorType.LockRight) && !ShouldEnactLock)
        {
            // Lookahead runs only while a left/right lock is not engaged. For LockLeft it ramps up
            // when FacingDirection is zero or positive; for LockRight, when it is negative.
            int facingDirection = LevelManager.Player.FacingDirection;

            if ((type == EffectorType.LockLeft && facingDirection >= 0)
                || (type == EffectorType.LockRight && facingDirection < 0))
            {
                // Ramps up fast (half the base smooth time) and decays slowly (four times it) in
                // the branch below, so a brief turn quickly releases the pull and the pull returns
                // gradually.
                _lookaheadFactor = Mathf.SmoothDamp(
                    current: _lookaheadFactor,
                    target: 1f,
                    currentVelocity: ref _lookaheadVelocity,
                    smoothTime: baseSmoothTime * 0.5f
                );
            }
            else
            {
                _lookaheadFactor = Mathf.SmoothDamp(
                    current: _lookaheadFactor,
                    target: 0f,
                    currentVelocity: ref _lookaheadVelocity,
                    smoothTime: baseSmoothTime * 4f
                );
            }

            // Example: a lookahead factor of 0.25 leaves combinedWeight at 0.75, so the result
            // lies three quarters of the way from proxyPos to the target.
            combinedWeight -= _lookaheadFactor;
        }
        
        if (type == EffectorType.HorizontalBandTunnel)
        {
            // The tunnel's target is the transform position plus offsetForTarget, independent of
            // the anchor offsets.
            targetPos = (Vector2)transform.position + offsetForTarget;
        }
        
        // 5) Optionally clamp axes
        if (!setX)
        {
            // Copying the proxy's coordinate makes the lerp a no-op on that axis.
            targetPos.x = proxyPos.x;
        }
        if (!setY)
        {
            targetPos.y = proxyPos.y;
        }

        // 6) Apply to the desired position
        return Vector2.Lerp(proxyPos, targetPos, combinedWeight);
    }
    
    /// <summary>
    /// Draws editor outlines of the active type's zones from the same anchor GetWeight uses;
    /// nothing here changes runtime state.
    /// </summary>
    void OnDrawGizmos()
    {
        var rawPos = transform.position.PlusX(offsetHorizontal)
                                       .PlusY(offsetVertical);

        Gizmos.color = Color.white.WithA(0.25f);

        // The inner circle is skipped when innerRadius is 0 or below, since Circle then has no
        // full-weight core.
        if (type == EffectorType.Circle)
        {
            if (innerRadius > 0f)
                Gizmos.DrawWireSphere(rawPos, innerRadius);
            
            Gizmos.DrawWireSphere(rawPos, outerRadius);
        }
        else if (type == EffectorType.VerticalBandMagnet)
        {
            // The outer lines sit at ±outerRadius and span ±edgeRadius vertically; the inner lines
            // at ±innerRadius mark where the weight starts to drop.
            Gizmos.color = Color.green;
            
            var lockPos = rawPos.PlusX(outerRadius);
            var leftLockPos = rawPos.PlusX(-outerRadius);

            Gizmos.color = Color.green.WithA(0.5f);
            
            Gizmos.DrawLine(rawPos.PlusY(edgeRadius), leftLockPos.PlusY(edgeRadius));
            Gizmos.DrawLine(rawPos.PlusY(edgeRadius), lockPos.PlusY(edgeRadius));
            
            Gizmos.DrawLine(rawPos.PlusY(-edgeRadius), lockPos.PlusY(-edgeRadius));
            Gizmos.DrawLine(rawPos.PlusY(-edgeRadius), leftLockPos.PlusY(-edgeRadius));

            Gizmos.DrawLine(rawPos.PlusY(-edgeRadius).PlusX(innerRadius), 
                rawPos.PlusY(edgeRadius).PlusX(innerRadius));
            
            Gizmos.DrawLine(rawPos.PlusY(-edgeRadius).PlusX(-innerRadius), 
                rawPos.PlusY(edgeRadius).PlusX(-innerRadius));

            Gizmos.DrawLine(leftLockPos.PlusY(edgeRadius), leftLockPos.PlusY(-edgeRadius));
            Gizmos.DrawLine(lockPos.PlusY(edgeRadius), lockPos.PlusY(-edgeRadius));
        }
        else if (type == EffectorType.HorizontalBandTunnel)
        {
            // Three nested rectangles, all edgeRadius wide: blue at the edgeRadiusPerpendicular
            // cutoff, cyan at outerRadius, green at innerRadius.
            var bottomRight = rawPos.PlusY(edgeRadiusPerpendicular).PlusX(edgeRadius);
            var bottomLeft = rawPos.PlusY(edgeRadiusPerpendicular).PlusX(-edgeRadius);
            
            var topLeft = rawPos.PlusY(-edgeRadiusPerpendicular).PlusX(-edgeRadius);
            var topRight = rawPos.PlusY(-edgeRadiusPerpendicular).PlusX(edgeRadius);

            Gizmos.color = Color.blue;
            Gizmos.DrawLine(bottomRight, bottomLeft);
            Gizmos.DrawLine(bottomLeft, topLeft);
            Gizmos.DrawLine(topLeft, topRight);
            Gizmos.DrawLine(topRight, bottomRight);
            
            var topLowerLeft = rawPos.PlusY(outerRadius).PlusX(-edgeRadius);
            var topLowerRight = rawPos.PlusY(outerRadius).PlusX(edgeRadius);
            
            var bottomUpperRight = rawPos.PlusY(-outerRadius).PlusX(edgeRadius);
            var bottomUpperLeft = rawPos.PlusY(-outerRadius).PlusX(-edgeRadius);
            
            Gizmos.color = Color.cyan;
            Gizmos.DrawLine(topLowerLeft, topLowerRight);
            Gizmos.DrawLine(topLowerRight, bottomUpperRight);
            Gizmos.DrawLine(bottomUpperRight, bottomUpperLeft);
            Gizmos.DrawLine(bottomUpperLeft, topLowerLeft);

            Gizmos.color = Color.green;
            var topInnerLeft = rawPos.PlusY(innerRadius).PlusX(-edgeRadius);
            var topInnerRight = rawPos.PlusY(innerRadius).PlusX(edgeRadius);
            
            var bottomInnerRight = rawPos.PlusY(-innerRadius).PlusX(edgeRadius);
            var bottomInnerLeft = rawPos.PlusY(-innerRadius).PlusX(-edgeRadius);
            
            Gizmos.DrawLine(topInnerLeft, topInnerRight);
            Gizmos.DrawLine(topInnerRight, bottomInnerRight);
            Gizmos.DrawLine(bottomInnerRight, bottomInnerLeft);
            Gizmos.DrawLine(bottomInnerLeft, topInnerLeft);

            Gizmos.color = Color.green.WithA(0.5f);
        }
        else if (type == EffectorType.LockLeft || type == EffectorType.LockRight)
        {
            Gizmos.color = Color.green;
            
            // The box from the anchor to lockDistance on the locked side shows where
            // ShouldEnactLock can engage. The line at innerRadius is on the opposite side.
            var endPos = rawPos.PlusX(type == EffectorType.LockRight ? 
                lockDistance : -lockDistance);
                
            if (innerRadius > 0)
            {
                Gizmos.DrawLine(rawPos.PlusX(type == EffectorType.LockLeft ? innerRadius : -innerRadius)
                    .PlusY(edgeRadius),
                    rawPos.PlusX(type == EffectorType.LockLeft ? innerRadius : -innerRadius)
                        .PlusY(-edgeRadius));
            }
            
            Gizmos.DrawLine(rawPos.PlusY(edgeRadius), rawPos.PlusY(-edgeRadius));
            Gizmos.DrawLine(rawPos.PlusY(edgeRadius), endPos.PlusY(edgeRadius));
            Gizmos.DrawLine(rawPos.PlusY(-edgeRadius), endPos.PlusY(-edgeRadius));
            Gizmos.DrawLine(endPos.PlusY(-edgeRadius), endPos.PlusY(edgeRadius));

            // The falloff reaches outerRadius on the side opposite the lock, which this
            // half-transparent box shows.
            var lockPos = rawPos.PlusX(type == EffectorType.LockRight ? -outerRadius : outerRadius);

            Gizmos.color = Color.green.WithA(0.5f);
            
            Gizmos.DrawLine(rawPos.PlusY(edgeRadius), lockPos.PlusY(edgeRadius));
            Gizmos.DrawLine(rawPos.PlusY(-edgeRadius), lockPos.PlusY(-edgeRadius));
            Gizmos.DrawLine(lockPos.PlusY(edgeRadius), lockPos.PlusY(-edgeRadius));

            
            var position = transform.position;
            
            // The red marker's offset is measured from the raw transform position, not the shifted
            // anchor.
            position.x += type == EffectorType.LockRight ? 210f : -210f;
            
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(position.PlusY(-25f), 5f);
            Gizmos.DrawLine(position.PlusY(-25f), position.PlusY(25f));
            Gizmos.DrawWireSphere(position.PlusY(25f), 5f);
        }
        else if (type == EffectorType.LockBottom)
        {
            Gizmos.color = Color.green;
            
            // The box extends lockDistance below the anchor, matching the LockBottom test in
            // ShouldEnactLock.
            var endPos = rawPos.PlusY(-lockDistance);
                
            Gizmos.DrawLine(rawPos.PlusX(-edgeRadius).PlusY(innerRadius),
                    rawPos.PlusX(edgeRadius).PlusY(innerRadius));
            Gizmos.DrawLine(rawPos.PlusX(-edgeRadius), rawPos.PlusX(edgeRadius));
            Gizmos.DrawLine(rawPos.PlusX(-edgeRadius), endPos.PlusX(-edgeRadius));
            Gizmos.DrawLine(rawPos.PlusX(edgeRadius), endPos.PlusX(edgeRadius));
            Gizmos.DrawLine(endPos.PlusX(-edgeRadius), endPos.PlusX(edgeRadius));

            // The falloff box is drawn upward to outerRadius, on the side opposite the downward
            // lock region.
            var lockPos = rawPos.PlusY(outerRadius);

            Gizmos.color = Color.green.WithA(0.5f);
            
            Gizmos.DrawLine(rawPos.PlusX(-edgeRadius), lockPos.PlusX(-edgeRadius));
            Gizmos.DrawLine(rawPos.PlusX(edgeRadius), lockPos.PlusX(edgeRadius));
            Gizmos.DrawLine(lockPos.PlusX(-edgeRadius), lockPos.PlusX(edgeRadius));

            
            var position = transform.position;
            
            // The red marker sits a fixed distance below the raw transform position.
            position.y -= 130f;
            
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(position.PlusX(-25f), 5f);
            Gizmos.DrawLine(position.PlusX(-25f), position.PlusX(25f));
            Gizmos.DrawWireSphere(position.PlusX(25f), 5f);
        }
    }
}
