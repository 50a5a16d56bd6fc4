/*
 * Base for effects that play either on themselves or on a fresh copy. Every Play path picks the
 * target through shouldMakeInstance and then calls the subclass's OnPlay on it. MakeInstance
 * carries Direction, Up and Multiplier into the copy.
 */
using Combat;
using UnityEngine;
using UnityEngine.Serialization;

public abstract class EffectBase : MonoBehaviour
{
    [FormerlySerializedAs("instantiateEveryTime")] public bool instantiable;
    [FormerlySerializedAs("instanceInheritsScale")] public bool inheritScale = true;
    [FormerlySerializedAs("instanceInheritsRotation")] public bool inheritRotation = true;
    [FormerlySerializedAs("newInstanceParent")] public Transform instanceParent;
    protected bool _fromHit = false;
    
    public Vector2 Direction { get; set; }
    public Vector2 Up { get; set; }
    public float Multiplier { get; set; }

    protected abstract void OnPlay();
    protected abstract void OnStop();

    /// <summary>
    /// This reads as instantiable || (prefab &amp;&amp; not a screen shake). So instantiable forces
    /// a copy even for a screen shake, and prefab assets are otherwise never played in place.
    /// </summary>
    private bool shouldMakeInstance =>
        instantiable || gameObject.IsAPrefab() &&
        this is not ScreenShakeEffect;

    public void Play()
    {
        (shouldMakeInstance ? MakeInstance() : this).OnPlay();
    }

    public void PlayAtPosition(Transform newPos)
    {
        var newInstance = shouldMakeInstance ? MakeInstance() : this;
        newInstance.transform.position = newPos.position;
        newInstance.OnPlay();
    }
    
    public void PlayAtPosition(Vector2 newPos)
    {
        var newInstance = shouldMakeInstance ? MakeInstance() : this;
        newInstance.transform.position = newPos;
        newInstance.OnPlay();
    }

    public void PlayFromHit(Hit hit)
    {
        Direction = new Vector2(hit.XDirection, 1);
        // Damage scales the effect by its square root, so damage 16 gives a multiplier of 2.
        Multiplier = Mathf.Sqrt(hit.damage) / 2;
        _fromHit = true;
        Play();
    }

    private EffectBase MakeInstance()
    {
        // With a parent, the copy keeps the source's world placement. Otherwise it is placed at
        // the source's position with no rotation.
        var newEffectBase = instanceParent
            ? Instantiate(gameObject, instanceParent, true).GetComponent<EffectBase>()
            : Instantiate(gameObject, this.transform.position, Quaternion.identity).GetComponent<EffectBase>();
        // The source may be inactive, so the copy is switched on before it plays.
        if (!newEffectBase.gameObject.activeSelf) newEffectBase.gameObject.SetActive(true);
        var transform = newEffectBase.transform;
        var currentTransform = this.transform;
        // The source's world scale becomes the copy's local scale.
        if (inheritScale) transform.localScale = currentTransform.lossyScale;
        // Under a parent, the local rotation is copied; unparented copies get the world rotation.
        if (inheritRotation) transform.localRotation = instanceParent ? currentTransform.localRotation : currentTransform.rotation;
        newEffectBase.Direction = Direction;
        newEffectBase.Up = Up;
        newEffectBase.Multiplier = Multiplier;
        return newEffectBase;
    }

    public void Stop()
    {
        // Only this object's OnStop runs; copies made by Play are not reached.
        OnStop();
    }
}
