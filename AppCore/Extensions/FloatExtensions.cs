/*
 * Tolerant float comparison: values closer than the epsilon, 0.0001 by default, count as equal.
 */
using System;

namespace AppCore.Extensions
{
    public static class FloatExtensions
    {
        public const float DefaultEpsilon = 0.0001f;

        public static bool EpsilonEquals(this float value, float other, float epsilon = DefaultEpsilon)
        {
            return Math.Abs(value - other) < epsilon;
        }
    }
}
