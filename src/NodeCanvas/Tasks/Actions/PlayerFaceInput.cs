/*
 * Flips the agent toward the current horizontal digital input, or away from it when invert is set.
 * Zero input leaves facing unchanged. While gameplay input is inactive, Do returns before
 * EndAction, so even a non-repeating action keeps running until input becomes active.
 */
using Zalvavia.Input;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    [Category("CharacterControl")]
    public class PlayerFaceInput : ActionTask<Flippable>
    {
        public bool repeat;
        public bool invert;
        
        protected override void OnExecute()
        {
            Do();
        }

        protected override void OnUpdate()
        {
            Do();
        }

        void Do()
        {
            if (!GameplayInputHandler.Active)
            {
                return;
            }

            var value = InputProvider.Horizontal.DigitalValue;
            if (!Mathf.Approximately(value, 0))
            {
                if (invert)
                {
                    value *= -1;
                }

                agent.Face(value);
            }

            if (!repeat)
            {
                EndAction();
            }
        }
    }
}
