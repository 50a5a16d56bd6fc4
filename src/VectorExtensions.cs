using UnityEngine;

/// <summary>
/// Copies of a vector with one component added to, replaced or multiplied, and the other small vector helpers.
/// </summary>
public static class VectorExtensions
{
    public static Vector2 PlusX(this Vector2 v, float x) => new Vector2(v.x + x, v.y);
    public static Vector2 PlusY(this Vector2 v, float y) => new Vector2(v.x, v.y + y);
    public static Vector3 PlusX(this Vector3 v, float x) => new Vector3(v.x + x, v.y, v.z);
    public static Vector3 PlusY(this Vector3 v, float y) => new Vector3(v.x, v.y + y, v.z);

    public static Vector2 WithX(this Vector2 v, float x) => new Vector2(x, v.y);
    public static Vector2 WithY(this Vector2 v, float y) => new Vector2(v.x, y);
    public static Vector3 WithZ(this Vector2 v, float z) => new Vector3(v.x, v.y, z);
    public static Vector3 WithX(this Vector3 v, float x) => new Vector3(x, v.y, v.z);
    public static Vector3 WithY(this Vector3 v, float y) => new Vector3(v.x, y, v.z);
    public static Vector3 WithZ(this Vector3 v, float z) => new Vector3(v.x, v.y, z);

    public static Vector2 MulX(this Vector2 v, float x) => new Vector2(v.x * x, v.y);
    public static Vector2 MulY(this Vector2 v, float y) => new Vector2(v.x, v.y * y);
    public static Vector3 MulX(this Vector3 v, float x) => new Vector3(v.x * x, v.y, v.z);
    public static Vector3 MulY(this Vector3 v, float y) => new Vector3(v.x, v.y * y, v.z);

    public static Vector2 XY(this Vector3 v) => new Vector2(v.x, v.y);

    /// <summary>
    /// Each component rounded to the nearest whole number.
    /// </summary>
    public static Vector2 Rounded(this Vector2 v) => new Vector2(Mathf.Round(v.x), Mathf.Round(v.y));

    /// <summary>
    /// Each component clamped between the same component of min and max.
    /// </summary>
    public static Vector2 Clamped(this Vector2 v, Vector2 min, Vector2 max) =>
        new Vector2(Mathf.Clamp(v.x, min.x, max.x), Mathf.Clamp(v.y, min.y, max.y));

    /// <summary>
    /// Turns the vector to the nearest multiple of the angle in degrees, keeping its length; an angle of 0 or less
    /// leaves it as it is.
    /// </summary>
    public static Vector2 SnapTo(this Vector2 v, float snapAngle)
    {
        if (snapAngle <= 0)
        {
            return v;
        }
        float angle = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
        float snapped = Mathf.Round(angle / snapAngle) * snapAngle * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(snapped), Mathf.Sin(snapped)) * v.magnitude;
    }
}
