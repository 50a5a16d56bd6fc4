/*
 * True when an axis's digital value and valueB have the same sign. Zero input bypasses the sign
 * test and returns trueIfInputIsZero. This check does not look at whether gameplay input is
 * active.
 */
using NodeCanvas.Framework;
using UnityEngine;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks
{
    [Category("Input")]
    public class CheckInputSign : ConditionTask<Transform>
    {
        public BBParameter<Zalvavia.Input.VirtualAxis> axis;
        public BBParameter<float> valueB;
        public bool trueIfInputIsZero;

        protected override bool OnCheck()
        {
            // A zero axis value never reaches IsSameSign.
            return axis.value.DigitalValue == 0
                ? trueIfInputIsZero
                : FloatExtensions.IsSameSign(axis.value.DigitalValue, valueB.value);
        }

        protected override string info
        {
            get { return $"{axis} and {valueB} are of same sign"; }
        }
    }
}
