// Stand-in for UnityEngine.InputSystem.Controls.AxisControl (Input System package): a float control, either
// holding its own state or computed from other controls.
using System;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl<float>
    {
        internal float State;

        // For synthetic controls: the value from the states of others (given a reader of leaf states), and
        // how setting this control writes back to those states.
        internal Func<Func<AxisControl, float>, float> Derive;
        internal Action<float, Action<AxisControl, float>> WriteBack;

        internal float Evaluate(Func<AxisControl, float> readLeaf) => Derive != null ? Derive(readLeaf) : readLeaf(this);

        public override float ReadValue() => Evaluate(c => c.State);

        public override float ReadValueFromEvent(InputEventPtr inputEvent) => Evaluate(inputEvent.ReadLeaf);

        internal override float MagnitudeFrom(InputEventPtr eventPtr) => Math.Abs(ReadValueFromEvent(eventPtr));

        /// <summary>Writes a value into the leaf states that make up this control.</summary>
        internal void Write(float newValue, Action<AxisControl, float> writeLeaf)
        {
            if (WriteBack != null)
            {
                WriteBack(newValue, writeLeaf);
            }
            else
            {
                writeLeaf(this, newValue);
            }
        }
    }
}
