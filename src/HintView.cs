/*
 * Displays one Hint at a time. Show configures up to two VirtualAxisView input icons with a plus
 * sign between them, the two description lines and an optional item icon. It hides every part the
 * hint leaves empty, then fades the canvas group in. The fade-in's callback builds a fade-out from
 * the hint's ShowTime. HideNow replaces any running tween with a 0.2-second fade. _currentHint
 * keeps the hint last shown for HintPresenter to compare against.
 */
using Zalvavia;
using Zalvavia.Input;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

public class HintView : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private GameObject plusSign;
    
    [SerializeField]
    private VirtualAxisView view1;
    
    [SerializeField]
    private VirtualAxisView view2;

    [SerializeField]
    private TMP_Text description;
    
    [SerializeField]
    private TMP_Text description2;

    [SerializeField]
    private Image iconField;

    [SerializeField]
    private float fadeInDuration;
    
    [SerializeField]
    private float fadeOutDuration;

    [SerializeField]
    private EffectBase onShow;
    
    [SerializeField]
    private EffectBase soundOnShow;

    public Hint CurrentHint => _currentHint;

    private Tween<float> _currentHintTween;
    private Hint _currentHint;

    public void Show(Hint hint)
    {
        // Stopping the old tween first keeps the previous hint's fade from still driving the
        // canvas group alpha.
        if (_currentHintTween)
        {
            _currentHintTween.Stop();
        }
        
        // Show axes
        if (hint.Axis1)
        {
            view1.Axis = hint.Axis1;
            view1.PositiveValue = hint.Axis1Positive;
            view1.Hold = hint.Axis1Hold;
            view1.gameObject.SetActive(true);
        }
        else
        {
            view1.Axis = null;
            view1.Hold = false;
            view1.gameObject.SetActive(false);
            // The second-axis block below runs after this one and makes the final decision,
            // turning the plus sign on only when Axis2 is set.
            plusSign.SetActive(false);
        }
        
        if (hint.Axis2)
        {
            view2.gameObject.SetActive(true);
            view2.Axis = hint.Axis2;
            view2.PositiveValue = hint.Axis2Positive;
            view2.Hold = hint.Axis2Hold;
            plusSign.SetActive(true);
        }
        else
        {
            view2.Axis = null;
            view2.Hold = false;
            view2.gameObject.SetActive(false);
            plusSign.SetActive(false);
        }
        
        // Text2 and Text localize on each read, so each is evaluated twice here. An empty result
        // deactivates its line.
        if (!string.IsNullOrEmpty(hint.Text2))
        {
            description2.gameObject.SetActive(true);
            description2.text = hint.Text2;
        }
        else
        {
            description2.text = "";
            description2.gameObject.SetActive(false);
        }
        
        if (!string.IsNullOrEmpty(hint.Text))
        {
            description.gameObject.SetActive(true);
            description.text = hint.Text;
        }
        else
        {
            description.text = "";
            description.gameObject.SetActive(false);
        }

        if (hint.ItemIcon)
        {
            iconField.gameObject.SetActive(true);
            iconField.sprite = hint.ItemIcon;
            iconField.SetNativeSize();
        }
        else
        {
            iconField.gameObject.SetActive(false);
        }
        
        // Stored before the tween starts, because HideAfterShown reads _currentHint.ShowTime when
        // the fade-in callback runs.
        _currentHint = hint;
        
        // Fade in
        _currentHintTween = Tween.From(canvasGroup.alpha).To(1).ForTime(fadeInDuration).
            Callback(HideAfterShown).UnscaledTime();
        TweenUtility.TweenAlpha(canvasGroup, _currentHintTween);
        
        if (hint.PlayVFX)
        {
            onShow.Play();
        }
        if (hint.PlaySound)
        {
            soundOnShow.Play();
        }
    }

    private void HideAfterShown()
    {
        if (_currentHintTween)
        {
            _currentHintTween.Stop();
        }

        // Fades from 1 to 0 over fadeOutDuration, with the current hint's ShowTime (2 by default
        // on the asset) passed to In.
        _currentHintTween = Tween.From(1f).To(0).In(_currentHint.ShowTime).
            ForTime(fadeOutDuration).UnscaledTime();
        TweenUtility.TweenAlpha(canvasGroup, _currentHintTween);
    }

    public void HideNow()
    {
        // An already transparent view keeps its tween untouched.
        if (canvasGroup.alpha <= 0)
        {
            return;
        }
        // The stopped tween's progress is carried into the new 0.2-second linear fade from the
        // current alpha.
        var progress = _currentHintTween ? _currentHintTween.progress : 0f;
        if (_currentHintTween)
        {
            _currentHintTween.Stop();
        }
        
        _currentHintTween = Tween.From(canvasGroup.alpha).To(0).ForTime(0.2f).UnscaledTime().WithType(TweenType.Linear);
        _currentHintTween.progress = progress;
        TweenUtility.TweenAlpha(canvasGroup, _currentHintTween);
    }
}
