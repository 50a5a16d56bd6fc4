/*
 * Static random helpers backed by one System.Random shared by all callers, with argument checks
 * that throw ArgumentException before any value is drawn.
 */
using System;

public static class SystemRandom {
	
    static readonly Random rng = new Random();

    // Integer in [minInclusive, maxExclusive).
    public static int Range(int minInclusive, int maxExclusive) {
        if (minInclusive >= maxExclusive)
            throw new ArgumentException("minInclusive must be less than maxExclusive");
        // Equal bounds are rejected above, so the result always lies in a non-empty range.
        return rng.Next(minInclusive, maxExclusive);
    }

    // Float in [minInclusive, maxInclusive].
    public static float Range(float minInclusive, float maxInclusive) {
        if (minInclusive > maxInclusive)
            throw new ArgumentException("minInclusive must be <= maxInclusive");
        double t = rng.NextDouble();
        // Scales NextDouble linearly; with min 2, max 4 and t 0.5 it returns 3. Equal bounds
        // return min.
        return (float)(minInclusive + t * (maxInclusive - minInclusive));
    }
}
