/*
 * Turns a homing projectile into a boomerang. After a random delay, or on demand, it retargets the
 * projectile at its source, or at the source's last known position, and ramps up acceleration and
 * turning while the projectile keeps moving. Arriving back schedules destruction after a
 * configurable delay.
 */
using System.Collections;
using UltEvents;
using UnityEngine;

namespace Combat
{
    public class ProjectileBoomerangMod : MonoBehaviour
    {
        [SerializeField, MinMaxRange(0f, 2f)] MinMaxRange timeBeforeReturn;
        ProjectileHoming _proj;
        [SerializeField] float accelPerTickOnReturn = 2;
        [SerializeField] float rotationAccelPerTickOnReturn = 30;
        [SerializeField] float maxAccelOnReturn = 1000;
        [SerializeField] float maxSpeedOnReturn = 600;
        [SerializeField] UltEvent onStartReturn;
        [SerializeField] float destroyDelay = 0;
        bool goingBack;
        float launchTime;

        public void ForceInitReturn()
        {
            // protection against radiolize killing boomergang via its own triple explosion
            if (Time.time - launchTime < 0.2f) return;
            
            if (!goingBack)
                StartCoroutine(Timer(0.05f));
        }

        void Start()
        {
            launchTime = Time.time;
            _proj = GetComponent<ProjectileHoming>();
            // The return delay is drawn once at start. ForceInitReturn may start a second, shorter
            // timer, and the goingBack check in Timer stops it from starting another return.
            StartCoroutine(Timer(timeBeforeReturn.GetRandomValue()));
        }

        void OnReachTarget()
        {
            _proj.DestroyAfter(destroyDelay);
        }

        IEnumerator Timer(float delay)
        {
            yield return new WaitForSeconds(delay);
            if (!goingBack)
            {
                StartCoroutine(Return());
            }
        }

        IEnumerator Return()
        {
            goingBack = true;
            onStartReturn.Invoke();
            if (_proj.Source)
            {
                _proj.SetTarget(_proj.Source);
            }
            else
            {
                _proj.SetTarget(_proj.SourceLastPosition);
            }

            // The reach handler is added only once the return starts, so reaching the first target
            // does not destroy the projectile through this component.
            _proj.onReachTarget += OnReachTarget;
            _proj.MoveSpeedMax = maxSpeedOnReturn;
            while (_proj.ActivelyMoving)
            {
                if (!gameObject) yield break;

                // Each fixed step, acceleration grows by the per-tick amount plus 500000 over the
                // squared distance to the source, capped at the maximum. At 100 units that term
                // adds 50; at 10 units it adds 5000, so the cap is reached near the source.
                _proj.MoveAcceleration = Mathf.Min(_proj.MoveAcceleration + accelPerTickOnReturn + 500000f / ((Vector2) transform.position - _proj.SourceLastPosition).sqrMagnitude, maxAccelOnReturn);
                _proj.RotationAcceleration += rotationAccelPerTickOnReturn;

                yield return new WaitForFixedUpdate();
            }
        }
    }
}
