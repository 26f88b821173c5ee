using System;

namespace Autodesk.Common
{
    /// <summary>
    /// Mathematical functions
    /// </summary>
    public static class Math
    {
        /// <summary>
        /// Limits the supplied value between two specified values.
        /// </summary>
        /// <typeparam name="T">The type of the value and bounds values.</typeparam>
        /// <param name="value">The supplied value.</param>
        /// <param name="min">The minimum value.</param>
        /// <param name="max">The maximum value.</param>
        /// <returns>The supplied value bounded by min and max.</returns>
        public static T Clamp<T>(T value, T min, T max)
            where T : IComparable<T>
        {
            // These checks only matter for reference types. For value types the comparison with
            // null is always false.
            if (value == null) { throw new ArgumentNullException(nameof(value)); }
            if (min == null) { throw new ArgumentNullException(nameof(min)); }
            if (max == null) { throw new ArgumentNullException(nameof(max)); }

            // The value is compared against min first. If min is greater than max, min wins for
            // every input below min.
            if (min.CompareTo(value) > 0) { return min; }

            // Bounds are inclusive. For example, Clamp(10, 0, 10) returns 10 and Clamp(11, 0, 10)
            // returns 10.
            if (max.CompareTo(value) < 0) { return max; }

            return value;
        }
    }
}
