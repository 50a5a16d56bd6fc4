/*
 * Menu button that shows one ItemUIData: icon, name, money and skill point costs, a collected
 * marker, an exclamation marker and a newly-acquired effect. Init stores the data and must run
 * before the cost, selection and view methods, because they all read Data. Selecting the button
 * clears the item's newly-acquired flag in the profile and removes the effect, except while a
 * shopkeeper is being interacted with.
 */
using TMPro;
using UltEvents;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

public class ItemUI : MenuButton
{
    [SerializeField] protected Image imageField;
    [SerializeField] protected Image gradient;
    [SerializeField] protected TMP_Text nameField;
    [SerializeField] protected Image collectedIndicator;
    [SerializeField] protected Image exclaimIndicator;
    
    [FormerlySerializedAs("moneyCostImage")] [SerializeField] protected GameObject moneyCostRoot;
    [SerializeField] protected TMP_Text moneyCostField;
    
    [FormerlySerializedAs("skillPointsCostImage")] [SerializeField] protected GameObject skillPointsCostRoot;
    [FormerlySerializedAs("skillPointsField")] [SerializeField] protected TMP_Text skillPointsCostField;

    public ItemUIData Data { get; set; }

    public bool IsEmpty { get; set; }

    [SerializeField] protected GameObject newlyAcquiredFXPrefab;
    /// <summary>
    /// Effect spawned by Init for newly acquired items; at most one exists per button, and OnSelect
    /// destroys it.
    /// </summary>
    private GameObject _newlyAcquiredFXInstance;

    public void SetGradientActive(bool active)
    {
        gradient.gameObject.SetActive(active);
    }

    public void SetColor(Color c)
    {
        imageField.color = c;
    }
    
    public void SetTextColor(Color c)
    {
        _tmpTextComponent.color = c;
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        if (PlayerProfile.IsItemNewlyAcquired(Data.ID))
        {
            // During a shop interaction both the flag and the effect stay, because this returns
            // before either is cleared.
            if (Shopkeeper.Current && Shopkeeper.Current.Interacting) return;
            
            PlayerProfile.ClearNewlyAcquiredItemStatus(Data.ID);
        }

        if (_newlyAcquiredFXInstance)
        {
            Destroy(_newlyAcquiredFXInstance);
        }
    }

    protected override void UpdateColor()
    {
        base.UpdateColor();
        if (imageField)
        {
            // The icon tint follows interactable, using the base DefaultColor or _inactiveColor.
            imageField.color = interactable ? DefaultColor : _inactiveColor;
        }
    }

    public void SetMoneyCostShown(bool shown, Color col = default)
    {
        moneyCostRoot.SetActive(shown);
        // The text is refreshed even when the cost is being hidden.
        moneyCostField.text = Data.Price.ToString();
        // A default (all-zero) colour means keep the current colour, so transparent black cannot
        // be applied through this parameter.
        if (col != default)
        {
            moneyCostField.color = col;
        }
    }

    public void SetSkillPointCostShown(bool shown, Color col = default)
    {
        skillPointsCostRoot.SetActive(shown);
        skillPointsCostField.text = Data.PriceSkillPoints.ToString();
        if (col != default)
        {
            skillPointsCostField.color = col;
        }
    }

    public void SetExclaim(bool exclaim)
    {
        if (exclaimIndicator) exclaimIndicator.enabled = exclaim;
    }

    public void UpdateCollectedStatus(bool coll)
    {
        // Text is greyed only when a collected marker exists, but a collected item hides both
        // costs either way.
        if (collectedIndicator)
        {
            collectedIndicator.enabled = coll;
            if (coll) SetOverrideTextColor(Color.gray);
        }

        if (coll)
        {
            SetMoneyCostShown(false);
            SetSkillPointCostShown(false);
        }
    }
    
    /// <summary>
    /// Same as the overload above, but the caller chooses the collected text colour.
    /// </summary>
    public void UpdateCollectedStatus(bool coll,Color col)
    {
        if (collectedIndicator)
        {
            collectedIndicator.enabled = coll;
            if (coll) SetOverrideTextColor(col);
        }

        if (coll)
        {
            SetMoneyCostShown(false);
            SetSkillPointCostShown(false);
        }
    }

    public void UpdateView()
    {
        if (imageField)
        {
            imageField.sprite = Data.Icon;
            // Resizes the image to the sprite's own pixel size, so icons of different sizes are
            // not stretched.
            imageField.SetNativeSize();
        }

        if (nameField)
        {
            string text = string.Empty;
            nameField.text = text + Data.DisplayName;
        }

        if (moneyCostField)
        {
            moneyCostField.text = Data.Price.ToString();
        }

        if (skillPointsCostField)
        {
            skillPointsCostField.text = Data.PriceSkillPoints.ToString();
        }

        // Applied last so the icon tint reflects interactable after the sprite change.
        UpdateColor();
    }

    public void Init(ItemUIData data, bool skipNewlyAcquiredFX = false)
    {
        Data = data;
        if (!skipNewlyAcquiredFX)
        {
            // Only one effect per button: an existing instance blocks a second. A new one is
            // parented to the button and placed at its position.
            if (PlayerProfile.IsItemNewlyAcquired(Data.ID) && newlyAcquiredFXPrefab &&
                !_newlyAcquiredFXInstance)
            {
                _newlyAcquiredFXInstance = Instantiate(newlyAcquiredFXPrefab, transform);
                _newlyAcquiredFXInstance.transform.position = transform.position;
            }
        }

        UpdateView();
    }
}
