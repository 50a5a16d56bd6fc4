// Stand-in for Cinemachine.CinemachineBrain (Cinemachine package): on the Unity camera's GameObject. Each
// LateUpdate it takes the live virtual camera (highest priority, ties to the most recently enabled), raises
// m_CameraActivatedEvent when that changes, moves its transform to the live camera's view (x, y; its own z
// kept) and copies the lens's orthographic size to its Camera. Blends are cuts.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Cinemachine
{
    public class CinemachineBrain : MonoBehaviour
    {
        /// <summary>Raised with (incoming, outgoing) when the live virtual camera changes.</summary>
        [Serializable]
        public class VcamActivatedEvent
        {
            [NonSerialized] private UnityAction<ICinemachineCamera, ICinemachineCamera> _listeners;

            public void AddListener(UnityAction<ICinemachineCamera, ICinemachineCamera> call) => _listeners += call;

            public void RemoveListener(UnityAction<ICinemachineCamera, ICinemachineCamera> call) => _listeners -= call;

            public void Invoke(ICinemachineCamera incoming, ICinemachineCamera outgoing) => _listeners?.Invoke(incoming, outgoing);
        }

        public CinemachineBlendDefinition m_DefaultBlend =
            new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.EaseInOut, 2f);

        public VcamActivatedEvent m_CameraActivatedEvent = new VcamActivatedEvent();

        private CinemachineVirtualCameraBase _active;

        public Camera OutputCamera => GetComponent<Camera>();

        /// <summary>True for the live camera and for the children of a live mixing camera.</summary>
        public bool IsLive(ICinemachineCamera vcam)
        {
            if (vcam == null || !_active)
            {
                return false;
            }
            if (ReferenceEquals(vcam, _active))
            {
                return true;
            }
            if (_active is CinemachineMixingCamera mixer)
            {
                foreach (CinemachineVirtualCameraBase child in mixer.ChildCameras)
                {
                    if (ReferenceEquals(child, vcam))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void LateUpdate()
        {
            CinemachineVirtualCameraBase live = CinemachineVirtualCameraBase.FindLive();
            if (!ReferenceEquals(live, _active))
            {
                CinemachineVirtualCameraBase outgoing = _active ? _active : null;
                _active = live;
                if (live)
                {
                    m_CameraActivatedEvent.Invoke(live, outgoing);
                }
            }

            if (!_active || !_active.TryGetView(out Vector2 position, out float orthographicSize))
            {
                return;
            }
            transform.position = new Vector3(position.x, position.y, transform.position.z);
            Camera cam = OutputCamera;
            if (cam && orthographicSize > 0f)
            {
                cam.orthographicSize = orthographicSize;
            }
            _active.PreviousStateIsValid = true;
        }
    }
}
