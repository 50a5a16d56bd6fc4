/*
 * Moves this object toward a target position plus offset, scaled by multi, in one of two modes
 * chosen by instant. Without instant, LateUpdate eases toward the target with Lerp. With instant,
 * Update jumps straight there, optionally keeping the target's z and rounding x and y to whole
 * units. Both modes do nothing without a target, and in edit mode only run when executeInEditMode
 * is set.
 */
using UnityEngine;
using UnityEngine.Serialization;

[ExecuteInEditMode]
public class SmoothFollow : MonoBehaviour
{
    [SerializeField] float z;

    [SerializeField] float speed = 0.1f;

    [SerializeField] float multi = 1;

    [SerializeField] Transform target;

    [SerializeField] Vector2 offset;

    [SerializeField] bool executeInEditMode;

    [FormerlySerializedAs("snap"), SerializeField] bool instant;
    [SerializeField] bool useTargetZ;

    [SerializeField] bool roundToPixels = true;

    void Awake()
    {
        // Calls Update once so an instant follower starts on its target before the first frame.
        if (instant)
            Update();
    }

    public float Speed
    {
        get => speed;
        set => speed = value;
    }

    public Transform Target
    {
        get => target;
        set => target = value;
    }

    public Vector2 Offset
    {
        get => offset;
        set => offset = value;
    }

    void LateUpdate()
    {
        if (instant)
            return;
        if (!Application.isPlaying && !executeInEditMode)
            return;
        if (!Target)
            return;

        Vector2 targetPos = Target.position + new Vector3(Offset.x, Offset.y);
        // Scaling comes after adding the offset, so the offset is scaled too.
        targetPos *= multi;
        // The Lerp factor is Speed times frame time, for example 0.1 × 0.016 = 0.0016 of the gap
        // per frame. Lerp clamps the factor at 1, where it lands exactly on the target.
        Vector2 followPosition = Vector2.Lerp(transform.position, targetPos, Speed * Time.deltaTime);

        transform.position = followPosition.WithZ(z);
    }

    void Update()
    {
        if (!instant)
            return;
        if (!Application.isPlaying && !executeInEditMode)
            return;
        if (!Target)
            return;

        var targetPos = Target.position + new Vector3(Offset.x, Offset.y, 0);
        if (!useTargetZ)
            targetPos = targetPos.WithZ(z);

        // Unless useTargetZ is set, z was replaced by the z field first, so the stored z is also
        // multiplied by multi.
        targetPos *= multi;

        if (roundToPixels)
            targetPos = new Vector3(Mathf.RoundToInt(targetPos.x), Mathf.RoundToInt(targetPos.y), targetPos.z);

        transform.position = targetPos;
    }
}
