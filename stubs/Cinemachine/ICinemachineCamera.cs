// Stand-in for Cinemachine.ICinemachineCamera (Cinemachine package): what the brain knows of a virtual camera.
using UnityEngine;

namespace Cinemachine
{
    public interface ICinemachineCamera
    {
        string Name { get; }

        int Priority { get; set; }

        Transform Follow { get; set; }

        Transform LookAt { get; set; }
    }
}
