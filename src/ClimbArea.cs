/*
 * Makes this transform the player's climbable target on entry, but only if an upward raycast
 * beside it hits nothing within 32 units. On exit it clears the target only when it is still this
 * one.
 */
using UltEvents;
using UnityEngine;

public class ClimbArea : MonoBehaviour
{
    private static int ValidityHorOffset => 6;
    private static int AssumedFjorHeight => 32;

    /// <summary>
    /// The offset is scaled by localScale.x, so a mirrored object (scale -1) casts from 6 units to
    /// the left instead; the origin is 1 unit up.
    /// </summary>
    private Vector3 ValidityRayOrigin =>
        transform.position.PlusX(ValidityHorOffset * transform.localScale.x).PlusY(1);

    public bool IsValidSpaceAbove =>
        !Physics2DUtility.RaycastForDefaultAndFG(ValidityRayOrigin, Vector2.up,
            AssumedFjorHeight);

    public void OnPlayerEntered(GameObject player)
    {
        if (!IsValidSpaceAbove)
            return;

        LevelManager.Player.Climbable = transform;
    }

    public void OnPlayerExited(GameObject player)
    {
        if (LifeCycleEvents.Quitting)
            return;

        if (LevelManager.Player.Climbable == transform)
            LevelManager.Player.Climbable = null;
    }
}
