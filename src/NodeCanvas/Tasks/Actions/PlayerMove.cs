/*
 * Sets a CharacterMovementCustom's controlled horizontal speed from player input on each update,
 * ramping toward a cap instead of jumping to it. Execute seeds movement from the agent's current
 * ControlledMovement.x, so the ramp continues from whatever speed was already set. The action then
 * runs every update, or ends at once when once is set. fixedMovement ignores input and always
 * accelerates in the positive direction.
 */
using Zalvavia.Input;
using Zalvavia.Physics;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    [Category("CharacterControl")]
    public class PlayerMove : ActionTask<CharacterMovementCustom>
    {
        [RequiredField]
        public BBParameter<int> speed;
        public BBParameter<float> airMovementMultiVar;
        public float multiplier = 1;
        public bool faceMovement = true;
        public bool once;
        public bool accountForMidAirLimitation;
        public bool fixedMovement;

        float movement;
        private float accelFactor = 8;
        private Flippable flippable;

        protected override string OnInit()
        {
            // Looked up once at init and reused by FaceMovement.
            flippable = agent.GetComponent<Flippable>();
            return null;
        }

        protected override void OnExecute()
        {
            movement = agent.ControlledMovement.x;
            Do();
            if (once)
            {
                EndAction();
            }
        }

        protected override void OnUpdate()
        {
            Do();
        }

        private void Do()
        {
            // Inactive input zeroes the speed unless movement is fixed.
            if (!fixedMovement && !GameplayInputHandler.Active)
            {
                movement = 0f;
            }
            else
            {
                CalculateMovement(fixedMovement ? 1 : InputProvider.Horizontal.DigitalValue);

                // FaceMovement reads raw input even under fixedMovement, so facing can differ from
                // the forced direction.
                if (faceMovement)
                {
                    FaceMovement();
                }
            }
            
            agent.SetControlledMovementX(movement);
        }

        private void CalculateMovement(int input)
        {
            if (Mathf.Approximately(input, 0))
            {
                movement = 0;
                return;
            }

            var multiplied = speed.value * multiplier;
            // The air limit only ever lowers the cap; values of 1 or more are ignored. For
            // example, speed 10, multiplier 1 and air 0.5 give a cap of 5.
            if (accountForMidAirLimitation && airMovementMultiVar.value < 1)
            {
                multiplied *= airMovementMultiVar.value;
            }

            // An opposite sign snaps movement to full speed in the new direction.
            if (movement < 0.0f && input > 0 || movement > 0.0f && input < 0)
            {
                movement = multiplied * input;
            }
            else
            {
                // With a cap of 10, fixedDeltaTime 0.02 and movement 5, acceleration is
                // 0.02*10*8/(1+5/200), about 1.56, and the result is clamped to the cap.
                var acceleration = Time.fixedDeltaTime * multiplied * (accelFactor / (1 + Mathf.Abs(movement) / 200));
                movement = input > 0
                    ? Mathf.Min(multiplied, movement + acceleration)
                    : Mathf.Max(-multiplied, movement - acceleration);
            }
        }

        private void FaceMovement()
        {
            var value = InputProvider.Horizontal.DigitalValue;
            if (!Mathf.Approximately(value, 0))
            {
                flippable.Face(value);
            }
        }
    }
}
