/*
 * Runs the spell menu, which lists collected spells in fixed positions and lets the player place
 * one into an equip slot. Slot indices 0 to 3 are the skill slots backed by the profile's
 * skillSlots list, and 4 and 5 are the two fury slots backed by FuryModeEffectA and
 * FuryModeEffectB. Open pauses time and InitUI rebuilds everything from the profile. Submitting a
 * collected item enters an assign state, and the next qualifying button press in OnInputUpdated
 * picks the slot. SetEquipped and SetNotEquipped keep the UI lists, the profile and the saved file
 * in step, and they announce each change through EventCenter.
 */
using System.Collections.Generic;
using System.Linq;
using Combat;
using Zalvavia.Input;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SkillUIManager : UIMenu
{
    /// <summary>
    /// Holds one entry per collected position, spell items and locked placeholders alike, in
    /// position order; InitUI rebuilds it.
    /// </summary>
    private readonly List<ItemUI> _collectedSkillUIs = new List<ItemUI>();
    private readonly List<ItemUI> _equippedSkillUIs = new List<ItemUI>();
    /// <summary>
    /// After InitUI this always has two entries, one for fury slot 4 and one for slot 5; an entry
    /// stays null while its slot is locked.
    /// </summary>
    private readonly List<ItemUI> _equippedFuryUIs = new List<ItemUI>();

    /// <summary>
    /// Display data for every allocated spell, built on each InitUI and used to match saved slot
    /// IDs and fury effects.
    /// </summary>
    private readonly List<ItemUIData> _itemDataList = new List<ItemUIData>();

    [SerializeField] private ItemUIData lockedItemData;
    [SerializeField] private ItemUIData emptyItemData;
    
    [SerializeField] private TMPro.TMP_Text titleField;
    [SerializeField] private TMPro.TMP_Text descriptionField;
    [SerializeField] private TMPro.TMP_Text descriptionFieldFury;

    //Used for positioning
    [SerializeField] private List<Transform> slotsForCollected;
    /// <summary>
    /// Indexed by slot number, 0 to 3 for skill slots and 4 and 5 for fury slots; child 0 of each
    /// is the ItemUI that shows the slot.
    /// </summary>
    [SerializeField] private List<Transform> slotsForEquipped;
    [SerializeField] private GameObject equippedSpearContainer, collectedSpearContainer, collectedSwordContainer;

    [SerializeField] private GameObject hudToToggle;
    
    [SerializeField] private GameObject assignTooltip, assignToAnotherSetTooltip;

    /// <summary>
    /// Hint views for the buttons that assign to each slot; furyBuffAxes must hold at least two
    /// entries.
    /// </summary>
    [SerializeField] private GameObject[] swordAxes, spearAxes, furyBuffAxes;

    [SerializeField] private Audio.AudioEffect assignAudio;
    [SerializeField] private EffectBase assignFX;

    [SerializeField] private ItemUI skillUIPrefab;

    [SerializeField] private GameObject assignedItemIndicator;

    [SerializeField] private Zalvavia.Input.VirtualAxisView cancelButton;
    
    private Transform _selectedSlot;
    /// <summary>
    /// The slot picked in the current assignment, or -1 outside one.
    /// </summary>
    private int _slotBeingAssigned = -1;

    private ItemUI _itemBeingAssigned;

    /// <summary>
    /// ID of the spell most recently placed or removed; InitUI seeds it so it always has a value.
    /// </summary>
    private string _lastModifiedNonEmptyItemId;

    private bool _inSkillAssignState;

    /// <summary>
    /// Open sets this so that the first input update only sets the starting selection.
    /// </summary>
    private bool _firstFrame = true;

    public bool PreventClosing { get; set; }

    public void InitUI()
    {
        // Resets all state so that each Open rebuilds from the profile instead of piling up items.
        _collectedSkillUIs.Clear();
        _equippedSkillUIs.Clear();
        _equippedFuryUIs.Clear();
        // Two null placeholders keep indices 0 and 1 valid for GetSlotAtIndex before any fury slot
        // is filled.
        _equippedFuryUIs.Add(null);
        _equippedFuryUIs.Add(null);
        _itemDataList.Clear();
        _itemBeingAssigned = null;
        _slotBeingAssigned = -1;

        assignedItemIndicator.SetActive(false);
        assignToAnotherSetTooltip.SetActive(false);
        assignTooltip.SetActive(true);

        foreach (var slot in slotsForCollected)
        {
            // Collected items are new instances each time, so the old ones are destroyed; equipped
            // slots reuse their existing children instead.
            slot.DestroyAllChildren();
        }

        equippedSpearContainer.SetActive(SkillTree.IsUnlocked("WeaponSpear"));
        collectedSpearContainer.SetActive(SkillTree.IsUnlocked("WeaponSpear"));
        collectedSwordContainer.SetActive(SkillTree.IsUnlocked("WeaponSword"));
        slotsForEquipped[4].gameObject.SetActive(SkillTree.IsUnlocked("FurySlotA"));
        slotsForEquipped[5].gameObject.SetActive(SkillTree.IsUnlocked("FurySlotB"));

        //CREATE THE EMPTY SKILLS FOR EQUIPPING
        int j = 0;

        // Adds one empty equipped item for each saved slot, reused from the scene, giving weapon 0
        // to slots 0 and 1 and weapon 1 to later slots; with four saved slots this fills
        // slotsForEquipped 0 to 3.
        while (_equippedSkillUIs.Count < PlayerProfile.Current.skillSlots.Count)
        {
            var equippedSkill = slotsForEquipped[j].GetChild(0).GetComponent<ItemUI>();
            equippedSkill.Init(new ItemUIData(emptyItemData, j < 2 ? 0 : 1), false);
            equippedSkill.IsEmpty = true;
            _equippedSkillUIs.Add(equippedSkill);
            j++;
        }

        // Only allocated spells appear, and each item is flagged by whether the profile marks it
        // as newly acquired.
        var spells = SkillTree.Skills.Where(x => x.Allocated && x.IsSpell).ToArray();


        foreach (var s in spells)
        {
            _itemDataList.Add(new ItemUIData(s, PlayerProfile.IsItemNewlyAcquired(s.ID)));
        }


        // A position shows the first spell whose name appears inside the transform's name. A
        // position with no match gets a locked placeholder, except one whose name contains the
        // tested fragment, which is hidden.
        foreach (var slot in slotsForCollected)
        {
            bool found = false;
            foreach (var s in spells)
            {
                var isIntendedItemForSlot = _itemDataList.Find(x => x.ID == s.name);
                if (slot.name.Contains(s.name))
                {
                    CreateCollected(isIntendedItemForSlot, slot);
                    slot.gameObject.SetActive(true);
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                //don't draw the skill that points to the left to unlock the skill UI. This is just too jank
                if (!slot.name.Contains("potheosis"))
                {
                    CreateLocked(slot);
                }
                else
                {
                    slot.gameObject.SetActive(false);
                }
            }
        }


        //INIT EQUIPPED ITEMS

        for (int i = 0; i < PlayerProfile.Current.skillSlots.Count; i++)
        {
            // A saved slot whose ID matches no allocated spell is reset to empty by
            // SetNotEquipped, which also clears it in the profile and saves.
            bool already = false;
            foreach (var data in _itemDataList)
            {
                // The saved slot must equal the spell ID exactly.
                if (PlayerProfile.Current.skillSlots[i] == data.ID)
                {
                    var idx = _itemDataList.Find(x => x.ID == data.ID);


                    SetEquipped(idx, i);
                    already = true;

                    break;
                }
            }

            if (already == false)
            {
                SetNotEquipped(i);
            }
        }

        //it really is that simple abstraction.
        if (SkillTree.IsUnlocked("FurySlotA"))
        {
            // Fury slot A is filled only when it is unlocked; otherwise its entry stays null and
            // GetSlotAtIndex(4) returns null.
            var spot = slotsForEquipped[4].GetChild(0).GetComponent<ItemUI>();
            spot.Init(new ItemUIData(emptyItemData, -1), false);
            spot.IsEmpty = true;
            _equippedFuryUIs[0] = spot;

            foreach (var data in _itemDataList)
            {
                // The first spell whose fury effect equals the saved one is equipped; SetEquipped
                // returns early when the same ID is already there.
                if (PlayerProfile.Current.FuryModeEffectA != FuryModeEffect.None &&
                    PlayerProfile.Current.FuryModeEffectA == data.FuryModeEffect)
                {
                    var idx = _itemDataList.Find(x => x.ID == data.ID);
                    SetEquipped(idx, 4);
                    break;
                }
            }
        }

        if (SkillTree.IsUnlocked("FurySlotB"))
        {
            var spot = slotsForEquipped[5].GetChild(0).GetComponent<ItemUI>();
            spot.Init(new ItemUIData(emptyItemData, -1), false);
            spot.IsEmpty = true;
            _equippedFuryUIs[1] = spot;
            foreach (var data in _itemDataList)
            {
                if (PlayerProfile.Current.FuryModeEffectB != FuryModeEffect.None &&
                    PlayerProfile.Current.FuryModeEffectB == data.FuryModeEffect)
                {
                    var idx = _itemDataList.Find(x => x.ID == data.ID);
                    SetEquipped(idx, 5);
                    break;
                }
            }
        }


        //INIT POST STUFF

        //Just initialise the last modified field to something to avoid null stuffs
        _lastModifiedNonEmptyItemId = _collectedSkillUIs[0].Data.ID;
        // Locked placeholders and every equipped slot are made non-interactable, so only collected
        // spells can be selected and submitted.
        SetLockedNotInteractable();
        foreach (var slot in _equippedSkillUIs)
        {
            slot.SetInactiveColor(Color.white);
            slot.SetInteractable(false);
        }

        HideAxisViews();
        // Starts with the selection on the first usable weapon 0 spell.
        InitSelectionToLeftmostCollected(0);
    }

    private ItemUI GetSlotAtIndex(int idx)
    {
        // Indices 0 to 3 read the skill list and 4 and 5 the fury list; for example, 5 returns
        // _equippedFuryUIs[1], which may be null.
        if (idx < 4)
        {
            return _equippedSkillUIs[idx];
        }

        return _equippedFuryUIs[idx - 4];
    }

    private void InitSelectionToLeftmostCollected(int weapID)
    {
        // Picks the first interactable spell for the given weapon; if there is none it falls back
        // to the first item with weapon -1.
        var first = _collectedSkillUIs.Find(x => 
            !string.IsNullOrEmpty(x.Data.ID) && x.interactable == true && weapID == x.Data.WeaponID);
        if (first)
        {
            first.Select();
        }
        else
        {
            _collectedSkillUIs.Find(x => x.Data.WeaponID == -1).Select();
        }
    }

    public void InitSelectionToFirstNonEquipped()
    {
        // Compares IDs only against skill slots, so a spell in a fury slot still counts as not
        // equipped; does nothing when every collected item is equipped.
        if (_collectedSkillUIs.Exists(x => !_equippedSkillUIs.Exists(y => y.Data.ID == x.Data.ID)))
        {
            _collectedSkillUIs.Find(x => !_equippedSkillUIs.Exists(y => y.Data.ID == x.Data.ID)).Select();
        }
    }

    private void InitSelectionToLastModifiedInCollected()
    {
        // Selects the collected spell whose ID matches the last one placed or removed, provided it
        // is interactable.
        _collectedSkillUIs.Find(x => x.Data.ID == _lastModifiedNonEmptyItemId && x.interactable).Select();
    }


    private void EnterSkillAssignState()
    {
        // While assigning, cancel no longer closes the menu and the alternative cancel leaves the
        // assign state instead; ExitSkillAssignState undoes this swap.
        cancelButton.DisplayAlternativeCancel(true);
        InputProvider.ResetAxes();
        // Clears the two skill inputs that OnInputUpdated reads to choose slots 0 to 3.
        InputProvider.Skill1.SilentReset();
        InputProvider.Skill2.SilentReset();
        onCancelPressed.RemoveListener(Close);
        onAlternativeCancelPressed.AddListener(ExitSkillAssignState);
        _inSkillAssignState = true;
        assignedItemIndicator.SetActive(true);
        assignTooltip.SetActive(false);
        // The other-set hint appears only for weapon -1 items once the spear is unlocked, which
        // matches the modifier handling in OnInputUpdated.
        if (_itemBeingAssigned.Data.WeaponID == -1 && SkillTree.IsUnlocked("WeaponSpear"))
        {
            assignToAnotherSetTooltip.SetActive(true);
        }

        // Marks the item being assigned by moving the indicator onto it.
        assignedItemIndicator.transform.position = _itemBeingAssigned.transform.position;
    }

    private void ExitSkillAssignState()
    {
        cancelButton.DisplayAlternativeCancel(false);
        _inSkillAssignState = false;
        onAlternativeCancelPressed.RemoveListener(ExitSkillAssignState);
        InputProvider.ResetAxes();
        onCancelPressed.AddListener(Close);
        // Re-enables collected spells while leaving locked placeholders disabled.
        RestoreInteractable();
        assignTooltip.SetActive(true);
        assignedItemIndicator.SetActive(false);
        assignToAnotherSetTooltip.SetActive(false);
        _slotBeingAssigned = -1;
        HideAxisViews();
    }

    private void HideAxisViews()
    {
        foreach (GameObject tooltip in swordAxes)
        {
            tooltip.SetActive(false);
        }


        foreach (GameObject tooltip in spearAxes)
        {
            tooltip.SetActive(false);
        }


        // Fury hints are hidden by index, so furyBuffAxes must hold at least two entries.
        furyBuffAxes[0].SetActive(false);
        furyBuffAxes[1].SetActive(false);
    }

    private void SetLockedNotInteractable()
    {
        foreach (var skill in _collectedSkillUIs)
        {
            // An empty ID marks a locked placeholder.
            if (string.IsNullOrEmpty(skill.Data.ID))
            {
                skill.SetInteractable(false);
            }
        }
    }

    //End of skill assign state
    private void RestoreInteractable()
    {
        // Enables every item first and then disables the locked placeholders again, so the final
        // state depends only on each item's ID.
        foreach (var item in _collectedSkillUIs)
        {
            item.SetInteractable(true);
        }

        SetLockedNotInteractable();
    }

    //Begin of skill assign state
    private void SetNotInteractableExcept(ItemUI item)
    {
        foreach (var toSet in _collectedSkillUIs)
        {
            // Compares by reference, so only the submitted item stays usable during the
            // assignment.
            if (toSet != item)
            {
                toSet.SetInteractable(false);
            }
        }
    }

    public override void OnButtonSelect(MenuButton b)
    {
        // Buttons that are not ItemUI cast to null, and ShowInfoFor ignores them.
        ShowInfoFor(b as ItemUI);
    }

    void ShowInfoFor(ItemUI item)
    {
        if (!item)
        {
            return;
        }

        titleField.text = item.Data.DisplayName;
        descriptionField.text = item.Data.Description;
        // The fury description stays blank until fury slot A is unlocked.
        descriptionFieldFury.text = SkillTree.IsUnlocked("FurySlotA")
            ? StringDictionary.GetFuryEffectDescription(item.Data.FuryModeEffect)
            : string.Empty;
    }

    protected override void OnButtonSubmit(MenuButton b)
    {
        var item = b as ItemUI;
        if (!item)
        {
            return;
        }

        // Locked placeholders and empty slots carry an empty ID and cannot start an assignment.
        if (string.IsNullOrEmpty(item.Data.ID))
        {
            return;
        }

        // A second submit while assigning is ignored; only a slot press in OnInputUpdated or the
        // alternative cancel ends the state.
        if (!_inSkillAssignState)
        {
            SetNotInteractableExcept(item);
            _itemBeingAssigned = item;
            InputProvider.ResetAxes();
            foreach (var tooltip in swordAxes)
            {
                // Weapon 0 and -1 items show the sword hints and weapon 1 items the spear hints;
                // for weapon -1, OnInputUpdated may swap them while the modifier is held.
                tooltip.SetActive(item.Data.WeaponID is 0 or -1);
            }

            foreach (var tooltip in spearAxes)
            {
                tooltip.SetActive(item.Data.WeaponID == 1);
            }

            EnterSkillAssignState();
        }
    }

    private void CreateCollected(ItemUIData data, Transform slot)
    {
        // Each collected item is a new prefab instance parented to its position and appended in
        // position order.
        var s = Instantiate(skillUIPrefab, slot);
        s.Init(data, false);
        s.IsEmpty = false;
        _collectedSkillUIs.Add(s);
    }

    private void CreateLocked(Transform slot)
    {
        var s = Instantiate(skillUIPrefab, slot);
        s.Init(lockedItemData, false);
        s.IsEmpty = true;
        // Locked placeholders are flagged empty and disabled right away.
        s.interactable = false;
        _collectedSkillUIs.Add(s);
    }


    private void SetEquipped(ItemUIData data, int slot)
    {
        string idToEquip = data.ID;

        // Nothing is changed or saved when the slot already holds this ID.
        if (idToEquip == GetSlotAtIndex(slot).Data.ID)
        {
            return;
        }

        //check if we have already have it equipped. if we have it equipped just get rid of it in ani
        foreach (var slotUi in _equippedSkillUIs)
        {
            // Null entries are skipped here and in the fury loop, because they stand for locked
            // fury slots.
            if (slotUi == null)
            {
                continue;
            }

            var i = slotUi.Data;
            if (i.ID == data.ID)
            {
                // GetEquipSlotIndex turns the found item back into its slot index: 0 to 3, or 4
                // and 5.
                SetNotEquipped(GetEquipSlotIndex(slotUi));
                break;
            }
        }

        // The spell is also cleared from a fury slot, so moving it between a skill slot and a fury
        // slot empties the old one.
        foreach (var slotUi in _equippedFuryUIs)
        {
            if (slotUi == null)
            {
                continue;
            }

            var i = slotUi.Data;

            if (i.ID == data.ID)
            {
                SetNotEquipped(GetEquipSlotIndex(slotUi));
                break;
            }
        }

        var slotToInit = GetSlotAtIndex(slot);

        // Whatever the slot held before is overwritten without a SetNotEquipped call, and the
        // profile entry below is replaced the same way.
        slotToInit.Init(data, true);
        slotToInit.SetInactiveColor(Color.white);
        slotToInit.SetInteractable(false);
        slotToInit.IsEmpty = false;

        if (slot < 4)
        {
            _equippedSkillUIs[slot] = slotToInit;
        }
        else
        {
            _equippedFuryUIs[slot - 4] = slotToInit;
        }

        _lastModifiedNonEmptyItemId = data.ID;

        // Fury slots store only the spell's FuryModeEffect while skill slots store its ID, and
        // InitUI maps these back to spells on the next open.
        if (slot == 4)
        {
            PlayerProfile.Current.FuryModeEffectA = data.FuryModeEffect;
        }
        else if (slot == 5)
        {
            PlayerProfile.Current.FuryModeEffectB = data.FuryModeEffect;
        }
        else
        {
            PlayerProfile.Current.skillSlots[slot] = data.ID;
        }

        // Every placement saves the profile and fires SkillAssignmentModifiedEvent.
        SaveSystem.SavePlayerProfile();
        EventCenter.Invoke(new SkillAssignmentModifiedEvent());
    }
    
    private void SetNotEquipped(int slot)
    {
        // A locked fury slot has a null entry, so clearing it does nothing.
        if (GetSlotAtIndex(slot) == null)
        {
            return;
        }

        _lastModifiedNonEmptyItemId = GetSlotAtIndex(slot).Data.ID;
        var slotToNull = GetSlotAtIndex(slot);
        // The empty placeholder gets weapon 0 for slots 0 and 1 and weapon 1 for every higher
        // index, fury slots included.
        var d = new ItemUIData(emptyItemData, slot < 2 ? 0 : 1);
        slotToNull.Init(d, false);
        slotToNull.SetInactiveColor(Color.white);
        slotToNull.SetInteractable(false);
        slotToNull.IsEmpty = true;

        // Clears the matching profile field, the fury effect for slots 4 and 5 or the stored ID
        // otherwise, then saves and announces the change.
        if (slot == 4)
        {
            PlayerProfile.Current.FuryModeEffectA = FuryModeEffect.None;
        }
        else if (slot == 5)
        {
            PlayerProfile.Current.FuryModeEffectB = FuryModeEffect.None;
        }
        else
        {
            PlayerProfile.Current.skillSlots[slot] = string.Empty;
        }

        SaveSystem.SavePlayerProfile();

        EventCenter.Invoke(new SkillAssignmentModifiedEvent());
    }

    private int GetEquipSlotIndex(ItemUI item)
    {
        // Empty items are found by reference, since several slots can share an empty ID, and
        // filled items are found by ID. The skill list is searched first and fury matches are
        // offset by 4, so fury index 1 gives 5.
        if (string.IsNullOrEmpty(item.Data.ID))
        {
            if (!_equippedSkillUIs.Exists(x => x == item))
            {
                return _equippedFuryUIs.FindIndex(x => x == item) + 4;
            }
            
            return _equippedSkillUIs.FindIndex(x => x == item);
        }
        if (!_equippedSkillUIs.Exists(x => x == item))
        {
            return _equippedFuryUIs.FindIndex(x => x.Data.ID == item.Data.ID) + 4;
        }
            
        return _equippedSkillUIs.FindIndex(x => x.Data.ID == item.Data.ID);
    }


    
        public override void Open()
    {
        // Resetting the flag lets the first input update after opening set the starting selection.
        _firstFrame = true;
        base.Open();
        InputProvider.ResetAxes();
        // Cancel is bound to Close here; it is unbound in Close and while an assignment is in
        // progress.
        onCancelPressed.AddListener(Close);
        // Time stays paused until Close resumes it.
        TimeManager.PauseTime();
        InitUI();
        hudToToggle.SetActive(false);
        cancelButton.DisplayAlternativeCancel(false);
    }
    
    public override void Close()
    {
        // With PreventClosing set, Close does nothing, so time stays paused and the HUD stays
        // hidden.
        if (PreventClosing)
        {
            return;
        }

        onCancelPressed.RemoveListener(Close);
        base.Close();
        TimeManager.ResumeTime();
        hudToToggle.SetActive(true);
    }
    
    public override void OnInputUpdated(InputProvider inputProvider)
    {
        base.OnInputUpdated(inputProvider);
        
        // The first update after opening only sets the starting selection.
        if (_firstFrame)
        {
            _firstFrame = false;
            InitSelectionToLeftmostCollected(0);
            return;
        }
        
        var currentSelection = EventSystem.current.currentSelectedGameObject;

        // Restores a selection when none exists or the selected object is inactive.
        if (!currentSelection || !currentSelection.activeInHierarchy)
        {
            InitSelectionToLeftmostCollected(0);
            return;
        }
        
        var item = currentSelection.GetComponent<ItemUI>();

        if (!item)
        {
            return;
        }


        // Outside the assign state nothing more is handled here.
        if (!_inSkillAssignState)
        {
            return;
        }

        if (_inSkillAssignState)
        {
            //special case for spear. different slots :(. weird as hell, needs mods
            if (item.Data.WeaponID == -1)
            {
                // For weapon -1 items the modifier chooses the set: held shows the spear hints,
                // released shows the sword hints.
                if (SkillTree.IsUnlocked("WeaponSpear"))
                {
                    foreach (var axes in spearAxes)
                    {
                        axes.SetActive(InputProvider.ModifierSecondaryWeapon.IsPressed);
                    }

                    foreach (var axes in swordAxes)
                    {
                        axes.SetActive(!InputProvider.ModifierSecondaryWeapon.IsPressed);
                    }
                }
            }
        }

        if (_inSkillAssignState)
        {
            // The hint for fury slot B appears only when slot A is also unlocked.
            if (SkillTree.IsUnlocked("FurySlotA"))
            {
                furyBuffAxes[0].SetActive(true);

                if (SkillTree.IsUnlocked("FurySlotB"))
                {
                    furyBuffAxes[1].SetActive(true);
                }
            }
        }


        // The buttons are checked in this order, so attack beats dash and both beat the skill
        // buttons in the same frame; with no qualifying press nothing is assigned.
        if (InputProvider.PrimaryAttack.JustBecamePressed && SkillTree.IsUnlocked("FurySlotA"))
        {
            _slotBeingAssigned = 4;
        }
        else if (InputProvider.Dash.JustBecamePressed && SkillTree.IsUnlocked("FurySlotB"))
        {
            _slotBeingAssigned = 5;
        }
        else if (InputProvider.Skill1.JustBecamePressed)
        {
            // Skill1 targets slot 0 or 2 and Skill2 slot 1 or 3. For example, a weapon -1 item
            // with the spear unlocked and the modifier held goes to 2, a weapon 1 item always goes
            // to 2, and any other item goes to 0.
            if (item.Data.WeaponID == -1 && SkillTree.IsUnlocked("WeaponSpear"))
            {
                _slotBeingAssigned = InputProvider.ModifierSecondaryWeapon.IsPressed ? 2 : 0;
            }
            else
            {
                _slotBeingAssigned = item.Data.WeaponID == 1 ? 2 : 0;
            }
        }
        else if (InputProvider.Skill2.JustBecamePressed)
        {
            if (item.Data.WeaponID == -1 && SkillTree.IsUnlocked("WeaponSpear"))
            {
                _slotBeingAssigned = InputProvider.ModifierSecondaryWeapon.IsPressed ? 3 : 1;
            }
            else
            {
                _slotBeingAssigned = item.Data.WeaponID == 1 ? 3 : 1;
            }
        }
        else
        {
            return;
        }

        assignAudio.Play();
        // The effect plays at the target slot before SetEquipped replaces what it shows.
        assignFX.PlayAtPosition(GetSlotAtIndex(_slotBeingAssigned).transform.position);
        SetEquipped(item.Data, _slotBeingAssigned);
        // Each assignment ends after one placement, which restores the cancel binding and
        // interactivity.
        ExitSkillAssignState();
    }
}
