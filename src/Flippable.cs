using UnityEngine;

/// <summary>
/// Turns a character left or right by the sign of its local X scale. While flip-locked, calls to Face change nothing.
/// </summary>
public class Flippable : MonoBehaviour
{
    private bool _locked;
    private float _unlockTime;

    /// <summary>
    /// 1 when facing right, -1 when facing left.
    /// </summary>
    public int FacingDirection => transform.localScale.x < 0 ? -1 : 1;

    public bool FacingRight => FacingDirection > 0;

    public Vector2 FacingVector => new Vector2(FacingDirection, 0);

    /// <summary>
    /// Faces right for a positive direction and left for a negative one; zero keeps the current facing.
    /// </summary>
    public void Face(float direction, bool invert = false)
    {
        if (direction == 0 || _locked || Time.time < _unlockTime)
        {
            return;
        }
        int sign = (direction > 0) != invert ? 1 : -1;
        transform.Face(sign);
    }

    /// <summary>
    /// Faces towards a point in the world.
    /// </summary>
    public void Face(Vector2 position, bool invert = false)
    {
        Face(position.x - transform.position.x, invert);
    }

    public void Face(Component target, bool invert = false)
    {
        if (target)
        {
            Face((Vector2)target.transform.position, invert);
        }
    }

    public void Face(GameObject target, bool invert = false)
    {
        if (target)
        {
            Face((Vector2)target.transform.position, invert);
        }
    }

    public bool IsFacingTransform(Transform target)
    {
        return (target.position.x - transform.position.x) * FacingDirection >= 0;
    }

    public void FlipLock()
    {
        _locked = true;
    }

    /// <summary>
    /// Lifts the lock; Face takes effect again once the delay has passed.
    /// </summary>
    public void FlipUnlock(float delay)
    {
        _locked = false;
        _unlockTime = Time.time + delay;
    }
}
