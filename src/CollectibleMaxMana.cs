/*
 * Mana-shard pickup: it increments the profile's count, saves, raises an event and shows the
 * collected popup instead of the base hint.
 */
using TMPro;
using UnityEngine;

public class CollectibleMaxMana : Collectible
{
    public override string Description => base.Description ?? "";

    public override void Collect()
    {
        CollectGlobal();
    }

    public static void CollectGlobal()
    {
        PlayerProfile.Current.manaShardsCollected++;
        SaveSystem.SavePlayerProfile();

        EventCenter.Invoke(new ManaShardCollectedEvent());
        HintPresenter.ShowItemCollected(RewardKind.MaxMana);
    }
}
