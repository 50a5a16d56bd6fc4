/*
 * Condition that fires on an axis's press trigger or, in release mode, when both its release and
 * press triggers are alive. Firing also depends on a vertical modifier filter. The modifier switch
 * decides first whether the press qualifies; only then are the triggers examined. With consume
 * off, it just reads the alive flags. With consume on, it calls the axis's consume method for the
 * mode and returns that method's result. Inactive gameplay input always yields false.
 */
using System;
using Zalvavia.Input;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks
{
    [Category("Input")]
    [Name("Consume Input Trigger")]
    public class ConsumeReleasedIfPressed : ConditionTask
    {
        public enum Mode
        {
            ReleaseIfPressed,
            Press
        }

        /// <summary>
        /// Filters by which modifier accompanied the press. Any accepts every press; NotDown and
        /// NotUp also accept a press with no modifier.
        /// </summary>
        public enum VerticalModifier
        {
            Any,
            Up,
            Down,
            None,
            NotDown,
            NotUp,
            SecondaryWeapon
        }

        [RequiredField]
        public VirtualAxis axis;
        [RequiredField]
        public bool consume = true;
        [RequiredField]
        public VerticalModifier modifier;
        [RequiredField]
        public Mode mode;

        protected override bool OnCheck()
        {
            if (!GameplayInputHandler.Active)
            {
                return false;
            }

            var modifierMatch = true;
            switch (modifier)
            {
                case VerticalModifier.Any:
                    break;
                case VerticalModifier.Up:
                    modifierMatch = axis.PressModifiedByUp;
                    break;
                case VerticalModifier.Down:
                    modifierMatch = axis.PressModifiedByDown;
                    break;
                case VerticalModifier.None:
                    // None requires that the press was modified by neither up nor down.
                    modifierMatch = !axis.PressModifiedByUpOrDown;
                    break;
                case VerticalModifier.NotDown:
                    modifierMatch = !axis.PressModifiedByDown;
                    break;
                case VerticalModifier.NotUp:
                    modifierMatch = !axis.PressModifiedByUp;
                    break;
                case VerticalModifier.SecondaryWeapon:
                    modifierMatch = axis.PressModifiedBySecondaryWeapon;
                    break;
                default:
                    // Reached only for a value outside the declared members.
                    throw new ArgumentOutOfRangeException();
            }

            // Read-only path: nothing is consumed, and release mode needs both triggers alive.
            if (!consume)
            {
                return modifierMatch && ((mode == Mode.Press &&
                                          axis.PressedTriggerAlive) ||
                                         (mode == Mode.ReleaseIfPressed &&
                                          (axis.ReleasedTriggerAlive && axis.PressedTriggerAlive)));
            }

            // Consume is attempted only when the modifier matches, so a press with the wrong
            // modifier leaves its triggers untouched for other checks.
            if (modifierMatch)
            {
                return mode == Mode.Press ? axis.ConsumePressedTrigger() : axis.ConsumeReleasedAndPressedTriggers();
            }

            return false;
        }

        protected override string info
        {
            get
            {
                // Editor label. It shows Consume or Check, the colored axis name or NULL, and
                // which trigger the mode expects.
                return
                    $"{(consume ? "Consume" : "Check")} <b>{(axis ? "<color=\"#00ba0d\">" + axis.name + "</color>" : "<color=\"red\">NULL</color>")}</b> {(mode == Mode.ReleaseIfPressed ? "released and pressed" : "pressed")}";
            }
        }
    }
}
