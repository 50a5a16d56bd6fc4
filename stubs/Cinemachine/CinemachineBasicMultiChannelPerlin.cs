// Stand-in for Cinemachine.CinemachineBasicMultiChannelPerlin (Cinemachine package): the noise stage of a virtual
// camera; keeps its gains (no noise is added, so runs stay deterministic).
namespace Cinemachine
{
    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain = 1f;
        public float m_FrequencyGain = 1f;
    }
}
