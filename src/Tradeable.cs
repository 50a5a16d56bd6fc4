/*
 * Holds a reward kind and a price set in the editor, uses its GameObject name as its ID, and asks
 * ItemDatabase for its text and icon.
 */
using UnityEngine;

public class Tradeable : MonoBehaviour
{
    [SerializeField]
    private RewardKind kind;
    
    [SerializeField]
    private int price;

    public int Price => price;

    public RewardKind Kind => kind;

    public string ID => name;

    public string Description => ItemDatabase.GetDescriptionOfTradeable(this);

    public string DisplayName => ItemDatabase.GetDisplayNameOfTradeable(this);

    public Sprite Icon => ItemDatabase.GetIconOfTradeable(this);
}
