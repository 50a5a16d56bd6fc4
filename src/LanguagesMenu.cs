/*
 * Each time the menu opens, it builds one button per available locale, skipping a few locale
 * codes. It then selects the button for the current locale, or the first button if none matches.
 * Submitting a button saves its code as the language preference, waits for localization to
 * initialize plus one more frame, and broadcasts a LanguageChangedEvent. It then opens a note
 * dialog, and closing that dialog also closes this menu.
 */
using System.Collections;
using System.Collections.Generic;
using Zalvavia;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

public class LanguagesMenu : UIMenu
{
    private const bool ENGLISH_ONLY = false;

    [SerializeField] private MenuButton languageButtonPrefab;
    [SerializeField] private Transform buttonsContainer;
    [SerializeField] private UIMenu languageNoteDialog;
    [SerializeField] private MenuButton languageNoteOk;

    private readonly List<MenuButton> _buttons = new();

    public override void Open()
    {
        // Cleared before the rebuild, because InitUI adds fresh buttons on every open.
        _buttons.Clear();
        base.Open();
        
        InitUI();

        SelectCurrentOrDefault();
    }

    public override void Close()
    {
        base.Close();
        // Removes the listener added after a submit, so a later submit does not add a second one.
        languageNoteDialog.onClose.RemoveListener(Close);
    }

    void SelectCurrentOrDefault()
    {
        foreach (var button in _buttons)
        {
            if (LocalizationSettings.SelectedLocale.Identifier.Code == button.CustomData)
            {
                button.Select();
                return;
            }
        }

        // Assumes at least one button exists; with none, this index fails.
        _buttons[0].Select();
    }

    private void InitUI()
    {
        buttonsContainer.DestroyAllChildren();
        var locales = LocalizationSettings.AvailableLocales.Locales;

        for (var i = 0; i < locales.Count; i++)
        {
            var locale = locales[i];
            // These codes get no button.
            switch (locale.Identifier.Code)
            {
                case "cs":
                case "pl":
                case "tr":
                    continue;
            }

            var langBtn = Instantiate(languageButtonPrefab, buttonsContainer);
            _buttons.Add(langBtn);

            langBtn.SetTextIfAvailable(locale.LocaleName);
            // CustomData holds the locale code that selection and submit compare against.
            langBtn.CustomData = locale.Identifier.Code;
        }
    }

    protected override void OnButtonSubmit(MenuButton target)
    {
        // Ignores buttons whose sibling index is at or past the number of available locales.
        if (target.transform.GetSiblingIndex() >= LocalizationSettings.AvailableLocales.Locales.Count) return;

        // Only the preference is written here; this method does not select the locale itself.
        PlayerPreferences.languageCode = target.CustomData;
        StartCoroutine(WaitUntilLanguageSet());
    }

    private IEnumerator WaitUntilLanguageSet()
    {
        yield return LocalizationSettings.InitializationOperation;
        // Waits one more frame after initialization before announcing the change.
        yield return null;
        EventCenter.Invoke<LanguageChangedEvent>();
        
        // The menu closes once the language note that follows is closed.
        languageNoteDialog.onClose.AddListener(Close);
        languageNoteDialog.Open();
    }
}
