/*
 * Destroys its GameObject after a random delay drawn from the duration range, timed from Start or
 * Activate, or at once via ActivateImmediately.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
    [MinMaxRange(0f, 30f)]
    public MinMaxRange duration = new MinMaxRange(5f, 5f);
    public bool activateTimerOnStart = true;

    void Start()
    {
        if (activateTimerOnStart)
            StartCoroutine(Destroy());
    }

    IEnumerator Destroy()
    {
        yield return new WaitForSeconds(duration.GetRandomValue());
        Destroy(gameObject);
    }

    public void Activate()
    {
        // StartCoroutine fails on an inactive object, so the call is skipped instead.
        if (!gameObject.activeInHierarchy)
            return;

        StartCoroutine(Destroy());
    }

    public void ActivateImmediately() => Destroy(gameObject);
}
