/*
 * Consumes the axis's pending pressed trigger when an axis is assigned, and ends in the same
 * execution either way.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using Zalvavia.Input;

namespace NodeCanvas.Tasks
{
    [Category("Input")]
    public class ResetInputTriggers : ActionTask 
    {
        [RequiredField]
        public VirtualAxis axis;

        protected override void OnExecute()
        {
            if(axis != null){
                axis.ConsumePressedTrigger();
            }

            EndAction();
        }

        protected override string info
        {
            get { return "Reset " + (axis ? axis.name : "NULL") + " triggers"; }
        }
    }
}
