/*
 * Totals each inventory detail line's CgstAmountLocal onto the master through the inventory sum
 * base, with no rounding adjustment.
 */
using PelriNo.BO;

namespace PelriNo.Calculators.MasterCalculators
{
    public class InventoryCgstTotalAmountLocalCalculator : InventoryTotalAmountCalculatorBase
    {
        public InventoryCgstTotalAmountLocalCalculator() : base(nameof(IInventoryDetailItem.CgstAmountLocal))
        {
        }
    }
}
