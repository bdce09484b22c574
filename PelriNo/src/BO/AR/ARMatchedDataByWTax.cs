/*
 * Withholding-tax line of an AR match. It ties a tax code to a payment, derives the tax amount
 * from the code's rate, and converts both payment and tax into local currency at save time. The
 * shared fields Payment, WTaxAmount, MatchedData and PaymentOwner come from the MatchedDataByWTax
 * base. This class adds the AR-typed link and keeps it in step with the base MatchedData.
 */
namespace PelriNo.BO.AR
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using DevExpress.ExpressApp.DC;
    using DevExpress.ExpressApp.Model;
    using DevExpress.Persistent.Base;
    using DevExpress.Persistent.Validation;
    using DevExpress.Xpo;
    using PelriNo.BO.GL;
    using PelriNo.Common;
    using PelriNo.Base;
    using PelriNo.BO.WTax;

    [XafDisplayName("AR Matched Data By WTax")]
    [ImageName("Info")]
    [Persistent("ARMatchedByWTax")]
    public class ARMatchedDataByWTax : MatchedDataByWTax
    {
        public ARMatchedDataByWTax(Session session) : base(session)
        {
        }

        #region Mandatory Fields

        [VisibleInListView(false)]
        [Persistent("ARMatchedId")]
        [Association("ARMatchedData-ARMatchedDataByWTax")]
        public ARMatchedData ARMatchedData
        {
            get => GetPropertyValue<ARMatchedData>();
            set => SetPropertyValue(value);
        }

        [Persistent("ARAmountLocal")]
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        public decimal PaymentLocal
        {
            get => GetPropertyValue<decimal>(nameof(PaymentLocal));
            set => SetPropertyValue<decimal>(nameof(PaymentLocal), value);
        }

        /// <summary>
        /// The lookup offers only active, non-WVat codes that have a creditable account, which
        /// keeps this line apart from the WVat variant.
        /// </summary>
        [Persistent("PayForWTaxCodeId")]
        [DataSourceCriteria("IsActive = True And Not IsNull(CreditableAccount) And IsWVat = False")]
        [XafDisplayName("WTax Code")]
        [RuleRequiredField]
        public WTaxCodes PayForWTaxCode
        {
            get => GetPropertyValue<WTaxCodes>();
            set => SetPropertyValue(value);
        }

        #endregion

        #region Optional Field

        [Browsable(false)]
        [Persistent("ReceiptDetailId")]
        [NonCloneable]
        public ReceiptDetail ReceiptDetail
        {
            get => GetPropertyValue<ReceiptDetail>();
            set => SetPropertyValue(value);
        }

        #endregion Optional Field

        #region Override Method

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            if (!IsLoading && !IsSaving)
            {
                // Editing either the code or the payment recomputes WTaxAmount as rate times
                // payment, passed through RoundUp to two places with midpoints away from zero. For
                // example, a rate of 0.05 on a payment of 250 gives 12.5. With no code selected,
                // the previous tax amount stays.
                if (propertyName == "PayForWTaxCode" || propertyName == "Payment")
                {
                    if (PayForWTaxCode != null)
                        WTaxAmount = (PayForWTaxCode.Rate * Payment).RoundUp(2, MidpointRounding.AwayFromZero);
                }
                else if (propertyName == "MatchedData")
                    ARMatchedData = MatchedData == null ? null : Session.QueryInTransaction<ARMatchedData>()
                        .FirstOrDefault(o => o.Id == MatchedData.Id);
            }
        }

        protected override void OnSaving()
        {
            // Local amounts are set just before the base save. With no payment owner or owner
            // document, they keep whatever values they already had.
            if (PaymentOwner != null && PaymentOwner.Doc != null)
            {
                if (PaymentOwner.Doc.CurrencyRate != decimal.One)
                {
                    PaymentLocal = (Payment * PaymentOwner.Doc.CurrencyRate).RoundUp(2, MidpointRounding.AwayFromZero);
                    WTaxAmountLocal = (WTaxAmount * PaymentOwner.Doc.CurrencyRate).RoundUp(2, MidpointRounding.AwayFromZero);
                }
                else
                {
                    // At a rate of exactly one the amounts are copied without rounding. At any
                    // other rate, for example 4.2, a payment of 100 becomes 420 local.
                    PaymentLocal = Payment;
                    WTaxAmountLocal = WTaxAmount;
                }
            }

            base.OnSaving();
        }

        #endregion Override Method
    }

}
