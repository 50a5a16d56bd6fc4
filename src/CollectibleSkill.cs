/*
 * Collecting a skill pickup runs the base collection, raises SkillAllocatedEvent with its skillID,
 * and shows an optional tutorial.
 */
using UnityEngine;

public class CollectibleSkill : Collectible
{
    [SerializeField] private string skillID;

    [SerializeField] private Tutorial collectTutorial;
    
    public override void Collect()
    {
        base.Collect();
        EventCenter.Invoke(new SkillAllocatedEvent(skillID));

        if (collectTutorial)
        {
            TutorialPresenter.Show(collectTutorial);
        }
    }
}
