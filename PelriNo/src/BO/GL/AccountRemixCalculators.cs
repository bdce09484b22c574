/*
 * Keeps journal detail amounts consistent after currency and tax changes. The two net local
 * calculators compare each detail's stored local debit or credit, summed cumulatively up to that
 * detail's position, with the foreign amount times the journal rate. They push any rounding gap
 * into the current detail. A rate change on a journal re-runs that check, or the base update, for
 * every detail. The GST calculators are expression-based splits. In each split the SGST share is
 * computed as a proportion, CGST takes the remainder of the same tax amount, and IGST takes the
 * whole amount.
 */
using System;
using System.Linq;
using Xpand.Persistent.Base.General;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Validation;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo;
using PelriNo.Calculators;
using PelriNo.BO.GL;
using PelriNo.Common;
using DevExpress.Xpo.DB;


namespace PelriNo.BO.GL
{
    /// <summary>
    /// Adjusts NetDebitLocal on a journal detail so that the running local debit total matches the
    /// running total of the foreign debits converted at the journal rate.
    /// </summary>
    public class NetDebitLocalAmountCalculator : CurrencyCalculator
    {
        /// <summary>
        /// Set only when a journal's CurrencyRate changes, and true only when the rate moves from a
        /// value other than 1 to exactly 1. It keeps its value for later SetValue calls, so a reset
        /// to 1 still gets one correcting pass instead of being skipped as a same-currency
        /// document.
        /// </summary>
        bool _allowRecalculateOnOne;
        protected override void OnObjectChanged(IObjectSpace os, NotifyEvaluateEventArgs e)
        {
            if (e.Object is Journal && e.PropertyName == "CurrencyRate")
            {
                _allowRecalculateOnOne = ((decimal)e.OldValue != 1 && (decimal)e.NewValue == 1) ? true : false;
                // Every detail is checked again because the converted sums of all earlier
                // positions depend on the new rate.
                foreach (JournalDetail detail in ((Journal)e.Object).Details)
                    RecalculateDifference(detail);
            }
            else
            {
                base.OnObjectChanged(os, e);
            }
        }


        /// <summary>
        /// After the base calculator has stored the value, the rounding gap is re-checked for the
        /// detail being set.
        /// </summary>
        protected override void SetValue(object subject, object value)
        {
            base.SetValue(subject, value);
            JournalDetail journalDetail = subject as JournalDetail;
            RecalculateDifference(journalDetail);

        }

        private void RecalculateDifference(JournalDetail obj)
        {
            // Only details whose master carries a currency rate can be reconciled; other details
            // are left untouched.
            if (((IMasterDetailObject)obj).MasterObject != null && ((IMasterDetailObject)obj).MasterObject is IMultiCurrency)
            {
                var rate = (((IMasterDetailObject)obj).MasterObject as IMultiCurrency).CurrencyRate;

                    // At a rate of 1 local and foreign amounts are the same, so the check is
                    // skipped unless the rate has just been set back to 1.
                    if (rate != 1 || (rate == 1 && _allowRecalculateOnOne))
                    {
                        decimal documentSumDebitLocal = 0;
                        decimal documentSumDebitLocalAmtRecalc = 0;

                        // Cumulative stored local debit over lines that have a GL account and a
                        // non-zero local debit, from the first position up to and including this
                        // detail's Pos.
                        documentSumDebitLocal = ((IMasterDetailObject)obj).MasterObject.DetailsCollection.Cast<JournalDetail>().Where(o => o.GLAccount != null && o.NetDebitLocal != 0 && o.Pos <= obj.Pos).Sum(o => o.NetDebitLocal);
                        // The same set of lines, but each foreign debit is converted at the
                        // current rate and rounded to two decimals with midpoint away from zero,
                        // so the two sums are directly comparable.
                        documentSumDebitLocalAmtRecalc = ((IMasterDetailObject)obj).MasterObject.DetailsCollection.Cast<JournalDetail>().Where(o => o.GLAccount != null && o.NetDebitLocal != 0 && o.Pos <= obj.Pos).Sum(o => AdjustmentHelper.RoundUp(o.NetDebitForeign * rate, 2, MidpointRounding.AwayFromZero));

                        // If either sum is zero there is nothing to balance against, and the
                        // detail keeps its value.
                        if (documentSumDebitLocal != 0 && documentSumDebitLocalAmtRecalc != 0)
                        {

                            if (!object.Equals(documentSumDebitLocal, documentSumDebitLocalAmtRecalc))
                            {
                                // Example: stored cumulative 15.00 against converted cumulative
                                // 15.02 gives a difference of -0.02, so NetDebitLocal is raised by
                                // 0.02.
                                decimal debitDifference = documentSumDebitLocal - documentSumDebitLocalAmtRecalc;

                                // Written through SetMemberValue by property name rather than
                                // through the calculator's own SetValue.
                                obj.SetMemberValue("NetDebitLocal", obj.NetDebitLocal - debitDifference);

                            }

                        }

                }
            }
        }
    }


