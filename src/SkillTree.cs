/*
 * Keeps every Skill component found under this object in an array and in a dictionary keyed by ID,
 * and answers static queries about them through the singleton instance. Awake builds both
 * collections from the player profile's saved skill data and then listens for allocation events.
 * Allocating or unallocating a skill unlocks or locks it and changes the player's jump count for
 * DoubleJump. For spells it also fills or clears entries in the profile's skill slot list. Each
 * change to a skill's allocation is written back to the profile and saved, and the static
 * accessors need Awake to have run because they read the instance's dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillTree : Singleton<SkillTree>
{
    private Skill[] _skills;

    /// <summary>
    /// Built once in Awake from _skills and keyed by skill ID, so two skills with the same ID make
    /// Dictionary.Add throw.
    /// </summary>
    private Dictionary<string, Skill> _skillLookup;

    //Returns whether the skill exists and whether it has been allocated and unlocked
    public static bool IsUnlocked(string id)
    {
        // An unknown ID returns false here instead of throwing, unlike IsSpell, GetIconForID and
        // GetDisplayNameForID.
        return Instance._skillLookup.ContainsKey(id) && Instance._skillLookup[id].Allocated;
    }

    public static Skill[] Skills => Instance._skills;

    public static Skill GetSkill(string skillID)
    {
        // Returns null for an unknown ID, because TryGetValue leaves the out value at its default.
        Instance._skillLookup.TryGetValue(skillID, out var skill);
        return skill;
    }

    public static bool IsSpell(string skillID)
    {
        Instance._skillLookup.TryGetValue(skillID, out var skill);

        // Unity's object truth test is false for the missing entry, so an unknown ID throws
        // KeyNotFoundException instead of returning false.
        if (!skill)
        {
            throw new KeyNotFoundException();
        }

        return skill.IsSpell;
    }

    public static Sprite GetIconForID(string skillID)
    {
        Instance._skillLookup.TryGetValue(skillID, out var skill);
        if (!skill)
        {
            throw new KeyNotFoundException();
        }

        return skill.Icon;
    }

    public static string GetDisplayNameForID(string skillID)
    {
        Instance._skillLookup.TryGetValue(skillID, out var skill);
        if (!skill)
        {
            throw new KeyNotFoundException();
        }

        return skill.DisplayName;
    }

    public static bool AreAllSpellsAllocated()
    {
        // Returns true when no spell is left unallocated, and also when there are no spells at
        // all.
        foreach (var keyValuePair in Instance._skillLookup)
        {
            if (keyValuePair.Value.IsSpell && !keyValuePair.Value.Allocated)
            {
                return false;
            }
        }

        return true;
    }

    public static bool AreAllMasteriesAllocated()
    {
        foreach (var keyValuePair in Instance._skillLookup)
        {
            // Only non-spell skills that can be learned at a checkpoint count here; spells are
            // left to AreAllSpellsAllocated.
            if (keyValuePair.Value.CanLearnAtCheckpoint && !keyValuePair.Value.Allocated && !keyValuePair.Value.IsSpell)
            {
                return false;
            }
        }

        return true;
    }

    private void Awake()
    {
        // Order matters: the lookup is built from _skills, and the migrations below call
        // IsUnlocked, which reads the lookup.
        InitSkills();
        CreateSkillLookup();
        SubscribeToCollected();
        
        //Migration for pre-1.2 saves
        if (IsUnlocked("WeaponSpear") && PlayerProfile.Current.skillSlots.Count == 2)
        {
            // Grows a two-entry slot list to four so indices 2 and 3 exist once WeaponSpear is
            // unlocked; OnSkillAllocated does the same when WeaponSpear is allocated.
            PlayerProfile.Current.skillSlots.Add(string.Empty);
            PlayerProfile.Current.skillSlots.Add(string.Empty);
        }
        //Migration for 1.5 saves
        if (IsUnlocked("DoubleJump"))
        {
            // Reapplies the extra jump for a saved DoubleJump, since MaxJumps is otherwise set
            // only by the allocation handlers.
            LevelManager.Player.MaxJumps = 2;
        }
    }


    private void InitSkills()
    {
        // The parameterless GetComponentsInChildren skips inactive objects, so only active child
        // skills are collected.
        _skills = GetComponentsInChildren<Skill>();

        foreach (var skill in _skills)
        {
            //Migration thing for adding new cheats to the save file. This is obviously quasi-ineffective, but doesn't break anything regardless of save version/content
            if (!PlayerProfile.Current.skillDatas.TryGetValue(skill.ID, out var sd))
            {
                //Don't add new skills but don't unlock them when we add them to existing save files
                bool alloc = skill.ID != "Heal" && skill.ID != "Firestorm" &&
                             skill.ViewableBasicMove == false;
                PlayerProfile.Current.skillDatas.Add(skill.name,
                    new ItemSavableData(false, false, alloc, -1));
            }

            // Init gets the saved entry, or the default value of sd when the lookup above found
            // none.
            skill.Init(sd);
            // Each handler captures its own loop variable, so every subscription reports the skill
            // it was registered for.
            skill.SkillAllocStatusChanged += () => OnSkillAllocatedStatusChange(skill);
        }
    }

    private void OnSkillAllocatedStatusChange(Skill skill)
    {
        // Replaces the saved entry, passing the current allocation as both the second and third
        // argument, then saves the whole profile at once.
        PlayerProfile.Current.skillDatas[skill.ID] =
            new ItemSavableData(false, skill.Allocated, skill.Allocated, -1);
        SaveSystem.SavePlayerProfile();
    }


    private void CreateSkillLookup()
    {
        _skillLookup = new Dictionary<string, Skill>();
        foreach (var skill in _skills)
        {
            _skillLookup.Add(skill.ID, skill);
        }
    }

    private void SubscribeToCollected()
    {
        // The allocation handler is also reached directly: Learn calls OnSkillAllocated without
        // going through EventCenter.
        EventCenter.AddListener<SkillAllocatedEvent>(OnSkillAllocated);
        EventCenter.AddListener<SkillUnallocatedEvent>(OnSkillUnallocated);
    }

    private void OnSkillUnallocated(SkillUnallocatedEvent e)
    {
        if (e.id == "DoubleJump")
        {
            // Undoes the extra jump that OnSkillAllocated grants.
            LevelManager.Player.MaxJumps = 1;
        }

        _skillLookup[e.id].Lock();
        // Non-spells stop here. A spell is removed from every slot that holds it, with one
        // SkillAssignmentModifiedEvent for each cleared slot.
        if (!IsSpell(e.id))
        {
            return;
        }

        for (int i = 0; i < PlayerProfile.Current.skillSlots.Count; i++)
        {
            if (PlayerProfile.Current.skillSlots[i] == e.id)
            {
                PlayerProfile.Current.skillSlots[i] = string.Empty;
                EventCenter.Invoke(new SkillAssignmentModifiedEvent());
            }
        }
    }
    
    public static void Learn(string skill)
    {
        // Runs the same handler that the EventCenter listener uses, so other listeners for
        // SkillAllocatedEvent are not notified.
        Instance.OnSkillAllocated(new SkillAllocatedEvent(skill));
    }

    private void OnSkillAllocated(SkillAllocatedEvent e)
    {
        //hacky sketchy auto assign thing. ok.
        void AutoAssignSkill(int slotID)
        {
            // Writes the spell into the slot and announces the change; the caller returns right
            // after, so a spell is placed in at most one slot.
            PlayerProfile.Current.skillSlots[slotID] = e.id;
            EventCenter.Invoke(new SkillAssignmentModifiedEvent());
        }

        //Migration for pre-1.2 saves
        if (e.id == "WeaponSpear" && PlayerProfile.Current.skillSlots.Count == 2)
        {
            PlayerProfile.Current.skillSlots.Add(string.Empty);
            PlayerProfile.Current.skillSlots.Add(string.Empty);
        }

        if (e.id == "DoubleJump")
        {
            LevelManager.Player.MaxJumps = 2;
        }

        _skillLookup[e.id].Unlock();
        // This event fires for every allocated skill, spell or not, before any auto-assignment.
        EventCenter.Invoke(new SkillAssignmentModifiedEvent());
        
        if (!IsSpell(e.id))
        {
            return;
        }

        // Each spell has one fixed slot: Firestorm 0, FlameRise 1, Barrage 2, Thunderbolt 3, and
        // it is placed only if that slot exists and is empty. For example, learning Barrage with
        // slots [Firestorm, "", "", ""] skips the empty slot 1 and fills slot 2, while with only
        // two slots Barrage is never placed.
        for (int i = 0; i < PlayerProfile.Current.skillSlots.Count; i++)
        {
            //auto-assign spell if an empty slot is available.
            //because different skills belong to different weapons we have to be extra fussy here. ALSO if they actually care about this
            if (string.IsNullOrEmpty(PlayerProfile.Current.skillSlots[i]))
            {
                switch (i)
                {
                    case 0:
                        if (e.id == "Firestorm")
                        {
                            AutoAssignSkill(i);
                            return;
                        }

                        break;
                    case 1:
                        if (e.id == "FlameRise")
                        {
                            AutoAssignSkill(i);
                            return;
                        }

                        break;
                    case 2:
                        if (e.id == "Barrage")
                        {
                            AutoAssignSkill(i);
                            return;
                        }

                        break;
                    case 3:
                        if (e.id == "Thunderbolt")
                        {
                            AutoAssignSkill(i);
                            return;
                        }

                        break;
                }
            }
        }
    }
}
