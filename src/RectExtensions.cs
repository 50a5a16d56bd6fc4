using UnityEngine;

public static class RectExtensions
{
    /// <summary>
    /// The rect grown by the amount on every side.
    /// </summary>
    public static Rect ExpandBy(this Rect r, float amount) =>
        new Rect(r.x - amount, r.y - amount, r.width + amount * 2, r.height + amount * 2);

    public static Rect ToRect(this Bounds b) => new Rect(b.min.x, b.min.y, b.size.x, b.size.y);
}
