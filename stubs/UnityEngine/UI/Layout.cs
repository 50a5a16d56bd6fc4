// Stand-in for UnityEngine.UI.LayoutElement, LayoutGroup, HorizontalOrVerticalLayoutGroup,
// VerticalLayoutGroup, HorizontalLayoutGroup and LayoutRebuilder (Unity UI). A layout group places its
// active children one after another from its top-left corner (spacing between them; sizes are left as they
// are) at the end of each frame and whenever a rebuild is forced, so that menus laid out by a group have
// distinct positions for navigation.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private bool m_IgnoreLayout;
        [SerializeField] private float m_MinHeight = -1f;

        public bool ignoreLayout
        {
            get => m_IgnoreLayout;
            set => m_IgnoreLayout = value;
        }

        public float minHeight
        {
            get => m_MinHeight;
            set => m_MinHeight = value;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        private static readonly List<LayoutGroup> s_active = new List<LayoutGroup>();

        protected RectTransform rectTransform => transform as RectTransform;

        protected override void OnEnable()
        {
            base.OnEnable();
            s_active.Add(this);
            SetLayout();
        }

        protected override void OnDisable()
        {
            s_active.Remove(this);
            base.OnDisable();
        }

        protected virtual void LateUpdate()
        {
            SetLayout();
        }

        /// <summary>Places the children; called at the end of the frame and on a forced rebuild.</summary>
        public abstract void SetLayout();

        /// <summary>The children that take part: active, and not marked to ignore the layout.</summary>
        protected List<RectTransform> LayoutChildren()
        {
            var result = new List<RectTransform>();
            for (int i = 0; i < transform.childCount; i++)
            {
                if (!(transform.GetChild(i) is RectTransform child) || !child.gameObject.activeInHierarchy)
                {
                    continue;
                }

                var element = child.GetComponent<LayoutElement>();
                if (element != null && element.enabled && element.ignoreLayout)
                {
                    continue;
                }

                result.Add(child);
            }

            return result;
        }

        /// <summary>Lays out every active group under root (all groups when root is null), inner ones first.</summary>
        internal static void Rebuild(Transform root)
        {
            var groups = s_active.FindAll(g => g != null && (root == null || g.transform.IsChildOf(root)));
            groups.Sort((a, b) => Depth(b.transform).CompareTo(Depth(a.transform)));
            foreach (var group in groups)
            {
                group.SetLayout();
            }
        }

        private static int Depth(Transform t)
        {
            int depth = 0;
            for (; t.parent != null; t = t.parent)
            {
                depth++;
            }

            return depth;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;

        public float spacing
        {
            get => m_Spacing;
            set => m_Spacing = value;
        }

        /// <summary>Places the children along one axis (0: left to right, 1: top to bottom).</summary>
        protected void SetChildrenAlongAxis(int axis)
        {
            var own = rectTransform;
            if (own == null)
            {
                return;
            }

            var area = own.rect;
            float offset = 0f;
            foreach (var child in LayoutChildren())
            {
                var size = child.rect.size;
                var pivot = child.pivot;
                var p = child.localPosition;
                if (axis == 0)
                {
                    p.x = area.xMin + offset + size.x * pivot.x;
                    p.y = area.yMax - size.y * (1f - pivot.y);
                    offset += size.x + m_Spacing;
                }
                else
                {
                    p.x = area.xMin + size.x * pivot.x;
                    p.y = area.yMax - offset - size.y * (1f - pivot.y);
                    offset += size.y + m_Spacing;
                }

                child.localPosition = p;
            }
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void SetLayout()
        {
            SetChildrenAlongAxis(1);
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void SetLayout()
        {
            SetChildrenAlongAxis(0);
        }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Lays out the groups on and under the rect now.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot != null)
            {
                LayoutGroup.Rebuild(layoutRoot);
            }
        }
    }
}
