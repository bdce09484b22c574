/*
 * Computes how far the evaluated Expression amount moves under FrontEndRounding and writes that
 * difference straight to the member, skipping the base SetValue.
 */
using PelriNo.Common;
using System;

namespace PelriNo.Calculators.MasterCalculators
{
    public class RoundingAdjustmentCalculator : ExpressionCalculator
    {
        public override object GetValue(object subject)
        {
            decimal value =0;
            decimal amt  = Convert.ToDecimal(Evaluate(subject, Expression));

            // Zero and negative amounts yield an adjustment of 0.
            if(amt > 0)
            {
                value = AdjustmentHelper.FrontEndRounding(amt) - amt;
            }
                        
            return value;
        }
        protected override void SetValue(object subject, object value)
        {
            MemberInfo.SetValue(subject, value);
        }
    }
}
