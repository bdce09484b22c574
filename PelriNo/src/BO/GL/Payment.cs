using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp;
using DevExpress.Xpo.DB;

using PelriNo.Common;
using PelriNo.BO.Base;
using PelriNo.Helpers;
using PelriNo.Sys;
using PelriNo.ValidationRules;
using PelriNo.Attributes;
using PelriNo.Interfaces;
using PelriNo.BO.Maint;
using PelriNo.BO.AP;
using PelriNo.BO.GST;
using PelriNo.Sys.Interfaces;
using PelriNo.BO.Others;
using PelriNo.BO.WTax;
using PelriNo.Sys.Attributes;
using PelriNo.BO.MultiPayment;
using PelriNo.Calculators.MasterCalculators;
using PelriNo.Calculators;
using DevExpress.ExpressApp.DC;


namespace PelriNo.BO.GL
{
    // When UseMultiPayment is on, the class-level appearances lock GLAccount and hide the three
    // bank charges items, and the save rule requires the multi-payment amounts to add up to
    // DueAmount. When it is off, MultiPayments is locked. The list filters compare DocDate against
    // local date functions, and Project, CostCentre and Purchaser take per-user default values.
    [SysaVelStarterPackModuleAttribute("")]
    [SysaVelModule(ModuleValue.AP)]
    [SysaVelFreeModule]
    [NavigationItem("GL"), VisibleInReports(true)]
    [DefaultProperty("DocCode")]
    [System.ComponentModel.DisplayName("Payment Vouchers")]
    [ImageName("BO_PV")]
    [Persistent("Payments"), ListViewFilter("All records", "")]
    [ListViewFilter("Cancelled", "[IsCancelled] = True")]
    [ListViewFilter("Today", "[DocDate] = LocalDateTimeToday()")]
    [ListViewFilter("This week", "[DocDate] >= LocalDateTimeThisWeek() AND [DocDate] < LocalDateTimeNextWeek()")]
    [ListViewFilter("This month", "[DocDate] >= LocalDateTimeThisMonth() AND [DocDate] < LocalDateTimeNextMonth()")]
    [DefaultClassOptions]
    [ModelDefault("IsCloneable", "True")]
    [FriendlyKeyProperty("DocCode")]
    [JournalType("PV")]
    [RuleCriteria(
        "Payment.MultiPayments_CompareDueAmount",
        DefaultContexts.Save,
        "MultiPayments.Sum(Amount) = DueAmount",
        CustomMessageTemplate = "Due amount does not equal to the received amount from multi-payments.",
        TargetCriteria = "UseMultiPayment = True"
        )]
    [Appearance("UseMultiPayment_True",
        Criteria = "UseMultiPayment = True",
        TargetItems = "GLAccount",
        Enabled = false)]
    [Appearance("UseMultiPayment_True_Hide",
        Criteria = "UseMultiPayment = True",
        TargetItems = "BankChargesAmount;BankCharges;BankChargesAccount",
        Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Hide)]
    [Appearance("UseMultiPayment_False",
        Criteria = "UseMultiPayment = False",
        TargetItems = "MultiPayments",
        Enabled = false)]
    [UserDefaultValue("Project", nameof(Project))]
    [UserDefaultValue("CostCentre", nameof(CostCentre))]
    [UserDefaultValue("Purchaser", nameof(Purchaser))]
    [RuleModifyAfterBankRecon]
    [OnlineVideo(typeof(Payment))]
    public class Payment : DocBaseObject,
        IImportedGoods, ITaxableAccountDoc, IAccountDoc, IDocBase, IBaseObject,
        IDocDate, IReferenceSimple, IGLPostingDetailDescription, ITaxInclusive,
        IBouncedCheque, IUserDefineField, IMultiCurrency,
        IGLPostingHistory, ISupportBankCharges,
        ISupportProject, ISupportCostCentre, IPostDatedCheque,
        ICashRounding, ISupportPaymentReceiptInfo, ITaxDate, ITaxableDoc,
        IMasterProject, IMasterCostCentre, IPostDescription, IMasterPaymentReceiptInfo,
        ISupportWTax, IGLPosting, ISupportDocBase, ISupportGroupFooter,
        ISupportBankReconAP, ISupportBankRecon, IUniqueKey,
        ISupportProjectHeader, ISupportBatchEmail, ISupportMultiPayment, IPaymentMethod
    {
        // Backing field for IsPaymentMethodRequired. The getter can set it to true from the system
        // setting, and derived classes can set it through the protected setter.
        bool _paymentRequired = false;
        // Only the XPO session is passed on here. Field defaults for new documents are set in
        // AfterConstruction, so a document loaded from the database does not have them reapplied.
        public Payment(Session session) : base(session) { }
        // Withholding tax is rounded to 2 places, midpoint away from zero, before it is
        // subtracted; net and rounding adjustment are used as they are. Example: NetTotalAmount
        // 100.00, RoundingAdjustment 0.02, WTaxTotalAmount 2.345 gives 100.00 + 0.02 - 2.35 =
        // 97.67. With multi-payment on, the class rule requires MultiPayments.Sum(Amount) to equal
        // this value before a save.
        [PersistentAlias("NetTotalAmount+RoundingAdjustment-WTaxTotalAmount")]
        public decimal DueAmount => NetTotalAmount + RoundingAdjustment - Math.Round(WTaxTotalAmount, 2, MidpointRounding.AwayFromZero);

        // Same formula as DueAmount, in local currency. ISupportMultiPayment.TotalPaymentLocal
        // returns this value.
        [PersistentAlias("NetTotalAmountLocal+RoundingAdjustmentLocal-WTaxTotalAmountLocal")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public decimal DueAmountLocal => NetTotalAmountLocal + RoundingAdjustmentLocal - Math.Round(WTaxTotalAmountLocal, 2, MidpointRounding.AwayFromZero);

        // DateTime.MinValue means no date has been captured yet. Only OnChanged writes it, through
        // the private setter, and since it is not persisted, each loaded instance starts again at
        // MinValue.
        [NonPersistent]
        [Browsable(false)]
        public System.DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;
        // Stays null until the supplier is changed for the first time. If that first change
        // started from no supplier, the captured old value is null, so the next change captures
        // again. Example: null to A leaves it null; then A to B stores A.
        [NonPersistent]
        [Browsable(false)]
        public Creditors DefaultCreditor { get; set; } = null;

        // Backing field for Creditor. Writes go through SetPropertyValue, so each change reaches
        // OnChanged.
        Creditors fCreditor;
        // The supplier is required only while IsCreditorRequired is true, and the appearance locks
        // it once IsCreditorMatched reports matching rows. ImmediatePostData sends each pick to
        // the server at once, so the payee, currency and purchaser fill in while the user edits.
        [Persistent("CreditorId"), XafDisplayName("Supplier"), VisibleInListView(false), VisibleInDetailView(false)]
        [RuleRequiredField(TargetCriteria = "IsCreditorRequired = true")]
        [ImmediatePostData()]
        [LookupEditorMode(LookupEditorMode.Search)]
        [ExcelTemplateMember]
        [Appearance("Creditor", Criteria = "IsCreditorMatched", Enabled = false)]
        public Creditors Creditor
        {
            get
            {
                return fCreditor;
            }
            set
            {
                // A changed value triggers the Creditor branch of OnChanged. That branch copies
                // the payee name, currency and purchaser and moves any bank charges to the new
                // currency.
                SetPropertyValue<Creditors>(nameof(Creditor), ref fCreditor, value);
            }
        }

        // Backing field for the chosen form of payment.
        PaymentMethodMaintenance fPaymentMethodMaintenance;
        // Required only when the compulsory-payment-method setting applies and multi-payment is
        // off, since multi-payment lines carry their own method. The lookup lists only active
        // entries.
        [Persistent("PaymentMethodMaintenanceId")]
        [RuleRequiredField(TargetCriteria = "IsPaymentMethodRequired = true And UseMultiPayment = false")]
        [ImmediatePostData()]
        [DataSourceCriteria("IsActive = True")]
        [XafDisplayName("Form Of Payment")]
        public PaymentMethodMaintenance PaymentMethodMaintenance
        {
            get
            {
                return fPaymentMethodMaintenance;
            }
            set
            {
                SetPropertyValue<PaymentMethodMaintenance>(nameof(PaymentMethodMaintenance), ref fPaymentMethodMaintenance, value);
            }
        }

        // Feeds the TargetCriteria of the required-field rule on PaymentMethodMaintenance. It is
        // not stored and is hidden from the UI.
        [NonPersistent]
        [Browsable(false)]
        public bool IsPaymentMethodRequired
        {
            get
            {
                // The setting is read only while the object is live and not saving or loading.
                // Once it returns true, the value stays true for this instance even if the setting
                // is later turned off.
                if (!((IXPInvalidateableObject)this).IsInvalidated && !IsSaving && !IsLoading)
                {
                    // A missing system data row reads as false here.
                    bool pCompulsorySelectPaymentMethod = PelriNo.BO.Maint.SystemData.GetSystemData<bool>(Session, "CompulsorySelectPaymentMethod",false);
                    if (pCompulsorySelectPaymentMethod)
                    {
                        // The assignment stores true in the field and returns it in one step.
                        return _paymentRequired = true;
                    }
                }
                return _paymentRequired;
            }
            // Protected, so a derived document can force the requirement on or off without the
            // system setting.
            protected set
            {
                _paymentRequired = value;
            }
        }

        // Holds the cash share of a multi-payment. Users cannot edit it;
        // SetTotalMultiplePaymentAmount fills it.
        decimal _TotalCashAmount = default;
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [XafDisplayName("Total Cash Amount")]
        public decimal TotalCashAmount
        {
            get { return _TotalCashAmount; }
            set
            {
                SetPropertyValue(nameof(TotalCashAmount), ref _TotalCashAmount, value);
            }
        }
        
        // Holds the cheque share of a multi-payment and is filled together with TotalCashAmount.
        decimal _TotalChequeAmount = default;
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [XafDisplayName("Total Cheque Amount")]
        public decimal TotalChequeAmount
        {
            get { return _TotalChequeAmount; }
            set
            {
                SetPropertyValue(nameof(TotalChequeAmount), ref _TotalChequeAmount, value);
            }
        }

        // Writes both totals through their property setters, so each one raises its own change
        // notification. The method does not check that the two add up to DueAmount.
        public void SetTotalMultiplePaymentAmount(decimal TotalCash, decimal TotalCheque)
        {
            TotalCashAmount = TotalCash;
            TotalChequeAmount = TotalCheque;
        }

        // The out parameters have the same names as the properties, so "this." is needed to read
        // the stored totals instead of the parameters.
        public void GetTotalMultiplePaymentAmount(out decimal TotalCashAmount, out decimal TotalChequeAmount)
        {
            TotalCashAmount = this.TotalCashAmount;
            TotalChequeAmount = this.TotalChequeAmount;
        }

        // Virtual, and true only for APPayment instances. The compulsory Purchaser and CostCentre
        // rules use it as their TargetCriteria, so those rules apply only to AP payments.
        [NonPersistent]
        [Browsable(false)]
        public virtual bool IsAPPayment => this is APPayment;

        // Reading this loads MatchedDetails by PaymentId the first time. Any matching row makes
        // the Creditor field read-only through its appearance.
        [NonPersistent]
        [Browsable(false)]
        public bool IsCreditorMatched => MatchedDetails.Count > 0;

        // Drives the required-field rule on Creditor. It stays false unless a derived class sets
        // it through the protected setter.
        [NonPersistent]
        [Browsable(false)]
        public bool IsCreditorRequired
        {
            get
            {
                return _CreditorRequired;
            }
            protected set
            {
                _CreditorRequired = value;
            }
        }

        bool _CreditorRequired = false;

        // Runs on every property change that goes through SetPropertyValue and dispatches on the
        // property name. The base call comes first. Everything else is skipped while loading or
        // saving, so values read from the database or written by OnSaving do not start the
        // cascades again.
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            if (!IsLoading && !IsSaving)
            {
                // Measured once per change. Rate refresh, cheque number, doc code and bank charges
                // defaults below apply only to unsaved documents.
                var newItem = Session.IsNewObject(this);
                // Each branch handles one property. A branch may assign other properties, and
                // every such assignment re-enters OnChanged before this call returns.
                if (propertyName == nameof(DocDate))
                {
                    // The tax date always follows the document date. The date change also re-runs
                    // the bank's cheque and document numbering when a bank account is chosen.
                    TaxDate = this.DocDate;
                    if (newItem)
                    {
                        // Foreign-currency rates are refreshed only for a real date, so a DocDate
                        // still at DateTime.MinValue skips the lookup.
                        if (Currency is Currencies && Currency.IsForeign && DocDate != DateTime.MinValue)
                        {
                            var currRate = Currencies.GetPurchaseCurrencyRateByPeriod(Session, Currency.Id, DocDate);
                            // A zero rate from the period lookup keeps the current rate; the
                            // CurrencyRate setter also ignores values of zero or less.
                            if (currRate > decimal.Zero)
                                CurrencyRate = currRate;
                            // When the reverse rate is positive and differs from the old one, the
                            // ReverseRate branch re-enters and overwrites CurrencyRate with its
                            // reciprocal. Example: a period rate of 0.25 with a reverse rate of 4
                            // leaves CurrencyRate at 0.25.
                            ReverseRate = Currencies.GetPurchaseCurrencyReverseRateByPeriod(Session, Currency.Id, DocDate);
                        }
                        // Both calls use DocDate, so the cheque number and doc code are
                        // regenerated for the new date. The cheque number is done first, then the
                        // doc code.
                        if(GLAccount!=null)
                        {
                            UpdateChequeRunningNumber();
                            UpdateDocCodeByGLAccount(BankSetting);
                        }
                    }
                    // Keeps the first saved date of an existing document. Later date edits do not
                    // overwrite it.
                    if (!IsNew && DefaultTransactionDate == DateTime.MinValue)
                        DefaultTransactionDate = (DateTime)oldValue;
                }
                else if (propertyName == nameof(Creditor))
                {
                    // Clearing the supplier also clears currency, which the Currency setter turns
                    // into the local currency. The early return skips the DueAmount refresh at the
                    // end.
                    if (Creditor == null)
                    {
                        // PayTo writes through to CreditorName, so this clears the payee name.
                        PayTo = null;
                        // The Currency setter turns null into the local currency. The Currency
                        // branch then re-enters and sets CurrencyRate before the bank charges
                        // lines below read it.
                        Currency = null;
                        Purchaser = null;
                        if (BankCharges != null)
                        {
                            // By this point the nested Currency change has already updated
                            // CurrencyRate, so the bank charges take the local currency and its
                            // current rate.
                            BankCharges.Currency = Currency;
                            BankCharges.CurrencyRate = CurrencyRate;
                        }
                        return;
                    }

                    // The first supplier seen on the document is kept. UpdateBankReconNeeded uses
                    // it to detect a supplier change after reconciliation.
                    if (DefaultCreditor == null)
                        DefaultCreditor = (Creditors)oldValue;

                    // Copies the supplier's company name into CreditorName through PayTo. Any name
                    // typed earlier is overwritten.
                    PayTo = Creditor.CompanyName;

                    // A supplier with no currency gives null, which the setter turns into the
                    // local currency. Either way the Currency branch re-enters and refreshes the
                    // rates.
                    Currency = Creditor.Currency;

                    // Replaces the purchaser, even with null when the supplier has none.
                    Purchaser = Creditor.Purchaser;
                    // Existing bank charges follow the supplier's currency and the current rate.
                    if (BankCharges!=null)
                    {
                        BankCharges.Currency = Currency;
                        BankCharges.CurrencyRate = CurrencyRate;
                    }
                }
                else if (propertyName == nameof(Currency))
                {
                    // The setter never stores null, so in practice this skips only when no local
                    // currency exists to fall back to.
                    if (Currency is Currencies)
                    {
                        // The rate is looked up for the current DocDate. AfterConstruction sets
                        // DocDate before Currency, so on a new document this lookup uses the
                        // working date.
                        var currRate = Currencies.GetPurchaseCurrencyRateByPeriod(Session, Currency.Id, DocDate);
                        // When the period lookup gives no positive rate, the currency's default
                        // purchase rate is used.
                        if (currRate <= decimal.Zero)
                            CurrencyRate = Currency.DefaultPurchaseRate;
                        else
                            CurrencyRate = currRate;
                        // A positive reverse rate that differs from the old one re-enters the
                        // ReverseRate branch, which replaces the rate set above with 1 /
                        // ReverseRate.
                        ReverseRate = Currencies.GetPurchaseCurrencyReverseRateByPeriod(Session, Currency.Id, DocDate);
                    }
                }
                else if (propertyName == nameof(GLAccount))
                {
                    // The bank account's currency is applied only when no supplier is chosen; a
                    // chosen supplier's currency wins.
                    if (Creditor == null)
                    {
                        // Choosing no bank account leaves the currency as it is.
                        if (GLAccount != null)
                            Currency = GLAccount.Currency;
                    }
                    // Bank charges, cheque number and doc code defaults are applied only to
                    // unsaved documents; changing the account of a saved payment leaves them
                    // alone.
                    if(newItem)
                    {
                        if (BankSetting is BankAccountSettings)
                        {
                            //Check whether there is existing BankCharges GLAccount.
                            if (BankSetting.BankChargesAccount is GLAccount)
                                BankChargesAccount = BankSetting.BankChargesAccount;
                            else
                                BankChargesAccount = Maint.DefaultInterfaceAccounts.GetDIA(DIAType.BankCharges, Session);

                            // BankChargesAccount is set just above. Its setter creates the
                            // BankCharges object if needed, so the amount set here has an object
                            // to go into.
                            GetBankChargesAmount();
                            // Runs before the doc code update, so a manually typed cheque number
                            // is kept and an auto number is generated for the new account.
                            UpdateChequeRunningNumber();
                            UpdateDocCodeByGLAccount(BankSetting);
                            // Without a cheque format, the cheque number is cleared even if it was
                            // typed by hand.
                            if (!BankSetting.ChequeFormatId.HasValue)
                                ReferenceNo = string.Empty;
                        }
                        else if (BankSetting == null)
                        {
                            // If this changes the value, the ReferenceNo branch then marks the
                            // number as entered by hand, because an empty string counts as
                            // entered.
                            if (!_IsManuallyEnterChequeNo)
                                ReferenceNo = string.Empty;
                        }
                    }

                    
                }
                else if (propertyName == nameof(ReferenceNo))
                {
                    // Any non-null value, including an empty string, marks the number as entered
                    // by hand. Only null clears the mark. The flag decides whether
                    // UpdateChequeRunningNumber and a GLAccount change without bank settings may
                    // blank the number.
                    if (newValue != null)   //Check if User Manual Enter Cheque No
                        _IsManuallyEnterChequeNo = true;
                    else
                        _IsManuallyEnterChequeNo = false;
                }
                else if (propertyName == "PaymentInfo")
                {
                    if (PaymentReceiptInfo != null)
                        CreditorName = PaymentReceiptInfo.Description;
                }
                else if (propertyName == nameof(CurrencyRate))
                {
                    // Bank charges take the new rate only when they are in the same currency as
                    // the payment.
                    if(BankCharges!=null && BankCharges.Currency!=null)
                    {
                        // Bank charges kept in a different currency keep their own rate.
                        if (BankCharges.Currency == Currency)
                            BankCharges.CurrencyRate = CurrencyRate;
                    }
                }
                else if (propertyName == nameof(ReverseRate))
                {
                    // The reverse rate is stored as units per local unit, so the rate is its
                    // reciprocal. Example: ReverseRate 4 gives CurrencyRate 0.25. Zero is skipped
                    // to avoid dividing by zero.
                    if (ReverseRate != decimal.Zero)
                        CurrencyRate = 1m / ReverseRate;
                }
                else if (propertyName==nameof(NetTotalAmount))
                {
                    // On a new document a percentage bank charge is recomputed from the new net
                    // total.
                    if (newItem)
                        GetBankChargesAmount();
                }
                    
                // DueAmount and the tax-exclusive totals are computed, not stored, so bound views
                // need an explicit change notice when their inputs change.
                if (propertyName == nameof(NetTotalAmount) || propertyName == nameof(NetTotalAmountLocal)
                    || propertyName == nameof(IsRounding) || propertyName == nameof(WTaxTotalAmount) || propertyName == nameof(WTaxTotalAmountLocal)) //Get Correct Due Amount
                {
                    RaisePropertyChangedEvent("DueAmount");
                    RaisePropertyChangedEvent("DueAmountLocal");
                    RaisePropertyChangedEvent("TaxExclusiveTotalAmount");
                    RaisePropertyChangedEvent("TaxExclusiveTotalAmountLocal");
                }
            }
        }

        // Fills BankChargesAmount from the bank account's setting. A value ending in "%" goes
        // through DiscountHelper with NetTotalAmount as the base; any other text is read with
        // decimal.Parse, so "15" gives 15. The amount setter creates the BankCharges object if
        // there is none.
        void GetBankChargesAmount()
        {
            if (BankSetting is BankAccountSettings)
            {
                // An empty or missing setting leaves the current amount unchanged.
                if(!string.IsNullOrEmpty(BankSetting.BankCharges))
                {
                    //Set the BankChargesAmount if the value is by percentage, else set the BankCharges
                    if (BankSetting.BankCharges.EndsWith("%"))
                        BankChargesAmount = DiscountHelper.GetDiscountAmount(NetTotalAmount, BankSetting.BankCharges, DiscountMethod.ByValueAndPercentage);
                    else
                        BankChargesAmount = decimal.Parse(BankSetting.BankCharges);
                }

            }
            // Raised even when no setting applies, so a bound editor refreshes after a net total
            // or bank account change.
            RaisePropertyChangedEvent(nameof(BankChargesAmount));
        }

        // Holds one lookup per bank GLAccount for the life of this object. A missing setting is
        // cached as null too, so settings added or edited later are not seen by this instance.
        Dictionary<GLAccount, BankAccountSettings> _LoadedBankAccSettings = new Dictionary<GLAccount, BankAccountSettings>();

        // Settings of the chosen bank account, looked up once per account and then taken from
        // _LoadedBankAccSettings. It is not stored and is hidden from the UI.
        [NonPersistent]
        [Browsable(false)]
        public BankAccountSettings BankSetting
        {
            get
            {
                // Returns null when no bank account is chosen. Callers such as
                // UpdateChequeRunningNumber treat null as "no auto numbering".
                if (GLAccount != null) {
                    // XPQuery with FirstOrDefault returns null when no settings row exists for the
                    // account, and that null is cached too.
                    if (!_LoadedBankAccSettings.ContainsKey(GLAccount))
                        _LoadedBankAccSettings.Add(GLAccount, new XPQuery<BankAccountSettings>(Session)
                            .Where(o => o.GLAccount == GLAccount)
                            .FirstOrDefault());
                    return _LoadedBankAccSettings[GLAccount];
                    }
                else
                    return null;
            }
        }
        // Not persisted; it is held in XPO's property store. It copies the bank setting's
        // auto-number flag and limits the unique-value warning on ReferenceNo to auto-numbered
        // cheques.
        [ImmediatePostData(true)]
        [VisibleInListView(false),VisibleInLookupListView(false),VisibleInDetailView(false), NonPersistent]
        public bool UseChequeAutoNo
        {
            get => GetPropertyValue<bool>(nameof(UseChequeAutoNo));
            set => SetPropertyValue(nameof(UseChequeAutoNo), value);
        }

        // Without a bank setting, auto numbering is turned off and any pending keep-the-number
        // state is dropped.
        private void UpdateChequeRunningNumber()
        {
            if(BankSetting!=null)
            {
                // A number typed by hand survives a bank account or date change. Otherwise the
                // number is cleared before a new one may be generated.
                if(!_IsManuallyEnterChequeNo)
                    ReferenceNo = string.Empty;
                // The local flag follows the bank setting even when no format is set, so the
                // unique-number warning can apply to a typed number too.
                UseChequeAutoNo = BankSetting.UseChequeAutoNo;
                // ChequeFormatId is nullable; the "is int" pattern matches only when it has a
                // value.
                if(BankSetting.UseChequeAutoNo && BankSetting.ChequeFormatId is int)
                {
                    // If the format id points to no TransactionCodes row, no number is generated
                    // and the field keeps whatever the clearing step above left.
                    var transCode = new XPQuery<TransactionCodes>(Session).FirstOrDefault(o => o.Id == BankSetting.ChequeFormatId);
                    if(transCode!=null)
                    {
                        // The generated number is assigned while the auto-running flag is still
                        // false, so it reaches the field. The flags are set after it, which makes
                        // the next ReferenceNo assignment keep this number.
                        ReferenceNo = AutoCodeGenerator.GenerateNextChequeNo(
                            transCode,
                            TableType.Payments.ToString(),
                            DocDate,
                            Project == null ? null : Project.ProjectCode);
                        _IsManuallyEnterChequeNo = false;
                        _IsAutoRunningChequeNo = true;
                    }
                }
            }
            else
            {
                UseChequeAutoNo = false;
                _IsAutoRunningChequeNo = false;
            }
        }
        // Set true by the ReferenceNo branch of OnChanged for any non-null value and cleared by
        // null or by UpdateChequeRunningNumber after it generates a number. While true, the
        // reference number is not blanked on a bank account or date change.
        bool _IsManuallyEnterChequeNo = false;
        // A one-shot guard: while true, the next ReferenceNo assignment is ignored and the flag is
        // cleared. Example: after a number is generated, a later UpdateChequeRunningNumber tries
        // to write an empty string, which is dropped, and the new generated number then goes
        // through.
        bool _IsAutoRunningChequeNo = false;
        // Replaces DocCode with the next code from the bank's own format when the bank setting
        // enables it. With a null setting, a disabled option, no format id or an unknown format,
        // DocCode is left unchanged. It is called on new documents after a bank account or date
        // change.
        private void UpdateDocCodeByGLAccount(BankAccountSettings bankSetting)
        {
            if(bankSetting!=null)
            {
                // The bank's own PV format replaces the document code only when enabled and a
                // format id is set.
                if (bankSetting.UseOwnPV && bankSetting.FormatPVId is int)
                {
                    var transCode = new XPQuery<TransactionCodes>(Session).FirstOrDefault(o => o.Id == bankSetting.FormatPVId);
                    if (transCode != null)
                    {
                        DocCode = AutoCodeGenerator.GenerateNextDocCode(
                            transCode,
                            DocDate,
                            Project?.ProjectCode);
                    }
                }
            }
        }
        protected override void OnSaving()
        {
            // Numbering, description building and GL posting run only for a root object that is
            // not being deleted. Nested object spaces skip them.
            if (!Session.IsObjectMarkedDeleted(this) && ObjectSpaceHelper.IsRoot(this))
            {
                // A code already set, for example by UpdateDocCodeByGLAccount from the bank's own
                // PV format, is kept.
                if (string.IsNullOrEmpty(DocCode))
                    DocCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DocDate, Project);

                //GET DetailDescription From Details
                if (Details.Count > 0)
                {
                    // Text gathered from comment lines while the loop walks up the list, waiting
                    // for the next GL line.
                    string pDescr = string.Empty;
                    // Lines are walked from the highest Pos down. A line without a GLAccount is a
                    // comment; its text is prepended with ", " and attached to the nearest GL line
                    // above it. Example: Pos 1 "Rent" (GL), Pos 2 "March", Pos 3 "Unit 4" gives
                    // Pos 1 the holder text "Rent, March, Unit 4".
                    foreach (PaymentDetail pObj in Details.OrderByDescending(o => o.Pos))
                    {
                        // A line with no description adds nothing and does not reset the text
                        // gathered so far.
                        if (pObj.Description == null)
                        {
                            //Continue this loop until find the record with GLAccount != null
                        }
                        else if (pObj.GLAccount == null)
                        {
                            //This is a COMMENT line. Insert into String.
                            pDescr = pDescr.Insert(0,", " + pObj.Description);
                        }
                        else
                        {
                            // The GL line's own text goes in front of the comment text gathered
                            // below it, so its description comes first.
                            pDescr = pDescr.Insert(0, pObj.Description);
                            pObj.DetailDescriptionHolder = pDescr;
                            // Reset so comment lines above this GL line start a new group. Comment
                            // text above the first GL line is never assigned to any line.
                            pDescr = string.Empty;
                        }
                    }
                }

                // A transferred deposit is saved without posting to the GL.
                if(!TransferredDeposit)
                {
                    // The flag is passed to GLPostingHelper.PostDocToGL to choose between grouped
                    // and per-line posting.
                    bool bGroupPosting = true;
                    // Posting is grouped by default. With more than one multi-payment line, the
                    // "MultiPaymentMultiGLPosting" setting turns grouping off.
                    if (UseMultiPayment && MultiPayments.Count > 1)
                        bGroupPosting = !SystemData.GetSystemData<bool>(Session, "MultiPaymentMultiGLPosting", false);

                    // Posting runs before base.OnSaving, with DocCode and the detail description
                    // holders already filled in for the helper to use.
                    GLPostingHelper.PostDocToGL(Session, this, bGroupPosting);
                }
            }

            // The flag is only ever set to true here. Removing the last imported-service line does
            // not clear it.
            foreach (PaymentDetail det in Details)
            {
                if (det.TaxClass == TaxClass.ImportedServices && Details.Where(o=>o.TaxClass== TaxClass.ImportedServices).Count()>0)
                    IsImportedServicePayment = true;
            }
               

            // Runs after numbering and posting, whether or not the root and not-deleted branch
            // ran.
            base.OnSaving();
        }

