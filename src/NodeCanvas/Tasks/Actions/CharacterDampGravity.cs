/*
 * Turns on gravity damping for a CharacterMovement while the action runs, and can first zero
 * vertical forces. dampingApplied records whether this run actually enabled damping, so stop
 * undoes only what this run did. With onlyIfAerial set and the character grounded, nothing is
 * enabled and nothing is cleared.
 */
using Zalvavia.Physics;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    [Category("CharacterControl")]
    [Description("Apply gravity damping while the task is active. Effect will weaken over time")]
    public class CharacterDampGravity : ActionTask<CharacterMovement>
    {
        public bool stopYForces = true;
        public bool onlyIfAerial;
        private bool dampingApplied;

        protected override void OnExecute()
        {
            // Reset on each run, so a value left over from an earlier run cannot make stop clear
            // damping.
            dampingApplied = false;
            if (agent.IsGrounded && onlyIfAerial)
            {
                return;
            }

            if (stopYForces)
            {
                agent.StopForcesY();
            }

            agent.GravityDamping = true;
            dampingApplied = true;
        }

        protected override void OnStop()
        {
            // Only switch damping off if this task switched it on at execute.
            if (!dampingApplied)
            {
                return;
            }
            
            agent.GravityDamping = false;
        }
    }
}
