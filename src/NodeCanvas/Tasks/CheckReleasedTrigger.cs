/*
 * True while gameplay input is active and the axis reports its released trigger alive. It only
 * reads the flag and calls none of the axis's consume methods.
 */
using Zalvavia.Input;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks
{
    [Category("Input")]
    public class CheckReleasedTrigger : ConditionTask
    {
        [RequiredField]
        public VirtualAxis axis;

        protected override bool OnCheck()
        {
            return GameplayInputHandler.Active && axis.ReleasedTriggerAlive;
        }

        protected override string info
        {
            get { return $"<b>{(axis ? axis.name : "<color=\"red\">NULL</color>")}</b> release trigger alive"; }
        }
    }
}
