/*
 * Compares doubles within a fixed absolute tolerance, not one relative to their size.
 */
using System;

namespace Lanralin.FinMath.Bond
{
    public static class BondMath
    {
        private const double Epsilon = 1e-10;

        public static bool IsZero(double value)
        {
            return Math.Abs(value) < Epsilon;
        }

        public static bool EqualDouble(double a, double b)
        {
            // NaN minus NaN is NaN, which IsZero rejects, so two NaNs need this check.
            if (double.IsNaN(a) && double.IsNaN(b))
                return true;
            return IsZero(a - b);
        }
    }
}
