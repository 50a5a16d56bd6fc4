/*
 * Shows a tutorial panel. Show stores a Tutorial and, after an optional real-time delay and then a
 * wait for any pause to end, ShowInternal sets up shade, lines, video, masks, input and pause;
 * FadeIn then tweens the canvas in and starts revealing lines. Lines appear one by one every 0.9
 * real seconds through ShowLine, Proceed and a delayed coroutine, and input while locked skips the
 * wait. After the last line a continue indicator appears and input unlocks, so submit-style
 * buttons or the required axis call FadeOut. FadeOut undoes the pause, input handler and camera
 * offset, then Cleanup runs when the fade ends. The class also drives a heal hint in prologue
 * scenes and a map hint.
 */
using System;
using Zalvavia.Input;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.Video;
using UnityEngine.UI; 
using UnityEngine.Localization;
using UnityEngine.Serialization;


/// <summary>
/// Presents the tutorial panel and reads its input.
/// </summary>
public class TutorialPresenter : Singleton<TutorialPresenter>, IInputHandler
{
    [SerializeField] CanvasGroup           canvasGroup;
    [SerializeField] GameObject            manaMask;
    [SerializeField] GameObject            screenRightMask;
    [SerializeField] GameObject            screenLeftMask;
    [SerializeField] GameObject            screenTopLeftSkills;
    [SerializeField] GameObject            screenBotRightFury;
    [SerializeField] GameObject            continueIndicator;
    [SerializeField] EffectBase            startEffect;
    [SerializeField] EffectBase            continueIndicatorFX;
    [SerializeField] RectTransform         textContainer;
    /// <summary>
    /// lineFields, lineObjects, lineEffects and axisViews are indexed by the same line number. The
    /// loops over lineFields.Length index the others, so those arrays must be at least as long, and
    /// a tutorial must not have more lines than lineFields.
    /// </summary>
    [SerializeField] TMP_Text[]            lineFields;
    [SerializeField] GameObject[]          lineObjects;
    [SerializeField] EffectBase[]          lineEffects;
    [SerializeField] VirtualAxisView[]     axisViews;
    [SerializeField] VideoPlayer           videoPlayer;
    [SerializeField] RectTransform         leftTextAnchor;
    [SerializeField] RectTransform         middleTextAnchor;
    [SerializeField] RectTransform         middleTopTextAnchor;
    [SerializeField] RectTransform         bottomTextAnchor;
    [SerializeField] SlowMotionEffect      slowMotion;
    [SerializeField] SlowMotionEffect      unslowMotion;
    [SerializeField] Image                 shade;
    [SerializeField] Image                 middleShade;
    [SerializeField] Image                 topMiddleShade;

    // we need to know these for the special use case of handling the 1st Encounter: Lv_ProEpilogue1
    [SerializeField] Tutorial healTutorial;
    [SerializeField] Hint     healHint;
    [SerializeField] Hint     mapHint;


    List<LocalizedString> _lines;
    Zalvavia.Tween<float> _fadeTween;
    /// <summary>
    /// This is waited in real time, so a paused game does not stretch it.
    /// </summary>
    const float _delayBetweenLines = 0.9f; // in seconds
    /// <summary>
    /// While true, input reveals the next line. Once PreShowCont clears it, the same input closes
    /// the panel instead.
    /// </summary>
    bool _inputLocked;
    bool _showingMapHint;
    bool _shownMapHintThisScene; // Prevent the map hint spamming
    /// <summary>
    /// Only Axis1 is kept here, so closing by axis checks that axis alone.
    /// </summary>
    VirtualAxis _requiredAxis;
    int _axis1Line;
    int _axis2Line;
    float _delayBeforeShow;
    float _originalShadeAlpha;
    Tutorial _tutorial;
    bool _isShowing;

    /// <summary>
    /// Handle to the pending ShowNextLineAfterDelay, or null when none is pending. Proceed uses it
    /// to cut the wait short.
    /// </summary>
    Coroutine _delayedShowCor;
    /// <summary>
    /// Index of the next line to reveal. A value equal to _lines.Count means the continue step, and
    /// anything past that ends the sequence.
    /// </summary>
    int _lineToShow;


