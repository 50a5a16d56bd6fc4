using UnityEngine;

public static class FloatExtensions
{
    public static bool Approximately(this float a, float b) => Mathf.Approximately(a, b);

    /// <summary>
    /// True when the value lies strictly between min and max.
    /// </summary>
    public static bool IsInRangeExclusive(this float value, float min, float max) => value > min && value < max;

    /// <summary>
    /// True when both values are positive or both are negative; zero shares a sign with nothing.
    /// </summary>
    public static bool IsSameSign(float a, float b) => a * b > 0;
}
