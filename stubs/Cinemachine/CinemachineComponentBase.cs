// Stand-in for Cinemachine.CinemachineComponentBase (Cinemachine package): a stage of a virtual camera's pipeline.
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineComponentBase : MonoBehaviour
    {
        /// <summary>The virtual camera this component belongs to.</summary>
        public CinemachineVirtualCameraBase VirtualCamera => GetComponentInParent<CinemachineVirtualCameraBase>(true);
    }
}
