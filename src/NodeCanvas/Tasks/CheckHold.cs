/*
 * Condition that compares how long a virtual axis has been held, via TimeSincePressed, against a
 * blackboard value using checkType, which defaults to greater-than. It is false whenever gameplay
 * input is inactive, and the axis is not read in that case. differenceThreshold is passed to
 * OperationTools.Compare as its threshold argument.
 */
using Zalvavia.Input;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks
{
    [Category("Input")]
    public class CheckHold : ConditionTask
    {
        [RequiredField]
        public VirtualAxis axis;
        public BBParameter<float> value;
        [SliderField(0, 0.1f)]
        public float differenceThreshold;

        protected override bool OnCheck()
        {
            return GameplayInputHandler.Active &&
                   // ReSharper disable once MergeConditionalExpression
                   OperationTools.Compare(axis.TimeSincePressed, value.value, checkType, differenceThreshold);
        }

        protected override string info
        {
            // Editor label. A missing axis is shown as NULL in red.
            get { return $"<b>{(axis ? axis.name : "<color=\"red\">NULL</color>")}</b> held for{OperationTools.GetCompareString(checkType)}{value}"; }
        }

        public CompareMethod checkType = CompareMethod.GreaterThan;
    }
}
