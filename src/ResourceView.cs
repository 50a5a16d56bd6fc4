/*
 * Shows one resource, chosen by type, in a text field and refreshes it on each enable and whenever
 * Inventory reports a change.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResourceView : MonoBehaviour
{
    enum DisplayType {
        Money,
        Skillpoints,
        LifeShards,
        ManaShards        
    }
    [SerializeField]
    private TMP_Text textField;
    [SerializeField]
    private DisplayType type;
    private void OnEnable()
    {
        // Removing first keeps a single subscription when the handler was left attached over a
        // level transition.
        Inventory.HasChanged -= UpdateView;
        Inventory.HasChanged += UpdateView;
        UpdateView();
    }

    private void OnDisable()
    {
		// During a level transition the handler stays subscribed; OnEnable removes it before
		// subscribing again.
		if (LevelManager.IsTransitioning) {
            return;
		}
        Inventory.HasChanged -= UpdateView;
    }

    private void UpdateView()
    {
        switch (type)
        {
            case DisplayType.Money:
                textField.text = Inventory.Amount.ToString();
                break;
            case DisplayType.Skillpoints:
                textField.text = Inventory.SkillPoints.ToString();
                break;
            case DisplayType.LifeShards:
                // Only progress toward the next set is shown: 7 life shards display as 1 / 3, and
                // 5 mana shards as 1 / 2.
                textField.text = (PlayerProfile.Current.lifeShardsCollected % 3) + " / 3";
                break;
            case DisplayType.ManaShards:
                textField.text = (PlayerProfile.Current.manaShardsCollected % 2) + " / 2";
                break;
        }
    }
}
