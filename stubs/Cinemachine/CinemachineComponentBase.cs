// Stand-in for Cinemachine.CinemachineComponentBase (Cinemachine package): a stage of a virtual camera's pipeline.
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineComponentBase : MonoBehaviour
    {
    }
}
