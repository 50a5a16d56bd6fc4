/*
 * Builds and drives the rune menu from the saved player profile. Each time the menu opens, it
 * rebuilds the collected-rune panel and the equipment slots and pauses time until the menu closes.
 * Submitting a rune either equips it into the first empty slot or unequips it back to the
 * collected panel. Both moves are animated by a tween on a copy of the rune, which can't be used
 * until its tween finishes. The four private lists are shared by every method and are valid only
 * after InitUI has refilled them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Audio;
using Zalvavia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ArtifactUIManager : UIMenu
{
    /// <summary>
    /// Pre-placed panel entries. Each is found by a GameObject name that equals an artifact ID
    /// exactly.
    /// </summary>
    [SerializeField] List<ItemUI> runeReferences = new List<ItemUI>();
    /// <summary>
    /// Slot backgrounds, found by a name that contains the artifact ID. Only those for collected
    /// runes are shown.
    /// </summary>
    [SerializeField] List<GameObject> runeSlotReferences = new List<GameObject>();
    [SerializeField] TMPro.TMP_Text titleField;
    [SerializeField] private TMPro.TMP_Text descriptionField;

    /// <summary>
    /// Active entries of runeReferences, in the order the saved profile lists them.
    /// </summary>
    private readonly List<ItemUI> _collectedArtifactUIs = new List<ItemUI>();
    /// <summary>
    /// Equipped copies in the order they were added, which need not match slot order.
    /// </summary>
    readonly List<ItemUI> _equippedArtifactUIs = new List<ItemUI>();
    /// <summary>
    /// One slot per entry of slotsContainers, in container order. A slot's index is the equipment
    /// slot number.
    /// </summary>
    private readonly List<Transform> _instancedSlots = new List<Transform>();
    readonly List<ItemUIData> _itemDataList = new List<ItemUIData>();
     /// <summary>
     /// Grey tint for a collected entry whose rune is currently equipped.
     /// </summary>
     private readonly Color _equippedRuneColor = new Color(.5f,.5f,.5f,.8f);

     /// <summary>
     /// Seconds for the equip and unequip tweens. They use unscaled time, so they still play while
     /// the menu has time paused.
     /// </summary>
     private float _equipAnimTime = 0.2f;

    [SerializeField] private TMPro.TMP_Text cooldownField;
    [SerializeField] GameObject separator1;
    [SerializeField] private TMPro.TMP_Text attacksAndSkillInfoField;

    /// <summary>
    /// One container per possible slot. CreateSlot never makes more slots than there are
    /// containers.
    /// </summary>
    [SerializeField] List<Transform> slotsContainers;
    [SerializeField] ItemUI artifactUIPrefab;
    [SerializeField] ItemUI artifactUIEquippedPrefab;
    [SerializeField] GameObject equipFXPrefab;
    [SerializeField] GameObject artifactUISlotPrefab;

    [SerializeField] AudioEffect cantSubmitFX;
    [SerializeField] AudioEffect initiateMoveFX;
    [SerializeField] AudioEffect finishMoveFX;

    /// <summary>
    /// InitUI must refill the lists before the default selection is chosen from them.
    /// </summary>
    public override void Open()
    {
        InitUI();
        base.Open();
        InitSelectionToLeftmostCollected();

        TimeManager.PauseTime();
    }

    public override void Close()
    {
        base.Close();
        
        TimeManager.ResumeTime();
    }

    /// <summary>
    /// Clears all lists and slot children, then creates maxArtifactSlots slots. It then walks the
    /// saved artifact records: collected ones activate their panel entry and get their tint, and
    /// equipped ones get a copy in their saved slot.
    /// </summary>
    private void InitUI()
    {
        _collectedArtifactUIs.Clear();
        _equippedArtifactUIs.Clear();
        _instancedSlots.Clear();
        _itemDataList.Clear();

        attacksAndSkillInfoField.gameObject.SetActive(false);

        // INIT DATA
        foreach (var artifact in ArtifactInventory.Artifacts)
        {
            _itemDataList.Add(new ItemUIData(artifact, PlayerProfile.IsItemNewlyAcquired(artifact.ID)));
        }

        foreach (var artifactUI in runeReferences)
        {
            artifactUI.gameObject.SetActive(false);
        }

        foreach (var slotContainer in slotsContainers)
        {
            // Removes slots and equipped copies left from a previous opening.
            slotContainer.DestroyAllChildren();
        }
        
        for (int i = 0; i < PlayerProfile.Current.maxArtifactSlots; i++)
        {
            CreateSlot();
        }

        var saved = PlayerProfile.Current.artifacts;

        foreach (var runeSlot in runeSlotReferences)
        {
            runeSlot.SetActive(false);
        }

        foreach (var pair in saved)
        {
            if (pair.Value.Collected)
            {
                var artifact = ArtifactInventory.GetArtifactByID(pair.Key);

                if (!artifact)
                {
                    Debug.Log("An artifact was saved as collected that no longer exists: " + pair.Key);
                    // Skipping here also skips loading the record as equipped.
                    continue;
                }

                // The ID must exist both in _itemDataList and as a runeReferences name, or the
                // lookups in AddToCollectedPanel find nothing.
                var runeItemUI = AddToCollectedPanel(_itemDataList.Find(x => x.ID == pair.Key));
                
                runeItemUI.SetColor(pair.Value.Equipped ? _equippedRuneColor : Color.white);
            }

            if (pair.Value.Equipped)
            {
                LoadEquippedItem(_itemDataList.Find(x => x.ID == pair.Key));
            }
        }
    }

    /// <summary>
    /// With nothing collected, the selection is cleared and the selection indicator hidden.
    /// </summary>
    private void InitSelectionToLeftmostCollected()
    {
        if (_collectedArtifactUIs.Count > 0)
        {
            _collectedArtifactUIs[0].Select();
        }
        else
        {
            EventSystem.current?.SetSelectedGameObject(null);
            SelectionUI.Shown = false;
        }
    }

    private void InitSelectionToRightmostCollected()
    {
        if (_collectedArtifactUIs.Count > 0)
        {
            _collectedArtifactUIs[_collectedArtifactUIs.Count - 1].Select();
        }
    }

    /// <summary>
    /// Falls back to the leftmost entry when the last unequipped rune has no entry or its entry
    /// can't be used.
    /// </summary>
    private void InitSelectionToLastUnequipped()
    {
        var match = _collectedArtifactUIs.Find(x => x.Data.ID == _lastUnequippedID);
        
        if (match && match.interactable)
        {
            match.Select();
        }
        else
        {
            InitSelectionToLeftmostCollected();
        }
    }

    /// <summary>
    /// Returns true if there is any equipped rune
    /// </summary>
    bool InitSelectionToNextEquipped(int id)
    {
        if (_equippedArtifactUIs.Count == 0)
        {
            return false;
        }

        // Picks the first usable item in a slot whose index is greater than id. For example, with
        // id 1 and items in slots 0 and 3, slot 3 is selected. With id -1, any slot qualifies.
        for (int i = 0; i < _instancedSlots.Count; i++)
        {
            if (_instancedSlots[i].transform.childCount != 0)
            {
                var artifactUI = _instancedSlots[i].GetChild(0).GetComponent<ItemUI>();
                
                if (i > id && artifactUI != null && artifactUI.interactable)
                {
                    artifactUI.Select();
                    return true;
                }
            }
        }

        // With no usable item after id, it wraps to the first equipped copy in list order.
        if (_equippedArtifactUIs.First().interactable)
        {
            _equippedArtifactUIs.First().Select();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Shows and initializes the panel entry for this ID and records it as collected.
    /// </summary>
    ItemUI AddToCollectedPanel(ItemUIData data)
    {
        var artifactUI = runeReferences.Find(x => x.name == data.ID);
        artifactUI.gameObject.SetActive(true);
        artifactUI.Init(data);
        _collectedArtifactUIs.Add(artifactUI);
        
        runeSlotReferences.Find(x => x.name.Contains(data.ID)).SetActive(true);

        return artifactUI;
    }

    /// <summary>
    /// Reads the inventory's Equipped flag at the moment of the call, so it must run after that
    /// flag has been updated.
    /// </summary>
    private void SetColorOfCollectedAccordingToEquipStatus(string id)
    {
        var runeItemUI = _collectedArtifactUIs.Find(x => x.Data.ID == id);

        runeItemUI.SetColor(ArtifactInventory.GetArtifactByID(runeItemUI.Data.ID).Equipped
            ? _equippedRuneColor
            : Color.white);
    }

    /// <summary>
    /// Fills the info panel for the selected rune. A cooldown of zero or less hides the cooldown
    /// line.
    /// </summary>
    public override void OnButtonSelect(MenuButton b)
    {
        var itemUI = b as ItemUI;
        if (!itemUI)
        {
            return;
        }

        titleField.text = itemUI.Data.DisplayName;
        var item = ArtifactInventory.GetArtifactByID(itemUI.Data.ID);
        descriptionField.text = item.Description;
        cooldownField.gameObject.SetActive(item.Cooldown > 0f);
        // These are TextMeshPro rich-text tags. The cooldown value turns green while
        // ArtifactReduceRuneCD is active.
        var colorOpen = ArtifactReduceRuneCD.Active ? "<color=\"green\">" : string.Empty;
        var colorClose = ArtifactReduceRuneCD.Active ? "</color>" : string.Empty;
        cooldownField.text = StringDictionary.Cooldown + ": " + colorOpen + item.Cooldown + StringDictionary.SecondsShort + "." + colorClose;

        // The attack/skill info and its separator are shown only for runes tagged Attack or Skill.
        if (item.tags.Contains(Artifact.DescriptionTags.Attack) || item.tags.Contains(Artifact.DescriptionTags.Skill))
        {
            attacksAndSkillInfoField.gameObject.SetActive(true);
            separator1.SetActive(true);
            return;
        }

        attacksAndSkillInfoField.gameObject.SetActive(false);
        separator1.SetActive(false);
    }

    protected override void OnButtonSubmit(MenuButton b)
    {
        var itemUI = b as ItemUI;
        if (!itemUI)
        {
            return;
        }

        // Matching by DisplayName works whether the collected entry or the equipped copy was
        // submitted.
        bool isEquipped = _equippedArtifactUIs
            .Exists(x => x.Data.DisplayName == itemUI.Data.DisplayName);

        if (isEquipped)
        {
            InitiateUnequip(itemUI);
        }
        else if (CanEquipMore)
        {
            InitiateEquip(itemUI.Data);
        }
        else
        {
            itemUI.transform.Shake();
            cantSubmitFX.Play();
        }
    }

    /// <summary>
    /// The next container is picked by the current slot count. Its Image is made transparent and a
    /// slot prefab is placed inside it.
    /// </summary>
    void CreateSlot()
    {
        if (slotsContainers.Count > _instancedSlots.Count)
        {
            slotsContainers[_instancedSlots.Count].GetComponent<Image>().color = Color.clear;
            _instancedSlots.Add(Instantiate(artifactUISlotPrefab, slotsContainers[_instancedSlots.Count]).transform);
        }
    }


    /// <summary>
    /// Counts equipped flags in the profile. For example, 2 equipped with 3 slots gives true.
    /// InitiateEquip still checks separately for an empty slot.
    /// </summary>
    bool CanEquipMore => PlayerProfile.Current.artifacts.Count(x => x.Value.Equipped) < PlayerProfile.Current.maxArtifactSlots;

    private void LoadEquippedItem(ItemUIData a)
    {
        // The saved EquipmentSlot must be a valid index into the slots created in this opening.
        Transform slot = _instancedSlots[PlayerProfile.Current.artifacts[a.ID].EquipmentSlot];

        var equippedItemUI = Instantiate(artifactUIEquippedPrefab, slot);
        equippedItemUI.Init(a, true);
        // The inner image is set to white because InitiateEquip hides it while a copy is in
        // flight.
        equippedItemUI.transform.GetChild(0).GetComponent<Image>().color = Color.white;
        _equippedArtifactUIs.Add(equippedItemUI);
    }

    /// <summary>
    /// Creates a copy at the collected entry and flies it to the first empty slot. The copy stays
    /// unusable until FinalizeEquip runs.
    /// </summary>
    private void InitiateEquip(ItemUIData a)
    {
        Transform collectedItemTransform =
            _collectedArtifactUIs.Find(x => x.Data.ID == a.ID)
                .transform;
            
        int i = _instancedSlots.FindIndex(x => x.childCount == 0);

        if (i == -1)
        {
            cantSubmitFX.Play();
            return;
        }

        Transform slotToFill = _instancedSlots[i];

        // The event carries the ID, the equipped state and the chosen slot index.
        EventCenter.Invoke(new RuneSetEquippedEvent(a.ID, true, i));

        // The copy is created under the collected entry so it starts at that entry's position.
        // SetParent keeps that world position when moving it into the slot.
        var equippedItemUI = Instantiate(artifactUIEquippedPrefab, collectedItemTransform);
        var innerImg = equippedItemUI.transform.GetChild(0).GetComponent<Image>();
        equippedItemUI.transform.SetParent(slotToFill.transform);

        // The image is cleared below and turned white again after 0.01 s, the same delay as the
        // tween's In(0.01f).
        StartCoroutine(DelayReveal(innerImg));

        equippedItemUI.Init(a, true);
        equippedItemUI.interactable = false;
        _equippedArtifactUIs.Add(equippedItemUI);
        
        innerImg.color = Color.clear;

        SetColorOfCollectedAccordingToEquipStatus(equippedItemUI.Data.ID);

        // Any running move is forced to its end first, so its callback runs before this tween
        // starts.
        if (_equipRuneTween) _equipRuneTween.ForceFinalize();
        if (_unequipRuneTween) _unequipRuneTween.ForceFinalize();

        _equipRuneTween = Tween<Vector2>.From(collectedItemTransform.position)
            .In(0.01f)
            .To(slotToFill.position)
            .WithType(TweenType.EaseOutOvershoot)
            .ForTime(_equipAnimTime)
            .UnscaledTime()
            .Callback(() => FinalizeEquip(equippedItemUI, slotToFill));

        equippedItemUI.transform.TweenPosition(_equipRuneTween);
            
        initiateMoveFX.Play();
    }

    /// <summary>
    /// Uses real time because time is paused while the menu is open.
    /// </summary>
    private IEnumerator DelayReveal(Image img)
    {
        yield return new WaitForSecondsRealtime(0.01f);
        img.color = Color.white;
    }

    private void FinalizeEquip(ItemUI item, Transform slot)
    {
        var fxObj = Instantiate(equipFXPrefab, item.transform.position, Quaternion.identity);
        // The effect is parented to the menu rather than to the slot.
        fxObj.transform.SetParent(transform);
        finishMoveFX.Play();
        slot.Shake();
        item.interactable = true;
    }

    /// <summary>
    /// Kept so a new move can finish a running one before it starts.
    /// </summary>
    Tween<Vector2> _equipRuneTween;
    Tween<Vector2> _unequipRuneTween;
    /// <summary>
    /// Used to select the rune just unequipped when no other equipped rune can take the selection.
    /// </summary>
    string _lastUnequippedID;
    
    private void InitiateUnequip(ItemUI a)
    {
        // True only when the submitted item is the equipped copy itself. Only then does this
        // method move the selection.
        bool anyEquippedBeforeUnequip = _equippedArtifactUIs.Contains(a);
        
        
        var equippedItemUI =
            _equippedArtifactUIs.Find(x =>
                x.Data.DisplayName == a.Data.DisplayName);

        _lastUnequippedID = equippedItemUI.Data.ID;
        
        // Removed before the new selection is chosen, so the copy in flight can't be picked.
        _equippedArtifactUIs.Remove(equippedItemUI);

        EventCenter.Invoke(new RuneSetEquippedEvent(a.Data.ID, false));

        var inCollectedItemUI = _collectedArtifactUIs.Find(x => x.Data.ID == a.Data.ID);

        Transform collectedItemTransform = inCollectedItemUI.transform;

        // The slot holding this ID, or -1 if none holds it. With -1, any slot counts as coming
        // after it.
        int idToRemove = _instancedSlots.FindIndex(x =>
            x.childCount > 0 && x.GetChild(0).GetComponent<ItemUI>()?.Data.ID == a.Data.ID);

        // Unequip clears the slot and the equipped flag in the profile directly and saves at once.
        PlayerProfile.Current.artifacts[equippedItemUI.Data.ID].EquipmentSlot = -1;
        PlayerProfile.Current.artifacts[equippedItemUI.Data.ID].Equipped = false;
        SaveSystem.SavePlayerProfile();
        
        if (_equipRuneTween) _equipRuneTween.ForceFinalize();
        if (_unequipRuneTween) _unequipRuneTween.ForceFinalize();

        _unequipRuneTween = Tween<Vector2>.From(equippedItemUI.transform.position)
            .In(0.01f)
            .To(collectedItemTransform.position)
            .WithType(TweenType.EaseOutOvershoot)
            .ForTime(_equipAnimTime)
            .UnscaledTime()
            .Callback(() => FinalizeUnequip(equippedItemUI));
            
        equippedItemUI.transform.TweenPosition(_unequipRuneTween);
        equippedItemUI.interactable = false;
        
        // If no other equipped rune can be selected, the selection goes to the collected entry of
        // the rune just unequipped.
        if (anyEquippedBeforeUnequip && !InitSelectionToNextEquipped(idToRemove))
        {
            InitSelectionToLastUnequipped();
        }
            
        initiateMoveFX.Play();
    }

    /// <summary>
    /// Refreshes the tint only after the flight ends, then destroys the moving copy.
    /// </summary>
    private void FinalizeUnequip(ItemUI item)
    {
        SetColorOfCollectedAccordingToEquipStatus(item.Data.ID);
        Destroy(item.gameObject);
    }
}
