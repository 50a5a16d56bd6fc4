// Stand-in for ParadoxNotion's CompareMethod and OperationTools (NodeCanvas library): number comparisons
// chosen by an enum, and the operator text shown in task summaries.
using System;

namespace ParadoxNotion
{
    public enum CompareMethod
    {
        EqualTo,
        GreaterThan,
        LessThan,
        GreaterOrEqualTo,
        LessOrEqualTo,
        NotEqualTo
    }

    public static class OperationTools
    {
        public static string GetCompareString(CompareMethod cm)
        {
            switch (cm)
            {
                case CompareMethod.EqualTo: return " == ";
                case CompareMethod.GreaterThan: return " > ";
                case CompareMethod.LessThan: return " < ";
                case CompareMethod.GreaterOrEqualTo: return " >= ";
                case CompareMethod.LessOrEqualTo: return " <= ";
                case CompareMethod.NotEqualTo: return " != ";
                default: return " ? ";
            }
        }

        /// <summary>
        /// Equality holds within floatingPoint; the strict comparisons ignore it, the "or equal" ones
        /// accept a difference within it.
        /// </summary>
        public static bool Compare(float a, float b, CompareMethod cm, float floatingPoint)
        {
            bool equal = Math.Abs(a - b) <= floatingPoint;
            switch (cm)
            {
                case CompareMethod.EqualTo: return equal;
                case CompareMethod.GreaterThan: return a > b;
                case CompareMethod.LessThan: return a < b;
                case CompareMethod.GreaterOrEqualTo: return a > b || equal;
                case CompareMethod.LessOrEqualTo: return a < b || equal;
                case CompareMethod.NotEqualTo: return !equal;
                default: return false;
            }
        }
    }
}
