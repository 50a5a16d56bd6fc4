/*
 * Overrides every live particle's position each LateUpdate so it travels an ellipse sized by
 * xRadius, yRadius and the transform's lossy scale. The angle comes from the particle's age times
 * speed. On enable, Go starts the system with trails off, waits a frame, re-enables trails and
 * places the particles, then plays again a frame later.
 */
using System.Collections;

using UnityEngine;

public class OrbitingParticles : MonoBehaviour
{
    public float xRadius = 3;
    public float yRadius = 1.5f;
    public float speed = 1;

    private ParticleSystem _ps;

    private ParticleSystem.Particle[] _particles;

    void Awake()
    {
        _ps = GetComponent<ParticleSystem>();
    }

    void OnEnable()
    {
        StartCoroutine(Go());
    }

    IEnumerator Go()
    {
        var trails = _ps.trails;
        // Trails stay off for the first frame and are turned back on just before Move first places
        // particles on the ellipse.
        trails.enabled = false;
        _ps.Play();
        yield return null;
        trails.enabled = true; ;
        Move();
        yield return null;
        _ps.Play();
    }

    void LateUpdate()
    {
        Move();
    }

    void Move()
    {
        var count = _ps.particleCount;

        // The buffer only grows and is reused across frames.
        if (_particles == null || _particles.Length < count)
        {
            _particles = new ParticleSystem.Particle[count];
        }

        _ps.GetParticles(_particles);

        var scale = transform.lossyScale;

        for (var i = 0; i < count; i++)
        {
            // The angle is in radians: a particle aged 1.5 s at speed 2 sits at 3 rad.
            float angle = (_particles[i].startLifetime - _particles[i].remainingLifetime) * speed;

            // The centre is offset by -xRadius, so at angle 0 a particle sits at x = xRadius * cos
            // 0 - xRadius = 0.
            float xCenter = -xRadius * scale.x;
            float yCenter = 0.0f;

            float x = xRadius * scale.x * Mathf.Cos(angle);
            float y = yRadius * scale.y * Mathf.Sin(angle);

            Vector3 center = new Vector3(xCenter, yCenter, 0);
            Vector3 ellipsePosition = new Vector3(x, y, 0);

            _particles[i].position = center + ellipsePosition;
        }
        
        // Only the first count entries are written back.
        _ps.SetParticles(_particles, count);
    }
    void OnDisable()
    {
        // Cancels Go if it is mid-way; OnEnable starts it again.
        StopAllCoroutines();
    }
}
