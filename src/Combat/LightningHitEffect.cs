/*
 * Chains lightning from a hit target to others nearby. With the set chance, it collects colliders
 * within the radius on the target mask and draws them at random one by one. For each that isn't
 * the original target, it draws a bolt sprite between the two and applies the bolt hit.
 */
using System.Collections.Generic;
using Combat;
using UnityEngine;

namespace Combat
{
    [System.Serializable, System.Obsolete]
    public class LightningHitEffect : HitEffectBase
    {
        public int bolts = 4;
        public int radius = 100;
        public LayerMask targetMask;
        public SpriteRenderer fxPrefab;
        public Hit boltHit;
        [Range(0, 1f)] public float chance = 1;

        public override void Apply(Hit hit, Transform source, IHittable target, Transform sourceCenter = null)
        {
            if (Random.Range(0f, 1f) < chance)
            {
                List<Collider2D> hits = new(Physics2D.OverlapCircleAll(target.Center.position, radius, targetMask));
                int boltsLeft = bolts;

                // Each draw removes the collider from the list, so the loop ends when the bolts
                // are spent or no candidates remain; drawing the original target costs no bolt.
                while((boltsLeft > 0) && hits.Count > 0)
                {
                    var pickedTarget = WeightedRandomizer.TakeRandomAndRemove(hits).GetComponent<IHittable>();
                    if (pickedTarget != target)
                    {
                        SpawnFX(target.Center.position, pickedTarget.Center.position);
                        boltHit.Apply(source, sourceCenter, pickedTarget);
                        boltsLeft--;
                    }
                }
            }
        }

        private void SpawnFX(Vector2 source, Vector2 target)
        {
            // Randomly swapping the ends and mirroring the sprite varies how repeated bolts look.
            if (Random.Range(0, 2) == 0)
            {
                (source, target) = (target, source);
            }

            // The sprite sits at one end with its up axis pointing at the other, and its height is
            // set to the distance, so it spans both points.
            var w = Object.Instantiate(fxPrefab, source, Quaternion.identity);
            var d = target - source;
            w.transform.up = d.normalized;
            w.size = w.size.WithY(d.magnitude);
            if (Random.Range(0, 2) == 0)
            {
                w.flipX = true;
            }
        }
    }
}
