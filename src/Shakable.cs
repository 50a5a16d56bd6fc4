/*
 * Shakes this transform, either a fixed number of times with frame gaps or along a curve over a
 * duration. It shakes once on demand or repeatedly. AutoShake loops while shakeOnStartContiniously
 * is true, shaking and then waiting shakeOnStartDelay. Start begins this loop when the flag is
 * set, and StartAutoShake sets the flag and starts one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

public class Shakable : MonoBehaviour
{
    public int shakeCount = 4;
    public int framesBetweenShakes = 2;
    [FormerlySerializedAs("shakeOnStart")] public bool shakeOnStartContiniously;
    [FormerlySerializedAs("autoShakeDelay")] public float shakeOnStartDelay;
    public bool useCurve;
    public AnimationCurve shakeCurve;
    public float shakeDuration;

    #region Methods

    public void Shake()
    {
        if (useCurve)
        {
            ShakeCurve();
        }
        else
        {
            ShakeFixed();
        }
    }

    public void StartAutoShake()
    {
        shakeOnStartContiniously = true;
        // Each call starts its own loop, and StopAutoShake ends all of them.
        StartCoroutine(AutoShake());
    }
    
    public void StopAutoShake()
    {
        // StopAllCoroutines ends every coroutine on this component. The cleared flag also ends any
        // loop restarted later.
        StopAllCoroutines();
        shakeOnStartContiniously = false;
    }
    
    #endregion

    #region MonoBehaviour Hooks

    private void Start()
    {
        if (shakeOnStartContiniously)
        {
            StartCoroutine(AutoShake());
        }
    }
    
    #endregion

    #region Private Methods

    private IEnumerator AutoShake()
    {
        while (shakeOnStartContiniously)
        {
            Shake();
            yield return new WaitForSeconds(shakeOnStartDelay);
        }
    }
    
    private void ShakeFixed()
    {
        transform.Shake(shakeCount, framesBetweenShakes);
    }

    private void ShakeCurve()
    {
        // The curve variant shakes over shakeDuration with a fixed last argument of 1.
        transform.Shake(shakeCurve, shakeDuration, 1);
    }
    
    #endregion
}
