/*
 * Totals each inventory detail line's IgstAmount onto the master through the shared inventory sum
 * base.
 */
using PelriNo.BO;

namespace PelriNo.Calculators.MasterCalculators
{
    public class InventoryIgstTotalAmountCalculator : InventoryTotalAmountCalculatorBase
    {
        public InventoryIgstTotalAmountCalculator() : base(nameof(IInventoryDetailItem.IgstAmount))
        {
        }
    }
}
