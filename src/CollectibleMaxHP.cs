/*
 * Life-shard pickup: it increments the profile's shard count, saves, raises an event and shows the
 * collected popup, without the base hint.
 */
using TMPro;
using UnityEngine;

public class CollectibleMaxHP : Collectible
{
    public override string Description => base.Description ?? "";

    public override void Collect()
    {
        CollectGlobal();
    }

    public static void CollectGlobal()
    {
            PlayerProfile.Current.lifeShardsCollected++;
            SaveSystem.SavePlayerProfile();

            EventCenter.Invoke(new LifeShardCollectedEvent());
            HintPresenter.ShowItemCollected(RewardKind.MaxHP);
    }
}
