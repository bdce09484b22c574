/*
 * A multi-payment line that takes its currency, rate and default description from the linked
 * customer deposit. When no deposit is set, it falls back to local currency, rate 1 and no
 * description. Assigning Deposit also makes that deposit the payment owner.
 */
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using PelriNo.BO.Maint;
using PelriNo.BO.MultiPayment;
using PelriNo.Sys.Security;
using PelriNo.BO.Base;

namespace PelriNo.BO.AR {
    [XafDisplayName("Customer Deposit Multi-Payment")]

    [SalesPermissions()]
    [ManagerPermissions("Navigate;Read")]
    public class DebtorDepositPaymentMethod : PaymentMethod {
        private DebtorDeposits _Deposit;

        public DebtorDepositPaymentMethod(Session session)
            : base(session) {
        }

        /// <summary>
        /// The association name must match the one on DebtorDeposits so XPO links both ends.
        /// </summary>
        [Association("DebtorDeposits-MultiPayments")]
        public DebtorDeposits Deposit {
            get {
                return _Deposit;
            }
            set {
                SetPropertyValue<DebtorDeposits>("Deposit", ref _Deposit, value);
            }
        }

        protected override Currencies GetCurrency() {
            return Deposit == null ? Currencies.GetLocalCurrency(Session) : Deposit.Currency;
        }

        protected override decimal GetCurrencyRate() {
            return Deposit == null ? 1 : Deposit.CurrencyRate;
        }

        protected override string GetDefaultDescription() {
            return Deposit == null ? null : Deposit.DebtorName;
        }

        /// <summary>
        /// Runs after the base handler, so whenever Deposit changes, PaymentOwner follows it,
        /// including to null.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue) {
            base.OnChanged(propertyName, oldValue, newValue);
            if (propertyName == "Deposit") {
                PaymentOwner = Deposit;
            }
        }
    }

    

}
