/*
 * Totals each inventory detail line's ServiceAmount onto the master through the shared inventory
 * sum base.
 */
using PelriNo.BO;

namespace PelriNo.Calculators.MasterCalculators
{
    public class InventoryTotalServiceAmountCalculator : InventoryTotalAmountCalculatorBase
    {
        public InventoryTotalServiceAmountCalculator() : base(nameof(IInventoryDetailItem.ServiceAmount))
        {
        }
    }
}
