/*
 * Shows a floating text prompt above whichever Interactable the event system reports as the
 * current target, and fades it in and out by tweening a CanvasGroup's alpha. Target-change events
 * drive entering and leaving. While a target is held, its interaction began and ended events hide
 * and re-show the prompt. Showing runs through a coroutine that waits at least a frame and can be
 * held back or cancelled. Every fade stops the previous tween first, so only one alpha tween runs
 * at a time.
 */
using System.Collections;
using Zalvavia;
using Zalvavia.Input;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Gamepad = UnityEngine.InputSystem.Gamepad;

public class InteractionPrompt : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup canvasGroup = default;

    [SerializeField]
    private TMP_Text txt = default;

    [SerializeField]
    private Image img = default;

    private float fadeDuration = 0.2f;

    [SerializeField]
    private TweenType fadeInType = TweenType.EaseOut;

    [SerializeField]
    private TweenType fadeOutType = TweenType.EaseOut;
    
    private Tween<float> currentAlphaTween;
    private Interactable currentInteractable;

    private void Awake()
    {
        canvasGroup.alpha = 0f;
        // The listeners are added in Awake, so the prompt reacts to events only after this object
        // has been awakened.
        EventCenter.AddListener<InteractorTargetChanged>(OnInteractableChanged);
        EventCenter.AddListener<LanguageChangedEvent>(OnLanguageChanged);
    }

    private void OnLanguageChanged(LanguageChangedEvent e)
    {
        if (currentInteractable)
        {
            txt.text = currentInteractable.PromptText;
        }
    }

    private void OnInteractableChanged(InteractorTargetChanged e)
    {
        // Losing the target is tested first; when both the old and new targets are null, changed
        // is false and nothing happens.
        var becameNull = e.interactable == null && currentInteractable != null;
        var changed = e.interactable != currentInteractable;

        if (becameNull)
        {
            OnInteractableExited();
        }
        else if (changed)
        {
            OnInteractableEntered(e);
        }
    }

    private void OnInteractableEntered(InteractorTargetChanged e)
    {
        currentInteractable = e.interactable;
        Show();
        currentInteractable.onInteractionBegan += OnInteractionBegan;
        currentInteractable.onInteractionEnded += OnInteractionEnded;
    }

    private void OnInteractableExited()
    {
        if (!currentInteractable)
        {
            return;
        }

        Hide();
        currentInteractable.onInteractionBegan -= OnInteractionBegan;
        currentInteractable.onInteractionEnded -= OnInteractionEnded;
        currentInteractable = null;
    }

    private void OnInteractionBegan()
    {
        if (!currentInteractable)
        {
            return;
        }

        Hide();
    }

    private void OnInteractionEnded()
    {
        Show();
    }

    /// <summary>
    /// The coroutine waits one frame, and two more seconds while the area title is up; it then
    /// re-checks the target, because the target may have been cleared during the wait.
    /// </summary>
    IEnumerator showCoroutine()
    {
        yield return null;
        if (AreaTitleUI.Shown) yield return new WaitForSeconds(2);
            
        if (CinematicModeController.Active) yield break;

        if (!currentInteractable)
        {
            yield break;
        }
        
        txt.text = currentInteractable.PromptText;
      
        FadeIn();
        // The prompt is moved after the text is set, to the world position of the interactable's
        // UI anchor.
        transform.position = currentInteractable.UIPosTransform.position;
    }
    
    private void Show()
    {
        this.StartCoroutine(showCoroutine());
    }

    private void FadeIn()
    {
        
        // Stopping a running fade lets the fade in below continue from its current alpha.
        if (currentAlphaTween)
        {
            currentAlphaTween.Stop();
        }

        // The tween runs from 0 to 1 and is started at the current alpha, so a prompt already at
        // 0.6 fades only the rest of the way.
        currentAlphaTween = Tween.From(0f)
                                 .To(1f)
                                 .ForTime(fadeDuration)
                                 .At(canvasGroup.alpha)
                                 .WithType(fadeInType);
        TweenUtility.TweenAlpha(canvasGroup, currentAlphaTween);
    }

    private void Hide()
    {
        FadeOut();
    }

    private void FadeOut()
    {
        if (currentAlphaTween)
        {
            currentAlphaTween.Stop();
        }

        // This tween runs from 1 to 0, so the current alpha is passed as 1 minus alpha; an alpha
        // of 0.3 gives 0.7.
        currentAlphaTween = Tween.From(1f)
                                 .To(0f)
                                 .ForTime(fadeDuration)
                                 .At(1f - canvasGroup.alpha)
                                 .WithType(fadeOutType);
        TweenUtility.TweenAlpha(canvasGroup, currentAlphaTween);
    }
}
