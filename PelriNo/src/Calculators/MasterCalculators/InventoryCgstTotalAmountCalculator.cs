/*
 * Totals each inventory detail line's CgstAmount onto the master through the shared inventory sum
 * base.
 */
using PelriNo.BO;

namespace PelriNo.Calculators.MasterCalculators
{
    public class InventoryCgstTotalAmountCalculator : InventoryTotalAmountCalculatorBase
    {
        public InventoryCgstTotalAmountCalculator() : base(nameof(IInventoryDetailItem.CgstAmount))
        {
        }
    }
}
