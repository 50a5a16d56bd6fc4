/*
 * Overwrites the current profile with inspector-set skills, flags, spells, fury effects, health,
 * mana, rune slots and runes, then saves, reloads player stats and raises a skill-assignment
 * event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class PlayerProfileOverride : MonoBehaviour
{
  [SerializeField] private int extraHp = 1;
  [SerializeField] private int extraMana = 2;
  [FormerlySerializedAs("skill1"), SerializeField]
  private string spell1 = "Firestorm";
  [FormerlySerializedAs("skill2"), SerializeField]
  private string spell2 = "Heal";
  [SerializeField] private string[] toLearn;
  [SerializeField] private bool overrideMoney = true;
  [FormerlySerializedAs("artislots"), SerializeField]
  private int runeslots = 1;
  [SerializeField] private Combat.FuryModeEffect fury1;
  [SerializeField] private Combat.FuryModeEffect fury2;
  [SerializeField] private int money;
  [SerializeField] private int skillpoints;
  [SerializeField] private bool redSwordWriteSave;
  [SerializeField] private List<string> runes;
  [SerializeField] private List<string> flags;

  public void Perform()
  {
    // AddWorldFlag lowercases, so this sets received_sword, one of the flags GetCompletion counts.
    if (redSwordWriteSave)  PlayerProfile.AddWorldFlag("RECEIVED_SWORD");
    // Existing skills are replaced, not merged. Each toLearn id becomes collected, unequipped and
    // not new, and a repeated id makes Dictionary.Add throw.
    PlayerProfile.Current.skillDatas.Clear();
    foreach (string id in toLearn)
    {
      var data = new ItemSavableData(false, true, false);
      PlayerProfile.Current.skillDatas.Add(id, data);
    }
    foreach (string flag in flags)
      PlayerProfile.AddWorldFlag(flag);
    PlayerProfile.Current.skillSlots[0] = spell1;
    PlayerProfile.Current.skillSlots[1] = spell2;
    PlayerProfile.Current.FuryModeEffectA = fury1;
    PlayerProfile.Current.FuryModeEffectB = fury2;
    // Three shards per orb, so lifeOrbsCollected comes out equal to extraHp.
    PlayerProfile.Current.lifeShardsCollected = extraHp * 3;
    PlayerProfile.Current.currentHP = Fjor.BASE_MAX_HP + extraHp;
    PlayerProfile.Current.manaShardsCollected = extraMana;
    // The shard count is kept as given, but only whole orbs raise mana: extraMana 3 gives 3/2 = 1
    // orb's worth.
    PlayerProfile.Current.currentMana = Fjor.BASE_MAX_MANA + (extraMana / 2) * Combat.Rage.ExtraMaxManaPerCollectible;
    PlayerProfile.Current.maxArtifactSlots = runeslots;
    PlayerProfile.Current.artifacts.Clear();
    // Runes are equipped in list order, and each list index becomes its equipment slot.
    for (int index = 0; index < runes.Count; index++)
    {
      var data = new ItemSavableData(true, true, false, index);
      PlayerProfile.Current.artifacts.Add(runes[index], data);
    }
    if (overrideMoney)
    {
      PlayerProfile.Current.currency = money;
      PlayerProfile.Current.skillPoints = skillpoints;
    }
    // Runs after every field is set, so the saved file and the reloaded stats both hold the whole
    // override.
    SaveSystem.SavePlayerProfile();
    LevelManager.LoadPlayerStats();
    EventCenter.Invoke(new SkillAssignmentModifiedEvent());
  }
}
