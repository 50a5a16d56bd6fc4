/*
 * Holds one save slot's progress and derives values from it, such as orb counts and a completion
 * score. Newtonsoft.Json builds it through the id constructor, whose assignments are the defaults
 * a new profile starts with. The second constructor copies another profile under a new ID. All
 * static members act on SaveSystem.CurrentProfile, not on any particular instance. World flags are
 * stored lower-case, and each static flag helper lowercases its argument before comparing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class PlayerProfile
{
  public const bool Demo = false;
  [Obsolete]
  public const bool Showcase = false;

  /// <summary>
  /// Newtonsoft.Json calls this on load with the saved id, because ID is readonly and can only be
  /// set in a constructor.
  /// </summary>
  [JsonConstructor]
  public PlayerProfile(int id)
  {
    ID = id;
    DateCreated = DateTime.Now;
    Version = Application.version;
    sceneOfLatestCheckpoint = string.Empty;
    storyDemoCheckpointScene = string.Empty;
    shownRuneTut = false;
    shownDashTut = false;
    miniCheckpointSpawnX = 0;
    miniCheckpointSpawnY = 0;
    miniCheckpointActive = false;
    currentHP = -1;
    currentMana = -1;
    currentWard = -1;
    currency = 0;
    skillPoints = 0;
    skillPointsEverCollected = 0;
    manaShardsCollected = 0;
    lifeShardsCollected = 0;
    maxArtifactSlots = 1;
    currentWeapon = 0;
    FuryModeEffectA = Combat.FuryModeEffect.None;
    FuryModeEffectB = Combat.FuryModeEffect.None;
    transitioningEntrance = null;
    artifacts = new Dictionary<string, ItemSavableData>();
    skillDatas = new Dictionary<string, ItemSavableData>();
    // Starts with two slots, the first empty and the second Heal; PlayerProfileOverride writes
    // indices 0 and 1 directly.
    skillSlots = new List<string> {"", "Heal"};
    worldFlags = new List<string>();
    mapMarkers = new Dictionary<Vector2, int>();
    visitedCheckpoints = new List<string>();
    // Names compare case-insensitively, so "Town" and "town" count as one visit.
    visitedScenes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    visitedMapChunks = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    visitedRegions = new List<string>();
    mapIconPositions = new Dictionary<string, int>();
    crucibleIdAndWaveSetsReached = new Dictionary<int, int>();
    worldObjectsInteracted = new Dictionary<Tuple<string, int>, int>();
    combatTrialsCompleted = new List<CombatTrialCompletion>();
  }

  /// <summary>
  /// Each collection is a new container, so adding or removing entries on the copy leaves the
  /// original alone. ItemSavableData is a class, though, so artifact and skill entries are the same
  /// objects in both profiles: setting Collected or NewlyAcquired on one changes the other.
  /// </summary>
  public PlayerProfile(PlayerProfile original, int newID)
  {
    ID = newID;
    DateCreated = DateTime.Now;
    Version = original.Version;
    sceneOfLatestCheckpoint = original.sceneOfLatestCheckpoint;
    storyDemoCheckpointScene = original.storyDemoCheckpointScene;
    shownRuneTut = original.shownRuneTut;
    shownDashTut = original.shownDashTut;
    miniCheckpointSpawnX = original.miniCheckpointSpawnX;
    miniCheckpointSpawnY = original.miniCheckpointSpawnY;
    miniCheckpointActive = original.miniCheckpointActive;
    currentHP = original.currentHP;
    currentMana = original.currentMana;
    currentWard = original.currentWard;
    currency = original.currency;
    skillPoints = original.skillPoints;
    skillPointsEverCollected = original.skillPointsEverCollected;
    manaShardsCollected = original.manaShardsCollected;
    lifeShardsCollected = original.lifeShardsCollected;
    maxArtifactSlots = original.maxArtifactSlots;
    currentWeapon = original.currentWeapon;
    FuryModeEffectA = original.FuryModeEffectA;
    FuryModeEffectB = original.FuryModeEffectB;
    transitioningEntrance = original.transitioningEntrance;
    artifacts = new Dictionary<string, ItemSavableData>(original.artifacts);
    skillDatas = new Dictionary<string, ItemSavableData>(original.skillDatas);
    skillSlots = new List<string>(original.skillSlots);
    worldFlags = new List<string>(original.worldFlags);
    mapMarkers = new Dictionary<Vector2, int>(original.mapMarkers);
    visitedRegions = new List<string>(original.visitedRegions);
    mapIconPositions = new Dictionary<string, int>(original.mapIconPositions);
    visitedCheckpoints = new List<string>(original.visitedCheckpoints);
    // The comparer must be passed again, or the copied sets would match names case-sensitively.
    visitedScenes = new HashSet<string>(original.visitedScenes, StringComparer.OrdinalIgnoreCase);
    visitedMapChunks = new HashSet<string>(original.visitedMapChunks, StringComparer.OrdinalIgnoreCase);
    crucibleIdAndWaveSetsReached = new Dictionary<int, int>(original.crucibleIdAndWaveSetsReached);
    worldObjectsInteracted = new Dictionary<Tuple<string, int>, int>(original.worldObjectsInteracted);
    combatTrialsCompleted = new List<CombatTrialCompletion>(original.combatTrialsCompleted);
  }

  /// <summary>
  /// Integer division at two shards per orb, so 5 shards give 2 orbs and the leftover shard is
  /// dropped.
  /// </summary>
  public int manaOrbsCollected => manaShardsCollected / 2;
  /// <summary>
  /// Three shards per orb, so 7 shards give 2.
  /// </summary>
  public int lifeOrbsCollected => lifeShardsCollected / 3;

  /// <summary>
  /// Sums one point per unit of progress and clamps the total to 0..100. Artifact slots count only
  /// beyond the first, and skill points ever collected count up to 20. Example: 4 mana shards, 6
  /// life shards, 3 collected artifacts, 2 slots, 25 skill points, Dash and Blink collected, and
  /// received_spear set give 4+6+3+1+20+2+1 = 37.
  /// </summary>
  public int GetCompletion()
  {
    // While the latest checkpoint is prologuedream, the score is 0 whatever the counts are.
    if (sceneOfLatestCheckpoint == "prologuedream") return 0;
    return Mathf.Clamp(
                       manaShardsCollected +
                       lifeShardsCollected +
                       CollectedArtifacts +
                       (maxArtifactSlots - 1) +
                       Mathf.Clamp(skillPointsEverCollected, 0, 20) +
                       (IsSkillAllocated("WallJump") ? 1 : 0) +
                       (IsSkillAllocated("Dash") ? 1 : 0) +
                       (IsSkillAllocated("FurySlotA") ? 1 : 0) +
                       (IsSkillAllocated("FurySlotB") ? 1 : 0) +
                       (IsSkillAllocated("CrystalResonator") ? 1 : 0) +
                       (IsSkillAllocated("Firestorm") ? 1 : 0) +
                       (IsSkillAllocated("Earthshatter") ? 1 : 0) +
                       (IsSkillAllocated("Blink") ? 1 : 0) +
                       (IsSkillAllocated("FlameRise") ? 1 : 0) +
                       (IsSkillAllocated("Drain") ? 1 : 0) +
                       (IsSkillAllocated("Fissure") ? 1 : 0) +
                       (IsSkillAllocated("Thunderbolt") ? 1 : 0) +
                       (IsSkillAllocated("Barrage") ? 1 : 0) +
                       (IsSkillAllocated("BladeEcho") ? 1 : 0) +
                       (IsSkillAllocated("Ward") ? 1 : 0) +
                       (IsSkillAllocated("Apotheosis") ? 1 : 0) +
                       (worldFlags.Contains("witchdefeated") ? 1 : 0) +
                       (worldFlags.Contains("received_spear") ? 1 : 0) +
                       (worldFlags.Contains("received_sword") ? 1 : 0),
                       0, 100);

    // A skill counts only when it has a saved entry and that entry is Collected; Equipped is not
    // checked.
    bool IsSkillAllocated(string id) => skillDatas.ContainsKey(id) && skillDatas[id].Collected;
  }

  [JsonIgnore]
  public bool hasUcheckedRunes => artifacts.Values.Any(x => x.NewlyAcquired);

  /// <summary>
  /// True when a saved entry resolves to a Skill that is a spell, live-allocated and still
  /// NewlyAcquired. Heal and Firestorm are excluded even when they qualify. Recomputed on each read
  /// and not saved.
  /// </summary>
  [JsonIgnore]
  public bool hasUncheckedSkills => skillDatas.Any(x =>
                                                   {
                                                     Skill skill = SkillTree.GetSkill(x.Key);
                                                     return skill && skill.IsSpell && skill.Allocated &&
                                                            x.Value.NewlyAcquired &&
                                                            skill.ID != "Heal" && skill.ID != "Firestorm";
                                                   });

  /// <summary>
  /// Uses the same pattern for checkpoint-learnable skills whose prerequisites are all allocated;
  /// the skill itself need not be allocated.
  /// </summary>
  [JsonIgnore]
  public bool hasUncheckedMasteries => skillDatas.Any(x =>
                                                      {
                                                        Skill skill = SkillTree.GetSkill(x.Key);
                                                        return skill && skill.CanLearnAtCheckpointAndPrereqsMet &&
                                                               x.Value.NewlyAcquired;
                                                      });

  public readonly int ID;
  public DateTime DateCreated;
  public string Version;
  public string sceneOfLatestCheckpoint;
  public string storyDemoCheckpointScene;
  public bool miniCheckpointActive;
  public bool diedOrTeleporting;
  public float miniCheckpointSpawnX;
  public float miniCheckpointSpawnY;
  public bool miniCheckpointFaceRight;
  public int currentHP;
  public int currentMana;
  public int currentWard;
  public int currentWeapon;
  public int currency;
  public int skillPoints;
  public int skillPointsEverCollected;
  public int manaShardsCollected;
  public int lifeShardsCollected;
  public int maxArtifactSlots;
  public Combat.FuryModeEffect FuryModeEffectA;
  public Combat.FuryModeEffect FuryModeEffectB;
  public string transitioningEntrance;
  public bool healedAtLeastOnce;
  public bool shownRuneTut;
  public bool shownDashTut;
  public Dictionary<string, ItemSavableData> artifacts;
  public List<string> skillSlots;
  public List<string> worldFlags;
  public List<string> visitedRegions;
  [JsonConverter(typeof(Vector2IntDictionaryConverter))]
  public Dictionary<Vector2, int> mapMarkers;
  public Dictionary<string, int> mapIconPositions;
  public Dictionary<string, ItemSavableData> skillDatas;
  public List<string> visitedCheckpoints;
  public HashSet<string> visitedScenes;
  public HashSet<string> visitedMapChunks;

  [JsonConverter(typeof(SpecialDictionaryConverterStrInt))]
  public Dictionary<Tuple<string, int>, int> worldObjectsInteracted;
  public List<CombatTrialCompletion> combatTrialsCompleted;
  public Dictionary<int, int> crucibleIdAndWaveSetsReached;

  /// <summary>
  /// Counts Collected artifacts whether or not they are equipped; GetCompletion adds this count.
  /// </summary>
  public int CollectedArtifacts => artifacts.Count(x => x.Value.Collected);

  /// <summary>
  /// Each static member below goes through this, so a current profile must exist before any of them
  /// is called.
  /// </summary>
  public static PlayerProfile Current => SaveSystem.CurrentProfile;

  /// <summary>
  /// Lowercases the query to match how flags are stored, so "Witch" finds "witch".
  /// </summary>
  public static bool HasWorldFlag(string stringID) => Current.worldFlags.Contains(stringID.ToLowerInvariant());

  /// <summary>
  /// Returns false and raises nothing if the flag already exists. Otherwise it stores the flag
  /// lower-case, raises FlagAddedEvent with the lowered name and returns true.
  /// </summary>
  public static bool AddWorldFlag(string stringID)
  {
    stringID = stringID.ToLowerInvariant();
    if (Current.worldFlags.Contains(stringID)) return false;
    Current.worldFlags.Add(stringID.ToLowerInvariant());
    EventCenter.Invoke(new FlagAddedEvent(stringID));
    return true;
  }

  /// <summary>
  /// Logs an error and returns false when the flag is absent; unlike adding, removal raises no
  /// event.
  /// </summary>
  public static bool RemoveWorldFlag(string stringID)
  {
    stringID = stringID.ToLowerInvariant();
    if (!Current.worldFlags.Contains(stringID))
    {
      Debug.LogError("World flag did not exist! " + stringID);
      return false;
    }
    Current.worldFlags.Remove(stringID.ToLowerInvariant());
    return true;
  }

  /// <summary>
  /// Scans artifacts before skills, so an id in both reports the artifact's flag; an unknown id
  /// yields false.
  /// </summary>
  public static bool IsItemNewlyAcquired(string id)
  {
    foreach (KeyValuePair<string, ItemSavableData> pair in Current.artifacts)
      if (pair.Key == id)
        return pair.Value.NewlyAcquired;
    foreach (KeyValuePair<string, ItemSavableData> pair in Current.skillDatas)
      if (pair.Key == id)
        return pair.Value.NewlyAcquired;
    return false;
  }

  /// <summary>
  /// Clears the flag in both collections, since the id may be in either; an id in neither is
  /// ignored.
  /// </summary>
  public static void ClearNewlyAcquiredItemStatus(string id)
  {
    Current.artifacts.TryGetValue(id, out ItemSavableData rune);
    if (rune != null) rune.NewlyAcquired = false;
    Current.skillDatas.TryGetValue(id, out ItemSavableData skill);
    if (skill != null) skill.NewlyAcquired = false;
  }
}
