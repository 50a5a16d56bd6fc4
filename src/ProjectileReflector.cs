/*
 * Bounces a projectile off a round surface centred on center. The velocity component pointing
 * toward the centre is reversed, and the result is passed through SnapTo with snapAngle. A
 * projectile that is not moving is treated as heading toward the centre at speed 100.
 */
using Combat;
using UnityEngine;

public class ProjectileReflector : MonoBehaviour {
    [SerializeField] private Transform center;
    [SerializeField] private int snapAngle = 45;

    public void Reflect(GameObject obj) {
        var proj = obj.GetComponent<ProjectileRefactored>();

        if (!proj)
            return;

        var vel = proj.velocity;
        
        var dir = (center.position - obj.transform.position).normalized;

        if (vel.sqrMagnitude.Approximately(0))
            vel = dir * 100;
        
        // A projectile moving away from or along the surface is left alone.
        if (Vector2.Dot(vel, dir) <= 0)
            return;

        // Reflecting across dir reverses only the part of the velocity along it. For example,
        // (100, 0) with dir (1, 0) becomes (-100, 0).
        vel = Vector2.Reflect(vel, dir).SnapTo(snapAngle);
        proj.velocity = vel;
    }
}
