// Stand-in for NodeCanvas.Framework.ConditionList (NodeCanvas library): several conditions checked as one
// transition condition, true when all of them hold (or when any does, by its check mode).
using System.Collections.Generic;
using UnityEngine;

namespace NodeCanvas.Framework
{
    public class ConditionList : ConditionTask
    {
        public enum ConditionsCheckMode
        {
            AllTrueRequired,
            AnyTrueSuffice
        }

        public ConditionsCheckMode checkMode;

        public List<ConditionTask> conditions = new List<ConditionTask>();

        /// <summary>
        /// Adds a condition; it joins the list's graph.
        /// </summary>
        public ConditionList AddCondition(ConditionTask condition)
        {
            conditions.Add(condition);
            if (ownerSystem != null)
            {
                condition.SetOwnerSystem(ownerSystem);
            }
            return this;
        }

        public override void OnCreate(ITaskSystem ownerSystem)
        {
            foreach (ConditionTask condition in conditions)
            {
                condition.SetOwnerSystem(ownerSystem);
            }
        }

        internal override void CloneParts(GameObject original, GameObject copy)
        {
            conditions = conditions.ConvertAll(condition => (ConditionTask)condition.Clone(original, copy));
        }

        protected override string info
        {
            get
            {
                var parts = new List<string>();
                foreach (ConditionTask condition in conditions)
                {
                    parts.Add(condition.summaryInfo);
                }
                return string.Join(checkMode == ConditionsCheckMode.AllTrueRequired ? " and " : " or ", parts);
            }
        }

        /// <summary>
        /// Each condition is checked with the list's owner agent, so typed conditions find their own component.
        /// </summary>
        protected override bool OnCheck()
        {
            foreach (ConditionTask condition in conditions)
            {
                if (!ReferenceEquals(condition.ownerSystem, ownerSystem))
                {
                    condition.SetOwnerSystem(ownerSystem, false);
                }
                bool holds = condition.Check(agent, blackboard);
                if (checkMode == ConditionsCheckMode.AnyTrueSuffice && holds)
                {
                    return true;
                }
                if (checkMode == ConditionsCheckMode.AllTrueRequired && !holds)
                {
                    return false;
                }
            }
            return checkMode == ConditionsCheckMode.AllTrueRequired;
        }
    }
}
