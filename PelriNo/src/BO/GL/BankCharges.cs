/*
 * Holds one bank-charge line for a payment or receipt owner: the charge amount, its GL account,
 * currency and rate, tax code and rate, and amounts derived from them. Constructing it with an
 * owner picks the posting strategy from GST settings and a default tax code that can depend on the
 * owner's document date, while AfterConstruction fills in the id, currency and default GL account.
 * OnChanged keeps dependent values in step: the currency drives the rate, the foreign-currency
 * flag drives the currency, an amount change with no currency falls back to local currency, and
 * the tax code drives the tax rate. The owner comes either from the constructor argument or from
 * asking the session which object references this one.
 */
using System;
using System.Linq;
using System.ComponentModel;

using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.BaseImpl;
using DevExpress.ExpressApp.ConditionalAppearance;

using PelriNo.Sys;
using PelriNo.Enums;
using PelriNo.Common;
using PelriNo.Calculators;
using PelriNo.BO.GST;
using PelriNo.BO.Maint;
using PelriNo.Interfaces;
using DevExpress.Persistent.AuditTrail;

namespace PelriNo.BO.GL
{
    /// <summary>
    /// UseBankAccountCurrency can be edited only when IsBankAccountUseForeignCurrency is true, that
    /// is when the owning document's currency is foreign.
    /// </summary>
    [AppearanceAttribute("UseBankAccountCurrency_Disabled", Criteria = "IsBankAccountUseForeignCurrency = False", TargetItems = "UseBankAccountCurrency", Enabled = false)]
    [XafDisplayName("Bank Charges Info")]
    public class BankCharges : XPBaseObject, IBankCharges, IAuditDataItemCreated
    {
        #region Fields
        GLPostingStrategy _PostingStrategy;
        bool _UseBankAccountCurrency;
        decimal _CurrencyRate;
        Currencies _Currency;
        decimal _TaxRate;
        decimal _TaxAmountLocal;
        decimal _TaxAmount;
        decimal _AmountLocal;
        TaxCodes _TaxCode;
        Guid _Id;
        /// <summary>
        /// Set only by the two-argument constructor; with the session-only constructor it stays
        /// null, and the code then falls back to the local currency and looked-up rates.
        /// </summary>
        ISupportBankCharges _PaymentOwner;
        #endregion
        #region Constructors
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="session">A session object that will be the object's Session.</param>
        public BankCharges(Session session, ISupportBankCharges owner)
            : base(session)
        {
            // Owners of type BankChargesType.ReceivePayment take the receipt strategy and all
            // other types take the payment strategy, both from the first GSTSetting row; with no
            // row, FirstOrDefault leaves the default value of GLPostingStrategy.
            if (owner.ChargesType == BankChargesType.ReceivePayment)
                PostingStrategy = session.Query<GSTSetting>().Select(o => o.ReceiptBankChargesPostingStrategy).FirstOrDefault();
            else
                PostingStrategy = session.Query<GSTSetting>().Select(o => o.PaymentBankChargesPostingStrategy).FirstOrDefault();

            // Stored before SetDefaultTaxCode because that method reads the owner's document date.
            _PaymentOwner = owner;
            SetDefaultTaxCode();
        }
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="session">A session object that will be the object's Session.</param>
        public BankCharges(Session session) : base(session) { }
        /// <summary>
        /// Initializes a new object.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Each new object gets a fresh Guid here.
            Id = Guid.NewGuid();
            // TaxRate is copied only when a tax code is already present; later tax-code changes
            // are handled in OnChanged.
            if (TaxCode != null)
                TaxRate = TaxCode.TaxRate;
            // Without an owner the local currency is used, otherwise the owner's currency; setting
            // Currency runs the Currency branch of OnChanged, which also sets CurrencyRate.
            if (_PaymentOwner == null)
                Currency = Currencies.GetLocalCurrency(Session);
            else
                Currency = _PaymentOwner.Currency;
            // A foreign currency turns UseBankAccountCurrency on, and through OnChanged that reads
            // the currency again from GetOwner().
            if (Currency.IsForeign)
                UseBankAccountCurrency = true;
            // The default account is the DefaultInterfaceAccounts entry for DIAType.BankCharges.
            GLAccount = DefaultInterfaceAccounts.GetDIA(DIAType.BankCharges, Session);
        }
        /// <summary>
        /// Returns with TaxCode untouched when there is no GSTSetting. An owner without IDocDate,
        /// or settings without period rows, get setting.BankChargesTaxCode directly.
        /// </summary>
        private void SetDefaultTaxCode()
        {
            var setting = GSTSetting.GetInstance(Session);
            if (setting == null)
                return;
            if (_PaymentOwner is IDocDate dd)
            {
                var docDate = dd.DocDate;

                if (setting.GSTDefaultTaxByPeriodCollection.Count > 0)
                {
                    // A row matches when each bound is either unset (DateTime.MinValue) or on the
                    // right side of docDate, both bounds inclusive; for example a row with a From
                    // date before docDate and To left at MinValue is open-ended and matches. Among
                    // matches the lowest Pos wins.
                    var p = setting.GSTDefaultTaxByPeriodCollection
                        .Where(o => ((o.EffectiveDateFrom > DateTime.MinValue && o.EffectiveDateFrom <= docDate) || o.EffectiveDateFrom == DateTime.MinValue) &&
                                    ((o.EffectiveDateTo > DateTime.MinValue && o.EffectiveDateTo >= docDate) || o.EffectiveDateTo == DateTime.MinValue)).OrderBy(o => o.Pos).FirstOrDefault();
                    // The period's code is used only when a row matched, that row has a code and
                    // the setting's own BankChargesTaxCode is also set; otherwise the setting's
                    // code is used.
                    if (p != null && setting.BankChargesTaxCode != null && p.DefaultBankChargesTaxCode != null)
                        TaxCode = p.DefaultBankChargesTaxCode;
                    else
                        TaxCode = setting.BankChargesTaxCode;
                }
                else
                    TaxCode = setting.BankChargesTaxCode;
            }
            else
                TaxCode = setting.BankChargesTaxCode;

        }
        #endregion
        #region OnChanged
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // The rate date is the owner's DocDate when GetOwner() returns an IDocBase, otherwise
            // the current time.
            if (propertyName == nameof(Currency))
            {
                var d = DateTime.Now;
                if (GetOwner() is IDocBase ib)
                    d = ib.DocDate;

                // A null currency leaves the rate untouched; a currency that is not foreign gets
                // rate 1.
                if (Currency != null)
                {
                    if (Currency.IsForeign)
                    {
                        // Without a constructor owner the sales rate for the period is looked up,
                        // falling back to Currency.DefaultSalesRate when the lookup gives zero or
                        // less; with an owner, its rate is copied as is.
                        if (_PaymentOwner == null)
                        {
                            CurrencyRate = Currencies.GetSalesCurrencyRateByPeriod(Session, Currency.Id, d);
                            if (CurrencyRate <= 0)
                                CurrencyRate = Currency.DefaultSalesRate;
                        }
                        else
                        {
                            CurrencyRate = _PaymentOwner.CurrencyRate;
                        }
                        // This may make the UseBankAccountCurrency branch replace Currency with
                        // the owner's, which re-enters this branch; the chain ends once a value
                        // stops changing, since SetPropertyValue raises no change for an equal
                        // value.
                        UseBankAccountCurrency = true;
                    }
                    else
                        CurrencyRate = 1;
                }
            }
            else if (propertyName == nameof(UseBankAccountCurrency))
            {
                // Turning the flag on copies the owner's currency when GetOwner() finds one with a
                // currency; turning it off resets to the local currency, which then gets rate 1
                // through the Currency branch.
                if (UseBankAccountCurrency)
                {
                    var d = GetOwner();
                    if (d != null && d.Currency != null)
                        Currency = d.Currency;
                }
                else
                    Currency = Currencies.GetLocalCurrency(Session);
            }
            else if (propertyName == nameof(Amount))
            {
                // Any change to Amount while no currency is set falls back to the local currency
                // at rate 1.
                if (Currency == null)
                {
                    SetLocalCurrency();
                }
            }
            else if (propertyName == nameof(this.TaxCode))
            {
                // TaxRate follows the tax code and becomes 0 when the code is cleared.
                if (TaxCode == null)
                    TaxRate = 0;
                else
                    TaxRate = TaxCode.TaxRate;
            }
        }
        /// <summary>
        /// Replaces a missing or foreign currency with the local one at rate 1; a local currency
        /// that is already set is left alone.
        /// </summary>
        private void SetLocalCurrency()
        {
            if (!UseBankAccountCurrency)
                UseBankAccountCurrency = false;
            if (Currency == null || Currency.IsForeign)
            {
                Currency = Currencies.GetLocalCurrency(Session);
                CurrencyRate = 1;
            }
        }
        #endregion
        #region Properties
        [Key(true)]
        [Browsable(false)]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue(nameof(Id), ref _Id, value); }
        }

        GLAccount fGLAccount;
        /// <summary>
        /// Same lookup filter as BankAccountSettings.BankChargesAccount; the account is required
        /// only when Amount is nonzero.
        /// </summary>
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [VisibleInListView(false)]
        [RuleRequiredField(TargetCriteria = "Amount != 0")]
        [XafDisplayName("Bank Charges Account")]
        public GLAccount GLAccount
        {
            get { return fGLAccount; }
            set { SetPropertyValue<GLAccount>("GLAccount", ref fGLAccount, value); }
        }

        [XafDisplayName("Use Foreign Currency"), ImmediatePostData(true)]
        [SysaVelModule1Member(ModuleValue.CURR)]
        public bool UseBankAccountCurrency
        {
            get { return _UseBankAccountCurrency; }
            set { SetPropertyValue(nameof(UseBankAccountCurrency), ref _UseBankAccountCurrency, value); }
        }


        /// <summary>
        /// Not editable in the UI; it changes through the constructor paths, UseBankAccountCurrency
        /// and Amount.
        /// </summary>
        [ModelDefault("AllowEdit", "False"), XafDisplayName("Bank Charges Currency")]
        public Currencies Currency
        {
            get { return _Currency; }
            set { SetPropertyValue(nameof(Currency), ref _Currency, value); }
        }

        /// <summary>
        /// Shown and edited to eight decimals, and disabled unless the currency is set and foreign.
        /// </summary>
        [SysaVelModule1Member(ModuleValue.CURR), XafDisplayName("Bank Charges Currency Rate"), ModelDefault("DisplayFormat", "N8"), ModelDefault("EditMask", "N8"), AppearanceAttribute("CurrencyRate_Disabled", Criteria = "Currency Is Null Or Currency.IsForeign = False", Enabled = false)]
        public decimal CurrencyRate
        {
            get { return _CurrencyRate; }
            set { SetPropertyValue(nameof(CurrencyRate), ref _CurrencyRate, value); }
        }

        [ImmediatePostData, XafDisplayName("Bank Charges Tax #")]
        [DataSourceCriteria("IsActive = True And IsOutputTax = False")]
        public TaxCodes TaxCode
        {
            get { return _TaxCode; }
            set { SetPropertyValue(nameof(TaxCode), ref _TaxCode, value); }
        }
        /// <summary>
        /// Held as a fraction and shown in percent format, so 0.06 displays as 6%.
        /// </summary>
        [XafDisplayName("Bank Charges Tax Rate"), ModelDefault("DisplayFormat", "P"), ModelDefault("EditMask", "p"), EditorAlias("PercentagePropertyEditor")]
        public decimal TaxRate
        {
            get { return _TaxRate; }
            set { SetPropertyValue(nameof(TaxRate), ref _TaxRate, value); }
        }
        decimal fAmount;
        [ImmediatePostData, XafDisplayName("Bank Charges"), ModelDefault("EditMask", "N2"), ModelDefault("DisplayMask", "N2")]
        public decimal Amount
        {
            get { return fAmount; }
            set { SetPropertyValue(nameof(Amount), ref fAmount, value); }
        }
        /// <summary>
        /// Example: Amount 10 at CurrencyRate 3.2 gives 32 in local currency.
        /// </summary>
        [CalculatedValue(typeof(CurrencyCalculator), "CurrencyRate * Amount")]
        [XafDisplayName("Bank Charges Local"), ModelDefault("AllowEdit", "False"), ToolTip("Bank Charges Amount Local")]
        public decimal AmountLocal
        {
            get { return _AmountLocal; }
            set { SetPropertyValue(nameof(AmountLocal), ref _AmountLocal, value); }
        }
        /// <summary>
        /// Tax in the charge's currency: Amount 10 at TaxRate 0.06 gives 0.6.
        /// </summary>
        [CalculatedValue(typeof(CurrencyCalculator), "Amount * TaxRate")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [XafDisplayName("Bank Charges Tax Amount")]
        public decimal TaxAmount
        {
            get { return _TaxAmount; }
            set { SetPropertyValue(nameof(TaxAmount), ref _TaxAmount, value); }
        }
        /// <summary>
        /// Continuing the example, 0.6 at rate 3.2 gives 1.92 local.
        /// </summary>
        [CalculatedValue(typeof(CurrencyCalculator), "TaxAmount * CurrencyRate")]
        [XafDisplayName("Bank Charges Tax")]
        public decimal TaxAmountLocal
        {
            get { return _TaxAmountLocal; }
            set { SetPropertyValue(nameof(TaxAmountLocal), ref _TaxAmountLocal, value); }
        }

        public GLPostingStrategy PostingStrategy
        {
            get { return _PostingStrategy; }
            set { SetPropertyValue(nameof(PostingStrategy), ref _PostingStrategy, value); }
        }

        /// <summary>
        /// True only when an owner is found and its currency is foreign; it drives the appearance
        /// rule on the class. Each read queries the session through GetOwner().
        /// </summary>
        [Browsable(false)]
        public bool IsBankAccountUseForeignCurrency
        {
            get
            {
                var b = GetOwner();
                if (b != null && b.Currency != null && b.Currency.IsForeign)
                    return true;
                else
                    return false;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Formats Amount with the current culture's currency format, not with the Currency
        /// property.
        /// </summary>
        public override string ToString()
        {
            return Amount.ToString("C");
        }

        /// <summary>
        /// Finds objects that reference this one, counting changes not yet committed in the
        /// transaction, and returns the first that is an ISupportBankCharges, or null. The result
        /// can differ from _PaymentOwner, which only the owner constructor sets.
        /// </summary>
        public ISupportBankCharges GetOwner()
        {
            var b = Session.CollectReferencingObjects(this, PersistentCriteriaEvaluationBehavior.InTransaction, false).OfType<ISupportBankCharges>().FirstOrDefault();
            return b;
        }
        /// <summary>
        /// The owner's BankAccount, or null when no owner is found.
        /// </summary>
        private GLAccount GetBankAccount()
        {
            var b = GetOwner();
            if (b != null)
                return b.BankAccount;
            return null;
        }
        /// <summary>
        /// Cancels every audit entry except object deletion, so deleting a bank-charge line is the
        /// only change recorded.
        /// </summary>
        void IAuditDataItemCreated.OnAuditDataItemCreated(AuditDataItemCreatedEventArgs e)
        {
            if (e.Item.OperationType != AuditOperationType.ObjectDeleted)
                e.Cancel = true;
        }
        GLAccount IBankCharges.BankChargesAccount => GLAccount;

        /// <summary>
        /// Writes go through TaxCode, so TaxRate is updated by OnChanged.
        /// </summary>
        TaxCodes IBankCharges.BankChargesTaxCode
        {
            get
            {
                return TaxCode;
            }
            set
            {
                TaxCode = value;
            }
        }
        decimal IBankCharges.BankChargesTaxRate => TaxRate;

        decimal IBankCharges.BankChargesAmount => Amount;

        decimal IBankCharges.BankChargesAmountLocal => AmountLocal;

        decimal IBankCharges.BankChargesTaxAmount => TaxAmount;

        decimal IBankCharges.BankChargesTaxAmountLocal => TaxAmountLocal;
        #endregion
    }
}
