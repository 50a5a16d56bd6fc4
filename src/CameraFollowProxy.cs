/*
 * Moves this object each LateUpdate toward a follow target: the player position plus FinalOffset,
 * pulled toward registered CameraAttractor points, plus a horizontal lookahead with direction
 * hysteresis, all eased with a frame-rate independent exponential lerp. GetBlendedPos runs first
 * each frame and leaves _totalAttractorWeight behind, which then scales both the lookahead input
 * and its final strength. ResetFollow zeroes the framing transposer's X/Y damping and lookahead
 * time, and the next LateUpdate snaps straight to the target; a one-frame coroutine then restores
 * the X/Y damping. Attractors register through static methods, and once the player dies the list
 * is cleared and further changes are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.Serialization;

public class CameraFollowProxy : Singleton<CameraFollowProxy>
{
    /// <summary>
    /// When false, LateUpdate still performs the NaN recovery but moves nothing.
    /// </summary>
    [SerializeField] private bool followPlayer = true;
    /// <summary>
    /// Time constant of the final ease; at 0.01 and 60 fps, rate is 100 and alpha is about 0.81 of
    /// the remaining distance per frame.
    /// </summary>
    [SerializeField] private float followSmoothTime = 0.01f;
    [SerializeField] private float yCurveFactor = 1f;
    /// <summary>
    /// SmoothDamp time for the lookahead offset, cut by lookaheadReverseRate while a reversal
    /// candidate is being timed.
    /// </summary>
    [SerializeField] private float lookaheadTime = 0.2f;
    /// <summary>
    /// Clamp on the sampled velocity, which is used directly as an offset in world units.
    /// </summary>
    [SerializeField] private float maxLookahead = 5f;
    [SerializeField] private float lookaheadReverseRate = 0.33f;
    /// <summary>
    /// Horizontal target speed that must be exceeded before a frame counts as moving left or right.
    /// </summary>
    [FormerlySerializedAs("lookaheadReversalResistance")] [SerializeField]
    private float lookaheadReversalVelThreshold = 1f;

    /// <summary>
    /// Blended target from the previous frame, used to difference out the target velocity.
    /// </summary>
    private Vector3 _prevTargetPos;
    private Vector2 _lookaheadOffset;
    /// <summary>
    /// Peak-held lookahead target: stronger input is taken at once, weaker input is approached at a
    /// fixed rate.
    /// </summary>
    private Vector2 _heldDesiredOffset;
    private Vector2 _lookaheadOffsetVelocity;
    private float _reverseTimer;
    /// <summary>
    /// Changes only after a different direction has been requested for 0.8 s without interruption.
    /// </summary>
    private int _stableDir = 0; // -1 | 0 | +1
    private int _candidateDir = 0;
    private float _candidateTimer = 0f;

    private readonly List<CameraAttractor> _attractors = new List<CameraAttractor>();

    public static bool FollowPlayer
    {
        get => Singleton<CameraFollowProxy>.Instance.followPlayer;
        set => Singleton<CameraFollowProxy>.Instance.followPlayer = value;
    }

    private Transform _player;
    private Vector3 _velocity;

    private CinemachineFramingTransposer _camFramingTransposer;
    private float baseXDamping;
    private float baseYDamping;
    private bool _justTeleported;
    /// <summary>
    /// Sum of positive attractor weights from the latest GetBlendedPos call; it is not clamped to
    /// 1.
    /// </summary>
    private float _totalAttractorWeight;
    /// <summary>
    /// Last finite position, restored if the transform ever holds NaN or infinity.
    /// </summary>
    private Vector3 lastValid;
    /// <summary>
    /// Set on player death so Register and Unregister stop touching the already cleared list.
    /// </summary>
    private bool _ignoreAllEffectors;

    /// <summary>
    /// Fetched lazily from the level's virtual camera and cached after the first access.
    /// </summary>
    private CinemachineFramingTransposer CamFramingTransposer =>
        _camFramingTransposer ??=
            LevelManager.VCam.GetCinemachineComponent<CinemachineFramingTransposer>();

    /// <summary>
    /// Added to the player position as the base target; CameraOffsetterBlender writes it each frame
    /// with z of 0.
    /// </summary>
    public Vector3 FinalOffset { get; set; }

    public static Transform Transform => Singleton<CameraFollowProxy>.Instance.transform;

    private void Start()
    {
        // In the main menu the component switches itself off, so LateUpdate never runs there.
        if (LevelManager.IsMainMenu)
        {
            enabled = false;
            return;
        }

        if (!Application.isPlaying)
            return;

        _player = LevelManager.Player.transform;
        _prevTargetPos = _player.position;

        EventCenter.AddListener<PlayerDiedEvent>(OnPlayerDied);
    }

    public static void ResetFollow()
    {
        if (Singleton<CameraFollowProxy>.Instance)
            Singleton<CameraFollowProxy>.Instance.ResetFollowInternal();
    }

    /// <summary>
    /// Clearing PreviousStateIsValid stops Cinemachine from blending from the old camera state, and
    /// zero damping lets it jump in the same frame.
    /// </summary>
    private void ResetFollowInternal()
    {
        _justTeleported = true;
        LevelManager.VCam.PreviousStateIsValid = false;

        baseXDamping = CamFramingTransposer.m_XDamping;
        baseYDamping = CamFramingTransposer.m_YDamping;

        CamFramingTransposer.m_XDamping = 0;
        CamFramingTransposer.m_YDamping = 0;
        CamFramingTransposer.m_LookaheadTime = 0;
        
        _velocity = Vector3.zero;

        StartCoroutine(ResetDampCo());
    }

    /// <summary>
    /// Resumes one frame later, after the snap has happened, and puts back the X/Y damping captured
    /// by ResetFollowInternal.
    /// </summary>
    private IEnumerator ResetDampCo()
    {
        yield return null;
        _justTeleported = false;
        CamFramingTransposer.m_XDamping = baseXDamping;
        CamFramingTransposer.m_YDamping = baseYDamping;
    }

    /// <summary>
    /// Attractors apply in list order, each lerping from the position the previous ones already
    /// produced. Y uses an eased weight: weight 0.5 gives exponent 1.5 and 1 - 0.5^1.5 ≈ 0.65, and
    /// weight 1 gives 1. A weight is added to the total before the target is checked, so an
    /// attractor with an invalid target still counts toward the total.
    /// </summary>
    private Vector2 GetBlendedPos()
    {
        Vector3 pos = _player.position.WithZ(0) + FinalOffset;

        _totalAttractorWeight = 0f;

        foreach (var a in _attractors)
        {
            float weight = a.GetWeight(_player.position);

            if (weight <= 0)
                continue;

            _totalAttractorWeight += weight;

            Vector3 targetPos = (Vector3)a.GetMagnetizedPosition(transform.position);
            if (!IsValid(targetPos))
                continue;

            // Y-only attractors must NOT shift X here
            bool yOnly =
                a.IsYOnly();

            if (!yOnly)
                pos.x = Mathf.Lerp(pos.x, targetPos.x, weight);

            float curvedWeight = Mathf.Lerp(1f, 2f, weight);
            float smoothWeight = 1f - Mathf.Pow(1f - weight, curvedWeight);
            pos.y = Mathf.Lerp(pos.y, targetPos.y, smoothWeight);
        }

        return pos;
    }

    private bool IsValid(Vector3 v)
    {
        return !float.IsNaN(v.x) && !float.IsNaN(v.y) && !float.IsNaN(v.z) &&
               !float.IsInfinity(v.x) && !float.IsInfinity(v.y) && !float.IsInfinity(v.z);
    }

    /// <summary>
    /// The NaN recovery comes before the followPlayer check, so it runs even while following is
    /// off.
    /// </summary>
    private void LateUpdate()
    {
        if (!IsValid(transform.position))
        {
            transform.position = lastValid;
            _velocity = Vector3.zero;
            LevelManager.VCam.PreviousStateIsValid = false;
        }
        else
        {
            lastValid = transform.position;
        }

        if (!followPlayer)
            return;

        // Editor preview (not playing)
        if (!Application.isPlaying)
        {
            transform.position = _player.position.WithZ(0) + FinalOffset;
            return;
        }

        // --- Compute blended target (player + attractor influence) ---
        Vector2 blendedPos = GetBlendedPos();

        // Snap frame: the target jumps to the blended position and all lookahead state is cleared,
        // so the jump produces no velocity spike.
        if (_justTeleported)
        {
            transform.position = blendedPos;
            _prevTargetPos = blendedPos;
            _heldDesiredOffset = Vector2.zero;
            _lookaheadOffsetVelocity = Vector2.zero;
            _velocity = Vector3.zero;
            return;
        }

        // The floor keeps the velocity division finite on a zero-length frame.
        float dt = Mathf.Max(Time.deltaTime, 1e-4f);

        // --- BLENDED TARGET VELOCITY ---
        Vector3 targetVelocity = (Vector3)(blendedPos - (Vector2)_prevTargetPos) / dt;
        _prevTargetPos = blendedPos;

        if (!IsValid(targetVelocity))
            targetVelocity = Vector3.zero;
        // Attractors suppress lookahead input: at a total weight of 0.25, only 0.75 of the
        // velocity feeds the intent.
        float nonPlayerInfluenceFactor = 1f - _totalAttractorWeight;

        Vector2 sampledIntent = (Vector2)(targetVelocity * nonPlayerInfluenceFactor);

        // Lookahead is horizontal only; vertical motion never leads the camera.
        sampledIntent.y = 0;

        sampledIntent = Vector2.ClampMagnitude(sampledIntent, maxLookahead);

        // ---------- HYSTERESIS BLOCK ----------
        int desiredDir = 0;

        // Direction is read from the unscaled velocity, so attractor weight does not affect the
        // hysteresis.
        float xVel = targetVelocity.x;

        if (Mathf.Abs(xVel) > lookaheadReversalVelThreshold)
            desiredDir = Mathf.Sign(xVel) > 0 ? +1 : -1;

        // If the request reverses from the stable direction, start timing the candidate
        if (desiredDir != 0 && desiredDir != _stableDir)
        {
            // The timer only grows while the same reversed direction keeps being requested; any
            // frame that matches _stableDir or falls below the threshold resets it. Since
            // _stableDir starts at 0, even the first direction needs 0.8 s.
            _candidateDir = desiredDir;
            _candidateTimer += dt;

            if (_candidateTimer >= 0.8f)
            {
                _stableDir = _candidateDir;
                _candidateTimer = 0f;
            }
        }
        else
        {
            // same as before or no intent → cancel candidate
            _candidateDir = 0;
            _candidateTimer = 0f;
        }

        // The timer is reset on the frame a candidate is promoted, so that frame already uses the
        // normal speed.
        float lookaheadSpeed = (_candidateDir != 0 && _candidateTimer > 0f)
            ? lookaheadTime * lookaheadReverseRate
            : lookaheadTime;
        // Only the x magnitudes are compared, because y is always zeroed above. Example: held 4,
        // new 1, dt 1/60 gives a step of 0.33, so it takes about 9 frames to reach 1.
        if (Mathf.Abs(sampledIntent.x) > Mathf.Abs(_heldDesiredOffset.x))
        {
            // instantly accept any stronger intent
            _heldDesiredOffset = sampledIntent;
        }
        else
        {
            // slowly decay toward the new intent while it stays below current
            const float releaseRate = 20f;
            _heldDesiredOffset =
                Vector2.MoveTowards(_heldDesiredOffset, sampledIntent, releaseRate * dt);
        }

        // --- Compute smoothed lookahead offset ---
        _lookaheadOffset = Vector2.SmoothDamp(
            _lookaheadOffset,
            _heldDesiredOffset,
            ref _lookaheadOffsetVelocity,
            lookaheadSpeed,
            float.PositiveInfinity,
            dt
        );

        // --- FINAL POSITION = BLENDED + LOOKAHEAD ONLY ---
        Vector3 idealPos = (Vector3)(blendedPos + _lookaheadOffset *
                                     Mathf.Clamp01(1f - _totalAttractorWeight * 1.2f));

        // --- Apply lerped follow smoothing ---
        if (!IsValid(idealPos))
            idealPos = blendedPos;

        // Time-constant lerp: better behavior under big FPS swings
        float rate = 1f / Mathf.Max(followSmoothTime, 1e-4f);
        // 1 - exp(-rate·dt) moves the same share of the distance per second at any frame rate.
        float alpha = 1f - Mathf.Exp(-rate * Mathf.Max(dt, 1e-5f));

        var setpos = Vector3.Lerp(transform.position, idealPos, alpha);

        // An invalid result leaves the position unchanged for this frame.
        if (IsValid(setpos))
            transform.position = setpos;
    }

    /// <summary>
    /// List.Add does not check for duplicates, so registering twice counts the attractor twice
    /// until it is removed twice.
    /// </summary>
    public static void Register(CameraAttractor a)
    {
        if (!Singleton<CameraFollowProxy>.Instance) return;
        if (Singleton<CameraFollowProxy>.Instance._ignoreAllEffectors)
            return;

        Singleton<CameraFollowProxy>.Instance._attractors.Add(a);
    }

    public static void Unregister(CameraAttractor a)
    {
        if (!Singleton<CameraFollowProxy>.Instance) return;
        if (Singleton<CameraFollowProxy>.Instance._ignoreAllEffectors)
            return;

        Singleton<CameraFollowProxy>.Instance._attractors.Remove(a);
    }

    /// <summary>
    /// Clearing and then blocking means attractors that leave after death cannot change the list.
    /// </summary>
    private void OnPlayerDied(PlayerDiedEvent e)
    {
        _attractors.Clear();
        _ignoreAllEffectors = true;
    }
}
