/*
 * Turns the mirror camera on only while WaterMaterialUpdater counts at least one visible mirror
 * material. The enabled flag is written only when its state has to change.
 */
using UnityEngine;

public class MirrorCameraControlActiveStatus : MonoBehaviour
{
    private Camera _cam;

    private void Start()
    {
        _cam = GetComponent<Camera>();
    }

    public void Update()
    {
        if (WaterMaterialUpdater.MirrorMaterialsVisible <= 0)
        {
            if (_cam.enabled) 
                _cam.enabled = false;
        }
        else
        {
            if (!_cam.enabled) 
                _cam.enabled = true;
        }
    }
}
