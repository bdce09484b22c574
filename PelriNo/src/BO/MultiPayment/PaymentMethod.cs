/*
 * Abstract persistent base for one payment line of a receipt or payment voucher. It holds the
 * deposit GL account, the amount and its local-currency equivalent, a reference, a description and
 * an optional aggregated BankCharges object. OnChanged drives the derived values. Picking
 * DepositTo resets the description and looks up the matching BankAccountSettings to fill the bank
 * charges account and amount. Changing Amount or CurrencyRate recomputes AmountLocal from
 * GetCurrencyRate. The BankCharges object is created on the first write that needs it and copies
 * its currency and rate from PaymentOwner, so subclasses can override the three virtual hooks for
 * currency, rate and default description.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.Persistent.BaseImpl;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Persistent.Base.General;
using DevExpress.ExpressApp.Model;
using PelriNo.Interfaces;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.Helpers;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.DC;
using PelriNo.Common;

namespace PelriNo.BO.MultiPayment
{
    /// <summary>
    /// The abstract class "PaymentMethod" is intended to be inherited by PaymentMethods
    /// </summary>
    [RuleCriteria(DefaultContexts.Save, "Amount > 0", CustomMessageTemplate = "Amount must be greater than zero.", TargetCriteria = "Not IsNull(DepositTo)")]
    public abstract class PaymentMethod : XPBaseObject, IPaymentMethod, ISupportBankCharges, IReferenceSimple
    {
        public PaymentMethod(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Each new object gets a fresh Guid key here, and loaded objects keep their stored Id
            // because XPO runs AfterConstruction only for newly created objects.
            Id = Guid.NewGuid();
        }

        protected virtual Currencies GetCurrency()
        {
            // The session's local currency is the default, and ISupportBankCharges.Currency
            // reports whatever this returns, including any subclass override.
            return Currencies.GetLocalCurrency(Session);
        }

        protected virtual decimal GetCurrencyRate()
        {
            // With the default rate of 1, AmountLocal is just Amount passed through the
            // two-decimal rounding in OnChanged.
            return +1;
        }

        protected virtual string GetDefaultDescription()
        {
            // Because the default is null, choosing a DepositTo clears Description unless a
            // subclass overrides this.
            return null;
        }

        [Key(true)]
        [VisibleInDetailView(false)]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue("Id", ref _Id, value); }
        }

        /// <summary>
        /// Choices are limited to active, non-sub accounts whose SpecialAccount Id is 3, 4 or 5.
        /// ImmediatePostData sends each change straight to OnChanged, so the description and bank
        /// charges refresh while the user is editing.
        /// </summary>
        [ImmediatePostData]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND SpecialAccount.Id In(3, 4, 5)")]
        [RuleRequiredField]
        public GLAccount DepositTo
        {
            get { return _DepositTo; }
            set { SetPropertyValue("DepositTo", ref _DepositTo, value); }
        }

        string _ReferenceNo;
        public string ReferenceNo
        {
            get
            {
                return _ReferenceNo;
            }
            set
            {
                SetPropertyValue("ReferenceNo", ref _ReferenceNo, value);

            }
        }

        string _Description;
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                SetPropertyValue("Description", ref _Description, value);
            }
        }

        Guid _Id;
        decimal _AmountLocal;
        /// <summary>
        /// Normally derived in OnChanged from Amount and GetCurrencyRate, and
        /// AdjustPaymentLocalAmount may shift it to absorb rounding gaps across several lines.
        /// </summary>
        [XafDisplayName("AmtL")]
        [ToolTip("Amount Local")]
        [VisibleInListView(false)]
        public decimal AmountLocal
        {
            get
            {
                return _AmountLocal;
            }
            set
            {
                SetPropertyValue("AmountLocal", ref _AmountLocal, value);

            }
        }

        decimal _Amount;
        public decimal Amount
        {
            get
            {
                return _Amount;
            }
            set
            {
                SetPropertyValue("Amount", ref _Amount, value);

            }
        }

        bool _paymentRequired = false;
        /// <summary>
        /// Indicate that a payment mode is required in the receipt/payment-voucher
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public bool IsPaymentMethodRequired
        {
            get
            {
                try
                {
                    // The CompulsorySelectPaymentMethod system setting is read on every get,
                    // defaulting to false. When it is on, the backing field is also set to true
                    // and keeps that value for this object.
                    var p = SystemData.GetSystemData<bool>(Session, "CompulsorySelectPaymentMethod", false);
                    if (p)
                    {
                        return _paymentRequired = true;
                    }
                    else
                    {
                        return _paymentRequired;
                    }
                }
                catch (ObjectDisposedException)
                {
                    // If the session has been disposed, the setting cannot be read, so the flag
                    // falls back to false.
                    _paymentRequired = false;
                    return _paymentRequired;
                }
            }
            protected set
            {
                _paymentRequired = value;
            }
        }

        GLAccount _DepositTo;
        PaymentMethodMaintenance _paymentMethod;

        /// <summary>
        /// The required rule applies only while IsPaymentMethodRequired is true, which follows the
        /// system setting read in that getter.
        /// </summary>
        [ImmediatePostData]
        [XafDisplayName("Payment Method")]
        [DataSourceCriteria("IsActive = True")]
        [RuleRequiredField(TargetCriteria = "IsPaymentMethodRequired = true")]
        public PaymentMethodMaintenance PaymentMethodMaintenance
        {
            get 
            {
                return _paymentMethod; 
            }
            set { SetPropertyValue("PaymentMethodMaintenance", ref _paymentMethod, value); }
        }


        BankCharges _BankCharges;
        /// <summary>
        /// Aggregated, so the charges object belongs to this payment and is saved and deleted with
        /// it. It is hidden from views because users edit it through BankChargesAmount.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        [Aggregated]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        public BankCharges BankCharges
        {
            get { return _BankCharges; }
            set { SetPropertyValue("BankCharges", ref _BankCharges, value); }
        }

        /// <summary>
        /// This property is a wrapper property to assit entering the bank charges amount
        /// </summary>
        [NonPersistent]
        [ImmediatePostData]
        [EditorAlias("BankChargesPropertyEditor")]
        [XafDisplayName("Bank Charges")]
        [ToolTip("Bank Charges Amount")]
        public decimal BankChargesAmount
        {
            get
            {
                // Reads 0 while no BankCharges exists, so displaying the editor creates nothing.
                if (_BankCharges != null)
                {
                    return _BankCharges.Amount;
                }
                else
                    return 0;
            }
            set
            {
                // Writing creates the BankCharges object on demand, even for a value of 0.
                // GetBankChargesAmount does exactly that whenever DepositTo or Amount changes.
                EnsureBankCharges();
                _BankCharges.Amount = value;
            }
        }

        /// <summary>
        /// Not persisted. New BankCharges copy the owner's currency and rate only when this is set,
        /// and a CurrencyRate change syncs charges in the owner's currency to the owner's rate.
        /// </summary>
        [NonPersistent]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public ISupportBankCharges PaymentOwner
        {
            get
            {
                return _PaymentOwner;
            }
            set
            {
                _PaymentOwner = value;
            }
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // Changes raised while loading from or saving to the database are not user edits, so
            // no derived values are recomputed then.
            if (IsLoading || IsSaving) return;

            if (propertyName == "DepositTo")
            {
                // Description is replaced with the default whenever the deposit account changes,
                // which discards any text typed earlier.
                Description = GetDefaultDescription();
                RaisePropertyChangedEvent("Description");

                // The charges account comes from the bank setting of DepositTo, or else from
                // DefaultInterfaceAccounts.GetDIA for DIAType.BankCharges. A non-empty charge
                // setting is applied at once.
                if (BankSetting != null)
                {
                    if (BankSetting.BankChargesAccount != null)
                        BankChargesAccount = BankSetting.BankChargesAccount;
                    else
                        BankChargesAccount = DefaultInterfaceAccounts.GetDIA(DIAType.BankCharges, Session);
                    if (!string.IsNullOrEmpty(BankSetting.BankCharges))
                        GetBankChargesAmount();
                }
            }
            else if (propertyName == "Amount")
            {
                // AmountLocal follows Amount times the rate, rounded to two decimals. Bank charges
                // are recomputed because a percentage charge depends on Amount.
                AmountLocal = AdjustmentHelper.RoundUp(Amount * GetCurrencyRate(), 2, MidpointRounding.AwayFromZero);
                GetBankChargesAmount();
            }
            else if (propertyName == "CurrencyRate")
            {
                // Runs when a change named CurrencyRate is raised on this object. AmountLocal is
                // recomputed, and charges held in the owner's currency take the owner's current
                // rate.
                AmountLocal = AdjustmentHelper.RoundUp(Amount * GetCurrencyRate(), 2, MidpointRounding.AwayFromZero);
                if (BankCharges != null && BankCharges.Currency != null && PaymentOwner != null)
                {
                    //When the payment owner has foreign currency and we are dealing with local currency bank charges
                    if (BankCharges.Currency == PaymentOwner.Currency)
                        BankCharges.CurrencyRate = PaymentOwner.CurrencyRate;
                }
            }
        }

        void GetBankChargesAmount()
        {
            // A setting ending in % goes to DiscountHelper to be taken from Amount. Any other text
            // is parsed as a fixed amount, and decimal.Parse throws if it is not numeric. With no
            // setting, the amount resets to 0.
            if (BankSetting != null && !string.IsNullOrEmpty(BankSetting.BankCharges))
            {
                if (BankSetting.BankCharges.EndsWith("%"))
                    BankChargesAmount = DiscountHelper.GetDiscountAmount(Amount, BankSetting.BankCharges, DiscountMethod.ByValueAndPercentage);
                else
                    BankChargesAmount = decimal.Parse(BankSetting.BankCharges);
            }
            else
                BankChargesAmount = 0;
            // Raised explicitly because BankChargesAmount is non-persistent and its setter writes
            // to the BankCharges object instead of going through SetPropertyValue.
            RaisePropertyChangedEvent("BankChargesAmount");
        }

        void CreateBankCharges()
        {
            // Assigned to the field directly, so no change notification is raised for BankCharges.
            // Currency and rate are copied only if PaymentOwner is already set.
            _BankCharges = new BankCharges(Session, this);
            if (BankCharges != null && PaymentOwner != null)
            {
                BankCharges.Currency = PaymentOwner.Currency;
                BankCharges.CurrencyRate = PaymentOwner.CurrencyRate;
            }
        }

        void EnsureBankCharges()
        {
            if (_BankCharges == null)
                CreateBankCharges();
        }

        #region ISupportBankCharges Members

        /// <summary>
        /// These explicit ISupportBankCharges members let shared bank-charge code treat this
        /// payment as the owner, with DepositTo acting as the bank account.
        /// </summary>
        IBankCharges ISupportBankCharges.BankCharges
        {
            get { return BankCharges; }
        }

        void ISupportBankCharges.CreateBankCharges()
        {
            CreateBankCharges();
        }

        GLAccount ISupportBankCharges.BankAccount
        {
            get { return DepositTo; }
        }

        decimal ISupportBankCharges.BankChargesAmount
        {
            get
            {
                if (BankCharges != null)
                    return BankCharges.Amount;
                else
                    return 0;
            }
            set
            {
                BankCharges.Amount = value;
            }
        }

        [NonPersistent]
        [ImmediatePostData]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public GLAccount BankChargesAccount
        {
            get
            {
                // Returns null while the object is invalidated, saving or loading, and also when
                // no BankCharges exists yet.
                if(!IsInvalidated && !IsSaving && !IsLoading)
                if (_BankCharges != null)
                    return _BankCharges.GLAccount;
                return null;
            }
            set
            {
                // Ignored in those same states. Otherwise it creates BankCharges if needed and
                // stores the account there.
                if(!IsInvalidated && !IsSaving && !IsLoading)
                {
                    EnsureBankCharges();
                    _BankCharges.GLAccount = value;
                }
            }
        }

        Currencies ISupportBankCharges.Currency
        {
            get
            {
                return GetCurrency();
            }
        }

        decimal ISupportBankCharges.CurrencyRate
        {
            get
            {
                return GetCurrencyRate();
            }
        }

        BankChargesType ISupportBankCharges.ChargesType
        {
            get
            {
                // Charges from this class are reported as the ReceivePayment type.
                return BankChargesType.ReceivePayment;
            }
        }
        #endregion

        /// <summary>
        /// Setting information for deposit account
        /// </summary>
        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        public BankAccountSettings BankSetting
        {
            get 
            {
                // Queried anew on every read with no caching. The first settings row whose
                // GLAccount is DepositTo is used, or null if there is none.
                if (DepositTo != null)
                    return Session.Query<BankAccountSettings>().Where(o=> o.GLAccount == DepositTo).FirstOrDefault();
                else
                    return null;
            }
        }

        public static void AdjustPaymentLocalAmount(IEnumerable<PaymentMethod> paymentMethods, decimal dueAmount, decimal dueAmountLocal)
        {
            decimal PaidAmount = paymentMethods.Sum(o => o.Amount);
            decimal PaidAmountLocal = paymentMethods.Sum(o => o.AmountLocal);
            if (PaidAmount == dueAmount && PaidAmountLocal != dueAmountLocal)
            {
                var diff = dueAmountLocal - PaidAmountLocal;
                var pm = paymentMethods.Last();
                pm.AmountLocal += diff;
            }
        }

        private ISupportBankCharges _PaymentOwner;
    }
}
