using System;

public static class EnumExtensions
{
    /// <summary>
    /// The next value in declaration order, wrapping from the last to the first.
    /// </summary>
    public static T GetNext<T>(this T value) where T : struct, Enum => Step(value, 1);

    /// <summary>
    /// The previous value in declaration order, wrapping from the first to the last.
    /// </summary>
    public static T GetPrevious<T>(this T value) where T : struct, Enum => Step(value, -1);

    private static T Step<T>(T value, int step) where T : struct, Enum
    {
        var values = (T[])Enum.GetValues(typeof(T));
        int index = Array.IndexOf(values, value);
        return values[(index + step + values.Length) % values.Length];
    }
}
