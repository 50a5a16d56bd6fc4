/*
 * Flips a Flippable to face a target supplied in one of three forms, chosen by mode: an int
 * direction, a GameObject or a Vector2. Execute and every update both run Do. With repeat set,
 * facing is reapplied each frame until the action is stopped; otherwise the action ends after the
 * first call. If the parameter for the active mode is null, the action ends without turning.
 * invert is passed through to Face.
 */
using System;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    [Category("CharacterControl")]
    public class FaceTarget : ActionTask<Flippable>
    {
        /// <summary>
        /// The ShowIf attributes below refer to these members by index: 0 is Direction, 1 is
        /// GameObject and 2 is Vector2. Reordering the members would break those links.
        /// </summary>
        public enum FaceTargetMode
        {
            Direction,
            GameObject,
            Vector2,
        }

        [ShowIf("mode", 0)]
        public BBParameter<int> direction;
        [ShowIf("mode", 1)]
        public BBParameter<GameObject> target;
        [ShowIf("mode", 2)]
        public BBParameter<Vector2> targetVector;
        public FaceTargetMode mode;

        public bool invert;
        public bool repeat;

        /// <summary>
        /// Editor label. A bound parameter shows its variable, an unbound null one shows NULL, and
        /// otherwise the literal value is shown.
        /// </summary>
        protected override string info
        {
            get
            {
                switch (mode)
                {
                    case FaceTargetMode.Direction:
                        return "Face " + (invert ? "away from " : string.Empty) +
                               (direction.isDefined ? direction.ToString() : (direction.isNull ? "NULL" : direction.value.ToString()));
                    case FaceTargetMode.GameObject:
                        return
                            $"Face {(invert ? "away from " : string.Empty)}{(target.isDefined ? target.name : (target.isNull ? "NULL" : target.value.name))}";
                    case FaceTargetMode.Vector2:
                        return
                            $"Face {(invert ? "away from " : string.Empty)}{(targetVector.isDefined ? targetVector.name : (targetVector.isNull ? "NULL" : targetVector.value.ToString()))}";
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        protected override void OnExecute()
        {
            Do();
        }

        protected override void OnUpdate()
        {
            Do();
        }

        /// <summary>
        /// Each null branch returns straight after EndAction, so Face is never called with a
        /// missing value and the repeat check is skipped.
        /// </summary>
        void Do()
        {
            switch (mode)
            {
                case FaceTargetMode.Direction:
                    if (direction.isNull)
                    {
                        EndAction();
                        return;
                    }
                    
                    agent.Face(direction.value, invert);
                    break;
                case FaceTargetMode.GameObject:
                    if (target.isNull)
                    {
                        EndAction();
                        return;
                    }

                    agent.Face(target.value, invert);
                    break;
                case FaceTargetMode.Vector2:
                    if (targetVector.isNull)
                    {
                        EndAction();
                        return;
                    }

                    agent.Face(targetVector.value, invert);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // This point is reached only after a Face call has run.
            if (!repeat)
            {
                EndAction();
            }
        }
    }
}
