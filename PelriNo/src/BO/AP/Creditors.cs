/*
 * Defines the supplier record for the payables module as a persisted XPO object that owns a
 * payable ledger account of its own. New records get defaults from lookup helpers in
 * AfterConstruction. While editing, OnChanged mirrors code and name changes onto an existing
 * ledger account. On save, OnSaving fills a missing control account, code and currency and then
 * calls SyncGLAccount, which creates the ledger account with the supplier's own Id when none
 * exists and copies the supplier fields onto it. The same ledger account is what credit control,
 * the transaction check, balance updates and merging work through. Class-level attributes drive
 * the UI: the list filters compare the stored status text, and the appearance rules switch fields
 * on the payment method text and the country setting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Model;
using PelriNo.Attributes;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Xpo;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.BO.GST;
using PelriNo.BO.WTax;
using PelriNo.BO.Inventory;
using PelriNo.Sys.Security;
using Xpand.Persistent.Base.General;
using System.Text.RegularExpressions;
using PelriNo.ValueConverters;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using PelriNo.ValidationRules;
using DevExpress.ExpressApp.Security.Strategy;

namespace PelriNo.BO.AP
{
    // The three list filters compare StatusValue with fixed strings, and the Status setter writes
    // the CreditorStatus member name into that column, so renaming an enum member would stop new
    // values from matching these filters. The two payment appearance rules key on
    // PaymentMethodValue. When it equals the one fixed method name, the bank and id fields are
    // hidden. The biller fields are shown under the opposite condition. The credit info button
    // rule reads ShowActionContainer, which depends on the global country code and not on this
    // record.
    [SysaVelStarterPackModule("")]
    [SysaVelFreeModule]
    [SysaVelModule(ModuleValue.AP, ModuleValue.Purchase)]
    [NavigationItem("AP")]
    [VisibleInReports()]
    [FriendlyKeyProperty("CompanyCode")]
    [XafDefaultProperty("CompanyCode")]
    [System.ComponentModel.DisplayName("Suppliers")]
    [ImageName("BO_Vendor")]
    [Appearance("HideAPCreditInfoButton", AppearanceItemType = "ViewItem", TargetItems = "APCreditInfoButton", Criteria = "ShowActionContainer = False", Context = "DetailView", Visibility = ViewItemVisibility.Hide)]
    [Appearance("HideforJompay", AppearanceItemType = "ViewItem", TargetItems = "PaymentBank;PaymentBankAccNo;PaymentNewId;PaymentOldId;PaymentOtherId", Criteria = "PaymentMethodValue = 'JOMPAY'", Context = "DetailView", Visibility = ViewItemVisibility.Hide)]
    [Appearance("ShowforJompay", AppearanceItemType = "ViewItem", TargetItems = "PaymentBillerCode;PaymentReference1;PaymentReference2", Criteria = "PaymentMethodValue != 'JOMPAY'", Context = "DetailView", Visibility = ViewItemVisibility.Show)]
    [ModelDefault("IsCloneable", "True")]
    [ListViewFilter("Active", "StatusValue = 'ACTIVE'", Index = 0)]
    [ListViewFilter("Inactive", "StatusValue = 'INACTIVE'", Index = 1)]
    [ListViewFilter("Suspended", "StatusValue = 'SUSPENDED'", Index = 2)]
    [DefaultClassOptions]
    [RuleObjectNotInUse("StockPurchasePriceHistory")]
    [Appearance("Title", FontStyle = FontStyle.Bold, TargetItems = "Lbl_BillingContact;Lbl_AccountContact;Lbl_ManagementContact;Lbl_GuarantorInfo")]
    [CopyAlias("COMPANY")]
    [UserDefaultValue("Purchaser", "Purchaser"), UserDefaultValue("Category", "CreditorCategory")]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    [OnlineVideo(typeof(Creditors))]
    public class Creditors : XPBaseObject, ICompany, IUserDefineField, ICreditLimitOwner, IEntityName, IAutoCode, IDefaultWTaxCode, IExcelAllowEmptyKey,
        INotifyMessage, IMergableValidation, IMergable, IMergableUpdateBalance, IMergableLinkObject
    {

        // XPO uses this session constructor both when it loads rows and when it creates new
        // objects, so defaults belong in AfterConstruction and not here.
        public Creditors(Session session) : base(session) { }
        // XPO calls this only for newly created objects, not for rows loaded from the database, so
        // suppliers that are already stored keep their saved values.
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // These are the new-record defaults. The control account, code and currency are set
            // again on save if they are still empty.
            StartDate = AppData.WorkingDate;
            // If no default control account is configured, this can be null. OnSaving and
            // SyncGLAccount repeat the same lookup before they need it.
            ControlAccount = DefaultInterfaceAccounts.GetDIA(DIAType.CreditorControlAccount, Session);
            // If no default term exists, Term stays null and the required-field rule on Term
            // blocks the save until one is chosen.
            Term = Terms.GetDefault(Session);
            StatementType = StatementType.OpenItem;
            StatementCycle = StatementCycle.Monthly;
            BillingCycle = BillingCycle.Monthly;
            Area = Areas.GetDefault(Session);
            Category = CreditorCategory.GetDefault(Session);
            Purchaser = Purchasers.GetDefault(Session);
            Currency = Currencies.GetLocalCurrency(Session);
            // The Status setter stores the text ACTIVE in StatusValue, so a new supplier shows
            // under the Active list filter.
            Status = CreditorStatus.ACTIVE;
        }

        // While the supplier is edited, the code and name are pushed onto an existing ledger
        // account straight away. The full copy of every field happens in OnSaving.
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // Only an existing ledger account is updated here. A new supplier has no GLAccount
            // until SyncGLAccount runs on save, so its edits reach the account at that point
            // instead.
            if (propertyName == "CompanyCode" && GLAccount != null)
            {
                // The code is copied as it is, including null or empty, so clearing the supplier
                // code also clears the ledger account code until the next save regenerates it.
                GLAccount.GLAccountCode = CompanyCode;
            }
            else if (propertyName == "CompanyName" && GLAccount != null)
            {
                GLAccount.Description = CompanyName;
                // With no code yet, typing a name generates one. This needs ControlAccount to be
                // set, because AutoCode reads its code.
                if (string.IsNullOrEmpty(CompanyCode))
                    AutoCode();
            }
        }

        protected override void OnSaved()
        {
            base.OnSaved();
        }
        // On delete, nothing is defaulted or synced. The order matters: the control account has to
        // be set before AutoCode, which reads ControlAccount.GLAccountCode, and the code and
        // currency have to be set before SyncGLAccount copies them.
        protected override void OnSaving()
        {
            if (!IsDeleted)
            {
                if (ControlAccount == null) ControlAccount = DefaultInterfaceAccounts.GetDIA(DIAType.CreditorControlAccount, Session);
                // Unlike the name-guarded call inside SyncGLAccount, this call runs even when
                // CompanyName is empty, so the generator can receive a null or empty name.
                if (string.IsNullOrEmpty(CompanyCode)) AutoCode();
                if (Currency == null)
                {
                    Currency = Currencies.GetLocalCurrency(Session);
                }
                // The sync runs after all three fallbacks, so the ledger account receives the
                // code, currency and control account that this save will store.
                SyncGLAccount();
            }
            // The base save logic runs last, after the ledger account fields are already set for
            // this save.
            base.OnSaving();
        }

        // Keeps the linked payable ledger account in step with this supplier, creating it on first
        // use. The ledger account is given the supplier's own Id, so the two records share one
        // key; that is why an empty Id is filled in before the account is made.
        private void SyncGLAccount()
        {
            if (GLAccount == null)
            {
                // An empty Id has to be replaced here, or the new ledger account would be keyed by
                // an empty Guid.
                if (Id == Guid.Empty)
                    Id = Guid.NewGuid();
                // Assigning GLAccount goes through SetPropertyValue and raises OnChanged for
                // GLAccount. That handler reacts only to CompanyCode and CompanyName, so no fields
                // are copied at this point; the lines below do the copying.
                GLAccount = new GLAccount(Session) { Id = Id };
            }
            // The code is needed before it is copied onto the ledger account below. It is only
            // generated when a name exists, because AutoCode passes CompanyName to the generator.
            if (!string.IsNullOrEmpty(CompanyName) && string.IsNullOrEmpty(CompanyCode))
                AutoCode();
            // Supplier ledger accounts are always credit-side accounts.
            GLAccount.DRCR = DRCR.CR;
            // These copies overwrite any code, description, currency or notes edited directly on
            // the ledger account, each time the supplier is saved.
            GLAccount.GLAccountCode = CompanyCode;
            GLAccount.Description = CompanyName;
            GLAccount.Currency = Currency;
            GLAccount.Notes = Notes;
            // Only ACTIVE suppliers give an active ledger account; INACTIVE and SUSPENDED both
            // switch it off.
            GLAccount.IsActive = Status == CreditorStatus.ACTIVE;
            // When the control account is missing it is only looked up here. SubAccount,
            // SpecialAccount and AccountType are then left as they were until the next sync,
            // because that branch sets nothing on the ledger account.
            if (ControlAccount == null)
                ControlAccount = DefaultInterfaceAccounts.GetDIA(DIAType.CreditorControlAccount, Session);
            else
            {
                // This is reassigned on every sync, so a changed control account reaches the
                // ledger account at the next save.
                GLAccount.SubAccount = ControlAccount;
                // The special account is fetched by the fixed key 14. It is null if no row with
                // that key exists.
                GLAccount.SpecialAccount = Session.GetObjectByKey<SpecialAccounts>(14);
                // The account type is taken from the control account and is never set separately,
                // so the two accounts keep the same type after each sync.
                GLAccount.AccountType = ControlAccount.AccountType;
            }
        }

        // The matrix is built with this supplier as its owner. It is therefore bound to this one
        // instance and is not shared between suppliers.
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public PurchaseCreditControlMatrix CreditLimitMatrix
        {
            get
            {
                // Created lazily and kept for the life of this instance.
                if (_CreditLimitMatrix == null) _CreditLimitMatrix = new PurchaseCreditControlMatrix(Session, this);
                return _CreditLimitMatrix;
            }
        }

        // Each call returns a new one-element array holding TableType.Creditors, so a caller that
        // changes it does not affect later calls.
        public TableType[] TableTypes()
        {
            return new TableType[] { TableType.Creditors };
        }

        // This is read by the class-level appearance rule for APCreditInfoButton. Because it comes
        // from global data, it has the same value for every supplier in a running application.
        [Browsable(false)]
        [NonPersistent]
        public bool ShowActionContainer
        {
            get
            {
                // The credit info button is shown only when the country code is MY.
                return GlobalData.CountryCode == "MY";
            }
        }
        private string _StatusValue;
        private BIRClassification _BIRClassification;
        private PurchaseCreditControlMatrix _CreditLimitMatrix;
        // This flag only moves from false to true. Nothing in this class resets it, so once
        // postings are found they stay found for the life of the instance.
        private bool _HasTransaction;
        // The Currency appearance rule uses this to disable the currency editor once postings
        // exist, so a supplier's currency can be changed in the detail view only before its first
        // transaction.
        [Browsable(false)]
        [NonPersistent]
        public bool HasTransaction
        {
            // The result is cached only once it is true. A false answer runs the query again on
            // every read, so a first posting is noticed without reloading. New and deleted
            // suppliers are never queried.
            get
            {
                if (_HasTransaction) return _HasTransaction;
                else if (Session.IsObjectMarkedDeleted(this)) return false;
                else if (Session.IsNewObject(this)) return false;
                else
                {
                    // Any single row in GLTransactions against the ledger account counts. The
                    // ledger account shares this supplier's Id, so the supplier's Id is used as
                    // the key.
                    object processedRowCount = Session.ExecuteScalar("Select Id From GLTransactions Where GLAccountId=@Id", new string[] { "@Id" }, new object[] { Id });
                    // ExecuteScalar gives the first column of the first row, or null when the
                    // query returns no rows. A non-null value therefore means at least one posting
                    // exists.
                    _HasTransaction = processedRowCount != null;
                    return _HasTransaction;
                }
            }
        }

        // This is an explicit interface implementation, so Name is reachable only through
        // IEntityName and always returns the supplier name.
        string IEntityName.Name { get { return CompanyName; } }

        // Blank address lines drop their line break along with them, so no empty lines are left in
        // the output.
        const string fullAddressFormat = "{CompanyName} \r\n{Address1} \r\n{Address2} \r\n{Address3} \r\n{Address4}";
        // This is the same as the full address format but without the name line, so the result
        // starts at Address1.
        const string fullAddressOnlyFormat = "{Address1} \r\n{Address2} \r\n{Address3} \r\n{Address4}";
        // The address is rebuilt from the current field values on every read. Nothing is stored.
        // For example, with Address2 blank the result runs name, Address1, Address3, Address4.
        [NonPersistent]
        [VisibleInListView(false)]
        public string FullAddress => ObjectFormatter.Format(fullAddressFormat, this, EmptyEntriesMode.RemoveDelimiterWhenEntryIsEmpty);

        [NonPersistent]
        [VisibleInListView(false)]
        public string FullAddressOnly => ObjectFormatter.Format(fullAddressOnlyFormat, this, EmptyEntriesMode.RemoveDelimiterWhenEntryIsEmpty);

        // This is created on first read with this supplier as its subject and then reused for the
        // life of the instance.
        private APPriceHistoryInquiry _PriceHistory;
        [NonPersistent]
        [VisibleInListView(false)]
        [EditorAlias("DetailProperty")]
        public APPriceHistoryInquiry APPriceHistory
        {
            get { if (_PriceHistory == null) _PriceHistory = new APPriceHistoryInquiry(this); return _PriceHistory; }
        }
        private TaxCodes _DefaultTaxCode;
        private string _GSTRegNo;

        // Makes sure the ledger account exists before credit checks use it. On a new supplier this
        // also creates it and may generate the code.
        GLAccount ICreditLimitOwner.GetGLAccount()
        {
            if (fGLAccount == null)
            {
                SyncGLAccount();
            }
            // SyncGLAccount always creates the account when it is null, so the value returned here
            // is not null. On a new supplier, that account is not yet saved.
            return fGLAccount;
        }
        // A credit control always points at this supplier's ledger account, which is created first
        // if it is missing.
        CreditControl ICreditLimitOwner.CreateCreditControl()
        {
            if (fGLAccount == null)
            {
                SyncGLAccount();
            }

            // Each call makes a new CreditControl in this supplier's session. Nothing here checks
            // whether one already exists for the same ledger account.
            return new CreditControl(Session) { GLAccount = fGLAccount };
        }


        #region PROPERTIES

        #region Identification

        private Guid fId;
        [Key(true)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue(nameof(Id), ref fId, value); }
        }
        // The required-field rule on CompanyCode is limited to IsNew = False. A new supplier can
        // therefore pass validation with no code and have one generated in OnSaving.
        [Browsable(false)]
        [NonPersistent]
        public bool IsNew
        {
            get { return Session.IsNewObject(this); }
        }
        // The AutoAccountCode attribute on CompanyCode names this property, and AutoCode passes it
        // to the code generator.
        [NonPersistent]
        [Browsable(false)]
        public string AccountCodeFormat
        {
            get
            {
                // The format is read once and cached. It is not read while the object is loading
                // or saving, so it may be null at those times.
                if (!IsLoading && !IsSaving && _AccountCodeFormat == null)
                {
                    // Once cached, the value stays for this instance, so a change to the stored
                    // setting is seen only by instances created afterwards.
                    _AccountCodeFormat = SystemData.GetSystemData<string>(Session, "AutoGenerateCreditorCodeFormat", null);
                    // When no format is configured, or it is blank, this default is used.
                    if (string.IsNullOrWhiteSpace(_AccountCodeFormat))
                        _AccountCodeFormat = "AAA-B000";
                }

                return _AccountCodeFormat;
            }
        }
        private string _AccountCodeFormat;
        private string fCompanyCode;
        // The unique index enforces distinct codes in the database. The unique-value rule checks
        // only when a code is present, because an empty code is filled in later on save. The
        // regular expression accepts letters, digits, space and the listed punctuation.
        // NonCloneable means a cloned supplier starts without a code and gets a fresh one when it
        // is saved.
        [Indexed(Name = "UQ__Creditor__11A0134B707E9C7C", Unique = true)]
        [Size(20)]
        [RuleRequiredField(TargetCriteria = "IsNew = False")]
        [RuleUniqueValue(DefaultContexts.Save, TargetCriteria = @"Not IsNullOrEmpty(CompanyCode)")]
        [AutoAccountCode("AccountCodeFormat")]
        [IncrementalSearchIndex(0)]
        [EditorAlias("SysaVelAccountCodePropertyEditor")]
        [NonCloneable]
        [RuleRegularExpression(DefaultContexts.Save, @"^[-a-zA-Z0-9.!@?#""$%&:';()*+,/;=[\]^_{|}<>~`\\ ]*$", CustomMessageTemplate = "Only alphanumeric is allowed in Supplier #")]
        [ExcelTemplateMember]
        [Appearance("CompanyCode", FontColor = "Black")]
        [Appearance("CompanyCode.Caption.FontColor.Red", AppearanceItemType.LayoutItem, "", FontColor = "Red")]
        public string CompanyCode
        {
            get => fCompanyCode;
            set => SetPropertyValue(nameof(CompanyCode), ref fCompanyCode, value);
        }

        private string fCompanyName;

        // This is required on every save, new or not. AutoCode passes it to the generator, and
        // OnChanged copies it to the ledger account description.
        [RuleRequiredField]
        [Size(100)]
        [DevExpress.Xpo.DisplayName("Supplier Name")]
        [IncrementalSearchIndex(1)]
        [VisibleInLookupListView(true)]
        [ExcelTemplateMember]
        [Appearance("ComapnyName.Caption.FontColor.Red", AppearanceItemType.LayoutItem, "", FontColor = "Red")]
        public string CompanyName
        {
            get { return fCompanyName; }
            set { SetPropertyValue(nameof(CompanyName), ref fCompanyName, value); }
        }

        private string fRegistrationNo;
        [Size(40)]
        [ExcelTemplateMember]
        public string RegistrationNo
        {
            get { return fRegistrationNo; }
            set { SetPropertyValue(nameof(RegistrationNo), ref fRegistrationNo, value); }
        }

        // New records start with branch code 0000, which passes the 3 to 5 digit rule.
        private string fBranchCode = "0000";
        // The save rule accepts 3 to 5 digits only. The default 0000 passes, as would 001 or
        // 12345, while 12 or 12A fail with the branch code message. ImmediatePostData sends each
        // change to the server at once.
        [Country("PH;MM;VN;TH;LA;KH;ID;US;LK")]
        [RuleRegularExpression(DefaultContexts.Save, "^[0-9]{3,5}$", CustomMessageTemplate = "Invalid TIN Branch Code")]
        [ImmediatePostData()]
        [ModelDefault("EditMask", "#####")]
        public string BranchCode
        {
            get { return fBranchCode; }
            set { SetPropertyValue(nameof(BranchCode), ref fBranchCode, value); }
        }
        // Like the other fields marked NonCloneable, this registration number is not copied when a
        // supplier is cloned, so the copy starts with it empty.
        [Size(100)]
        [DevExpress.Xpo.DisplayName("GST Reg #")]
        [Country("MY;IN;BN;SG")]
        [ExcelTemplateMember]
        [EditorAlias("GSTRegNoLookupPropertyEditor")]
        [NonCloneable]
        public string GSTRegNo
        {
            get { return _GSTRegNo; }
            set { SetPropertyValue(nameof(GSTRegNo), ref _GSTRegNo, value); }
        }
        private string fSalesTaxRegNo;
        [Size(20)]
        [Country("MY")]
        [XafDisplayName("Sales Tax Reg No.")]
        [NonCloneable]
        public string SalesTaxRegNo
        {
            get { return fSalesTaxRegNo; }
            set { SetPropertyValue(nameof(SalesTaxRegNo), ref fSalesTaxRegNo, value); }
        }
        private string fServiceTaxRegNo;
        [Size(20)]
        [Country("MY")]
        [XafDisplayName("Service Tax Reg No.")]
        [NonCloneable]
        public string ServiceTaxRegNo
        {
            get { return fServiceTaxRegNo; }
            set { SetPropertyValue(nameof(ServiceTaxRegNo), ref fServiceTaxRegNo, value); }
        }
        private string fSalesTaxExemptionNo;
        [Size(500)]
        [VisibleInListView(false)]
        [Country("MY")]
        public string SalesTaxExemptionNo
        {
            get { return fSalesTaxExemptionNo; }
            set { SetPropertyValue(nameof(SalesTaxExemptionNo), ref fSalesTaxExemptionNo, value); }
        }
        // As a non-nullable DateTime, an unset expiry date holds DateTime.MinValue rather than
        // null, so a check for an unset date must compare against that value.
        private DateTime fSalesTaxExemptionExpDate;
        [VisibleInListView(false)]
        [Country("MY")]
        public DateTime SalesTaxExemptionExpDate
        {
            get { return fSalesTaxExemptionExpDate; }
            set { SetPropertyValue(nameof(SalesTaxExemptionExpDate), ref fSalesTaxExemptionExpDate, value); }
        }

        // Aggregated means XPO treats the classification object as part of this supplier, so it is
        // deleted together with the supplier.
        [XafDisplayName("Classification")]
        [Aggregated]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Country("PH;MM;VN;TH;LA;KH;ID;US;LK")]
        [ExcelTemplateMember]
        public BIRClassification BIRClassification
        {
            get { return _BIRClassification; }
            set { SetPropertyValue(nameof(BIRClassification), ref _BIRClassification, value); }
        }

        private bool _IsDeferredVAT;
        [XafDisplayName("Deferred VAT")]
        [NonCloneable]
        [Country("PH")]
        [ExcelTemplateMember]
        public bool IsDeferredVAT
        {
            get { return _IsDeferredVAT; }
            set { SetPropertyValue(nameof(IsDeferredVAT), ref _IsDeferredVAT, value); }
        }

        #region Accounting

        // This must be set for AutoCode, which reads its GLAccountCode. SyncGLAccount copies it to
        // the ledger account's SubAccount and AccountType. The picker offers only the accounts
        // that ControlAccountLookup returns.
        private GLAccount fControlAccount;
        [ExcelTemplateMember]
        [Persistent("ControlAccountId")]
        [RuleRequiredField]
        [LookupEditorMode(LookupEditorMode.AllItems)]
        [DataSourceProperty(nameof(ControlAccountLookup))]
        [CopyAlias("CreditorControlAccount")]
        public GLAccount ControlAccount
        {
            get { return fControlAccount; }
            set { SetPropertyValue(nameof(ControlAccount), ref fControlAccount, value); }
        }

        private ICollection<GLAccount> _ControlAccountLookup;
        // For example, if an account P marked with special account 6 has a child C that is also
        // marked 6, then P's Id is in the parent list. Only C is offered, provided it is active.
        [Browsable(false)]
        public ICollection<GLAccount> ControlAccountLookup
        {
            get
            {
                if (_ControlAccountLookup == null)
                {
                    // Finds every account that is the parent of a special-account-6 account. These
                    // parents are left out below, so only leaf control accounts can be picked.
                    var parentId = new XPQuery<GLAccount>(Session).Where(o => o.SpecialAccount != null && o.SpecialAccount.Id == 6).Select(o => o.ParentId).ToList();
                    // The list is built once for each object instance, so accounts added or
                    // deactivated later do not show until the object is reloaded.
                    _ControlAccountLookup = new XPQuery<GLAccount>(Session).Where(o => !parentId.Contains(o.Id) && o.SpecialAccount.Id == 6 && o.IsActive).Select(o => o).ToList();
                }
                return _ControlAccountLookup;
            }
        }
        #endregion

        private string fCompanyName2;
        [Size(250)]
        [DevExpress.Xpo.DisplayName("Supplier Name2")]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string CompanyName2
        {
            get { return fCompanyName2; }
            set { SetPropertyValue(nameof(CompanyName2), ref fCompanyName2, value); }
        }

        // Aggregated, so deleting the supplier also deletes its ledger account. NonCloneable, so a
        // clone starts with none, and SyncGLAccount creates a new one keyed by the clone's own Id
        // when it is saved.
        private GLAccount fGLAccount;
        [Aggregated]
        [VisibleInListView(false)]
        [Persistent("GLAccountId")]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        [NonCloneable]
        public GLAccount GLAccount
        {
            get { return fGLAccount; }
            set { SetPropertyValue(nameof(GLAccount), ref fGLAccount, value); }
        }

        // The four address lines feed FullAddress and FullAddressOnly, where a blank line is
        // dropped together with its line break.
        private string fAddress1;
        [VisibleInListView(false)]
        [Size(100)]
        [ExcelTemplateMember]
        public string Address1
        {
            get { return fAddress1; }
            set { SetPropertyValue(nameof(Address1), ref fAddress1, value); }
        }

        private string fAddress2;
        [VisibleInListView(false)]
        [Size(100)]
        [ExcelTemplateMember]
        public string Address2
        {
            get { return fAddress2; }
            set { SetPropertyValue(nameof(Address2), ref fAddress2, value); }
        }
        private string fAddress3;
        [VisibleInListView(false)]
        [Size(100)]
        [ExcelTemplateMember]
        public string Address3
        {
            get { return fAddress3; }
            set { SetPropertyValue(nameof(Address3), ref fAddress3, value); }
        }
        private string fAddress4;
        [VisibleInListView(false)]
        [Size(100)]
        [ExcelTemplateMember]
        public string Address4
        {
            get { return fAddress4; }
            set { SetPropertyValue(nameof(Address4), ref fAddress4, value); }
        }

        // The regex mask allows up to 20 letters and digits, matching the column size of 20.
        // Spaces, dashes and other symbols cannot be typed through this editor.
        private string fZipCode;
        [Size(20)]
        [ModelDefault("EditMask", "[0-9A-Za-z]{0,20}")]
        [ModelDefault("EditMaskType", "RegEx")]
        public string ZipCode
        {
            get { return fZipCode; }
            set { SetPropertyValue(nameof(ZipCode), ref fZipCode, value); }
        }
        private string fContactPerson;
        [Size(50)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string ContactPerson
        {
            get { return fContactPerson; }
            set { SetPropertyValue(nameof(ContactPerson), ref fContactPerson, value); }
        }

        private string fPhoneNo1;
        [Size(100)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string PhoneNo1
        {
            get { return fPhoneNo1; }
            set { SetPropertyValue(nameof(PhoneNo1), ref fPhoneNo1, value); }
        }
        private string fPhoneNo2;
        [Size(100)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string PhoneNo2
        {
            get { return fPhoneNo2; }
            set { SetPropertyValue(nameof(PhoneNo2), ref fPhoneNo2, value); }
        }
        private string fFaxNo1;
        [Size(100)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string FaxNo1
        {
            get { return fFaxNo1; }
            set { SetPropertyValue(nameof(FaxNo1), ref fFaxNo1, value); }
        }
        private string fFaxNo2;
        [Size(100)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string FaxNo2
        {
            get { return fFaxNo2; }
            set { SetPropertyValue(nameof(FaxNo2), ref fFaxNo2, value); }
        }
        private string fEmail;
        [VisibleInListView(false)]
        [Size(250)]
        [ExcelTemplateMember]
        public string Email
        {
            get { return fEmail; }
            set { SetPropertyValue(nameof(Email), ref fEmail, value); }
        }
        private string fHomepage;
        [Size(250)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        [EditorAlias("HyperLinkStringPropertyEditor")]
        public string Homepage
        {
            get { return fHomepage; }
            set { SetPropertyValue(nameof(Homepage), ref fHomepage, value); }
        }
        private string fBusinessNature;
        [Size(250)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string BusinessNature
        {
            get { return fBusinessNature; }
            set { SetPropertyValue(nameof(BusinessNature), ref fBusinessNature, value); }
        }

        // Delayed loading means the image is fetched from the database only when it is first read,
        // not with the rest of the supplier. The converter turns it into a storable value and back
        // again.
        [VisibleInListView(false)]
        [Delayed(true)]
        [ValueConverter(typeof(ImageValueConverter))]
        [ImageEditor(ListViewImageEditorMode = ImageEditorMode.PictureEdit, DetailViewImageEditorMode = ImageEditorMode.PictureEdit,
DetailViewImageEditorFixedHeight = 200, DetailViewImageEditorFixedWidth = 200)]
        public Image Picture
        {
            get { return GetDelayedPropertyValue<Image>(nameof(Picture)); }
            set { SetDelayedPropertyValue(nameof(Picture), value); }
        }
        // New suppliers get CreditorCategory.GetDefault in AfterConstruction. The class-level
        // UserDefaultValue attribute also names this property.
        private CreditorCategory fCategory;
        [VisibleInListView(false)]
        [Persistent("CategoryId")]
        [RuleCompulsorySelectCreditorCategory()]
        [ExcelTemplateMember]
        public CreditorCategory Category
        {
            get { return fCategory; }
            set { SetPropertyValue(nameof(Category), ref fCategory, value); }
        }
        // The value is kept in the delayed-property store rather than in a backing field, so the
        // first read may run a separate load from the database.
        [VisibleInListView(false)]
        [Persistent("GroupId")]
        [Delayed(true)]
        [ExcelTemplateMember]
        public CreditorGroup Group
        {
            get { return GetDelayedPropertyValue<CreditorGroup>(nameof(Group)); }
            set { SetDelayedPropertyValue(nameof(Group), value); }
        }
        // The delivery address lines are hidden from every view but are still stored and still
        // offered to Excel templates.
        private string fDeliveryAddress1;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        [Size(100)]
        [ExcelTemplateMember]
        public string DeliveryAddress1
        {
            get { return fDeliveryAddress1; }
            set { SetPropertyValue(nameof(DeliveryAddress1), ref fDeliveryAddress1, value); }
        }
        private string fDeliveryAddress2;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        [Size(100)]
        [ExcelTemplateMember]
        public string DeliveryAddress2
        {
            get { return fDeliveryAddress2; }
            set { SetPropertyValue(nameof(DeliveryAddress2), ref fDeliveryAddress2, value); }
        }
        private string fDeliveryAddress3;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        [Size(100)]
        [ExcelTemplateMember]
        public string DeliveryAddress3
        {
            get { return fDeliveryAddress3; }
            set { SetPropertyValue(nameof(DeliveryAddress3), ref fDeliveryAddress3, value); }
        }
        private string fDeliveryAddress4;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        [Size(100)]
        [ExcelTemplateMember]
        public string DeliveryAddress4
        {
            get { return fDeliveryAddress4; }
            set { SetPropertyValue(nameof(DeliveryAddress4), ref fDeliveryAddress4, value); }
        }
        // The lookup offers only active areas whose AreaType is not 1. New suppliers start with
        // Areas.GetDefault.
        private Areas fArea;
        [Persistent("AreaId")]
        [VisibleInListView(false)]
        [DataSourceCriteria("AreaType <> 1 and IsActive = 1")]
        [ExcelTemplateMember]
        public Areas Area
        {
            get { return fArea; }
            set { SetPropertyValue(nameof(Area), ref fArea, value); }
        }
        private Purchasers fPurchaser;
        [Persistent("PurchaserId")]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public Purchasers Purchaser
        {
            get { return fPurchaser; }
            set { SetPropertyValue(nameof(Purchaser), ref fPurchaser, value); }
        }
        // This is defaulted to the local currency and filled again in OnSaving if it is empty. It
        // is copied to the ledger account on every sync and is locked once HasTransaction is true.
        // ValidateMerge also compares it, so two suppliers can merge only when they share it.
        private Currencies fCurrency;
        [Persistent("CurrencyId")]
        [RuleRequiredField]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        [Appearance("Currency.Caption.FontColor.Red", AppearanceItemType.LayoutItem, "", FontColor = "Red")]
        [Appearance(nameof(Currency), Enabled = false, Criteria = nameof(HasTransaction) + " = True")]
        public Currencies Currency
        {
            get { return fCurrency; }
            set { SetPropertyValue(nameof(Currency), ref fCurrency, value); }
        }
        private Terms fTerm;
        [Persistent("TermId")]
        [RuleRequiredField]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        [Appearance("Term.Caption.FontColor.Red", AppearanceItemType.LayoutItem, "", FontColor = "Red")]
        public Terms Term
        {
            get { return fTerm; }
            set { SetPropertyValue(nameof(Term), ref fTerm, value); }
        }
        private decimal fCreditLimit;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public decimal CreditLimit
        {
            get { return fCreditLimit; }
            set { SetPropertyValue(nameof(CreditLimit), ref fCreditLimit, value); }
        }
        private bool fIsExceedCreditAllowed;
        [VisibleInListView(false)]
        [DevExpress.Xpo.DisplayName("ExceedCreditAllowed")]
        public bool IsExceedCreditAllowed
        {
            get { return fIsExceedCreditAllowed; }
            set { SetPropertyValue(nameof(IsExceedCreditAllowed), ref fIsExceedCreditAllowed, value); }
        }
        private bool fIsTaxExempted;
        [VisibleInListView(false)]
        [DevExpress.Xpo.DisplayName("TaxExempted")]
        public bool IsTaxExempted
        {
            get { return fIsTaxExempted; }
            set { SetPropertyValue(nameof(IsTaxExempted), ref fIsTaxExempted, value); }
        }
        // This is stored in the StatementTypeId column. New suppliers start as OpenItem, with
        // monthly statement and billing cycles set alongside it in AfterConstruction.
        private StatementType fStatementType;
        [Persistent("StatementTypeId")]
        [VisibleInListView(false)]
        public StatementType StatementType
        {
            get { return fStatementType; }
            set { SetPropertyValue(nameof(StatementType), ref fStatementType, value); }
        }
        private BillingCycle fBillingCycle;
        [Persistent("BillingCycleId")]
        [VisibleInListView(false)]
        public BillingCycle BillingCycle
        {
            get { return fBillingCycle; }
            set { SetPropertyValue(nameof(BillingCycle), ref fBillingCycle, value); }
        }
        private StatementCycle fStatementCycle;
        [Persistent("StatementCycleId")]
        [VisibleInListView(false)]
        public StatementCycle StatementCycle
        {
            get { return fStatementCycle; }
            set { SetPropertyValue(nameof(StatementCycle), ref fStatementCycle, value); }
        }
        private string fBillingContactPerson;
        [Size(100)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string BillingContactPerson
        {
            get { return fBillingContactPerson; }
            set { SetPropertyValue(nameof(BillingContactPerson), ref fBillingContactPerson, value); }
        }
        private string fBillingContactPhoneNo;
        [Size(20)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string BillingContactPhoneNo
        {
            get { return fBillingContactPhoneNo; }
            set { SetPropertyValue(nameof(BillingContactPhoneNo), ref fBillingContactPhoneNo, value); }
        }
        private string fBillingContactEmail;
        [Size(100)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string BillingContactEmail
        {
            get { return fBillingContactEmail; }
            set { SetPropertyValue(nameof(BillingContactEmail), ref fBillingContactEmail, value); }
        }
        private string fAccountContactPerson;
        [Size(100)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string AccountContactPerson
        {
            get { return fAccountContactPerson; }
            set { SetPropertyValue(nameof(AccountContactPerson), ref fAccountContactPerson, value); }
        }
        private string fAccountContactPhoneNo;
        [Size(20)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string AccountContactPhoneNo
        {
            get { return fAccountContactPhoneNo; }
            set { SetPropertyValue(nameof(AccountContactPhoneNo), ref fAccountContactPhoneNo, value); }
        }
        private string fAccountContactEmail;
        [Size(100)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string AccountContactEmail
        {
            get { return fAccountContactEmail; }
            set { SetPropertyValue(nameof(AccountContactEmail), ref fAccountContactEmail, value); }
        }
        private string fManagementContactPerson;
        [Size(100)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string ManagementContactPerson
        {
            get { return fManagementContactPerson; }
            set { SetPropertyValue(nameof(ManagementContactPerson), ref fManagementContactPerson, value); }
        }
        private string fManagementContactPhoneNo;
        [Size(100)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string ManagementContactPhoneNo
        {
            get { return fManagementContactPhoneNo; }
            set { SetPropertyValue(nameof(ManagementContactPhoneNo), ref fManagementContactPhoneNo, value); }
        }
        private string fManagementContactEmail;
        [Size(100)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string ManagementContactEmail
        {
            get { return fManagementContactEmail; }
            set { SetPropertyValue(nameof(ManagementContactEmail), ref fManagementContactEmail, value); }
        }
        private string fGuarantorName;
        [Size(100)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string GuarantorName
        {
            get { return fGuarantorName; }
            set { SetPropertyValue(nameof(GuarantorName), ref fGuarantorName, value); }
        }
        private string fGuarantorIdNo;
        [Size(20)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string GuarantorIdNo
        {
            get { return fGuarantorIdNo; }
            set { SetPropertyValue(nameof(GuarantorIdNo), ref fGuarantorIdNo, value); }
        }
        // EnumNameConverter stores the member name as text, so stored values depend on the Gender
        // member names rather than on their numbers.
        private Gender fGuarantorGender;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ValueConverter(typeof(DevExpress.Xpo.EnumNameConverter<Gender>))]
        [ExcelTemplateMember]
        public Gender GuarantorGender
        {
            get { return fGuarantorGender; }
            set { SetPropertyValue(nameof(GuarantorGender), ref fGuarantorGender, value); }
        }
        private string fGuarantorRace;
        [Size(20)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string GuarantorRace
        {
            get { return fGuarantorRace; }
            set { SetPropertyValue(nameof(GuarantorRace), ref fGuarantorRace, value); }
        }
        private string fGuarantorCitizenship;
        [Size(50)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string GuarantorCitizenship
        {
            get { return fGuarantorCitizenship; }
            set { SetPropertyValue(nameof(GuarantorCitizenship), ref fGuarantorCitizenship, value); }
        }

        // NonCloneable, so a copied supplier does not inherit the balance of the supplier it was
        // cloned from.
        private decimal fCurrentBalance;
        [NonCloneable]
        public decimal CurrentBalance
        {
            get { return fCurrentBalance; }
            set { SetPropertyValue(nameof(CurrentBalance), ref fCurrentBalance, value); }
        }

        #region Status

        private int fPurchasesType;
        [Persistent("PurchasesTypeId")]
        [VisibleInLookupListView(false)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public int PurchasesType
        {
            get { return fPurchasesType; }
            set { SetPropertyValue(nameof(PurchasesType), ref fPurchasesType, value); }
        }
        // This is hidden and not editable, so it changes only through the Status setter or a
        // direct assignment in code. The class list filters read this column directly.
        [Persistent("Status")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        [Size(20)]
        [ModelDefault("AllowEdit", "False")]
        public string StatusValue
        {
            get { return _StatusValue; }
            set { SetPropertyValue(nameof(StatusValue), ref _StatusValue, value); }
        }
        [NonPersistent]
        public CreditorStatus Status
        {
            // An empty or unparsable stored value reads as ACTIVE. TryParse also leaves the result
            // as its default when parsing fails, which here is ACTIVE because ACTIVE is set first.
            get
            {
                var result = CreditorStatus.ACTIVE;
                if (!string.IsNullOrEmpty(StatusValue))
                    Enum.TryParse(StatusValue, out result);
                return result;
            }
            set
            {
                // The enum name is stored as text; the list filters and the filter attributes
                // above compare against these strings.
                var st = value.ToString();
                SetPropertyValue(nameof(StatusValue), ref _StatusValue, st);
            }
        }

        // New suppliers take the application working date from AfterConstruction, not the system
        // clock.
        private DateTime fStartDate;

        [VisibleInListView(false)]
        public DateTime StartDate
        {
            get { return fStartDate; }
            set { SetPropertyValue(nameof(StartDate), ref fStartDate, value); }
        }
        private DateTime fGSTStatusVerifiedDate;
        [VisibleInListView(false)]
        [Country("MY;BN")]
        public DateTime GSTStatusVerifiedDate
        {
            get { return fGSTStatusVerifiedDate; }
            set { SetPropertyValue(nameof(GSTStatusVerifiedDate), ref fGSTStatusVerifiedDate, value); }
        }
        private string fSMSGroupCode;
        [Size(20)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        public string SMSGroupCode
        {
            get { return fSMSGroupCode; }
            set { SetPropertyValue(nameof(SMSGroupCode), ref fSMSGroupCode, value); }
        }

        // Unlimited size maps to a large text column with no length cap.
        private string fSMSNumber;
        [Size(SizeAttribute.Unlimited)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        public string SMSNumber
        {
            get { return fSMSNumber; }
            set { SetPropertyValue(nameof(SMSNumber), ref fSMSNumber, value); }
        }


        #region Control

        // The lookup offers only tax codes whose IsOutputTax is false.
        [VisibleInListView(false)]
        [Persistent("DefaultTaxCodeId")]
        [DataSourceCriteria("IsOutputTax = false")]
        [ExcelTemplateMember]
        [CopyAlias("CreditorDefaultTaxCode")]
        public TaxCodes DefaultTaxCode
        {
            get { return _DefaultTaxCode; }
            set { SetPropertyValue(nameof(DefaultTaxCode), ref _DefaultTaxCode, value); }
        }

        // The lookup offers only active codes that have a payable account and whose IsWVat is
        // false. Delayed loading means the code is read from the database only on first access.
        [Persistent("DefaultWTaxCodeId")]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [DataSourceCriteria("IsActive = True And Not IsNull(PayableAccount) And IsWVat = False")]
        [Country("MY;PH;MM;VN;TH;LA;KH;ID;US")]
        [Delayed(true)]
        [ExcelTemplateMember]
        [CopyAlias("CreditorDefaultWTaxCode")]
        public WTaxCodes DefaultWTaxCode
        {
            get { return GetDelayedPropertyValue<WTaxCodes>(nameof(DefaultWTaxCode)); }
            set { SetDelayedPropertyValue(nameof(DefaultWTaxCode), value); }
        }
        // SyncGLAccount copies this text to the ledger account's Notes on every save, so notes
        // edited on the ledger account are overwritten.
        private string fNotes;
        [Size(SizeAttribute.Unlimited)]
        [EditorAlias("MemoPropertyEditor")]
        public string Notes
        {
            get { return fNotes; }
            set { SetPropertyValue(nameof(Notes), ref fNotes, value); }
        }
        #endregion control
        // The value is stored in the PostingAccountGroupId column and loaded only on first read.
        [Persistent("PostingAccountGroupId")]
        [VisibleInListView(false)]
        [XafDisplayName("Account Group")]
        [Delayed(true)]
        [ExcelTemplateMember]
        public PostingAccountGroups PostingAccountGroup
        {
            get { return GetDelayedPropertyValue<PostingAccountGroups>(nameof(PostingAccountGroup)); }
            set { SetDelayedPropertyValue(nameof(PostingAccountGroup), value); }
        }

        #endregion
        #region addons

        // This is a read-only property with no setter, so XPO does not store it. It only displays
        // the fixed text in red.
        [Appearance(nameof(PictureNote), FontColor = "Red")]
        public string PictureNote => "*** Suggest upload picture below or equal 500KB";

        #endregion

        // This is null when no payment method is set. It is the value that the class-level payment
        // appearance rules compare against the fixed method name.
        [NonPersistent]
        [VisibleInListView(false), VisibleInDetailView(false), VisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [SysaVelModule2Member(ModuleValue2.PayMaybank2e)]
        public string PaymentMethodValue => PaymentMethod?.ToString();

        // ImmediatePostData makes a change post back at once, so the appearance rules that depend
        // on PaymentMethodValue show or hide the payment fields while the user is still editing.
        private Maybank2ePaymentMethod _PaymentMethod;
        [SysaVelModule2Member(ModuleValue2.PayMaybank2e)]
        [Persistent("Maybank2ePaymentMethodId")]
        [ImmediatePostData()]
        [ExcelTemplateMember]
        public Maybank2ePaymentMethod PaymentMethod
        {
            get { return _PaymentMethod; }
            set { SetPropertyValue(nameof(PaymentMethod), ref _PaymentMethod, value); }
        }

        // This field and the account and id fields below are the set that the class rule hides for
        // the one named payment method.
        [SysaVelModule2Member(ModuleValue2.PayMaybank2e)]
        [XafDisplayName("Bank Code")]
        [Persistent("PaymentBankId")]
        [ExcelTemplateMember]
        public PaymentBanks PaymentBank
        {
            get { return GetDelayedPropertyValue<PaymentBanks>(nameof(PaymentBank)); }
            set { SetDelayedPropertyValue(nameof(PaymentBank), value); }
        }

        [SysaVelModule2Member(ModuleValue2.PayMaybank2e)]
        [XafDisplayName("Bank A/C No")]
        [Size(20)]
        [ExcelTemplateMember]
        public string PaymentBankAccNo
        {
            get { return GetDelayedPropertyValue<string>(nameof(PaymentBankAccNo)); }
            set { SetDelayedPropertyValue(nameof(PaymentBankAccNo), value); }
        }

        [SysaVelModule2Member(ModuleValue2.PayMaybank2e)]
        [XafDisplayName("NRIC")]
        [Size(20)]
        [ExcelTemplateMember]
        public string PaymentNewId
        {
            get { return GetDelayedPropertyValue<string>(nameof(PaymentNewId)); }
            set { SetDelayedPropertyValue(nameof(PaymentNewId), value); }
        }

        [SysaVelModule2Member(ModuleValue2.PayMaybank2e)]
        [XafDisplayName("Old IC")]
        [Size(10)]
        [ExcelTemplateMember]
        public string PaymentOldId
        {
            get { return GetDelayedPropertyValue<string>(nameof(PaymentOldId)); }
            set { SetDelayedPropertyValue(nameof(PaymentOldId), value); }
        }

        [SysaVelModule2Member(ModuleValue2.PayMaybank2e)]
        [XafDisplayName("Police/Army/Passport No")]
        [Size(20)]
        [ExcelTemplateMember]
        public string PaymentOtherId
        {
            get { return GetDelayedPropertyValue<string>(nameof(PaymentOtherId)); }
            set { SetDelayedPropertyValue(nameof(PaymentOtherId), value); }
        }

        // The biller code and the two references are the fields that the class rules show under
        // the other condition on the payment method text.
        [SysaVelModule2Member(ModuleValue2.PayMaybank2e)]
        [XafDisplayName("Biller Code")]
        [ExcelTemplateMember]
        public string PaymentBillerCode
        {
            get { return GetDelayedPropertyValue<string>(nameof(PaymentBillerCode)); }
            set { SetDelayedPropertyValue(nameof(PaymentBillerCode), value); }
        }

        [SysaVelModule2Member(ModuleValue2.PayMaybank2e)]
        [XafDisplayName("Reference-1")]
        [ExcelTemplateMember]
        public string PaymentReference1
        {
            get { return GetDelayedPropertyValue<string>(nameof(PaymentReference1)); }
            set { SetDelayedPropertyValue(nameof(PaymentReference1), value); }
        }
        
        [SysaVelModule2Member(ModuleValue2.PayMaybank2e)]
        [XafDisplayName("Reference-2")]
        [ExcelTemplateMember]
        public string PaymentReference2
        {
            get { return GetDelayedPropertyValue<string>(nameof(PaymentReference2)); }
            set { SetDelayedPropertyValue(nameof(PaymentReference2), value); }
        }

        // This is created once per instance as an AttachmentCollection bound to this supplier.
        // Aggregated marks the links as parts of this supplier.
        private XPCollection<AttachmentLink> _Files;
        [Aggregated]
        public XPCollection<AttachmentLink> Files
        {
            get
            {
                if (_Files == null)
                {
                    _Files = new AttachmentCollection(this);
                }
                return _Files;
            }
        }
        #endregion

        // Builds the next code from the code format, the control account's code and the supplier
        // name. It throws if ControlAccount is null.
        public void AutoCode()
        {
            // Assigning CompanyCode goes through its setter, so OnChanged also pushes the new code
            // onto the ledger account if one already exists.
            CompanyCode = AutoCodeGenerator.GenerateNextAccCode(Session, AccountCodeFormat, ControlAccount.GLAccountCode, CompanyName);
        }
        // The interface reads the supplier code as the record's unique code, so an empty code
        // yields an empty value here.
        string IAutoCode.UniqueCode => CompanyCode;
        // An import always regenerates the code, so any code supplied in the import row is
        // replaced.
        public void ActionBeforeImport()
        {
            AutoCode();
        }
        // This always returns null, so callers get no supplier-specific criteria from this method.
        public CriteriaOperator CustomCriteriaOperator()
        {
            return null;
        }

        // This is one side of the named association. Aggregated means the history rows are deleted
        // along with the supplier. The class-level RuleObjectNotInUse attribute names this same
        // collection.
        [Aggregated, Association("StockPurchasePriceHistoryReferencesCreditors", typeof(PelriNo.BO.Inventory.StockPurchasePriceHistory))]
        [VisibleInDetailView(false)]
        [NonCloneable]
        public XPCollection<PelriNo.BO.Inventory.StockPurchasePriceHistory> StockPurchasePriceHistory
        {
            get { return GetCollection<PelriNo.BO.Inventory.StockPurchasePriceHistory>(nameof(StockPurchasePriceHistory)); }
        }
        #endregion

        #region NonPersistent

        // This is a plain auto-property, so its value lives only on this instance and is never
        // stored.
        [NonPersistent]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
        public string Message { get; set; }

        #endregion

        // ValidateMerge compares the target's Code with CompanyCode, so two suppliers with the
        // same code cannot merge, and neither can a supplier with itself.
        string IMergable.Code => CompanyCode;
        string IMergable.Name => CompanyName;

        // Merging is refused when the target is null, has the same code, or uses another currency.
        // The cast comes first and throws if the target is not a supplier.
        void IMergableValidation.ValidateMerge(IMergable targetObject)
        {
            var target = (Creditors)targetObject;
            if (targetObject == null || targetObject.Code == CompanyCode)
                throw new UserFriendlyException("Merge item must not be null or same");

            // For example, a supplier in the local currency merging into one in another currency
            // stops here with the currency message, before any records are relinked.
            if (target != null && target.Currency != Currency)
            {
                throw new UserFriendlyException("Merge item currency must be same");
            }
        }

        // The balance is recalculated for the target's ledger account. This assumes the target has
        // a ledger account; a null one would throw.
        void IMergableUpdateBalance.UpdateCurrentBalance(IMergable targetObject)
        {
            var target = (Creditors)targetObject;
            // SAType.AP selects the payables balance update. It is keyed by the target's ledger
            // account Id, which SyncGLAccount creates equal to the target supplier's own Id.
            CurrentBalanceUpdater.UpdateAccountBalance(Session, SAType.AP, target.GLAccount.Id);
        }

        // A merge relinks through the ledger account rather than through the supplier row.
        IMergable IMergableLinkObject.LinkObject => GLAccount;
    }
}
