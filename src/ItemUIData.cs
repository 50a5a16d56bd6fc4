/*
 * Serializable value struct holding the display and shop data of an item. It can be built from
 * explicit values, a skill, a tradeable, a collectible or another instance. Because it is a
 * struct, each copy is independent.
 */
using System;
using Zalvavia;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public struct ItemUIData
{
    [SerializeField] private string id;
    [SerializeField] private string displayName;
    [SerializeField] private string description;
    [SerializeField] private Sprite icon;

    [SerializeField]
    private int price;

    [SerializeField]
    private int priceSkillPoints;

    [SerializeField]
    private int weaponID;

    [SerializeField] private RewardKind type;
    [SerializeField] private Combat.FuryModeEffect furyModeEffect;

    public ItemUIData(string id, string displayName, string description, int price, RewardKind type, Sprite icon = null,
        bool newlyAcquired = false, int weaponID = 0, Combat.FuryModeEffect furyModeEffect = Combat.FuryModeEffect.None, int priceSkillPoints = 0)
    {
        this.id = id;
        this.displayName = displayName;
        this.description = description;
        this.icon = icon;
        this.price = price;
        this.priceSkillPoints = priceSkillPoints;
        this.type = type;
        this.furyModeEffect = furyModeEffect;
        this.weaponID = weaponID;
    }

    /// <summary>
    /// The reward kind is always Skill, taken from the skill's own prices and weapon.
    /// </summary>
    public ItemUIData(Skill s, bool newlyAcquired = false)
    {
        id = s.name;
        displayName = s.DisplayName;
        description = s.Description;
        icon = s.Icon;
        price = s.Price;
        priceSkillPoints = s.PriceSkillPoints;
        type = RewardKind.Skill;
        weaponID = s.WeaponID;
        furyModeEffect = s.FuryModeEffect;
    }

    /// <summary>
    /// Tradeables have no skill-point price, no weapon and no fury effect.
    /// </summary>
    public ItemUIData(Tradeable t, bool newlyAcquired = false)
    {
        id = t.ID;
        displayName = t.DisplayName;
        description = t.Description;
        icon = t.Icon;
        price = t.Price;
        priceSkillPoints = 0;
        type = t.Kind;
        weaponID = 0;
        furyModeEffect = Combat.FuryModeEffect.None;
    }

    /// <summary>
    /// A negative weaponID, the default, keeps the source's value. For example, passing 2 overrides
    /// it with 2.
    /// </summary>
    public ItemUIData(ItemUIData data, int weaponID = -1)
    {
        id = data.ID;
        displayName = data.DisplayName;
        description = data.Description;
        icon = data.Icon;
        price = data.Price;
        priceSkillPoints = data.priceSkillPoints;
        type = data.type;
        furyModeEffect = data.furyModeEffect;
        this.weaponID = weaponID >= 0 ? weaponID : data.weaponID;
    }

    /// <summary>
    /// The ID comes from the object name, and both prices are zero.
    /// </summary>
    public ItemUIData(Collectible c, bool newlyAcquired = false)
    {
        id = c.name;
        displayName = c.DisplayName;
        description = c.Description;
        icon = c.Icon;
        price = 0;
        priceSkillPoints = 0;
        type = c.Type;
        weaponID = 0;
        furyModeEffect = Combat.FuryModeEffect.None;
    }

    public Sprite Icon => icon;

    /// <summary>
    /// The only settable property. Setting it on a copy, such as a list element read by index,
    /// leaves the original unchanged.
    /// </summary>
    public string Description { get => description; set => description = value; }

    public string DisplayName => displayName;
    public string ID => id;
    public int Price => price;
    public int PriceSkillPoints => priceSkillPoints;
    public RewardKind Kind => type;

    public int WeaponID => weaponID;

    public Combat.FuryModeEffect FuryModeEffect => furyModeEffect;
}
