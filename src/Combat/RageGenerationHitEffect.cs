/*
 * Obsolete rage generation hit effect whose Apply has an empty body, so applying it changes
 * nothing.
 */
using Combat;
using UnityEngine;

namespace Combat
{
    [System.Serializable, System.Obsolete]
    public class RageGenerationHitEffect : HitEffectBase
    {
        public int damageMulti = 1;

        private const float cooldown = 0.05f;

        private float _lastAppliedTime;

        public override void Apply(Hit hit, Transform source, IHittable target, Transform sourceCenter = null)
        {
        }
    }
}
