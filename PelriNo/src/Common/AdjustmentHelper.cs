/*
 * RoundUp rounds to the nearest step at the given precision, with midpoints going away from zero
 * by default. FrontEndRounding snaps an amount to a multiple of 0.05.
 */
using System;

namespace PelriNo.Common
{
    public static class AdjustmentHelper
    {
        public static decimal RoundUp(this decimal value, int decimals = 2, MidpointRounding mode = MidpointRounding.AwayFromZero)
        {
            return Math.Round(value, decimals, mode);
        }

        public static decimal FrontEndRounding(decimal value)
        {
            var calculatedValue = value * 100M;
            var remainder = calculatedValue % 5M;

            var roundedValue = (calculatedValue - remainder) * 0.01M;

            // Remainders above 2 cents round up and the rest round down, so 1.23 gives 1.25 and
            // 1.22 gives 1.20.
            if (remainder <= 2M)
                return roundedValue;
            else
                return roundedValue + (5 * 0.01M);
        }
    }
}
