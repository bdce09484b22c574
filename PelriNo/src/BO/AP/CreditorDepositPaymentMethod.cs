/*
 * A multi-payment line paid against a creditor deposit. Its currency, rate and default description
 * come from the deposit. Without a deposit it falls back to the local currency, a rate of 1 and no
 * description. Changing Deposit also makes that deposit the PaymentOwner.
 */
using DevExpress.Xpo;
using PelriNo.BO.MultiPayment;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using PelriNo.Attributes;
using PelriNo.BO.Maint;
using DevExpress.ExpressApp.Editors;
using PelriNo.Sys.Security;

namespace PelriNo.BO.AP
{
    [XafDisplayName("Supplier Deposit Multi-Payment")] 
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    public class CreditorDepositPaymentMethod : PaymentMethod
    {
        public CreditorDepositPaymentMethod(Session session) : base(session)
        {
        }

        private CreditorDeposits _Deposit;

        /// <summary>
        /// The other end is the deposit's collection of multi-payments under the same association
        /// name.
        /// </summary>
        [Association("CreditorDeposits-MultiPayments")]
        public CreditorDeposits Deposit
        {
            get { return _Deposit; }
            set { SetPropertyValue(nameof(Deposit), ref _Deposit, value); }
        }

        protected override Currencies GetCurrency()
        {
            return Deposit == null ? Currencies.GetLocalCurrency(Session) : Deposit.Currency;
        }

        protected override decimal GetCurrencyRate()
        {
            return Deposit == null ? 1 : Deposit.CurrencyRate;
        }

        protected override string GetDefaultDescription()
        {
            return Deposit == null ? null : Deposit.CreditorName;
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // Runs after the base handling. Clearing Deposit also sets PaymentOwner to null.
            if (propertyName == nameof(Deposit))
            {
                PaymentOwner = Deposit;
            }
        }
    }
}
