/*
 * Checkpoint interaction menu that hides the bottom-left controls display while it is open. It
 * marks the mastery, skills and runes buttons with an exclamation when the current profile has
 * unchecked entries of that kind.
 */
using UnityEngine;

namespace Zalvavia.UI
{
    public class CheckpointMenu : InteractionMenu<Checkpoint>
    {
        [SerializeField]
        private ItemUI masteryBtn, skillsBtn, runesBtn;

        public override void Open()
        {
            IngameControlsDisplay.CanBotLeftBeShown = false;

            masteryBtn.SetExclaim(PlayerProfile.Current.hasUncheckedMasteries);
            skillsBtn.SetExclaim(PlayerProfile.Current.hasUncheckedSkills);
            runesBtn.SetExclaim(PlayerProfile.Current.hasUcheckedRunes);
            
            base.Open();
        }

        public override void Close()
        {
            base.Close();
            IngameControlsDisplay.CanBotLeftBeShown = true;
        }

        /// <summary>
        /// The marks are recomputed on every selection, so profile flag changes made while the menu
        /// is open appear on the next selection.
        /// </summary>
        public override void OnButtonSelect(MenuButton target)
        {
            masteryBtn.SetExclaim(PlayerProfile.Current.hasUncheckedMasteries);
            skillsBtn.SetExclaim(PlayerProfile.Current.hasUncheckedSkills);
            runesBtn.SetExclaim(PlayerProfile.Current.hasUcheckedRunes);
            
            base.OnButtonSelect(target);
        }
    }
}
