using System;

namespace bririzoLib
{
    /// <summary>
    /// Number helpers.
    /// </summary>
    public static class numericExt
    {
        /// <summary>
        /// True when the value is within tolerance of zero.
        /// </summary>
        public static bool IsZero(this double value, double tolerance)
        {
            return Math.Abs(value) <= tolerance;
        }
    }
}
