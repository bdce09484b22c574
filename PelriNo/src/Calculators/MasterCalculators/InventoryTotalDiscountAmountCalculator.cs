/*
 * Totals each inventory detail line's DiscountAmount onto the master through the shared inventory
 * sum base.
 */
using PelriNo.BO;

namespace PelriNo.Calculators.MasterCalculators
{
    public class InventoryTotalDiscountAmountCalculator : InventoryTotalAmountCalculatorBase
    {
        public InventoryTotalDiscountAmountCalculator() : base(nameof(IInventoryDetailItem.DiscountAmount))
        {
        }
    }
}
