// Stand-in for UnityEngine.Transform, UnityEngine.RectTransform and UnityEngine.Space (Unity engine): the parent/child
// tree with local position, rotation and scale, and their world values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1,
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        public bool hasChanged { get; set; }

        public Vector3 localPosition
        {
            get => _localPosition;
            set
            {
                _localPosition = value;
                hasChanged = true;
            }
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set
            {
                _localRotation = value.normalized;
                hasChanged = true;
            }
        }

        public Vector3 localScale
        {
            get => _localScale;
            set
            {
                _localScale = value;
                hasChanged = true;
            }
        }

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => _localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        /// <summary>World scale as the product of the local scales (exact while rotations are about z only).</summary>
        public Vector3 lossyScale
        {
            get => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);
        }

        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.FromToRotation(Vector3.right, value);
        }

        public Vector3 up
        {
            get => rotation * Vector3.up;
            set => rotation = Quaternion.FromToRotation(Vector3.up, value);
        }

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t._parent != null) t = t._parent;
                return t;
            }
        }

        public int childCount => _children.Count;

        public Transform GetChild(int index) => _children[index];

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == _parent) return;
            for (Transform p = parent; p != null; p = p._parent)
            {
                if (p == this) return;
            }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
                localScale = new Vector3(Div(worldScale.x, parentScale.x), Div(worldScale.y, parentScale.y), Div(worldScale.z, parentScale.z));
            }
            hasChanged = true;
            if (_gameObject != null && !_gameObject._destroyed) _gameObject.RefreshTree();
        }

        private static float Div(float a, float b) => b == 0f ? a : a / b;

        public void DetachChildren()
        {
            foreach (Transform child in _children.ToArray()) child.SetParent(null, true);
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t._parent)
            {
                if (t == parent) return true;
            }
            return false;
        }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current._children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        /// <summary>
        /// A root transform always reports 0 here, whereas Unity gives its index among the scene's
        /// root objects.
        /// </summary>
        public int GetSiblingIndex() => _parent == null ? 0 : _parent._children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            // Root transforms are left as they are here, whereas Unity reorders them among the
            // scene's root objects.
            if (_parent == null) return;
            _parent._children.Remove(this);
            _parent._children.Insert(Math.Clamp(index, 0, _parent._children.Count), this);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
            return _parent == null ? inParent : _parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = _parent == null ? p : _parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(_localRotation) * (inParent - _localPosition);
            return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = _localRotation * q;
            else rotation = q * rotation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);

        /// <summary>
        /// Enumeration runs over a copy of the child list, so reparenting children inside a foreach
        /// still visits every one; Unity's enumerator reads the live list by index and can skip
        /// children that are moved away.
        /// </summary>
        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

        internal void CopyLocalFrom(Transform other)
        {
            _localPosition = other._localPosition;
            _localRotation = other._localRotation;
            _localScale = other._localScale;
        }
    }

    public sealed class RectTransform : Transform
    {
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);

        public Vector2 pivot
        {
            get => _pivot;
            set => _pivot = value;
        }

        public Vector2 sizeDelta
        {
            get => _sizeDelta;
            set => _sizeDelta = value;
        }

        /// <summary>The pivot's position relative to the anchor reference point (the anchors' pivot-weighted point in the parent rect).</summary>
        public Vector2 anchoredPosition
        {
            get => (Vector2)localPosition - AnchorReference();
            set
            {
                Vector2 p = value + AnchorReference();
                localPosition = new Vector3(p.x, p.y, localPosition.z);
            }
        }

        /// <summary>The rectangle in local space, relative to the pivot.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = ParentSize();
                var s = new Vector2(_sizeDelta.x + (_anchorMax.x - _anchorMin.x) * size.x, _sizeDelta.y + (_anchorMax.y - _anchorMin.y) * size.y);
                return new Rect(-_pivot.x * s.x, -_pivot.y * s.y, s.x, s.y);
            }
        }

        /// <summary>Fills corners (bottom-left, top-left, top-right, bottom-right) in world space.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            // A null array or one with fewer than four elements throws here, whereas Unity logs an
            // error and returns without filling anything.
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        private Vector2 ParentSize() => _parent is RectTransform p ? p.rect.size : Vector2.zero;

        private Vector2 AnchorReference()
        {
            if (!(_parent is RectTransform p)) return Vector2.zero;
            Rect pr = p.rect;
            Vector2 anchor = new Vector2(
                Mathf.LerpUnclamped(_anchorMin.x, _anchorMax.x, _pivot.x),
                Mathf.LerpUnclamped(_anchorMin.y, _anchorMax.y, _pivot.y));
            return new Vector2(pr.x + anchor.x * pr.width, pr.y + anchor.y * pr.height);
        }

        internal void CopyRectFrom(RectTransform other)
        {
            _anchorMin = other._anchorMin;
            _anchorMax = other._anchorMax;
            _sizeDelta = other._sizeDelta;
            _pivot = other._pivot;
        }
    }
}
