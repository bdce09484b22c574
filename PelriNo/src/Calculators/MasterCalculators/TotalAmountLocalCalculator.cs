/*
 * Totals account lines' AmountLocal onto the master, then, on a multi-currency master, moves
 * conversion rounding drift onto one line. Lines with a GLAccount and a nonzero AmountLocal are
 * compared with Amount times CurrencyRate rounded to 2 places, and the difference comes off the
 * highest-Pos line.
 */
using System;
using System.Linq;
using PelriNo.BO;
using DevExpress.Xpo;
using PelriNo.Interfaces;
using PelriNo.Common;

namespace PelriNo.Calculators.MasterCalculators
{
    public class TotalAmountLocalCalculator : TotalAmountCalculatorBase
    {
        public TotalAmountLocalCalculator() : base(nameof(ITaxableAccountDetailItem.AmountLocal))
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
                    var item = mstsubject.DetailsCollection.Cast<ITaxableAccountDetailItem>()
                        .Where(o => o.GLAccount != null && o.AmountLocal != 0).OrderByDescending(o => o.Pos).FirstOrDefault();
                    // The correction applies only when that last line implements
                    // IAmountLocalAdjustment.
                    if (item != null && item is IAmountLocalAdjustment)
                    {
                        decimal totalDetail = 0;
                        decimal totalDetailAdjusted = 0;
                        totalDetail = mstsubject.DetailsCollection.Cast<ITaxableAccountDetailItem>().Where(o => o.GLAccount != null && o.AmountLocal != 0).Sum(o => o.AmountLocal);
                        totalDetailAdjusted = mstsubject.DetailsCollection.Cast<ITaxableAccountDetailItem>().Where(o => o.GLAccount != null && o.AmountLocal != 0).Sum(o => AdjustmentHelper.RoundUp(o.Amount * rate, 2, MidpointRounding.AwayFromZero));

                        // If either sum is zero, nothing is changed.
                        if (totalDetail != 0 && totalDetailAdjusted != 0)
                        {
                            if (!object.Equals(totalDetail, totalDetailAdjusted))
                            {
                                // Example: stored locals sum to 60.00 and recomputed ones to
                                // 60.02, so diff is -0.02 and the last line rises by 0.02, making
                                // both sums equal.
                                decimal diff = totalDetail - totalDetailAdjusted;
                                (item as XPBaseObject).SetMemberValue(nameof(ITaxableAccountDetailItem.AmountLocal), item.AmountLocal - diff);
                            }
                        }
                    }
                }
            }
        }
    }
}
