/*
 * Withholding-VAT line of an AR match. It ties a WVat code to a payment, derives the VAT amount
 * from the code's rate, and converts payment and VAT into local currency at save time. Payment,
 * WVatAmount, MatchedData and PaymentOwner come from the MatchedDataByWVat base. This class adds
 * the AR-typed link and mirrors the base MatchedData into it.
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

    [XafDisplayName("AR Matched Data By WVat")]
    [ImageName("Info")]
    [Persistent("ARMatchedByWVat")]
    public class ARMatchedDataByWVat : MatchedDataByWVat
    {
        public ARMatchedDataByWVat(Session session) : base(session)
        {
        }

        #region Mandatory Fields

        [VisibleInListView(false)]
        [Persistent("ARMatchedId")]
        [Association("ARMatchedData-ARMatchedDataByWVat")]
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
        /// Only active codes flagged as WVat with a creditable account are offered, the opposite
        /// filter to the WTax line.
        /// </summary>
        [Persistent("PayForWVatCodeId")]
        [DataSourceCriteria("IsActive = True And IsWVat = True And Not IsNull(CreditableAccount)")]
        [XafDisplayName("WVat Code")]
        [RuleRequiredField]
        public WTaxCodes PayForWVatCode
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
                // A change of code or payment recomputes WVatAmount as rate times payment, rounded
                // to two places with midpoints away from zero. For example, a rate of 0.12 on 500
                // gives 60. Without a code, the earlier amount is kept.
                if (propertyName == "PayForWVatCode" || propertyName == "Payment")
                {
                    if (PayForWVatCode != null)
                        WVatAmount = (PayForWVatCode.Rate * Payment).RoundUp(2, MidpointRounding.AwayFromZero);
                }
                else if (propertyName == "MatchedData")
                    ARMatchedData = MatchedData == null ? null : Session.QueryInTransaction<ARMatchedData>()
                        .FirstOrDefault(o => o.Id == MatchedData.Id);
            }
        }

        protected override void OnSaving()
        {
            // Conversion runs before base.OnSaving. When the owner or its document is missing, the
            // local fields are left untouched.
            if (PaymentOwner != null && PaymentOwner.Doc != null)
            {
                if (PaymentOwner.Doc.CurrencyRate != decimal.One)
                {
                    PaymentLocal = (Payment * PaymentOwner.Doc.CurrencyRate).RoundUp(2, MidpointRounding.AwayFromZero);
                    WVatAmountLocal = (WVatAmount * PaymentOwner.Doc.CurrencyRate).RoundUp(2, MidpointRounding.AwayFromZero);
                }
                else
                {
                    // A rate of exactly one copies the values unrounded. Any other rate multiplies
                    // and rounds, so 100 at 4.2 gives 420.
                    PaymentLocal = Payment;
                    WVatAmountLocal = WVatAmount;
                }
            }

            base.OnSaving();
        }

        #endregion Override Method
    }
}
