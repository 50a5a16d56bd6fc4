/*
 * Rune slot pickup: it adds one artifact slot with a cap of five, so 5 stays 5, then saves, shows
 * the popup and raises an event.
 */
using System.Linq;
using TMPro;
using UnityEngine;

public class CollectibleRuneSlot : Collectible
{
    public override void Collect()
    {
        CollectGlobal();
    }

    public static void CollectGlobal()
    {
        PlayerProfile.Current.maxArtifactSlots = Mathf.Min(5, PlayerProfile.Current.maxArtifactSlots + 1);
        SaveSystem.SavePlayerProfile();

        HintPresenter.ShowItemCollected(RewardKind.RuneSlot);

        EventCenter.Invoke<RuneSlotCollectedEvent>();
    }
}
