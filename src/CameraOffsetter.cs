/*
 * A trigger zone that supplies a desired camera offset. When a Player-tagged collider enters, it
 * records which side of the transform the player came from, checks that side against
 * allowedSideVert/allowedSideHor, and registers with CameraOffsetterBlender; leaving unregisters
 * it. While registered, the blender calls EvaluateWeight every frame. The weight falls off from 1
 * inside an inner circle or rect to 0 at the outer one, is smoothstepped, and can be masked by the
 * player's height relative to the zone.
 */
using System;
using Combat;
using Sirenix.OdinInspector;
using UltEvents;
using UnityEngine;

public class CameraOffsetter : MonoBehaviour
{
    /// <summary>
    /// Selects circle or rect falloff in EvaluateWeight and in the selected gizmo.
    /// </summary>
    [SerializeField] private OffsetterType type;

    [Header("Direction Mask (Optional)")] [SerializeField]
    private bool applyDirMask = false;

    /// <summary>
    /// Full weight within innerRadius, zero at or beyond outerRadius; distances are compared
    /// squared.
    /// </summary>
    [Header("Radius Settings")] [SerializeField] [Range(0.1f, 300f)]
    private float innerRadius = 50f;

    [SerializeField] [Range(0.1f, 500f)] private float outerRadius = 200f;

    /// <summary>
    /// Position is an offset from the transform and size is the full size; RectFromCenter centres
    /// the rect on that point.
    /// </summary>
    [SerializeField] private Rect innerRect = new(0, 0, 100, 100);
    [SerializeField] private Rect outerRect = new(0, 0, 150, 150);

    [Header("Offset Settings")] [SerializeField]
    private Vector2 desiredOffset = Vector2.zero;

    /// <summary>
    /// Only the sign of y is read; it picks which vertical side of the zone receives weight.
    /// </summary>
    [SerializeField] private Vector2 directionMask = Vector2.up;
    /// <summary>
    /// Exponent applied to the smoothed mask; higher values narrow the transition.
    /// </summary>
    [SerializeField] private float directionSharpness = 2f;

    /// <summary>
    /// Mathf.Sign returns +1 for 0, so a player exactly level with the transform counts as above or
    /// right.
    /// </summary>
    private float _entrySideV; // -1 = below, +1 = above
    private float _entrySideH; // -1 = left, +1 = right

    private enum OffsetterType
    {
        Circle,
        Rect
    }

    public enum AllowedSideVert
    {
        Any,
        UpOnly,
        DownOnly
    }

    public enum AllowedSideHor
    {
        Any,
        LeftOnly,
        RightOnly
    }

    /// <summary>
    /// Cached copy of the latest weight, shown read-only in the inspector.
    /// </summary>
    [SerializeField] [ReadOnly] private float _weight;

    [Header("Trigger Entry Side Conditions")] [SerializeField]
    public AllowedSideVert allowedSideVert = AllowedSideVert.Any;

    [SerializeField] public AllowedSideHor allowedSideHor = AllowedSideHor.Any;

    public Vector2 DesiredOffset => desiredOffset;

    /// <summary>
    /// Any always passes; otherwise the side recorded at the most recent entry must match.
    /// </summary>
    private bool CanActivate()
    {
        bool horOk =
            (allowedSideHor == AllowedSideHor.LeftOnly && _entrySideH < 0f) ||
            (allowedSideHor == AllowedSideHor.RightOnly && _entrySideH > 0f) ||
            (allowedSideHor == AllowedSideHor.Any);

        bool vertOk =
            (allowedSideVert == AllowedSideVert.DownOnly && _entrySideV < 0f) ||
            (allowedSideVert == AllowedSideVert.UpOnly && _entrySideV > 0f) ||
            (allowedSideVert == AllowedSideVert.Any);

        return horOk && vertOk;
    }

    /// <summary>
    /// Example circle with inner 50, outer 200 and the player 125 away:
    /// (15625-2500)/(40000-2500)=0.35, so t=0.65 and smoothstep gives about 0.72.
    /// </summary>
    public float EvaluateWeight(Vector2 playerPos)
    {
        if (type == OffsetterType.Circle)
        {
            float distsqr = (playerPos - (Vector2)transform.position).sqrMagnitude;
            float innerSq = innerRadius * innerRadius;
            float outerSq = outerRadius * outerRadius;

            float t = 1f - Mathf.Clamp01((distsqr - innerSq) / (outerSq - innerSq));
            // Smoothstep
            _weight = t * t * (3f - 2f * t);
        }
        else
        {
            Vector2 center = (Vector2)transform.position;

            Rect inner = RectFromCenter(center + innerRect.position, innerRect.size);
            Rect outer = RectFromCenter(center + outerRect.position, outerRect.size);

            float wx = GetAxisWeight(playerPos.x, inner.xMin, inner.xMax, outer.xMin, outer.xMax);
            float wy = GetAxisWeight(playerPos.y, inner.yMin, inner.yMax, outer.yMin, outer.yMax);

            // Combine both axes into a single float weight:
            float t = Mathf.Min(wx, wy);
            _weight = t * t * (3f - 2f * t);
        }

        if (applyDirMask)
        {
            float yDelta = playerPos.y - transform.position.y;
            float sign = Mathf.Sign(directionMask.y);
            // Maps the signed height difference from -10..+10 world units onto 0..1. Level with
            // the zone gives 0.5, then smoothstep 0.5, then 0.25 with sharpness 2.
            float rawDir = Mathf.Clamp01((yDelta * sign + 10f) / 20f);
            float smoothDir = rawDir * rawDir * (3f - 2f * rawDir);
            smoothDir = Mathf.Pow(smoothDir, directionSharpness);

            _weight *= smoothDir;
        }

        return _weight;
    }

