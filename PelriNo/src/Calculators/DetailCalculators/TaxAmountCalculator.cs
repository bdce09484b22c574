/*
 * Computes a detail line's tax amount. The constructor builds an expression on a chosen taxable
 * member, which is evaluated and rounded to the VATPrecision system setting (default 2). Unless
 * NoRecalcTax is set, GetValue then recomputes from the line's SubAmount and TaxCode, capping STI
 * taxes at the code's maximum and taxing only the margin for margin-scheme lines.
 */
using System;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using PelriNo.BO;
using PelriNo.BO.Maint;
using PelriNo.Common;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;

namespace PelriNo.Calculators.DetailCalculators
{
    public class TaxAmountCalculator : CurrencyCalculator, INotifyNoRecalcTaxAmount
    {
        public TaxAmountCalculator() : this("SubAmount")
        {
            
        }

        protected TaxAmountCalculator(string taxableMember)
        {
            // Zero without a tax code. For inclusive lines the tax is member × rate / (1 + rate):
            // a SubAmount of 107 at a rate of 0.07 gives 7. For exclusive lines it is member ×
            // rate: 100 at 0.07 gives 7.
            Expression = string.Format("IIf(IsNull(TaxCode), 0, IIf(IsTaxInclusive,({0} * TaxRate) / (1 + TaxRate), {0} * TaxRate))", taxableMember);
            
        }

        #region INotifyNoRecalcTaxAmount Members

        public bool NoRecalcTax
        {
            get; set;
        }

        #endregion
        
        public override object GetValue(object subject)
        {
            // The subject must be an IXPSimpleObject; its session supplies the precision setting.
            Session S = ((IXPSimpleObject)subject).Session;

            int vatPrecision = SystemData.GetSystemData<int>(S, "VATPrecision", 2);

            object obj = Evaluate (subject, EvaluateExpression);
            decimal v = 0;

            // A non-decimal result, such as a null from the expression, leaves the value at 0.
            if (obj is decimal)            
                v = AdjustmentHelper.RoundUp((decimal)obj, vatPrecision, MidpointRounding.AwayFromZero);

            // The recalculation always reads SubAmount through ITaxableAccountDetailItem, whatever
            // member the constructor was given.
            if( !NoRecalcTax)
            {
                var TaxableObj = (ITaxableAccountDetailItem)subject;

                var _subAmt = TaxableObj.SubAmount;
                var _TaxIncl = TaxableObj.IsTaxInclusive;
                
                 if (TaxableObj.TaxCode != null)
                 {
                     var _taxClass = TaxableObj.TaxCode.TaxClass;
                     var _taxRate = TaxableObj.TaxRate;
                     // STI codes keep the evaluated expression result, limited to
                     // MaximumTaxAmount. Other codes are recomputed from SubAmount with the same
                     // inclusive or exclusive formula.
                     if (TaxableObj.TaxCode.TaxDescription == TaxDescription.STI)
                         v = v > TaxableObj.TaxCode.MaximumTaxAmount ? TaxableObj.TaxCode.MaximumTaxAmount : v;
                     else
                        v = _TaxIncl ? ((_subAmt) * (_taxRate)) / (1 + (_taxRate)) : ((_subAmt) * (_taxRate));

                    if (_taxClass == TaxClass.MarginScheme)
                    {
                        if (subject is IMarginScheme)
                        {
                            decimal MSUnitCost = ((IMarginScheme)subject).MSUnitCost;

                            // Tax is charged on the margin above cost. An inclusive SubAmount of
                            // 1070 with cost 535 at 0.07 gives 535 × 0.07 / 1.07 = 35; a negative
                            // margin is floored at 0.
                            if (MSUnitCost > 0)
                                v = _TaxIncl
                                        ? ((_subAmt - MSUnitCost)*(_taxRate))/(1 + (_taxRate))
                                        : ((_subAmt - MSUnitCost)*(_taxRate));

                            if (v < 0) v = 0;
                        }
                    }

                     v = AdjustmentHelper.RoundUp(v, vatPrecision, MidpointRounding.AwayFromZero);
                }
                else
                    v = 0;
            }

            return v;
        }


        protected override void SetValue(object subject, object value)
        {
            base.SetValue(subject, value);
        }

    }
}
