/*
 * Links one multi-payment line to a cash purchase. The line takes its currency, exchange rate and
 * default description from the purchase it belongs to. While no purchase is set, it falls back to
 * the local currency, a rate of 1 and no description. Assigning the purchase also assigns the same
 * object to PaymentOwner through the change hook.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using PelriNo.BO.Maint;
using PelriNo.Sys;
using PelriNo.Sys.Security;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;
using PelriNo.BO.AP;
using PelriNo.BO.MultiPayment;
using PaymentMethod = PelriNo.BO.MultiPayment.PaymentMethod;
using PelriNo.BO.Purchase;

namespace PelriNo.BO.Purchase
{
    [DefaultListViewOptions(true, NewItemRowPosition.Bottom)]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    [XafDisplayName("Cash Purchase Multi-Payment")]
    public class CPPaymentMethod : PelriNo.BO.MultiPayment.PaymentMethod
    {
        public CPPaymentMethod(Session session) : base(session) { }

        private CashPurchases _CashPurchases;
        /// <summary>
        /// XPO pairs the two ends of a relationship by this association name, so it must match the
        /// name used on the other end.
        /// </summary>
        [Association("CP-MultiPayments")]
        public CashPurchases CashPurchases
        {
            get { return _CashPurchases; }
            set { SetPropertyValue(nameof(CashPurchases), ref _CashPurchases, value); }
        }

        protected override Currencies GetCurrency()
        {
            // Without an owning purchase, the currency comes from the local currency available to
            // this object's session.
            return (this.CashPurchases == null) ? Currencies.GetLocalCurrency(this.Session) : this.CashPurchases.Currency;
        }
        protected override decimal GetCurrencyRate()
        {
            // A rate of 1 goes with the local-currency fallback above, so amounts convert
            // unchanged when no purchase is set.
            return (this.CashPurchases == null) ? 1 : this.CashPurchases.CurrencyRate;
        }
        protected override string GetDefaultDescription()
        {
            return (this.CashPurchases == null) ? null : this.CashPurchases.CreditorName;
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // Keeps PaymentOwner pointing at the same object as CashPurchases, including null when
            // the purchase is cleared.
            if (propertyName == "CashPurchases")
            {
                this.PaymentOwner = this.CashPurchases;
            }
        }
    }
}