    /// <summary>
    /// Returns 1 inside the inner span, 0 at or beyond the outer span, and a linear ramp between;
    /// InverseLerp from outer to inner gives 0 at the outer edge.
    /// </summary>
    private float GetAxisWeight(float value, float innerMin, float innerMax, float outerMin,
        float outerMax)
    {
        if (value >= innerMin && value <= innerMax)
            return 1f;

        if (value <= outerMin || value >= outerMax)
            return 0f;

        if (value < innerMin)
            return Mathf.InverseLerp(outerMin, innerMin, value);

        return Mathf.InverseLerp(outerMax, innerMax, value);
    }

    /// <summary>
    /// Entry side is recorded before the activation check, so a rejected entry still overwrites it.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D c)
    {
        if (!c.CompareTag("Player"))
            return;

        // Determine which side the player is entering from
        _entrySideV = Mathf.Sign(c.transform.position.y - transform.position.y);
        _entrySideH = Mathf.Sign(c.transform.position.x - transform.position.x);

        if (!CanActivate())
            return;

        StopAllCoroutines();
        CameraOffsetterBlender.Register(this);
    }

    /// <summary>
    /// Unregisters whether or not the entry was accepted; Unregister only removes the offsetter if
    /// it is present.
    /// </summary>
    private void OnTriggerExit2D(Collider2D c)
    {
        if (!c.CompareTag("Player"))
            return;

        if (LifeCycleEvents.Quitting)
            return;

        CameraOffsetterBlender.Unregister(this);
    }

    /// <summary>
    /// Draws an arrow from the transform toward half of desiredOffset, with its head following the
    /// sign of the offset's y, and a wide horizontal bar at the tip.
    /// </summary>
    private void OnDrawGizmos()
    {
        var c = (Vector2)transform.position + desiredOffset.MulY(0.5f);

        Gizmos.color = Color.green.WithA(0.8f);

        Gizmos.DrawLine(transform.position.PlusX(-1),
            (Vector2)transform.position + desiredOffset.PlusX(-1).MulY(0.5f));

        Gizmos.DrawLine(transform.position.PlusX(1),
            (Vector2)transform.position + desiredOffset.PlusX(1).MulY(0.5f));


        Gizmos.DrawLine(c.PlusX(1), c.PlusX(-1));

        Gizmos.DrawLine(c.PlusX(1), c.PlusX(5).PlusY(-5 * Mathf.Sign(desiredOffset.y)));

        Gizmos.DrawLine(c.PlusX(-1), c.PlusX(-5).PlusY(-5 * Mathf.Sign(desiredOffset.y)));

        Gizmos.DrawLine(c.PlusX(-30), c.PlusX(30));
    }

    /// <summary>
    /// Outer shapes are cyan for rect and faint white for circle, inner ones green for rect;
    /// DrawWireSphere shows the radii as spheres.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (type == OffsetterType.Rect)
        {
            Vector2 center = (Vector2)transform.position;
            Rect inner = RectFromCenter(center + innerRect.position, innerRect.size);
            Rect outer = RectFromCenter(center + outerRect.position, outerRect.size);

            Gizmos.color = Color.cyan;
            DrawRect(outer);
            Gizmos.color = Color.green;
            DrawRect(inner);
        }
        else
        {
            Gizmos.color = Color.white.WithA(0.2f);
            Gizmos.DrawWireSphere(transform.position, innerRadius);
            Gizmos.DrawWireSphere(transform.position, outerRadius);
        }
    }

    /// <summary>
    /// Rect expects its minimum corner, so half the size is subtracted from the centre.
    /// </summary>
    private Rect RectFromCenter(Vector2 center, Vector2 size)
    {
        return new Rect(center - size * 0.5f, size);
    }

    private void DrawRect(Rect r)
    {
        Vector3 a = new Vector3(r.xMin, r.yMin, 0);
        Vector3 b = new Vector3(r.xMax, r.yMin, 0);
        Vector3 c = new Vector3(r.xMax, r.yMax, 0);
        Vector3 d = new Vector3(r.xMin, r.yMax, 0);

        Gizmos.DrawLine(a, b);
        Gizmos.DrawLine(b, c);
        Gizmos.DrawLine(c, d);
        Gizmos.DrawLine(d, a);
    }
}
