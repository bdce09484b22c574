/*
 * Holds one payment line of a cash sale's multi-payment list and gives the PaymentMethod base the
 * currency, exchange rate and default description of the linked CashSales. With no cash sale
 * linked, it falls back to the local currency, a rate of 1 and no description. Setting the link
 * also copies it into PaymentOwner.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO.Base;
using PelriNo.BO.Maint;
using PelriNo.BO.MultiPayment;
using PelriNo.Sys.Security;

namespace PelriNo.BO.Sales
{
    #region Multi-Payment

    [DefaultListViewOptions(true, NewItemRowPosition.Bottom)]
    [SalesPermissions]
    [ManagerPermissions("Navigate;Read")]
    [XafDisplayName("Cash Sales Multi-Payment")]
    public class CSPaymentMethod :

        #region Inheritance...

            PaymentMethod

        #endregion Inheritance...

    {
        #region CTORs...

        public CSPaymentMethod(Session session) : base(session)
        {
        }

        #endregion CTORs...

        #region Properties...

        /// <summary>
        /// This is a two-way XPO association, so the CashSales side holds the matching collection
        /// of these payment lines.
        /// </summary>
        [Association("CS-MultiPayments")]
        public CashSales CashSales
        {
            get { return _CashSales; }
            set { SetPropertyValue(nameof(CashSales), ref _CashSales, value); }
        }

        #endregion Properties...

        #region Fields...

        private CashSales _CashSales;

        #endregion Fields...

        #region Helpers...

        protected override Currencies GetCurrency()
        {
            return CashSales == null ? Currencies.GetLocalCurrency(Session) : CashSales.Currency;
        }

        protected override decimal GetCurrencyRate()
        {
            // A rate of 1 pairs with the local-currency fallback in GetCurrency, so a line with no
            // cash sale converts at par.
            return CashSales == null ? 1 : CashSales.CurrencyRate;
        }

        protected override string GetDefaultDescription()
        {
            return CashSales == null ? null : CashSales.DebtorName;
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            // This runs after the base handling so PaymentOwner follows the current cash sale, and
            // becomes null when the link is cleared.
            if (propertyName == nameof(CashSales)) PaymentOwner = CashSales;
        }

        #endregion Helpers...
    }

    #endregion Multi-Payment
}
