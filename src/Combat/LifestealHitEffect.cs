/*
 * Heals the player when a hit lands on a target that is neither destructible nor a hazard and the
 * player is alive. The full heal amount is given at most once per quarter second, and the smaller
 * per-extra-hit amount is given for hits in between.
 */
using Combat;
using UnityEngine;

namespace Combat
{
    [System.Serializable]
    public class LifestealHitEffect : HitEffectBase
    {
        [MinMaxRange(0, 5000)] public MinMaxRange initialForceX;
        [MinMaxRange(-5000, 5000)] public MinMaxRange initialForceY;
        [MinMaxRange(1, 10)] public MinMaxRange count;
        public int randomPosRadius = 5;
        public ProjectileRefactored homingHeal;
        public int healAmount = 3;
        public int healAmountPerExtraHit = 1;

        private float _timeSinceLastHealed;
        
        public override void Apply(Hit hit, Transform source, IHittable target, Transform sourceCenter = null)
        {
            if(target.Faction == Faction.Destructibles) return;
            if(target.Faction == Faction.Hazards) return;
            if(LevelManager.Player.IsDead) return;

            // With the defaults, hits at 1.0 s and 1.1 s restore 3 then 1, and a hit at 1.3 s
            // restores 3 again, because only full heals reset the timer.
            if (Time.time - _timeSinceLastHealed > 0.25f)
            {
                LevelManager.Player.Health.Restore(healAmount);
                _timeSinceLastHealed = Time.time;
            }
            else
            {
                LevelManager.Player.Health.Restore(healAmountPerExtraHit);
            }
        }
    }
}
