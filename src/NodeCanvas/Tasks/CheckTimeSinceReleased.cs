/*
 * Condition that compares an axis's TimeSinceReleased against a blackboard value using checkType,
 * which defaults to greater-than. It returns false while gameplay input is inactive, without
 * reading the axis. differenceThreshold is passed to OperationTools.Compare.
 */
using Zalvavia.Input;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks
{
    [Category("Input")]
    public class CheckTimeSinceReleased : ConditionTask
    {
        [RequiredField]
        public VirtualAxis axis;
        public BBParameter<float> value;
        [SliderField(0, 0.1f)]
        public float differenceThreshold;

        protected override bool OnCheck()
        {
            return GameplayInputHandler.Active &&
                   OperationTools.Compare(axis.TimeSinceReleased, value.value, checkType, differenceThreshold);
        }

        protected override string info
        {
            // Editor label. A missing axis is shown as NULL in red.
            get { return $"<b>{(axis ? axis.name : "<color=\"red\">NULL</color>")}</b> time since released{OperationTools.GetCompareString(checkType)}{value}"; }
        }

        public CompareMethod checkType = CompareMethod.GreaterThan;
    }
}
