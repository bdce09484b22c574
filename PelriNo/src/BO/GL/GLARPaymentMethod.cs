/*
 * Records one payment line of a multi-payment receipt and keeps the parent Receipt's running cash
 * and cheque totals in step with it. Currency, rate and default description come from the linked
 * Receipt. With no receipt linked, the line falls back to the local currency, a rate of 1 and no
 * description. OnChanged reacts to edits of the payment method or the amount. It reads both totals
 * from the Receipt, takes out the line's old contribution, adds the new one and writes both totals
 * back. Only the "Cash" and "Cheque" methods move a total; any other method leaves both totals
 * unchanged.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO.Maint;
using PelriNo.BO.MultiPayment;
using PelriNo.Sys.Security;

namespace PelriNo.BO.GL
{
    [DefaultListViewOptions(true, NewItemRowPosition.Bottom)]
    [SalesPermissions]
    [ManagerPermissions("Navigate;Read")]
    [XafDisplayName("Multi-Payment")]
    public class GLARPaymentMethod : PaymentMethod
    {
        Receipt _Receipt;
        /// <summary>
        /// Scratch buffers for the out parameters of GetTotalMultiplePaymentAmount. They are
        /// refilled from the Receipt before every adjustment, so whatever they hold between calls
        /// carries no meaning.
        /// </summary>
        decimal TotalCash;
        decimal TotalCheque;

        public GLARPaymentMethod(Session session) : base(session) { }

        [Association("Receipt-MultiPayments")]
        public Receipt Receipt
        {
            get { return _Receipt; }
            set { SetPropertyValue(nameof(Receipt), ref _Receipt, value); }
        }

        protected override Currencies GetCurrency()
        {
            return Receipt == null ? Currencies.GetLocalCurrency(Session) : Receipt.Currency;
        }

        protected override decimal GetCurrencyRate()
        {
            return Receipt == null ? 1 : Receipt.CurrencyRate;
        }

        protected override string GetDefaultDescription()
        {
            return Receipt == null ? null : Receipt.DebtorName;
        }
      
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // PaymentOwner is copied before the IsLoading check, so the owner is set even while
            // the object is being loaded from storage.
            if (propertyName == nameof(Receipt))
            {
                PaymentOwner = Receipt;
            }
            // Returning here while loading means property values read from storage never adjust
            // the receipt totals; only later edits do.
            if (IsLoading)
            {
                return;
            }
            // Switching method moves the current Amount from the old method's total to the new
            // one. For example, a line of 50 switched from Cash to Cheque, with totals of cash 200
            // and cheque 0, leaves cash 150 and cheque 50. Old and new values are matched by their
            // ToString text here, while the Amount branch below matches MethodCode.
            if (propertyName == nameof(PaymentMethodMaintenance) && Receipt != null)
            {
                if (oldValue != null)
                {
                    if (oldValue.ToString() == "Cash")
                    {
                        Receipt.GetTotalMultiplePaymentAmount(out TotalCash, out TotalCheque);
                        TotalCash -= Amount;
                        Receipt.SetTotalMultiplePaymentAmount(TotalCash, TotalCheque);
                    }
                    else if (oldValue.ToString() == "Cheque")
                    {
                        Receipt.GetTotalMultiplePaymentAmount(out TotalCash, out TotalCheque);
                        TotalCheque -= Amount;
                        Receipt.SetTotalMultiplePaymentAmount(TotalCash, TotalCheque);
                    }
                }
                if (newValue != null)
                {
                    if (newValue.ToString() == "Cash")
                    {
                        Receipt.GetTotalMultiplePaymentAmount(out TotalCash, out TotalCheque);
                        TotalCash += Amount;
                        Receipt.SetTotalMultiplePaymentAmount(TotalCash, TotalCheque);
                    }
                    else if (newValue.ToString() == "Cheque")
                    {
                        Receipt.GetTotalMultiplePaymentAmount(out TotalCash, out TotalCheque);
                        TotalCheque += Amount;
                        Receipt.SetTotalMultiplePaymentAmount(TotalCash, TotalCheque);
                    }
                }
            }
            // Changing the amount swaps the old figure for the new one in the current method's
            // total. For example, a Cash line edited from 100 to 150 with a cash total of 300
            // gives 300 - 100 = 200, then 200 + 150 = 350. Nothing changes while no method is set.
            if (propertyName == nameof(Amount) && Receipt != null)
            {
                if (oldValue != null && PaymentMethodMaintenance != null)
                {
                    if (PaymentMethodMaintenance.MethodCode == "Cash")
                    {
                        Receipt.GetTotalMultiplePaymentAmount(out TotalCash, out TotalCheque);
                        // oldValue is unboxed as decimal, so the old amount must arrive as a boxed
                        // decimal or the cast throws.
                        TotalCash -= (decimal)oldValue;
                        Receipt.SetTotalMultiplePaymentAmount(TotalCash, TotalCheque);
                    }
                    else if (PaymentMethodMaintenance.MethodCode == "Cheque")
                    {
                        Receipt.GetTotalMultiplePaymentAmount(out TotalCash, out TotalCheque);
                        TotalCheque -= (decimal)oldValue;
                        Receipt.SetTotalMultiplePaymentAmount(TotalCash, TotalCheque);
                    }
                }
                if (newValue != null && PaymentMethodMaintenance != null)
                {
                    if (PaymentMethodMaintenance.MethodCode == "Cash")
                    {
                        Receipt.GetTotalMultiplePaymentAmount(out TotalCash, out TotalCheque);
                        // Amount already holds the new value when OnChanged runs after
                        // SetPropertyValue, so it is used here in place of newValue.
                        TotalCash += Amount;
                        Receipt.SetTotalMultiplePaymentAmount(TotalCash, TotalCheque);
                    }
                    else if (PaymentMethodMaintenance.MethodCode == "Cheque")
                    {
                        Receipt.GetTotalMultiplePaymentAmount(out TotalCash, out TotalCheque);
                        TotalCheque += Amount;
                        Receipt.SetTotalMultiplePaymentAmount(TotalCash, TotalCheque);
                    }
                }
            }
        }
    }
}
