/*
 * Collecting only raises a TrialItemCollectedEvent, without calling the base Collect.
 */
using UnityEngine;

public class CollectibleTrialItem : Collectible
{
    public override void Collect()
    {
        EventCenter.Invoke<TrialItemCollectedEvent>();
    }
}
