/*
 * Makes a sprite's alpha drift randomly within transparencyRange. On enable it picks a random
 * start alpha and begins a tween. The completion callback of each tween starts the next one, so
 * the chain runs until the component is disabled or Stop is called.
 */
using Zalvavia;
using UnityEngine;

// Attach to a background image on a menu to make it fade in and out like it's breathing.

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteTransparencyBreath : MonoBehaviour
{

    [Header("Breathing Settings")]
    [Tooltip("Breathing speed.")]
    public float speed = 1;

    [Tooltip("Transparency range (min and max).")]
    public Vector2 transparencyRange = new Vector2(0.5f, 1f);

    SpriteRenderer _ren;
    Tween<float> _tween;

    void OnEnable()
    {
        _ren = GetComponent<SpriteRenderer>();
        
        _ren.color = _ren.color.WithA(Random.Range(transparencyRange.x, transparencyRange.y));
        DoNextTween();
    }

    void OnDisable()
    {
        Stop();
    }

    void DoNextTween()
    {
        // The duration is 1 to 2 seconds divided by speed, so a speed of 2 gives 0.5 to 1 second.
        float time = Random.Range(1f, 2f) / speed;
        float targetAlpha = 0f;
        // Redraws until the new alpha differs from the current one by at least a third of the
        // range. For a range of 0.5 to 1, that gap is about 0.167.
        do
        {
            targetAlpha = Random.Range(transparencyRange.x, transparencyRange.y);
        } while (Mathf.Abs(targetAlpha - _ren.color.a) < (transparencyRange.y - transparencyRange.x) / 3);
        

        // Stops any previous tween so two tweens never drive the alpha at once.
        if (_tween)
            _tween.Stop();
        _tween = Tween<float>.From(_ren.color.a).To(targetAlpha).WithType(TweenType.EaseInOut).Callback(DoNextTween).ForTime(time);
        _ren.TweenAlpha(_tween);
    }

    public void Stop()
    {
        if (_tween)
            _tween.Stop();
    }
}
