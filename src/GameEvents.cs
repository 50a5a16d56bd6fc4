/*
 * Defines the message types passed through EventCenter. Each derives from the empty GameEvent base
 * and carries at most a few payload fields set in its constructor. Listeners subscribe by the
 * concrete type, as in EventCenter.AddListener<ChaosBindCompleteEvent>, so classes without fields
 * still serve as distinct signals. Most payloads are readonly fields. A few, such as
 * EnemyDiedEvent.comb, TrialStartEvent.t and PlayerTakenDamageEvent.Damage, are plain public
 * fields that can be overwritten after construction.
 */
using Combat;
using UnityEngine;

public class GameEvent
{
}

public class LanguageChangedEvent : GameEvent
{
}

public class LevelGeometryChangedEvent : GameEvent
{
}

/// <summary>
/// comb is the only payload. The constructor stores the passed reference as is, null included, and
/// the field stays writable afterwards.
/// </summary>
public class EnemyDiedEvent : GameEvent
{
	public Combatant comb;

	public EnemyDiedEvent(Combatant comb)
	{
		this.comb = comb;
	}
}

public class EnemyStunnedEvent : GameEvent
{
	public Combatant comb;

	public EnemyStunnedEvent(Combatant comb)
	{
		this.comb = comb;
	}
}

public class MoneyPileBrokenEvent : GameEvent
{
}

public class MasteryAllocatedEvent : GameEvent
{
}

/// <summary>
/// ID keeps whatever string the caller passes, with no checking.
/// </summary>
public class ImportantItemCollectedEvent : GameEvent
{
	public string ID;

	public ImportantItemCollectedEvent(string id)
	{
		this.ID = id;
	}
}

public class DisplaySettingsChangedEvent : GameEvent
{
}

public class ButtonSelectedEvent : GameEvent
{
	/// <summary>
	/// readonly stops the reference from being swapped after construction, but the MenuButton it
	/// points to can still change.
	/// </summary>
	public readonly MenuButton button;

	public ButtonSelectedEvent(MenuButton button)
	{
		this.button = button;
	}
}

public class PlayerUsedAttackEvent : GameEvent
{
}

public class PlayerReachedLowLifeEvent : GameEvent
{
}

public class FullScreenMenuOpenedEvent : GameEvent
{
}

public class FullScreenMenuClosedEvent : GameEvent
{
}

public class PlayerNoLongerOnLowLifeEvent : GameEvent
{
}

public class TrialProgressUpdatedEvent : GameEvent
{
	/// <summary>
	/// Stored without any range check.
	/// </summary>
	public readonly float progress;

	public TrialProgressUpdatedEvent(float progress)
	{
		this.progress = progress;
	}
}

public class ShouldShowSubmitMenu : GameEvent
{
	public readonly string itemWorldFlag;

	public ShouldShowSubmitMenu(string itemWorldFlag)
	{
		this.itemWorldFlag = itemWorldFlag;
	}
}

public class ItemSubmittedEvent : GameEvent
{
}

public class ShouldShowInteractiveBlockTutorial : GameEvent
{
}

public class DialogueStartedEvent : GameEvent
{
	/// <summary>
	/// Same shape as DialogueEndedEvent below: one public flag, set at construction and writable
	/// later.
	/// </summary>
	public bool shownPassively;

	public DialogueStartedEvent(bool shownPassively)
	{
		this.shownPassively = shownPassively;
	}
}

public class DialogueEndedEvent : GameEvent
{
	public bool shownPassively;

	public DialogueEndedEvent(bool shownPassively)
	{
		this.shownPassively = shownPassively;
	}
}

public class RebindedActionsEvent : GameEvent
{
}

public class SkillAssignmentModifiedEvent : GameEvent
{
}

public class PlayerDodgedEvent : GameEvent
{
}

public class IngameControlsDisplayModeChangedEvent : GameEvent
{
}

public class PlayerDiedEvent : GameEvent
{
}

public class RuneSlotCollectedEvent : GameEvent
{		
}

public class PlayerTakenDamageEvent : GameEvent
{
	public int Damage;

