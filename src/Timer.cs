/*
 * Fires onBegin, waits a randomized time in scaled or real seconds, then fires onComplete,
 * repeating the wait and onComplete while loop is set. StartTimer cancels any running coroutine
 * stored in _cor before starting a new one, and OnEnable starts it in play mode when beginOnEnable
 * is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UltEvents;
using UnityEngine.Serialization;

public class Timer : MonoBehaviour
{
    [SerializeField] float time;
    [SerializeField] float randomizePlusMinus;
    /// <summary>
    /// FormerlySerializedAs keeps values saved under the name autoStart.
    /// </summary>
    [FormerlySerializedAs("autoStart"), SerializeField] bool beginOnEnable = true;
    [SerializeField] UltEvent onBegin;
    [SerializeField] UltEvent onComplete;
    [SerializeField] bool loop;
    [SerializeField] bool unscaledTime;

    Coroutine _cor;
    
    
    public void StopTimer()
    {
        if (_cor != null)
        {
            StopCoroutine(_cor);
            _cor = null;
        }
    }
    
    
    public void StartTimer()
    {
        if (_cor != null)
        {
            StopCoroutine(_cor);
            _cor = null;
        }
        
        // Coroutines cannot start on an inactive object, so the method returns instead, leaving
        // _cor null.
        if (!gameObject.activeInHierarchy)
            return;
        
        if(!enabled)
            return;
        
        _cor = StartCoroutine(StartCor());
    }

    void OnEnable()
    {
        if (!Application.isPlaying)
            return;
        if (!beginOnEnable)
            return;
        StartTimer();
    }

    IEnumerator StartCor()
    {
        onBegin.Invoke();
        // Each pass draws a new random wait. For example, a time of 2 with a variation of 0.5
        // waits between 1.5 and 2.5 seconds. Loop is checked after each onComplete, so onBegin
        // fires only once.
        do
        {
            if(unscaledTime)
                yield return new WaitForSecondsRealtime(time + UnityEngine.Random.Range(-randomizePlusMinus, randomizePlusMinus));
            else
                yield return new WaitForSeconds(time + UnityEngine.Random.Range(-randomizePlusMinus, randomizePlusMinus));
            onComplete.Invoke();
        } while (loop);
    }
}
