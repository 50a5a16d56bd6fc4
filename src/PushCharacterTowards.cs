/*
 * Pushes every listed character along x toward this object's x position each physics step, when
 * force is positive. A distance curve and a time multiplier scale the push, and FixedUpdate skips
 * the step while the multiplier is zero. Play holds the multiplier at 1, or, when varying over
 * time, tweens it from 0 to 1 after the delay, and the tween's callback sets it back to 0.
 */
using System.Collections.Generic;
using Zalvavia;
using Zalvavia.Physics;
using UnityEngine;

public class PushCharacterTowards : MonoBehaviour
{
    [SerializeField] public List<CharacterMovement> charMovements;

    [SerializeField]
    private bool playOnEnable;

    [Header("Distance")]
    [SerializeField]
    private float minDistance;

    [SerializeField]
    private float maxDistance;

    [SerializeField]
    private AnimationCurve forceByDistance;

    [Header("Time")]
    [SerializeField]
    private bool varyOverTime;

    [SerializeField]
    private float delay;

    [SerializeField]
    private float force = 100f;
    [SerializeField]
    private float duration = 1f;
    [SerializeField]
    private AnimationCurve forceOverTime;

    bool _active;

    float _forceTimeMulti;
    Tween<float> _forceTimeMultiTween;

    void OnEnable()
    {
        // Enabling starts with no push until Play runs.
        _forceTimeMulti = 0f;
        
        if(playOnEnable)
            Play();
    }

    public void Play()
    {
        if(!varyOverTime)
        {
            _forceTimeMulti = 1f;
            return;
        }

        // Stopping the old tween keeps two tweens from writing the multiplier at once.
        if (_forceTimeMultiTween)
        {
            _forceTimeMultiTween.Stop();
        }
        
        _forceTimeMultiTween = Tween<float>.From(0f).To(1f).In(delay).ForTime(duration).WithCurve(forceOverTime).ForValue(x =>
        {
            // Skips the write once this component has been destroyed.
            if (this)
            {
                _forceTimeMulti = x;
            }
        }).Callback(OnTimeEnd).Begin();
    }

    void OnTimeEnd() => _forceTimeMulti = 0f;
    
    void OnDisable()
    {
        _forceTimeMulti = 0f;
    }

    void FixedUpdate()
    {
        if(_forceTimeMulti == 0)
            return;
        
        foreach (var pusher in charMovements)
        {
            var dist = Mathf.Abs(pusher.transform.position.x - transform.position.x);

            var dir = pusher.transform.position.x > transform.position.x ? -1 : 1;

            // Example: with min 2, max 6 and distance 4, InverseLerp gives 0.5, so the curve is
            // read at its midpoint; distances outside that range clamp to 0 or 1.
            var currForce = _forceTimeMulti * force * dir *
                            forceByDistance.Evaluate(Mathf.InverseLerp(minDistance, maxDistance, dist));
            
            pusher.AddForceX(currForce);
        }
    }
}
