// Stand-in for Cinemachine.CinemachineBlendDefinition (Cinemachine package): the style and length of a blend
// between cameras; the brain here cuts, so the values are only kept.
using System;

namespace Cinemachine
{
    [Serializable]
    public struct CinemachineBlendDefinition
    {
        public enum Style
        {
            Cut,
            EaseInOut,
        }

        public Style m_Style;
        public float m_Time;

        public CinemachineBlendDefinition(Style style, float time)
        {
            m_Style = style;
            m_Time = time;
        }
    }
}
