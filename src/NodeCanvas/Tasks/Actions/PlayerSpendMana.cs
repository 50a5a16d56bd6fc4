/*
 * Applies the configured stat-change-over-time settings to the Rage agent through InstantiateFor
 * and ends in the same frame.
 */
using Combat;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks.Actions
{
    [Category("CharacterControl")]
    public class PlayerSpendMana : ActionTask<Rage>
    {
        public bool overTime;
        public bool force;
        public StatChangeOverTimeSettings change;

        protected override void OnExecute()
        {
            change.InstantiateFor(agent);
            EndAction();
        }
    }
}
