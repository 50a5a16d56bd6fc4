using Cinemachine;
using UnityEngine;

/// <summary>
/// 
/// This class is used in Prefabs and needs to be ExecuteAlways
/// Because Cinemachine throws an error when the virtual camera target is set at runtime
/// 
/// </summary>
[ExecuteAlways]
public class CinemachineTargetInjector : MonoBehaviour
{
    private void Awake()
    {
        // The follow target is taken from CameraFollowProxy and assigned only in play mode.
        if (Application.isPlaying)
            GetComponent<CinemachineVirtualCamera>().Follow = CameraFollowProxy.Transform; 
    }
    private void OnValidate()
    {
        if (Application.isPlaying)
            return;

        Awake();
    }
}
