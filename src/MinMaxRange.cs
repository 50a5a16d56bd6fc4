using System;
using UnityEngine;

/// <summary>
/// A serialized range from rangeStart to rangeEnd that yields a random value between them.
/// </summary>
[Serializable]
public class MinMaxRange
{
    public float rangeStart;
    public float rangeEnd;

    public MinMaxRange(float rangeStart, float rangeEnd)
    {
        this.rangeStart = rangeStart;
        this.rangeEnd = rangeEnd;
    }

    /// <summary>
    /// A single value is the range from it to itself.
    /// </summary>
    public static implicit operator MinMaxRange(float value) => new MinMaxRange(value, value);

    public float GetRandomValue()
    {
        return UnityEngine.Random.Range(rangeStart, rangeEnd);
    }
}

/// <summary>
/// Bounds the values that the inspector lets a MinMaxRange field take.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class MinMaxRangeAttribute : PropertyAttribute
{
    public readonly float minLimit;
    public readonly float maxLimit;

    public MinMaxRangeAttribute(float minLimit, float maxLimit)
    {
        this.minLimit = minLimit;
        this.maxLimit = maxLimit;
    }
}
