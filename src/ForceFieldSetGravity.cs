/*
 * After a random delay, sets the particle force field's gravity to a constant value. By default
 * the timer starts in Start; otherwise Activate starts it. Each Activate call runs its own timer.
 */
using Zalvavia;
using System.Collections;
using UnityEngine;

public class ForceFieldSetGravity : MonoBehaviour
{
    public bool activateTimerOnStart = true;
    [MinMaxRange(0, 30)] public MinMaxRange duration = new MinMaxRange(5, 5);
    private ParticleSystemForceField _field;
    public float gravity;

    private void Start()
    {
        _field = GetComponent<ParticleSystemForceField>();
        if (activateTimerOnStart) Activate();
    }

    public void Activate()
    {
        StartCoroutine(Destroy());
    }

    private IEnumerator Destroy()
    {
        // The wait is drawn from the duration range each time, so with the default 5 to 5 it is
        // always 5 seconds.
        yield return new WaitForSeconds(duration.GetRandomValue());
        _field.gravity = new ParticleSystem.MinMaxCurve(gravity);
    }
}