	public PlayerTakenDamageEvent(int damage)
	{
		Damage = damage;
	}
}

public class ComboCounterAddedEvent : GameEvent
{
}

public class ComboCounterDroppedEvent : GameEvent
{
}

public class FuryModeStartedEvent : GameEvent
{
}

public class FuryModeEndedEvent : GameEvent
{
}

public class BrightnessModifiedEvent : GameEvent
{
}

/// <summary>
/// Bundles the damage amount with the Hit and an IsCharacter flag. All three are writable public
/// fields.
/// </summary>
public class PlayerDealtDamageEvent : GameEvent
{
	public int Damage;

	public bool IsCharacter;

	public Hit Hit;

	public PlayerDealtDamageEvent(int damage, bool isCharacter, Hit hit)
	{
		Damage = damage;
		IsCharacter = isCharacter;
		Hit = hit;
	}
}

public class PlayerPoisonedEvent : GameEvent
{
}

public class PlayerUnpoisonedEvent : GameEvent
{
}

public class PlayerPerfectBlockedEvent : GameEvent
{
}

public class UseSkillOutOfManaEvent : GameEvent
{
}

public class MaxManaChangedEvent : GameEvent
{
}

public class IncreaseMaxManaEquippedEvent : GameEvent
{
}

public class PlayerHurtByHazardEvent : GameEvent
{
}

public class BossAppearEvent : GameEvent
{
	/// <summary>
	/// BossAppearEvent and BossDiedEvent have the same shape: one readonly Combatant reference.
	/// </summary>
	public readonly Combatant enemy;

	public BossAppearEvent(Combatant enemy)
	{
		this.enemy = enemy;
	}
}

public class BossDiedEvent : GameEvent
{
	public readonly Combatant enemy;

	public BossDiedEvent(Combatant enemy)
	{
		this.enemy = enemy;
	}
}

public class SkillPointCollectedEvent : GameEvent
{
	public readonly int amount;

	public SkillPointCollectedEvent(int amount)
	{
		this.amount = amount;
	}
}

public class GodShardCollectedEvent : GameEvent
{
	/// <summary>
	/// Vector2 is a struct, so the position is copied at construction. Later changes to the
	/// caller's vector don't affect the event.
	/// </summary>
	public readonly Vector2 pos;

	public GodShardCollectedEvent(Vector2 pos)
	{
		this.pos = pos;
	}
}

public class TrialItemCollectedEvent : GameEvent
{
}

public class TrialTimerStarted : GameEvent
{
}

public class TrialTimerEnded : GameEvent
{
}

public class TrialGoalUpdated : GameEvent
{
	public string Goal;

	public TrialGoalUpdated(string goal)
	{
		Goal = goal;
	}
}

public class ShouldDropAccumulatedTrialMoney : GameEvent
{
}

public class TrialEnemySpawnFXBegin : GameEvent
{
}

public class TrialWaveSetUpdated : GameEvent
{
	public readonly int WaveSet;

	public TrialWaveSetUpdated(int waveSet)
	{
		WaveSet = waveSet;
	}
}

/// <summary>
/// Generic over the Interactable subtype, so each T gives a separate event class, and interactable
/// is typed as T without a cast.
/// </summary>
public class MenuInteractionSubmitEvent<T> : GameEvent where T : Interactable
{
	public readonly T interactable;

	public MenuInteractionSubmitEvent(T interactable)
	{
		this.interactable = interactable;
	}
}

/// <summary>
/// Carries no data. Only the type argument T tells the cancel events for different interactables
/// apart.
/// </summary>
public class MenuInteractionCancelEvent<T> : GameEvent where T : Interactable
{
}

public class InteractionStoppedEvent<T> : GameEvent where T : Interactable
{
	public readonly T interactable;

	public InteractionStoppedEvent(T interactable)
	{
		this.interactable = interactable;
	}
}

public class TrialGroupSubmittedTrialAbandonEvent : GameEvent
{
}

public class LifeShardCollectedEvent : GameEvent
{
}

