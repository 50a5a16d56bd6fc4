// Stand-in for Cinemachine.CinemachineBasicMultiChannelPerlin (Cinemachine package): the noise stage of a virtual
// camera. Its gains shake the view: an offset of up to the amplitude gain (world units) on each axis, its phase
// advancing by the frequency gain (radians) a second; smooth and repeatable (no random source, so runs stay
// deterministic).
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain = 1f;
        public float m_FrequencyGain = 1f;

        internal Vector2 Offset(float time)
        {
            float phase = time * m_FrequencyGain;
            return new Vector2(Mathf.Sin(phase), Mathf.Sin(phase * 1.3f + 1f)) * m_AmplitudeGain;
        }
    }
}
