/*
 * A base menu that takes input by pushing itself onto the InputProvider handler stack in Open and
 * popping itself in Close. While it holds input it handles cancel and submit and sets up the
 * selection indicator. It can also slide and fade in over unscaled time. With
 * hideWhenNotHandlingInput it deactivates when it loses input and is restored, with its last
 * selection, when input comes back. The public methods are meant as targets for UI events.
 */
using System.Collections;
using Zalvavia;
using Zalvavia.Input;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class UIMenu : MonoBehaviour, IInputHandler {
    [SerializeField] protected SelectionUI.IndicatorType selectionType;
    [SerializeField] bool animate;
    [SerializeField] bool fullscreenMenu;
    [SerializeField] bool hideWhenNotHandlingInput;
    [SerializeField] protected CanvasGroup canvasGroup;
    [SerializeField] UIMenu feedbackDialog;
    [SerializeField] MenuButton feedbackDialogFirstSelected;
    [SerializeField] protected MenuButton defaultButton;
    [SerializeField] protected bool dontNullifySelectOnStartHandling = false;

    public const bool UI_LOGS_ON = false;

    /// <summary>
    /// These flags make the first two input updates after gaining input discard their presses.
    /// </summary>
    bool _ignoredFrame1Cancel, _ignoredFrame2Cancel;
    const float _animationDistance = 8; //in pixels
    const float _animationTime = 0.1f;
    Tween<Vector2> _positionTween;
    Tween<float> _alphaTween;
    /// <summary>
    /// The resting position is captured once, so opening again mid-animation never records a
    /// shifted position as the origin.
    /// </summary>
    bool _originalPosSet;
    Vector2 _originalPos;

    
    public void OnStartedHandlingInput() {
        EventCenter.AddListener<ButtonSelectedEvent>(OnButtonSelectEvent);
        _ignoredFrame1Cancel = false;
        _ignoredFrame2Cancel = false;

        // Clearing the selection is skipped when the menu keeps the existing selection. That
        // selection is then synced to the indicator below.
        if (!dontNullifySelectOnStartHandling) {
            EventSystem.current.SetSelectedGameObject(null);
        }

        SelectionUI.SetType(selectionType);
        SelectionUI.Shown = selectionType != SelectionUI.IndicatorType.None;
        
        // A menu hidden by OnStoppedHandlingInput comes back here when input returns to it.
        if (_hidden) Restore();
        
        if (dontNullifySelectOnStartHandling) {
            SelectionUI.InitToCurrentSelection();
        }
    }

    void OnButtonSelectEvent(ButtonSelectedEvent e) {
        // A null or inactive selected button is replaced by the default button when there is one.
        if (e.button == null || !e.button.gameObject.activeInHierarchy) {
            Debug.LogError("Invalid selection detected: " + (e.button ? e.button.name : "null"));
            if (defaultButton) {
                EventSystem.current.SetSelectedGameObject(null);
                // Clearing first makes the EventSystem treat the default button as a new selection
                // even if it was already selected.
                EventSystem.current.SetSelectedGameObject(defaultButton.gameObject);
            }
        }
        
        _selectedBeforeHide = e.button;
        OnButtonSelect(e.button);
    }
    
    public virtual void OnInputUpdated(InputProvider inputProvider) {
        // First call sets flag 1, second sets flag 2, and only the third call onward acts. Cancel,
        // CancelUI and Submit presses during those two calls are consumed and ignored.
        if (!_ignoredFrame1Cancel || !_ignoredFrame2Cancel) {
            if (_ignoredFrame1Cancel) _ignoredFrame2Cancel = true;
            _ignoredFrame1Cancel = true;
            
            if (InputProvider.CancelUI.ConsumePressedTrigger()) {}
            if (InputProvider.Cancel.ConsumePressedTrigger()) {}
            if (InputProvider.Submit.ConsumePressedTrigger()) {}
            
            return;
        }
        
        // Cancel fires both cancel events, while CancelUI fires only onCancelPressed.
        if (InputProvider.Cancel.ConsumePressedTrigger()) {
            onCancelPressed.Invoke();
            onAlternativeCancelPressed.Invoke();
        } else if (InputProvider.CancelUI.ConsumePressedTrigger()) {
            onCancelPressed.Invoke();
        } else {
            // Submit is consumed before the selection check, so a press with nothing selected is
            // dropped.
            var shouldSubmitThisFrame = InputProvider.Submit.ConsumePressedTrigger();
            var eventSystem = EventSystem.current;
            GameObject selectedGameObject = eventSystem?.currentSelectedGameObject;
            if (!selectedGameObject)
                return;
            // Submit is sent straight to the selected MenuButton, then the OnButtonSubmit hook
            // runs for subclasses.
            if (shouldSubmitThisFrame) {
                var data = new BaseEventData(EventSystem.current);
                var menuButton = selectedGameObject.GetComponent<MenuButton>();
                if (menuButton != null) {
                    menuButton.OnSubmit(data);
                    OnButtonSubmit(menuButton);
                }
            }
        }
    }

    public void OnStoppedHandlingInput() {
        _ignoredFrame1Cancel = false;
        _ignoredFrame2Cancel = false;
        
        EventCenter.RemoveListener<ButtonSelectedEvent>(OnButtonSelectEvent);
        SelectionUI.Shown = false;
        
        // The menu is only hidden, not closed, so it stays on the handler stack.
        if(hideWhenNotHandlingInput) {
            if (gameObject.activeSelf) Hide();
        }
    }

    void Hide() {
        if (fullscreenMenu) EventCenter.Invoke<FullScreenMenuClosedEvent>();
        if (animate) {
            if (_positionTween) _positionTween.ForceFinalize();
            if (_alphaTween) _alphaTween.ForceFinalize();
            // Finalizing the tweens and zeroing alpha makes the next animated show start from
            // transparent.
            canvasGroup.alpha = 0;
        }
        gameObject.SetActive(false);
        _hidden = true;
    }
    
    void Restore() {
        _hidden = false;
        // Already active means there is nothing to restore, so only the hidden flag is cleared.
        if (gameObject.activeSelf) return;

        if (fullscreenMenu) EventCenter.Invoke<FullScreenMenuOpenedEvent>();
        if(gameObject.activeSelf) Debug.LogError("Trying to open menu " + name + " but it's already open!");
        gameObject.SetActive(true);
        
        // Unlike Open, this does not push a handler or select the default button. A non-animated
        // restore does not fire onOpen.
        if (animate) {
            if(!canvasGroup) canvasGroup = GetComponent<CanvasGroup>();
            if(!canvasGroup) canvasGroup = gameObject.AddComponent<CanvasGroup>();
            if(!_originalPosSet) {
                _originalPos = transform.localPosition;
                _originalPosSet = true;
            }
            AnimateOpen();
        }
        onOpenAnimationBegan.Invoke();
        
        // Selects the button remembered from OnButtonSelectEvent so focus returns where it was.
        if(_selectedBeforeHide) _selectedBeforeHide.Select();
    }

    public virtual void Open() {
        if (fullscreenMenu) EventCenter.Invoke<FullScreenMenuOpenedEvent>();
        
        if(gameObject.activeSelf) Debug.LogError("Trying to open menu " + name + " but it's already open!");
        // A fresh open forgets the selection kept from an earlier hide.
        _selectedBeforeHide = null;
        gameObject.SetActive(true);
        InputProvider.PushHandler(this);

        // When animated, onOpen is deferred until the fade ends through the alpha tween's
        // callback. Otherwise it fires at once after onOpenAnimationBegan.
        if (animate) {
            if(!canvasGroup) canvasGroup = GetComponent<CanvasGroup>();
            if(!canvasGroup) canvasGroup = gameObject.AddComponent<CanvasGroup>();
            if(!_originalPosSet) {
                _originalPos = transform.localPosition;
                _originalPosSet = true;
            }
            AnimateOpen();
            onOpenAnimationBegan.Invoke();
        }
        else {
            onOpenAnimationBegan.Invoke();
            DoOpen();
        }
        
        if (defaultButton) defaultButton.Select();

        // Coroutines cannot start on an inactive object. The one-frame wait lets the new selection
        // settle before the indicator syncs to it.
        if(gameObject.activeInHierarchy) StartCoroutine(ProperlyInitSelectionUIAndNullify());
    }

    public virtual void Close() {
        if(!gameObject.activeSelf) return;
        
        if (fullscreenMenu) EventCenter.Invoke<FullScreenMenuClosedEvent>();
        // Moves the indicator off screen before the menu disappears.
        SelectionUI.InitOutsideScreen();
        
        if (animate) {
            if (_positionTween) _positionTween.ForceFinalize();
            if (_alphaTween) _alphaTween.ForceFinalize();
            canvasGroup.alpha = 0;
        }
        // Pops its own handler and resets the axes before deactivating.
        InputProvider.PopHandler(this);
        InputProvider.ResetAxes();
        gameObject.SetActive(false);
        onClose.Invoke();
    }

    void DoOpen() {
        onOpen.Invoke();   
    }

    void AnimateOpen() {
        if (_positionTween) _positionTween.Stop();
        if (_alphaTween) _alphaTween.Stop();

        // Slides in from 8 units to the left with an overshoot over 0.1 s in unscaled time, so it
        // also plays while paused.
        _positionTween = Tween<Vector2>.From(_originalPos.PlusX(-_animationDistance))
            .To(_originalPos).ForTime(_animationTime).WithType(TweenType.EaseOutOvershoot).UnscaledTime();
        TweenUtility.TweenLocalPosition(transform, _positionTween);

        // The fade uses the same 0.1 s and calls DoOpen when it completes.
        _alphaTween = Tween.From(0.0f).To(1).ForTime(_animationTime).WithType(TweenType.EaseOut).UnscaledTime()
            .Callback(DoOpen);
        TweenUtility.TweenAlpha(canvasGroup, _alphaTween);
    }

    protected virtual void OnButtonSubmit(MenuButton target) {}
	public virtual void OnButtonSelect(MenuButton target) {}
	
	/// <summary>
	/// Forces pending canvas updates, then rebuilds the target's layout immediately, so sizes read
	/// afterwards are current.
	/// </summary>
	protected void ForceRebuild(RectTransform target) {
		Canvas.ForceUpdateCanvases();
		// Without this, events like on OnClear and OnOpen won't place text in a right position
		LayoutRebuilder.ForceRebuildLayoutImmediate(target.transform as RectTransform);
	}


    public UnityEvent onOpenAnimationBegan;
    public UnityEvent onOpen;
    public UnityEvent onClose;
    public UnityEvent onCancelPressed;
    
    [HideInInspector]
    [FormerlySerializedAs("onCancelAlternativePressed")]
    [FormerlySerializedAs("onCancelAltPressed")]
    public UnityEvent onAlternativeCancelPressed;

    public void LoadGameAtLastCheckpoint() {
        // Clears the died-or-teleporting flag before loading, then clears the UI selection.
        PlayerProfile.Current.diedOrTeleporting = false;
        LevelManager.LoadAtLastCheckpoint();
        EventSystem.current.SetSelectedGameObject(null);
    }

    public void ToMainMenu() {
        LevelManager.LoadMainMenu();
    }

    public void SaveBindsToDisk() {
        InputBindManager.SaveBindsToDisk();
    }

    public void ExitGame() {
        Application.Quit();
    }

    public void LoadCombatDemo() {
        // Demo profiles use IDs 10 above the regular ones, so profile 2 loads as 12. A current ID
        // of 10 or more is logged as an error.
        if (SaveSystem.CurrentProfile.ID >= 10) {
            Debug.LogError("Profile ID shouldn't be of this type here!");
            LevelManager.LoadAtLastCheckpoint();
        }
        SaveSystem.SetCurrentProfile(SaveSystem.CurrentProfile.ID + 10);
        LevelManager.LoadAtLastCheckpoint();
    }

    public void AddToWishlist() {
        // Opens an external page through the platform's URL handler.
        Application.OpenURL("steam://openurl/https://store.steampowered.com/app/YOUR_STEAM_APP_ID/Zalvavia/");
    }
    
    public void OpenFeedbackGoogleForm() {
        Application.OpenURL("https://docs.google.com/forms/d/YOUR_FORM_ID");
    }

    public void AbandonTrial() {
        EventCenter.Invoke<TrialGroupSubmittedTrialAbandonEvent>();
    }

    public void OpenDiscordInvite() {
        Application.OpenURL("https://discord.gg/YOUR_INVITE_CODE");
    }

    public void OpenFeedbackForm() {
        feedbackDialog.Open();
        // Runs after the dialog's Open, so this button replaces the dialog's default selection.
        if (feedbackDialogFirstSelected) feedbackDialogFirstSelected.Select();
    }
    
    bool _hidden;
    MenuButton _selectedBeforeHide;

    
    internal static IEnumerator ProperlyInitSelectionUIAndNullify() {
        yield return null;
        // Waits one frame so a selection made during Open is in place before the indicator syncs
        // to it.
        SelectionUI.InitToCurrentSelection();
    }
}
