/*
 * Holds chain-hook settings for a CharacterMovementCustom agent: a force multiplier, a controlled
 * movement speed, a target object, a flat force and two private vectors.
 */
using Zalvavia.Physics;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    [Category("CharacterControl")]
    public class PlayerChainHook : ActionTask<CharacterMovementCustom>
    {
        public BBParameter<float> forceMulti;
        public BBParameter<float> controlledMovementSpeed;
        public BBParameter<GameObject> target;
        public float flatForce;
        private Vector2 originalDiff;
        private Vector2 dir;
    }
}
