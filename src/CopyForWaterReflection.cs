/*
 * Spawns one offset copy of this sprite for water reflections. The copy is moved by horizonY,
 * drawn one sorting step behind, put on the ReflectionOnly layer and given a WaterReflectable.
 */
using UnityEngine;

public sealed class CopyForWaterReflection : MonoBehaviour
{
    [SerializeField] private float horizonY;

    private Transform _copy;
    
    private void Start()
    {
        // Instantiated objects get "(Clone)" in their name, so the copy returns here instead of
        // copying itself again.
        if (name.Contains("Clone"))
            return;

        _copy = Instantiate(transform);
        
        _copy.position = _copy.position.WithY(transform.position.y+horizonY);
        var ren = _copy.GetComponent<SpriteRenderer>();
        ren.sortingOrder -= 1;
        _copy.gameObject.layer = LayerMask.NameToLayer("ReflectionOnly");
        _copy.gameObject.AddComponent<WaterReflectable>();
    }
}