public class ManaShardCollectedEvent : GameEvent
{
}

public class TrialStartEvent : GameEvent
{
	public Trial t;

	/// <summary>
	/// Reads MusicIntensity from the stored t on each access instead of caching it, so it follows
	/// the Trial's current value.
	/// </summary>
	public CombatMusicIntensity Intensity => t.MusicIntensity;

	public TrialStartEvent(Trial t)
	{
		this.t = t;
	}
}

public class TrialEndEvent : GameEvent
{
	public Trial t;

	public TrialEndEvent(Trial t)
	{
		this.t = t;
	}
}

public class RuneSetEquippedEvent : GameEvent
{
	public readonly string id;

	public readonly bool Equipped;

	public readonly int Slot;

	/// <summary>
	/// slot defaults to -1, so Slot is -1 for any event raised without a slot argument.
	/// </summary>
	public RuneSetEquippedEvent(string id, bool equipped, int slot = -1)
	{
		this.id = id;
		Equipped = equipped;
		Slot = slot;
	}
}

public class PlayerUsedSkillEvent : GameEvent
{
	public readonly Skill skill;

	public PlayerUsedSkillEvent(Skill skill)
	{
		this.skill = skill;
	}
}

public class CurrencyCollectedEvent : GameEvent
{
	/// <summary>
	/// amount is stored as given, with no sign or range check.
	/// </summary>
	public readonly int amount;

	public CurrencyCollectedEvent(int amount)
	{
		this.amount = amount;
	}
}

public class InteractableInRangeEvent : GameEvent
{
	/// <summary>
	/// InteractableInRangeEvent and InteractableOutOfRangeEvent each carry the single interactable
	/// that arrived or left.
	/// </summary>
	public readonly Interactable newInteractable;

	public InteractableInRangeEvent(Interactable newInteractable)
	{
		this.newInteractable = newInteractable;
	}
}

public class InteractableOutOfRangeEvent : GameEvent
{
	public readonly Interactable oldInteractable;

	public InteractableOutOfRangeEvent(Interactable oldInteractable)
	{
		this.oldInteractable = oldInteractable;
	}
}

public class InteractorTargetChanged : GameEvent
{
	public readonly Interactable interactable;

	public InteractorTargetChanged(Interactable interactable)
	{
		this.interactable = interactable;
	}
}

public class WallJumpUnlocked : GameEvent
{
}

public class CollectorAppearedEvent : GameEvent
{
}

public class ChaosBindCompleteEvent : GameEvent
{
}

public class DashUnlocked : GameEvent
{
}

public class SkillAllocatedEvent : GameEvent
{
	/// <summary>
	/// This event, SkillUnallocatedEvent, SkillLearnedThroughUltEvent and RuneCollectedEvent each
	/// carry only a readonly string id.
	/// </summary>
	public readonly string id;

	public SkillAllocatedEvent(string id)
	{
		this.id = id;
	}
}

public class SkillUnallocatedEvent : GameEvent
{
	public readonly string id;

	public SkillUnallocatedEvent(string id)
	{
		this.id = id;
	}
}

public class SkillLearnedThroughUltEvent : GameEvent
{
	public readonly string id;

	public SkillLearnedThroughUltEvent(string id)
	{
		this.id = id;
	}
}

public class RuneCollectedEvent : GameEvent
{
	public readonly string id;

	public RuneCollectedEvent(string id)
	{
		this.id = id;
	}
}

public class PlayerSwitchedWeaponEvent : GameEvent
{
	/// <summary>
	/// Unlike the string ids of the neighbouring events, this id is an int.
	/// </summary>
	public readonly int id;

	public PlayerSwitchedWeaponEvent(int id)
	{
		this.id = id;
	}
}

public class TrialGroupSubmittedTrialStartEvent : GameEvent
{
	public readonly int id;

	public TrialGroupSubmittedTrialStartEvent(int id)
	{
		this.id = id;
	}
}

public class FlagAddedEvent : GameEvent
{
	public readonly string id;

	public FlagAddedEvent(string id)
	{
		this.id = id;
	}
}
