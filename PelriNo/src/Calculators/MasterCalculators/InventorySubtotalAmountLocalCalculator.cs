/*
 * Totals inventory lines' SubAmountLocal onto the master, then, on a multi-currency master, moves
 * conversion rounding drift onto one line. After the base writes the total, the stored local
 * amounts of qualifying lines are compared with each line's SubAmount times CurrencyRate rounded
 * to 2 places, and the difference is taken off the line with the highest Pos.
 */
using System;
using System.Linq;
using PelriNo.BO;
using DevExpress.Xpo;
using PelriNo.Interfaces;
using PelriNo.Common;

namespace PelriNo.Calculators.MasterCalculators
{
    public class InventorySubtotalAmountLocalCalculator : InventoryTotalAmountCalculatorBase
    {
        public InventorySubtotalAmountLocalCalculator() : base(nameof(IInventoryDetailItem.SubAmountLocal))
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
                    // nonzero SubAmountLocal; the highest-Pos one absorbs the drift, and only if
                    // it implements IAmountLocalAdjustment.
                    var item = mstsubject.DetailsCollection.Cast<IInventoryDetailItem>()
                        .Where(o => o.Stock != null && !o.Stock.IsBundled && o.Stock.ItemTypeCode == null && o.SubAmountLocal != 0).OrderByDescending(o => o.Pos).FirstOrDefault();
                    if (item != null && item is IAmountLocalAdjustment)
                    {
                        decimal totalDetail = 0;
                        decimal totalDetailAdjusted = 0;
                        totalDetail = mstsubject.DetailsCollection.Cast<IInventoryDetailItem>().Where(o => o.Stock != null && !o.Stock.IsBundled && o.Stock.ItemTypeCode == null && o.SubAmountLocal != 0).Sum(o => o.SubAmountLocal);
                        totalDetailAdjusted = mstsubject.DetailsCollection.Cast<IInventoryDetailItem>().Where(o => o.Stock != null && !o.Stock.IsBundled && o.Stock.ItemTypeCode == null && o.SubAmountLocal != 0).Sum(o => AdjustmentHelper.RoundUp(o.SubAmount * rate, 2, MidpointRounding.AwayFromZero));

                        // If either sum is zero, nothing is changed.
                        if (totalDetail != 0 && totalDetailAdjusted != 0)
                        {
                            if (!object.Equals(totalDetail, totalDetailAdjusted))
                            {
                                // Example: stored locals sum to 50.01 and recomputed ones to
                                // 50.03, so diff is -0.02 and the last line rises by 0.02, making
                                // both sums equal.
                                decimal diff = totalDetail - totalDetailAdjusted;
                                (item as XPBaseObject).SetMemberValue(nameof(IInventoryDetailItem.SubAmountLocal), item.SubAmountLocal - diff);
                            }
                        }
                    }
                }
            }
        }
    }
}
