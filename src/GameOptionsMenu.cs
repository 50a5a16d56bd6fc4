/*
 * Drives an options menu whose rows are identified by their GameObject names. Selecting a row
 * records it and adjusts a background shade. A horizontal press or a submit changes the matching
 * PlayerPreferences value, and UpdateView then rewrites every value label. While the horizontal
 * axis is held, steps repeat at most every 0.25 seconds of real time. The shade alpha seen at Open
 * is remembered, so the shade can fade back after the brightness row fades it out and is restored
 * on Close. Outside the main menu, the selected row also decides whether the in-game controls
 * display may show its bottom-left part.
 */
using System;
using Zalvavia;
using Zalvavia.Input;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public class GameOptionsMenu : UIMenu
{
    [SerializeField] private LocalizedString controlsShowAllString;
    [SerializeField] private LocalizedString controlsNoneString;
    [SerializeField] private LocalizedString controlsOnlySkillsString;

    [SerializeField] private LocalizedString swapModeHoldForPrimaryString;
    [SerializeField] private LocalizedString swapModeHoldForSecondaryString;
    [SerializeField] private LocalizedString swapModePressString;

    [SerializeField] private LocalizedString onString;
    [SerializeField] private LocalizedString offString;

    [SerializeField] private LocalizedString shakeLowString;
    [SerializeField] private LocalizedString shakeNormalString;
    
    [SerializeField] private LocalizedString brightnessNormalString;

    [SerializeField] private TMP_Text controlsDisplayModeTextField;
    [SerializeField] private TMP_Text screenshakeTextField;
    [SerializeField] private TMP_Text languageTextField;
    [SerializeField] private TMP_Text tutorialsTextField;
    [SerializeField] private TMP_Text weaponSwapModeTextField;
    [SerializeField] private TMP_Text typingSoundsField;
    [SerializeField] private TMP_Text brightnessTextField;

    [SerializeField] private Image shade;
    
    [SerializeField] private Transform selectedButton;
    [SerializeField] private Audio.AudioEffect onArrowsPressed;
    /// <summary>
    /// Real time of the last accepted horizontal step. A value of 0 means the axis was released, so
    /// the next press is accepted at once.
    /// </summary>
    private float _lastTimeHorSubmitted;
    /// <summary>
    /// The running shade fade. It is stopped before any new fade and on Close, so two tweens never
    /// drive the alpha at the same time.
    /// </summary>
    private Tween<float> _bgTween;
    private float shadeBaseAlpha;
    public override void Open()
    {
        // remember whatever the prefab/menu had (usually 0)
        if (shade) shadeBaseAlpha = shade.color.a;
        
        base.Open();
        UpdateView();
    }

    public override void OnButtonSelect(MenuButton target)
    {
        selectedButton = target.transform;
        // The brightness row fades the shade to alpha 0; every other row fades it back to the
        // alpha remembered at Open.
        if (target.name == "BrightnessBTN")
        {
            FadeBGOut();
        }
        else
        {
            FadeBGIn();
        }

        // In the main menu, the in-game controls display flag is left untouched.
        if (LevelManager.IsMainMenu)
        {
            return;
        }

        if (target.name == "ControlsDisplayBTN")
        {
            IngameControlsDisplay.CanBotLeftBeShown = true;
        }
        else
        {
            IngameControlsDisplay.CanBotLeftBeShown = false;
        }
    }

    void FadeBGOut()
    {
        if (!shade) return;
        if (_bgTween) _bgTween.Stop();
        // Fades from the current alpha over 0.3 s on unscaled time, so Time.timeScale does not
        // affect it, and an interrupted fade carries on from where it stopped.
        _bgTween = Tween<float>.From(shade.color.a)
            .To(0f)
            .UnscaledTime()
            .ForTime(0.3f);

        TweenUtility.TweenAlpha(shade, _bgTween);
    }

    void FadeBGIn()
    {
        if (!shade) return;
        if (_bgTween) _bgTween.Stop();

        // No tween starts when the alpha already equals its base value, e.g. when moving between
        // two rows other than brightness.
        if (!Mathf.Approximately(shade.color.a, shadeBaseAlpha))
        {
            _bgTween = Tween<float>.From(shade.color.a)
                .To(shadeBaseAlpha)
                .UnscaledTime()
                .ForTime(0.3f);

            TweenUtility.TweenAlpha(shade, _bgTween);
        }
    }



    public override void Close()
    {
        base.Close();

        // stop any tween and restore the alpha we saw at Open()
        if (_bgTween) _bgTween.Stop();

        if (shade)
        {
            // Sets the remembered alpha at once, undoing any partial fade left behind when the
            // tween was stopped.
            shade.color = shade.color.WithA(shadeBaseAlpha);
        }
        
        if (!LevelManager.IsMainMenu)
        {
            IngameControlsDisplay.CanBotLeftBeShown = false;
        }


    }

    public override void OnInputUpdated(InputProvider inputProvider)
    {
        base.OnInputUpdated(inputProvider);

        // Releasing the axis resets the timer so a fresh press acts at once. While the axis is
        // held, a step accepted at 10.0 s blocks further steps until 10.25 s.
        if (!InputProvider.Horizontal.IsPressed)
        {
            _lastTimeHorSubmitted = 0;
        }

        if (InputProvider.Horizontal.IsPressed)
        {
            if (_lastTimeHorSubmitted + 0.25f > Time.realtimeSinceStartup) return;
            _lastTimeHorSubmitted = Time.realtimeSinceStartup;


            OnSubmit();
            onArrowsPressed.Play();

            // OnSubmit has no case for the language row, so only this button's own submit changes
            // anything there.
            if (selectedButton.name == "LanguageBTN")
            {
                selectedButton.GetComponent<MenuButton>().OnSubmit(null);
            }
        }
    }

    private void OnSubmit()
    {
        // A row name not listed falls through and nothing changes.
        switch (selectedButton.name)
        {
            case "ControlsDisplayBTN":
                ModifyControlsDisplayMode();
                break;
            case "ScreenshakeBTN":
                ModifyScreenshake();
                break;
            case "TutorialsBTN":
                ModifyTutorials();
                break;
            case "WeaponSwapModeBTN":
                ModifyWeaponSwapMode();
                break;
            case "BrightnessBTN":
                ModifyBrightness();
                break;
            case "TypingSoundsBTN":
                ModifyTypingSounds();
                break;
        }
    }

    /// <summary>
    /// Keeps the result in 0..max-1 even for negative input. For example, Wrap(-1, 3) = ((-1 % 3) +
    /// 3) % 3 = 2, and Wrap(3, 3) = 0.
    /// </summary>
    private int Wrap(int value, int max) => ((value % max) + max) % max;

    private void ModifyScreenshake()
    {
        // Cycles through 0, 1 and 2; a left step from 0 goes to 2. A DigitalValue of 0 counts as a
        // right step, so a plain submit moves forward.
        PlayerPreferences.screenshakeIntensity =
            Wrap(PlayerPreferences.screenshakeIntensity + (InputProvider.Horizontal.DigitalValue >= 0 ? 1 : -1), 3);

        UpdateView();
    }

    private void ModifyTutorials()
    {
        PlayerPreferences.showTutorials = !PlayerPreferences.showTutorials;

        UpdateView();
    }

    private void ModifyWeaponSwapMode()
    {
        // A DigitalValue of 0 counts as forward, matching the other rows.
        PlayerPreferences.weaponSwapMode = InputProvider.Horizontal.DigitalValue >= 0
            ? PlayerPreferences.weaponSwapMode.GetNext()
            : PlayerPreferences.weaponSwapMode.GetPrevious();

        UpdateView();
    }
    
    private void ModifyTypingSounds()
    {
        PlayerPreferences.playTypingSounds = !PlayerPreferences.playTypingSounds;

        UpdateView();
    }

    private void ModifyControlsDisplayMode()
    {
        PlayerPreferences.controlsIngameDisplayMode = InputProvider.Horizontal.DigitalValue >= 0
            ? PlayerPreferences.controlsIngameDisplayMode.GetNext()
            : PlayerPreferences.controlsIngameDisplayMode.GetPrevious();

        UpdateView();
    }
    
    private void ModifyBrightness()
    {
        // Clamped rather than wrapped: a right step at 5 stays at 5, and a left step at -5 stays
        // at -5.
        PlayerPreferences.brightness = Mathf.Clamp(InputProvider.Horizontal.DigitalValue >= 0 ? PlayerPreferences.brightness + 1 : PlayerPreferences.brightness - 1, -5, 5);

        UpdateView();
    }

    /// <summary>
    /// A submit takes the same path as a horizontal press; the direction comes from the current
    /// horizontal DigitalValue.
    /// </summary>
    protected override void OnButtonSubmit(MenuButton target)
    {
        OnSubmit();
    }

    private void UpdateView()
    {
        controlsDisplayModeTextField.text = GetControlsDisplayModeString(PlayerPreferences.controlsIngameDisplayMode);
        tutorialsTextField.text = PlayerPreferences.showTutorials ? onString.GetLocalizedString() : offString.GetLocalizedString();

        // Any intensity other than 0 or 1 is shown with the normal label.
        screenshakeTextField.text = PlayerPreferences.screenshakeIntensity switch
        {
            0 => offString.GetLocalizedString(),
            1 => shakeLowString.GetLocalizedString(),
            _ => shakeNormalString.GetLocalizedString(),
        };
        
        languageTextField.text = LocalizationSettings.SelectedLocale.LocaleName;
        
        // Nonzero values are shown signed, e.g. 3 as "+3" and -2 as "-2". Zero shows the localized
        // normal label.
        brightnessTextField.text = PlayerPreferences.brightness != 0 ? PlayerPreferences.brightness >= 0 ? "+" + PlayerPreferences.brightness : $"{PlayerPreferences.brightness}" : brightnessNormalString.GetLocalizedString();
        weaponSwapModeTextField.text = GetWeaponSwapModeString(PlayerPreferences.weaponSwapMode);
        typingSoundsField.text = PlayerPreferences.playTypingSounds ? onString.GetLocalizedString() : offString.GetLocalizedString();
    }

    private string GetControlsDisplayModeString(ControlsIngameDisplayMode mode)
    {
        return mode switch
        {
            ControlsIngameDisplayMode.ShowAll => controlsShowAllString.GetLocalizedString(),
            ControlsIngameDisplayMode.ShowOnlySkills => controlsOnlySkillsString.GetLocalizedString(),
            _ => controlsOnlySkillsString.GetLocalizedString(),
        };
    }

    /// <summary>
    /// Throws for any value outside the three listed modes; the exception would come out of
    /// UpdateView.
    /// </summary>
    private string GetWeaponSwapModeString(WeaponSwapMode mode)
        => mode switch
        {
            WeaponSwapMode.Press => swapModePressString.GetLocalizedString(),
            WeaponSwapMode.HoldForPrimary => swapModeHoldForPrimaryString.GetLocalizedString(),
            WeaponSwapMode.HoldForSecondary => swapModeHoldForSecondaryString.GetLocalizedString(),
            _ => throw new ArgumentOutOfRangeException(nameof(mode), mode, null)
        };
}
