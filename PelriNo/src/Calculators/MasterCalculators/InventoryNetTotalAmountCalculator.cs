/*
 * Totals each inventory detail line's NetAmount onto the master through the shared inventory sum
 * base.
 */
using PelriNo.BO;

namespace PelriNo.Calculators.MasterCalculators
{
    public class InventoryNetTotalAmountCalculator : InventoryTotalAmountCalculatorBase
    {
        public InventoryNetTotalAmountCalculator() : base(nameof(IInventoryDetailItem.NetAmount))
        {
        }
    }
}
