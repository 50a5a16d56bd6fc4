/*
 * Fades a CanvasGroup in or out over fadeDuration with separate easing for each direction,
 * starting hidden unless startShown is set. Show and Hide each stop the running fade and begin a
 * new one placed at the current alpha, so reversing mid-fade does not jump.
 */
using System;
using UnityEngine;
using Zalvavia;
using UnityEngine.Serialization;

public class WorldspaceHint : MonoBehaviour
{
    [SerializeField] float fadeDuration = 0.35f;

    [SerializeField] TweenType fadeOutType = TweenType.EaseOut;
    
    [SerializeField] TweenType fadeInType;
    [SerializeField] bool startShown;

    CanvasGroup _canvasGroup;

    Tween<float> _currentAlphaTween;

    void Awake()
    {
        // Expects a CanvasGroup on this object, and setting alpha fails without one.
        _canvasGroup = GetComponent<CanvasGroup>();
        if(!startShown)
            _canvasGroup.alpha = 0;
    }

    public void Show()
    {
        if (_currentAlphaTween)
        {
            // Stopping a running fade lets the fade in below continue from its current alpha.
            _currentAlphaTween.Stop();
        }

        _currentAlphaTween = Tween.From(0f).To(1f).ForTime(fadeDuration).At(_canvasGroup.alpha).WithType(fadeInType);
        _canvasGroup.TweenAlpha(_currentAlphaTween);
        
    }

    public void Hide()
    {
        if(_currentAlphaTween)
            _currentAlphaTween.Stop();
        // The fade runs from 1 to 0, so the start is the share already faded. For example, an
        // alpha of 0.7 gives 0.3, which corresponds to the value 0.7.
        _currentAlphaTween = Tween.From(1f).To(0f).ForTime(fadeDuration).At(1 - _canvasGroup.alpha).WithType(fadeOutType);
        _canvasGroup.TweenAlpha(_currentAlphaTween);
    }
}
