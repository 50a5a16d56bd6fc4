/*
 * Abstract base for components that a successful Hit applies to its target.
 */
using UnityEngine;

namespace Combat
{
    public abstract class HitEffectBase : MonoBehaviour
    {
        private void Start()
        {
        }

        public abstract void Apply(Hit hit, Transform source, IHittable target, Transform center = null);
    }
}
