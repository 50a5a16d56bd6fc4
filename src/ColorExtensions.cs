using UnityEngine;

/// <summary>
/// Copies of a colour with one channel replaced, and its hex form for rich text.
/// </summary>
public static class ColorExtensions
{
    public static Color WithR(this Color c, float r) => new Color(r, c.g, c.b, c.a);
    public static Color WithG(this Color c, float g) => new Color(c.r, g, c.b, c.a);
    public static Color WithB(this Color c, float b) => new Color(c.r, c.g, b, c.a);
    public static Color WithA(this Color c, float a) => new Color(c.r, c.g, c.b, a);

    /// <summary>
    /// "#RRGGBBAA", as rich text colour tags take it.
    /// </summary>
    public static string ToHex(this Color c)
    {
        int Channel(float v) => Mathf.RoundToInt(Mathf.Clamp01(v) * 255);
        return $"#{Channel(c.r):X2}{Channel(c.g):X2}{Channel(c.b):X2}{Channel(c.a):X2}";
    }
}
