/*
 * Records a withholding-tax line against a matched AP payment, building on MatchedDataByWTax.
 * Editing the WTax code or Payment recomputes WTaxAmount from the code's rate. Changing the base
 * MatchedData resolves the typed APMatchedData parent. On save, Payment and WTaxAmount are
 * converted to local currency with the owning document's CurrencyRate. Values are held in XPO's
 * named property storage rather than in fields.
 */
using System.ComponentModel;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using PelriNo.Base;
using DevExpress.ExpressApp.DC;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Model;
using PelriNo.Sys.Security;
using DevExpress.Utils;
using DevExpress.ExpressApp.Editors;
using PelriNo.Common;
using PelriNo.BO.Others;
using PelriNo.Interfaces;
using PelriNo.BO.WTax;
using DevExpress.ExpressApp;
using PelriNo.BO.GL;
using DevExpress.ExpressApp.ConditionalAppearance;

namespace PelriNo.BO.AP
{
    [XafDisplayName("AP Matched Data By WTax")]
    [Persistent("APMatchedByWTax")]
    [ImageName("Info")]
    public class APMatchedDataByWTax : MatchedDataByWTax
    {
        public APMatchedDataByWTax(Session session) : base(session) { }

        /// <summary>
        /// Typed side of the APMatchedData-APMatchedDataByWTax association; OnChanged keeps it in
        /// step with the base MatchedData.
        /// </summary>
        [VisibleInListView(false)]
        [Persistent("APMatchedId"), Association("APMatchedData-APMatchedDataByWTax")]
        public APMatchedData APMatchedData
        {
            get { return GetPropertyValue<APMatchedData>("APMatchedData"); }
            set { SetPropertyValue<APMatchedData>("APMatchedData", value); }
        }

        /// <summary>
        /// Read-only in the UI; OnSaving fills it.
        /// </summary>
        [Persistent("APAmountLocal")]
        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        public decimal PaymentLocal
        {
            get { return GetPropertyValue<decimal>("PaymentLocal"); }
            set { SetPropertyValue<decimal>("PaymentLocal", value); }
        }

        /// <summary>
        /// Required, and limited to active non-WVat codes that have a payable account, so a chosen
        /// code always has an account to post to.
        /// </summary>
        [Persistent("PayForWTaxCodeId")]
        [XafDisplayName("WTax Code")]
        [DataSourceCriteria("IsActive = True And Not IsNull(PayableAccount) And IsWVat = False")]
        [RuleRequiredField]
        public WTaxCodes PayForWTaxCode
        {
            get { return GetPropertyValue<WTaxCodes>("PayForWTaxCode"); }
            set { SetPropertyValue<WTaxCodes>("PayForWTaxCode", value); }
        }

        /// <summary>
        /// NonCloneable keeps a cloned row from pointing at the same payment detail.
        /// </summary>
        [Browsable(false)]
        [Persistent("PaymentDetailId")]
        [NonCloneable]
        public PaymentDetail PaymentDetail
        {
            get { return GetPropertyValue<PaymentDetail>("PaymentDetail"); }
            set { SetPropertyValue<PaymentDetail>("PaymentDetail", value); }
        }

        #region "Events"


        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // Changes raised while loading or saving are ignored, so stored WTaxAmount and
            // APMatchedData are not recomputed from partly loaded data.
            if (IsLoading == false)
            {
                if (IsSaving == false)
                {
                    if (propertyName == "PayForWTaxCode" || propertyName == "Payment")
                    {
                        if (PayForWTaxCode != null)
                            WTaxAmount = AdjustmentHelper.RoundUp(PayForWTaxCode.Rate * Payment);
                    }
                    else if (propertyName == "MatchedData")
                        APMatchedData = MatchedData == null ? null : Session.QueryInTransaction<APMatchedData>().Where(o => o.Id == MatchedData.Id).FirstOrDefault();

                }
            }
        }

        /// <summary>
        /// Local values are set before base.OnSaving so they are stored in this save. At rate 1
        /// they are copied unrounded. Otherwise Payment 100 at 4.25 becomes RoundUp(425). Without
        /// an owner or owner Doc they are left unchanged.
        /// </summary>
        protected override void OnSaving()
        {
            if (PaymentOwner != null)
            {
                if (PaymentOwner.Doc != null)
                {
                    if (PaymentOwner.Doc.CurrencyRate != 1)
                    {
                        PaymentLocal = AdjustmentHelper.RoundUp(Payment * (PaymentOwner.Doc.CurrencyRate));
                        WTaxAmountLocal = AdjustmentHelper.RoundUp(WTaxAmount * (PaymentOwner.Doc.CurrencyRate));
                    }
                    else
                    {
                        PaymentLocal = Payment;
                        WTaxAmountLocal = WTaxAmount;
                    }
                }

            }
            base.OnSaving();
        }
        #endregion
    }
}
