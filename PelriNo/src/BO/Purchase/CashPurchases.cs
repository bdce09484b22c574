/*
 * Records a purchase paid on the spot, and on save either posts it straight to the general ledger
 * or hands it to a Bills record through InheritanceHelper, depending on IsPostToAP.
 * AfterConstruction seeds dates, the payment and rounding accounts, a BankCharges child and the
 * user's last IsPostToAP choice. OnChanged then carries edits of creditor, date, payment account
 * and posting mode into currency, rate, address and bank-charge fields. OnSaving finds the linked
 * Bills row by this object's own Id, clears stale knockoffs on it, recalculates landing cost,
 * fills a missing code, posts, and stores the IsPostToAP preference. ReadKnockoffObjectValues has
 * to snapshot values before editing, because AllowModifyAfterKnockoff and ClearMatchedNeeded
 * compare that snapshot with the current values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.AP;
using PelriNo.BO.GL;
using PelriNo.BO.Inventory;
using PelriNo.BO.MultiPayment;
using PelriNo.BO.Others;
using PelriNo.BO.Sales;
using PelriNo.BO.SerialNumber;
using PelriNo.BO.Maint;
using PelriNo.BO.Stock;
using PelriNo.Common;
using PelriNo.Exceptions;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;
using Xpand.Persistent.Base.General;
using DevExpress.Utils;
using DevExpress.XtraReports.Templates;
using BrowsableAttribute = System.ComponentModel.BrowsableAttribute;

namespace PelriNo.BO.Purchase
{
    #region Cash Purchases
    //For normal Cash Purchases

    
    [OnlineVideo(typeof(CashPurchases))]
    [SysaVelStarterPackPlusModule]
    [SysaVelModule(ModuleValue.Purchase)]
    [NavigationItem("Purchases")]
    [ImageName("Sales_CS")]
    [VisibleInReports]
    [System.ComponentModel.DisplayName("Cash Purchases")]
    [DefaultClassOptions]
    [Appearance("Disable_Creditor_Transferred", Context = "DetailView", Criteria = "CashPurchaseDetailsCollection[Not IsNull(TransferLink)].Count() > 0 And Not IsNull(Creditor)", TargetItems = "Creditor", Enabled = false, FontColor = "Gray")]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    [FriendlyKeyProperty("CashPurchaseCode")]
    [ModelDefault("IsCloneable", "True")]
    [UserDefaultValue("CostCentre", "CostCentre")]
    [RuleModifyAfterBankRecon]
    [CopyMemberAlias("Address1", "P_Address1")]
    [CopyMemberAlias("Address2", "P_Address2")]
    [CopyMemberAlias("Address3", "P_Address3")]
    [CopyMemberAlias("Address4", "P_Address4")]
    [CopyMemberAlias("Phone", "P_Phone")]
    [CopyMemberAlias("Fax", "P_Fax")]
    [CopyMemberAlias("DeliverAddress1", "P_DOAddress1")]
    [CopyMemberAlias("DeliverAddress2", "P_DOAddress2")]
    [CopyMemberAlias("DeliverAddress3", "P_DOAddress3")]
    [CopyMemberAlias("DeliverAddress4", "P_DOAddress4")]
    [CopyMemberAlias("DeliverPhone", "P_DOPhone")]
    [CopyMemberAlias("DeliverFax", "P_DOFax")]
    [CopyMemberAlias("DeliverContact", "P_DOContact")]
    [CopyMemberAlias("Attention", "P_Attention")]
    [CopyMemberAlias("ReferenceNo", "P_ReferenceNo")]
    [CopyMemberAlias("Ref1", "P_Ref1")]
    [CopyMemberAlias("Ref2", "P_Ref2")]
    [CopyMemberAlias("Remark1", "P_Remark1")]
    [CopyMemberAlias("Remark2", "P_Remark2")]
    [CopyMemberAlias("ChequeNo", "P_ChequeNo")]
    [Appearance("PostToAP", Criteria = "IsPostToAP = True", Enabled = false, TargetItems = "PaymentAccount;BankChargesAccount;BankCharges;BankChargesAmount")]
    [UserDefaultValue("Purchaser", "Purchaser")]
    [RuleObjectExists("Id != '@This.Id' And DocCode = '@This.CashPurchaseCode'", InvertResult = true, SkipNullOrEmptyValues = true, CustomMessageTemplate = "Bill '{CashPurchaseCode}' already exists.", LooksFor = typeof(Bills))]
    [ListViewFilter("All", "")]
    [ListViewFilter("Today", "[CashPurchaseDate] = LocalDateTimeToday()")]
    [ListViewFilter("This week", "[CashPurchaseDate] >= LocalDateTimeThisWeek() AND [CashPurchaseDate] < LocalDateTimeNextWeek()")]
    [ListViewFilter("This month", "[CashPurchaseDate] >= LocalDateTimeThisMonth() AND [CashPurchaseDate] < LocalDateTimeNextMonth()")]
    [RuleCriteria("CashPurchases.MultiPayments_CompareDueAmount", "Save", "MultiPayments.Sum(Amount) = DueAmount", CustomMessageTemplate = "Due amount does not equal to the received amount from multi-payments.", TargetCriteria = "UseMultiPayment = True ", TargetContextIDs = "Save", ResultType = ValidationResultType.Error)]
    [Appearance("UseMultiPayment_True", Criteria = "UseMultiPayment = True", Enabled = false, TargetItems = "ReceiveAccount")]
    [Appearance("UseMultiPayment_True_Hide", Criteria = "UseMultiPayment = True", Visibility = ViewItemVisibility.Show, TargetItems = "BankChargesAmount;BankCharges;BankChargesAccount")]
    [Appearance("UseMultiPayment_False", Criteria = "UseMultiPayment = False", Enabled = false, TargetItems = "MultiPayments")]
    public class CashPurchases : PurchaseBaseObject, IGLPosting, IGLPostingHistory, ITaxableDoc, ITaxableAccountDoc, IMasterProject, IMasterCostCentre, ISerialNumberDoc, ISupportBankCharges, ISupportMultiPayment, IImportedService, IKnockoffObjectValidator, IPostToAccounting, IDeferredVAT, IGLPostingFromAccount, ISupportBatchEmail, ISupportGroupFooter, ITransferFromInfo, IMasterLocation, IUniqueKey, IRecurring, ISupportInventoryPurchaseTransferByDoc, ISupportKnockoffValidation, ISupportStockPosting
    {
        // XPO calls this constructor both for new objects and for rows loaded from the database,
        // so defaults belong in AfterConstruction and not here.
        public CashPurchases(Session session)
            : base(session)
        {
        }
        // XPO runs this only for newly created objects, so opening a saved cash purchase never
        // resets its dates, accounts or posting mode.
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            //Pre-define defaults
            this.PostingDate = AppData.WorkingDate;
            // Both dates start on the working date. Later edits of CashPurchaseDate copy it into
            // PostingDate again through OnChanged.
            this.CashPurchaseDate = AppData.WorkingDate;
            // The default payment account is the cash-from-cash-purchase interface account.
            // Switching IsPostToAP back to false later picks the bank-account interface account
            // instead.
            this.PaymentAccount = DefaultInterfaceAccounts.GetDIA(DIAType.CashFromCashPurchase, this.Session);
            this.RoundingAdjustmentAccount = DefaultInterfaceAccounts.GetDIA(DIAType.RoundingAdjustment, this.Session);
            // A BankCharges child is created up front so that BankChargesAmount and
            // BankChargesAccount have an object to write into.
            this.BankCharges = new BankCharges(this.Session, this);
            // Reads the per-user "CP_PostToAP" value that OnSaving writes. FirstOrDefault yields
            // null when this user has never saved one, and the field's default of false then
            // stays.
            string savedPostToAP = Session.Query<UserData>().Where(o => o.UserDataCode == "CP_PostToAP" && o.UserId == SecuritySystem.CurrentUserId.ToString()).Select(o => o.UserDataValue).FirstOrDefault();

            // A saved true goes through SetPropertyValue, so OnChanged's IsPostToAP branch runs.
            // That branch clears PaymentAccount and deletes the BankCharges created just above.
            if (savedPostToAP != null)
                this.IsPostToAP = Boolean.Parse(savedPostToAP);
        }

        /// <summary>
        /// Events
        /// </summary>
        /// 
        [NonPersistent]
        [Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;
        // These _old fields are the snapshot taken by ReadKnockoffObjectValues.
        // AllowModifyAfterKnockoff and ClearMatchedNeeded compare them with the current values to
        // spot edits on a knocked-off bill.
        private bool _oldDeferredVAT;
        private string _oldReferenceNo;
        private bool _oldIsPostToAP;
        private string _oldTitle;
        private Project _oldProject;
        // Backing fields for the persistent properties below. Each setter goes through
        // SetPropertyValue, so every change reaches OnChanged.
        private string fCashPurchaseCode;
        private DateTime fCashPurchaseDate;
        private string fCreditorName;
        private string fAddress1;
        private string fAddress2;
        private string fAddress3;
        private string fAddress4;
        private string fAttention;
        private string fPhone;
        private string fFax;
        private string fReferenceNo;
        private string fRef1;
        private string fRef2;
        private string fRemark1;
        private string fRemark2;
        private string fDeliverContact;
        private string fDeliverPhone;
        private string fDeliverFax;
        private string fDeliverAddress1;
        private string fDeliverAddress2;
        private string fDeliverAddress3;
        private string fDeliverAddress4;
        private bool fIsReceived;
        private DateTime fPostingDate;
        private bool fUseMultiPayment;
        private GLAccount fPaymentAccount;
        private GLBIRClsInfo _GLBIRClsInfo;
        private string fChequeNo;
        private CostCentre fCostCentre;
        private bool fIsPostToAP;
        // Holds the original values of the linked Bills row, read in ReadKnockoffObjectValues and
        // OnSaved. IsClearKnockoffNeeded uses them to decide whether existing AP matches must be
        // dropped.
        PayForObjectValidationHelper<APMatchedData> knockoffHelper = new PayForObjectValidationHelper<APMatchedData>();
        protected override void OnSaving()
        {
            // The whole posting block is skipped when ObjectSpaceHelper.IsRoot returns false or
            // the object is already marked deleted. A delete therefore never re-posts or recreates
            // a bill.
            if (ObjectSpaceHelper.IsRoot(this) && !this.Session.IsObjectMarkedDeleted(this))
            {
                // A Bills row with the same key exists only after an earlier save took the
                // IsPostToAP path.
                Bills bill = this.Session.GetObjectByKey<Bills>(this.Id);
                if (bill != null)
                {
                    // Knockoffs are cleared before posting, because the bill is about to change.
                    // CanSkipKnockoffValidation lets a caller keep them.
                    if (!CanSkipKnockoffValidation && knockoffHelper.IsClearKnockoffNeeded(this.Session, bill))
                    {
                        knockoffHelper.ClearKnockoff(this.Session, bill);
                    }
                }
                // Landing cost is recalculated only when the Inventory module is enabled. It runs
                // before any GL or AP posting below.
                if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.Inventory))
                    LandingCostHelper.RecalculateLandingCost(this.Session, this.CashPurchaseDetailsCollection);

                // Only lines with a Stock item get their posting account ensured. Lines without
                // stock keep whatever account they already hold.
                foreach (CashPurchaseDetails detail in this.CashPurchaseDetailsCollection)
                {
                    if (detail.Stock != null)
                        detail.EnsurePostingAccount();
                }

                // A blank code is filled from the auto-code generator, using CashPurchaseDate and
                // Project. A code the user typed is left as it is.
                if (String.IsNullOrEmpty(this.CashPurchaseCode))
                {
                    this.CashPurchaseCode = AutoCodeGenerator.GenerateNextDocCode(this.Session, this.ClassInfo, this.CashPurchaseDate, this.Project);
                }

                // The two posting paths exclude each other. The direct path first deletes any bill
                // left from an earlier AP posting, so the same purchase is not recorded in both AP
                // and GL at once.
                if (!this.IsPostToAP)
                {
                    if (bill != null)
                        bill.Delete();

                    //if Use MultiPayment and MultiPayment line > 1 then seperate posting by each record
                    bool combinedEntries = true;
                    if (this.UseMultiPayment && this.MultiPayments.Count > 1)
                        combinedEntries = !SystemData.GetSystemData<bool>(Session, "MultiPaymentMultiGLPosting", false);
                    GLPostingHelper.PostDocToGL(this.Session, this, combinedEntries);
                }
                else
                    InheritanceHelper.PostCashPurchaseToBill(this);

                // Stores the current choice for this user, so that the next new cash purchase
                // starts with the same IsPostToAP value in AfterConstruction.
                UserData.SetUserData(Session, "CP_PostToAP", IsPostToAP, true);
            }
            // The base OnSaving runs after the posting, so any code the base adds sees the
            // generated CashPurchaseCode.
            base.OnSaving();
        }
        // Deleting removes the linked bill, the stock-in serial rows and the price-history entries
        // before the base delete runs.
        protected override void OnDeleting()
        {
            // The Bills row is found by this object's Id and deleted with it, whether or not
            // IsPostToAP is currently set.
            Bills bills = this.Session.GetObjectByKey<Bills>(this.Id);
            if (bills != null)
                bills.Delete();

            // An empty Id means the object never received a key, so no StockInSerialNo row can
            // point at it through DocId.
            if (this.Id != Guid.Empty)
            {
                XPCollection<StockInSerialNo> srlines = new XPCollection<StockInSerialNo>(this.Session, CriteriaOperator.Parse("DocId=?", this.Id), new SortProperty[0]);
                this.Session.Delete(srlines);
            }

            // Only lines with both Stock and UOM take part, because only those can have purchase
            // price history to update.
            foreach (CashPurchaseDetails item in this.CashPurchaseDetailsCollection.Where(o => o.Stock != null && o.UOM != null))
                StockPurchasePriceHistory.UpdateDeletedPrice(this.Session, item);

            base.OnDeleting();
        }
        // Call this before the user edits anything, so that the knockoff validation properties
        // have a baseline. The header and detail snapshot is taken only when a linked bill exists,
        // while _oldIsPostToAP is always refreshed.
        public void ReadKnockoffObjectValues()
        {
            Bills originalBills = this.Session.GetObjectByKey<Bills>(this.Id);
            if (originalBills != null)
            {
                knockoffHelper.ReadOriginalValues(originalBills);
                _oldDeferredVAT = this.IsDeferredVAT;
                _oldReferenceNo = this.ReferenceNo;
                _oldTitle = this.Title;
                _oldProject = this.Project;
                // A new object has no stored detail values, so the details record their originals
                // only for objects already in the database.
                if (!Session.IsNewObject(this))
                    this.CashPurchaseDetailsCollection.ToList().ForEach(a => a.ReadOriginalValues());
            }
            _oldIsPostToAP = this.IsPostToAP;
        }
        // After a save, the helper re-reads the bill, so that later comparisons start from what
        // was just stored and not from the values before this save.
        protected override void OnSaved()
        {
            Bills originalBills = this.Session.GetObjectByKey<Bills>(this.Id);
            if (originalBills != null)
                knockoffHelper.ReadOriginalValues(originalBills);
            base.OnSaved();
        }
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            // Loading and saving assignments are ignored here. Otherwise reading a row from the
            // database, or posting during OnSaving, would re-run the cascades below and overwrite
            // stored values.
            if (!this.IsLoading && !this.IsSaving)
            {
                bool isNew = Session.IsNewObject(this);
                if (propertyName == nameof(Creditor) || propertyName == nameof(CashPurchaseDate))
                {
                    if (propertyName == nameof(CashPurchaseDate))
                    {
                        // PostingDate always follows the document date. DefaultTransactionDate
                        // records the date an existing document had before its first date change
                        // in this object's life, and only once. Moving it from day A to day B and
                        // then to day C leaves day A.
                        PostingDate = CashPurchaseDate;
                        if (!IsNew && DefaultTransactionDate == DateTime.MinValue)
                            DefaultTransactionDate = (DateTime)oldValue;
                    }
                    if (propertyName == nameof(Creditor))
                    {
                        // A creditor change copies its currency, purchaser, default purchase
                        // rates, name, contact, phone and fax. Clearing the creditor falls back to
                        // the local currency, the default purchaser and empty strings.
                        Currency = this.Creditor == null ? Currencies.GetLocalCurrency(Session) : Creditor.Currency;
                        Purchaser = this.Creditor == null ? Purchasers.GetDefault(Session) : Creditor.Purchaser;
                        this.CurrencyRate = Currency.DefaultPurchaseRate;
                        this.ReverseRate = Currency.DefaultPurchaseReverseRate;
                        CreditorName = this.Creditor == null ? string.Empty : Creditor.CompanyName;
                        Address1 = this.Creditor == null ? string.Empty : Creditor.Address1;
                        Address2 = this.Creditor == null ? string.Empty : Creditor.Address2;
                        Address3 = this.Creditor == null ? string.Empty : Creditor.Address3;
                        Address4 = this.Creditor == null ? string.Empty : Creditor.Address4;
                        Attention = this.Creditor == null ? string.Empty : Creditor.ContactPerson;
                        Phone = this.Creditor == null ? string.Empty : Creditor.PhoneNo1;
                        Fax = this.Creditor == null ? string.Empty : Creditor.FaxNo1;
                    }
                    // Without a creditor, the currency is reset and the method returns early. This
                    // skips the foreign-rate lookup and the deferred-VAT copy, which both read
                    // Creditor.
                    if (this.Creditor == null)
                    {   
                        ResetCurrencyIfAdvanceCurrency();
                        return;
                    }
                    // This applies only to new documents in a foreign currency with a date set.
                    // With the Currency module on and a payment account chosen, the currency
                    // follows the account. Otherwise the period rate is used when it is positive,
                    // and a zero result keeps the rate already set.
                    if (isNew && !this.IsLoading && !this.IsSaving && Currency.IsForeign && this.CashPurchaseDate != DateTime.MinValue)
                    {
                        if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue.Currency) && PaymentAccount != null)
                            ResetCurrencyIfAdvanceCurrency();
                        else
                        {
                            decimal currencyRate = Currencies.GetPurchaseCurrencyRateByPeriod(this.Session, Currency.Id, CashPurchaseDate);
                            if (currencyRate > 0)
                                this.CurrencyRate = currencyRate;
                        }
                    }    
                    // Deferred VAT is copied from the creditor only on new documents. Changing the
                    // creditor of a saved document keeps its existing flag.
                    if(isNew && propertyName == nameof(Creditor))
                        this.IsDeferredVAT = Creditor.IsDeferredVAT;
                }
                else if (propertyName == nameof(CashPurchaseCode))
                {
                    // A renamed code is pushed at once to the linked bill's DocCode, so that the
                    // AP document keeps the same number.
                    Bills bill = this.Session.GetObjectByKey<Bills>(this.Id);
                    if (bill != null)
                        bill.DocCode = this.CashPurchaseCode;
                }
                else if (propertyName == nameof(IsPostToAP))
                {
                    // Posting to AP leaves no payment account and no bank charges, so both are
                    // removed. Turning AP off restores the bank-account interface account, which
                    // is not the cash account that AfterConstruction uses.
                    if (this.IsPostToAP)    //Post to AP
                    {
                        this.PaymentAccount = null;
                        if (this.BankCharges != null)
                            this.Session.Delete(this.BankCharges);
                        this.BankCharges = null;
                    }
                    else    //Not Post to AP
                    {
                        this.PaymentAccount = DefaultInterfaceAccounts.GetDIA(DIAType.BankAccount, this.Session);
                    }
                    // Currency is recalculated after the account change. Assigning PaymentAccount
                    // above also runs the PaymentAccount branch on its own.
                    ResetCurrencyIfAdvanceCurrency();
                }
                else if (propertyName == nameof(UseMultiPayment))
                {
                    // Multi-payment and single-account payment exclude each other, so
                    // ResetPaymentAccount clears or restores the account for the new mode.
                    ResetPaymentAccount();
                }
                else if (propertyName == nameof(PaymentAccount))
                {
                    // A new account can change the document currency in multi-currency setups. For
                    // new documents only, the account's BankAccountSettings supply the bank
                    // charges account, falling back to the bank-charges interface account, and the
                    // charge amount.
                    ResetCurrencyIfAdvanceCurrency();
                    if (isNew && this.BankSetting != null)
                    {
                        if (BankSetting.BankChargesAccount != null)
                            BankChargesAccount = BankSetting.BankChargesAccount;
                        else
                            BankChargesAccount = DefaultInterfaceAccounts.GetDIA(DIAType.BankCharges, this.Session);

                        if (!String.IsNullOrEmpty(BankSetting.BankCharges))
                            GetBankChargesAmount();
                    }
                }
                else if (propertyName == nameof(NetTotalAmount))
                {
                    // For new documents, a percentage bank charge follows the net total as lines
                    // are edited. Saved documents keep their stored charge.
                    if (isNew)
                        GetBankChargesAmount();
                }
            }
        }

        // A setting ending in "%" passes that text and NetTotalAmount to DiscountHelper with
        // percentage handling; "2%" of a 500 total is worked out there. Any other text is parsed
        // as a fixed amount, so "15" gives 15, and text that decimal.Parse cannot read throws
        // FormatException. With no setting or an empty value the amount becomes 0.
        private void GetBankChargesAmount()
        {
            if (this.BankSetting != null && !String.IsNullOrEmpty(BankSetting.BankCharges))
            {
                if (BankSetting.BankCharges.EndsWith("%"))
                    BankChargesAmount = DiscountHelper.GetDiscountAmount(NetTotalAmount, BankSetting.BankCharges, DiscountMethod.ByValueAndPercentage);
                else
                    BankChargesAmount = decimal.Parse(BankSetting.BankCharges);
            }
            else
                BankChargesAmount = 0M;

            // BankChargesAmount is non-persistent and its setter writes to the child object, not
            // through SetPropertyValue. The change event is raised by hand so that bound editors
            // refresh.
            this.RaisePropertyChangedEvent(nameof(this.BankChargesAmount));
        }

        // Currency is first taken from the creditor, or the local currency without one. With the
        // Currency module on, it is then moved to the payment account's currency, when there is an
        // account, along with that currency's period rates.
        private void ResetCurrencyIfAdvanceCurrency()
        {
            bool IsMalti = SysaVelModuleHelper.IsModuleEnabled(ModuleValue.Currency);
            Currency = this.Creditor == null ? Currencies.GetLocalCurrency(Session) : Creditor.Currency;
            
            // With multi-currency on and no payment account, the creditor's currency gets the
            // period rate. The default purchase rate is used when the period rate is not positive.
            // The reverse rate is taken from the period lookup either way.
            if (IsMalti && PaymentAccount == null)  
            {
                decimal currencyRate = Currencies.GetPurchaseCurrencyRateByPeriod(this.Session, Currency.Id, CashPurchaseDate);
                if (currencyRate > 0)
                    this.CurrencyRate = currencyRate;
                else if (Currency.DefaultPurchaseRate > 0)
                    this.CurrencyRate = Currency.DefaultPurchaseRate;
                ReverseRate = Currencies.GetPurchaseCurrencyReverseRateByPeriod(this.Session, Currency.Id, CashPurchaseDate);
            }

            if (PaymentAccount == null)
                return;
            bool isNew = Session.IsNewObject(this);
            // The switch is skipped only when the Currency module is off, or when an existing
            // document already matches the account currency during loading or saving. Callers from
            // OnChanged are never loading or saving, so for them the switch always happens when
            // the module is on.
            if ((!(!isNew && Currency == PaymentAccount.Currency) || (!IsLoading && !IsSaving)) && IsMalti)
            {
                Currency = PaymentAccount.Currency;
                decimal currencyRate = Currencies.GetPurchaseCurrencyRateByPeriod(this.Session, PaymentAccount.Currency.Id, CashPurchaseDate);
                if (currencyRate > 0)
                    this.CurrencyRate = currencyRate;
                else if (Currency.DefaultPurchaseRate > 0)
                    this.CurrencyRate = Currency.DefaultPurchaseRate;
                ReverseRate = Currencies.GetPurchaseCurrencyReverseRateByPeriod(this.Session, PaymentAccount.Currency.Id, CashPurchaseDate);
            }
        }

        // Under AP posting or multi-payment there is no single paying account, so the account and
        // the bank charges child are removed. Otherwise the cash interface account returns, and
        // surviving bank charges take on the document's currency and rate.
        private void ResetPaymentAccount()
        {
            if (this.IsPostToAP || this.UseMultiPayment)
            {
                this.PaymentAccount = null;
                if (this.BankCharges != null)
                    this.Session.Delete(this.BankCharges);
                this.BankCharges = null;
            }
            else
            {
                PaymentAccount = DefaultInterfaceAccounts.GetDIA(DIAType.CashFromCashPurchase, this.Session);
                if (BankCharges != null)
                {
                    BankCharges.Currency = this.Currency;
                    BankCharges.CurrencyRate = this.CurrencyRate;
                }
            }
        }

        // Copies the same creditor fields as OnChanged, but leaves currency, rates and purchaser
        // alone. With a null creditor every field becomes an empty string.
        public void LoadCompanyInfo()
        {
            this.CreditorName = this.Creditor == null ? string.Empty : Creditor.CompanyName;
            this.Address1 = this.Creditor == null ? string.Empty : Creditor.Address1;
            this.Address2 = this.Creditor == null ? string.Empty : Creditor.Address2;
            this.Address3 = this.Creditor == null ? string.Empty : Creditor.Address3;
            this.Address4 = this.Creditor == null ? string.Empty : Creditor.Address4;
            this.Attention = this.Creditor == null ? string.Empty : Creditor.ContactPerson;
            this.Fax = this.Creditor == null ? string.Empty : Creditor.FaxNo1;
            this.Phone = this.Creditor == null ? string.Empty : Creditor.PhoneNo1;
        }
        /// <summary>
        /// Properties
        /// </summary>
        #region 1st tab - general

        [Indexed(Name = "UQ_CashPurchases_CashPurchaseCode", Unique = true)]
        [RuleUniqueValue(CustomMessageTemplate = "Cash Purchase '{CashPurchaseCode}' already exists.")]
        [Size(30)]
        [AutoDocCode(CodeField = "CashPurchaseCode", DateField = "PostingDate", TableName = "CashPurchases", ProjectField = "Project")]
        [EditorAlias("SysaVelAutoCodeEditor")]
        [ImmediatePostData()]
        [NonCloneable]
        [ExcelTemplateMember]
        public string CashPurchaseCode
        {
            // The unique index and RuleUniqueValue reject duplicate codes. A blank code is filled
            // in OnSaving, and any change is mirrored to the linked bill's DocCode through
            // OnChanged.
            get { return fCashPurchaseCode; }
            set { SetPropertyValue("CashPurchaseCode", ref fCashPurchaseCode, value); }
        }

        [NonCloneable]
        [ImmediatePostData()]
        [ExcelTemplateMember]
        [EditorAlias("DocDatePropertyEditor")]
        public DateTime CashPurchaseDate
        {
            // ImmediatePostData sends each edit to OnChanged straight away, which resets
            // PostingDate and may refresh the currency rate for new foreign-currency documents.
            get { return fCashPurchaseDate; }
            set { SetPropertyValue("CashPurchaseDate", ref fCashPurchaseDate, value); }
        }

        public string CreditorName
        {
            get { return fCreditorName; }
            // Filled from the creditor's company name and still editable afterwards. It also
            // serves as IDocBase.Description and as the description of the payment-account GL
            // line.
            set { SetPropertyValue("CreditorName", ref fCreditorName, value); }
        }
        public string Address1
        {
            get { return fAddress1; }
            // The address, contact, phone and fax fields hold a copy of the creditor data at the
            // time it was chosen. Editing them does not touch the creditor record.
            set { SetPropertyValue("Address1", ref fAddress1, value); }
        }
        public string Address2
        {
            get { return fAddress2; }
            set { SetPropertyValue("Address2", ref fAddress2, value); }
        }
        public string Address3
        {
            get { return fAddress3; }
            set { SetPropertyValue("Address3", ref fAddress3, value); }
        }
        public string Address4
        {
            get { return fAddress4; }
            set { SetPropertyValue("Address4", ref fAddress4, value); }
        }
        public string Attention
        {
            get { return fAttention; }
            set { SetPropertyValue("Attention", ref fAttention, value); }
        }
        [Size(100)]
        public string Phone
        {
            get { return fPhone; }
            set { SetPropertyValue("Phone", ref fPhone, value); }
        }
        [Size(100)]
        public string Fax
        {
            get { return fFax; }
            set { SetPropertyValue("Fax", ref fFax, value); }
        }
        [Size(50)]
        public string ReferenceNo
        {
            get { return fReferenceNo; }
            set { SetPropertyValue("ReferenceNo", ref fReferenceNo, value); }
        }
        [Size(50)]
        public string Ref1
        {
            get { return fRef1; }
            set { SetPropertyValue("Ref1", ref fRef1, value); }
        }
        [Size(50)]
        public string Ref2
        {
            get { return fRef2; }
            set { SetPropertyValue("Ref2", ref fRef2, value); }
        }
        [Size(50)]
        public string Remark1
        {
            get { return fRemark1; }
            set { SetPropertyValue("Remark1", ref fRemark1, value); }
        }
        [Size(50)]
        public string Remark2
        {
            get { return fRemark2; }
            set { SetPropertyValue("Remark2", ref fRemark2, value); }
        }

        [Size(50)]
        public string DeliverContact
        {
            get { return fDeliverContact; }
            set { SetPropertyValue("DeliverContact", ref fDeliverContact, value); }
        }
        [Size(100)]
        public string DeliverPhone
        {
            get { return fDeliverPhone; }
            set { SetPropertyValue("DeliverPhone", ref fDeliverPhone, value); }
        }
        [Size(100)]
        public string DeliverFax
        {
            get { return fDeliverFax; }
            set { SetPropertyValue("DeliverFax", ref fDeliverFax, value); }
        }
        public string DeliverAddress1
        {
            get { return fDeliverAddress1; }
            set { SetPropertyValue("DeliverAddress1", ref fDeliverAddress1, value); }
        }
        public string DeliverAddress2
        {
            get { return fDeliverAddress2; }
            set { SetPropertyValue("DeliverAddress2", ref fDeliverAddress2, value); }
        }
        public string DeliverAddress3
        {
            get { return fDeliverAddress3; }
            set { SetPropertyValue("DeliverAddress3", ref fDeliverAddress3, value); }
        }
        public string DeliverAddress4
        {
            get { return fDeliverAddress4; }
            set { SetPropertyValue("DeliverAddress4", ref fDeliverAddress4, value); }
        }
        [DisplayName("Received")]
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable]
        [VisibleInListView(false)]
        public bool IsReceived
        {
            // Not editable in the UI and never cloned, and not set anywhere in this class.
            // GetObjectStatus shows it as the Received status.
            get { return fIsReceived; }
            set { SetPropertyValue("IsReceived", ref fIsReceived, value); }
        }


        [RuleRequiredField]
        [RulePostingPeriod]
        [RuleCutoffDate]
        [NonCloneable]
        public DateTime PostingDate
        {
            // Required, and checked against the open posting period and the cutoff date. Any later
            // change of CashPurchaseDate overwrites it, so set it after the document date when the
            // two must differ.
            get { return fPostingDate; }
            set { SetPropertyValue("PostingDate", ref fPostingDate, value); }
        }


        [ImmediatePostData]
        [VisibleInListView(false)]
        public bool UseMultiPayment
        {
            // When true, the save rule requires the sum of MultiPayments amounts to equal
            // DueAmount exactly. Toggling it runs ResetPaymentAccount.
            get { return fUseMultiPayment; }
            set { SetPropertyValue("UseMultiPayment", ref fUseMultiPayment, value); }
        }

        [ModelDefault("LookupProperty", "Description")]
        [ImmediatePostData()]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND SpecialAccount.Id In(3, 4, 5)")]
        [Appearance("PaymentAccount", Criteria = "IsPostToAP = true", Enabled = false)]
        [RuleRequiredField(DefaultContexts.Save, CustomMessageTemplate = "Payment Account must not be empty.", TargetCriteria = "IsPostToAP = false And UseMultiPayment = false")]
        [Persistent("PaymentAccountId")]
        public GLAccount PaymentAccount
        {
            // Required at save only when the purchase is neither posted to AP nor paid by
            // multi-payment. It is the credited account in direct GL posting,
            // IAccountDoc.GLAccount, and the key used to look up BankSetting.
            get { return fPaymentAccount; }
            set { SetPropertyValue("PaymentAccount", ref fPaymentAccount, value); }
        }

        [Association("CP-MultiPayments")]
        [Aggregated]
        public XPCollection<CPPaymentMethod> MultiPayments
        {
            // Being aggregated, the payment lines are deleted together with the cash purchase.
            // Their total is what the multi-payment save rule compares with DueAmount.
            get { return GetCollection<CPPaymentMethod>("MultiPayments"); }
        }
        [Aggregated]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        [DisplayName("BIR Classification")]
        [Country("PH")]
        [ExcelTemplateMember]
        public GLBIRClsInfo GLBIRClsInfo
        {
            // Hidden in both views and aggregated, so it is owned by this purchase.
            get { return _GLBIRClsInfo; }
            set { SetPropertyValue("GLBIRClsInfo", ref _GLBIRClsInfo, value); }
        }

        #endregion


        #region 9th tab - Other Info
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [Aggregated()]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        public BankCharges BankCharges
        {
            // The bank charges child is created lazily by EnsureBankCharges. It is deleted and set
            // to null whenever IsPostToAP or UseMultiPayment takes the payment account away.
            get { return _BankCharges; }
            set { SetPropertyValue("BankCharges", ref _BankCharges, value); }
        }
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [ModelDefault("LookupProperty", "GLAccountCode")]
        [ImmediatePostData()]
        public GLAccount BankChargesAccount
        {
            // This is a non-persistent view of the child's GLAccount. It reads null when no
            // BankCharges child exists.
            get
            {
                if (_BankCharges != null)
                    return _BankCharges.GLAccount;
                else
                    return null;
            }
            set
            {
                // Writes during loading or saving are dropped, so restoring state never creates a
                // BankCharges child. Other writes create the child if needed.
                if (!IsSaving && !IsLoading)
                {
                    EnsureBankCharges();
                    _BankCharges.GLAccount = value;
                }
            }
        }
        [ImmediatePostData()]
        [XafDisplayName("Bank Charges")]
        [NonPersistent]
        [EditorAlias("BankChargesPropertyEditor")]
        public decimal BankChargesAmount
        {
            // This is a non-persistent view of the child's Amount. It reads 0 when no BankCharges
            // child exists.
            get
            {
                if (_BankCharges != null)
                {
                    return _BankCharges.Amount;
                }
                else
                    return 0M;
            }
            set
            {
                // Unlike BankChargesAccount, every write creates the child, even a write of 0 from
                // GetBankChargesAmount.
                EnsureBankCharges();
                _BankCharges.Amount = value;
            }
        }
        GLAccount ISupportBankCharges.BankAccount
        {
            // Bank charges are charged against the same account that pays the purchase.
            get { return PaymentAccount; }
        }
        private void EnsureBankCharges()
        {
            if (_BankCharges == null)
                CreateBankCharges();
        }
        private void CreateBankCharges()
        {
            _BankCharges = new BankCharges(this.Session, this);
        }
        [NonPersistent()]
        [VisibleInLookupListView(false)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public BankAccountSettings BankSetting
        {
            // Queried on every read. It returns the first BankAccountSettings whose GLAccount is
            // the payment account, and null when there is no account or no matching setting.
            get
            {
                if (PaymentAccount != null)
                    return Session.Query<BankAccountSettings>().Where(o => o.GLAccount == PaymentAccount).FirstOrDefault();
                else
                    return null;
            }
        }
        [Size(50)]
        public string ChequeNo
        {
            // It also serves as IReferenceSimple.ReferenceNo and as the reference on the
            // payment-account GL line, in place of the ReferenceNo property.
            get { return fChequeNo; }
            set { SetPropertyValue("ChequeNo", ref fChequeNo, value); }
        }

        [Persistent("CostCentreId")]
        [RuleCompulsorySelectCostCentre]
        [DataSourceCriteria("IsActive = True")]
        public CostCentre CostCentre
        {
            // Copied onto the payment-account GL line, and exposed to cost-centre helpers through
            // IMasterCostCentre.
            get { return fCostCentre; }
            set { SetPropertyValue("CostCentre", ref fCostCentre, value); }
        }
        [ImmediatePostData]
        [ExcelTemplateMember]
        public bool IsPostToAP
        {
            // Chooses between the two posting paths in OnSaving. Changes go to OnChanged at once,
            // and the value is remembered per user after each save.
            get { return fIsPostToAP; }
            set { SetPropertyValue("IsPostToAP", ref fIsPostToAP, value); }
        }

        #endregion


        #region Inventory Items
        [Aggregated(), Association("CashPurchaseDetailsReferencesCashPurchases")]
        [ExcelTemplateMember]
        public XPCollection<CashPurchaseDetails> CashPurchaseDetailsCollection
        {
            // Being aggregated, the detail lines are deleted with the purchase. The same
            // collection feeds the inventory, stock, GL, tax, project, cost-centre, location and
            // serial-number views below.
            get { return GetCollection<CashPurchaseDetails>("CashPurchaseDetailsCollection"); }
        }
        #endregion

        string IReferenceSimple.ReferenceNo
        {
            get
            {
                // The interface reference is the cheque number, not ReferenceNo.
                return ChequeNo;
            }
        }

        DRCR IAccountDoc.DRCR
        {
            // The document side is credit, which matches the negated amount posted to
            // PaymentAccount in CollectGLPostingItems.
            get { return DRCR.CR; }
        }

        GLAccount IAccountDoc.GLAccount
        {
            get { return PaymentAccount; }
        }

        string IDocBase.Description
        {
            get { return CreditorName; }
        }

        string IDocBase.DocCode
        {
            get { return CashPurchaseCode; }
        }

        DateTime IDocDate.DocDate
        {
            get { return CashPurchaseDate; }
            set { CashPurchaseDate = value; }
        }

        string IAccountDoc.JournalType
        {
            // The journal type code under which this document posts.
            get { return "CP"; }
        }

        TranxType IAccountDoc.TransactionType
        {
            get { return TranxType.Purchase; }
        }

        public TableType[] TableTypes()
        {
            // Names the header and detail tables this document spans.
            return new TableType[] { Common.TableType.CashPurchases, Common.TableType.CashPurchaseDetails };
        }

        Guid Interfaces.IGLPostingHistory.GetGLPostingDocumentId()
        {
            return Id;
        }

        protected override IInventoryDetailItem[] GetInventoryDetailItems()
        {
            // Returns every detail line unfiltered, unlike GetStockPosting and
            // IGLPosting.DetailItems.
            IInventoryDetailItem[] result = (from detail in this.CashPurchaseDetailsCollection
                                             select detail).ToArray();

            return result;
        }

        protected override System.Collections.IList DetailsCollection
        {
            get { return CashPurchaseDetailsCollection; }
        }

        protected override string DocDatePropertyName
        {
            // Tells the base class which property holds the document date.
            get { return nameof(CashPurchaseDate); }
        }
        IList<IInventoryTransferTo> Interfaces.ISupportInventoryTransferByDoc.Details
        {
            get { return CashPurchaseDetailsCollection.ToArray(); }
        }

        IList<IStockTransactionItem> ISupportStockPosting.GetStockPosting()
        {
            // Keeps only lines with a stock item, a UOM and a non-zero quantity. Lines whose
            // TransferLink points at a GoodsReceivedNoteDetail are left out, so goods already
            // taken in through that note are not posted again here.
            CashPurchaseDetails[] result = CashPurchaseDetailsCollection.Where(o => o.Stock != null && o.UOM != null && o.Qty != 0 && (o.TransferLink == null || o.TransferLink.GoodsReceivedNoteDetail == null)).ToArray();
            return result;
        }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        [DisplayName("Imported Service")]
        [NonCloneable]
        public bool IsImportedServicePosted
        {
            get
            {
                // Read-only in the UI and not cloned. GetObjectStatus reports it as the
                // imported-services status.
                return _IsImportedServicePosted;
            }
            set
            {
                SetPropertyValue("IsImportedServicePosted", ref _IsImportedServicePosted, value);
            }
        }

        [NonCloneable]
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [Size(3000)]
        [DisplayName("Transfer From")]
        [EditorAlias("TransferFromInfoPropertyEditor")]
        public string TransferFromInfo
        {
            // Stored through XPO's named property storage, without a backing field.
            get { return GetPropertyValue<string>(nameof(TransferFromInfo)); }
            set { SetPropertyValue(nameof(TransferFromInfo), value); }
        }

        IEnumerable<ITaxableAccountDetailItem> IImportedService.DetailItems
        {
            get
            {
                // All detail lines are offered as taxable service items.
                return CashPurchaseDetailsCollection.ToList();
            }
        }
        public override string GetObjectStatus()
        {
            // Appends each true flag to the base status, with ", " only between entries. An empty
            // base status with IsPostToAP and IsReceived true gives the posted-to-AP caption, a
            // comma, and the received caption.
            string result = base.GetObjectStatus();
            if (IsPostToAP) result += (result == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.PostedToAP);
            if (IsSerialNoInUsed) result += (result == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.SerialNoUsed);
            if (IsReceived) result += (result == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.Received);
            if (IsImportedServicePosted) result += (result == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.ImportedServices);
            return result;
        }
        bool ISupportMultiPayment.UseMultiPayment
        {
            get { return UseMultiPayment; }
            set { UseMultiPayment = value; }
        }

        decimal ISupportMultiPayment.TotalPayment
        {
            // The multi-payment total is DueAmount, which is the amount the save rule compares
            // with the payment lines.
            get { return DueAmount; }
        }

        decimal ISupportMultiPayment.TotalPaymentLocal
        {
            get { return DueAmountLocal; }
        }

        IEnumerable<IPaymentMethod> ISupportMultiPayment.MultiPayments
        {
            get { return MultiPayments; }
        }

        [NonPersistent()]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save;Delete", CustomMessageTemplate = "Bill '{CashPurchaseCode}' is already knocked-off. Modification is not allowed.", ResultType = ValidationResultType.Error)]
        public bool AllowModifyAfterKnockoff
        {
            // Backs an error rule on Save and Delete. A false result blocks the action with the
            // knocked-off message.
            get
            {
                // Only saved documents with a linked bill are checked. New documents and ones
                // never posted to AP pass.
                if (!Session.IsNewObject(this))
                {
                    Bills bill = Session.GetObjectByKey<Bills>(Id);
                    if (bill != null)
                    {
                        // Reloaded so that matches made elsewhere since the bill was loaded are
                        // counted.
                        bill.MatchedDataCollection.Reload();
                        if (bill.MatchedDataCollection.Count > 0 && !SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false))
                        {
                            // Once the bill has matches and the "AllowModifyAfterKnockOff" setting
                            // is off, switching IsPostToAP away from the snapshot value is
                            // refused.
                            if (_oldIsPostToAP != IsPostToAP)
                                return false;
                        }
                        if (IsPostToAP)
                        {
                            // For the "PH" country code, with matches and the setting off,
                            // changing deferred VAT, reference, title, project, or any line's
                            // stock, description or tax code is also refused.
                            if (GlobalData.CountryCode == "PH")
                            {
                                if (!Session.IsNewObject(this))
                                {

                                    if (bill.MatchedDataCollection.Count > 0 && !SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false))
                                    {
                                        if (_oldDeferredVAT != IsDeferredVAT)
                                            return false;
                                        if (_oldReferenceNo != ReferenceNo) return false;
                                        if (_oldTitle != Title) return false;
                                        if (_oldProject != Project) return false;
                                        foreach (CashPurchaseDetails item in CashPurchaseDetailsCollection)
                                        {
                                            if (item.OldStock != item.Stock) return false;
                                            if (item.OldDescription != item.Description) return false;
                                            if (item.OldTaxCode != item.TaxCode) return false;
                                        }
                                    }
                                }
                            }

                            // Copies current header values onto the bill in the session, so that
                            // knockoffHelper compares the edited state against the originals it
                            // read. Because of this, reading the property changes the bill.
                            bill.NetTotalAmount = this.NetTotalAmount;
                            bill.NetTotalAmountLocal = this.NetTotalAmountLocal;
                            bill.IsCancelled = this.IsCancelled;
                            bill.DocCode = this.CashPurchaseCode;
                            bill.CurrencyRate = this.CurrencyRate;
                            bill.Creditor = this.Creditor;
                            bill.DocDate = this.CashPurchaseDate;

                            // If the edit would still need matches cleared, the outcome depends
                            // only on the "AllowModifyAfterKnockOff" setting.
                            bool isClearingKnockoffNeeded = knockoffHelper.IsClearKnockoffNeeded(this.Session, bill);
                            if (isClearingKnockoffNeeded)
                            {
                                return SystemData.GetSystemData<bool>(this.Session, "AllowModifyAfterKnockOff", false);
                            }
                        }
                    }
                }
                return true;
            }
        }

        [NonPersistent()]
        [Browsable(false)]
        [RuleFromBoolProperty(DefaultContexts.Save, InvertResult = true, TargetContextIDs = "Save", CustomMessageTemplate = "{CashPurchaseCode} is already knocked-off. Matched data will be cleared.", ResultType = ValidationResultType.Warning)]
        public bool ClearMatchedNeeded
        {
            get
            {
                if (!Session.IsNewObject(this) && SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false))
                {
                    Bills bill = Session.GetObjectByKey<Bills>(Id);
                    if (bill != null)
                    {
                        bill.MatchedDataCollection.Reload();
                        if (bill.MatchedDataCollection.Count > 0)
                        {
                            // These checks are the ones AllowModifyAfterKnockoff treats as
                            // blocking. Here they only trigger the warning, because the setting
                            // allows the change.
                            if (_oldIsPostToAP != IsPostToAP)
                                return true;
                        }
                        if (IsPostToAP)
                        {
                            if (GlobalData.CountryCode == "PH")
                            {
                                if (!Session.IsNewObject(this))
                                {
                                    if (bill.MatchedDataCollection.Count > 0)
                                    {
                                        if (_oldDeferredVAT != IsDeferredVAT)
                                            return true;
                                        if (_oldReferenceNo != ReferenceNo) return true;
                                        if (_oldTitle != Title) return true;
                                        if (_oldProject != Project) return true;
                                        foreach (CashPurchaseDetails item in CashPurchaseDetailsCollection)
                                        {
                                            if (item.OldStock != item.Stock) return true;
                                            if (item.OldDescription != item.Description) return true;
                                            if (item.OldTaxCode != item.TaxCode) return true;
                                        }
                                    }
                                }
                            }

                            // Copies the same values onto the bill as AllowModifyAfterKnockoff
                            // before asking the helper whether matches will be cleared.
                            bill.NetTotalAmount = this.NetTotalAmount;
                            bill.NetTotalAmountLocal = this.NetTotalAmountLocal;
                            bill.IsCancelled = this.IsCancelled;
                            bill.DocCode = this.CashPurchaseCode;
                            bill.CurrencyRate = this.CurrencyRate;
                            bill.Creditor = this.Creditor;
                            bill.DocDate = this.CashPurchaseDate;

                            bool isClearingKnockoffNeeded = knockoffHelper.IsClearKnockoffNeeded(this.Session, bill);
                            return isClearingKnockoffNeeded;
                        }
                    }
                }
                return false;
            }
        }


        [NonPersistent()]
        [RuleFromBoolProperty(DefaultContexts.Delete, InvertResult = true, TargetContextIDs = "Delete", CustomMessageTemplate = "{CashPurchaseCode} is already knocked-off. Matched data will be cleared.", ResultType = ValidationResultType.Warning), Browsable(false)]
        public bool IsDeletingMatched
        {
            get
            {
                if (!Session.IsNewObject(this))
                {
                    if (IsPostToAP)
                    {
                        Bills bill = Session.GetObjectByKey<Bills>(Id);
                        if (bill != null)
                        {
                            bool isClearingKnockoffNeeded = knockoffHelper.IsMatched(this.Session, bill);
                            return isClearingKnockoffNeeded;
                        }
                    }
                }
                return false;
            }
        }

        Project IMasterProject.Project
        {
            // Project and cost-centre helpers read the header value together with every detail
            // line.
            get { return Project; }
        }

        IList<IDetailProject> IMasterProject.Details
        {
            get
            {
                return CashPurchaseDetailsCollection.ToArray();
            }
        }

        CostCentre Interfaces.IMasterCostCentre.CostCentre
        {
            get
            {
                return CostCentre;
            }
        }

        IList<IDetailCostCentre> Interfaces.IMasterCostCentre.Details
        {
            get
            {
                return CashPurchaseDetailsCollection.ToArray(); ;
            }
        }
        StockLocations IMasterLocation.Location
        {
            // The header location is the inherited StockLocation, paired with every detail line.
            get { return this.StockLocation; }
        }

        IList<IDetailLocation> IMasterLocation.Details
        {
            get
            {
                return CashPurchaseDetailsCollection.ToArray();
            }
        }

        public System.Collections.Generic.IList<ISerialNumber> SerialNumbers
        {
            get
            {
                // Each detail line is returned as an ISerialNumber. A null collection yields null
                // instead of an empty list.
                if (CashPurchaseDetailsCollection != null)
                {
                    List<ISerialNumber> result = CashPurchaseDetailsCollection.Select(o => o).ToList<ISerialNumber>();
                    return result;
                }
                else
                    return null;
            }
        }

        [ImmediatePostData]
        [Browsable(false)]
        public bool IsSerialNoInUsed
        {
            get
            {
                // Lines are picked by a non-empty SerialNoCol, but their SerialNumber text is what
                // gets split on commas. A line holding "A1,A2" is in use if any StockOutSerialNo
                // has SerialNo "A1" or "A2", and one query runs per line.
                var query = CashPurchaseDetailsCollection.Where(o => !String.IsNullOrEmpty(o.SerialNoCol)).Select(o => o.SerialNumber);
                foreach (string item in query)
                {
                    string[] srlnmbers = item.Split(',');
                    if (Session.Query<PelriNo.BO.SerialNumber.StockOutSerialNo>().Where(a => srlnmbers.Contains(a.SerialNo)).Any())
                        return true;
                }
                return false;
            }
        }

        IEnumerable<IAccountDetailItem> IGLPosting.DetailItems
        {
            // GL detail lines must have a stock item whose ItemTypeCode is not "T" and must not be
            // bundled. A null IsBundled counts as not bundled.
            get { return this.CashPurchaseDetailsCollection.Where(o => o.Stock != null && o.Stock.ItemTypeCode!="T" && (!o.IsBundled.HasValue || !o.IsBundled.Value)); }
        }

        void IGLPosting.OnCollectGLPostingItems(CollectGLPostingItemsArguments args)
        {
            CollectGLPostingItems(args);
        }

        // Builds the full posting list in order: detail lines, bank charges, the credit to
        // PaymentAccount, then multi-payment and rounding lines when not posted to AP, and finally
        // withholding-tax lines. Any previous content of args.PostingItems is cleared first.
        protected virtual void CollectGLPostingItems(CollectGLPostingItemsArguments args)
        {
            List<IAccountDetailItem> postingItems = args.PostingItems;
            postingItems.Clear();
            postingItems.AddRange(args.Owner.DetailItems);

            IEnumerable<IAccountDetailItem> bankChargesPostingItems = GLPostingHelper.GetBankChargesPostingItems(this.Session, this, this);
            postingItems.AddRange(bankChargesPostingItems);

            decimal netTotalIn = NetTotalAmount;
            decimal netTotalInLocal = NetTotalAmountLocal;

            // The payment credit is added only when the local net total is positive. A total of
            // 100 at rate 4 gives a line of -100 and -400, so a zero or negative total adds no
            // payment line.
            if (netTotalInLocal > 0)
            {
                // A new document may still have an empty key, so one is assigned here for the
                // posting line to reference.
                if (Id == Guid.Empty)
                    Id = Guid.NewGuid();

                AccountDetailItem detailItem = new AccountDetailItem(Id);
                detailItem.CostCentre = CostCentre;
                detailItem.Department = Department;
                detailItem.Description = CreditorName;
                detailItem.DetailDescription = GLPostingHelper.GetDetailDescription(CashPurchaseDetailsCollection.Select(o => o.Description));
                detailItem.Doc = this;
                detailItem.GLAccount = PaymentAccount;
                detailItem.Project = Project;
                detailItem.ReferenceNo = ChequeNo;
                detailItem.SetAmount(-netTotalIn, -netTotalInLocal);
                postingItems.Add(detailItem);
            }


            if (!IsPostToAP)
            {
                // Payment lines have their local amounts adjusted against DueAmount and
                // DueAmountLocal before their posting items are made.
                if(UseMultiPayment)
                    MultiPayment.PaymentMethod.AdjustPaymentLocalAmount(MultiPayments, DueAmount, DueAmountLocal);
                postingItems.AddRange(GLPostingHelper.GetMultiPaymentPostingItems(this.Session, this));

                //Rounding adjustment for non-posted to ap
                if (RoundingAdjustment != 0)
                {
                    // A non-zero rounding adjustment needs an account. The interface default is
                    // tried, and DefaultInterfaceAccountNotDefined is thrown when none is set.
                    if(RoundingAdjustmentAccount == null)
                        RoundingAdjustmentAccount = DefaultInterfaceAccounts.GetDIA(DIAType.RoundingAdjustment, this.Session);
                    if (RoundingAdjustmentAccount == null)
                        throw new DefaultInterfaceAccountNotDefined(DIAType.RoundingAdjustment);
                    postingItems.AddRange(GLPostingHelper.GetRoundingAdjustmentPostingItems(this.Session, this, this));
                }
            }


            // Withholding-tax lines are added on both posting paths, using the document's WTaxType
            // and every detail line.
            postingItems.AddRange(GLPostingHelper.GetWTaxPostingItems(this.Session, this, ((ISupportWTax)this).WTaxType, CashPurchaseDetailsCollection, false));
        }

        IBankCharges ISupportBankCharges.BankCharges
        {
            get { return BankCharges; }
        }
        BankChargesType ISupportBankCharges.ChargesType
        {
            get
            {
                // Bank charges on this document are always of the payment type.
                return BankChargesType.Payment;
            }
        }

        void ISupportBankCharges.CreateBankCharges()
        {
            CreateBankCharges();
        }

        protected override GLAccount GetRoundingFromAccount()
        {
            // Rounding is taken from the payment account only for a direct single-account payment.
            // Under AP or multi-payment there is no such account.
            if (!IsPostToAP && !UseMultiPayment)
                return PaymentAccount;
            else
                return null;
        }
        bool ITaxableDoc.IsTaxable()
        {
            // Taxable when any detail line has a tax code, or when the bank charges child carries
            // one.
            return CashPurchaseDetailsCollection.Where(o => o.TaxCode != null).Count() > 0 || (this.BankCharges != null && this.BankCharges.TaxCode != null);
        }

        public void ClearCompanyInfo()
        {
            // Setting Creditor to null first runs OnChanged's creditor branch, which blanks the
            // fields and resets the currency. The assignments below then set those fields to null
            // instead of empty strings.
            Creditor = null;
            CreditorName = null;
            Address1 = null;
            Address2 = null;
            Address3 = null;
            Address4 = null;
            Attention = null;
            Fax = null;
            Phone = null;
        }

        [VisibleInListView(false)]
        [ImmediatePostData]
        [DisplayName("Deferred VAT")]
        [SysaVelModule1Member(ModuleValue.DeferredVAT)]
        [ExcelTemplateMember(Index = 30)]
        [Country("PH")]
        public bool IsDeferredVAT
        {
            get 
            { 
                // Copied from the creditor only when a new document's creditor is chosen. Changing
                // it on a knocked-off AP bill is checked under the "PH" country rules above.
                return _IsDeferredVAT; 
            }
            set 
            { 
                SetPropertyValue("IsDeferredVAT", ref _IsDeferredVAT, value); 
            }
        }

        bool IPostToAccounting.IsPostToAccounting
        {
            // Accounting treats the document as posted elsewhere exactly when it is posted to AP.
            get { return IsPostToAP; }
        }

        ICollection<ITaxableAccountDetailItem> IDeferredVAT.TaxableDetailItems
        {
            get { return CashPurchaseDetailsCollection.ToArray(); }
        }

        // Sums each detail line's one-cent local difference, for balancing the posting.
        decimal IAccountDoc.TotalLocalOneCentsDiff => DetailsCollection.Cast<IAccountDetailItem>().Sum(o => o.LocalOneCentsDiff);

        GLAccount IGLPostingFromAccount.FromAccount 
        { 
            get
            {
                // The creditor's GL account comes first, and PaymentAccount is used only when
                // there is no creditor.
                if (Creditor != null)
                    return Creditor.GLAccount;
                else
                    return PaymentAccount;
            } 
        }

        ICompany ISupportBatchEmail.Company => this.Creditor;

        string ISupportBatchEmail.Code => this.CashPurchaseCode;
        string IUniqueKey.GetCurrentCode()
        {
            // Both code members go through CashPurchaseCode, and GetNextCode uses the same
            // generator call as OnSaving.
            return this.CashPurchaseCode;
        }

        void IUniqueKey.GetNextCode()
        {
            this.CashPurchaseCode = AutoCodeGenerator.GenerateNextDocCode(this.Session, this.ClassInfo, this.CashPurchaseDate, this.Project);
        }

        // Table, column and property names used to check code uniqueness.
        string IUniqueKey.TableName => "CashPurchases";

        string IUniqueKey.DocCodeColumnName => "CashPurchaseCode";

        string IUniqueKey.DocCodePropertyName => "CashPurchaseCode";

        string IRecurring.DocCode
        { 
            // Recurring copies read and write the code and the document date. Setting DocDate goes
            // through CashPurchaseDate, so PostingDate follows it.
            get => this.CashPurchaseCode;
            set => this.CashPurchaseCode = value;
        }
        decimal IRecurring.Amount => this.NetTotalAmount;

        DateTime IRecurring.DocDate
        {
            get => this.CashPurchaseDate;
            set => this.CashPurchaseDate = value;
        }

        [NonPersistent()]
        [Browsable(false)]
        public bool CanSkipKnockoffValidation
        {
            // A non-persistent per-instance flag. When true, OnSaving keeps existing knockoffs on
            // the linked bill instead of clearing them.
            get
            {
                return _CanSkipKnockoffValidation;
            }
            set
            {
                SetPropertyValue(nameof(CanSkipKnockoffValidation), ref _CanSkipKnockoffValidation, value);
            }
        }
        // Backing fields for properties declared above; _BankCharges is created on demand by
        // CreateBankCharges.
        bool _CanSkipKnockoffValidation = false;
        private bool _IsImportedServicePosted;
        private BankCharges _BankCharges;
        private bool _IsDeferredVAT;
    }
    #endregion
}
