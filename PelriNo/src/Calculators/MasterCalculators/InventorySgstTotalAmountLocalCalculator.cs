/*
 * Totals each inventory detail line's SgstAmountLocal onto the master through the inventory sum
 * base, with no rounding adjustment.
 */
using PelriNo.BO;

namespace PelriNo.Calculators.MasterCalculators
{
    public class InventorySgstTotalAmountLocalCalculator : InventoryTotalAmountCalculatorBase
    {
        public InventorySgstTotalAmountLocalCalculator() : base(nameof(IInventoryDetailItem.SgstAmountLocal))
        {
        }
    }
}