    #region Unity API

    void Start()
    {
        // The panel starts invisible; only the fade tweens change its alpha.
        canvasGroup.alpha = 0f;


        // The heal-hint listeners are registered only until the profile records a heal. Each
        // listener removes itself.
        if (!PlayerProfile.Current.healedAtLeastOnce)
        {
            EventCenter.AddListener<PlayerUsedSkillEvent>(OnSkillUsed);
            EventCenter.AddListener<PlayerTakenDamageEvent>(OnPlayerTakenDamage);
        }
    }


    #endregion

    #region Public\Internal API

    /// <summary>
    /// Presents the panel with the tutorial's information.
    /// </summary>
    public static void Show(Tutorial t)
    {
        // With tutorials turned off the call does nothing, and the previously stored tutorial is
        // kept.
        if (!PlayerPreferences.showTutorials)
        {
            return;
        }

        Instance._tutorial       = t;
        Instance._delayBeforeShow = t.DelayBeforeShow;

        // A positive delay goes through the coroutine; zero or negative shows at once.
        if (Instance._delayBeforeShow > 0f)
        {
            Instance.StartCoroutine(Instance.ShowAfterDelay());
        }
        else
        {
            Instance.ShowInternal();
        }
    }


    /// <summary>
    /// Hide tutorial if currently shown.
    /// </summary>
    public static void HideCurrent()
    {
        if (!Instance._isShowing)
        {
            return;
        }

        Instance.FadeOut();
    }


    /// <summary>
    /// Wait for a specified amount of time then call Show.
    /// </summary>
    IEnumerator ShowAfterDelay()
    {
        // Real time is used so the delay still runs when time is paused. The panel then also waits
        // until the game is unpaused.
        yield return new WaitForSecondsRealtime(_delayBeforeShow);

        // wait until pausing is over
        yield return new WaitWhile(() => GameStateManager.Paused);

        ShowInternal();
    }


