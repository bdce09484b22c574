/*
 * Totals each inventory detail line's SubAmount onto the master through the shared inventory sum
 * base.
 */
using PelriNo.BO;

namespace PelriNo.Calculators.MasterCalculators
{
    public class InventorySubtotalAmountCalculator : InventoryTotalAmountCalculatorBase
    {
        public InventorySubtotalAmountCalculator() : base(nameof(IInventoryDetailItem.SubAmount))
        {
        }
    }
}
