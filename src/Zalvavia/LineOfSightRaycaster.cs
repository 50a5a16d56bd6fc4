using UnityEngine;

namespace Zalvavia {
    /// <summary>
    /// Tells whether an agent sees a target: the target point lies within the radius, and at least
    /// one of the rays from the agent to points spread over the target reaches the target before
    /// any obstacle.
    /// </summary>
    /// <remarks>
    /// The rays aim at the target point and at points spread across the bounds of the target's
    /// colliders, so a target partly behind cover is still seen. Along each ray, on the detectable
    /// and obstacle layers, a collider of the target object (or its children) means seen; the
    /// agent's own colliders and triggers are passed; any other collider blocks the ray.
    /// </remarks>
    public class LineOfSightRaycaster {
        private readonly Transform _agent;
        private readonly Transform _targetPoint;
        private readonly GameObject _targetObject;
        private readonly float _maxRadius;
        private readonly int _mask;
        private readonly int _rayCount;

        public LineOfSightRaycaster(Transform agent, Transform targetPoint, GameObject targetObject, float maxRadius,
                                    LayerMask detectable, LayerMask obstacles, int rayCount) {
            _agent = agent;
            _targetPoint = targetPoint;
            _targetObject = targetObject;
            _maxRadius = maxRadius;
            _mask = detectable | obstacles;
            _rayCount = Mathf.Max(1, rayCount);
        }

        public bool Check() {
            if (!_agent || !_targetPoint || !_targetObject || !_targetObject.activeInHierarchy) return false;

            Vector2 origin = _agent.position;
            Vector2 target = _targetPoint.position;
            if ((target - origin).sqrMagnitude > _maxRadius * _maxRadius) return false;

            if (Sees(origin, target)) return true;

            // The other rays are spread along the diagonal of the target's bounds, corner to corner.
            if (!TryGetTargetBounds(out Bounds bounds)) return false;
            for (int i = 1; i < _rayCount; i++) {
                float t = _rayCount == 2 ? .5f : (i - 1f) / (_rayCount - 2f);
                if (Sees(origin, Vector2.Lerp(bounds.min, bounds.max, t))) return true;
            }

            return false;
        }

        private bool Sees(Vector2 origin, Vector2 point) {
            Vector2 line = point - origin;
            // A little past the point, so the ray still reaches the target's edge it aims at.
            float distance = line.magnitude + 1f;
            foreach (var hit in Physics2D.RaycastAll(origin, line, distance, _mask)) {
                Transform hitTransform = hit.collider.transform;
                if (hitTransform.IsChildOf(_targetObject.transform)) return true;
                if (hit.collider.isTrigger || hitTransform.IsChildOf(_agent)) continue;
                return false;
            }

            return false;
        }

        private bool TryGetTargetBounds(out Bounds bounds) {
            bounds = default;
            bool found = false;
            foreach (var col in _targetObject.GetComponentsInChildren<Collider2D>()) {
                if (!col.enabled) continue;
                if (found) bounds.Encapsulate(col.bounds);
                else bounds = col.bounds;
                found = true;
            }

            return found;
        }
    }
}
