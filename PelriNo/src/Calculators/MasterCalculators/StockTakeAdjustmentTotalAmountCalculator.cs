/*
 * Totals the Amount of every stock-take adjustment line, with no filter, into the master.
 */
using DevExpress.ExpressApp.DC;
using PelriNo.BO;
using DevExpress.Xpo;
using PelriNo.Interfaces;
using PelriNo.Common;

namespace PelriNo.Calculators.MasterCalculators
{
    public class StockTakeAdjustmentTotalAmountCalculator : SumCalculator
    {
        private const string sumField = nameof(IStockTakeAdjustment.Amount);
        public StockTakeAdjustmentTotalAmountCalculator() : base(sumField)
        {

        }

        protected override IMemberInfo GetSumCollectionMember()
        {
            // The collection is found by its element type rather than by a member name.
            return FindCollectionMemberByType(typeof(IStockTakeAdjustment));
        }
    }
}
