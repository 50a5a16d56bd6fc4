/*
 * Opens like any UIMenu, then shows discordBtn only when the selected locale code is exactly "en".
 */
using UnityEngine;
using UnityEngine.Localization.Settings;

public class FeedbackFormMenu : UIMenu
{
    [SerializeField]
    private MenuButton discordBtn;
    
    public override void Open()
    {
        base.Open();
        discordBtn.gameObject.SetActive(LocalizationSettings.SelectedLocale.Identifier.Code == "en");
    }
}
