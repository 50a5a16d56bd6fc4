// Stand-in for Cinemachine.ICinemachineCamera (Cinemachine package): a virtual camera as the brain passes it on.
namespace Cinemachine
{
    public interface ICinemachineCamera
    {
    }
}