    /// <summary>
    /// Shows panel and plays the effect.
    /// </summary>
    void ShowInternal()
    {
        // setup shade

        // Setup alpha
        shade.color = shade.color.WithA(_tutorial.ShadeAlpha);

        _lines = _tutorial.LocalizedLines;

        _requiredAxis = _tutorial.Axis1;
        _axis1Line    = _tutorial.Axis1Line;
        _axis2Line    = _tutorial.Axis2Line;

        // All fields are cleared, but only the first _lines.Count line objects are activated. For
        // example, 3 lines with 5 fields activates objects 0–2 and hides 3–4.
        for (var i = 0; i < lineFields.Length; ++i)
        {
            // Clear texts
            lineFields[i].text = "";

            // Hide lines
            lineObjects[i].SetActive(i < _lines.Count);

            // Hide axis views
            axisViews[i].gameObject.SetActive(false);
        }

        // Hide continue indicator
        continueIndicator.SetActive(false);

        videoPlayer.source = VideoSource.Url;
        if (_tutorial.Video)
        {
            videoPlayer.url = CanvasUtility.GetStreamingAssetPath(_tutorial.Video);
        }
        // The video object is active only when the tutorial has a video, and the URL is set only
        // in that case.
        videoPlayer.gameObject.SetActive(_tutorial.Video);

        if (_tutorial.Video)
        {
            videoPlayer.Play();
        }

        // Positioning
        switch (_tutorial.Masking)
        {
            // Every case sets each mask, so none is left as the previous tutorial set it.
            case TutorialMaskingType.None:
                // pos + Mask
                textContainer.position = _tutorial.Video ? leftTextAnchor.position : middleTextAnchor.position;
                // Without masking, the text sits at the left anchor when a video is shown, and at
                // the middle otherwise.
                manaMask.SetActive(false);
                screenRightMask.SetActive(false);
                screenLeftMask.SetActive(false);
                screenTopLeftSkills.SetActive(false);
                screenBotRightFury.SetActive(false);
                topMiddleShade.enabled = false;
                middleShade.enabled = true;
                break;
            case TutorialMaskingType.Mana:
                // pos + Mask
                textContainer.position = middleTextAnchor.position;
                manaMask.SetActive(true);
                screenRightMask.SetActive(false);
                screenLeftMask.SetActive(false);
                screenTopLeftSkills.SetActive(false);
                screenBotRightFury.SetActive(false);
                topMiddleShade.enabled = false;
                middleShade.enabled = true;
                break;
            case TutorialMaskingType.ScreenLeft:
                // pos + Mask
                textContainer.position = middleTextAnchor.position;
                screenLeftMask.SetActive(true);
                // ScreenLeft also turns on the mana mask.
                manaMask.SetActive(true);
                screenTopLeftSkills.SetActive(false);
                screenBotRightFury.SetActive(false);
                screenRightMask.SetActive(false);
                topMiddleShade.enabled = false;
                middleShade.enabled = true;
                break;
            case TutorialMaskingType.ScreenRight:
                // pos + Mask
                textContainer.position = leftTextAnchor.position;
                screenLeftMask.SetActive(false);
                manaMask.SetActive(false);
                screenRightMask.SetActive(true);
                screenTopLeftSkills.SetActive(false);
                screenBotRightFury.SetActive(false);
                topMiddleShade.enabled = false;
                middleShade.enabled = true;
                break;
            case TutorialMaskingType.SkillsAndFury:
                // pos + Mask
                textContainer.position = bottomTextAnchor.position;
                screenLeftMask.SetActive(false);
                manaMask.SetActive(false);
                screenRightMask.SetActive(false);
                screenTopLeftSkills.SetActive(true);
                screenBotRightFury.SetActive(true);
                topMiddleShade.enabled = false;
                middleShade.enabled = true;
                break;
            case TutorialMaskingType.MiddleTopTransparent:
                // pos + Mask
                textContainer.position = middleTopTextAnchor.position;
                // This is the only case that swaps the middle shade for the top-middle one.
                topMiddleShade.enabled = true;
                middleShade.enabled = false;
                screenLeftMask.SetActive(false);
                manaMask.SetActive(false);
                screenRightMask.SetActive(false);
                screenTopLeftSkills.SetActive(false);
                screenBotRightFury.SetActive(false);
                break;
            default:
                // An unknown masking value throws before the texts are filled, input is pushed or
                // _isShowing is set.
                throw new ArgumentOutOfRangeException();
        }

        for (var i = 0; i < _lines.Count; i++)
        {
            lineFields[i].text = _lines[i].GetLocalizedString();
            // Texts are filled now but stay disabled; ShowLine enables them one at a time.
            lineFields[i].enabled = false;
        }

        if (_tutorial.TakeInput)
        {
            // FadeOut pops this handler under the same TakeInput flag, so each push is paired with
            // a pop.
            InputProvider.PushHandler(this);
            _inputLocked = true;
        }

        // Pause the game
        if (_tutorial.DoPause)
        {
            if (_tutorial.SlowMotionIntoPause)
            {
                TimeManager.PauseTime();
            }
            else
            {
                TimeManager.PauseTime();
            }
        }

        startEffect.Play();

        // This is set before the fade, so HideCurrent also works during fade-in.
        _isShowing = true;
        FadeIn();
    }


    #endregion


    #region Framework

    /// <summary>
    /// Fades the panel in then starts showing content.
    /// </summary>
    void FadeIn()
    {
        // Stop if need to
        if (_fadeTween)
        {
            // Stopping the old tween keeps two tweens from driving the alpha at once.
            _fadeTween.Stop();
        }

        // The fade uses unscaled time so it still runs while time is paused. It goes from 0 to 1
        // over 0.3 seconds.
        _fadeTween = Zalvavia.Tween.From(0f).To(1f).ForTime(0.3f).UnscaledTime();
        Zalvavia.TweenUtility.TweenAlpha(canvasGroup, _fadeTween);

        // Reposition camera
        ScreenUtility.SetCameraOffset(_tutorial.CamOffset);

        // Setup showing lines
        StartShowingContent();
    }


