/*
 * On Start, resets the current save profile, chooses the UI locale, then fires one of two
 * inspector-wired event lists. If no language code is saved, or the saved code matches no
 * available locale, the language is derived from the operating system language and saved;
 * otherwise the saved code is applied. Fonts are then refreshed for the resulting code. Last, the
 * static Credits flag picks onCredits or onNonFirstLaunch, and the flag is cleared after use so it
 * affects one Start only.
 */
using UltEvents;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public class FirstLaunchManager : Singleton<FirstLaunchManager>
{
    [SerializeField] private UltEvent onNonFirstLaunch;
    [SerializeField] private UltEvent onCredits;
    [SerializeField] private MenuButton extrasBtn;
    /// <summary>
    /// Public and static, so other code can set it; Start reads it once and clears it after
    /// invoking onCredits.
    /// </summary>
    public static bool Credits = false;

    private void AutoDetectLanguage()
    {
        var code = "en";
        // Maps the system language to a locale code. For example, Belarusian gives "ru", and any
        // language not listed leaves the initial "en".
        switch (Application.systemLanguage)
        {
            case SystemLanguage.English:
                code = "en";
                break;
            case SystemLanguage.Russian:
            case SystemLanguage.Belarusian:
                code = "ru";
                break;
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
                code = "zh";
                break;
            case SystemLanguage.Japanese:
                code = "ja";
                break;
            case SystemLanguage.Korean:
                code = "ko";
                break;
            // default: keep English
        }

        SetLocale(code);
        SaveLocale();

    }

    private void SetLocale(string code)
    {
        // Falls back to "en" when the code has no locale. If neither exists, the selected locale
        // is left as it was.
        var desired = LocalizationSettings.AvailableLocales.GetLocale(code) 
                      ?? LocalizationSettings.AvailableLocales.GetLocale("en");
        if (desired != null) LocalizationSettings.SelectedLocale = desired;
    }

    private void SaveLocale()
    {
        // Saves the code of the locale actually selected, which is "en" when the detected code had
        // no locale.
        PlayerPreferences.languageCode = LocalizationSettings.SelectedLocale.Identifier.Code;
    }

    private void Start()
    {
        SaveSystem.ResetCurrentProfile();
        
        // The lookup result is tested with Unity object truthiness, so a saved code with no
        // matching locale takes the auto-detect path, just like an empty code.
        if (string.IsNullOrEmpty(PlayerPreferences.languageCode) ||
            !LocalizationSettings.AvailableLocales.GetLocale(PlayerPreferences.languageCode))
        {
            // first ever run - auto-pick & save
            AutoDetectLanguage();
        }
        else
        {
            // normal run - just apply
            SetLocale(PlayerPreferences.languageCode);
        }
        
        // On the auto-detect path, this reads the code that SaveLocale has just written.
        PlayerPreferences.ForceUpdateFonts(PlayerPreferences.languageCode);

        if (Credits)
        {
            onCredits.Invoke();
            Credits = false;
        }
        else
        {
            onNonFirstLaunch.Invoke();
        }
    }
}
