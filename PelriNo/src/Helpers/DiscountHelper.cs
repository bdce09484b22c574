/*
 * Turns a discount expression such as "10%+5" into an amount. Each delimited part is priced by
 * GetSingleDiscount against what remains after the earlier parts, so percentages compound. A new
 * XPO Session reads the AdjustDiscountAmount system setting. Only when that setting is false,
 * which is also its default, does the total go through AdjustmentHelper.RoundUp at two decimals.
 * GetDiscountAmountUnitPerPrice works the same way on the unit price and multiplies by quantity at
 * the end.
 */
using DevExpress.Xpo;
using PelriNo.BO.Maint;
using PelriNo.Common;
using System;

namespace PelriNo.Helpers
{
    /// <summary>
    /// Common functionalities/helpers regarding discount.
    /// </summary>
    public static class DiscountHelper
    {
        /// <summary>
        /// Any of these separators splits a discount expression, so "10%+5", "10%/5", "10%,5" and
        /// "10% 5" read the same.
        /// </summary>
        private static char[] delimiters = new char[] { '+', '/', ',', ';', ' ' };

        public static decimal GetDiscountAmount(decimal amount, string discount,
            DiscountMethod discountMethod = DiscountMethod.ByValueAndPercentage)
        {
            // A null or empty expression is rejected here, but one made only of delimiters passes
            // and yields zero.
            DevExpress.Utils.Guard.ArgumentIsNotNullOrEmpty(discount, nameof(discount));

            var totalDiscountAmount = decimal.Zero;

            var discounts = discount.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
            foreach (var singleDiscount in discounts)
            {
                // Each part sees the remaining amount: on 200, "10%+5%" gives 20, then 5% of 180 =
                // 9, for a total of 29.
                totalDiscountAmount += GetSingleDiscount(amount - totalDiscountAmount, singleDiscount, discountMethod);
            }

            using (var session = new Session())
            {
                var adjustDiscountAmount = SystemData.GetSystemData<bool>(session, "AdjustDiscountAmount", false);
                if (!adjustDiscountAmount)
                    totalDiscountAmount = AdjustmentHelper.RoundUp(totalDiscountAmount, 2, MidpointRounding.AwayFromZero);
            }

            return totalDiscountAmount;
        }

        public static decimal GetDiscountAmountUnitPerPrice(decimal amount, string discount, decimal qty,
            DiscountMethod discountMethod = DiscountMethod.ByValueAndPercentage)
        {
            DevExpress.Utils.Guard.ArgumentIsNotNullOrEmpty(discount, nameof(discount));

            var totalDiscountAmount = decimal.Zero;

            var discounts = discount.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
            var unitPrice = amount;
            // When qty is zero the whole amount stands as the unit price, but the final multiply
            // by qty still makes the result zero.
            if (qty != decimal.Zero)
                unitPrice = amount / qty;
            foreach (var singleDiscount in discounts)
            {
                totalDiscountAmount += GetSingleDiscount(unitPrice - totalDiscountAmount, singleDiscount, discountMethod);
            }

            using (var session = new Session())
            {
                var adjustDiscountAmount = SystemData.GetSystemData<bool>(session, "AdjustDiscountAmount", false);
                // Rounding, when it applies, happens per unit before the multiply, so amount 100,
                // qty 4 and "10%" give 2.5 per unit and 10 in total.
                if (!adjustDiscountAmount)
                    totalDiscountAmount = qty * AdjustmentHelper.RoundUp(totalDiscountAmount, 2, MidpointRounding.AwayFromZero);
                else
                    totalDiscountAmount = qty * totalDiscountAmount;
            }

            return totalDiscountAmount;
        }

        private static decimal GetSingleDiscount(decimal amount, string discount, DiscountMethod discountMethod)
        {
            var discountAmount = decimal.Zero;
            // Under DiscountMethod.ByPercentage a bare "10" is read as a percentage; otherwise
            // only a trailing % marks one.
            if (discount.EndsWith("%") || discountMethod == DiscountMethod.ByPercentage)
            {
                var discountPercent = decimal.Zero;
                // A part that fails to parse leaves the value at zero, so it adds no discount
                // instead of throwing.
                decimal.TryParse(discount.Replace("%", string.Empty), out discountPercent);
                discountAmount = amount * discountPercent / 100;
            }
            else
            {
                decimal.TryParse(discount, out discountAmount);
                return discountAmount;
            }
            return discountAmount;
        }
    }
}