        protected override void OnDeleting()
        {
            // Matching rows are found by PaymentId and deleted with the payment, before the GL
            // postings for this Id are removed.
            XPCollection<APMatchedData> matchedDetails = new XPCollection<APMatchedData>(
                Session,
                new BinaryOperator("PaymentId", Id));
            Session.Delete(matchedDetails);

            // Removes GL posting rows keyed by this document's Id.
            GLPostingHelper.CleanUp(Session, Id);

            // The owned bank charges object is deleted and the reference dropped, so later reads
            // of BankChargesAmount and BankChargesAccount give zero and null.
            if(_BankCharges!=null)
            {
                _BankCharges.Delete();
                _BankCharges = null;
            }
            base.OnDeleting();
        }

        #region Mapping

        // Stored as "PaymentCode" and backed by a unique database index. The unique-value rule
        // reports a duplicate at validation, before the database would reject it. NonCloneable
        // means a cloned voucher starts with no code, and OnSaving then generates one.
        [Indexed(Unique = true, Name = "UQ__Payments__106D3BA85C77A3CF")]
        [Persistent("PaymentCode")]
        [RuleUniqueValue(CustomMessageTemplate = "Payment '{DocCode}' already exists.")]
        [AutoDocCode(DateField = "DocDate", ProjectField = "Project", TableName = "Payments")]
        [ExcelTemplateMember]
        [EditorAlias("SysaVelAutoCodeEditor"), Size(30), NonCloneable, ImmediatePostData, XafDisplayName("Payment No")]
        public string DocCode
        {
            get
            {
                return fDocCode;
            }
            set
            {
                SetPropertyValue<string>(nameof(DocCode), ref fDocCode, value);
            }
        }
        string fDocCode;

