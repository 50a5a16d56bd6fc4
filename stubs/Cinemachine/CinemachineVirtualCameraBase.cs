// Stand-in for Cinemachine.CinemachineVirtualCameraBase (Cinemachine package): a virtual camera with a priority.
// Enabled top-level cameras are listed in the order they were enabled; the brain takes the live one from here.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour, ICinemachineCamera
    {
        /// <summary>Enabled virtual cameras, the most recently enabled last.</summary>
        private static readonly List<CinemachineVirtualCameraBase> Enabled = new List<CinemachineVirtualCameraBase>();

        public int m_Priority = 10;

        public int Priority
        {
            get => m_Priority;
            set => m_Priority = value;
        }

        public abstract Transform Follow { get; set; }

        /// <summary>False makes the next update a cut; no damping is simulated, so it is only kept.</summary>
        public virtual bool PreviousStateIsValid { get; set; }

        /// <summary>The camera this one is a child of (a mixing camera), or null for a top-level camera.</summary>
        public CinemachineVirtualCameraBase ParentCamera
        {
            get
            {
                Transform parent = transform.parent;
                return parent ? parent.GetComponent<CinemachineVirtualCameraBase>() : null;
            }
        }

        protected virtual void OnEnable()
        {
            Enabled.Remove(this);
            Enabled.Add(this);
        }

        protected virtual void OnDisable()
        {
            Enabled.Remove(this);
            PreviousStateIsValid = false;
        }

        /// <summary>
        /// The top-level enabled camera with the highest priority; among equal priorities the most recently
        /// enabled one. Null when none is enabled.
        /// </summary>
        internal static CinemachineVirtualCameraBase FindLive()
        {
            CinemachineVirtualCameraBase live = null;
            for (int i = Enabled.Count - 1; i >= 0; i--)
            {
                CinemachineVirtualCameraBase cam = Enabled[i];
                if (!cam || !cam.isActiveAndEnabled)
                {
                    Enabled.RemoveAt(i);
                    continue;
                }
                if (cam.ParentCamera)
                {
                    continue;
                }
                if (!live || cam.Priority > live.Priority)
                {
                    live = cam;
                }
            }
            return live;
        }

        /// <summary>Where this camera puts the brain's camera (x, y) and the lens size it wants; false when it has no target.</summary>
        internal abstract bool TryGetView(out Vector2 position, out float orthographicSize);
    }
}
