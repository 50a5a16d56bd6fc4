/*
 * Base behaviour for pickups that carry a localized name and description, an icon and a reward
 * kind. The ID is the GameObject name. Collect fills in and shows an optional hint with the icon
 * and name. For max-HP and max-mana types, it also adds shard progress.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Serialization;

public abstract class Collectible : MonoBehaviour
{
    [SerializeField] LocalizedString displayName;
    
    [FormerlySerializedAs("localizedDescription")]
    [SerializeField] protected LocalizedString description;

    [SerializeField] private Sprite icon;
    [SerializeField] private RewardKind type;
    [SerializeField] Hint collectHint;

    public string DisplayName => displayName.GetLocalizedString();
    public LocalizedString DisplayNameLocStr => displayName;

    /// <summary>
    /// An empty localized description gives an empty string.
    /// </summary>
    public virtual string Description => !description.IsEmpty ? description.GetLocalizedString() : string.Empty;
    public LocalizedString DescriptionLocStr => description;

    public Sprite Icon => icon;
    public string ID => name;
    public RewardKind Type => type;

    public virtual void Collect()
    {
        if (collectHint)
        {
            collectHint.text1override = null;
            collectHint.ItemIcon = icon;
            collectHint.text2override = displayName.GetLocalizedString();

            if (this is CollectibleMaxHP)
            {
                // The counter is read before it goes up and counts in groups of three. For
                // example, 2 shards already collected gives (2+1)%3 = 0, which is shown as 3 / 3.
                int lifeShards = (PlayerProfile.Current.lifeShardsCollected + 1) % 3;
                if (lifeShards == 0)
                {
                    lifeShards = 3;
                }
                collectHint.text2override += string.Format(" ({0} / {1})", lifeShards, 3);
            }
            else if (this is CollectibleMaxMana)
            {
                // Counts in groups of two. For example, 1 collected gives (1+1)%2 = 0, which is
                // shown as 2 / 2.
                int manaShards = (PlayerProfile.Current.manaShardsCollected + 1) % 2;
                if (manaShards == 0)
                {
                    manaShards = 2;
                }
                collectHint.text2override += string.Format(" ({0} / {1})", manaShards, 2);
            }
            
            HintPresenter.ShowHint(collectHint);
        }
    }
}
