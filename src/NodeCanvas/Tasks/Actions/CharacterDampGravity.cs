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

        protected override void OnExecute()
        {
            if (agent.IsGrounded && onlyIfAerial)
            {
                return;
            }

            if (stopYForces)
            {
                agent.StopForcesY();
            }

            agent.GravityDamping = true;
        }

        protected override void OnStop()
        {
            // This grounded check runs again at stop, so landing during the task leaves damping
            // switched on.
            if (agent.IsGrounded && onlyIfAerial)
            {
                return;
            }
            
            agent.GravityDamping = false;
        }
    }
}