    /// <summary>
    /// Fades the panel out.
    /// </summary>
    void FadeOut()
    {
        // Stop if need to
        if (_fadeTween)
        {
            _fadeTween.Stop();
        }

        // Clearing this first makes any later HideCurrent return early.
        _isShowing = false;

        // Time is restored only when ShowInternal paused it, using the same DoPause flag.
        if (_tutorial.DoPause)
        {
            if (_tutorial.SlowMotionAfterTutorial)
            {
                TimeManager.RestoreTimeFlow();
                unslowMotion.Play();
            }
            else
            {
                TimeManager.RestoreTimeFlow();
            }
        }

        if (_tutorial.TakeInput)
        {
            InputProvider.PopHandler(this);
            // Jump is one of the buttons that closes the panel; it is reset here after the handler
            // is popped.
            InputProvider.Jump.SilentReset();
        }

        // Set tween to empty or even tween for better effect
        _fadeTween = Zalvavia.Tween.From(canvasGroup.alpha).To(0f).ForTime(0.25f)
            .UnscaledTime()
            .Callback(Cleanup);

        // Move camera back
        ScreenUtility.RestoreCameraOffset();


        // Cleanup runs from the tween callback, so the lines and video stay visible until the 0.25
        // s fade-out ends.
        Zalvavia.TweenUtility.TweenAlpha(canvasGroup, _fadeTween);
    }


    /// <summary>
    /// Clears fields and sets their states to inactive.
    /// </summary>
    void Cleanup()
    {
        // Do the necessities
        for (var i = 0; i < lineFields.Length; ++i)
        {
            // Clear texts
            lineFields[i].text = "";

            // Hide lines
            lineObjects[i].SetActive(false);

            // Hide axis views
            axisViews[i].gameObject.SetActive(false);
        }

        videoPlayer.Stop();
        videoPlayer.gameObject.SetActive(false);
    }


    /// <summary>
    /// Starts showing lines.
    /// </summary>
    void StartShowingContent()
    {
        _lineToShow = 0;

        ShowLine();
        Proceed();
    }


    /// <summary>
    /// Shows the next line after delay.
    /// </summary>
    IEnumerator ShowNextLineAfterDelay()
    {
        yield return new WaitForSecondsRealtime(_delayBetweenLines);

        // The handle is cleared first, so Proceed does not treat this coroutine as still pending
        // and show the line twice.
        _delayedShowCor = null;

        ShowLine();
        Proceed();
    }


    /// <summary>
    /// Allows seeing the next line or lines and input.
    /// </summary>
    void Proceed()
    {
        // A pending reveal means the player pressed to skip. The wait is cancelled and that line
        // is shown immediately.
        if (_delayedShowCor != null)
        {
            StopCoroutine(_delayedShowCor);
            _delayedShowCor = null;

            ShowLine();
        }

        // Go to the next line
        _lineToShow++;

        if (_lineToShow > _lines.Count)
        {
            return;
        }

        _delayedShowCor = StartCoroutine(ShowNextLineAfterDelay());
    }


    IEnumerator PreShowCont()
    {
        // The indicator appears 0.4 s after the continue step, and input unlocks 0.4 s after that.
        yield return new WaitForSecondsRealtime(0.4f);

        ShowContinueIndicator();

        yield return new WaitForSecondsRealtime(0.4f);

        _inputLocked = false;
    }


    void ShowLine()
    {
        // Do not show if this line we are trying to show is the last (the one saying continue)
        if (_lineToShow == _lines.Count)
        {
            // The continue step reveals no text, so it only starts the indicator sequence.
            StartCoroutine(PreShowCont());

            return;
        }
        else
        {
            lineEffects[_lineToShow].Play();
            lineFields[_lineToShow].enabled = true;
        }

        // Show axis view
        if (_axis1Line == _lineToShow && _tutorial.Axis1)
        {
            axisViews[_lineToShow].gameObject.SetActive(true);
            axisViews[_lineToShow].Axis = _tutorial.Axis1;
        }

        if (_axis2Line == _lineToShow && _tutorial.Axis2)
        {
            axisViews[_lineToShow].gameObject.SetActive(true);
            axisViews[_lineToShow].Axis = _tutorial.Axis2;
        }
    }


    /// <summary>
    /// Shows the indicator that a player can continue the game.
    /// </summary>
    void ShowContinueIndicator()
    {
        continueIndicator.SetActive(true);
        continueIndicatorFX.Play();
    }