    /// <summary>
    /// Mirror of the debit calculator for NetCreditLocal, with the same rate-to-1 flag,
    /// cumulative-by-Pos sums and rounding-gap correction applied to the credit side.
    /// </summary>
    public class NetCreditLocalAmountCalculator : CurrencyCalculator
    {
        bool _allowRecalculateOnOne;
        protected override void OnObjectChanged(IObjectSpace os, NotifyEvaluateEventArgs e)
        {
            if (e.Object is Journal && e.PropertyName == "CurrencyRate")
            {
                // True only for a change from a rate other than 1 to exactly 1, so that step still
                // gets one reconciliation pass.
                _allowRecalculateOnOne = ((decimal)e.OldValue != 1 && (decimal)e.NewValue == 1) ? true : false;
                foreach (JournalDetail detail in ((Journal)e.Object).Details)
                    RecalculateDifference(detail);
            }
            else
            {
                base.OnObjectChanged(os, e);
            }
        }


        protected override void SetValue(object subject, object value)
        {
            base.SetValue(subject, value);
            JournalDetail journalDetail = subject as JournalDetail;
            RecalculateDifference(journalDetail);

        }

        private void RecalculateDifference(JournalDetail obj)
        {
            if (((IMasterDetailObject)obj).MasterObject != null && ((IMasterDetailObject)obj).MasterObject is IMultiCurrency)
            {
                var rate = (((IMasterDetailObject)obj).MasterObject as IMultiCurrency).CurrencyRate;

                    if (rate != 1 || (rate == 1 && _allowRecalculateOnOne))
                    {
                        decimal documentSumCreditLocal = 0;
                        decimal documentSumCreditLocalAmtRecalc = 0;

                        documentSumCreditLocal = ((IMasterDetailObject)obj).MasterObject.DetailsCollection.Cast<JournalDetail>().Where(o => o.GLAccount != null && o.NetCreditLocal != 0 && o.Pos <= obj.Pos).Sum(o => o.NetCreditLocal);
                        // Each foreign credit is converted at the current rate and rounded to two
                        // decimals, midpoint away from zero, before summing.
                        documentSumCreditLocalAmtRecalc = ((IMasterDetailObject)obj).MasterObject.DetailsCollection.Cast<JournalDetail>().Where(o => o.GLAccount != null && o.NetCreditLocal != 0 && o.Pos <= obj.Pos).Sum(o => AdjustmentHelper.RoundUp(o.NetCreditForeign * rate, 2, MidpointRounding.AwayFromZero));
                        
                        if (documentSumCreditLocal != 0 && documentSumCreditLocalAmtRecalc != 0)
                        {

                            if (!object.Equals(documentSumCreditLocal, documentSumCreditLocalAmtRecalc))
                            {
                                // A positive difference means the stored credits run ahead of the
                                // converted ones, so this detail's credit is reduced by that
                                // amount.
                                decimal creditDifference = documentSumCreditLocal - documentSumCreditLocalAmtRecalc;

                                obj.SetMemberValue("NetCreditLocal", obj.NetCreditLocal - creditDifference);

                            }
                        }

                }
            }
        }
    }


    /// <summary>
    /// Re-runs the base Update on every detail of a journal whose CurrencyRate changed. Other
    /// changes go to the base handler.
    /// </summary>
    public class JournalDetailLocalAmountCalculator : PelriNo.Calculators.CurrencyCalculator
    {

        protected override void OnObjectChanged(IObjectSpace os, NotifyEvaluateEventArgs e)
        {
            if (e.Object is Journal && e.PropertyName == "CurrencyRate")
            {
                foreach (JournalDetail jd in ((Journal)e.Object).Details)
                {
                    Update(jd);
                }

            }
            else
            {
                base.OnObjectChanged(os, e);
            }
        }




    }

    /// <summary>
    /// SGST share of TaxDebit in proportion to the SGST and CGST rates. Example: SGST 9 and CGST 9
    /// with TaxDebit 180 gives 180 * 9 / 18 = 90. The share is zero when the SGST rate is not
    /// positive.
    /// </summary>
    public class SgstDebitCalculator : PelriNo.Calculators.CurrencyCalculator
    {
        public SgstDebitCalculator()
            : base($"IIf(TaxCode.SGST > 0, TaxDebit * TaxCode.SGST / (TaxCode.SGST + TaxCode.CGST), 0m)")
        {
        }
    }

