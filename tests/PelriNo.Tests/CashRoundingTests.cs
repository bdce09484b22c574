/*
 * Checks that AdjustmentHelper.FrontEndRounding takes an amount to the nearest five cents: 1.22
 * falls to 1.20, 1.23 rises to 1.25.
 */
using PelriNo.Common;
using Xunit;

namespace PelriNo.Tests
{
    public class CashRoundingTests
    {
        [Theory]
        [InlineData("1.22", "1.20")]
        [InlineData("1.23", "1.25")]
        [InlineData("1.27", "1.25")]
        [InlineData("1.28", "1.30")]
        public void FrontEndRoundingRoundsToFiveCents(string value, string expected)
        {
            Assert.Equal(decimal.Parse(expected), AdjustmentHelper.FrontEndRounding(decimal.Parse(value)));
        }
    }
}
