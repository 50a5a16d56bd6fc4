/*
 * Runs in the editor and in play. Every frame it snaps the platform's position to whole units and
 * its scale to steps of 0.2. The two corner children are then counter-scaled so they keep their
 * size, with the right corner mirrored.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PlaceCornersOnPlatform : MonoBehaviour
{
    [SerializeField] private Transform cornerL;
    [SerializeField] private Transform cornerR;

    private void Update()
    {
        var tf = transform;
        
        // Round pos
        Vector3 pos = tf.position;
        // The int cast cuts toward zero, so -2.7 becomes -2 and 3.9 becomes 3.
        pos.x = (int)pos.x;
        pos.y = (int)pos.y;
        tf.position = pos;
        
        // Round scale
        Vector3 scale = tf.localScale;
        // Multiplying by 5 before cutting and dividing after snaps to 0.2 steps. For example, 1.37
        // → 6.85 → 6 → 1.2.
        scale *= 5f;
        scale.x = (int)scale.x;
        scale.y = (int)scale.y;
        scale /= 5f;
        tf.localScale = scale;
        
        // Counterscale the corners
        if (scale.x.Approximately(0f) || scale.y.Approximately(0f)) return;
        // A parent x scale of 1.2 gives the corners 1/1.2 ≈ 0.83. The right corner gets the
        // negative so it faces the other way.
        cornerL.transform.localScale = new Vector3(1f/scale.x, 1f/scale.y, 1f);
        cornerR.transform.localScale = new Vector3(-1f/scale.x, 1f/scale.y, 1f);
    }

    private void Start()
    {
    }
}
