/*
 * Runs a blink loop for the sprite: every 4 to 6 seconds it tweens the local Y scale from 1 to 0
 * using the EyeBlink curve. Show and Hide fade the sprite's alpha, and both share a single alpha
 * tween.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TweenUtility = Zalvavia.TweenUtility;
using Tween = Zalvavia.Tween;

[RequireComponent(typeof(SpriteRenderer))]
public class BGEyesBlinking : MonoBehaviour
{
    [SerializeField]
    private float fadeDuration = 0.5f, blinkDuration = 0.16f; 

    private SpriteRenderer _ren;
    private Zalvavia.Tween<float> _alphaTween;
    private Zalvavia.Tween<Vector3> _scaleTween;

    private void Awake()
    {
        _ren = GetComponent<SpriteRenderer>();
        // Started once in Awake; deactivating the object stops it, and reactivation does not
        // restart it.
        StartCoroutine(BlinkCoroutine());
    }

    IEnumerator BlinkCoroutine()
    {
        while(true)
        {
            yield return new WaitForSeconds(Random.Range(4f, 6f));
            _scaleTween = Zalvavia.Tween<Vector3>.From(Vector3.one).To(Vector3.one.WithY(0f))
                .WithType(TweenType.EyeBlink).ForTime(blinkDuration);
            TweenUtility.TweenLocalScale(transform, _scaleTween);
        }
    }

    public void Show()
    {
        // Once a fade tween exists, Show and Hide only reverse it and never build a new one.
        if (_alphaTween)
        {
            _alphaTween.Reverse();
            return;
        }

        // At gets how far the current alpha already lies along this 0-to-1 fade, and Hide passes
        // one minus alpha for its 1-to-0 fade, e.g. alpha 0.3 gives 0.3 here and 0.7 there.
        _alphaTween = Tween.From(0f).To(1f).ForTime(fadeDuration)
            .At(_ren.color.a).WithType(TweenType.EaseIn);
        TweenUtility.TweenAlpha(_ren, _alphaTween);
    }

    public void Hide()
    {
        if (_alphaTween)
        {
            _alphaTween.Reverse();
            return;
        }

        _alphaTween = Tween.From(1f).To(0f).ForTime(fadeDuration)
            .At(1f - _ren.color.a).WithType(TweenType.EaseIn);
        TweenUtility.TweenAlpha(_ren, _alphaTween);
    }
}
