using System;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.ExpressApp;

namespace PelriNo.Calculators.MasterCalculators
{
    /// <summary>
    /// Calculates the <c>SubAmountLocal</c> field value of a master type object. 
    /// This is determined according to a <c>DetailsCollection</c> according to <c>IMasterObject</c> interface.
    /// </summary>
    public class SubtotalAmountLocalCalculator : TotalAmountCalculatorBase
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SubtotalAmountLocalCalculator"/> class.
        /// </summary>
        public SubtotalAmountLocalCalculator()
            : base("SubAmountLocal")
        {
        }
        #endregion

        #region Protected members
        /// <summary>
        /// Sets value for the member.
        /// </summary>
        /// <param name="subject">The subject.</param>
        /// <param name="value">The value.</param>
        protected override void SetValue(object subject, object value)
        {
            // The summed local amount is written through the base first, so the detail correction
            // below runs after the master total is already set and does not flow back into it in
            // this call.
            base.SetValue(subject, value);
            // Rounded Amount Adjustment
            if (subject is PelriNo.Interfaces.IMultiCurrency && subject is PelriNo.Interfaces.IMasterObject)
            {
                // A rate of exactly 1 means local and document amounts are equal, so there is no
                // rounding difference to correct.
                decimal rate = ((PelriNo.Interfaces.IMultiCurrency)subject).CurrencyRate;
                if (rate != 1)
                {
                    // The line to correct is the one with the highest Pos among lines that have a
                    // GL account and a non-zero local subtotal; lines failing that filter are
                    // never adjusted and never counted.
                    var highestPosRecord = ((PelriNo.Interfaces.IMasterObject)subject).DetailsCollection.Cast<PelriNo.BO.ITaxableAccountDetailItem>()
                        .Where(o => o.GLAccount != null && o.SubAmountLocal != 0)
                        .OrderByDescending(o => o.Pos)
                        .FirstOrDefault();
                    // Only detail types that implement IAmountLocalAdjustment accept the
                    // correction; otherwise local amounts are left as they are.
                    if (highestPosRecord != null && highestPosRecord is PelriNo.Interfaces.IAmountLocalAdjustment)
                    {
                        decimal amountLocalSum = 0;
                        decimal recomputedLocalSum = 0;
                        // Both sums use the same filter as the line chosen above, so the
                        // difference is spread over exactly the lines that could have produced it.
                        amountLocalSum = ((PelriNo.Interfaces.IMasterObject)subject).DetailsCollection.Cast<PelriNo.BO.ITaxableAccountDetailItem>()
                            .Where(o => o.GLAccount != null && o.SubAmountLocal != 0).Sum(o => o.SubAmountLocal);
                        // Each line's SubAmount is converted and rounded to two places, half away
                        // from zero. Example: 10.005 rounds to 10.01 and -10.005 to -10.01.
                        recomputedLocalSum = ((PelriNo.Interfaces.IMasterObject)subject).DetailsCollection.Cast<PelriNo.BO.ITaxableAccountDetailItem>()
                            .Where(o => o.GLAccount != null && o.SubAmountLocal != 0).Sum(o => PelriNo.Common.AdjustmentHelper.RoundUp(o.SubAmount * rate, 2, System.MidpointRounding.AwayFromZero));

                        // If either sum is zero there is nothing meaningful to compare, so no line
                        // is touched.
                        if (amountLocalSum != 0 && recomputedLocalSum != 0)
                        {
                            // Object.Equals compares two boxed decimals by value, so 1.10 and 1.1
                            // count as equal.
                            if (!Object.Equals(amountLocalSum, recomputedLocalSum))
                            {
                                // Example: stored local sum 100.03, recomputed sum 100.00, adj
                                // 0.03, so the last line's SubAmountLocal drops by 0.03 and the
                                // lines then add up to the recomputed sum.
                                decimal adj = amountLocalSum - recomputedLocalSum;
                                (highestPosRecord as XPBaseObject).SetMemberValue("SubAmountLocal", highestPosRecord.SubAmountLocal - adj);
                            }

                        }
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Calculates the <c>TaxAmount</c> field value of a master type object. 
    /// This is determined according to a <c>DetailsCollection</c> according to <c>IMasterObject</c> interface.
    /// </summary>
    public class TaxTotalAmountCalculator : TotalAmountCalculatorBase
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="TaxTotalAmountCalculator"/> class.
        /// </summary>
        public TaxTotalAmountCalculator()
            : base("TaxAmount")
        {
        }
        #endregion
    }

    /// <summary>
    /// Calculates the <c>TaxAmountLocal</c> field value of a master type object. 
    /// This is determined according to a <c>DetailsCollection</c> according to <c>IMasterObject</c> interface.
    /// </summary>
    public class TaxTotalAmountLocalCalculator : TotalAmountCalculatorBase
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="TaxTotalAmountLocalCalculator"/> class.
        /// </summary>
        public TaxTotalAmountLocalCalculator()
            : base("TaxAmountLocal")
        {
        }
        #endregion
    }

    /// <summary>
    /// Calculates the <c>WTaxAmount</c> field value of a master type object. 
    /// This is determined according to a <c>DetailsCollection</c> according to <c>IMasterObject</c> interface.
    /// </summary>
    public class WTaxTotalAmountCalculator : TotalAmountCalculatorBase
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="WTaxTotalAmountCalculator"/> class.
        /// </summary>
        public WTaxTotalAmountCalculator()
            : base("WTaxAmount")
        {
        }
        #endregion
    }

    /// <summary>
    /// Calculates the <c>WTaxAmountLocal</c> field value of a master type object. 
    /// This is determined according to a <c>DetailsCollection</c> according to <c>IMasterObject</c> interface.
    /// </summary>
    public class WTaxTotalAmountLocalCalculator : TotalAmountCalculatorBase
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="WTaxTotalAmountLocalCalculator"/> class.
        /// </summary>
        public WTaxTotalAmountLocalCalculator()
            : base("WTaxAmountLocal")
        {
        }
        #endregion
    }

