using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Zalvavia.Input
{
    /// <summary>
    /// A scriptable object representation of a generalized input action, supporting driven input which this project is heavily reliant on (all controllers are seen by the game as the same).
    /// A VirtualAxis (name chosen for abstraction) is comparable to a Unity Input Action, supporting a deadzone where values are clamped.
    /// A centralized value updates all gameplay object that query for input states and values.
    /// </summary>
    [CreateAssetMenu(fileName = "NewVirtualAxis", menuName = "VirtualAxis")]
    public class VirtualAxis : ScriptableObject
    {
        // Whether the press and release triggers stay alive for a short window after release.
        [SerializeField]
        private bool pressAndReleaseTriggersLinger = true;
        
        /// <summary>
        /// Inputs with a magnitude at or below this are treated as zero, so 0.3 on a stick reads as
        /// released and 0.31 reads as pressed.
        /// </summary>
        private const float DEAD_ZONE = 0.3f;
        /// <summary>
        /// Seconds after release during which the press and release triggers may still be consumed
        /// when lingering is enabled.
        /// </summary>
        private const float TRIGGER_LINGER_WINDOW = 0.3f;

        [NonSerialized]
        private float _timeWhenBecamePressed = -100;
        [NonSerialized]
        private float _timeWhenWasReleased = -100;

        [NonSerialized]
        private float _lastValue;
        [NonSerialized]
        private bool _pressedTrigger;
        [NonSerialized]
        private bool _releasedTrigger;

        [NonSerialized]
        private bool _inputBlocked = false;
        [NonSerialized]
        private float _inputBlockedLastTime;
        [NonSerialized]
        private float _inputBlockDuration = 0f;
        [NonSerialized]
        private bool _inputBlockIndefinite;

        public float AnalogValue { get; private set; }
        public int DigitalValue { get; private set; }
        
        public bool PressedTriggerAlive => _pressedTrigger;
        public bool ReleasedTriggerAlive => _releasedTrigger;
        
        public bool PressModifiedByUp { get; private set;}
        public bool PressModifiedBySecondaryWeapon { get; private set;}
        public bool PressModifiedByDown { get; private set;}
        public bool PressModifiedByUpOrDown => PressModifiedByDown || PressModifiedByUp;

        /// <summary>
        /// Pressed means the deadzoned analog value is non-zero, so any value within DEAD_ZONE
        /// counts as released.
        /// </summary>
        public bool IsPressed => !FloatExtensions.Approximately(AnalogValue, 0);
        public float TimeSincePressed
        {
            get
            {
                var n = 0f;
                if (IsPressed)
                {
                    var secs = Time.time - _timeWhenBecamePressed;
                    // A press that began this same frame reports zero instead of a tiny
                    // floating-point difference.
                    if (!Mathf.Approximately(secs, 0))
                    {
                        n = secs;
                    }
                }

                return n;
            }
        }
        public float TimeSinceReleased
        {
            get
            {
                var n = 0f;
                // While held this stays zero, so comparing it with TimeSincePressed only means
                // something right after a release.
                if (!IsPressed)
                {
                    n =  Time.time - _timeWhenWasReleased;
                }

                return n;
            }
        }

        /// <summary>
        /// Stays blocked until UnblockInput is called; UpdateValue never lifts this block on its
        /// own.
        /// </summary>
        public void BlockInputIndefinite()
        {
            _inputBlockIndefinite = true;
            _inputBlocked = true;
            AnalogValue = 0;
            DigitalValue = 0;
            // Triggers are cleared as well, so a press made before the block cannot be consumed
            // during it.
            SilentReset();
        }
        /// <summary>
        /// The block runs from now for the given number of seconds. UpdateValue lifts it on the
        /// first frame after that time has passed.
        /// </summary>
        public void BlockInput(float time)
        {
            _inputBlockedLastTime = Time.time;
            _inputBlockDuration = time;
            _inputBlocked = true;
            AnalogValue = 0;
            DigitalValue = 0;
            SilentReset();
        }
        public void UnblockInput()
        {
            _inputBlockIndefinite = false;
            // The timer is cleared so that a later timed block always starts from a fresh
            // Time.time.
            _inputBlockedLastTime = 0;
            _inputBlocked = false;
        }

        public void SetActionReference(InputActionReference a)
        {
            actionRef = a;
        }
        public InputActionReference GetActionReference()
        {
            return actionRef;
        }
        
               
        /// <summary>
        /// Use this to get a sprite representation of the input action.
        /// This is what the views use to identify UI events with a raw action event.
        /// </summary>
        public Sprite GetIconForActiveControl(bool positiveAxis = true)
        {
            // Binding indices assume a fixed layout for the action. A composite uses parts 1 and 2
            // for keyboard and 4 and 5 for gamepad. A single binding uses 0 for keyboard and 1 for
            // gamepad.
            int GetActiveBindingID()
            {
                switch (InputProvider.InputSource)
                {
                    case InputProvider.InputSources.Keyboard:
                    // Any input source without its own case falls back to the keyboard binding
                    // layout.
                    default:
                        // check if single key or a composit input
                        if (InputAction.bindings[0].isComposite)
                        {
                            return positiveAxis ? 1 : 2;
                        }

                        return 0;
                    case InputProvider.InputSources.XBOXController:
                    case InputProvider.InputSources.PSController:
                        if (InputAction.bindings[0].isComposite)
                        {
                            return positiveAxis ? 4 : 5;
                        }
                        
                        return 1;
                }
            }

            if (InputAction == null)
            {
                return null;
            }
            
            // Only the control path name is used to look up the icon; the display string itself is
            // discarded.
            InputAction.GetBindingDisplayString(GetActiveBindingID(), out _, out var inputName);
            
            return InputIcons.GetSprite(inputName);
        }

        // Call this to set all cyclical and modifying values to base. Useful for when the entire menu-system should ignore the axis for a frame.
        public void SilentReset()
        {
            // Setting the last value to the current one stops the next update from seeing a fresh
            // press or release edge.
            _lastValue = AnalogValue;
            _releasedTrigger = _pressedTrigger = false;
            _timeWhenBecamePressed = -100;
            _timeWhenWasReleased = -100;
        }

        /// <summary>
        /// The new value for the input is pulled from this wrapper to allow indirect easier control.
        /// </summary>
        public void UpdateValue()
        {
            // A blocked axis keeps its zeroed values because SetValue is skipped entirely.
            if (_inputBlocked)
            {
                if (_inputBlockIndefinite)
                {
                    return;
                }
                // The block ends on the first frame after its window has passed, and that same
                // frame reads fresh input.
                if (_inputBlockedLastTime + _inputBlockDuration < Time.time)
                {
                    UnblockInput();
                }
                else
                {
                    return;
                }
            }
            
            if (InputAction != null)
            {
                SetValue(InputAction.ReadValue<float>());
                return;
            }
        }
        
        /// <summary>
        /// If an conumer (who throws the TriggeredPress) wants to "Capture" the trigger,
        /// use this function. Has built-in overrides against conflict.
        /// </summary>
        /// <returns>if the request to the trigger was granted</returns>
        public bool ConsumePressedTrigger()
        {
            if (!_pressedTrigger)
            {
                return false;
            }

            _releasedTrigger = false;
            _pressedTrigger = false;

            return true;
        }
        /// <summary>
        /// A soft method to claim both release & press trigger, resets the dynamic variables if successfull
        /// </summary>
        public bool ConsumeReleasedAndPressedTriggers()
        {
            // Both triggers must be present to succeed. On failure only the release trigger is
            // cleared, and a pending press stays available.
            if (!_releasedTrigger || !_pressedTrigger)
            {
                _releasedTrigger = false;
                return false;
                    }
            _releasedTrigger = false;
            _pressedTrigger = false;

            return true;
        }

        private InputAction InputAction =>
            actionRef?.action;

        [SerializeField]
        private InputActionReference actionRef;
        [SerializeField]
        private VirtualAxis modifierVertical;
        
        [SerializeField]
        private VirtualAxis modifierSecondaryWeapon;

        private void SetValue(float newValue)
        {
            // The previous value has to be stored before overwriting, because the edge checks
            // compare it with the new value.
            _lastValue = AnalogValue;
            AnalogValue = Mathf.Abs(newValue) > DEAD_ZONE
                ? newValue
                : 0f;
            
            DigitalValue = Mathf.Approximately(AnalogValue, 0f)
                ? 0
                : (int)Mathf.Sign(AnalogValue);
            
            // Modifiers are sampled on the same frame as the press edge, so consumers see which
            // modifier was held when the press began.
            HandleModifiers();

            if (JustBecamePressed)
            {
                _timeWhenBecamePressed = Time.time;
                _pressedTrigger = true;
            } 
            else if (JustBecameReleased)
            {
                _timeWhenWasReleased = Time.time;
                // A release only counts as a trigger if a press trigger was still unconsumed at
                // that moment.
                _releasedTrigger = _pressedTrigger;
            }
            
            
            //Override of released trigger takes priority. 
            if (TimeSincePressed < TimeSinceReleased)
            {
                if (!pressAndReleaseTriggersLinger || TimeSinceReleased > TRIGGER_LINGER_WINDOW)
                {
                    _pressedTrigger = _releasedTrigger = false;
                }
            }
           
        }

        private void HandleModifiers()
        {
            PressModifiedBySecondaryWeapon = PressModifiedByUp = PressModifiedByDown = false;
            // DigitalValue is -1, 0 or 1, so this check only passes for a positive press.
            if (modifierSecondaryWeapon && modifierSecondaryWeapon.DigitalValue > 0.5f)
            {
                PressModifiedBySecondaryWeapon = true;
            }
            
            if (!modifierVertical) return;

            // The threshold of 0.52 is stricter than DEAD_ZONE, so a light vertical tilt still
            // registers as pressed without counting as up or down.
            if (modifierVertical.AnalogValue > .52f)
            {
                PressModifiedByUp = true;
            }
            else if (modifierVertical.AnalogValue < -.52f)
            {
                PressModifiedByDown = true;
            }
        }

        private float GetAxisTimescaleIndependent(string name)
        {
            // This uses the legacy Input Manager. When the game is paused it reads the raw value,
            // because smoothed axes are tied to scaled time.
            return Time.timeScale > 0 ? UnityEngine.Input.GetAxis(name) : UnityEngine.Input.GetAxisRaw(name);
        }

        /// <summary>
        /// These edges are only valid for the frame in which SetValue ran.
        /// </summary>
        public bool JustBecamePressed => !WasPressed && IsPressed;
        public bool JustBecameReleased => WasPressed && !IsPressed;
        private bool WasPressed => !FloatExtensions.Approximately(_lastValue, 0);
    }
}
