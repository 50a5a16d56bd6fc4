// Stand-in for Cinemachine.CinemachineVirtualCamera (Cinemachine package): follows a target with its lens; its
// pipeline components (framing transposer, noise) are components on its GameObject or a child of it. The view
// is the target plus the framing's tracked-object offset, placed at the framing's screen height (0.5: the
// middle, more: the target lower on screen, so the view higher), plus the noise's shake.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public Transform m_Follow;
        public LensSettings m_Lens = LensSettings.Default;

        public override Transform Follow
        {
            get => m_Follow;
            set => m_Follow = value;
        }

        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            T component = GetComponent<T>();
            return component ? component : GetComponentInChildren<T>(true);
        }

        internal override bool TryGetView(out Vector2 position, out float orthographicSize)
        {
            orthographicSize = m_Lens.OrthographicSize;
            position = Vector2.zero;
            if (!m_Follow)
            {
                return false;
            }
            Vector3 target = m_Follow.position;
            CinemachineFramingTransposer framing = GetCinemachineComponent<CinemachineFramingTransposer>();
            if (framing)
            {
                target += framing.m_TrackedObjectOffset;
                target.y += (framing.m_ScreenY - 0.5f) * 2f * m_Lens.OrthographicSize;
            }
            position = new Vector2(target.x, target.y);
            CinemachineBasicMultiChannelPerlin noise = GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
            if (noise)
            {
                position += noise.Offset(Time.time);
            }
            return true;
        }
    }
}
