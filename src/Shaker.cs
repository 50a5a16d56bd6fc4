/*
 * Shakes objects through coroutines run on the single Shaker instance. A Transform can be moved by
 * integer offsets at fixed tick counts, or by random float offsets sized by a curve over time. A
 * SpriteRenderer is hidden while a shaking child copy stands in for it. Each mode waits its delay
 * first, then restores the original state and runs the callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

public class Shaker : Singleton<Shaker>
{
    public static void ShakeOnePixelRadius(Transform target, int shakeCount, int ticksBetweenShakes, System.Action callback = null, float delay = 0f, bool unscaledTime = false)
    {
        // A non-positive count starts nothing and the callback never runs.
        if (shakeCount > 0) 
            Instance.StartCoroutine(Instance.ShakeCoroutine(target, shakeCount, ticksBetweenShakes, callback, unscaledTime, delay));
    }

    // A sprite of 1 unit is 32 pixels (fixed in the build settings), and 1/32 units is 1px. so shake radius of 1 = exactly 1 pixel of displacement
    public static void ShakeOnePixelRadius(SpriteRenderer target, int shakeCount, int ticksBetweenShakes, System.Action callback = null, float delay = 0f, bool unscaledTime = false)
    {
        if (shakeCount > 0)
            Instance.StartCoroutine(Instance.RunThen(Instance.ShakeCoroutine(target, shakeCount, ticksBetweenShakes, unscaledTime, delay), callback));
    }

    private IEnumerator RunThen(IEnumerator routine, System.Action callback)
    {
        // Yielding an IEnumerator runs it as a nested coroutine and waits for it to end.
        yield return routine;
        callback?.Invoke();
    }
    
    public static void ShakeWithRadiusFromCurve(Transform target, AnimationCurve curve, float duration, float strength = 1f, bool unscaledTime = false, System.Action callback = null)
    {
        // The delay is always 0 here.
        Instance.StartCoroutine(Instance.ShakeCoroutine(target, curve, duration, strength, callback, unscaledTime, 0f));
    }

    private IEnumerator ShakeCoroutine(Transform target, AnimationCurve curve, float duration, float strength, System.Action callback, bool unscaledTime, float delay)
    {
        if (unscaledTime) yield return new WaitForSecondsRealtime(delay);
        else yield return new WaitForSeconds(delay);
        
        Vector3 startingPos = target.localPosition;
        float currentTime = 0f;

        while (currentTime < duration)
        {
            // Uses unscaled deltaTime when unscaledTime is set, so progress continues while
            // timeScale is 0.
            currentTime += unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            // Progress runs from 0 to 1 through the curve. A curve value of 0.5 with strength 2
            // gives offsets in [-1, 1] on each axis.
            float factor = curve.Evaluate(currentTime / duration) * strength;
            // Negative curve values are clamped so the range from -factor to factor stays valid.
            factor = Mathf.Max(factor, 0);
            
            target.localPosition = startingPos.PlusX(GenerateFloatShakeOffset(factor)).PlusY(GenerateFloatShakeOffset(factor));

            if (unscaledTime) yield return new WaitForSecondsRealtime(0.016f);
            else yield return new WaitForFixedUpdate();
        }

        // If duration is 0 or less, the loop never runs, and the callback and reset happen right
        // after the delay.
        callback?.Invoke();
        target.localPosition = startingPos;
    }
    
    private IEnumerator ShakeCoroutine(Transform target, int shakeCount, int ticksBetweenShakes, System.Action callback, bool unscaledTime, float delay)
    {
        if (unscaledTime) yield return new WaitForSecondsRealtime(delay);
        else yield return new WaitForSeconds(delay);
        
        // The target can be destroyed during the delay.
        if (!target) yield break;
        
        Vector3 startingPos = target.localPosition;

        int rndX = 0;
        int rndY = 0;

        for (int i = 0; i < shakeCount; i++)
        {
            rndX = GenerateIntegerShakeOffset(rndX, 1);
            rndY = GenerateIntegerShakeOffset(rndY, 1);

            Vector3 posModified = startingPos.PlusX(rndX).PlusY(rndY);

            // If the target dies mid-shake, the remaining steps skip without waiting and the
            // callback still runs.
            if (!target) continue;
            target.localPosition = posModified;

            // Each offset is held for ticksBetweenShakes waits, so the shake lasts about
            // shakeCount × ticksBetweenShakes ticks.
            for (int j = 0; j < ticksBetweenShakes; j++)
            {
                if (unscaledTime) yield return new WaitForSecondsRealtime(0.016f);
                else yield return new WaitForFixedUpdate();
            }
        }
        
        callback?.Invoke();
        if (target) target.localPosition = startingPos;
    }
    
    private IEnumerator ShakeCoroutine(SpriteRenderer mainRen, int shakeCount, int ticksBetweenShakes, bool unscaledTime, float delay)
    {
        if (unscaledTime) yield return new WaitForSecondsRealtime(delay);
        else yield return new WaitForSeconds(delay);
        
        int rndX = 0;
        int rndY = 0;

        Transform cloneTf = new GameObject("ShakableSpriteClone").transform;

        if (!mainRen) yield break;
        
        // Parented with local position kept, so the copy sits on the original until it is offset.
        cloneTf.SetParent(mainRen.transform, false);
        
        var cloneRen = cloneTf.gameObject.AddComponent<SpriteRenderer>();
        cloneRen.material = mainRen.material;
        cloneRen.flipX = mainRen.flipX;
        cloneRen.flipY = mainRen.flipY;
        cloneRen.sortingOrder = mainRen.sortingOrder;
        cloneRen.sortingLayerID = mainRen.sortingLayerID;

        float originalA = mainRen.color.a == 0f ? 1f : mainRen.color.a;
        // The original goes invisible while the copy shakes. If it was already at alpha 0, alpha 1
        // is restored later.
        mainRen.color = mainRen.color.WithA(0f);
        
        
        for (int i = 0; i < shakeCount; i++)
        {
            rndX = GenerateIntegerShakeOffset(rndX, 1);
            rndY = GenerateIntegerShakeOffset(rndY, 1);

            var posModified = new Vector2(rndX, rndY);
            cloneTf.localPosition = posModified;

            for (int j = 0; j < ticksBetweenShakes; j++)
            {
                // Disabling the main renderer ends the shake early and restores its alpha.
                if (!mainRen.enabled)
                {
                    mainRen.color = mainRen.color.WithA(originalA);
                    Destroy(cloneTf.gameObject);
                    yield break;
                }
                
                // Syncing sprite and material each tick keeps animation and material changes on
                // the original visible through the copy.
                cloneRen.material.CopyPropertiesFromMaterial(mainRen.material);
                cloneRen.sprite = mainRen.sprite;
                if (unscaledTime) yield return new WaitForSecondsRealtime(0.016f);
                else yield return new WaitForFixedUpdate();
            }
        }
        
        mainRen.color = mainRen.color.WithA(originalA);
        Destroy(cloneTf.gameObject);
    }

    private float GenerateFloatShakeOffset(float radius) => Random.Range(-radius, radius);

    private int GenerateIntegerShakeOffset(int previous, int radius)
    {
        // The int range is exclusive at the top, so this gives -1, 0 or 1.
        int rand = Random.Range(0-radius, 1+radius);
        // Repeats are replaced, so consecutive offsets always differ. A repeated ±1 becomes 0, and
        // a repeated 0 becomes ±1 at random.
        if (rand == previous)
        {
            if (rand == 1 || rand == -1) rand = 0;
            else rand = RandomExtensions.FiftyFifty() ? 1 : -1;
        }

        return rand;
    }
}
