/*
 * Flips the active state of each direct child once, in random order, with a gap between flips that
 * shrinks from delayStart to delayEnd over delayTimeToMax seconds. OnEnable can switch every child
 * off first and then start the sequence. The coroutine stops through StopDontClear, or on disable
 * when doOnEnable is set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ToggleGameobjectsRandomly : MonoBehaviour
{
    [SerializeField] private bool startOff = true;
    
    [SerializeField] private float delayStart = 0.2f;
    [SerializeField] private float delayEnd = 0.05f;
    [SerializeField] private float delayTimeToMax = 2f;
    [SerializeField] private float delayVariance = 0.02f;
    
    [SerializeField] private bool doOnEnable;

    [SerializeField] private bool rotateRandomly;

    private float _startTime;

    private List<GameObject> _objectsLeft;
    
    private void OnEnable()
    {
        if (startOff)
        {
            // Children are switched off before Do runs, so a startOff sequence turns them on one
            // by one.
            foreach (var child in transform.GetAllDirectChildrenGameObjects())
            {
                child.SetActive(false);
            }
        }

        if (doOnEnable)
        {
            Do();
        }
    }

    public void Do()
    {
        StartCoroutine(DoCor());
    }

    /// <summary>
    /// Used when turned off to stop
    /// (dont clear list of things to be switched off)
    /// </summary>
    public void StopDontClear()
    {
        StopAllCoroutines();
    }

    private IEnumerator DoCor()
    {
        _startTime = Time.time;

        // Rebuilt from the current children on each run, so a stopped run's leftover list is
        // discarded when Do is called again.
        _objectsLeft = transform.GetAllDirectChildrenGameObjects().ToList();

        while (_objectsLeft.Count > 0)
        {
            // Each child is removed after being picked, so it is toggled exactly once per run.
            var obj = _objectsLeft.TakeRandomAndRemove();

            if (rotateRandomly)
            {
                obj.transform.up = UnityEngine.Random.insideUnitCircle;
            }
            
            obj.SetActive(!obj.activeSelf);
            
            // Mathf.Lerp clamps, so after delayTimeToMax the delay stays at delayEnd. Example with
            // the defaults, 1 second in: t = 0.5 gives 0.125, and a variance of 0.02 draws from
            // 0.105 to 0.145.
            var delay = Mathf.Lerp(delayStart, delayEnd, (Time.time - _startTime) / delayTimeToMax);

            if (delayVariance != 0f)
            {
                yield return new WaitForSeconds(UnityEngine.Random.Range(delay - delayVariance, delay + delayVariance));
            }
            else
            {
                yield return new WaitForSeconds(delay);
            }
        }
    }

    private void OnDisable()
    {
        // Coroutines are stopped on disable only for self-starting instances; otherwise stopping
        // is left to StopDontClear.
        if (doOnEnable)
        {
            StopAllCoroutines();
        }
    }
}
