/*
 * Turns the agent's up axis toward target at up to rotationSpeed radians per second, every frame
 * until stopped. With once, it makes a single frame's step and ends; at 60 fps with the default
 * 0.01, that is under 0.0002 rad.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    [Category("Physics")]
    public class RotateTowards2D : ActionTask<Transform>
    {
        [RequiredField]
        public BBParameter<Transform> target;
        public float rotationSpeed = 0.01f;
        public bool once;
        
        
        protected override void OnExecute()
        {
            Rotate();
            if (once)
            {
                EndAction();
            }
        }

        protected override void OnUpdate()
        {
            Rotate();
        }

        private void Rotate()
        {
            // With no target, the frame is skipped but the task keeps running.
            if (target.isNull)
                return;

            var direction = (target.value.position - agent.position).normalized;
            agent.up = Vector3.RotateTowards(agent.up, direction, rotationSpeed * Time.deltaTime, 0f);
        }
    }
}
