/*
 * Totals inventory lines' TaxExclusiveAmountLocal onto the master, then, on a multi-currency
 * master, moves conversion rounding drift onto one line. After the base writes the total, the
 * stored local amounts of qualifying lines are compared with each line's TaxExclusiveAmount times
 * CurrencyRate rounded to 2 places, and the difference is taken off the line with the highest Pos.
 */
using DevExpress.Xpo;
using PelriNo.BO;
using PelriNo.Common;
using PelriNo.Interfaces;
using System;
using System.Linq;

namespace PelriNo.Calculators.MasterCalculators
{
    public class InventoryTotalTaxExclusiveTotalAmountLocalCalculator : InventoryTotalAmountCalculatorBase
    {
        public InventoryTotalTaxExclusiveTotalAmountLocalCalculator() : base(nameof(IInventoryDetailItem.TaxExclusiveAmountLocal))
        {
        }

        protected override void SetValue(object subject, object value)
        {
            base.SetValue(subject, value);
            if (subject is IMultiCurrency mcsubject && subject is IMasterObject mstsubject)
            {
                var rate = mcsubject.CurrencyRate;
                // At a rate of exactly 1, no adjustment is attempted.
                if (rate != 1)
                {
                    // Qualifying lines have a stock that is not bundled, a null ItemTypeCode and a
                    // nonzero TaxExclusiveAmountLocal; the highest-Pos one absorbs the drift, and
                    // only if it implements IAmountLocalAdjustment.
                    var item = mstsubject.DetailsCollection.Cast<IInventoryDetailItem>()
                    .Where(o => o.Stock != null && !o.Stock.IsBundled && o.Stock.ItemTypeCode == null && o.TaxExclusiveAmountLocal != 0).OrderByDescending(o => o.Pos).FirstOrDefault();
                    if (item != null && item is IAmountLocalAdjustment)
                    {
                        decimal totalDetail = 0;
                        decimal totalDetailAdjusted = 0;
                        totalDetail = mstsubject.DetailsCollection.Cast<IInventoryDetailItem>().Where(o => o.Stock != null && !o.Stock.IsBundled  && o.Stock.ItemTypeCode == null && o.TaxExclusiveAmountLocal != 0).Sum(o => o.TaxExclusiveAmountLocal);
                        totalDetailAdjusted = mstsubject.DetailsCollection.Cast<IInventoryDetailItem>().Where(o => o.Stock != null && !o.Stock.IsBundled && o.Stock.ItemTypeCode == null && o.TaxExclusiveAmountLocal != 0).Sum(o => AdjustmentHelper.RoundUp(o.TaxExclusiveAmount * rate, 2, MidpointRounding.AwayFromZero));

                        // If either sum is zero, nothing is changed.
                        if (totalDetail != 0 && totalDetailAdjusted != 0)
                        {
                            if (!object.Equals(totalDetail, totalDetailAdjusted))
                            {
                                // Example: stored locals sum to 200.03 and recomputed ones to
                                // 200.00, so diff is 0.03 and the last line drops by 0.03,
                                // bringing its local amount into line with the recomputed total.
                                decimal diff = totalDetail - totalDetailAdjusted;
                                (item as XPBaseObject).SetMemberValue(nameof(IInventoryDetailItem.TaxExclusiveAmountLocal), item.TaxExclusiveAmountLocal - diff);
                            }
                        }
                    }
                }
            }
        }
    }
}
