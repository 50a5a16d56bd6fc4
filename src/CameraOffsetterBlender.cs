/*
 * Blends the offsets of registered CameraOffsetters each LateUpdate and writes the smoothed result
 * into CameraFollowProxy.FinalOffset on the same GameObject. baseOffset always takes part with
 * weight 1, and each offsetter's weight comes from EvaluateWeight at the player centre. While the
 * player falls and the offset lags below its target, the fall distance is added to the offset
 * directly instead of waiting for the smoothing. The static list is emptied on Awake and on player
 * death, after which registration is ignored.
 */
using System.Collections.Generic;
using UltEvents;
using UnityEngine;

public class CameraOffsetterBlender : Singleton<CameraOffsetterBlender>
{
    [SerializeField] private Vector2 baseOffset = Vector2.zero;
    [SerializeField] private float smoothTime = 0.25f;
    [SerializeField] private float fallCancelFactor = 1f;

    private CameraFollowProxy _proxy;
    private Vector2 _currentOffset;
    private Vector2 _offsetVelocity;
    private bool _ignoreAllEffectors;

    private static readonly List<CameraOffsetter> Offsetters = new();

    private void Awake()
    {
        // The list is static and outlives the instance, so entries from an earlier scene are
        // dropped here.
        Offsetters.Clear();
        _proxy = GetComponent<CameraFollowProxy>();
        EventCenter.AddListener<PlayerDiedEvent>(OnPlayerDied);
    }

    private void OnPlayerDied(PlayerDiedEvent e)
    {
        Offsetters.Clear();
        _ignoreAllEffectors = true;
    }

    private float _prevPlayerY;
    private bool _hasPrev;
    private const bool onlyWhenRestoring = true;

    private void LateUpdate()
    {
        Vector2 playerPos = LevelManager.Player.Center.position;

        // init previous Y on first frame
        if (!_hasPrev)
        {
            _prevPlayerY = playerPos.y;
            _hasPrev = true;
        }

        Vector2 blendedOffset = baseOffset;
        float totalWeight = 1f;

        foreach (var offsetter in Offsetters)
        {
            float weight = offsetter.EvaluateWeight(playerPos);
            if (weight <= 0)
                continue;

            blendedOffset += offsetter.DesiredOffset * weight;
            totalWeight += weight;
        }

        // The base weight of 1 means a lone offsetter at full weight reaches only half its offset:
        // base 0 plus (0,20) gives 20/2=10.
        Vector2 finalOffset = blendedOffset / totalWeight;

        // Player Y delta this frame (positive = rising)
        float yDelta = playerPos.y - _prevPlayerY;
        _prevPlayerY = playerPos.y;

        bool cancelled = false;

        // Example: the player drops 0.5 this frame, the target is 3 above the current offset and
        // the factor is 1, so the offset y rises by 0.5 and its velocity is zeroed.
        if (yDelta < 0f)
        {
            // current offset is still below the desired one
            float offsetError = finalOffset.y - _currentOffset.y;

            if (offsetError > 0f)
            {
                float playerFall = -yDelta;
                float cancelStep = Mathf.Min(playerFall * fallCancelFactor,
                    Mathf.Max(0f, offsetError));

                if (cancelStep > 0f)
                {
                    _currentOffset.y += cancelStep;
                    _offsetVelocity.y = 0f;
                    cancelled = true;
                }
            }
        }
        
        // X always smooth
        float xVel = _offsetVelocity.x;
        _currentOffset.x =
            Mathf.SmoothDamp(_currentOffset.x, finalOffset.x, ref xVel, smoothTime);
        _offsetVelocity.x = xVel;

        // Y smooth only if we *didn't* just cancel above
        if (!cancelled)
        {
            float yVel = _offsetVelocity.y;
            _currentOffset.y =
                Mathf.SmoothDamp(_currentOffset.y, finalOffset.y, ref yVel, smoothTime);
            _offsetVelocity.y = yVel;
        }

        _proxy.FinalOffset = (Vector3)_currentOffset;
    }

    public static void Register(CameraOffsetter a)
    {
        if (LifeCycleEvents.Quitting)
            return;

        // No check for a missing instance here, unlike Unregister.
        if (Singleton<CameraOffsetterBlender>.Instance._ignoreAllEffectors)
            return;

        if (!CameraOffsetterBlender.Offsetters.Contains(a))
            CameraOffsetterBlender.Offsetters.Add(a);
    }

    public static void Unregister(CameraOffsetter a)
    {
        if (!Singleton<CameraOffsetterBlender>.Instance)
            return;

        if (LifeCycleEvents.Quitting)
            return;

        if (Singleton<CameraOffsetterBlender>.Instance._ignoreAllEffectors)
            return;

        if (CameraOffsetterBlender.Offsetters.Contains(a))
            CameraOffsetterBlender.Offsetters.Remove(a);
    }
}
