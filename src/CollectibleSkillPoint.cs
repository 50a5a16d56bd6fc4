/*
 * Grants one skill point via SkillPointCollectedEvent and shows a hint; CollectGlobal does this
 * without a pickup instance.
 */
using UnityEngine;

public class CollectibleSkillPoint : Collectible
{
    public override void Collect()
    {
        CollectGlobal();
    }

    public static void CollectGlobal()
    {
        EventCenter.Invoke(new SkillPointCollectedEvent(1));
        HintPresenter.ShowItemCollected(RewardKind.SkillPoint);
    }
}