        // Stored as "PaymentDate" and checked against the posting period and cutoff date rules. A
        // change starts the DocDate branch of OnChanged, which moves TaxDate and may renumber the
        // cheque and the document.
        [Persistent("PaymentDate")]
        [RuleRequiredField]
        [XafDisplayName("Date")]
        [RulePostingPeriod]
        [RuleCutoffDate]
        [NonCloneable]
        [ExcelTemplateMember]
        [ImmediatePostData]
        [EditorAlias("DocDatePropertyEditor")]
        public DateTime DocDate
        {
            get
            {
                return fDocDate;
            }
            set
            {
                SetPropertyValue(nameof(DocDate), ref fDocDate, value);
            }
        }
        DateTime fDocDate;

        // Stored as a date column without time. It is hidden from views, set from DocDate in
        // AfterConstruction, and reset to DocDate on every DocDate change, so a separately set tax
        // date lasts only until the next date edit.
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [DbType("date")] //Use SqlDate in SQL 2008 Or above.
        [RuleTaxableDate]
        [RulePostingPeriod]
        [ExcelTemplateMember,NonCloneable]
        public DateTime TaxDate
        {
            get
            {
                return _TaxDate;
            }
            set
            {
                SetPropertyValue(nameof(TaxDate), ref _TaxDate, value);
            }
        }

