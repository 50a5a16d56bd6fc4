/*
 * Compares an axis's digital value against a blackboard value using checkType. When gameplay input
 * is inactive, the comparison uses 0 in place of the axis value instead of returning false. So
 * checks such as "equal to 0" or "less than 0.5" can still pass.
 */
using Zalvavia.Input;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks
{
    [Category("Input")]
    public class CheckInputValue : ConditionTask
    {
        [RequiredField]
        public VirtualAxis axis;
        public BBParameter<float> value;
        [SliderField(0, 0.5f)]
        public float differenceThreshold;

        protected override bool OnCheck()
        {
            // ReSharper disable once MergeConditionalExpression
            return !GameplayInputHandler.Active
                ? OperationTools.Compare(0, value.value, checkType, differenceThreshold)
                : OperationTools.Compare(axis.DigitalValue, value.value, checkType, differenceThreshold);
        }

        protected override string info
        {
            // Editor label. A missing axis is shown as NULL in red.
            get { return $"<b>{(axis ? axis.name : "<color=\"red\">NULL</color>")}</b>{OperationTools.GetCompareString(checkType)}{value}"; }
        }

        public CompareMethod checkType = CompareMethod.GreaterThan;
    }
}
