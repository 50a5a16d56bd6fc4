/*
 * Drives a 2D aiming beam from source toward target, turning a unit direction a limited angle each
 * frame and raycasting along it. The task runs in two phases. While aiming, OnUpdate calls Rotate,
 * then Raycast, then refreshes the optional beam sprite. Finalizing starts when the ray has stayed
 * on a target layer for aimDuration, or when maxStateDuration runs out. Once finalizing, the beam
 * blinks, and after finalDelay the task sends eventOnSuccess and ends. OnExecute must reset the
 * timers and flag, because one task instance is reused across runs.
 */
using ParadoxNotion.Design;
using UnityEngine;
using NodeCanvas.Framework;
using Zalvavia;

namespace NodeCanvas.Tasks.Actions
{
[Category("Physics")]
public class Aim : ActionTask<Transform> 
{
    [RequiredField]
    public BBParameter<Transform> source;
    [RequiredField]
    public BBParameter<Transform> target;
    /// <summary>
    /// Seconds of activity, counted in _timeActive, after which finalizing starts even without a
    /// confirmed hit.
    /// </summary>
    public float maxStateDuration = 3;
    [RequiredField] 
    public BBParameter<float> aimDuration;
    [RequiredField] 
    public BBParameter<float> finalDelay;
    public LayerMask targetMask = 0;
    public LayerMask obstaclesMask = 1 << 0;
    public float distance = 200;
    /// <summary>
    /// Receives a world point, not a direction: the source position plus the aim direction scaled
    /// by distance.
    /// </summary>
    [BlackboardOnly]
    public BBParameter<Vector2> saveLastDirection;
    public float rotationSpeed = 1;
    public BBParameter<string> eventOnSuccess;
    public BBParameter<GameObject> rayPrefab;
    
    private Vector2 _dir;
    private Vector2 _diff;
    private GameObject _rayObj;
    private SpriteRenderer _rayRen;
    /// <summary>
    /// Seconds of unbroken target hits; any miss or obstacle hit resets it to zero.
    /// </summary>
    private float _timeRayIsHitting;
    private float _timeActive;
    private bool _finalizing;
    private float _timeStartedFinalizing;
    /// <summary>
    /// Serves both as the lowest beam alpha while aiming and as the fade-out duration in OnStop.
    /// </summary>
    private const float MinRenAlpha = 0.3f;
    
    protected override void OnExecute()
    {
        if (target.isNull)
        {
            EndAction();
            return;
        }

        // Starting _dir at the exact target direction means aiming begins already on target; only
        // later target movement needs turning.
        UpdateDiff();
        _dir = _diff;
        _finalizing = false;
        _timeActive = 0;
        _timeStartedFinalizing = 0;
        _timeRayIsHitting = 0;

        InitRayView();
    }

    private void Rotate()
    {
        UpdateDiff();

        // maxMagnitudeDelta 0 keeps _dir at unit length, so it only turns, at up to rotationSpeed
        // radians per second; with speed 1 at 60 fps that is about 0.017 rad per frame.
        _dir = Vector3.RotateTowards(_dir, _diff, rotationSpeed * Time.deltaTime, 0f);
        saveLastDirection.value = (Vector2)source.value.position + _dir * distance;
        ZalvaviaDebug.DrawX(saveLastDirection.value, 10, Color.red, 0.1f);
    }

    private void UpdateDiff() => _diff = (target.value.position - source.value.position).normalized;

    protected override void OnUpdate()
    {
        if (target.isNull)
        {
            EndAction();
            return;
        }

        _timeActive += Time.deltaTime;

        // Reaching maxStateDuration finalizes without a hit. The finalize start time is recorded
        // here, so the event goes once finalDelay has passed.
        if (!_finalizing && _timeActive >= maxStateDuration)
        {
            _timeStartedFinalizing = Time.time;
            _finalizing = true;
        }
        
        UpdateRayView();

        if (_finalizing)
        {
            // Ending here needs a non-empty eventOnSuccess; with none set, the task stays in the
            // finalizing branch and keeps blinking.
            if (Time.time > _timeStartedFinalizing + finalDelay.value && !string.IsNullOrEmpty(eventOnSuccess.value))
            {
                SendEvent(eventOnSuccess.value);
                EndAction();
            }

            return;
        }
        
        Rotate();
        Raycast();
    }

    private void Raycast()
    {
        // One ray against both masks, so only the nearest collider decides the outcome.
        var hit = ZalvaviaDebug.Raycast2DAndDraw(source.value.position, _dir, distance, targetMask | obstaclesMask);

        if (!hit)
        {
            _timeRayIsHitting = 0;
            return;
        }

        // The obstacle check comes first, so a layer in both masks counts as an obstacle and
        // resets the timer.
        if (obstaclesMask.HasLayer(hit.transform.gameObject.layer))
        {
            _timeRayIsHitting = 0;
            return;
        }

        if (targetMask.HasLayer(hit.transform.gameObject.layer))
        {
            _timeRayIsHitting += Time.deltaTime;

            if (_timeRayIsHitting >= aimDuration.value)
            {
                if (!_rayRen)
                    return;

                // Tints the beam white but keeps its current alpha.
                _rayRen.color = Color.white.WithA(_rayRen.color.a);
                _timeStartedFinalizing = Time.time;
                _finalizing = true;
            }
        }
    }

    private void InitRayView()
    {
        if(rayPrefab == null || rayPrefab.isNoneOrNull) return;
        
        _rayObj = Object.Instantiate(rayPrefab.value, source.value.position, Quaternion.identity);
        // Parented to the agent, so the beam follows it; its direction is set each frame in
        // UpdateRayView.
        _rayObj.transform.SetParent(agent);
        _rayRen = _rayObj.GetComponent<SpriteRenderer>();
    }

    private void UpdateRayView()
    {
        if (!_rayObj) return;

        if (_finalizing)
        {
            // Toggles alpha between 0 and 1 every 1/21 s; at Time.time 0.05, 1.05 % 2 = 1.05,
            // which is ≥ 1, so alpha is 0.
            _rayRen.color = _rayRen.color.WithA(Time.time * 21 % 2f >= 1 ? 0 : 1);
            return;
        }
        
        _rayObj.transform.right = _dir;
        
        // Alpha rises with hit time; with aimDuration 1 and 0.5 s of hits, alpha is 0.3 + 0.5 =
        // 0.8.
        float val = MinRenAlpha + _timeRayIsHitting / aimDuration.value;
        _rayRen.color = _rayRen.color.WithA(val);
    }

    protected override void OnStop()
    {
        if (!_rayObj) return;

        // Fades the beam from its current alpha to 0 over 0.3 s with ease-out, then destroys it in
        // the tween callback.
        TweenUtility.TweenAlpha(_rayRen, Tween.From(_rayRen.color.a).To(0f).ForTime(MinRenAlpha).WithType(TweenType.EaseOut).Callback(() => Object.Destroy(_rayObj)));
    }

    public override void OnDrawGizmosSelected()
    {
        if (agent && this.target.value)
        {
            // Editor-only aid that draws the agent-to-target line when the task is selected.
            Gizmos.DrawLine(agent.position, this.target.value.position);
        }
    }
}
}
