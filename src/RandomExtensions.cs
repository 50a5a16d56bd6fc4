using UnityEngine;

public static class RandomExtensions
{
    /// <summary>
    /// True or false with even odds.
    /// </summary>
    public static bool FiftyFifty() => Random.value < 0.5f;
}
