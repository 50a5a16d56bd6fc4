/*
 * Singleton confirmation popup for a rebind conflict. Showing it sets the localised message,
 * stores the apply and revert callbacks, and opens the window. Apply and Revert close the window
 * and then run the matching stored callback. Each show replaces the callbacks from the previous
 * one.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Localization;

public class UIDuplicateBindHandler : Singleton<UIDuplicateBindHandler>
{
    [SerializeField] private TMP_Text text;
    [SerializeField] private UIMenu popupWindow;

    [SerializeField] private LocalizedString localisedStringAlreadyBound;
    
    private Action _onApply;
    private Action _onRevert;

    public static void ShowBindOverridePopup(InputBinding newBind, string conflictingAction,
        Action onApply, Action onRevert)
    {
        Instance.text.text = Instance.localisedStringAlreadyBound.GetLocalizedString();
        Instance._onApply = onApply;
        Instance._onRevert = onRevert;
        Instance.popupWindow.Open();
    }

    public void Revert()
    {
        popupWindow.Close();
        // The callback runs after the window is closed, so it can open other UI without this popup
        // still being shown.
        _onRevert();
    }
    
    public void Apply()
    {
        popupWindow.Close();
        _onApply();
    }
}