    /// <summary>
    /// Calculates the <c>WVatAmount</c> field value of a master type object. 
    /// This is determined according to a <c>DetailsCollection</c> according to <c>IMasterObject</c> interface.
    /// </summary>
    public class WVatTotalAmountCalculator : TotalAmountCalculatorBase
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="WVatTotalAmountCalculator"/> class.
        /// </summary>
        public WVatTotalAmountCalculator()
            : base("WVatAmount")
        {
        }
        #endregion
    }

    /// <summary>
    /// Calculates the <c>WVatAmountLocal</c> field value of a master type object. 
    /// This is determined according to a <c>DetailsCollection</c> according to <c>IMasterObject</c> interface.
    /// </summary>
    public class WVatTotalAmountLocalCalculator : TotalAmountCalculatorBase
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="WVatTotalAmountLocalCalculator"/> class.
        /// </summary>
        public WVatTotalAmountLocalCalculator()
            : base("WVatAmountLocal")
        {
        }
        #endregion
    }

    /// <summary>
    /// Calculates the <c>NetAmount</c> field value of a master type object. 
    /// This is determined according to a <c>DetailsCollection</c> according to <c>IMasterObject</c> interface.
    /// </summary>
    public class NetTotalAmountCalculator : TotalAmountCalculatorBase
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="NetTotalAmountCalculator"/> class.
        /// </summary>
        public NetTotalAmountCalculator()
            : base("NetAmount")
        {
        }
        #endregion
    }

     /// <summary>
    /// Calculates the <c>NetAmountLocal</c> field value of a master type object. 
    /// This is determined according to a <c>DetailsCollection</c> according to <c>IMasterObject</c> interface.
    /// </summary>
    public class NetTotalAmountLocalCalculator : TotalAmountCalculatorBase
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="NetTotalAmountLocalCalculator"/> class.
        /// </summary>
        public NetTotalAmountLocalCalculator()
            : base("NetAmountLocal")
        {
        }
        #endregion

        #region Protected members
        /// <summary>
        /// Same last-line rounding correction as the SubAmountLocal total, applied to
        /// NetAmountLocal instead.
        /// </summary>
        protected override void SetValue(object subject, object value)
        {
            // The master total is set before the detail line is adjusted.
            base.SetValue(subject, value);
            // Rounded Amount Adjustment
            if (subject is PelriNo.Interfaces.IMultiCurrency && subject is PelriNo.Interfaces.IMasterObject)
            {
                decimal rate = ((PelriNo.Interfaces.IMultiCurrency)subject).CurrencyRate;
                // No correction when the currency rate is 1.
                if (rate != 1)
                {
                    // Chooses the highest-Pos line with a GL account and non-zero NetAmountLocal
                    // as the one that absorbs the difference.
                    var highestPosRecord = ((PelriNo.Interfaces.IMasterObject)subject).DetailsCollection.Cast<PelriNo.BO.ITaxableAccountDetailItem>()
                        .Where(o => o.GLAccount != null && o.NetAmountLocal != 0)
                        .OrderByDescending(o => o.Pos)
                        .FirstOrDefault();
                    // The correction is applied only when that line implements
                    // IAmountLocalAdjustment.
                    if (highestPosRecord != null && highestPosRecord is PelriNo.Interfaces.IAmountLocalAdjustment)
                    {
                        decimal amountLocalSum = 0;
                        decimal recomputedLocalSum = 0;
                        amountLocalSum = ((PelriNo.Interfaces.IMasterObject)subject).DetailsCollection.Cast<PelriNo.BO.ITaxableAccountDetailItem>()
                            .Where(o => o.GLAccount != null && o.NetAmountLocal != 0).Sum(o => o.NetAmountLocal);
                        // Each line's NetAmount is converted at the master rate and rounded to two
                        // places, half away from zero, before summing.
                        recomputedLocalSum = ((PelriNo.Interfaces.IMasterObject)subject).DetailsCollection.Cast<PelriNo.BO.ITaxableAccountDetailItem>()
                            .Where(o => o.GLAccount != null && o.NetAmountLocal != 0).Sum(o => PelriNo.Common.AdjustmentHelper.RoundUp(o.NetAmount * rate, 2, System.MidpointRounding.AwayFromZero));

                        // Both sums must be non-zero before any line is changed.
                        if (amountLocalSum != 0 && recomputedLocalSum != 0)
                        {
                            if (!Object.Equals(amountLocalSum, recomputedLocalSum))
                            {
                                // Example: local sum 250.02, recomputed sum 250.00, adj 0.02, so
                                // the chosen line's NetAmountLocal is reduced by 0.02.
                                decimal adj = amountLocalSum - recomputedLocalSum;
                                (highestPosRecord as XPBaseObject).SetMemberValue("NetAmountLocal", highestPosRecord.NetAmountLocal - adj);
                            }

                        }
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Calculates the <c>ServiceAmount</c> field value of a master type object. 
    /// This is determined according to a <c>DetailsCollection</c> according to <c>IMasterObject</c> interface.
    /// </summary>
    public class TotalServiceAmountCalculator : TotalAmountCalculatorBase
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="TotalServiceAmountCalculator"/> class.
        /// </summary>
        public TotalServiceAmountCalculator()
            : base("ServiceAmount")
        {
        }
        #endregion
    }

    /// <summary>
    /// Calculates the <c>ServiceAmountLocal</c> field value of a master type object. 
    /// This is determined according to a <c>DetailsCollection</c> according to <c>IMasterObject</c> interface.
    /// </summary>
    public class TotalServiceAmountLocalCalculator : TotalAmountCalculatorBase
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="TotalServiceAmountLocalCalculator"/> class.
        /// </summary>
        public TotalServiceAmountLocalCalculator()
            : base("ServiceAmountLocal")
        {
        }
        #endregion
    }

    /// <summary>
    /// Calculates the <c>SgstAmount</c> field value of a master type object. 
    /// This is determined according to a <c>DetailsCollection</c> according to <c>IMasterObject</c> interface.
    /// </summary>
    public class SgstTotalAmountCalculator : TotalAmountCalculatorBase
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SgstTotalAmountCalculator"/> class.
        /// </summary>
        public SgstTotalAmountCalculator()
            : base("SgstAmount")
        {
        }
        #endregion
    }

    /// <summary>
    /// Calculates the <c>SgstAmountLocal</c> field value of a master type object. 
    /// This is determined according to a <c>DetailsCollection</c> according to <c>IMasterObject</c> interface.
    /// </summary>
    public class SgstTotalAmountLocalCalculator : TotalAmountCalculatorBase
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SgstTotalAmountLocalCalculator"/> class.
        /// </summary>
        public SgstTotalAmountLocalCalculator()
            : base("SgstAmountLocal")
        {
        }
        #endregion
    }

    /// <summary>
    /// Calculates the <c>CgstAmount</c> field value of a master type object. 
    /// This is determined according to a <c>DetailsCollection</c> according to <c>IMasterObject</c> interface.
    /// </summary>
    public class CgstTotalAmountCalculator : TotalAmountCalculatorBase
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="CgstTotalAmountCalculator"/> class.
        /// </summary>
        public CgstTotalAmountCalculator()
            : base("CgstAmount")
        {
        }
        #endregion
    }

    /// <summary>
    /// Calculates the <c>CgstAmountLocal</c> field value of a master type object. 
    /// This is determined according to a <c>DetailsCollection</c> according to <c>IMasterObject</c> interface.
    /// </summary>
    public class CgstTotalAmountLocalCalculator : TotalAmountCalculatorBase
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="CgstTotalAmountLocalCalculator"/> class.
        /// </summary>
        public CgstTotalAmountLocalCalculator()
            : base("CgstAmountLocal")
        {
        }
        #endregion
    }

    /// <summary>
    /// Calculates the <c>IgstAmount</c> field value of a master type object. 
    /// This is determined according to a <c>DetailsCollection</c> according to <c>IMasterObject</c> interface.
    /// </summary>
    public class IgstTotalAmountCalculator : TotalAmountCalculatorBase
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="IgstTotalAmountCalculator"/> class.
        /// </summary>
        public IgstTotalAmountCalculator()
            : base("IgstAmount")
        {
        }
        #endregion
    }

    /// <summary>
    /// Calculates the <c>IgstAmountLocal</c> field value of a master type object. 
    /// This is determined according to a <c>DetailsCollection</c> according to <c>IMasterObject</c> interface.
    /// </summary>
    public class IgstTotalAmountLocalCalculator : TotalAmountCalculatorBase
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="IgstTotalAmountLocalCalculator"/> class.
        /// </summary>
        public IgstTotalAmountLocalCalculator()
            : base("IgstAmountLocal")
        {
        }
        #endregion
    }

    /// <summary>
    /// Calculates the specific total field value of a master type object. 
    /// This is determined according to a <c>DetailsCollection</c> according to <c>IMasterObject</c> interface.
    /// </summary>
    public abstract class TotalAmountCalculatorBase : SumCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TotalAmountCalculatorBase"/> class.
        /// </summary>
        protected TotalAmountCalculatorBase(string detailValueExpression)
            : base(detailValueExpression)
        {
        }


        /// <summary>
        /// Called when [object changed].
        /// </summary>
        /// <param name="objectSpace">The object space.</param>
        /// <param name="e">The  event.</param>
        protected override void OnObjectChanged(IObjectSpace objectSpace, PelriNo.Sys.NotifyEvaluateEventArgs e)
        {
            base.OnObjectChanged(objectSpace, e);

        }

        /// <summary>
        /// Gets the value for the member.
        /// </summary>
        /// <param name="subject">The subject.</param>
        /// <returns>The value of the member.</returns>
        public override object GetValue(object subject)
        {
            return base.GetValue(subject);
        }

        /// <summary>
        /// Sets value for the member.
        /// </summary>
        /// <param name="subject">The subject.</param>
        /// <param name="value">The value.</param>
        protected override void SetValue(object subject, object value)
        {
            // The value is written through the member metadata and then the member is refreshed by
            // name, so dependants see the new total.
            DevExpress.ExpressApp.DC.IMemberInfo mi = MemberInfo;
            mi.SetValue(subject, value);
            RefreshMember(subject, mi.Name);
        }

        /// <summary>
        /// Retrieves the metadata for the collection that provides values for calculation.
        /// </summary>
        /// <returns>The <c>IMemberInfo</c> object.</returns>
        protected override DevExpress.ExpressApp.DC.IMemberInfo GetSumCollectionMember()
        {
            // Totals are summed over whichever collection holds ITaxableAccountDetailItem
            // elements.
            return FindCollectionMemberByType(typeof(PelriNo.BO.ITaxableAccountDetailItem));
        }
    }
}
