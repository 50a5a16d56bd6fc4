/*
 * Describes one skill: inspector fields exposed through read-only properties, plus an allocation
 * state kept in step with saved data. ID is the object's name. Init merges saved ItemSavableData
 * into the allocation. Unlock and Lock change it, each firing SkillAllocStatusChanged only when
 * the state actually flips.
 */
using System;
using System.Linq;
using Zalvavia;
using Zalvavia.Input;
using JetBrains.Annotations;
using UltEvents;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Serialization;
using UnityEngine.Video;

public class Skill : MonoBehaviour
{
  public bool IsSpell => spell;

  public int SortPriority => sortPriority;

  /// <summary>
  /// All over an empty prerequisites array is true, so a skill with no prerequisites only needs
  /// canLearnAtCheckpoint.
  /// </summary>
  public bool CanLearnAtCheckpointAndPrereqsMet =>
      canLearnAtCheckpoint
      && prerequisites.All(x => x.Allocated);

  public bool CanLearnAtCheckpoint => canLearnAtCheckpoint;

  public bool ViewableBasicMove =>
      viewableBasicMove
      && prerequisites.All(x => x.Allocated);

  public string ID => name;

  public int WeaponID => weaponId;

  public int Price => price;

  public int PriceSkillPoints => priceSkillPoints;

  public Combat.FuryModeEffect FuryModeEffect => furyModeEffect;

  public VideoClip DemonstrationVideo => demonstrationVideo;


  public VirtualAxis Axis1 => axis1;
  public VirtualAxis Axis2 => axis2;

  public bool Axis1Hold => axis1Hold;

  public bool Axis2Hold => axis2Hold;

  public bool Axis1Positive => axis1Positive;

  public bool Axis2Positive => axis2Positive;

  /// <summary>
  /// Null when condition is empty; otherwise condition, followed by a space and condition2 when
  /// condition2 is set.
  /// </summary>
  public string Condition => condition.IsEmpty ? null : condition.GetLocalizedString() + (condition2.IsEmpty ? string.Empty : " " + condition2.GetLocalizedString());

  public bool  Allocated    { get => allocated; private set => allocated = value; }

  public string DisplayName => localizedDisplayName.IsEmpty ? null : localizedDisplayName.GetLocalizedString();

  public LocalizedString DisplayNameLocStr => localizedDisplayName;

  public string Description => localizedDescription.IsEmpty ? null : localizedDescription.GetLocalizedString();

  public LocalizedString DescriptionLocStr => localizedDescription;

  public Sprite Icon => icon;

  /// <summary>
  /// Null data leaves the inspector value unchanged. A skill allocated in the inspector forces the
  /// saved Collected to true; otherwise the saved value wins, so allocated false with Collected
  /// true yields Allocated true.
  /// </summary>
  public void Init(ItemSavableData data)
  {
    if (data == null) return;
    if (allocated) data.Collected = true;
    Allocated = data.Collected;
  }

  /// <summary>
  /// Does nothing if already allocated, so the change event and SkillLearnedThroughUltEvent fire
  /// once per real unlock.
  /// </summary>
  public void Unlock()
  {
    if (Allocated) return;
    Allocated = true;
    SkillAllocStatusChanged.Invoke();
    EventCenter.Invoke(new SkillLearnedThroughUltEvent(name));
  }

  /// <summary>
  /// Unlike Unlock, this raises only SkillAllocStatusChanged and no EventCenter event.
  /// </summary>
  public void Lock()
  {
    if (!Allocated) return;
    Allocated = false;
    SkillAllocStatusChanged.Invoke();
  }

  [UsedImplicitly]
  public void SendUsedEvent() => EventCenter.Invoke(new PlayerUsedSkillEvent(this));

  [SerializeField] private bool allocated;
  [SerializeField] private bool spell;
  [SerializeField] private bool canLearnAtCheckpoint;
  [SerializeField] private bool viewableBasicMove;
  [SerializeField] private int weaponId;

  [SerializeField] private Combat.FuryModeEffect furyModeEffect;

  [SerializeField] private int price;
  [SerializeField] private int priceSkillPoints;
  [SerializeField] private Skill[] prerequisites;
  [SerializeField] private int sortPriority;

  [SerializeField] private LocalizedString localizedDisplayName;
  [SerializeField] private LocalizedString localizedDescription;
  [SerializeField] private Sprite icon;
  [SerializeField] private VideoClip demonstrationVideo;

  [SerializeField] private VirtualAxis axis1;
  [SerializeField] private bool        axis1Hold;
  /// <summary>
  /// Defaults to true on newly added components, as does axis2Positive.
  /// </summary>
  [SerializeField] private bool        axis1Positive = true;

  [SerializeField] private VirtualAxis axis2;
  [SerializeField] private bool axis2Hold;

  [SerializeField] private bool axis2Positive = true;
  [SerializeField] private LocalizedString condition;

  [SerializeField] private LocalizedString condition2;

  /// <summary>
  /// Excluded from Unity serialization, so each instance starts with its own empty event and no
  /// listeners can be set in the inspector.
  /// </summary>
  [NonSerialized] public UltEvent SkillAllocStatusChanged = new UltEvent();

}
