// Stand-in for UnityEngine.UI.Selectable (Unity UI): a UI element that can be selected and navigated to.
// Explicit navigation names the neighbour; otherwise the neighbour is the nearest active interactable
// selectable whose centre lies beyond this one's edge in that direction (rects in world space, else
// transform positions). Interactable also needs every CanvasGroup above to be interactable.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IMoveHandler, ISelectHandler, IDeselectHandler
    {
        private static readonly List<Selectable> s_selectables = new List<Selectable>();

        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        /// <summary>The graphic that shows the selectable's state; image is that graphic when it is an Image.</summary>
        public Graphic targetGraphic
        {
            get => m_TargetGraphic;
            set => m_TargetGraphic = value;
        }

        public Image image
        {
            get => m_TargetGraphic as Image;
            set => m_TargetGraphic = value;
        }

        public Navigation navigation
        {
            get => m_Navigation;
            set => m_Navigation = value;
        }

        public bool interactable
        {
            get => m_Interactable;
            // This setter only stores the flag. Unity's setter also clears the event system's
            // selection when this selectable is selected and turned off, and it refreshes the
            // selectable's visual state.
            set => m_Interactable = value;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_selectables.Contains(this))
            {
                s_selectables.Add(this);
            }
        }

        protected override void OnDisable()
        {
            s_selectables.Remove(this);
            base.OnDisable();
        }

        /// <summary>Interactable, and no CanvasGroup above it turns interaction off.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }

            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled)
                {
                    if (!group.interactable)
                    {
                        return false;
                    }

                    if (group.ignoreParentGroups)
                    {
                        break;
                    }
                }
            }

            return true;
        }

        /// <summary>Makes this the event system's selection.</summary>
        public virtual void Select()
        {
            var eventSystem = EventSystem.current;
            if (eventSystem == null || eventSystem.alreadySelecting)
            {
                return;
            }

            eventSystem.SetSelectedGameObject(gameObject);
        }

        /// <summary>
        /// These handlers are empty here. In Unity, OnSelect and OnDeselect move the selectable
        /// into and out of its selected state and apply its transition, such as a colour tint.
        /// </summary>
        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }

        public virtual void OnMove(AxisEventData eventData)
        {
            switch (eventData.moveDir)
            {
                case MoveDirection.Right:
                    Navigate(eventData, FindSelectableOnRight());
                    break;
                case MoveDirection.Up:
                    Navigate(eventData, FindSelectableOnUp());
                    break;
                case MoveDirection.Left:
                    Navigate(eventData, FindSelectableOnLeft());
                    break;
                case MoveDirection.Down:
                    Navigate(eventData, FindSelectableOnDown());
                    break;
            }
        }

        private void Navigate(AxisEventData eventData, Selectable target)
        {
            if (target != null && target.IsActive())
            {
                eventData.selectedObject = target.gameObject;
            }
        }

        public virtual Selectable FindSelectableOnLeft()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return m_Navigation.selectOnLeft;
            }

            // These four methods search along fixed world axes. Unity first turns the direction by
            // the selectable's rotation, so the results differ only for rotated selectables.
            return (m_Navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(new Vector3(-1f, 0f, 0f)) : null;
        }

        public virtual Selectable FindSelectableOnRight()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return m_Navigation.selectOnRight;
            }

            return (m_Navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(new Vector3(1f, 0f, 0f)) : null;
        }

        public virtual Selectable FindSelectableOnUp()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return m_Navigation.selectOnUp;
            }

            return (m_Navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(new Vector3(0f, 1f, 0f)) : null;
        }

        public virtual Selectable FindSelectableOnDown()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return m_Navigation.selectOnDown;
            }

            return (m_Navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(new Vector3(0f, -1f, 0f)) : null;
        }

        /// <summary>
        /// The nearest other active, interactable, navigable selectable whose centre lies ahead of this one's
        /// edge in the world direction dir; one straight ahead wins over one as near but off to the side.
        /// </summary>
        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            Vector3 from = WorldEdgePoint(this, dir);
            Selectable best = null;
            float bestScore = 0f;
            foreach (var other in s_selectables)
            {
                if (other == this || other == null || !other.IsActive() || !other.IsInteractable()
                    || other.navigation.mode == Navigation.Mode.None)
                {
                    continue;
                }

                Vector3 toOther = WorldCenter(other) - from;
                float along = Vector3.Dot(dir, toOther);
                if (along <= 0f)
                {
                    continue;
                }

                // along / distance² is largest for the near ones straight ahead.
                float score = along / toOther.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = other;
                }
            }

            return best;
        }

        private static Vector3 WorldCenter(Selectable selectable)
        {
            if (selectable.transform is RectTransform rt)
            {
                return rt.TransformPoint(rt.rect.center);
            }

            return selectable.transform.position;
        }

        /// <summary>The point where the line from the centre in direction dir leaves the rect's world bounds.</summary>
        private static Vector3 WorldEdgePoint(Selectable selectable, Vector3 dir)
        {
            // The edge point is taken from the world bounds of the rect's corners. Unity finds it
            // in the rect's local space, which gives the same point unless the rect is rotated.
            Vector3 center = WorldCenter(selectable);
            if (!(selectable.transform is RectTransform rt))
            {
                return center;
            }

            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            Vector3 min = Vector3.Min(Vector3.Min(corners[0], corners[1]), Vector3.Min(corners[2], corners[3]));
            Vector3 max = Vector3.Max(Vector3.Max(corners[0], corners[1]), Vector3.Max(corners[2], corners[3]));
            Vector3 half = (max - min) * 0.5f;
            float tx = Mathf.Abs(dir.x) > 0.0001f ? half.x / Mathf.Abs(dir.x) : float.PositiveInfinity;
            float ty = Mathf.Abs(dir.y) > 0.0001f ? half.y / Mathf.Abs(dir.y) : float.PositiveInfinity;
            float along = Mathf.Min(tx, ty);
            return float.IsPositiveInfinity(along) ? center : center + dir * along;
        }
    }
}
