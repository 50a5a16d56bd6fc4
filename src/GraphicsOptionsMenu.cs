/*
 * Drives the graphics options rows by GameObject name. Selecting a row records it. A horizontal
 * press or a submit changes the frame rate mode, the FPS display or the display mode in
 * PlayerPreferences, and then all labels are rewritten. Horizontal input acts once per press
 * through ConsumePressedTrigger, with no repeat while held. The resolution row is handled by its
 * Button's own submit instead, and its label only shows the stored width and height.
 */
using System;
using Zalvavia;
using Zalvavia.Input;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

public class GraphicsOptionsMenu : UIMenu
{
    [SerializeField] private LocalizedString offAndFPSCapString;
    [SerializeField] private LocalizedString windowedString;
    [SerializeField] private LocalizedString fullscreenString;
    [SerializeField] private LocalizedString borderlessString;
    [SerializeField] private LocalizedString onString;
    [SerializeField] private LocalizedString offString;
    [SerializeField] private TMP_Text vsyncTextField;
    [SerializeField] private TMP_Text fpsTextField;
    [SerializeField] private TMP_Text resolutionTextField;
    [SerializeField] private TMP_Text displayModeTextField;

    [SerializeField] private Transform selectedButton;
    [SerializeField] private Audio.AudioEffect onArrowsPressed;
    public override void Open()
    {
        base.Open();
        UpdateView();
    }

    public override void OnButtonSelect(MenuButton target)
    {
        selectedButton = target.transform;
    }
    
    public override void OnInputUpdated(InputProvider inputProvider)
    {
        base.OnInputUpdated(inputProvider);

        // Consuming the trigger gives one step per tap. The arrow sound plays for every row,
        // including rows that OnSubmit does not handle.
        if (InputProvider.Horizontal.ConsumePressedTrigger())
        {
            if (selectedButton.name == "ResolutionBTN")
            {
                selectedButton.GetComponent<Button>().OnSubmit(null);
            }
            else
            {
                OnSubmit();
            }
            onArrowsPressed.Play();
        }
    }

    private void OnSubmit()
    {
        switch (selectedButton.name)
        {
            case "VsyncBTN":
                ModifyVSync();
                break;
            case "ShowFPSBTN":
                ModifyFPSDisplay();
                break;
            case "DisplayModeBTN":
                ModifyDisplayMode();
                break;
        }
    }
    void ModifyDisplayMode()
    {
        // X axis - move by +1 or -1
        var newIndex = (int)PlayerPreferences.displayMode + (InputProvider.Horizontal.DigitalValue >= 0 ? 1 : -1);

        // wrap around
        if (newIndex < 0)
        {
            // Stepping left from the first value wraps to the last. The count minus one is used as
            // the last value, which relies on the enum values running from 0 without gaps.
            newIndex = Enum.GetValues(typeof(GameDisplayMode)).Length - 1;
        }
        else if (!Enum.IsDefined(typeof(GameDisplayMode), newIndex))
        {
            // Stepping past the last defined value wraps to 0, so a right step on the last mode
            // returns to the first.
            newIndex = 0;
        }

        PlayerPreferences.displayMode = (GameDisplayMode)newIndex;

        UpdateView();
    }

    void ModifyFPSDisplay()
    {
        PlayerPreferences.showFPS = !PlayerPreferences.showFPS;
        UpdateView();
    }

    void ModifyVSync()
    {
        // X axis - move by +1 or -1
        var newIndex = (int)PlayerPreferences.frameRateMode + (InputProvider.Horizontal.DigitalValue >= 0 ? 1 : -1);

        // wrap around
        if (newIndex < 0)
        {
            // Same wrap as the display mode: a left step from 0 goes to the last FrameRateMode
            // value.
            newIndex = Enum.GetValues(typeof(FrameRateMode)).Length - 1;
        }
        else if (!Enum.IsDefined(typeof(FrameRateMode), newIndex))
        {
            newIndex = 0;
        }

        PlayerPreferences.frameRateMode = (FrameRateMode)newIndex;

        UpdateView();
    }



    protected override void OnButtonSubmit(MenuButton target)
    {
        OnSubmit();
    }
    
    private void UpdateView()
    {
        // Capped shows the combined off-and-cap label. A value not listed keeps the current text.
        vsyncTextField.text = PlayerPreferences.frameRateMode switch
        {
            FrameRateMode.Capped => offAndFPSCapString.GetLocalizedString(),
            FrameRateMode.SyncEveryVBlank => onString.GetLocalizedString(),
            FrameRateMode.Unlimited => offString.GetLocalizedString(),
            _ => vsyncTextField.text
        };
        fpsTextField.text = PlayerPreferences.showFPS ? onString.GetLocalizedString() : offString.GetLocalizedString();
        displayModeTextField.text = GetDisplayModeValueString(PlayerPreferences.displayMode);

        // Shows the stored preference values, e.g. "1920 x 1080".
        resolutionTextField.text = PlayerPreferences.gameResolutionWidth + " x " + PlayerPreferences.gameResolutionHeight;
    }

    /// <summary>
    /// Throws for any value outside the three listed modes.
    /// </summary>
    private string GetDisplayModeValueString(GameDisplayMode mode)
        => mode switch
        {
            GameDisplayMode.Fullscreen => fullscreenString.GetLocalizedString(),
            GameDisplayMode.Borderless => borderlessString.GetLocalizedString(),
            GameDisplayMode.Window => windowedString.GetLocalizedString(),
            _ => throw new ArgumentOutOfRangeException(nameof(mode), mode, null)
        };


}
