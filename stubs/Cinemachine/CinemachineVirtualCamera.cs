// Stand-in for Cinemachine.CinemachineVirtualCamera (Cinemachine package): follows a target with its lens; its
// pipeline components (framing transposer, noise) are components on its GameObject or a child of it.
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
            }
            position = new Vector2(target.x, target.y);
            return true;
        }
    }
}
