/*
 * Spawns a copy of this particle effect, optionally parented, then points the copy's up axis along
 * the direction and scales start speeds by a capped power before playing the main system.
 */
using UnityEngine;

public class ParticleEffect : Effect
{
    [SerializeField] private bool invertedRotation;
    [SerializeField] private bool rotateWithForce = true;
    [SerializeField] private bool scaleWithForce = true;
    [SerializeField] private bool horizontalOnly;
    [SerializeField] private ParticleSystem mainParticles;
    [SerializeField] private ParticleSystem[] scalableParticles;
    private const float maxSpeedMultiplier = 3f;
    private Vector2 direction;
    private float speedMultiplier;

    public override void Play(Vector2 position, Vector2 direction, float power, Transform parent = null)
    {
        var instance = Instantiate(this, position, Quaternion.identity, parent);
        instance.PlayInternal(direction, power);
    }

    private void PlayInternal(Vector2 direction, float power)
    {
        if (invertedRotation)
            direction *= -1;
        this.direction = direction;
        // Power is capped at 3, so a power of 5 multiplies start speed by 3.
        speedMultiplier = Mathf.Min(power, maxSpeedMultiplier);
        if (rotateWithForce)
            Rotate();
        if (scaleWithForce)
            Scale();
        mainParticles.Play();
    }

    private void Rotate()
    {
        if (horizontalOnly)
            transform.up = direction.x >= 0 ? Vector3.right : Vector3.left;
        else
            transform.up = direction;
    }

    private void Scale()
    {
        foreach (var particle in scalableParticles)
        {
            var pm = particle.main;
            // Multiplies rather than sets, so each system keeps its own base speed scaled by the
            // same factor.
            pm.startSpeedMultiplier *= speedMultiplier;
        }
    }
}
