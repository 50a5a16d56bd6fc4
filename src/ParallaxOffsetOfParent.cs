/*
 * Shifts this object's local position against the camera's movement each frame to give a parallax
 * effect, while keeping local z fixed. Per-frame camera deltas are summed into totalOffset.
 * Enabling re-reads the camera position so the first delta is not a jump, and disabling zeroes
 * both the offset and the position.
 */
using UnityEngine;


[ExecuteAlways]
public class ParallaxOffsetOfParent : MonoBehaviour
{
    [SerializeField] Vector2 parallaxMultiplier = new Vector2(0.5f, 0.5f);
    [SerializeField] float z;
    Vector3 lastCamPos;
    Vector3 totalOffset;
    Camera mainCam;

    void Start()
    {
        // The editor value of z is overwritten by the starting local z.
        z = transform.localPosition.z;
        mainCam = Camera.main;
        if(mainCam != null)
            lastCamPos = mainCam.transform.position;
    }

    void LateUpdate()
    {
        if (!mainCam)
        {
            mainCam = Camera.main;
            if (!mainCam)
                return;
        }
        
        var delta = mainCam.transform.position - lastCamPos;
        lastCamPos = mainCam.transform.position;
        // With a multiplier of 0.5, a camera move of 2 right gives an offset of 1 left. A
        // multiplier of 1 gives no shift, and 0 gives the full opposite move.
        var offsetForThisFrame = new Vector3(-delta.x * (1 - parallaxMultiplier.x), -delta.y * (1 - parallaxMultiplier.y), 0);

        totalOffset += offsetForThisFrame;

        transform.localPosition = totalOffset.WithZ(z);
    }

    void OnEnable()
    {
        if (mainCam != null)
            lastCamPos = mainCam.transform.position;
    }

    void OnDisable()
    {
        totalOffset = Vector3.zero;
        transform.localPosition = Vector3.zero;
    }
}
