/*
 * Shows a short text announcement on a canvas group. Each show stops any running tweens, sets the
 * text, fades the group in and scales it from 1.4 down to 1. The fade-in's callback then builds a
 * fade-out from the stored duration. The static entry points all go through the singleton
 * Instance, so a new call replaces the current announcement mid-animation. HideNow cuts the
 * sequence short with a fade to zero.
 */
using Zalvavia;
using Zalvavia.Input;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class AnnouncementUI : Singleton<AnnouncementUI>
{
    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private TMP_Text textField;
    
    [SerializeField]
    private Image bg;

    [SerializeField]
    private LocalizedString firstHeroMidScreenLine;
    
    private float fadeInDuration = 0.3f;
    private float fadeOutDuration = 0.5f;

    private Tween<float> _alphaTween;
    private Tween<Vector2> _moveTween;
    private Tween<float> _scaleTween;
    
    private float _moveDistance = 5;
    private float _showDuration;
    
    private Vector2 _startPos;
    private bool _startPosInitialized;
    
    public static void SetColor(Color c) => Instance.textField.color = c;

    public static void ShowFirstHeroMidScreenLine()
    {
        // Places the whole announcement object at local Y 5 before this line is shown.
        Instance.transform.localPosition = Instance.transform.localPosition.WithY(5f);
        Instance.ShowI(Instance.firstHeroMidScreenLine.GetLocalizedString(), 5f);
        // Clears only the SmallCaps bit with &= ~ and leaves the other style flags alone. The Show
        // overloads set the same bit back with |=.
        Instance.textField.fontStyle &= ~FontStyles.SmallCaps;
    }

    public static void Show(LocalizedString str, float duration = 0.95f)
    {
        Instance.textField.fontStyle |= FontStyles.SmallCaps;
        Instance.ShowI(str.GetLocalizedString(), duration);
    }

    public static void Show(string text, float duration = 0.95f)
    {
        Instance.textField.fontStyle |= FontStyles.SmallCaps;
        Instance.ShowI(text, duration);
    }
    
    /// <summary>
    /// All three stored tweens are stopped first, so a repeat call does not leave an older fade or
    /// scale driving the same canvas group.
    /// </summary>
    private void ShowI(string text, float duration)
    {
        if (_alphaTween)
        {
            _alphaTween.Stop();
        }
        if (_scaleTween)
        {
            _scaleTween.Stop();
        }
        if (_moveTween)
        {
            _moveTween.Stop();
        }

        textField.text = text;

        // The first call records the text's resting local position. Every later call puts the text
        // back there before animating.
        if (!_startPosInitialized)
        {
            _startPosInitialized = true;
            _startPos = textField.rectTransform.localPosition;
            textField.rectTransform.localPosition = _startPos;
        }
        else
        {
            textField.rectTransform.localPosition = _startPos;
        }

        // Kept in a field because HideAfterShown, run later as the fade-in callback, passes it to
        // In(...) for the fade-out.
        _showDuration = duration;
        // Starting from the current alpha rather than 0 means a call made while an announcement is
        // still visible continues from its present opacity.
        _alphaTween = Tween.From(canvasGroup.alpha).To(1).ForTime(fadeInDuration).Callback(HideAfterShown).UnscaledTime();
        // Scale runs from 1.4 to 1 over fadeInDuration + 0.1, which is 0.3 + 0.1 = 0.4 seconds
        // with ease-out, slightly outlasting the 0.3-second fade.
        _scaleTween = Tween<float>.From(1.4f).To(1f).ForTime(fadeInDuration + 0.1f).UnscaledTime().WithType(TweenType.EaseOut);
        
        TweenUtility.TweenAlpha(canvasGroup, _alphaTween);
        TweenUtility.TweenLocalScale(canvasGroup.transform, _scaleTween);
    }

    public static void HideNow()
    {
        Instance.HideNowI();
    }

    private void HideAfterShown()
    {
        if (_alphaTween)
        {
            _alphaTween.Stop();
        }
        
        // Starts from full alpha 1 regardless of where the fade-in ended. It passes _showDuration
        // to In and uses fadeOutDuration (0.5 s) as the fade length.
        _alphaTween = Tween.From(1f).To(0).In(_showDuration).ForTime(fadeOutDuration).UnscaledTime();
        TweenUtility.TweenAlpha(canvasGroup, _alphaTween);
    }
    
    private void HideNowI()
    {
        // Nothing to hide when the group is already transparent, so the running tween is left
        // untouched.
        if (canvasGroup.alpha <= 0)
        {
            return;
        }
        // The stopped tween's progress is copied onto the new fade-out, so the replacement does
        // not restart its timeline from zero.
        var alphaProgress = _alphaTween ? _alphaTween.progress : 0f;
        if (_alphaTween)
        {
            _alphaTween.Stop();
        }
        
        _alphaTween = Tween.From(canvasGroup.alpha).To(0).ForTime(fadeOutDuration).UnscaledTime();
        _alphaTween.progress = alphaProgress;
        
        TweenUtility.TweenAlpha(canvasGroup, _alphaTween);
    }
}
