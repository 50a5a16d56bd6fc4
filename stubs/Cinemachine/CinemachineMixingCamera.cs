// Stand-in for Cinemachine.CinemachineMixingCamera (Cinemachine package): mixes its child virtual cameras by
// weight (m_Weight0..m_Weight7, in child order): its view is the weighted mean of the children's views.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineMixingCamera : CinemachineVirtualCameraBase
    {
        public Transform m_Follow;
        public float m_Weight0 = 0.5f;
        public float m_Weight1 = 0.5f;
        public float m_Weight2 = 0.5f;
        public float m_Weight3 = 0.5f;
        public float m_Weight4 = 0.5f;
        public float m_Weight5 = 0.5f;
        public float m_Weight6 = 0.5f;
        public float m_Weight7 = 0.5f;

        public override Transform Follow
        {
            get => m_Follow;
            set => m_Follow = value;
        }

        /// <summary>The virtual cameras that are direct children of this one, in child order.</summary>
        public CinemachineVirtualCameraBase[] ChildCameras
        {
            get
            {
                var children = new List<CinemachineVirtualCameraBase>();
                foreach (Transform child in transform)
                {
                    CinemachineVirtualCameraBase cam = child.GetComponent<CinemachineVirtualCameraBase>();
                    if (cam)
                    {
                        children.Add(cam);
                    }
                }
                return children.ToArray();
            }
        }

        private float WeightAt(int index) => index switch
        {
            0 => m_Weight0,
            1 => m_Weight1,
            2 => m_Weight2,
            3 => m_Weight3,
            4 => m_Weight4,
            5 => m_Weight5,
            6 => m_Weight6,
            7 => m_Weight7,
            _ => 0f,
        };

        /// <summary>
        /// Only a 2D position and an orthographic size are blended here, as a weight-normalised
        /// mean over active children that have a positive weight and a view. Cinemachine's mixing
        /// camera blends each child's whole camera state. For example, weights 0.5 and 0.5 on
        /// children at x 0 and x 4 give x 2.
        /// </summary>
        internal override bool TryGetView(out Vector2 position, out float orthographicSize)
        {
            position = Vector2.zero;
            orthographicSize = 0f;
            float total = 0f;
            CinemachineVirtualCameraBase[] children = ChildCameras;
            for (int i = 0; i < children.Length; i++)
            {
                float weight = WeightAt(i);
                if (weight <= 0f || !children[i].isActiveAndEnabled
                    || !children[i].TryGetView(out Vector2 childPosition, out float childSize))
                {
                    continue;
                }
                position += childPosition * weight;
                orthographicSize += childSize * weight;
                total += weight;
            }
            if (total <= 0f)
            {
                return false;
            }
            position /= total;
            orthographicSize /= total;
            return true;
        }
    }
}
