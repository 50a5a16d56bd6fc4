/*
 * Clones the agent's GameObject and places it at a target transform or vector, optionally
 * adjusted. The steps run in order: an optional Y override, then the offset, then an optional
 * mirror of the offset near arena limits, then an optional rotation along the offset. The task
 * ends in the same frame, after optionally saving the instance to saveAs.
 */
using System;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    [Category("GameObject")]
    public class InstantiateGameObject : ActionTask<Transform> 
    {

        public BBParameter<Transform> parent;
        public BBParameter<Transform> target;
        public BBParameter<Vector2> targetVector;
        public BBParameter<Vector2> offset;
        public BBParameter<GameObject> saveAs;
        public Vector3 instanceLocalScale = Vector3.one;
        public bool baseY_OnCustomTransform;
        [ShowIf("baseY_OnCustomTransform", 1)]
        public BBParameter<Transform> fixedYSource;
        [ShowIf("baseY_OnCustomTransform", 1)]
        public BBParameter<Vector2> fixedYSourceVector;
        public bool rotateToTarget;
        public bool rotationFlip;
        [RequiredField]
        [SliderField(0, 180)]
        public int snapAngle;
        public bool limitWithinArena;
        [ShowIf("limitWithinArena", 1)]
        public BBParameter<Transform> arenaCenter;
        [ShowIf("limitWithinArena", 1)]
        public BBParameter<Vector2> arenaCenterVector;
        [ShowIf("limitWithinArena", 1)]
        public float maxDistanceFromCenter;

        protected override string info
        {
            get
            {
                return "Instantiate " + base.agentInfo + (parent.value ? " under " + parent : "") + " at " + target;
            }
        }

        protected override void OnExecute()
        {
            // worldPositionStays false keeps the prefab's local transform under parent, and the
            // position is overwritten below.
            var instance = UnityEngine.Object.Instantiate(agent.gameObject, parent.value, false);

            if (instanceLocalScale != Vector3.one)
                instance.transform.localScale = instanceLocalScale;
            
            // A set target transform takes precedence over targetVector.
            Vector2 pos = target.isNoneOrNull ? targetVector.value : (Vector2)target.value.position;

            if (baseY_OnCustomTransform)
            {
                // A set fixedYSource transform takes precedence over fixedYSourceVector; only Y is
                // replaced.
                if (!fixedYSource.isNoneOrNull)
                {
                    pos = pos.WithY(fixedYSource.value.position.y);
                }
                else
                {
                    pos = pos.WithY(fixedYSourceVector.value.y);
                }
            }
            
            Vector2 position = instance.transform.position = pos + offset.value;

            if (limitWithinArena)
            {
                if (!arenaCenter.isNoneOrNull)
                {
                    // Only the X distance is checked. Mirroring subtracts twice offset.x; with
                    // pos.x 100, offset.x 20, center 0 and max 110, 120 exceeds the limit and
                    // becomes 80.
                    if (Mathf.Abs(arenaCenter.value.position.x - position.x) > maxDistanceFromCenter)
                    {
                        position = position.PlusX(-2 * offset.value.x);
                    }
                }
                else
                {
                    if (Mathf.Abs(arenaCenterVector.value.x - position.x) > maxDistanceFromCenter)
                    {
                        position = position.PlusX(-2 * offset.value.x);
                    }
                }
            }

            instance.transform.position = position;

            if (rotateToTarget) {
                // position minus pos is the applied offset, mirrored if that happened, so the
                // instance's up axis points along the offset, away from the base point.
                var dir = (position - pos).SnapTo(snapAngle);

                if (rotationFlip)
                {
                    dir *= -1;
                }

                instance.transform.up = dir;
                
            }

            if (saveAs.isDefined) {
                saveAs.value = instance;
            }

            EndAction();
        }
    }
}
