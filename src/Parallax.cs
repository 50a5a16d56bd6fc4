/*
 * On first play, scales this object up by a factor from its parallax layer. Layer 0 leaves the
 * scale as it is; deeper layers grow in x and, unless scaleableOnlyX, in y.
 */
using UnityEngine;

public sealed class Parallax : MonoBehaviour
{
    [SerializeField] private bool scaleable = true;
    [ReadOnly][SerializeField] private int layer;
    /// <summary>
    /// Stored and serialized, so an object already scaled is never scaled a second time.
    /// </summary>
    [ReadOnly][SerializeField] private bool scaled;
    [SerializeField] private bool scaleableOnlyX;
    
    private const float CAM_DISTANCE = 820.3414f;
    private const float Z_MULTI = 5f;
    private const float Z_FACTOR = CAM_DISTANCE / Z_STEP;
    private const float Z_STEP = 10f;

    public bool Scaled => scaled;

    private void Start()
    {
        if (Application.isPlaying && !Scaled)
            Scale();
    }
    
    private void Scale()
    {
        if (!scaleable) return;
        
        scaled = true;
        // Z_FACTOR is CAM_DISTANCE / 10 ≈ 82.03. Layer 100 gives 100 / 82.03 + 1 ≈ 2.22.
        float factor = (layer / Z_FACTOR) + 1;
        Vector3 scale = transform.localScale;

        if (scaleableOnlyX)
        {
            scale = new Vector3(scale.x*factor, scale.y, scale.z);
        }
        else
        {
            scale = new Vector3(scale.x*factor, scale.y*factor, scale.z);
        }
        
        
        transform.localScale = scale;
    }
}
