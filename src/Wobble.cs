/*
 * Bobs the object's local y around its starting y as a sine wave with amplitude distance, rate
 * speed and phase timeOffset, driven by scaled time. FadeIn restarts the wobble at the current
 * spot and tweens the amplitude from 0 to maxDistance over one second.
 */
using Zalvavia;
using UnityEngine;

public class Wobble : MonoBehaviour
{
    [SerializeField] float distance = 3;

    [SerializeField] float speed = 2;

    [SerializeField] float timeOffset;

    Vector2 _origin;
    Transform _transform;

    float _timePassed;

    Tween<float> _fadeTween;

    void Awake()
    {
        _transform = transform;
        _origin = _transform.localPosition;
        _timePassed = 0;
    }

    void Update()
    {
        _timePassed += Time.deltaTime;
        // Only y changes. With a speed of 2, one full cycle takes π, about 3.14 seconds.
        _transform.localPosition = _transform.localPosition.WithY(_origin.y + Mathf.Sin((_timePassed + timeOffset) * speed) * distance);
    }

    public void FadeIn(float maxDistance)
    {
        if(_fadeTween)
            _fadeTween.Stop();
        // Re-runs Awake so the current position becomes the new origin and time restarts at zero.
        Awake();
        _fadeTween = Tween.From(0f).To(maxDistance).ForTime(1f).ForValue(x =>
        {
            // Skips the write once the component is destroyed, since the tween can outlive it.
            if (this)
                distance = x;
        }).WithType(TweenType.Linear).Begin();
    }
}