		DateTime _TaxDate;

		// Backing field for the bank account.
		GLAccount fGLAccount;
        // The lookup is limited by the DataSourceCriteria shown above. The account is required
        // only when IsBankAccountRequired is true, which is not the case for opening balances or
        // multi-payment documents.
        [Persistent("GLAccountId")]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND SpecialAccount.Id In(3, 4, 5)")]
        [ModelDefault("LookupProperty", nameof(GLAccount.Description))]
        [RuleRequiredField(TargetCriteria = nameof(IsBankAccountRequired) + " = True")]
        public GLAccount GLAccount
        {
            get
            {
                return fGLAccount;
            }
            set
            {
                SetPropertyValue<GLAccount>(nameof(GLAccount), ref fGLAccount, value);
            }
        }

        [NonPersistent, XafDisplayName("Payment By")]
        public string CustomPaymentBy
        {
            get
            {
                // With multi-payment lines, the distinct deposit account descriptions are joined
                // with ", ". Otherwise the single bank account is shown.
                if (UseMultiPayment && MultiPayments.Count > 0)
                {
                    string pPaymentBy = "";
                    // Each multi-payment line's deposit account description is taken, and Distinct
                    // drops repeats, so two lines paid from the same bank show it once.
                    IEnumerable<string> listPayment = MultiPayments.Select(o => o.DepositTo.Description).Distinct();
                    pPaymentBy = string.Join(", ", listPayment);
                    return pPaymentBy;
                }
                else
                    return GLAccount?.Description;
            }
        }

        // Unlike CustomPaymentBy, this returns an empty string rather than null when no bank
        // account is chosen, and it ignores multi-payment lines.
        [NonPersistent]
        [Browsable(false), ExcelAliasTemplateMember]
        public string GLAccountName
        {
            get
            {
                return GLAccount == null ?
                    string.Empty :
                    GLAccount.Description;
            }
        }

        // Hidden from list and detail views. AfterConstruction fills it with the default pay-to
        // info.
        PaymentReceiptInfo fPaymentReceiptInfo;
        [Persistent("PaymentReceiptInfoId")]
        [XafDisplayName("Pay To Info")]
        [ImmediatePostData]
        [VisibleInDetailView(false)]
        [VisibleInListView(false), VisibleInLookupListView(false)]
        public PaymentReceiptInfo PaymentReceiptInfo
        {
            get
            {
                return fPaymentReceiptInfo;
            }
            set
            {
                SetPropertyValue<PaymentReceiptInfo>(nameof(PaymentReceiptInfo), ref fPaymentReceiptInfo, value);
            }
        }

        // The stored payee name, up to 250 characters. PayTo, IDocBase.Description and
        // IPaymentMethod.Description all read it.
        string fCreditorName;
        [Size(250)]
        [ExcelTemplateMember]
        [EditorAlias("PaymentReceiptInfoPropertyEditor")]
        public string CreditorName
        {
            get
            {
                return fCreditorName;

            }
            set
            {
                SetPropertyValue<string>(nameof(CreditorName), ref fCreditorName, value);
            }
        }

        // An alias of CreditorName, not a separate column. The setter writes CreditorName and then
        // raises a PayTo notice so editors bound to either name refresh.
        [VisibleInListView(false)]
        [PersistentAlias(nameof(CreditorName))]
        [DevExpress.Xpo.DisplayName("Pay To"), Size(250)]
        public string PayTo
        {
            get { return CreditorName; }
            set
            {
                CreditorName = value;
                RaisePropertyChangedEvent(nameof(PayTo));
            }
        }

		string fReferenceNo;
        // Uniqueness is checked only as a warning and only when UseChequeAutoNo is on. The field
        // is locked when the bank setting auto-numbers cheques and does not allow editing.
        [DevExpress.Xpo.DisplayName("Cheque/Ref No."), VisibleInDetailView(false)]        
        [VisibleInListView(false), Size(50), ExcelTemplateMember]
        [RuleUniqueValue(DefaultContexts.Save, ResultType = ValidationResultType.Warning, TargetCriteria = "UseChequeAutoNo = True")]
        [EditorAlias("SysaVelAutoCodeEditor")]
        [AutoDocCode(FormatTableType = TableType.TransactionCodesCheque, DateField = "DocDate")]
        [Appearance("ReferenceNoAppearance", Enabled = false, Criteria = "BankSetting != null && BankSetting.UseChequeAutoNo && BankSetting.IsChequeAllowEdit = False")]
        [ImmediatePostData]
        public string ReferenceNo
		{
			get
			{
				return fReferenceNo;
			}
			set
			{
                // With the auto-running flag set, the incoming value is discarded and the current
                // number is written back, so the field does not change.
                if (_IsAutoRunningChequeNo)
                    SetPropertyValue<string>(nameof(ReferenceNo), ref fReferenceNo, ReferenceNo);
                else
				    SetPropertyValue<string>(nameof(ReferenceNo), ref fReferenceNo, value);

                // Cleared after every assignment, so the guard affects only one write.
                _IsAutoRunningChequeNo = false;
            }
		}

        // Owned bank charges object, created on demand by EnsureBankCharges or CreateBankCharges
        // and deleted in OnDeleting.
        BankCharges _BankCharges;
        // Aggregated, so XPO treats it as part of this payment. It is hidden from every view; the
        // BankChargesAmount and BankChargesAccount properties edit it instead.
        [VisibleInListView(false),VisibleInDetailView(false),VisibleInLookupListView(false)]
        [Aggregated,ExpandObjectMembers(ExpandObjectMembers.Never)]
        [ImmediatePostData]
        public BankCharges BankCharges
        {
            get
            {
                return _BankCharges;
            }
            set
            {
                SetPropertyValue<BankCharges>(nameof(BankCharges), ref _BankCharges, value);
            }
        }
        // Not stored on the payment; it reads and writes the GLAccount of the BankCharges object.
        // The lookup is limited by the DataSourceCriteria shown above.
        [NonPersistent]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [ModelDefault("LookupProperty", nameof(GLAccount.GLAccountCode))]
        [VisibleInDetailView(false),VisibleInListView(false)]
        [ExcelTemplateMember]
        [ImmediatePostData]
        public GLAccount BankChargesAccount
        {
            get
            {
                // Null when no BankCharges object exists yet.
                if (_BankCharges!=null)
                {
                    return _BankCharges.GLAccount;
                }
                return null;
            }
            set
            {
                // Assignments made while saving or loading are ignored, so a persisted BankCharges
                // account is not overwritten by the editor during those phases.
                if(!IsSaving && !IsLoading)
                {
                    // Assigning an account, even null, creates the BankCharges object if none
                    // exists.
                    EnsureBankCharges();
                    _BankCharges.GLAccount = value;
                }
            }
        }
        [NonPersistent]
        [ImmediatePostData]
        [EditorAlias("BankChargesPropertyEditor")]
        [XafDisplayName("Bank Charges")]
        [ExcelTemplateMember]
        public decimal BankChargesAmount
        {
            // Returns zero while the object is saving or loading, even when a BankCharges object
            // exists. Code that reads this during save, such as the bank recon comparison, sees 0.
            get
            {
                if (_BankCharges != null)
                {
                    if (!IsSaving && !IsLoading)
                        return _BankCharges.Amount;
                }
                return decimal.Zero;
            }
            set
            {
                // Setting any amount, including zero, creates the aggregated BankCharges object if
                // none exists yet.
                EnsureBankCharges();

                // The local field exists to raise the property change notice; the value that is
                // kept is the one copied into the BankCharges object next.
                SetPropertyValue(nameof(BankChargesAmount), ref _BankChargesAmount, value);
                _BankCharges.Amount = _BankChargesAmount;
            }
        }

        // Backing field used only for change notification; BankCharges.Amount holds the effective
        // value.
        decimal _BankChargesAmount;

        #region ISupportBankCharges

        // Bank charges are linked to the payment's own bank account.
        GLAccount ISupportBankCharges.BankAccount => GLAccount;

        // Calls CreateBankCharges directly, which builds a new object even when one already
        // exists, unlike EnsureBankCharges.
        void ISupportBankCharges.CreateBankCharges()
        {
            CreateBankCharges();
        }

        // Tells shared bank charges code that these charges belong to a payment.
        BankChargesType ISupportBankCharges.ChargesType => BankChargesType.Payment;

        IBankCharges ISupportBankCharges.BankCharges => BankCharges;

        #endregion ISupportBankCharges

        // Creates the bank charges object only when none exists; both bank charges setters call it
        // before writing.
        void EnsureBankCharges()
        {
            if (_BankCharges == null)
            {
                CreateBankCharges();
            }
        }

        // The BankCharges object is created in this session and owned by this payment. OnDeleting
        // deletes it.
        void CreateBankCharges()
        {
            // The BankCharges constructor receives this payment as its owner.
            _BankCharges = new BankCharges(Session, this);
        }
        
        #endregion Mapping

        #region Base Mapping

        // Backing field for the project.
        PelriNo.BO.Others.Project fProject;
        // The project code feeds cheque and document numbering. The compulsory-project rule checks
        // the selection, and the lookup lists only active projects.
        [ImmediatePostData()]
        [Persistent("ProjectId")]
        [ExcelTemplateMember]
        [RuleCompulsorySelectProject]
        [DataSourceCriteria("IsActive = True"),VisibleInDetailView(false),VisibleInListView(false)]
        public PelriNo.BO.Others.Project Project
        {
            get
            {
                return fProject;
            }
            set
            {
                SetPropertyValue<PelriNo.BO.Others.Project>(nameof(Project), ref fProject, value);
            }
        }
        
        // Backing field for the currency.
        PelriNo.BO.Maint.Currencies fCurrency;
        // The currency is locked when no bank account is chosen or when the bank account has a
        // foreign currency, in which case the currency comes from the account or the supplier.
        [ImmediatePostData()]
        [RuleRequiredField()]
        [Persistent("CurrencyId")]
        [ExcelTemplateMember]

        [Appearance("DisableCurrency",
            Enabled = false,
            Criteria = "GLAccount Is Null Or (GLAccount.Currency Is Not Null And GLAccount.Currency.IsForeign)")]
        public PelriNo.BO.Maint.Currencies Currency
        {
            get
            {
                return fCurrency;
            }
            set
            {
                // Null is replaced by the first currency with IsForeign = 0, so Currency is never
                // set to null through this setter.
                if (value == null)
                    value = Session.FindObject<Currencies>(CriteriaOperator.Parse($"{nameof(Currencies.IsForeign)} = 0"));

                // A new value starts the Currency branch of OnChanged, which refreshes
                // CurrencyRate and ReverseRate for DocDate.
                SetPropertyValue<PelriNo.BO.Maint.Currencies>(nameof(Currency), ref fCurrency, value);
            }
        }

