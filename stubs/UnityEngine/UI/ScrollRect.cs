// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): a viewport over a content rect. The normalized
// positions are read from and written to the content's place within the viewport (0 = bottom/left,
// 1 = top/right); there is no scrolling motion, so StopMovement has nothing to stop.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;

        public float horizontalNormalizedPosition
        {
            get => GetNormalizedPosition(0);
            set => SetNormalizedPosition(value, 0);
        }

        public float verticalNormalizedPosition
        {
            get => GetNormalizedPosition(1);
            set => SetNormalizedPosition(value, 1);
        }

        public virtual void StopMovement()
        {
        }

        private RectTransform viewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

        private float GetNormalizedPosition(int axis)
        {
            if (!GetBounds(out var viewMin, out var viewMax, out var contentMin, out var contentMax))
            {
                return 0f;
            }

            float hidden = (contentMax[axis] - contentMin[axis]) - (viewMax[axis] - viewMin[axis]);
            if (hidden <= 0f)
            {
                return viewMin[axis] > contentMin[axis] ? 1f : 0f;
            }

            return (viewMin[axis] - contentMin[axis]) / hidden;
        }

        /// <summary>
        /// Unlike Unity, which rebuilds the canvas layout first and zeroes the scroll velocity on
        /// this axis, this stub moves the content by its current bounds alone.
        /// </summary>
        private void SetNormalizedPosition(float value, int axis)
        {
            var view = viewRect;
            if (!GetBounds(out var viewMin, out var viewMax, out var contentMin, out var contentMax))
            {
                return;
            }

            float hidden = (contentMax[axis] - contentMin[axis]) - (viewMax[axis] - viewMin[axis]);
            float wantedMin = viewMin[axis] - value * hidden;
            float offset = wantedMin - contentMin[axis];
            // Moves under a thousandth of a unit are skipped here, while Unity skips moves of up
            // to a hundredth.
            if (Mathf.Abs(offset) < 0.001f)
            {
                return;
            }

            var local = Vector3.zero;
            local[axis] = offset;
            m_Content.position += view.TransformPoint(local) - view.TransformPoint(Vector3.zero);
        }

        /// <summary>The view and content rects in the view's local space.</summary>
        private bool GetBounds(out Vector3 viewMin, out Vector3 viewMax, out Vector3 contentMin, out Vector3 contentMax)
        {
            viewMin = viewMax = contentMin = contentMax = Vector3.zero;
            var view = viewRect;
            if (m_Content == null || view == null)
            {
                return false;
            }

            var viewLocal = view.rect;
            viewMin = viewLocal.min;
            viewMax = viewLocal.max;

            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            contentMin = new Vector3(float.MaxValue, float.MaxValue, 0f);
            contentMax = new Vector3(float.MinValue, float.MinValue, 0f);
            foreach (var corner in corners)
            {
                var p = view.InverseTransformPoint(corner);
                contentMin = Vector3.Min(contentMin, p);
                contentMax = Vector3.Max(contentMax, p);
            }

            contentMin.z = contentMax.z = 0f;
            return true;
        }
    }
}
