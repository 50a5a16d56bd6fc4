/*
 * Ignite hit effect whose Apply only writes a debug log line naming the source and the hit
 * target's center object.
 */
using Combat;
using UnityEngine;

namespace Combat
{
    public class IgniteHitEffect : HitEffectBase
    {
        [SerializeField] private int ticks;
        [SerializeField] private int damagePerTick;

        private const float delayBetweenTicks = 0.8f;
        
        public override void Apply(Hit hit, Transform source, IHittable target, Transform sourceCenter = null)
        {
            Debug.Log(source.name + " applied Ignite to " + target.Center.name);
        }
    }
}
