/*
 * Copies fields of a blackboard Hit into separate blackboard variables and finishes immediately.
 * Each output is written only when it is defined, so unbound outputs are skipped. Source and
 * target are written as center transforms, not as the combatants themselves.
 */
using Combat;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    [Category("✫ Blackboard")]
    [Description("Get data of a Hit into separate variables")]
    public class DecomposeHit : ActionTask
    {
        public BBParameter<Hit> hit;
        [BlackboardOnly]
        public BBParameter<int> damage;
        [BlackboardOnly]
        public BBParameter<Vector2> knockback;
        [BlackboardOnly]
        public BBParameter<Transform> source;
        [BlackboardOnly]
        public BBParameter<Transform> target;

        /// <summary>
        /// Editor label built from the name of the hit parameter.
        /// </summary>
        protected override string info
        {
            get { return "Decompose Hit " + hit.name; }
        }

        protected override void OnExecute()
        {
            if (damage.isDefined)
            {
                damage.value = hit.value.damage;
            }

            if (knockback.isDefined)
            {
                knockback.value = hit.value.knockback;
            }

            if (source.isDefined)
            {
                source.value = hit.value.SourceCenter;
            }

            if (target.isDefined)
            {
                target.value = hit.value.Target.Center;
            }

            EndAction();
        }
    }
}
