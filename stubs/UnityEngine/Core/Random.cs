// Stand-in for UnityEngine.Random (Unity engine): a seedable generator (fixed seed by default, so runs are deterministic).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _random = new System.Random(0);

        public static void InitState(int seed) => _random = new System.Random(seed);

        /// <summary>Random float in [0, 1] inclusive.</summary>
        public static float value => (float)(_random.Next(0, 16777217) / 16777216.0);

        /// <summary>Float in [min, max] inclusive.</summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        /// <summary>Integer in [min, max) (returns min when max &lt;= min).</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive) return minInclusive;
            return _random.Next(minInclusive, maxExclusive);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0f, 2f * MathF.PI);
                float r = MathF.Sqrt(value);
                return new Vector2(MathF.Cos(angle) * r, MathF.Sin(angle) * r);
            }
        }

        internal static void Reset() => _random = new System.Random(0);
    }
}
