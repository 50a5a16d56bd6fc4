/*
 * Condition that is true once more than difference seconds of Time.time have passed since the
 * blackboard origin. With setToCurrentIfTrue, a passing check moves origin to now, so the
 * condition acts as a repeating timer.
 */
using NodeCanvas.Framework;
using UnityEngine;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks
{
    [Category("Utility")]
    public class CheckTimePassedSince : ConditionTask
    {
        public BBParameter<float> origin;
        public BBParameter<float> difference;
        public bool setToCurrentIfTrue;

        protected override bool OnCheck()
        {
            // Strict comparison: with origin 3 and difference 2, the check is false at time 5 and
            // true after it.
            var value = origin.value + difference.value < Time.time;
            if (value && setToCurrentIfTrue)
            {
                origin.value = Time.time;
            }
            
            return value;
        }

        protected override string info
        {
            get { return $"{difference}s passed since {origin.name}"; }
        }
    }
}