        // Backing field for the exchange rate.
        decimal fCurrencyRate;
        // Shown and edited with 8 decimals. It is locked for local currencies and for reverse-rate
        // currencies, where ReverseRate is edited and converted into this rate.
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        [RuleRequiredField()]
        [SysaVelModule1Member(ModuleValue.Purchase)]
        [Appearance("CurrencyRate",Criteria = "Currency Is Null Or Currency.IsForeign = False Or Currency.ReverseRate = True",Enabled = false)]
        [ModelDefault("DisplayFormat", "N8")]
        [ModelDefault("EditMask", "N8")]
        public decimal CurrencyRate
        {
            get
            {
                return fCurrencyRate;
            }
            set
            {
                // Values of zero or less are ignored, which keeps the previous rate.
                if (value <= 0)
                    return;
                SetPropertyValue<decimal>(nameof(CurrencyRate), ref fCurrencyRate, value);
            }
        }

        // Backing field for the reverse rate.
        decimal fReverseRate;
        // Shown only for a foreign currency whose ReverseRate flag is on; OnChanged turns each
        // change into CurrencyRate = 1 / ReverseRate.
        [Appearance("ReverseRate", Criteria = "Currency Is Null Or Currency.IsForeign = False Or (Currency.IsForeign = True And Currency.ReverseRate = False)", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Hide)]
        [ImmediatePostData()]
        [VisibleInListView(false)]
        [SysaVelModule1Member(ModuleValue.Purchase)]
        [ExcelTemplateMember(NumberFormat = "N8")]
        [ModelDefault("DisplayFormat", "N8")]
        [ModelDefault("EditMask", "N8")]
        public decimal ReverseRate
        {
            get
            {
                return fReverseRate;
            }
            set
            {
                // Values of zero or less are ignored, which keeps the previous reverse rate.
                if (value <= 0)
                    return;
                SetPropertyValue<decimal>(nameof(ReverseRate), ref fReverseRate, value);
            }
        }

        // Backing field for the header description.
        string fDescription;
        // Filled from the predefined default description in AfterConstruction. It is posted
        // through IPostDescription.PostDescription and compared with the saved row in
        // UpdateBankReconNeeded.
        [Size(250)]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        [ExcelTemplateMember]
        [VisibleInListView(false)]
        public string Description
        {
            get
            {
                return fDescription;
            }
            set
            {
                SetPropertyValue<string>(nameof(Description), ref fDescription, value);
            }
        }

        // Free-text notes of unlimited length, edited in a memo editor.
        string _Notes;
        [VisibleInListView(false)]
        [Size(SizeAttribute.Unlimited)]
        [EditorAlias("MemoPropertyEditor")]
        public string Notes
        {
            get
            {
                return _Notes;
            }
            set
            {
                SetPropertyValue<string>(nameof(Notes), ref _Notes, value);
            }
        }

		// Ref1 to Ref5 are free reference fields of up to 50 characters. UpdateBankReconNeeded
		// compares each one with the saved row when modification after reconciliation is off.
		string fRef1;
        [Size(50), DevExpress.Xpo.DisplayName("Reference 1")]
        public string Ref1
        {
            get
            {
                return fRef1;
            }
            set
            {
                SetPropertyValue<string>(nameof(Ref1), ref fRef1, value);
            }
        }

		string fRef2;
        [Size(50), DevExpress.Xpo.DisplayName("Reference 2")]
        public string Ref2
        {
            get
            {
                return fRef2;
            }
            set
            {
                SetPropertyValue<string>(nameof(Ref2), ref fRef2, value);
            }
        }

		string fRef3;
        [Size(50), DevExpress.Xpo.DisplayName("Reference 3")]
        public string Ref3
        {
            get
            {
                return fRef3;
            }
            set
            {
                SetPropertyValue<string>(nameof(Ref3), ref fRef3, value);
            }
        }

		string fRef4;
        [Size(50), DevExpress.Xpo.DisplayName("Reference 4")]
        public string Ref4
        {
            get
            {
                return fRef4;
            }
            set
            {
                SetPropertyValue<string>(nameof(Ref4), ref fRef4, value);
            }
        }

		string fRef5;
        [Size(50), DevExpress.Xpo.DisplayName("Reference 5")]
        public string Ref5
        {
            get
            {
                return fRef5;
            }
            set
            {
                SetPropertyValue<string>(nameof(Ref5), ref fRef5, value);
            }
        }

		// Remark1 to Remark5 have no size attribute. Like the references, they are compared with
		// the saved row in UpdateBankReconNeeded.
		string fRemark1;
        public string Remark1
        {
            get
            {
                return fRemark1;
            }
            set
            {
                SetPropertyValue<string>(nameof(Remark1), ref fRemark1, value);
            }
        }

		string fRemark2;
        public string Remark2
        {
            get
            {
                return fRemark2;
            }
            set
            {
                SetPropertyValue<string>(nameof(Remark2), ref fRemark2, value);
            }
        }

		string fRemark3;
        public string Remark3
        {
            get
            {
                return fRemark3;
            }
            set
            {
                SetPropertyValue<string>(nameof(Remark3), ref fRemark3, value);
            }
        }

		string fRemark4;
        public string Remark4
        {
            get
            {
                return fRemark4;
            }
            set
            {
                SetPropertyValue<string>(nameof(Remark4), ref fRemark4, value);
            }
        }

		string fRemark5;
        public string Remark5
        {
            get
            {
                return fRemark5;
            }
            set
            {
                SetPropertyValue<string>(nameof(Remark5), ref fRemark5, value);
            }
        }

		// Backing field for the purchaser.
		PelriNo.BO.AP.Purchasers fPurchaser;
        // Copied from the supplier in OnChanged. It is compulsory only for AP payments
        // (IsAPPayment), and the lookup lists only active purchasers.
        [Persistent("PurchaserId")]
        [VisibleInListView(false),VisibleInDetailView(false)]
        [ExcelTemplateMember]
        [RuleCompulsorySelectPurchaser(TargetCriteria ="IsAPPayment")]
        [DataSourceCriteria("IsActive = True")]
        public PelriNo.BO.AP.Purchasers Purchaser
		{
			get
			{
				return fPurchaser;
			}
			set
			{
				SetPropertyValue<PelriNo.BO.AP.Purchasers>(nameof(Purchaser), ref fPurchaser, value);
			}
		}

		// Hidden from the UI and not set anywhere in this class.
		PelriNo.BO.Department fDepartment;
        [Persistent("DepartmentId")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Browsable(false)]
        public PelriNo.BO.Department Department
		{
			get
			{
				return fDepartment;
			}
			set
			{
				SetPropertyValue<PelriNo.BO.Department>(nameof(Department), ref fDepartment, value);
			}
		}

		// Backing field for the cost centre.
		PelriNo.BO.CostCentre fCostCentre;
        // Compulsory only for AP payments. It is exposed through IMasterCostCentre together with
        // the detail lines.
        [Persistent("CostCentreId")]
        [VisibleInListView(false),VisibleInDetailView(false)]
        [ExcelTemplateMember]
        [RuleCompulsorySelectCostCentre(TargetCriteria ="IsAPPayment")]
        [DataSourceCriteria("IsActive = True")]
        public PelriNo.BO.CostCentre CostCentre
		{
			get
			{
				return fCostCentre;
			}
			set
			{
				SetPropertyValue<CostCentre>(nameof(CostCentre), ref fCostCentre, value);
			}
		}
		#endregion Mapping

		#region Non Mapping

		// Backing field for the total amount.
		decimal fTotalAmount;
        // The value comes from the calculator type named in CalculatedValue; the setter only
        // stores it and raises the change. It is edited with the pay-all editor.
        [ExcelTemplateMember]
        [CalculatedValue(typeof(TotalAmountCalculator))]
        [EditorAlias("SysaVelPayAllEditor")]
        [VisibleInListView(false)]
        public decimal TotalAmount
        {
            get
            {
                return fTotalAmount;
            }
            set
            {
                SetPropertyValue<decimal>(nameof(TotalAmount), ref fTotalAmount, value);
            }
        }

        // Local-currency counterpart of TotalAmount, filled by its own calculator.
        decimal fTotalAmountLocal;
        [VisibleInDetailView(false), VisibleInListView(false)]
        [CalculatedValue(typeof(TotalAmountLocalCalculator))]
        public decimal TotalAmountLocal
        {
            get
            {
                return fTotalAmountLocal;
            }
            set
            {
                SetPropertyValue<decimal>(nameof(TotalAmountLocal), ref fTotalAmountLocal, value);
            }
        }

