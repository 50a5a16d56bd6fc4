/*
 * Turns gameplay input into menu, hint and weapon-swap actions while this handler is on top of
 * InputProvider's handler stack, which calls OnInputUpdated each frame after the axes refresh. The
 * static Active flag follows the stack's start and stop calls and turns false on the first
 * PlayerDiedEvent. Trial events set a flag that decides whether the pause menu offers abandoning.
 * A weapon swap flips the player's alt-weapon state and raises SkillAssignmentModifiedEvent, which
 * rebinds the skill buttons and refreshes the skill labels.
 */
using System;
using UnityEngine;

namespace Zalvavia.Input {
  public class GameplayInputHandler : Singleton<GameplayInputHandler>, IInputHandler {
    [SerializeField] private bool fullCutsceneMode;

    private bool _trialActive;

    public static bool Active { get; private set; }

    void Awake() {
      EventCenter.AddListenerOnce<PlayerDiedEvent>(OnPlayerDied);
      EventCenter.AddListener<TrialStartEvent>(_ => { _trialActive = true; });
      EventCenter.AddListener<TrialEndEvent>(_ => { _trialActive = false; });
    }

    void OnPlayerDied(PlayerDiedEvent e) {
      Active = false;
    }

    public void OnStartedHandlingInput() {
      Active = true;
    }

    public void OnInputUpdated(InputProvider inputProvider) {
      if (fullCutsceneMode) return;

      if (InputProvider.Cancel.ConsumePressedTrigger()) {
        IngameMenuManager.SetAbandonButtonActive(_trialActive && TrialGroup.CurrentRunning);
        IngameMenuManager.SetActive(true);
      }

      // The weapon check comes first, so the attack press is consumed only when the player is
      // unarmed and stays readable for attack code otherwise.
      if (!LevelManager.Player.HasAWeapon && InputProvider.PrimaryAttack.ConsumePressedTrigger()) {
        HintPresenter.ShowNoWeaponHint();
      }

      if (InputProvider.Map.ConsumePressedTrigger()) {
        if (MapScrollHandler.MapExistsForActiveScene)
          IngameMenuManager.OpenMap();
        else
          HintPresenter.ShowMapNotAvailableHint();
      }

      // Nothing below runs until the spear is unlocked, so every swap mode is ignored before then.
      if (!SkillTree.IsUnlocked("WeaponSpear")) return;

      switch (PlayerPreferences.weaponSwapMode) {
        // Weapon swap priority logic:
        case WeaponSwapMode.Press:
          if (InputProvider.ModifierSecondaryWeapon.ConsumePressedTrigger()) SwapWeapon();
          break;
        case WeaponSwapMode.HoldForSecondary:
          // The player should be on the alt weapon exactly while the modifier is held; a swap runs
          // only when the two disagree, e.g. the modifier is pressed while the main weapon is out.
          if (!LevelManager.Player.UsingAltWeapon && InputProvider.ModifierSecondaryWeapon.IsPressed ||
              LevelManager.Player.UsingAltWeapon && !InputProvider.ModifierSecondaryWeapon.IsPressed)
          {
            SwapWeapon();
          }
          break;
        case WeaponSwapMode.HoldForPrimary:
          if (LevelManager.Player.UsingAltWeapon && InputProvider.ModifierSecondaryWeapon.IsPressed ||
              !LevelManager.Player.UsingAltWeapon && !InputProvider.ModifierSecondaryWeapon.IsPressed)
          {
            SwapWeapon();
          }
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    private void SwapWeapon() {
      LevelManager.Player.UsingAltWeapon = !LevelManager.Player.UsingAltWeapon;
      EventCenter.Invoke(new SkillAssignmentModifiedEvent());
    }

    public void OnStoppedHandlingInput() {
      Active = false;
    }
  }
}
