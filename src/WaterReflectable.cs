/*
 * Moves this object's y by twice the camera's vertical travel since Start, leaving x unchanged.
 */
using UnityEngine;

public sealed class WaterReflectable : MonoBehaviour
{
    private float _factor = 2f;
    private Transform maincam;
    private Vector2 originalPos, originalOffset;
    
    void Start() {
        maincam = Camera.main.transform;
        originalPos = transform.position;
        originalOffset = (Vector2)maincam.position - originalPos;
    }
    
    void Update() {
        // This equals the camera's movement since Start. If the camera rises 3, the object rises
        // 6.
        Vector2 diff = (Vector2)maincam.position - originalPos - originalOffset;
        transform.position = transform.position.WithY(originalPos.y + diff.y * _factor);
    }
}
