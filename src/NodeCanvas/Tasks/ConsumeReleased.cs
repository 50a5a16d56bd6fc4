/*
 * Condition labelled "Check Button Released". It is true when the axis reports JustBecameReleased,
 * and false whenever gameplay input is inactive.
 */
using Zalvavia.Input;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks
{
    [Category("Input")]
    [Name("Check Button Released")]
    public class ConsumeReleased : ConditionTask
    {
        [RequiredField]
        public VirtualAxis axis;

        protected override bool OnCheck()
        {
            return GameplayInputHandler.Active && axis.JustBecameReleased;
        }

        protected override string info
        {
            get
            {
                // Editor label. A present axis name is wrapped in a color tag, and a missing one
                // shows NULL in red.
                return $"Check <b>{(axis ? "<color=\"00ba0d\">" + axis.name + "</color>" : "<color=\"red\">NULL</color>")}</b> released";
            }
        }
    }
}