    #endregion



    #region IInputHandler implementation

    void Update()
    {
        // This runs every frame, whatever the input handler stack holds, so the map hint can close
        // even without the panel.
        if (_showingMapHint && InputProvider.Map.IsPressed)
        {
            _showingMapHint = false;
            mapHint.Hide();
        }
    }


    /// <summary>
    /// Before locking player allow going to the next line.
    /// </summary>
    public void OnInputUpdated(InputProvider inputProvider)
    {
        // Proceed to showing different contents if not locked
        if (_inputLocked)
        {
            // While locked, any of the four buttons reveals the next line, but only before the
            // continue step. Later presses are ignored until unlock.
            if ((InputProvider.Cancel.IsPressed ||
                 InputProvider.Submit.IsPressed ||
                 InputProvider.CancelUI.IsPressed ||
                 InputProvider.Jump.IsPressed) &&
                _lineToShow < _lines.Count)
            {
                Proceed();
                return;
            }
        }

        // Skip the tutorial entirely
        else
        {
            // After unlock, either submit-style buttons or the required axis can close the panel,
            // depending on the tutorial's flags.
            if (_tutorial.CanProceedWithSubmitActions)
            {
                if (InputProvider.Cancel.IsPressed ||
                    InputProvider.Submit.IsPressed ||
                    InputProvider.CancelUI.IsPressed ||
                    InputProvider.Jump.IsPressed)
                {
                    FadeOut();
                }
            }

            if (_tutorial.CanProceedWithSpecifiedAxis && _requiredAxis && _requiredAxis.IsPressed)
            {
                FadeOut();
            }
        }
    }


    public void OnStartedHandlingInput()
    {
    }


    public void OnStoppedHandlingInput()
    {
    }

    #endregion


    #region Special Case Handling - Prologue1

    void OnPlayerTakenDamage(PlayerTakenDamageEvent e)
    {
        var activeSceneID = LevelManager.ActiveSceneID;
        // The heal hint is considered only in these four prologue scene IDs.
        if (activeSceneID == "prologue1" ||
            activeSceneID == "prologue2" ||
            activeSceneID == "prologue3" ||
            activeSceneID == "prologuecavesecret")
        {
            var hp = LevelManager.Player.Health;
            // The hint needs health at least 3 below maximum and enough rage for the BaseRageCost
            // value on the player's blackboard. For example, with max 10, health 7 qualifies and
            // health 8 does not.
            if (hp.CurrentValue <= hp.MaxValue - 3 &&
                LevelManager.Player.Rage.CurrentValue >= LevelManager.Player.GetComponent<NodeCanvas.Framework.Blackboard>().GetVariableValue<int>("BaseRageCost"))
            {
                // The listener is removed once the condition holds, even when the hint is then
                // suppressed.
                EventCenter.RemoveListener<PlayerTakenDamageEvent>(OnPlayerTakenDamage);

                // suppress hint if the player has healed at least once. e.g. if the player died in the combat
                // encounter they've gone through the tutorial
                if (PlayerProfile.Current.healedAtLeastOnce)
                {
                    return;
                }

                healHint.Show();
            }
        }
    }


    void OnSkillUsed(PlayerUsedSkillEvent e)
    {
        if (e.skill.name == "Heal")
        {
            healHint.Hide();
            EventCenter.RemoveListener<PlayerUsedSkillEvent>(OnSkillUsed);
            // Saving the flag means a later Start skips registering both heal listeners.
            PlayerProfile.Current.healedAtLeastOnce = true;
            SaveSystem.SavePlayerProfile();
        }
    }


    #endregion

    
    #region Map

    public void ShowMapHint()
    {
        StartCoroutine(ShowHint());
    }


    IEnumerator ShowHint()
    {
        // This wait uses scaled time, unlike the real-time waits elsewhere.
        yield return new WaitForSeconds(0.47f);

        // The flag is checked after the wait, so several calls during the wait show the hint once.
        // Only this coroutine sets the flag.
        if (_shownMapHintThisScene)
            yield break;

        _shownMapHintThisScene = true;
        mapHint.Show();
        _showingMapHint = true;
    }
       

    #endregion
}