    /// <summary>
    /// CGST is the remainder of TaxDebit after SgstDebit rather than its own proportion, so SGST
    /// plus CGST always adds back to TaxDebit with no rounding drift. It therefore needs SgstDebit
    /// to be current first.
    /// </summary>
    public class CgstDebitCalculator : PelriNo.Calculators.CurrencyCalculator
    {
        public CgstDebitCalculator()
            : base($"IIf(TaxCode.CGST > 0, TaxDebit - SgstDebit, 0m)")
        {
        }
    }

    /// <summary>
    /// IGST takes the whole TaxDebit when the tax code has a positive IGST rate, otherwise zero.
    /// </summary>
    public class IgstDebitCalculator : PelriNo.Calculators.CurrencyCalculator
    {
        public IgstDebitCalculator()
            : base($"IIf(TaxCode.IGST > 0, TaxDebit, 0m)")
        {
        }
    }
    /// <summary>
    /// Same proportional SGST split as for TaxDebit, applied to the local-currency TaxDebitLocal.
    /// </summary>
    public class SgstDebitLocalCalculator : PelriNo.Calculators.CurrencyCalculator
    {
        public SgstDebitLocalCalculator()
            : base($"IIf(TaxCode.SGST > 0, TaxDebitLocal * TaxCode.SGST / (TaxCode.SGST + TaxCode.CGST), 0m)")
        {
        }
    }

    /// <summary>
    /// Remainder of TaxDebitLocal after SgstDebitLocal, keeping the local split summing to the
    /// local tax amount.
    /// </summary>
    public class CgstDebitLocalCalculator : PelriNo.Calculators.CurrencyCalculator
    {
        public CgstDebitLocalCalculator()
            : base($"IIf(TaxCode.CGST > 0, TaxDebitLocal - SgstDebitLocal, 0m)")
        {
        }
    }

    public class IgstDebitLocalCalculator : PelriNo.Calculators.CurrencyCalculator
    {
        public IgstDebitLocalCalculator()
            : base($"IIf(TaxCode.IGST > 0, TaxDebitLocal, 0m)")
        {
        }
    }

    /// <summary>
    /// Credit-side counterpart of the SGST split, using TaxCredit.
    /// </summary>
    public class SgstCreditCalculator : PelriNo.Calculators.CurrencyCalculator
    {
        public SgstCreditCalculator()
            : base($"IIf(TaxCode.SGST > 0, TaxCredit * TaxCode.SGST / (TaxCode.SGST + TaxCode.CGST), 0m)")
        {
        }
    }

    /// <summary>
    /// Remainder of TaxCredit after SgstCredit when the CGST rate is positive.
    /// </summary>
    public class CgstCreditCalculator : PelriNo.Calculators.CurrencyCalculator
    {
        public CgstCreditCalculator()
            : base($"IIf(TaxCode.CGST > 0, TaxCredit - SgstCredit, 0m)")
        {
        }
    }

    public class IgstCreditCalculator : PelriNo.Calculators.CurrencyCalculator
    {
        public IgstCreditCalculator()
            : base($"IIf(TaxCode.IGST > 0, TaxCredit, 0m)")
        {
        }
    }

    /// <summary>
    /// Proportional SGST split of the local credit tax amount TaxCreditLocal.
    /// </summary>
    public class SgstCreditLocalCalculator : PelriNo.Calculators.CurrencyCalculator
    {
        public SgstCreditLocalCalculator()
            : base($"IIf(TaxCode.SGST > 0, TaxCreditLocal * TaxCode.SGST / (TaxCode.SGST + TaxCode.CGST), 0m)")
        {
        }
    }

    /// <summary>
    /// CGST local credit is TaxCreditLocal minus SgstCreditLocal, so both parts add back to the
    /// total.
    /// </summary>
    public class CgstCreditLocalCalculator : PelriNo.Calculators.CurrencyCalculator
    {
        public CgstCreditLocalCalculator()
            : base($"IIf(TaxCode.CGST > 0, TaxCreditLocal - SgstCreditLocal, 0m)")
        {
        }
    }

    /// <summary>
    /// Whole TaxCreditLocal goes to IGST when its rate is positive.
    /// </summary>
    public class IgstCreditLocalCalculator : PelriNo.Calculators.CurrencyCalculator
    {
        public IgstCreditLocalCalculator()
            : base($"IIf(TaxCode.IGST > 0, TaxCreditLocal, 0m)")
        {
        }

    }

}
