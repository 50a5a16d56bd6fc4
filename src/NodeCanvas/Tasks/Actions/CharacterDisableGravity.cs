/*
 * Disables a character's gravity while the action runs and, if restoreOnEnd is set, turns it back
 * on at stop. The dontStopForcesOnGravityDisable flag is raised only around the AffectedByGravity
 * assignment and is reset to false on every execute.
 */
using Zalvavia.Physics;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    [Category("CharacterControl")]
    [Description("Disable a character's gravity until the action is stopped.")]
    public class CharacterDisableGravity : ActionTask<CharacterMovement>
    {
        public bool restoreOnEnd = true;
        public bool stopForcesAsWell = true;

        protected override void OnExecute()
        {
            if (!stopForcesAsWell)
            {
                agent.dontStopForcesOnGravityDisable = true;
            }

            agent.AffectedByGravity = false;
            
            // Only the custom movement subclass also gets its gravity force stopped here.
            var custom = agent as CharacterMovementCustom;
            if (custom)
            {
                custom.StopGravityForce();
            }

            agent.dontStopForcesOnGravityDisable = false;
        }

        protected override void OnStop()
        {
            if (restoreOnEnd)
            {
                agent.AffectedByGravity = true;
            }
        }
    }
}
