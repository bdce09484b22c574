/*
 * Totals each inventory detail line's SgstAmount onto the master through the shared inventory sum
 * base.
 */
using PelriNo.BO;

namespace PelriNo.Calculators.MasterCalculators
{
    public class InventorySgstTotalAmountCalculator : InventoryTotalAmountCalculatorBase
    {
        public InventorySgstTotalAmountCalculator() : base(nameof(IInventoryDetailItem.SgstAmount))
        {
        }
    }
}
