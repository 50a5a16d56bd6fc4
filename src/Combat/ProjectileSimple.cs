/*
 * Drives a projectile each frame by accelerating along its local up, flipped by the sign of its x
 * scale, and capping the speed at maxVelocity. It can also add a cosine wobble to its vertical
 * position.
 */
using UnityEngine;

namespace Combat {
    public class ProjectileSimple : ProjectileBase {
        
        [Space] [SerializeField] private float acceleration;
        [SerializeField] private float maxVelocity;

        [SerializeField] private bool wobbleY;
        [SerializeField] private float wobbleYAmplitude;
        [SerializeField] private float wobbleYSpeed;

        float _timer;

        public override void Move() {
            _timer += Time.deltaTime;
            var v = Velocity + (acceleration * Mathf.Sign(transform.localScale.x) * Time.deltaTime * LocalForwardVector);
            Velocity = Vector2.ClampMagnitude(v, maxVelocity);
            // The cosine term is added to the current y every frame rather than measured from a
            // fixed path, so the wobble is a per-frame displacement that accumulates over time.
            Body.transform.position =
                Body.transform.position.PlusY(wobbleY ? Mathf.Cos(_timer * wobbleYSpeed) * wobbleYAmplitude : 0f);
        }
    }
}
