/*
 * Describes one hit's damage, knockback and stun settings and delivers it. Apply records the
 * source transforms and target, lets the target's ReceiveHit decide the outcome, and only on
 * HitResult.Success runs every enabled HitEffectBase on the same GameObject. The recorded source
 * and target also feed the knockback and direction helpers, which fall back to neutral values when
 * they are missing.
 */
using Cinemachine.Utility;
using UnityEngine;
using UnityEngine.Serialization;

namespace Combat
{
    public class Hit : MonoBehaviour
    {
        public int damage = 1;
        public float poiseDamageMultiplier = 1;
        public Vector2 knockback = new Vector2(50, 50);
        [FormerlySerializedAs("knockbackProximityPenalty")]
        public float knockbackProximityMultiplier = 1;
        public float knockbackProximityMaxDistance = 50;
        public bool sourceFacingDirectionIsHitDirection = true;
        public float gracePeriodMulti = 1;
        public float poisonChance = 1;
        public int weaponID;
        private const float knockbackProximityMinDistance = 25;

        /// <summary>
        /// Knockback scales from 1 at 25 units of horizontal distance or closer to
        /// knockbackProximityMultiplier at knockbackProximityMaxDistance; with the defaults, 37.5
        /// units lands halfway.
        /// </summary>
        public float CalcKbPenalizedMulti()
        {
            if (!Source)
                return 1;
            if (Target == null)
                return 1;
            var distance = Mathf.Abs(Target.Center.position.x - Source.position.x);
            var targetedValue = Mathf.InverseLerp(knockbackProximityMinDistance, knockbackProximityMaxDistance, distance);
            return Mathf.Lerp(1, knockbackProximityMultiplier, targetedValue);
        }



        public HitSourceType type;
        public KnockbackType knockbackType;
        public StunType stunType;

        public bool doesntCauseGracePeriod;

        public bool IsProjectile => gameObject.layer == LayerMask.NameToLayer("Projectile");

        public Transform Source { get; set; }

        public bool spearHit;
        public bool bypassGracePeriod;
        public bool isSpell;
        public bool poisonous;
        public bool isBlink;

        private bool _doOverrideHitDirection;
        private int _overridenHitDirection;
        public bool SpearHit => spearHit;

        public Transform SourceCenter { get; set; }
        public IHittable Target { get; set; }
        /// <summary>
        /// An override wins; otherwise the sign of target minus source center on x, where
        /// Mathf.Sign gives 1 for equal positions; without both ends the result is 1.
        /// </summary>
        public int XDirection
        {
            get
            {
                if (_doOverrideHitDirection)
                    return _overridenHitDirection;
                if (!(Target == null) && !(SourceCenter == null))
                    return (int) Mathf.Sign(Target.Center.position.x - SourceCenter.position.x);
                return 1;
            }
        }
        public Faction Faction { get; set; }
        public Combatant Dealer { get; set; }

        public void OverrideHitDirection(int dir)
        {
            _doOverrideHitDirection = true;
            _overridenHitDirection = dir;
        }

        public HitResult Apply(Transform source, Transform sourceCenter, IHittable target)
        {
            // Source fields are set before ReceiveHit, so values such as XDirection are available
            // while the target handles the hit.
            SourceCenter = sourceCenter;
            Source = source;
            Target = target;
            var r = Target.ReceiveHit(this);
            if (r == HitResult.Success)
                ApplyAllEffects();

            return r;
        }

        /// <summary>
        /// This overload keeps whatever Source and SourceCenter were assigned earlier.
        /// </summary>
        public HitResult Apply(IHittable target)
        {
            Target = target;
            var r = Target.ReceiveHit(this);
            if (r == HitResult.Success)
                ApplyAllEffects();
            return r;
        }

        HitEffectBase[] _effects = default;

        private void ApplyAllEffects()
        {
            // Effects are looked up again on each successful hit, so components added or enabled
            // later are included.
            _effects = GetComponents<HitEffectBase>();

            foreach (var effect in _effects)
            {
                if (effect.enabled)
                    effect.Apply(this, Source, Target, SourceCenter);
            }
        }

        public float CalcKnockbackXRelToDmg()
        {
            #region LogisticCurve
            const float r = 150;
            const float a = 1.15f;
            const float n = 6.4f;
            #endregion LogisticCurve
            // Logistic curve capped at 150: damage 6.4 gives 75, damage 1 about 0.3, and large
            // damage approaches 150.
            return r / (1f + Mathf.Exp(-a * (damage - n)));
        }
    }
}