        // Backing field for the tax-exclusive total.
        decimal _TaxableTotalAmount;
        // Filled by its calculator and read-only in the UI. OnChanged raises a change notice for
        // it whenever the net or withholding totals change, so bound views refresh.
        [CalculatedValue(typeof(TaxExclusiveTotalAmountCalculator))]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST)]
        [ModelDefault("AllowEdit","false"),XafDisplayName("Taxable Amt")]
        public decimal TaxExclusiveTotalAmount
		{
			get
			{
                return _TaxableTotalAmount;
			}
			set
			{
                SetPropertyValue(nameof(TaxExclusiveTotalAmount), ref _TaxableTotalAmount, value);
			}
		}

        decimal _TaxableTotalAmountLocal;
        [CalculatedValue(typeof(TaxExclusiveTotalAmountLocalCalculator))]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST)]
        [ModelDefault("AllowEdit", "false"), XafDisplayName("Taxable Amt Local")]
        public decimal TaxExclusiveTotalAmountLocal
        {
            get
            {
                return _TaxableTotalAmountLocal;
            }
            set
            {
                SetPropertyValue(nameof(TaxExclusiveTotalAmountLocal), ref _TaxableTotalAmountLocal, value);
            }
        }
        #region IPostDatedCheque Members

        // Read-only in the UI. When true, GetObjectStatusValues adds the post-dated cheque status.
        bool fIsPostDatedCheque = false;
        [XafDisplayName("P.D. Cheque")]
        [ExcelTemplateMember]
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit","False")]
        public bool IsPostDatedCheque
        {
            get
            {
                return fIsPostDatedCheque;
            }
            set
            {
                SetPropertyValue<bool>(nameof(IsPostDatedCheque), ref fIsPostDatedCheque, value);
            }
        }

        // Hidden from views; nothing in this class sets it.
        DateTime fChequePreparedDate;
        [VisibleInListView(false),VisibleInDetailView(false)]
        public DateTime ChequePreparedDate
        {
            get { return fChequePreparedDate; }
            set
            {
                SetPropertyValue<DateTime>(nameof(ChequePreparedDate), ref fChequePreparedDate, value);
            }
        }

        // AfterConstruction sets it to the working date together with DocDate.
        DateTime fChequeDate;
        [VisibleInListView(false),VisibleInDetailView(false)]
        public DateTime ChequeDate
        {
            get { return fChequeDate; }
            set
            {
                SetPropertyValue<DateTime>(nameof(ChequeDate), ref fChequeDate, value);
            }
        }

        // NonCloneable, so a cloned voucher starts as not printed.
        bool fIsChequePrinted;
        [VisibleInListView(false),Browsable(false), XafDisplayName("Cheque Printed")]
        [NonCloneable]
        public bool IsChequePrinted
        {
            get { return fIsChequePrinted; }
            set
            {
                SetPropertyValue<bool>(nameof(IsChequePrinted), ref fIsChequePrinted, value);
            } 
        }

        

        #endregion

        #region IBouncedCheque Members

        // Read-only and hidden. When true, CollectGLPostingItems posts negated copies of every
        // detail line and the status list shows the bounced cheque status.
        bool fIsBouncedCheque = false;
        [VisibleInListView(false),VisibleInDetailView(false)]
        [XafDisplayName("Bounced Cheque")]
        [ModelDefault("AllowEdit", "False")]
        public bool IsBouncedCheque
        {
            get
            {
                return fIsBouncedCheque;
            }
            set
            {
                SetPropertyValue<bool>(nameof(IsBouncedCheque), ref fIsBouncedCheque, value);
            }
        }

        // Passed as BouncedDate on every reversal item that CollectGLPostingItems builds.
        DateTime fBouncedChequeDate;
        [VisibleInListView(false),VisibleInDetailView(false)]
        public DateTime BouncedChequeDate
        {
            get { return fBouncedChequeDate; }
            set
            {
                SetPropertyValue<DateTime>(nameof(BouncedChequeDate), ref fBouncedChequeDate, value);
            }
        }
        #endregion

        #region Totals

        // Backing field for the tax-inclusive flag; ImmediatePostData sends each change to the
        // server at once.
        bool fIsTaxInclusive = false;
        [ImmediatePostData(),SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST), ExcelTemplateMember]
        [VisibleInListView(false)]
        [XafDisplayName("Tax Inclusive")]
        public bool IsTaxInclusive
        {
            get { return fIsTaxInclusive; }
            set { SetPropertyValue<bool>(nameof(IsTaxInclusive), ref fIsTaxInclusive, value); }
        }

        // Backing field for the subtotal, filled by SubtotalAmountCalculator.
        decimal _SubtotalAmount;
        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false),VisibleInDetailView(false)]
        [CalculatedValue(typeof(SubtotalAmountCalculator))]
        public decimal SubtotalAmount
        {
            get
            {
                return _SubtotalAmount;
            }
            set
            {
                SetPropertyValue(nameof(SubtotalAmount), ref _SubtotalAmount, value);
            }
        }

        decimal _SubtotalAmountLocal;
        [VisibleInListView(false),VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        [CalculatedValue(typeof(SubtotalAmountLocalCalculator))]
        public decimal SubtotalAmountLocal
        {
            get
            {
                return _SubtotalAmountLocal;
            }
            set
            {
                SetPropertyValue(nameof(SubtotalAmountLocal), ref _SubtotalAmountLocal, value);
            }
        }

        // Backing field for the tax total, filled by its calculator and used only by the tax
        // modules named in the attribute.
        decimal _TaxTotalAmount;
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST)]
        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [CalculatedValue(typeof(TaxTotalAmountCalculator))]
        public decimal TaxTotalAmount
        {
            get
            {
                return _TaxTotalAmount;
            }
            set
            {
                SetPropertyValue(nameof(TaxTotalAmount), ref _TaxTotalAmount, value);
            }
        }

        decimal _TaxTotalAmountLocal;
        [ModelDefault("AllowEdit","false")]
        [VisibleInListView(false),VisibleInDetailView(false)]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST)]
        [CalculatedValue(typeof(TaxTotalAmountLocalCalculator))]
        public decimal TaxTotalAmountLocal
        {
            get
            {
                return _TaxTotalAmountLocal;
            }
            set
            {
                SetPropertyValue(nameof(TaxTotalAmountLocal), ref _TaxTotalAmountLocal, value);
            }
        }

        #region ISupportWTax

        // Marks this document's withholding tax as payable.
        WTaxType ISupportWTax.WTaxType => WTaxType.Payable;

        // Each detail line is used as a withholding tax line.
        IEnumerable<IWTax> ISupportWTax.WTaxDetails => Details;

        // Backing field for the withholding tax total.
        decimal _WTaxTotalAmount;
        // Filled by its calculator. DueAmount subtracts it after rounding to 2 places, and a
        // change raises the DueAmount notices in OnChanged.
        [VisibleInListView(false)]
        [SysaVelModule2Member(ModuleValue2.WHT), ModelDefault("AllowEdit", "false")]
        [CalculatedValue(typeof(WTaxTotalAmountCalculator))]
        public decimal WTaxTotalAmount
        {
            get
            {
                return _WTaxTotalAmount;
            }
            set
            {
                SetPropertyValue(nameof(WTaxTotalAmount), ref _WTaxTotalAmount, value);
            }
        }

        decimal _WTaxTotalAmountLocal;
        [VisibleInListView(false)]
        [SysaVelModule2Member(ModuleValue2.WHT), ModelDefault("AllowEdit", "false")]
        [CalculatedValue(typeof(WTaxTotalAmountLocalCalculator))]
        public decimal WTaxTotalAmountLocal
        {
            get
            {
                return _WTaxTotalAmountLocal;
            }
            set
            {
                SetPropertyValue(nameof(WTaxTotalAmountLocal), ref _WTaxTotalAmountLocal, value);
            }
        }
        #endregion

        // Backing field for the net total.
        decimal _NetTotalAmount;
        // Filled by NetTotalAmountCalculator. On a new document, a change recomputes a percentage
        // bank charge; on any document it refreshes the DueAmount and tax-exclusive notices.
        [ModelDefault("AllowEdit", "false")]
        [CalculatedValue(typeof(NetTotalAmountCalculator))]
        public decimal NetTotalAmount
        {
            get
            {
                return _NetTotalAmount;
            }
            set
            {
                SetPropertyValue(nameof(NetTotalAmount), ref _NetTotalAmount, value);
            }
        }

        // Local-currency net total. DueAmountLocal is based on it, and bank reconciliation
        // compares it minus BankChargesAmount with the cleared credit.
        decimal _NetTotalAmountLocal;
        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        [CalculatedValue(typeof(NetTotalAmountLocalCalculator))]
        public decimal NetTotalAmountLocal
        {
            get
            {
                return _NetTotalAmountLocal;
            }
            set
            {
                SetPropertyValue(nameof(NetTotalAmountLocal), ref _NetTotalAmountLocal, value);
            }
        }

        // Together with IsReliefImported, it makes GetObjectStatusValues add the imported goods
        // status. NonCloneable, so clones start as false.
        bool _IsK1GoodsRemoved = false;
        [VisibleInListView(false), VisibleInDetailView(false), XafDisplayName("K1 Goods Removed")]
        [ModelDefault("AllowEdit","False")]
        [NonCloneable]
        public bool IsK1GoodsRemoved
        {
            get { return _IsK1GoodsRemoved; }
            set
            {
                SetPropertyValue(nameof(IsK1GoodsRemoved), ref _IsK1GoodsRemoved, value);
            }
        }

        // Set to true in OnSaving when any detail has the imported services tax class; it adds the
        // imported services status.
        bool _IsImportedServicePayment = false;
        [VisibleInListView(false), VisibleInDetailView(false), XafDisplayName("Imported Service Payment")]
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable]
        public bool IsImportedServicePayment
        {
            get { return _IsImportedServicePayment; }
            set
            {
                SetPropertyValue(nameof(IsImportedServicePayment), ref _IsImportedServicePayment, value);
            }
        }

        // Hidden and not browsable. It is read only by GetObjectStatusValues here.
        bool _IsReliefImported = false;
        [VisibleInListView(false), VisibleInDetailView(false), Browsable(false),ModelDefault("AllowEdit","False"),NonCloneable]
        public bool IsReliefImported
        {
            get { return _IsReliefImported; }
            set
            {
                SetPropertyValue(nameof(IsReliefImported), ref _IsReliefImported, value);
            }
        }

        // Backing field for the imported tax code, stored as "ImportedTaxCodeId" and not copied on
        // clone.
        TaxCodes _ImportedTaxCode;
        [VisibleInListView(false),VisibleInDetailView(false),NonCloneable]
        [Persistent("ImportedTaxCodeId")]
        public TaxCodes ImportedTaxCode
        {
            get { return _ImportedTaxCode; }
            set { SetPropertyValue(nameof(ImportedTaxCode), ref _ImportedTaxCode, value); }
        }

        // Not cloned and hidden; nothing in this class sets it.
        decimal fImportedTaxRate;
        [VisibleInListView(false), VisibleInDetailView(false),NonCloneable]
        public decimal ImportedTaxRate
        {
            get
            {
                return fImportedTaxRate;
            }
            set
            {
                SetPropertyValue<decimal>(nameof(ImportedTaxRate), ref fImportedTaxRate, value);
            }
        }

        // Not cloned and hidden; nothing in this class sets it.
        decimal fImportGoodsAmount;
        [VisibleInListView(false), VisibleInDetailView(false),NonCloneable]
        public decimal ImportGoodsAmount
        {
            get
            {
                return fImportGoodsAmount;
            }
            set
            {
                SetPropertyValue<decimal>(nameof(ImportGoodsAmount), ref fImportGoodsAmount, value);
            }
        }

        // Backing field for PostGLDescription.
        bool _PostGLDescription;

        // Set at construction by GetPostDescToGLOption and editable in the detail view.
        [VisibleInDetailView(true), VisibleInListView(false)]
        [DevExpress.Xpo.DisplayName("Post Description To GL")]
        public bool PostGLDescription
        {
            get
            {
                return _PostGLDescription;
            }
            set
            {
                SetPropertyValue(nameof(PostGLDescription), ref _PostGLDescription, value);
            }
        }
        // Posts the header Description as the GL description.
        [NonPersistent, VisibleInDetailView(false), VisibleInListView(false)]
        string IPostDescription.PostDescription => Description;

        // Posts the payee name as the pay/receive description.
        [NonPersistent, VisibleInDetailView(false), VisibleInListView(false)]
        string IPostDescription.PostPayReceiveDescription => PayTo;

        // Aggregated, so the lines belong to the payment. OnSaving walks them by Pos to build
        // descriptions, and the GL, tax, project and cost-centre interfaces all read them.
        [Association("PaymentDetailsReferencesPayments", typeof(PaymentDetail)), Aggregated]
        [ExcelTemplateMember,VisibleInDetailView(false)]
        public XPCollection<PaymentDetail> Details
        {
            get
            {
                return GetCollection<PaymentDetail>("Details");
            }
        }
        #endregion
        #endregion

        #region IUserDefineField Members

        // Backing field for the aggregated K1GoodsRemoved object.
        K1GoodsRemoved _K1GoodsRemoved;
        // Stored as "K1GoodsRemovedId" and not copied on clone. Its TaxCode counts in
        // ITaxableDoc.IsTaxable.
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Persistent("K1GoodsRemovedId"), Aggregated,NonCloneable]
        public K1GoodsRemoved K1GoodsRemoved
        {
            get
            {
                return _K1GoodsRemoved;
            }
            set
            {
                SetPropertyValue<K1GoodsRemoved>(nameof(K1GoodsRemoved), ref _K1GoodsRemoved, value);
            }
        }
        #endregion

        #region ISupportAccountingConsolidation Members

        // Kept in XPO's property store rather than a field. It is not cloned and is hidden from
        // views.
        [VisibleInListView(false), VisibleInDetailView(false), NonCloneable]
        public bool IsDepositDoc
        {
            get => GetPropertyValue<bool>(nameof(IsDepositDoc));
            set => SetPropertyValue(nameof(IsDepositDoc), value);
        }

        #endregion

        // Cached matching rows, created on the first read of MatchedDetails.
        XPCollection<APMatchedData> _MatchedDetails;
        // Aggregated and excluded from serialization. It feeds IsCreditorMatched, which locks the
        // supplier.
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Aggregated]
        [PelriNo.Sys.Attributes.SerializationStrategy(PelriNo.Sys.SerializeStrategy.None)]
        public XPCollection<APMatchedData> MatchedDetails
        {
            get
            {
                // Loaded once by PaymentId and then kept. Rows added elsewhere after the first
                // read are not picked up.
                if (_MatchedDetails == null)
                    _MatchedDetails = new XPCollection<APMatchedData>(
                        Session,
                        new BinaryOperator("PaymentId", Id));
                return _MatchedDetails;
            }
        }

        // Filled only by the UpdateBankReconNeeded getter and returned by
        // ISupportBankRecon.BankRecon, so it stays null until that getter has run.
        BankReconciliation _BankRecon;

        // Stored as a date without time and read-only in the UI. As a plain auto-property,
        // assigning it raises no change notification.
        [NonCloneable, VisibleInListView(false), VisibleInDetailView(false)]
        [DbType("date")] //Use SqlDate in SQL 2008 Or above.
        [ModelDefault("AllowEdit", "False")]
        public DateTime? ClearedDate { get; set; }

        // True only when a bank reconciliation for this document is cleared and still matches the
        // bank account, local credit, entry date, doc code and first-seen supplier. Unless
        // "AllowModifyAfterBankRecon" is on, the stored header fields must also be unchanged and
        // there must be pending APMatchedData changes. The getter also caches the found
        // reconciliation for ISupportBankRecon.BankRecon.
        bool ISupportBankRecon.UpdateBankReconNeeded
        {
            get
            {
                //IsDocClearedInBank
                _BankRecon = Session.FindObject<BankReconciliation>(
                    new BinaryOperator("SourceKey", Id),
                    false);

                // A document that has no reconciliation row, or whose row is not cleared, needs no
                // update.
                if (_BankRecon == null || !_BankRecon.ClearDate.HasValue)
                    return false;

                //check bank recon obj vs payment doc + default creditor
                if (_BankRecon.GLAccount != GLAccount ||
                    _BankRecon.CreditLocal != NetTotalAmountLocal - BankChargesAmount ||
                    _BankRecon.EntryDate != DocDate ||
                    _BankRecon.DocumentCode != DocCode ||
                    (DefaultCreditor != null && Creditor != DefaultCreditor))
                    return false;

                // A missing setting reads as false, so the strict comparison below runs by
                // default.
                var pAllowModify = SystemData.GetSystemData<bool>(Session, "AllowModifyAfterBankRecon",false);
                if (!pAllowModify)
                {
                    // A separate session on the same data layer reads the stored row, so edits
                    // held in this session are compared against the saved values.
                    using (var uow = new Session(Session.DataLayer))
                    {
                        // The true argument makes XPO read the row from the database instead of
                        // its cache.
                        Payment doc = uow.GetObjectByKey<Payment>(this.Id, true);
                        if (doc.Description != this.Description
                            || doc.Purchaser?.Id != this.Purchaser?.Id
                            || doc.Project?.Id != this.Project?.Id
                            || doc.CostCentre?.Id != this.CostCentre?.Id
                            || doc.Ref1 != this.Ref1
                            || doc.Ref2 != this.Ref2
                            || doc.Ref3 != this.Ref3
                            || doc.Ref4 != this.Ref4
                            || doc.Ref5 != this.Ref5
                            || doc.Remark1 != this.Remark1
                            || doc.Remark2 != this.Remark2
                            || doc.Remark3 != this.Remark3
                            || doc.Remark4 != this.Remark4
                            || doc.Remark5 != this.Remark5
                            || doc.ReferenceNo != this.ReferenceNo)
                            return false;
                    }

                    // With modification after reconciliation disabled, the only change accepted is
                    // a pending change to AP matching data.
                    var changes = Session.GetObjectsToSave().OfType<APMatchedData>();
                    // Returns false when no APMatchedData objects are waiting to be saved in this
                    // session.
                    if (changes == null || changes.Count() == 0)
                        return false;
                }
                

                return true;
            }
        }

        // Id is assigned here, so MatchedDetails and GL cleanup can key on it before the first
        // save. Cheque date starts as the working date, and currency and bank account come from
        // the local currency and default accounts.
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            //Set DB Fields Default Values in here
            this.Id = Guid.NewGuid();
            // The document date and the cheque date both start at the application's working date.
            this.DocDate = this.ChequeDate =AppData.WorkingDate;
            // Set explicitly so the tax date is right even if the DocDate branch of OnChanged did
            // not run during construction.
            this.TaxDate = this.DocDate;
            // Starts with the local currency. If the bank account set on the next line has its own
            // currency, the GLAccount branch replaces it, because no supplier is chosen yet.
            Currency = Session.FindObject<Currencies>(CriteriaOperator.Parse("IsForeign = 0"));
            // The default bank account from the interface account setup. On a new document,
            // assigning it can also bring in bank settings, bank charges, cheque number and doc
            // code through OnChanged.
            GLAccount = DefaultInterfaceAccounts.GetDIA(DIAType.BankAccount, Session);
            this.TransferredDeposit = false;
            // The default description is looked up under the table name followed by
            // ".Description".
            this.Description = Descriptions.GetDefaultDescription(Session, this.ClassInfo.TableName + ".Description");
            // The default rounding account is picked up here, so rounding can post without a user
            // choice.
            this.RoundingAdjustmentAccount = Maint.DefaultInterfaceAccounts.GetDIA(DIAType.RoundingAdjustment, Session);

            //PostDescToGLStrategy
            //1. LastSaving - Will be use when didn't find the SystemData(first time for both payment and Receiving)
            this.PaymentReceiptInfo = PaymentReceiptInfo.GetDefaultPaymentInfo(Session);
            // The default pay-to info also fills the payee name.
            if (this.PaymentReceiptInfo != null)
            {
                this.CreditorName = this.PaymentReceiptInfo.Description;
            }

            // Decides the initial PostGLDescription value from system data.
            GetPostDescToGLOption();
        }

        protected override void TriggerObjectChanged(ObjectChangeEventArgs args)
        {
            base.TriggerObjectChanged(args);
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        // Builds the status labels shown for the document. More than one can apply, and they
        // appear in this order: cancelled, bounced, post-dated, imported goods, imported services.
        // An empty list means no special status.
        protected override List<string> GetObjectStatusValues()
        {
            var result = new List<string>();
            if (IsCancelled)
                result.Add(DevExpress.ExpressApp.Utils.CaptionHelper.GetDisplayText(ObjectStatus.Cancelled));
            if (IsBouncedCheque)
                result.Add(DevExpress.ExpressApp.Utils.CaptionHelper.GetDisplayText(ObjectStatus.BouncedCheque));
            if (IsPostDatedCheque)
                result.Add(DevExpress.ExpressApp.Utils.CaptionHelper.GetDisplayText(ObjectStatus.PDCheque));
            if (IsK1GoodsRemoved || IsReliefImported)
                result.Add(DevExpress.ExpressApp.Utils.CaptionHelper.GetDisplayText(ObjectStatus.ImportedGoods));
            if (IsImportedServicePayment)
                result.Add(DevExpress.ExpressApp.Utils.CaptionHelper.GetDisplayText(ObjectStatus.ImportedServices));

            return result;
        }

        private void GetPostDescToGLOption()
        {
            // A missing setting or "LastSaving" falls back to the last saved choice stored under
            // "PostDescLastSave". If that is also absent, descriptions are not posted.
            string pPostDescToGL = SystemData.GetSystemData<string>(Session, "PostDescToGL");
            if (pPostDescToGL == null || pPostDescToGL == PostDescToGLStrategy.LastSaving.ToString())
            {
                //for 1st time, default setting will be LastSaving
                var lastValue = Session.FindObject<SystemData>(new BinaryOperator("SystemDataCode", "PostDescLastSave"));
                // Only the exact text of PostToGL in the last-save row turns posting on; any other
                // stored value turns it off.
                if (lastValue != null && lastValue.SystemDataValue == PostDescToGLStrategy.PostToGL.ToString())
                    PostGLDescription = true;
                else
                    PostGLDescription = false;
            }
            else if (pPostDescToGL == PostDescToGLStrategy.PostToGL.ToString())
                PostGLDescription = true;
            else
                PostGLDescription = false;
        }

        #region IAccountDoc

        // A payment voucher credits the bank account in the GL.
        PelriNo.Common.DRCR IAccountDoc.DRCR => DRCR.CR;
        // Matches the JournalType attribute on the class.
        string IAccountDoc.JournalType => "PV";
        TranxType IAccountDoc.TransactionType => TranxType.GL;
        // The document-level description seen by IDocBase is the payee name, not the Description
        // property.
        string IDocBase.Description => CreditorName;

        // The two tables that hold this document, headers and detail lines.
        public TableType[] TableTypes()
        {
            return new TableType[]
            {
                TableType.Payments,
                TableType.PaymentDetails,
            };
        }

        // GL posting history is keyed by the payment's Id.
        Guid IGLPostingHistory.GetGLPostingDocumentId() => Id;

        [NonPersistent, Browsable(false)]
        public bool IsBankAccountRequired
        {
            // Opening balance documents and multi-payment documents do not need a bank account.
            // With multi-payment, each payment line carries its own account.
            get
            {
                if (this is Sys.Interfaces.IOpeningBalance)
                    return false;
                else if (this != null && UseMultiPayment)
                    return false;
                else
                    return true;
            }
        }

        #endregion

        // The rule shows its message when this returns false. Example: a USD bank account with a
        // supplier in EUR fails, while the same account with local-currency detail accounts and no
        // supplier passes.
        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty(CustomMessageTemplate = "Current currency is {0:Currency}. Using different foreign currency in one transaction is not allowed.")]
        public bool IsBankCurrencyValid
        {
            get
            {
                // With a foreign-currency bank account, a chosen supplier must use that same
                // currency. Without a supplier, no detail line may use an account in a different
                // foreign currency; local-currency accounts are allowed.
                if (GLAccount != null && GLAccount.Currency != null && GLAccount.Currency.IsForeign)
                {
                    if (Creditor != null)
                    {
                        return GLAccount.Currency == Creditor.Currency;
                    }
                    else
                    {
                        PaymentDetail det = Details.Where(o => o.GLAccount != null
                        && o.GLAccount.Currency != null && o.GLAccount.Currency.IsForeign &&
                        o.GLAccount.Currency != GLAccount.Currency).FirstOrDefault();
                        return det == null;
                    }
                }
                else
                    return true;
            }
        }

        // True for subclasses that implement IOpeningBalance.
        [NonPersistent]
        [Browsable(false)]
        public bool IsOpeningBalance => this is Sys.Interfaces.IOpeningBalance;

        // Passes the detail lines' own descriptions, not the combined holder text built in
        // OnSaving, to the helper.
        string IGLPostingDetailDescription.DetailDescription => GLPostingHelper.GetDetailDescription(Details.Select(o => o.Description));

        // Cash rounding is posted against the payment's bank account.
        GLAccount ICashRounding.FromAccount => this.GLAccount;

        // Rounding is based on the net total in document currency.
        decimal ICashRounding.BaseTotalAmount => NetTotalAmount;

        // Rounding applies only when IsRounding is on. Its local value is this amount times
        // CurrencyRate.
        [CalculatedValue(typeof(RoundingAdjustmentCalculator), "IIf(IsRounding, NetTotalAmount, 0)")]
        [ModelDefault("AllowEdit","false")]
        [XafDisplayName("Rounding Adj")]
        [Sys.Attributes.Country("MY;BN;SG;KH")]
        public decimal RoundingAdjustment
        {
            get
            {
                return _RoundingAdjustment;
            }
            set
            {
                SetPropertyValue("RoundingAdjustment", ref _RoundingAdjustment, value);
            }
        }

        [CalculatedValue(typeof(CurrencyCalculator), "RoundingAdjustment * CurrencyRate")]
        [ModelDefault("AllowEdit", "false")]
        [Sys.Attributes.Country("MY;BN;SG;KH")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public decimal RoundingAdjustmentLocal
        {
            get
            {
                return _RoundingAdjustmentLocal;
            }
            set
            {
                SetPropertyValue("RoundingAdjustmentLocal", ref _RoundingAdjustmentLocal, value);
            }
        }

        // Backing field for the rounding switch; a change raises the DueAmount and tax-exclusive
        // notices in OnChanged.
        bool _IsRounding;
        [ImmediatePostData]
        [ExcelTemplateMember]
        [XafDisplayName("Rounding")]
        [Sys.Attributes.Country("MY;BN;SG;KH")]
        public bool IsRounding
        {
            get { return _IsRounding; }
            set
            {
                SetPropertyValue("IsRounding", ref _IsRounding, value);
            }
        }

        // Account for rounding differences, defaulted in AfterConstruction from the interface
        // accounts.
        GLAccount _RoundingAdjustmentAccount;
        [Sys.Attributes.Country("MY;BN;SG;KH")]
        public GLAccount RoundingAdjustmentAccount
        {
            get { return _RoundingAdjustmentAccount; }
            set
            {
                SetPropertyValue("RoundingAdjustmentAccount", ref _RoundingAdjustmentAccount, value);
            }
        }

        decimal _RoundingAdjustment = decimal.Zero;
        decimal _RoundingAdjustmentLocal = decimal.Zero;

        // True when any detail line, the bank charges or the K1GoodsRemoved object has a tax code.
        // Example: untaxed lines but a taxed bank charge still make the document taxable.
        bool ITaxableDoc.IsTaxable()
        {
            return Details.Where(o => o.TaxCode != null).Count() > 0
                || (BankCharges?.TaxCode != null)
                || (K1GoodsRemoved?.TaxCode != null);
        }

        // Detail lines are the items posted to the GL.
        IEnumerable<IAccountDetailItem> IGLPosting.DetailItems => Details;

        void IGLPosting.OnCollectGLPostingItems(CollectGLPostingItemsArguments args)
        {
            CollectGLPostingItems(args);
        }

        // For a bounced cheque, every detail is reposted with all amounts negated to reverse the
        // original entry, each line posted separately.
        protected virtual void CollectGLPostingItems(CollectGLPostingItemsArguments args)
        {
            // A cheque that has not bounced adds no items here; its posting lines come from
            // DetailItems.
            if (IsBouncedCheque)
            {
                foreach (PaymentDetail det in Details)
                {
                    // The reversal item keeps the detail's Id, account, dimensions and tax data,
                    // adds " (Bounced)" to the description and negates every amount field.
                    BouncedChequeAccountDetailItem detail = new BouncedChequeAccountDetailItem(det.Id)
                    {
                        Doc = this,
                        Description = $"{det.Description} ({"Bounced"})",
                        ReferenceNo = det.ReferenceNo,
                        Department = det.Department,
                        CostCentre = det.CostCentre,
                        Project = det.Project,
                        Amount = -det.Amount,
                        AmountLocal = -det.AmountLocal,
                        GLAccount = det.GLAccount,
                        Pos = det.Pos,
                        TaxCode = det.TaxCode,
                        IsTaxInclusive = det.IsTaxInclusive,
                        TaxRate = det.TaxRate,
                        TaxClass = det.TaxClass,
                        TaxClassValue = det.TaxClassValue,
                        TaxClassValueRef = det.TaxClassValueRef,
                        SubAmount = -det.SubAmount,
                        SubAmountLocal = -det.SubAmountLocal,
                        TaxAmount = -det.TaxAmount,
                        TaxAmountLocal = -det.TaxAmountLocal,
                        NetAmount = -det.NetAmount,
                        NetAmountLocal = -det.NetAmountLocal,
                        TaxExclusiveAmount = -det.TaxExclusiveAmount,
                        TaxExclusiveAmountLocal = -det.TaxExclusiveAmountLocal,
                        BouncedDate = this.BouncedChequeDate,
                        GroupPosting = false
                    };

                    // Each reversal is added as its own item, since GroupPosting is false.
                    args.PostingItems.Add(detail);
                }
            }
        }

        PelriNo.BO.Others.Project IMasterProject.Project => this.Project;

        // ToArray takes a copy of the current lines; later additions are not seen through the
        // returned list.
        IList<IDetailProject> IMasterProject.Details => Details.ToArray();

        CostCentre IMasterCostCentre.CostCentre => this.CostCentre;

        IList<IDetailCostCentre> IMasterCostCentre.Details => Details.ToArray();

        PaymentReceiptInfo IMasterPaymentReceiptInfo.PaymentReceiptInfo => this.PaymentReceiptInfo;

        IList<IDetailPaymentReceiptInfo> IMasterPaymentReceiptInfo.Details => Details.ToArray();

        // This document reports no one-cent local difference.
        decimal IAccountDoc.TotalLocalOneCentsDiff => 0m;

        // Gives the base class the detail collection.
        protected override System.Collections.IList DetailsCollection => Details;

        #region Bank Recon

        BankReconciliation ISupportBankRecon.BankRecon => _BankRecon;

        #endregion

        #region IUniqueKey Members

        // Returns the current code, which may be empty before the first save.
        string IUniqueKey.GetCurrentCode()
        {
            return DocCode;
        }

        // Always generates a fresh code, replacing any current one, unlike OnSaving, which keeps
        // an existing code.
        void IUniqueKey.GetNextCode()
        {
            DocCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DocDate, Project);
        }

        // The table name, column and property name match the Persistent and DocCode mapping above.
        string IUniqueKey.TableName => "Payments";
        string IUniqueKey.DocCodeColumnName => "PaymentCode";
        string IUniqueKey.DocCodePropertyName => "DocCode";

        #endregion
        #region ISupportBatchEmail

        // The supplier is the batch email recipient; with no supplier it is null.
        ICompany ISupportBatchEmail.Company => Creditor;
        string ISupportBatchEmail.Code => DocCode;

        #endregion

        #region Transferred Deposit
        // Not stored and hidden. While true, OnSaving saves without GL posting.
        [SysaVelModule1Member(ModuleValue.Sales)]
        [NonPersistent]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public bool TransferredDeposit { get; set; }
        #endregion

        #region 6628

        // Switches between one bank account and multi-payment lines. It affects appearances, the
        // sum rule, IsBankAccountRequired, PaymentMethodMaintenance being required and GL grouping
        // in OnSaving.
        [ImmediatePostData]
        public bool UseMultiPayment
        {
            get { return fUseMultiPayment; }
            set { SetPropertyValue(nameof(UseMultiPayment), ref fUseMultiPayment, value); }
        }

        bool fUseMultiPayment = false;
        // Aggregated multi-payment lines. The class rule requires their Amount total to equal
        // DueAmount when UseMultiPayment is on.
        [DevExpress.Xpo.Association("Payment-MultiPayments"), DevExpress.Xpo.Aggregated]
        public XPCollection<GLAPPaymentMethod> MultiPayments => GetCollection<GLAPPaymentMethod>(nameof(MultiPayments));

        bool ISupportMultiPayment.UseMultiPayment
        {
            get
            {
                return UseMultiPayment;
            }
            set
            {
                UseMultiPayment = value;
            }
        }

        // Multi-payment totals are checked against DueAmount, which already deducts rounded
        // withholding tax.
        decimal ISupportMultiPayment.TotalPayment => DueAmount;

        // Local-currency due amount, with rounded local withholding tax deducted.
        decimal ISupportMultiPayment.TotalPaymentLocal => DueAmountLocal;

        IEnumerable<IPaymentMethod> ISupportMultiPayment.MultiPayments => MultiPayments;

        // A payment without multi-payment lines acts as its own single payment method: its bank
        // account, payee name and net totals.
        GLAccount IPaymentMethod.DepositTo => GLAccount;

        string IPaymentMethod.Description => CreditorName;

        // The net total is used here, before the rounding adjustment and withholding tax that
        // DueAmount applies.
        decimal IPaymentMethod.Amount => NetTotalAmount;

        decimal IPaymentMethod.AmountLocal => NetTotalAmountLocal;
        #endregion
    }
}
