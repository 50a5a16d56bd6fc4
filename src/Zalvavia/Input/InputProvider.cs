/*
 * Owns the game's virtual input axes, polls them each frame and hands the result to whichever
 * input handler is on top of a static stack. Init loads saved binding overrides, registers the
 * serialized axes in a lookup once, and binds the two skill buttons' actions to the spell axes
 * named in the player's skill slots, rebinding whenever SkillAssignmentModifiedEvent fires. Update
 * waits a few frames, refreshes every axis, derives an eight-way movement direction, then calls
 * the top handler. A raw input-system hook tracks whether the keyboard or which gamepad family was
 * used last and announces changes through OnInputSourceUpdated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UltEvents;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.DualShock;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.XInput;
using UnityEngine.Serialization;
using Debug = UnityEngine.Debug;

namespace Zalvavia.Input {
  public class InputProvider : Singleton<InputProvider> {
#region variables

    /// <summary>
    /// Number of Update calls skipped before any axis is polled.
    /// </summary>
    private const int initWaitFrames = 5;

    [SerializeField] private VirtualAxis primaryAttack;
    [SerializeField] private VirtualAxis modifierSecondaryWeapon;
    [SerializeField, FormerlySerializedAs("secondaryAttack")] private VirtualAxis block;

    [SerializeField] private VirtualAxis dash;

    [SerializeField] private VirtualAxis interact;
    [SerializeField] private VirtualAxis submit;
    [SerializeField] private VirtualAxis cancel;
    [SerializeField] private VirtualAxis cancelUI;
    [SerializeField] private VirtualAxis horizontal;
    [SerializeField] private VirtualAxis vertical;
    [SerializeField] private VirtualAxis jump;
    [SerializeField] private VirtualAxis map;

    [SerializeField, FormerlySerializedAs("skill1")]
    private InputActionReference skill1ActionRef;
    [SerializeField, FormerlySerializedAs("skill2")]
    private InputActionReference skill2ActionRef;

    // Spells
    [Space]
    [SerializeField] private VirtualAxis heal;
    [SerializeField] private VirtualAxis thunderbolt;
    [SerializeField] private VirtualAxis drain;
    [SerializeField] private VirtualAxis flamerise;
    [SerializeField] private VirtualAxis blink;
    [SerializeField] private VirtualAxis earthshatter;
    [SerializeField] private VirtualAxis fissure;
    [SerializeField] private VirtualAxis firestorm;
    [SerializeField] private VirtualAxis bladeecho;
    [SerializeField] private VirtualAxis barrage;
    [SerializeField] private VirtualAxis ward;
    [SerializeField] private VirtualAxis apotheosis;

    [SerializeField] private VirtualAxis skill1;
    [SerializeField] private VirtualAxis skill2;

    /// <summary>
    /// When set, Init blocks primary attack and block indefinitely; otherwise it unblocks them.
    /// </summary>
    [SerializeField] private bool blockAttackInput;

    [FormerlySerializedAs("_controlsAsset"), SerializeField]
    private InputActionAsset controlsAsset;

    [Space]
    private static readonly Dictionary<Axis, VirtualAxis> AxesLookup   = new();
    /// <summary>
    /// Only the top handler receives OnInputUpdated; the ones beneath wait until it is popped.
    /// </summary>
    private static readonly Stack<IInputHandler>          Handlers     = new();
    public static readonly  UltEvent<InputSources>        OnInputSourceUpdated = new();

#endregion

#region Properties

    public static VirtualAxis Submit          { get; private set; }
    public static VirtualAxis Cancel          { get; private set; }
    public static VirtualAxis CancelUI        { get; private set; }
    public static VirtualAxis Horizontal      { get; private set; }
    public static VirtualAxis Vertical        { get; private set; }
    public static VirtualAxis PrimaryAttack   { get; private set; }
    public static VirtualAxis ModifierSecondaryWeapon { get; private set; }
    public static VirtualAxis Block           { get; private set; }
    public static VirtualAxis Jump            { get; private set; }
    public static VirtualAxis Dash            { get; private set; }
    /// <summary>
    /// Unlike the other axes, these read the instance fields directly rather than values cached by
    /// InitAxesIfNot.
    /// </summary>
    public static VirtualAxis Skill1                   => Instance.skill1;
    public static VirtualAxis Skill2                   => Instance.skill2;
    public static VirtualAxis Map             { get; private set; }

    private static InputActionReference Skill1Ref { get; set; }
    private static InputActionReference Skill2Ref { get; set; }
    /// <summary>
    /// The spell axes currently bound to each skill button's action, kept so the previous one can
    /// be unbound when a slot changes.
    /// </summary>
    private static VirtualAxis          LastAssignedToSkill1 { get; set; }
    private static VirtualAxis          LastAssignedToSkill2 { get; set; }

    /// <summary>
    /// Normalized, so a full diagonal gives a unit vector rather than one of length about 1.41;
    /// both axes at zero give Vector2.zero.
    /// </summary>
    public static Vector2 MovementDirection =>
      new Vector2(Horizontal.AnalogValue, Vertical.AnalogValue).normalized;

    public static EightDirections MovementDirectionType { get; private set; }
    public static bool MovementDirectionIsDiagonal {
      get {
        switch (MovementDirectionType) {
          case EightDirections.DownLeft:
          case EightDirections.DownRight:
          case EightDirections.UpLeft:
          case EightDirections.UpRight: return true;
          default: return false;
        }
      }
    }

    /// <summary>
    /// True when any of these confirm-like buttons, including CancelUI, went down this frame.
    /// </summary>
    public static bool ContinueJustPressed() {
      return Submit.JustBecamePressed || Jump.JustBecamePressed || PrimaryAttack.JustBecamePressed ||
             CancelUI.JustBecamePressed || Block.JustBecamePressed;
    }

    /// <summary>
    /// True once any of the same buttons has a TimeSincePressed above 0.5.
    /// </summary>
    public static bool ContinueHeld() {
      return Submit.TimeSincePressed > 0.5f || Jump.TimeSincePressed > 0.5f || PrimaryAttack.TimeSincePressed > 0.5f ||
             Block.TimeSincePressed > 0.5f || CancelUI.TimeSincePressed > 0.5f;
    }

    public static InputSources InputSource {
      get;
      private set;
    }

    /// <summary>
    /// Kept across switches to the keyboard, so a keyboard press leaves the last gamepad family in
    /// place.
    /// </summary>
    public static bool CurrentControllerIsPS {
      get;
      private set;
    }

    public static InputActionAsset InputAsset => Instance.controlsAsset;
#endregion

    /// <summary>
    /// The outgoing top handler is told to stop before the incoming one starts.
    /// </summary>
    public static void PushHandler(IInputHandler handler) {
      if (Handlers.Count > 0) Handlers.Peek().OnStoppedHandlingInput();

      Handlers.Push(handler);
      handler.OnStartedHandlingInput();
    }

    public static void PopHandler(IInputHandler handler) {
      if (Handlers.Count <= 0) return;
      // A pop only succeeds for the current top; popping any other handler logs an error and
      // leaves the stack and every handler's state unchanged.
      if (Handlers.Peek() != handler) {
        Debug.LogError("Wrong handler was on top! " + handler.GetType());
        return;
      }
      handler.OnStoppedHandlingInput();
      Handlers.Pop();
      if (Handlers.Count > 0) Handlers.Peek().OnStartedHandlingInput();
    }

    public static void ResetAxes() {
      // Before Init has filled the lookup there is nothing to reset.
      if (!AxesInitialized) return;

      foreach (var axis in AxesLookup) {
        axis.Value.SilentReset();
        axis.Value.UnblockInput();
      }
    }

    public static void Init() {
      Instance.InitI();
    }

#region tick

    private int _waitedFrames;

    private void InitI() {
      // Saved rebinds are applied to the asset before it is enabled further down.
      InputAsset.LoadBindingOverridesFromJson(SaveSystem.GetBinds());
      // The stack is emptied without calling OnStoppedHandlingInput on the handlers it held.
      Handlers.Clear();
      InitAxesIfNot();
      Skill1Ref = skill1ActionRef;
      Skill2Ref = skill2ActionRef;
      LastAssignedToSkill2 = null;
      LastAssignedToSkill1 = null;
      // Every spell axis starts with no action, so only spells placed in skill slots answer to
      // input after the reassignment below.
      heal.SetActionReference(null);
      thunderbolt.SetActionReference(null);
      drain.SetActionReference(null);
      flamerise.SetActionReference(null);
      blink.SetActionReference(null);
      earthshatter.SetActionReference(null);
      bladeecho.SetActionReference(null);
      barrage.SetActionReference(null);
      ward.SetActionReference(null);
      fissure.SetActionReference(null);
      apotheosis.SetActionReference(null);
      firestorm.SetActionReference(null);
      // Slots are read only for a loaded profile; an ID of -1 skips the initial binding.
      if (PlayerProfile.Current is not null && PlayerProfile.Current.ID != -1) OnSpellAssignmentModified();
      EventCenter.AddListener<SkillAssignmentModifiedEvent>(OnSpellAssignmentModified);
      ResetAxes();
      if (blockAttackInput) {
        primaryAttack.BlockInputIndefinite();
        block.BlockInputIndefinite();
      } else {
        primaryAttack.UnblockInput();
        block.UnblockInput();
      }
      controlsAsset.Enable();
      InputSystem.onEvent += OnAnyInput;
      // In a level the gameplay handler becomes the first handler; on the main menu the stack
      // stays empty.
      if (!LevelManager.IsMainMenu) PushHandler(GameplayInputHandler.Instance);
    }

    private void OnDisable() {
      controlsAsset.Disable();
      InputSystem.onEvent -= OnAnyInput;
    }

    private void Update() {
      // The first initWaitFrames (5) Updates return early, so no handler sees input before then.
      if (_waitedFrames < initWaitFrames) {
        _waitedFrames++;
        return;
      }
      foreach (var axis in AxesLookup) {
        axis.Value.UpdateValue();
      }
      Skill1.UpdateValue();
      Skill2.UpdateValue();
      MovementDirectionType = GetDirection(Horizontal.AnalogValue, Vertical.AnalogValue);
      // The top handler runs after all axes and the direction are refreshed, so it reads this
      // frame's values.
      if (Handlers.Count > 0) Handlers.Peek().OnInputUpdated(this);

      if (Debug.isDebugBuild || Application.isEditor) {
        if (Keyboard.current is not null && Keyboard.current.xKey.wasPressedThisFrame)
          Debug.developerConsoleVisible = !Debug.developerConsoleVisible;
      }
    }

    /// <summary>
    /// Maps a stick vector to one of eight 45-degree sectors. Example: (1, 1) gives 45°, plus 22.5
    /// is 67.5, divided by 45 is 1.5, index 1, UpRight; (-1, 0) gives 180°, 202.5 / 45 = 4.5, index
    /// 4, Left; 350° gives 372.5 % 360 = 12.5, index 0, Right.
    /// </summary>
    private static EightDirections GetDirection(float horizontal, float vertical) {
      // The dead zone needs both components under 0.1; (0.05, 0.5) still yields Up.
      if (Mathf.Abs(horizontal) < 0.1f && Mathf.Abs(vertical) < 0.1f) return EightDirections.None;
      // Calculate the angle in degrees
      float angle = Mathf.Atan2(vertical, horizontal) * Mathf.Rad2Deg;

      // Normalize the angle to be between 0 and 360 degrees
      if (angle < 0) {
        angle += 360;
      }

      // Adjust the angle to have the 8 directions:
      // We add 22.5 degrees to center each direction properly
      int directionIndex = (int)((angle + 22.5f) % 360 / 45);

      // Return the direction based on the index
      return directionIndex switch {
        0 => EightDirections.Right,
        1 => EightDirections.UpRight,
        2 => EightDirections.Up,
        3 => EightDirections.UpLeft,
        4 => EightDirections.Left,
        5 => EightDirections.DownLeft,
        6 => EightDirections.Down,
        7 => EightDirections.DownRight,
        _ => EightDirections.None,
      };
    }

    private static bool AxesInitialized => AxesLookup.Count > 0;

    private void InitAxesIfNot() {
      // Buttons
      if (AxesInitialized) return;

      // Each assignment also fills the matching static property, so those properties stay null
      // until Init has run.
      AxesLookup.Add(Axis.PrimaryAttack, PrimaryAttack = primaryAttack);
      AxesLookup.Add(Axis.ModifierSecondaryWeapon, ModifierSecondaryWeapon = modifierSecondaryWeapon);
      AxesLookup.Add(Axis.Block, Block = block);
      AxesLookup.Add(Axis.Jump, Jump = jump);
      AxesLookup.Add(Axis.Dash, Dash = dash);
      AxesLookup.Add(Axis.Submit, Submit = submit);
      AxesLookup.Add(Axis.Cancel, Cancel = cancel);
      AxesLookup.Add(Axis.CancelUI, CancelUI = cancelUI);
      AxesLookup.Add(Axis.Horizontal, Horizontal = horizontal);
      AxesLookup.Add(Axis.Vertical, Vertical = vertical);
      AxesLookup.Add(Axis.Map, Map = map);

      // Spell axes are registered for polling and reset but get no public property; input reaches
      // them only through skill-button binding.
      AxesLookup.Add(Axis.Heal, heal);
      AxesLookup.Add(Axis.Thunderbolt, thunderbolt);
      AxesLookup.Add(Axis.Drain, drain);
      AxesLookup.Add(Axis.FlameRise, flamerise);
      AxesLookup.Add(Axis.Blink, blink);
      AxesLookup.Add(Axis.Earthshatter, earthshatter);
      AxesLookup.Add(Axis.BladeEcho, bladeecho);
      AxesLookup.Add(Axis.Barrage, barrage);
      AxesLookup.Add(Axis.Ward, ward);
      AxesLookup.Add(Axis.Fissure, fissure);
      AxesLookup.Add(Axis.Apotheosis, apotheosis);
      AxesLookup.Add(Axis.Firestorm, firestorm);
    }

    private void OnSpellAssignmentModified(SkillAssignmentModifiedEvent e = null) {
      // Without a player the bindings stay as they were.
      if (!LevelManager.Player) return;
      // Slots 0 and 1 feed the skill buttons with the main weapon, slots 2 and 3 with the alt
      // weapon.
      if (!LevelManager.Player.UsingAltWeapon) {
        SetSkill1(PlayerProfile.Current.skillSlots[0]);
        SetSkill2(PlayerProfile.Current.skillSlots[1]);
      } else {
        SetSkill1(PlayerProfile.Current.skillSlots[2]);
        SetSkill2(PlayerProfile.Current.skillSlots[3]);
      }
    }

    private void SetSkill1(string spellID) {
      // When both buttons last got the same axis, this slot lets go of it without unbinding it.
      if (LastAssignedToSkill1 && LastAssignedToSkill1 == LastAssignedToSkill2) LastAssignedToSkill1 = null;
      if (LastAssignedToSkill1) {
        // Keeping the same spell returns early, so its binding and axis state survive untouched.
        if (!string.IsNullOrEmpty(spellID) && LastAssignedToSkill1 == GetSpellAxisByID(spellID)) return;
        LastAssignedToSkill1.SetActionReference(null);
        LastAssignedToSkill1.SilentReset();
        LastAssignedToSkill1 = null;
      }
      if (string.IsNullOrEmpty(spellID)) return;
      var axis = GetSpellAxisByID(spellID);
      axis.SetActionReference(Skill1Ref);
      LastAssignedToSkill1 = axis;
    }

    private void SetSkill2(string spellID) {
      // Example: slots go from (Heal, Drain) to (Drain, Ward). SetSkill1 unbinds Heal and binds
      // Drain to Skill1Ref, so both trackers now name Drain; here the Skill2 tracker lets go of
      // Drain without unbinding it, and Ward then gets Skill2Ref.
      if (LastAssignedToSkill2 && LastAssignedToSkill1 == LastAssignedToSkill2) LastAssignedToSkill2 = null;
      if (LastAssignedToSkill2) {
        if (!string.IsNullOrEmpty(spellID) && LastAssignedToSkill2 == GetSpellAxisByID(spellID)) return;
        LastAssignedToSkill2.SetActionReference(null);
        LastAssignedToSkill2.SilentReset();
        LastAssignedToSkill2 = null;
      }
      if (string.IsNullOrEmpty(spellID)) return;
      var axis = GetSpellAxisByID(spellID);
      axis.SetActionReference(Skill2Ref);
      LastAssignedToSkill2 = axis;
    }

    /// <summary>
    /// Unknown non-empty IDs throw; both callers filter out null and empty IDs before calling.
    /// </summary>
    private VirtualAxis GetSpellAxisByID(string id) {
      return id switch {
        "Heal"          => heal,
        "Thunderbolt"   => thunderbolt,
        "Drain"         => drain,
        "FlameRise"     => flamerise,
        "Blink"         => blink,
        "Earthshatter"  => earthshatter,
        "BladeEcho"     => bladeecho,
        "Barrage"       => barrage,
        "Ward"          => ward,
        "Firestorm"     => firestorm,
        "Fissure"       => fissure,
        "Apotheosis"    => apotheosis,
        _ => throw new ArgumentException("Unknown spell: " + id),
      };
    }

#endregion

#region InputSource management

    private void OnAnyInput(InputEventPtr value, InputDevice device) {
      // Only state-changing events are inspected; other event types never change the input source.
      if (!value.IsA<StateEvent>() && !value.IsA<DeltaStateEvent>()) return;
      if (!IsPreferredDevice(device)) return;

      // A zero magnitude threshold lists every changed control; IsRealInput applies the real
      // thresholds.
      var changedByEvent = value.EnumerateChangedControls(device, 0.0f);
      foreach (var c in changedByEvent) {
        if (IsRealInput(value, c)) {
          HandleDevice(device);
          // The first control that passes decides, so the rest of the event is skipped.
          return;
        }
      }
    }

    /// <summary>
    /// Filters out synthetic controls and small movements so noise does not flip the input source.
    /// Sticks need a magnitude over 0.5, buttons a value over 0.5, other axes over 0.2; any other
    /// control type never counts.
    /// </summary>
    private bool IsRealInput(InputEventPtr eventPtr, InputControl c) {
      if (c.synthetic) return false;

      if (c is StickControl stickControl) {
        var value = stickControl.ReadValueFromEvent(eventPtr);
        return value.magnitude > 0.5f;
      }

      // Buttons are tested before the axis case because the input system's ButtonControl is an
      // AxisControl, so reversing the order would let a button pass at 0.2.
      if (c is ButtonControl buttonControl)
        return buttonControl.ReadValueFromEvent(eventPtr) > 0.5f;

      if (c is AxisControl axisControl)
        return axisControl.ReadValueFromEvent(eventPtr) > 0.2f;

      return false;
    }

    private bool IsPreferredDevice(InputDevice device) {
      if (device is DualShockGamepad) return true;

      // An XInput device is ignored while any DualShock is connected, so with both attached only
      // the DualShock switches the source.
      if (device is XInputController)
        return !InputSystem.devices.Any(d => d is DualShockGamepad);

      return true;
    }

    private void HandleDevice(InputDevice device) {
      void SwapControllerType() {
        CurrentControllerIsPS = !CurrentControllerIsPS;
      }

      InputSources inputSource;
      
      if (device is Gamepad) {
        // A gamepad counts as the PS family if it is a DualShock or its manufacturer string
        // contains the checked text ignoring case; a null manufacturer is treated as empty.
        var deviceIsPS = device is DualShockGamepad || (device.description.manufacturer ?? "").ToLower().Contains("sony");
        if (CurrentControllerIsPS != deviceIsPS) SwapControllerType();
        inputSource = CurrentControllerIsPS ? InputSources.PSController : InputSources.XBOXController;
      } else {
        inputSource = InputSources.Keyboard;
      }

      // Listeners fire only on an actual change, so repeated keyboard events raise at most one
      // notification.
      if (InputSource != inputSource) {
        InputSource = inputSource;
        OnInputSourceUpdated.Invoke(InputSource);
      }
    }

    public enum InputSources {
      Keyboard,
      XBOXController,
      PSController,
    }
#endregion
  }
}
