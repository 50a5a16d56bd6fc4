// Stand-in for Cinemachine.CinemachineFramingTransposer (Cinemachine package): keeps its framing settings; the
// tracked-object offset is added to the follow target's position, the rest is kept but not simulated.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineFramingTransposer : CinemachineComponentBase
    {
        public Vector3 m_TrackedObjectOffset;
        public float m_LookaheadTime;
        public float m_XDamping = 1f;
        public float m_YDamping = 1f;
        public float m_ScreenY = 0.5f;
    }
}
