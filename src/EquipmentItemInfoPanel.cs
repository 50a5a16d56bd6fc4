/*
 * Singleton panel that shows a header and a description through static calls on the shared
 * instance.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;


/// <summary>
/// Displays <see cref="PlayerInventoryItem"/> and <see cref="PlayerEquipment"/> descriptions on hover.
/// </summary>
public class EquipmentItemInfoPanel : Singleton<EquipmentItemInfoPanel>
{
    [SerializeField] TMP_Text             header;
    [SerializeField] TMP_Text             description;


    public static void Show(string header, string description)
    {
        Instance.header.text      = header;
        Instance.description.text = description;
    }

    public static void Hide()
    {
        // Hiding blanks both texts; the panel object itself stays active.
        Show("", "");
    }
}
