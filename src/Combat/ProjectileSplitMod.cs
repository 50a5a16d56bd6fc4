/*
 * When its projectile is disabled, except while the application quits or a level transition runs,
 * spawns count copies of another projectile spread around a circle. The spread starts at a random
 * angle and adds jitter per child. Each child gets the parent's caster and source, flies outward
 * at a random initial speed, and activates after a random delay between the min and max.
 */
using System;
using UltEvents;
using UnityEngine;

namespace Combat
{
    [RequireComponent(typeof(ProjectileBase))]
    public class ProjectileSplitMod : MonoBehaviour
    {
        [SerializeField] int count;
        [SerializeField] ProjectileBase projectile;
        [SerializeField] float activationDelayMin = 0.2f;
        [SerializeField] float activationDelayMax = 0.4f;
        ProjectileBase _baseProj;

        void Awake() {
            _baseProj = GetComponent<ProjectileBase>();
        }

        void OnDisable() {
            if (LifeCycleEvents.Quitting) return;
            if (LevelManager.IsTransitioning) return;
            Split();
        }

        void Split() {
            // Each child may drift by up to a third of the even spacing to either side. With count
            // 4 the spacing is 90 degrees, so each child can drift up to 29.7 degrees, and
            // neighbours can close by at most 59.4 degrees without crossing.
            var overlap = (360f / count) * 0.33f;
            var startingAngle = UnityEngine.Random.Range(0f, 360f);
            
            for (int i = 0; i < count; i++) {
                var p = Instantiate(projectile, transform.position, Quaternion.identity);
                p.AoE.SetHitDealer(_baseProj.Caster);
                p.Source = _baseProj.Source;
                
                var degree = startingAngle + (360f / count) * i + UnityEngine.Random.Range(-overlap, overlap);
                var direction = new Vector2(Mathf.Cos(degree * Mathf.Deg2Rad), Mathf.Sin(degree * Mathf.Deg2Rad));
                p.SetDirection(direction);
                p.Velocity = direction * p.InitialSpeed.GetRandomValue();
                p.Activate(UnityEngine.Random.Range(activationDelayMin, activationDelayMax));
            }
        }
    }
}
