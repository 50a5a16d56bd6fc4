/*
 * Looks up display data for rewards: a name, a description and an icon. Most entries come from a
 * serialized list held by a singleton, while runes and skills are wrapped into new ItemData from
 * their own registries. GetItemData chooses by kind. An empty id or a stat-like kind returns the
 * first list entry of that kind, runes and skills are built on each call, and other kinds must
 * match both kind and subtype. The Tradeable helpers do the same lookup by a tradeable's kind and
 * read a single field from the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization;

public class ItemDatabase : Singleton<ItemDatabase>
{
    /// <summary>
    /// Searched with List.Find, which returns the first match. If two entries share a kind (or kind
    /// and subtype), the earlier one wins. When nothing matches, the result is null.
    /// </summary>
    [SerializeField]
    List<ItemData> items;

    /// <summary>
    /// Returns the generic ItemData set for the given kind
    /// </summary>
    /// <param name="kind">The type of item to retrieve</param>
    /// <remarks>Makes more sense because then you don't need a specific reference to ItemDB, to store in your db</remarks>
    public static ItemData GetGenericItemData(RewardKind kind)
    {
        return Instance.items.Find(x => x.Kind == kind);
    }

    /// <summary>
    /// Returns the item with the given type and id set
    /// </summary>
    /// <param name="kind">One of recognized reward types, in practical terms this returns classed item data</param>
    /// <param name="id">The required id for the given type</param>
    public static ItemData GetItemData(RewardKind kind, string id)
    {
        // A null or empty id never reaches the switch, so even a Rune or Skill request with no id
        // gets the generic list entry.
        if (string.IsNullOrEmpty(id))
            return GetGenericItemData(kind);

        // For example, Rune with id "a" returns a new ItemData built from ArtifactInventory.
        // Nothing is cached, so each call allocates a fresh instance.
        switch (kind)
        {
            case RewardKind.Money:
            case RewardKind.MaxHP:
            case RewardKind.MaxMana:
            case RewardKind.RuneSlot:
            case RewardKind.SkillPoint:
                return GetGenericItemData(kind);
            case RewardKind.Rune:
                return new ItemData(ArtifactInventory.GetArtifactByID(id));
            case RewardKind.Skill:
                return new ItemData(SkillTree.GetSkill(id));
        }

        // Kinds not handled by the switch need an exact subtype match and yield null if none
        // exists.
        return Instance.items.Find(x => x.Kind == kind && x.ItemSubtype == id);
    }

    public static Sprite GetIconOfTradeable(Tradeable t)
    {
        // First() below throws InvalidOperationException when the list holds no entry of this
        // kind.
        List<ItemData> itemsFound = Instance.items.FindAll(x => x.Kind == t.Kind);
        if (t.Kind == RewardKind.Skill)
            throw new NotImplementedException();
        // Runes skip the list and read the artifact's own icon by ID.
        if (t.Kind == RewardKind.Rune)
            return ArtifactInventory.GetArtifactByID(t.ID).Icon;
        return itemsFound.First().Icon;
    }
    
    public static string GetDisplayNameOfTradeable(Tradeable t)
    {
        List<ItemData> itemsFound = Instance.items.FindAll(x => x.Kind == t.Kind);
        if (t.Kind == RewardKind.Skill)
            throw new NotImplementedException();
        if (t.Kind == RewardKind.Rune)
            return ArtifactInventory.GetArtifactByID(t.ID).DisplayName;
        return itemsFound.First().DisplayName;
    }
    
    public static string GetDescriptionOfTradeable(Tradeable t)
    {
        List<ItemData> itemsFound = Instance.items.FindAll(x => x.Kind == t.Kind);

        switch (t.Kind)
        {
            case RewardKind.Skill:
                throw new NotImplementedException();
            case RewardKind.Rune:
                return ArtifactInventory.GetArtifactByID(t.ID).Description;
            case RewardKind.MaxMana:
                return itemsFound.First().Description;
            case RewardKind.MaxHP:
                return itemsFound.First().Description;
        }
        
        return itemsFound.First().Description;
    }
}

[Serializable]
public class ItemData
{
    [SerializeField]
    RewardKind kind;

    public RewardKind Kind => kind;

    [SerializeField]
    string itemSubtype;

    public string ItemSubtype => itemSubtype;

    [SerializeField]
    LocalizedString displayName;

    /// <summary>
    /// ?? binds tighter than ?:, so a null field or an empty LocalizedString both give null.
    /// Otherwise the string is localized on every read.
    /// </summary>
    public string DisplayName => displayName?.IsEmpty ?? true ? null : displayName.GetLocalizedString();

    [SerializeField]
    LocalizedString description;

    public string Description => description?.IsEmpty ?? true ? null : description.GetLocalizedString();

    [SerializeField]
    Sprite icon;

    public Sprite Icon => icon;

    public ItemData(RewardKind kind, string itemSubtype, LocalizedString displayName, LocalizedString description, Sprite icon)
    {
        this.kind = kind;
        this.itemSubtype = itemSubtype;
        this.displayName = displayName;
        this.description = description;
        this.icon = icon;
    }

    /// <summary>
    /// Kind is always Rune. If r tests false, only the kind is set, and subtype, texts and icon
    /// stay at their defaults.
    /// </summary>
    public ItemData(Artifact r)
    {
        kind = RewardKind.Rune;
        if (r)
        {
            itemSubtype = r.ID;
            displayName = r.DisplayNameLocStr;
            description = r.DescriptionLocStr;
            icon = r.Icon;
        }
    }

    /// <summary>
    /// Same pattern as the Artifact constructor, with kind always Skill.
    /// </summary>
    public ItemData(Skill s)
    {
        kind = RewardKind.Skill;
        if (s)
        {
            itemSubtype = s.ID;
            displayName = s.DisplayNameLocStr;
            description = s.DescriptionLocStr;
            icon = s.Icon;
        }
    }
}
