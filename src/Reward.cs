/*
 * Holds one configured reward and, when granted, sends it down the collection path for its kind.
 * Money earned while a trial is running is banked on that trial instead of being collected at
 * once.
 */
using System;
using UnityEngine;

[Serializable]
public class Reward
{
    [SerializeField]
    private RewardKind kind;

    [SerializeField]
    private string itemID;

    [SerializeField]
    private int amount;
    
    /// <summary>
    /// Looked up from kind and itemID on every access.
    /// </summary>
    public ItemData ItemData => ItemDatabase.GetItemData(kind, itemID);
    public int Amount => amount;

    public void Grant()
    {
        switch (kind)
        {
            case RewardKind.Money:
                // While a trial runs, money is added to that group's MoneyDropsAccumulated, which
                // the group drops as pickups when the trial is won or when asked to.
                if (TrialGroup.CurrentRunning)
                    TrialGroup.CurrentRunning.MoneyDropsAccumulated += amount;
                else
                    EventCenter.Invoke(new CurrencyCollectedEvent(amount));
                break;
            case RewardKind.Rune:
                CollectibleRune.CollectGlobal(itemID);
                break;
            case RewardKind.Skill:
                EventCenter.Invoke(new SkillAllocatedEvent(itemID));
                HintPresenter.ShowItemCollected(RewardKind.Skill, itemID);
                break;
            case RewardKind.MaxHP:
                CollectibleMaxHP.CollectGlobal();
                break;
            case RewardKind.MaxMana:
                CollectibleMaxMana.CollectGlobal();
                break;
            case RewardKind.RuneSlot:
                CollectibleRuneSlot.CollectGlobal();
                break;
            case RewardKind.Misc:
                CollectibleMisc.CollectGlobal(itemID);
                break;
            case RewardKind.SkillPoint:
                CollectibleSkillPoint.CollectGlobal();
                break;
            default:
                // A kind with no case here throws.
                throw new ArgumentOutOfRangeException();
        }
    }
}
