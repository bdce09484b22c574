/*
 * Sets the AmountLocal total through the shared base. For a multi-currency master whose rate is
 * not 1, it then reconciles rounding across the lines. A line counts when its stock is set and not
 * bundled, it has no item type code, and its AmountLocal is nonzero. The code compares the sum of
 * the stored line AmountLocal values with the sum of each line's Amount times the rate, rounded to
 * two places. Any gap is moved onto the counted line with the highest Pos.
 */
using System;
using System.Linq;
using PelriNo.BO;
using PelriNo.Common;
using PelriNo.Interfaces;
using DevExpress.Xpo;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;

namespace PelriNo.Calculators.MasterCalculators
{
    public class InventoryTotalAmountLocalCalculator : InventoryTotalAmountCalculatorBase
    {
        public InventoryTotalAmountLocalCalculator() : base("AmountLocal") { }
        protected override void SetValue(object subject, object value)
        {
            base.SetValue(subject, value);

            if (subject is IMultiCurrency && subject is IMasterObject)
            {
                var rate = (subject as IMultiCurrency).CurrencyRate;
                if (rate != 1)
                {
                    // Only the counted line with the highest Pos takes the adjustment, and only if
                    // it implements IAmountLocalAdjustment.
                    var lastOrderedDetail = (subject as IMasterObject).DetailsCollection.Cast<IInventoryDetailItem>()
                    .Where(o => o.Stock != null && !o.Stock.IsBundled && o.Stock.ItemTypeCode == null && o.AmountLocal !=0)
                    .OrderByDescending(o => o.Pos)
                    .FirstOrDefault();
                    if (lastOrderedDetail != null && lastOrderedDetail is IAmountLocalAdjustment)
                    {
                        var beforeSum = 0M;
                        var afterSum = 0M;
                        beforeSum = (subject as IMasterObject).DetailsCollection.Cast<IInventoryDetailItem>().Where(o => o.Stock != null && !o.Stock.IsBundled && o.Stock.ItemTypeCode == null && o.AmountLocal != 0).Sum(o => o.AmountLocal);
                        afterSum = (subject as IMasterObject).DetailsCollection.Cast<IInventoryDetailItem>().Where(o => o.Stock != null && !o.Stock.IsBundled && o.Stock.ItemTypeCode == null && o.AmountLocal != 0).Sum(o => (o.Amount * rate).RoundUp(2, MidpointRounding.AwayFromZero));
                        // Nothing is adjusted when either sum is zero.
                        if(beforeSum != 0 && afterSum != 0)
                        {
                            if (beforeSum != afterSum)
                            {
                                // For example, a stored sum of 100.01 against a recomputed sum of
                                // 100.00 gives 0.01. The last line's AmountLocal then drops by
                                // 0.01, which makes the stored sum 100.00.
                                var discrepancy = beforeSum - afterSum;
                                (lastOrderedDetail as XPBaseObject).SetMemberValue("AmountLocal", lastOrderedDetail.AmountLocal - discrepancy);
                            }
                        }
                        
                    }
                }
            }
        }
    }
}
