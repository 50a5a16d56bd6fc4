/*
 * Shows the localized name of the spell in one skill slot beside its button and dims the button
 * when that slot is empty. It refreshes on start, on locale change and on every
 * SkillAssignmentModifiedEvent, weapon swaps included, and unsubscribes from both on destroy.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

namespace Zalvavia.Input {
  public class SkillNameView : MonoBehaviour {
    [SerializeField] private int       skillID;
    [SerializeField] private TMP_Text  text;
    [SerializeField] private Image     buttonImage;

    private void Start() {
      LocalizationSettings.SelectedLocaleChanged += OnLocaleChanged;
      EventCenter.AddListener<SkillAssignmentModifiedEvent>(UpdateView);
      UpdateView();
    }

    private void OnLocaleChanged(UnityEngine.Localization.Locale l) {
      UpdateView();
    }

    void OnDestroy() {
      LocalizationSettings.SelectedLocaleChanged -= OnLocaleChanged;
      EventCenter.RemoveListener<SkillAssignmentModifiedEvent>(UpdateView);
    }

    void UpdateView(SkillAssignmentModifiedEvent e = null) {
      // With the alt weapon the view reads two slots higher, matching the main and alt slot pairs
      // InputProvider binds; skillID 1 then reads slot 3.
      var id = LevelManager.Player.UsingAltWeapon ? skillID + 2 : skillID;

      var slot = PlayerProfile.Current.skillSlots[id];
      var active = !string.IsNullOrEmpty(slot);
      text.text = active ? SkillTree.GetDisplayNameForID(PlayerProfile.Current.skillSlots[id]) : string.Empty;
      if(buttonImage)
        buttonImage.color = active ? Color.white : Color.grey.WithA(.5f);
    }
  }
}
