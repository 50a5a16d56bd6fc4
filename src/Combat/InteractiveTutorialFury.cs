/*
 * Begin opens the skill menu locked open with the tutorial showing; every skill-assignment event
 * is checked, and once fury effect slot A holds a non-default value the tutorial hides and the
 * menu may close again.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Combat
{
    public class InteractiveTutorialFury : MonoBehaviour
    {
        [SerializeField] 
        private SkillUIManager skillMenu;
        [SerializeField] 
        private Tutorial tutorial;
        [UsedImplicitly]
        public void Begin()
        {
            skillMenu.Open();
            tutorial.Show();
            EventCenter.AddListener<SkillAssignmentModifiedEvent>(OnSomeSkillAssigned);
            skillMenu.PreventClosing = true;
            skillMenu.InitSelectionToFirstNonEquipped();
        }

        void OnSomeSkillAssigned(SkillAssignmentModifiedEvent e)
        {
            if (PlayerProfile.Current.FuryModeEffectA != default)
            {
                TutorialPresenter.HideCurrent();
                skillMenu.PreventClosing = false;
            }
        }
    }
}
