/*
 * Totals each inventory detail line's IgstAmountLocal onto the master through the inventory sum
 * base, with no rounding adjustment.
 */
using PelriNo.BO;

namespace PelriNo.Calculators.MasterCalculators
{
    public class InventoryIgstTotalAmountLocalCalculator : InventoryTotalAmountCalculatorBase
    {
        public InventoryIgstTotalAmountLocalCalculator() : base(nameof(IInventoryDetailItem.IgstAmountLocal))
        {
        }
    }
}
