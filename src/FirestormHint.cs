/*
 * Trigger that, once the RECEIVED_SWORD flag is set, puts Firestorm into a skill slot on entry if
 * it is missing, then shows a worldspace hint. Leaving hides the hint. Using Firestorm while
 * inside hides the hint, unsubscribes and deactivates the trigger.
 */
using System;
using UnityEngine;

public class FirestormHint : Trigger
{
    [SerializeField]
    private WorldspaceHint _hintUI;

    private bool _inside;

    private void Awake()
    {
        EventCenter.AddListener<PlayerUsedSkillEvent>(OnUseSkill);
    }

    protected override void OnEntered(GameObject obj)
    {
        if (!PlayerProfile.HasWorldFlag("RECEIVED_SWORD"))
            return;

        if (PlayerProfile.Current.skillSlots[0] != "Firestorm" &&
            PlayerProfile.Current.skillSlots[1] != "Firestorm")
        {
            // Fills slot 0 when it is empty, otherwise overwrites slot 1, then tells listeners the
            // assignment changed.
            if (string.IsNullOrEmpty(PlayerProfile.Current.skillSlots[0]))
                PlayerProfile.Current.skillSlots[0] = "Firestorm";
            else
                PlayerProfile.Current.skillSlots[1] = "Firestorm";
            EventCenter.Invoke(new SkillAssignmentModifiedEvent());
        }

        _hintUI.Show();
    }

    protected override void OnExited(GameObject obj)
    {
        if (!PlayerProfile.HasWorldFlag("RECEIVED_SWORD"))
            return;

        _hintUI.Hide();
    }

    private void OnUseSkill(PlayerUsedSkillEvent e)
    {
        if (e.skill.ID.Equals("Firestorm", StringComparison.OrdinalIgnoreCase) && TargetInside)
        {
            _hintUI.Hide();
            EventCenter.RemoveListener<PlayerUsedSkillEvent>(OnUseSkill);
            gameObject.SetActive(false);
        }

    }
}
