/*
 * Writes the linear interpolation of two blackboard vectors into result and ends immediately.
 * Vector2.Lerp clamps factor to 0..1. For example, v1 (0,0), v2 (10,4) and factor 0.25 give
 * (2.5,1).
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    [Category("✫ Blackboard")]
    public class LerpVector2 : ActionTask
    {
        [RequiredField]
        public BBParameter<Vector2> v1;
        [RequiredField]
        public BBParameter<Vector2> v2;
        [SliderField(0, 1)]
        public BBParameter<float> factor;
        public BBParameter<Vector2> result;

        protected override string info
        {
            get
            {
                return $"Lerp Vectors: {v1}, {v2} by {factor} as {result}";
            }
        }

        protected override void OnExecute()
        {
            result.value = Vector2.Lerp(v1.value, v2.value, factor.value);
            EndAction();
        }
    }
}
