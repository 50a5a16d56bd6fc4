/*
 * Drives a Fjor jump across the action's lifetime. InitiateJump starts it, ProcessJump runs on
 * every update after that, and EndJump runs on stop only if initiation happened. With a positive
 * delay, initiation waits in OnUpdate until more than delay seconds have passed since execute.
 * During a wall climb, once the agent is no longer near a wall, horizontal input steers through a
 * ramped controlled-movement value.
 */
using UnityEngine;
using NodeCanvas.Framework;
using Zalvavia.Input;
using Zalvavia.Physics;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks.Actions
{
    [Category("CharacterControl")]
    public class PlayerJump : ActionTask<Fjor>
    {
        public float multi = 1;
        public int minTicks = 10;
        public bool wallJumpUp;
        public float delay;

        public bool isWallClimb;

        private bool initiated;
        private float timeStarted;
        /// <summary>
        /// Kept between updates so acceleration builds up. It is not reset on execute, so a new run
        /// starts from the previous run's value.
        /// </summary>
        private float movement;

        protected override void OnExecute()
        {
            // Cleared on each run, so stopping a delayed jump that never started does not call
            // EndJump.
            initiated = false;
            timeStarted = Time.time;
            
            if (delay <= 0f)
            {
                agent.InitiateJump(multi, minTicks, wallJumpUp);
                initiated = true;
            }
        }

        protected override void OnUpdate()
        {
            // Strict comparison: with delay 0.3 started at time 2.0, initiation happens on the
            // first update after 2.3.
            if (delay > 0f && !initiated && timeStarted + delay < Time.time)
            {
                agent.InitiateJump(multi, minTicks, wallJumpUp);
                initiated = true;
            }

            if (initiated)
            {
                agent.ProcessJump();
            }

            if (isWallClimb && !agent.NearWall)
            {
                MoveToInput();
            }
        }

        protected override void OnStop()
        {
            if (initiated)
            {
                agent.EndJump();
            }
        }
        
        private void MoveToInput()
        {
            if (!GameplayInputHandler.Active)
            {
                movement = 0;
            }
            else
            {
                CalculateMovement(InputProvider.Horizontal.DigitalValue);
                
                var value = InputProvider.Horizontal.DigitalValue;
                if (!Mathf.Approximately(value, 0))
                {
                    agent.Flippable.Face(value);
                }
            }
            
            agent.Movement.SetControlledMovementX(movement);
        }
        
        private void CalculateMovement(int input)
        {
            if (Mathf.Approximately(input, 0))
            {      
                movement = 0;
                return;
            }   
            
            // The top speed is a tenth of agent.Speed.
            float multiplied = agent.Speed * 0.1f;

            // Reversing direction jumps straight to full speed the other way, with no ramp.
            if (movement < 0.0f && input > 0 || movement > 0.0f && input < 0)
            {
                movement = multiplied * input;
            }
            else
            {
                // Acceleration shrinks as speed grows. With a cap of 10, fixedDeltaTime 0.02 and
                // movement 0, it is 0.02*10*8 = 1.6 per update, clamped at the cap.
                var acceleration = Time.fixedDeltaTime * multiplied * (8 / (1 + Mathf.Abs(movement) / 200));
                movement = input > 0
                    ? Mathf.Min(multiplied, movement + acceleration)
                    : Mathf.Max(-multiplied, movement - acceleration);
            }
        }
    }
}
