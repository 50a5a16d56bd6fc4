/*
 * Calls Toggle on every gate in the list, skipping null entries, and ends in the same frame. The
 * label counts all entries, nulls included.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;

namespace NodeCanvas.Tasks.Actions
{
    [Category("Combat")]
	public class ToggleGate: ActionTask
	{
        public BBParameter<List<Gate>> gate;

        protected override void OnExecute()
        {
            foreach (var g in gate.value)
            {
                g?.Toggle();
            }

            EndAction();
        }

        protected override string info => "Toggle gates (" + gate.value.Count + ")";
    }
}
