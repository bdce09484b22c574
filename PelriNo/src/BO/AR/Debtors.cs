/*
 * Defines the customer record as a persistent XPO business object, with one linked GL account that
 * uses the same Id and is brought up to date with the customer's code, name, currency, notes,
 * control account and status each time the customer is saved. New customers get their defaults in
 * AfterConstruction. OnSaving fills in a missing control account, code and currency, then calls
 * SyncGLAccount. OnChanged copies code and name edits to the GL account straight away, once that
 * account exists. Credit and overdue limits come from a CreditControl row found through the GL
 * account. Status and GST tag are stored as text behind enum wrappers. Loyalty point totals are
 * summed lazily from sales, credit note, adjustment and redemption documents and cached for the
 * life of the instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using PelriNo.BO.GL;
using PelriNo.BO.Inventory;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.BO.Sales;
using PelriNo.Attributes;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Security;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Utils;
using PelriNo.BO.GST;
using PelriNo.Interfaces;
using PelriNo.Sys.Interfaces;
using PelriNo.ValueConverters;
using DevExpress.Utils;
using DevExpress.Utils.Extensions;
using DevExpress.Xpo.DB;
using PelriNo.BO.WTax;
using PelriNo.ValidationRules;
using PelriNo.BO.PriceGroup;
using DevExpress.ExpressApp.SystemModule;
using System.Runtime.InteropServices;
using PelriNo.BO.PointManagement;

namespace PelriNo.BO.AR
{
    // The list filters compare StatusValue with literal names such as 'ACTIVE'. They match because
    // the Status setter stores value.ToString(), the enum member name. HideARCreditInfoButton
    // hides the credit info button whenever ShowActionContainer is false. The two Classification
    // rules make TotalPoints or TotalAvailablePoints visible depending on
    // IsComputedByTotalAvailablePoints. RuleObjectNotInUse names the collections checked before a
    // customer may be treated as unused.
    [SysaVelStarterPackModule]
    [SysaVelFreeModule]
    [SysaVelModule(new ModuleValue[] { ModuleValue.AR, ModuleValue.Sales })]
    [DefaultClassOptions]
    [NavigationItem("AR")]
    [XafDefaultProperty("CompanyCode")]
    [XafDisplayName("Customers")]
    [ImageName("BO_Customer")]
    [FriendlyKeyProperty("CompanyCode")]
    [VisibleInReports]
    [ModelDefault("IsCloneable", "True")]
    [SalesPermissions]
    [ManagerPermissions("Navigate;Read")]
    [ListViewFilter("All", null, Index = 0)]
    [ListViewFilter("Active", "StatusValue = 'ACTIVE'", Index = 1)]
    [ListViewFilter("Inactive", "StatusValue = 'INACTIVE'", Index = 2)]
    [ListViewFilter("Prospect", "StatusValue = 'PROSPECT'", Index = 3)]
    [ListViewFilter("Suspended", "StatusValue = 'SUSPENDED'", Index = 4)]
    [RuleObjectNotInUse("DeliveryAddresses;StockSalesPriceHistory;CreditControl")]
    [UserDefaultValue("SalesPerson", "SalesPerson")]
    [UserDefaultValue("Category", "DebtorCategory")]
    [CopyAlias("COMPANY")]
    [OnlineVideo(typeof(Debtors))]
    [Appearance("HideARCreditInfoButton", AppearanceItemType.ViewItem, "ShowActionContainer = False", Visibility = ViewItemVisibility.Hide, Context = "DetailView", TargetItems = "ARCreditInfoButton")]
    [Appearance("Classification_TotalPoints", Criteria = "IsComputedByTotalAvailablePoints = true", TargetItems = "TotalPoints", Visibility = ViewItemVisibility.Show)]
    [Appearance("Classification_TotalAvailablePoints", Criteria = "IsComputedByTotalAvailablePoints = false", TargetItems = "TotalAvailablePoints", Visibility = ViewItemVisibility.Show)]
    public class Debtors : XPBaseObject, ICompany, IUserDefineField, ICreditLimitOwner, IEntityName, IAutoCode, IDefaultWTaxCode, IDefaultWVatCode, ISupportZoomInMaster, IExcelAllowEmptyKey, INotifyMessage, IMergableValidation, IMergable, IMergableUpdateBalance, IMergableLinkObject, ISupportGroupFooter,ISupportCountryTaxMY, ISupportCountryTax
    {
        BIRClassification _BIRClassification;
        string _StatusValue, _GSTRegTagValue;
        // ObjectFormatter fills each {Name} placeholder from the property of that name on this
        // object. The RemoveDelimeterWhenEntryIsEmpty mode is passed so that an empty entry does
        // not leave its delimiter behind in FullAddress.
        const string fullAddressFormat = "{CompanyName} \r\n{Address1} \r\n{Address2} \r\n{Address3} \r\n{Address4}";
        const string fullAddressOnlyFormat = "{Address1} \r\n{Address2} \r\n{Address3} \r\n{Address4}";
        // Backing fields for the three credit-control switches, which are exposed only when the
        // ARCreditLimit module member is enabled.
        bool _UseLocalCreditControl, _ExcludeSOCreditControl, _ExcludeDOCreditControl;
        // Cached per instance and never persisted; CreditLimitMatrix builds it on first read.
        SalesCreditControlMatrix _CreditLimitMatrix;
        string _GSTRegNo;
        public Debtors(Session session) : base(session) { }
        // XPO calls this only for a newly created customer, not for one loaded from the database,
        // so these defaults never overwrite stored values. The control account is set here because
        // AutoCode later reads ControlAccount.GLAccountCode to build the customer code.
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            StartDate = AppData.WorkingDate;
            ControlAccount = DefaultInterfaceAccounts.GetDIA(DIAType.DebtorControlAccount, Session);
            Term = Terms.GetDefault(Session);
            StatementType = StatementType.OpenItem;
            StatementCycle = StatementCycle.Monthly;
            BillingCycle = BillingCycle.Monthly;
            Area = Areas.GetDefault(Session);
            Category = DebtorCategory.GetDefault(Session);
            SalesPerson = SalesPersons.GetDefault(Session);
            Currency = Currencies.GetLocalCurrency(Session);
            // Status is written through its enum wrapper, so StatusValue holds the text "ACTIVE"
            // for new records, which the Active list filter matches.
            Status = DebtorStatus.ACTIVE;
            GSTRegTag = DebtorGSTRegTag.UNDEFINED;
        }
        // Clears both load flags after a reload so that the next read of CreditLimit or
        // OverDueLimit may query CreditControl again. The query runs only while fCreditControl is
        // still null.
        protected override void OnLoaded()
        {
            base.OnLoaded();
            isCreditLimitLoaded = false;
            isOverDueLimitLoaded = false;
        }
        // Fills any gaps left by the user or by an import before the row is written. All of this
        // is skipped for a deleted customer so that nothing new is created for a record that is
        // going away.
        protected override void OnSaving()
        {
            if (!IsDeleted)
            {
                // This assignment comes before AutoCode because the generator is passed
                // ControlAccount.GLAccountCode.
                if (ControlAccount == null) ControlAccount = DefaultInterfaceAccounts.GetDIA(DIAType.DebtorControlAccount, Session);
                if (string.IsNullOrWhiteSpace(CompanyCode)) AutoCode();
                if (Currency == null) Currency = Currencies.GetLocalCurrency(Session);
                // Called last so that the GL account receives the final code, currency and control
                // account chosen in the steps above.
                SyncGLAccount();
            }
            // The base OnSaving runs after the GL account has been created or updated.
            base.OnSaving();
        }
        // Keeps the GL account's code and description in step with the customer while the user
        // edits. When GLAccount is still null nothing is copied here; SyncGLAccount copies the
        // values at save time instead.
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            if (propertyName == "CompanyCode" && GLAccount != null)
            {
                // This branch also runs when AutoCode assigns CompanyCode, because that assignment
                // goes through SetPropertyValue and raises OnChanged with "CompanyCode".
                GLAccount.GLAccountCode = CompanyCode;
            }
            else if (propertyName == "CompanyName" && GLAccount != null)
            {
                GLAccount.Description = CompanyName;
                // A code is generated as soon as a name is entered, but only while the code is
                // empty and a GL account is already attached.
                if (string.IsNullOrEmpty(CompanyCode)) AutoCode();
            }
            else if (propertyName == "IsGroupCompany" && IsGroupCompany)
            {
                // A customer marked as a group company cannot also point to another group company.
                // The GroupCompany editor is disabled by its Appearance rule in this state.
                GroupCompany = null;
            }
        }

        // Creates the linked GL account on first use and copies the customer's fields onto it. The
        // account is given the customer's own Id, assigned here ahead of XPO's key generation when
        // still empty. HasTransaction depends on this, since it looks up GLTransactions by
        // GLAccountId using the customer's Id.
        private void SyncGLAccount()
        {
            if (GLAccount == null)
            {
                if (Id == Guid.Empty) Id = Guid.NewGuid();
                GLAccount = new GLAccount(Session) { Id = Id };
            }
            // Covers records whose name was set before a GL account existed, when OnChanged did
            // not generate a code.
            if (!string.IsNullOrEmpty(CompanyName) && string.IsNullOrEmpty(CompanyCode))
                AutoCode();
            GLAccount.GLAccountCode = CompanyCode;
            GLAccount.Description = CompanyName;
            GLAccount.Currency = this.Currency;
            GLAccount.Notes = this.Notes;
            // Repeats the OnSaving fallback because ICreditLimitOwner members call this method
            // outside of a save.
            if (ControlAccount == null) ControlAccount = DefaultInterfaceAccounts.GetDIA(DIAType.DebtorControlAccount, Session);
            GLAccount.SubAccount = ControlAccount;
            // The special account is fetched by the fixed key 15 on every sync and is null if no
            // row with that key exists.
            GLAccount.SpecialAccount = Session.GetObjectByKey<SpecialAccounts>(15);
            // The account type is inherited from the control account and left unchanged when there
            // is none.
            if (ControlAccount != null) GLAccount.AccountType = ControlAccount.AccountType;
            // The balance side is always set to DR.
            GLAccount.DRCR = DRCR.DR;
            // Only ACTIVE keeps the GL account active. INACTIVE, PROSPECT and SUSPENDED all
            // deactivate it.
            GLAccount.IsActive = Status == DebtorStatus.ACTIVE;
        }
        #region Credit Limit
        [VisibleInListView(false)]
        [SysaVelModule2MemberAttribute(ModuleValue2.ARCreditLimit)]
        public bool UseLocalCreditControl
        {
            get { return _UseLocalCreditControl; }
            set { SetPropertyValue("UseLocalCreditControl", ref _UseLocalCreditControl, value); }
        }
        [VisibleInListView(false)]
        [SysaVelModule2MemberAttribute(ModuleValue2.ARCreditLimit)]
        [XafDisplayName("Exclude Outstanding Sales Order for Credit Limit")]
        public bool ExcludeSOCreditControl
        {
            get { return _ExcludeSOCreditControl; }
            set { SetPropertyValue("ExcludeSOCreditControl", ref _ExcludeSOCreditControl, value); }
        }
        [VisibleInListView(false)]
        [SysaVelModule2MemberAttribute(ModuleValue2.ARCreditLimit)]
        [XafDisplayName("Exclude Uninvoice DO for Credit Limit")]
        public bool ExcludeDOCreditControl
        {
            get { return _ExcludeDOCreditControl; }
            set { SetPropertyValue("ExcludeDOCreditControl", ref _ExcludeDOCreditControl, value); }
        }
        // Built once per instance. A new customer gets an empty matrix because it has no saved GL
        // account values yet. An existing one has the matrix filled from GLAccount by ReadValues.
        [VisibleInListView(false)]
        [VisibleInDetailView(true)]
        [NonPersistent]
        [SysaVelModule2MemberAttribute(ModuleValue2.ARCreditLimit)]
        public SalesCreditControlMatrix CreditLimitMatrix
        {
            get
            {
                if (_CreditLimitMatrix == null)
                {
                    _CreditLimitMatrix = new SalesCreditControlMatrix(Session, this);
                    if (!Session.IsNewObject(this))
                    {
                        _CreditLimitMatrix.ReadValues(GLAccount);
                    }
                }
                return _CreditLimitMatrix;
            }
        }
        #endregion Credit Limit
        // True only when the global country code is "MY". The class-level HideARCreditInfoButton
        // rule uses it, so the credit info button is shown only in that country.
        [System.ComponentModel.Browsable(false)]
        [NonPersistent]
        public bool ShowActionContainer { get { return GlobalData.CountryCode == "MY"; } }
        // Reports a single table type for this object: Debtors.
        public TableType[] TableTypes()
        {
            return new TableType[] { TableType.Debtors };
        }

        // Example: with CompanyName "Acme", Address1 "1 Road" and the other address lines empty,
        // the result is built from the name and first line only, separated by the format's line
        // break.
        [NonPersistent, VisibleInListView(false)]
        public string FullAddress
        {
            get { return ObjectFormatter.Format(fullAddressFormat, this, EmptyEntriesMode.RemoveDelimeterWhenEntryIsEmpty); }
        }

        // Same as FullAddress but without the company name line.
        [NonPersistent, VisibleInListView(false)]
        public string FullAddressOnly
        {
            get { return ObjectFormatter.Format(fullAddressOnlyFormat, this, EmptyEntriesMode.RemoveDelimeterWhenEntryIsEmpty); }
        }

        // The CompanyCode required rule targets "IsNew = False", so a new customer may be saved
        // without a code, and OnSaving generates one.
        [NonPersistent, Browsable(false)]
        public bool IsNew { get { return Session.IsNewObject(this); } }

        Guid fId;
        // Key(true) lets XPO generate the Guid. SyncGLAccount may assign it earlier so that the GL
        // account can share it.
        [Key(true)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue("Id", ref fId, value); }
        }

        // The CreditControl row refers to the GL account, not to the customer, so it is deleted
        // here explicitly. Only the first matching row is deleted. The base handler runs
        // afterwards.
        protected override void OnDeleting()
        {
            CreditControl creditControl = Session.Query<CreditControl>().Where(o => o.GLAccount == GLAccount).FirstOrDefault();
            if (creditControl != null) creditControl.Delete();
            base.OnDeleting();
        }

        string _AccountCodeFormat;
        [NonPersistent, Browsable(false)]
        public string AccountCodeFormat
        {
            get
            {
                if (!(IsLoading || IsSaving) && _AccountCodeFormat == null)
                {
                    _AccountCodeFormat = SystemData.GetSystemData<string>(Session, "AutoGenerateDebtorCodeFormat", null);
                    if (String.IsNullOrWhiteSpace(_AccountCodeFormat)) _AccountCodeFormat = "AAA-B000";
                }
                return _AccountCodeFormat;
            }
        }

        [Browsable(false)]
        public string FullName
        {
            // Example: code "C001" and name "Acme Sdn Bhd" give "C001 : Acme Sdn Bhd".
            get => string.Format("{0} : {1}", CompanyCode, CompanyName);
        }

        string fCompanyCode;
        // The unique index allows at most 20 characters. The uniqueness rule skips empty codes, so
        // several unsaved records without codes do not clash. The regular expression accepts
        // letters, digits, space and the listed punctuation, and rejects any other character.
        // AutoAccountCode points the code editor at AccountCodeFormat and the GLAccountCode column
        // of GLAccounts.
        [Indexed(Name = "UQ_Debtors_CompanyCode", Unique = true), Size(20)]
        [XafDisplayName("Customer Code")]
        [RuleUniqueValue(TargetCriteria = "Not IsNullOrEmpty(CompanyCode)")]
        [RuleRequiredField(TargetCriteria = "IsNew = False")]
        [AutoAccountCode("AccountCodeFormat", CodeField = "GLAccountCode", TableName = "GLAccounts")]
        [IncrementalSearchIndex(0)]
        [EditorAlias("SysaVelAccountCodePropertyEditor")]
        [NonCloneable]
        [RuleRegularExpression(DefaultContexts.Save, "^[-a-zA-Z0-9.!@?#\"$%&:';()*+,/;=[\\]^_{|}<>~`\\\\ ]*$", CustomMessageTemplate = "Only alphanumeric is allowed in Customer #")]
        [ExcelTemplateMember, Appearance("CompanyCode.Caption.FontColor.Red", AppearanceItemType.LayoutItem, "", FontColor = "Red")]
        [Appearance("CompanyCode", FontColor = "Black")]
        public string CompanyCode
        {
            get { return fCompanyCode; }
            set { SetPropertyValue("CompanyCode", ref fCompanyCode, value); }
        }
        #region OverDue Limit
        // Shared by CreditLimit, OverDueLimit and CreateCreditControl. Once one of them fills it,
        // the others use it without querying.
        CreditControl fCreditControl;
        // Separate flags let each limit getter make its own single lookup attempt. A hit by either
        // getter still serves both, because each checks fCreditControl == null.
        bool isCreditLimitLoaded, isOverDueLimitLoaded;
        [VisibleInListView(false), VisibleInDetailView(false), VisibleInLookupListView(false), NonPersistent]
        public decimal CreditLimit
        {
            // QueryInTransaction also sees CreditControl objects created in this session but not
            // yet committed. When none exists the limit is 0. After a miss the flag stops further
            // lookups until OnLoaded clears it.
            get
            {
                if (!isCreditLimitLoaded && fCreditControl == null)
                {
                    fCreditControl = Session.QueryInTransaction<CreditControl>().FirstOrDefault(o => o.GLAccount == GLAccount);
                    isCreditLimitLoaded = true;
                }

                if (fCreditControl != null)
                {
                    return fCreditControl.CreditLimit;
                }
                return 0;
            }
        }
        [VisibleInListView(false), VisibleInDetailView(false), VisibleInLookupListView(false), NonPersistent]
        public decimal OverDueLimit
        {
            get
            {
                // Same lookup as CreditLimit, guarded by its own flag. It returns 0 when the
                // customer has no CreditControl row.
                if (!isOverDueLimitLoaded && fCreditControl == null)
                {
                    fCreditControl = Session.QueryInTransaction<CreditControl>().FirstOrDefault(o => o.GLAccount == GLAccount);
                    isOverDueLimitLoaded = true;
                }
                if (fCreditControl != null)
                {
                    return fCreditControl.OverDueLimit;
                }

                return 0;
            }
        }
        #endregion OverDue Limit

        string fCompanyName;
        // Required and limited to 100 characters. Its value is copied to GLAccount.Description and
        // passed to the code generator.
        [Size(100), DevExpress.Xpo.DisplayName("Customer Name"),
            RuleRequiredField]
        [IncrementalSearchIndex(1)]
        [VisibleInLookupListView(true), ExcelTemplateMember]
        [Appearance("CompanyName.Caption.FontColor.Red", AppearanceItemType.LayoutItem, "", FontColor = "Red")]
        public string CompanyName
        {
            get { return fCompanyName; }
            set { SetPropertyValue("CompanyName", ref fCompanyName, value); }
        }

        string fCompanyName2;
        [Size(250), DevExpress.Xpo.DisplayName("Customer Name 2")]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string CompanyName2
        {
            get { return fCompanyName2; }
            set { SetPropertyValue("CompanyName2", ref fCompanyName2, value); }
        }

        string fBusinessStyle;
        [Size(250), DevExpress.Xpo.DisplayName("Business Style")]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string BusinessStyle
        {
            get { return fBusinessStyle; }
            set { SetPropertyValue("BusinessStyle", ref fBusinessStyle, value); }
        }

        // Stored in the GLAccountId column. Aggregated makes the GL account owned by the customer,
        // so it is deleted with it. Delayed loads it only on first access. NonCloneable leaves a
        // clone without an account, and SyncGLAccount creates a fresh one on its first save.
        [VisibleInListView(false), Persistent("GLAccountId"),
            Aggregated, Delayed, ExpandObjectMembers(ExpandObjectMembers.Never)]
        [NonCloneable]
        public GLAccount GLAccount
        {
            get
            {
                return GetDelayedPropertyValue<GLAccount>("GLAccount");
            }
            set
            {
                SetDelayedPropertyValue<GLAccount>("GLAccount", value);
            }
        }

        string fRegistrationNo;
        [Size(40), ExcelTemplateMember]
        public string RegistrationNo
        {
            get { return fRegistrationNo; }
            set { SetPropertyValue("RegistrationNo", ref fRegistrationNo, value); }
        }
        // The default "0000" satisfies the rule of three to five digits. An empty or four-letter
        // value fails validation on save.
        string _BranchCode = "0000";
        [CountryAttribute("PH;MM;VN;TH;LA;KH;ID;US;LK")]
        [ModelDefault("EditMask", @"#####")]
        [RuleRegularExpression(DefaultContexts.Save, @"^[0-9]{3,5}$", CustomMessageTemplate = "Invalid TIN Branch Code")]
        [ImmediatePostData()]
        public string BranchCode
        {
            get
            {
                return _BranchCode;
            }
            set
            {
                SetPropertyValue("BranchCode", ref _BranchCode, value);
            }
        }

        // Required only while GSTRegTagValue is "REGISTERED". Otherwise it may stay empty. The
        // Country attribute limits it to MY, IN, BN and SG.
        [ExcelTemplateMember, NonCloneable]
        [Country("MY;IN;BN;SG")]
        [RuleRequiredField(TargetCriteria = "GSTRegTagValue = 'REGISTERED'")]
        [DevExpress.Persistent.Base.EditorAlias("GSTRegNoLookupPropertyEditor")]
        [XafDisplayName("GST Reg #")]
        public string GSTRegNo
        {
            get
            {
                return _GSTRegNo;
            }
            set
            {
                SetPropertyValue("GSTRegNo", ref _GSTRegNo, value);
            }
        }


        string fSalesTaxRegNo;
        [XafDisplayName("Sales Tax Reg No."), NonCloneable]
        [Country("MY")]
        [Size(20)]
        public string SalesTaxRegNo
        {
            get { return fSalesTaxRegNo; }
            set { SetPropertyValue("SalesTaxRegNo", ref fSalesTaxRegNo, value); }
        }

        string fServiceTaxRegNo;
        [XafDisplayName("Service Tax Reg No."), NonCloneable]
        [Country("MY")]
        [Size(20)]
        public string ServiceTaxRegNo
        {
            get { return fServiceTaxRegNo; }
            set { SetPropertyValue("ServiceTaxRegNo", ref fServiceTaxRegNo, value); }
        }

        string fSalesTaxExemptionNo;
        [Country("MY")]
        [Size(20)]
        public string SalesTaxExemptionNo
        {
            get { return fSalesTaxExemptionNo; }
            set { SetPropertyValue("SalesTaxExemptionNo", ref fSalesTaxExemptionNo, value); }
        }
        System.DateTime fSalesTaxExemptionExpDate;
        [Country("MY")]
        public System.DateTime SalesTaxExemptionExpDate
        {
            get { return fSalesTaxExemptionExpDate; }
            set { SetPropertyValue("SalesTaxExemptionExpDate", ref fSalesTaxExemptionExpDate, value); }
        }

        // Owned by the customer. Its WACate value controls whether DefaultWVatCode can be edited.
        [Aggregated, ExpandObjectMembers(ExpandObjectMembers.Never), VisibleInListView(false), VisibleInDetailView(false),
        XafDisplayName("Classification"), Country("PH;MM;VN;TH;LA;KH;ID;US;LK"), ExcelTemplateMember]
        public BIRClassification BIRClassification
        {
            get { return _BIRClassification; }
            set { SetPropertyValue("BIRClassification", ref _BIRClassification, value); }
        }
        bool _IsDeferredVAT;
        [XafDisplayName("Deferred VAT"), NonCloneable, Country("PH"), ExcelTemplateMember]
        public bool IsDeferredVAT
        {
            get { return _IsDeferredVAT; }
            set { SetPropertyValue("IsDeferredVAT", ref _IsDeferredVAT, value); }
        }

        // Required. The lookup lists only the accounts returned by ControlAccountLookup. The GL
        // account's SubAccount and AccountType are taken from this account.
        [Persistent("ControlAccountId"), RuleRequiredField, Delayed(true), LookupEditorMode(LookupEditorMode.AllItems),
        DataSourceProperty("ControlAccountLookup"), ExcelTemplateMember, CopyAlias("DebtorControlAccount")]
        public GLAccount ControlAccount
        {
            get { return GetDelayedPropertyValue<GLAccount>("ControlAccount"); }
            set { SetDelayedPropertyValue<GLAccount>("ControlAccount", value); }
        }
        ICollection<GLAccount> _ControlAccountLookup;
        [Browsable(false)]
        public ICollection<GLAccount> ControlAccountLookup
        {
            // Computed once per instance. The first query collects the parent Id of every account
            // with special account Id 8. The second keeps the active accounts with that special
            // account whose own Id is not in that list, which means accounts that no other such
            // account points to as parent. Example: if B lists A as parent, only B is offered.
            get
            {
                if (_ControlAccountLookup == null)
                {
                    var parentId = Session.Query<GLAccount>().Where(o => o.SpecialAccount != null && o.SpecialAccount.Id == 8).Select(o => o.ParentId).ToList();
                    _ControlAccountLookup = Session.Query<GLAccount>().Where(o => !parentId.Contains(o.Id) && o.SpecialAccount.Id == 8 && o.IsActive).Select(o => o).ToList();
                }
                return _ControlAccountLookup;
            }
        }
        #region Print As Group Company
        // ImmediatePostData sends the change at once, so OnChanged clears GroupCompany while the
        // view is still open.
        bool fIsGroupCompany;
        [VisibleInListView(false)]
        [ImmediatePostData]
        [XafDisplayName("Group Company")]
        public bool IsGroupCompany
        {
            get { return fIsGroupCompany; }
            set { SetPropertyValue("IsGroupCompany", ref fIsGroupCompany, value); }
        }
        // The lookup offers only customers flagged IsGroupCompany. The editor is disabled when
        // this customer is itself a group company.
        [Delayed(), ExcelTemplateMember]
        [Persistent("GroupCompanyId")]
        [LookupEditorMode(LookupEditorMode.AllItems)]
        [DataSourceCriteria("IsGroupCompany = 1")]
        [Appearance("GroupCompany", Enabled = false, Criteria = "IsGroupCompany == true")]
        public Debtors GroupCompany
        {
            get { return GetDelayedPropertyValue<Debtors>("GroupCompany"); }
            set { SetDelayedPropertyValue<Debtors>("GroupCompany", value); }
        }
        #endregion Print As Group Company
        // Stored in the Status column and hidden from every view. Users change it through Status,
        // which writes the enum name here.
        [Persistent("Status"), VisibleInListView(false), VisibleInDetailView(false), VisibleInLookupListView(false), ModelDefault("AllowEdit", "False"), Size(20)]
        public string StatusValue
        {
            get { return _StatusValue; }
            set { SetPropertyValue("StatusValue", ref _StatusValue, value); }
        }
        [NonPersistent]
        public DebtorStatus Status
        {
            // A null or empty value reads as ACTIVE. Text that does not parse leaves status at the
            // enum's default value, because Enum.TryParse overwrites its out argument when it
            // fails.
            get
            {
                DebtorStatus status = DebtorStatus.ACTIVE;
                if (!string.IsNullOrEmpty(StatusValue))
                    Enum.TryParse(StatusValue, out status);
                return status;
            }
            set
            {
                string sv = value.ToString();
                SetPropertyValue<string>("StatusValue", ref _StatusValue, sv);
            }
        }
        // Stored in the GSTRegTag column and edited only through GSTRegTag. Its text is what
        // GSTRegNo's required rule compares with 'REGISTERED'.
        [Persistent("GSTRegTag"), ExcelTemplateMember, VisibleInListView(false), VisibleInDetailView(false), VisibleInLookupListView(false), ModelDefault("AllowEdit", "False"), Size(20)]
        public string GSTRegTagValue
        {
            get { return _GSTRegTagValue; }
            set { SetPropertyValue("GSTRegTagValue", ref _GSTRegTagValue, value); }
        }
        [NonPersistent, Country("MY;IN;BN;SG")]
        public DebtorGSTRegTag GSTRegTag
        {
            // A null or empty value reads as UNDEFINED. Unparsable text gives the enum's default
            // value.
            get
            {
                DebtorGSTRegTag status = DebtorGSTRegTag.UNDEFINED;
                if (!string.IsNullOrEmpty(GSTRegTagValue))
                    Enum.TryParse(GSTRegTagValue, out status);
                return status;
            }
            set
            {
                string sv = value.ToString();
                SetPropertyValue<string>("GSTRegTagValue", ref _GSTRegTagValue, sv);
            }
        }

        string fAddress1;
        [VisibleInListView(false), ExcelTemplateMember]
        public string Address1
        {
            get { return fAddress1; }
            set { SetPropertyValue("Address1", ref fAddress1, value); }
        }

        string fAddress2;
        [VisibleInListView(false), ExcelTemplateMember]
        public string Address2
        {
            get { return fAddress2; }
            set { SetPropertyValue("Address2", ref fAddress2, value); }
        }

        string fAddress3;
        [VisibleInListView(false), ExcelTemplateMember]
        public string Address3
        {
            get { return fAddress3; }
            set { SetPropertyValue("Address3", ref fAddress3, value); }
        }

        string fAddress4;
        [VisibleInListView(false), ExcelTemplateMember]
        public string Address4
        {
            get { return fAddress4; }
            set { SetPropertyValue("Address4", ref fAddress4, value); }
        }

        string fZipCode;
        // The mask allows up to 20 letters and digits, which matches the column size.
        [Size(20),
            ModelDefault("EditMask", "[0-9A-Za-z]{0,20}"),
            ModelDefault("EditMaskType", "RegEx")]
        public string ZipCode
        {
            get { return fZipCode; }
            set { SetPropertyValue("ZipCode", ref fZipCode, value); }
        }

        string fContactPerson;
        [Size(50), VisibleInListView(false), ExcelTemplateMember]
        public string ContactPerson
        {
            get { return fContactPerson; }
            set { SetPropertyValue("ContactPerson", ref fContactPerson, value); }
        }

        string fPhoneNo1;
        [Size(100), VisibleInListView(false), ExcelTemplateMember]
        public string PhoneNo1
        {
            get { return fPhoneNo1; }
            set { SetPropertyValue("PhoneNo1", ref fPhoneNo1, value); }
        }

        string fPhoneNo2;
        [Size(100), VisibleInListView(false), ExcelTemplateMember]
        public string PhoneNo2
        {
            get { return fPhoneNo2; }
            set { SetPropertyValue("PhoneNo2", ref fPhoneNo2, value); }
        }

        string fFaxNo1;
        [Size(100), VisibleInListView(false), ExcelTemplateMember]
        public string FaxNo1
        {
            get { return fFaxNo1; }
            set { SetPropertyValue("FaxNo1", ref fFaxNo1, value); }
        }

        string fFaxNo2;
        [Size(100), VisibleInListView(false), ExcelTemplateMember]
        public string FaxNo2
        {
            get { return fFaxNo2; }
            set { SetPropertyValue("FaxNo2", ref fFaxNo2, value); }
        }

        string fEmail;
        [VisibleInListView(false), Size(250), ExcelTemplateMember]
        public string Email
        {
            get { return fEmail; }
            set { SetPropertyValue("Email", ref fEmail, value); }
        }

        string fHomepage;
        [Size(250), VisibleInListView(false), ExcelTemplateMember]
        [EditorAlias("HyperLinkStringPropertyEditor")]
        public string Homepage
        {
            get { return fHomepage; }
            set { SetPropertyValue("Homepage", ref fHomepage, value); }
        }

        string fBusinessNature;
        [Size(250), VisibleInListView(false), ExcelTemplateMember]
        public string BusinessNature
        {
            get { return fBusinessNature; }
            set { SetPropertyValue("BusinessNature", ref fBusinessNature, value); }
        }

        // Stored through ImageValueConverter and loaded only when first read, so list queries do
        // not fetch image data.
        [VisibleInListView(false)]
        [Delayed]
        [ValueConverter(typeof(ImageValueConverter))]
        [ImageEditor(DetailViewImageEditorFixedHeight = 200, DetailViewImageEditorFixedWidth = 200, DetailViewImageEditorMode = ImageEditorMode.PictureEdit)]
        public Image Picture
        {
            get { return GetDelayedPropertyValue<Image>("Picture"); }
            set { SetDelayedPropertyValue<Image>("Picture", value); }
        }

        // Defaulted from DebtorCategory.GetDefault for new records and checked by
        // RuleCompulsorySelectDebtorCategory.
        [VisibleInListView(false), Persistent("CategoryId")]
        [Delayed]
        [RuleCompulsorySelectDebtorCategory]
        [ExcelTemplateMember]
        public DebtorCategory Category
        {
            get { return GetDelayedPropertyValue<DebtorCategory>("Category"); }
            set { SetDelayedPropertyValue<DebtorCategory>("Category", value); }
        }

        [VisibleInListView(false), Persistent("GroupId"), Delayed, ExcelTemplateMember]
        public DebtorGroup Group
        {
            get { return GetDelayedPropertyValue<DebtorGroup>("Group"); }
            set { SetDelayedPropertyValue<DebtorGroup>("Group", value); }
        }


        #region DOAddresses
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false), XafDisplayName("Base Delivery Address")]
        public DeliveryAddresses BaseDOAddress
        {
            // Returns the first delivery address flagged IsDefault that belongs to this customer,
            // or null when none is flagged. Reading it loads the whole collection.
            get
            {
                var v = DeliveryAddresses.Where(o => o.IsDefault && o.Debtor == this).FirstOrDefault();
                return v;

            }
        }
        // Owned by the customer, so addresses are deleted with it.
        [Association("Debtors-DeliveryAddresses"), Aggregated, XafDisplayName("Delivery Addresses")]
        public XPCollection<DeliveryAddresses> DeliveryAddresses { get { return GetCollection<DeliveryAddresses>("DeliveryAddresses"); } }
        [Association("Debtor-RenewalTypeItems"), Aggregated, SysaVelModule3Member(ModuleValue3.RDD)]
        public XPCollection<RenewalTypeItem> RenewalTypeItems { get { return GetCollection<RenewalTypeItem>("RenewalTypeItems"); } }
        // Clears IsDefault on every other address and leaves the given address as it is; it does
        // not set IsDefault on it. Passing null clears the flag on all of them. The change
        // notification is raised under the name "DOAddresses".
        public void UpdateDefaultDOAddress(DeliveryAddresses defaultDOAddress)
        {
            foreach (DeliveryAddresses d in DeliveryAddresses)
            {
                if (d == defaultDOAddress) continue;
                d.IsDefault = false;
            }
            RaisePropertyChangedEvent("DOAddresses");
        }
        #endregion DOAddresses

        // The lookup hides inactive areas and areas whose AreaType is 2.
        [VisibleInListView(false), Persistent("AreaId"), Delayed, ExcelTemplateMember,
        DataSourceCriteria("AreaType <> 2 and IsActive = 1")]
        public Areas Area
        {
            get { return GetDelayedPropertyValue<Areas>("Area"); }
            set { SetDelayedPropertyValue<Areas>("Area", value); }
        }

        // Loaded with the object, unlike most references here, which are Delayed.
        [VisibleInListView(false), Persistent("StateId")]
        public State State
        {
            get { return GetPropertyValue<State>("State"); }
            set { SetPropertyValue<State>("State", value); }
        }

        [VisibleInListView(false), Persistent("SalesPersonId"), DataSourceCriteria("[IsActive] = 1"), Delayed, XafDisplayName("Agent"), ExcelTemplateMember]
        public SalesPersons SalesPerson
        {
            get { return GetDelayedPropertyValue<SalesPersons>("SalesPerson"); }
            set { SetDelayedPropertyValue<SalesPersons>("SalesPerson", value); }
        }

        [Association("PriceGroup-Debtors"), VisibleInListView(false)]
        [Persistent("PriceGroupId"), Delayed, ExcelTemplateMember]
        [SysaVelModule1Member(ModuleValue.MultiplePriceType)]
        public PriceGroups PriceGroup
        {
            get { return GetDelayedPropertyValue<PriceGroups>("PriceGroup"); }
            set { SetDelayedPropertyValue<PriceGroups>("PriceGroup", value); }
        }

        // Required. It is disabled once HasTransaction is true. Merging requires both customers to
        // share it.
        [Persistent("CurrencyId"), VisibleInListView(false), RuleRequiredField, Delayed, ExcelTemplateMember]
        [Appearance("Currency", Criteria = "HasTransaction=True", Enabled = false)]
        [Appearance("Currency.Caption.FontColor.Red", AppearanceItemType.LayoutItem, "", FontColor = "Red")]
        public Currencies Currency
        {
            get { return GetDelayedPropertyValue<Currencies>("Currency"); }
            set { SetDelayedPropertyValue<Currencies>("Currency", value); }
        }

        [Persistent("TermId"), VisibleInListView(false), RuleRequiredField, Delayed, ExcelTemplateMember]
        [Appearance("Term.Caption.FontColor.Red", AppearanceItemType.LayoutItem, "", FontColor = "Red")]
        public Terms Term
        {
            get { return GetDelayedPropertyValue<Terms>("Term"); }
            set { SetDelayedPropertyValue<Terms>("Term", value); }
        }

        // Enum stored in the BillingCycleId column. New customers default to Monthly.
        [VisibleInListView(false), Persistent("BillingCycleId")]
        public BillingCycle BillingCycle
        {
            get { return fBillingCycle; }
            set { SetPropertyValue<BillingCycle>("BillingCycle", ref fBillingCycle, value); }
        }
        BillingCycle fBillingCycle;

        [VisibleInListView(false), Persistent("StatementCycleId")]
        public StatementCycle StatementCycle
        {
            get { return fStatementCycle; }
            set { SetPropertyValue<StatementCycle>("StatementCycle", ref fStatementCycle, value); }
        }
        StatementCycle fStatementCycle;

        string fBillingContactPerson;
        [VisibleInListView(false), ExcelTemplateMember]
        public string BillingContactPerson
        {
            get { return fBillingContactPerson; }
            set { SetPropertyValue("BillingContactPerson", ref fBillingContactPerson, value); }
        }

        string fBillingContactPhone;
        [Size(50), VisibleInListView(false), ExcelTemplateMember]
        public string BillingContactPhone
        {
            get { return fBillingContactPhone; }
            set { SetPropertyValue("BillingContactPhone", ref fBillingContactPhone, value); }
        }

        string fBillingContactEmail;
        [VisibleInListView(false), ExcelTemplateMember]
        public string BillingContactEmail
        {
            get { return fBillingContactEmail; }
            set { SetPropertyValue("BillingContactEmail", ref fBillingContactEmail, value); }
        }

        string fAccountContactPerson;
        [VisibleInListView(false), ExcelTemplateMember]
        public string AccountContactPerson
        {
            get { return fAccountContactPerson; }
            set { SetPropertyValue("AccountContactPerson", ref fAccountContactPerson, value); }
        }

        string fAccountContactPhone;
        [Size(50), VisibleInListView(false), ExcelTemplateMember]
        public string AccountContactPhone
        {
            get { return fAccountContactPhone; }
            set { SetPropertyValue("AccountContactPhone", ref fAccountContactPhone, value); }
        }

        string fAccountContactEmail;
        [VisibleInListView(false), ExcelTemplateMember]
        public string AccountContactEmail
        {
            get { return fAccountContactEmail; }
            set { SetPropertyValue("AccountContactEmail", ref fAccountContactEmail, value); }
        }

        string fManagementContactPerson;
        [VisibleInListView(false), ExcelTemplateMember]
        public string ManagementContactPerson
        {
            get { return fManagementContactPerson; }
            set { SetPropertyValue("ManagementContactPerson", ref fManagementContactPerson, value); }
        }

        string fManagementContactPhone;
        [VisibleInListView(false), ExcelTemplateMember]
        public string ManagementContactPhone
        {
            get { return fManagementContactPhone; }
            set { SetPropertyValue("ManagementContactPhone", ref fManagementContactPhone, value); }
        }

        string fManagementContactEmail;
        [VisibleInListView(false), ExcelTemplateMember]
        public string ManagementContactEmail
        {
            get { return fManagementContactEmail; }
            set { SetPropertyValue("ManagementContactEmail", ref fManagementContactEmail, value); }
        }

        string fGuarantorName;
        [VisibleInListView(false), ExcelTemplateMember]
        public string GuarantorName
        {
            get { return fGuarantorName; }
            set { SetPropertyValue("GuarantorName", ref fGuarantorName, value); }
        }

        string fGuarantorIdNo;
        [Size(20), VisibleInListView(false), ExcelTemplateMember]
        public string GuarantorIdNo
        {
            get { return fGuarantorIdNo; }
            set { SetPropertyValue("GuarantorIdNo", ref fGuarantorIdNo, value); }
        }

        Gender fGuarantorGender;
        // Stored as the enum member name in a two-character column through EnumNameConverter.
        [VisibleInListView(false), ValueConverter(typeof(EnumNameConverter<Gender>)), Size(2)]
        public Gender GuarantorGender
        {
            get { return fGuarantorGender; }
            set { SetPropertyValue("GuarantorGender", ref fGuarantorGender, value); }
        }

        string fGuarantorRace;
        [Size(20), VisibleInListView(false), ExcelTemplateMember]
        public string GuarantorRace
        {
            get { return fGuarantorRace; }
            set { SetPropertyValue("GuarantorRace", ref fGuarantorRace, value); }
        }

        string fGuarantorCitizenship;
        [Size(50), VisibleInListView(false), ExcelTemplateMember]
        public string GuarantorCitizenship
        {
            get { return fGuarantorCitizenship; }
            set { SetPropertyValue("GuarantorCitizenship", ref fGuarantorCitizenship, value); }
        }


        // Read-only in the UI and not copied when cloning.
        decimal fCurrentBalance;
        [NonCloneable, Appearance("CurrentBalance", Enabled = false)]
        public decimal CurrentBalance
        {
            get { return fCurrentBalance; }
            set { SetPropertyValue<decimal>("CurrentBalance", ref fCurrentBalance, value); }
        }

        // New customers default to OpenItem in AfterConstruction.
        [Delayed, VisibleInListView(false), Persistent("StatementTypeId")]
        public StatementType StatementType
        {
            get { return GetDelayedPropertyValue<StatementType>("StatementType"); }
            set { SetDelayedPropertyValue<StatementType>("StatementType", value); }
        }

        System.DateTime fStartDate;
        [VisibleInListView(false)]
        public System.DateTime StartDate
        {
            get { return fStartDate; }
            set { SetPropertyValue("StartDate", ref fStartDate, value); }
        }

        string fSourceOfLead;
        [VisibleInListView(false), ExcelTemplateMember]
        public string SourceOfLead
        {
            get { return fSourceOfLead; }
            set { SetPropertyValue("SourceOfLead", ref fSourceOfLead, value); }
        }

        string fMemberName;
        [Size(50), VisibleInListView(false), XafDisplayName("Name")]
        public string MemberName
        {
            get { return fMemberName; }
            set { SetPropertyValue("MemberName", ref fMemberName, value); }
        }

        string fMemberOccupation;
        [Size(50), VisibleInListView(false), XafDisplayName("Occupation")]
        public string MemberOccupation
        {
            get { return fMemberOccupation; }
            set { SetPropertyValue("MemberOccupation", ref fMemberOccupation, value); }
        }

        System.DateTime fMemberSince;
        [VisibleInListView(false), XafDisplayName("Since")]
        public System.DateTime MemberSince
        {
            get { return fMemberSince; }
            set { SetPropertyValue("MemberSince", ref fMemberSince, value); }
        }

        [XafDisplayName("Member Id"), Size(50), VisibleInListView(false)]
        public string MemberIdNo
        {
            get { return fMemberIdNo; }
            set { SetPropertyValue("MemberIdNo", ref fMemberIdNo, value); }
        }
        string fMemberIdNo;

        [XafDisplayName("D.O.B"), VisibleInListView(false)]
        public System.DateTime MemberBirthday
        {
            get { return fMemberBirthday; }
            set { SetPropertyValue("MemberBirthday", ref fMemberBirthday, value); }
        }
        System.DateTime fMemberBirthday;

        [XafDisplayName("MEmail"), VisibleInListView(false)]
        public string MemberEmail
        {
            get { return fMemberEmail; }
            set { SetPropertyValue("MemberEmail", ref fMemberEmail, value); }
        }
        string fMemberEmail;

        [XafDisplayName("Mobile No"), Size(20), VisibleInListView(false)]
        public string MemberMobileNo
        {
            get { return fMemberMobileNo; }
            set { SetPropertyValue("MemberMobileNo", ref fMemberMobileNo, value); }
        }
        string fMemberMobileNo;

        [XafDisplayName("Race"), Size(20), VisibleInListView(false)]
        public string MemberRace
        {
            get { return fMemberRace; }
            set { SetPropertyValue("MemberRace", ref fMemberRace, value); }
        }
        string fMemberRace;


        [XafDisplayName("Religion"), Size(20), VisibleInListView(false)]
        public string MemberReligion
        {
            get { return fMemberReligion; }
            set { SetPropertyValue("MemberReligion", ref fMemberReligion, value); }
        }
        string fMemberReligion;

        [XafDisplayName("Valid Thru"), VisibleInListView(false)]
        public System.DateTime MemberValidThru
        {
            get { return fMemberValidThru; }
            set { SetPropertyValue("MemberValidThru", ref fMemberValidThru, value); }
        }
        System.DateTime fMemberValidThru;


        // The lookup lists only active output tax codes.
        [Persistent("DefaultTaxCodeId"), VisibleInListView(false), VisibleInLookupListView(false), DataSourceCriteria("IsActive = True And IsOutputTax = True"), Delayed(true), CopyAlias("DebtorDefaultTaxCode"), ExcelTemplateMember]
        public TaxCodes DefaultTaxCode
        {
            get { return GetDelayedPropertyValue<TaxCodes>("DefaultTaxCode"); }
            set { SetDelayedPropertyValue<TaxCodes>("DefaultTaxCode", value); }
        }

        // The lookup lists active codes that have a creditable account and are not WVAT codes.
        [Persistent("DefaultWTaxCodeId"), VisibleInListView(false), VisibleInLookupListView(false), ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True And Not IsNull(CreditableAccount) And IsWVat = False")]
        [Delayed(true), CopyAlias("DebtorDefaultWTaxCode"), Country(valueCountryCode: "MY;PH;MM;VN;TH;LA;KH;ID;US")]
        public WTaxCodes DefaultWTaxCode
        {
            get { return GetDelayedPropertyValue<WTaxCodes>("DefaultWTaxCode"); }
            set { SetDelayedPropertyValue<WTaxCodes>("DefaultWTaxCode", value); }
        }

        // In the detail view this is disabled unless BIRClassification is set and its WACate
        // equals 2.
        [Persistent("DefaultWVatCodeId"), VisibleInListView(false), VisibleInLookupListView(false), ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True And IsWVat = True And Not IsNull(CreditableAccount)")]
        [Country("PH")]
        [Delayed(true)]
        [Appearance("DefaultWVatCode_Enabled", Enabled = false, Criteria = @"IsNull(BIRClassification) Or BIRClassification.WACate != 2", Context = "DetailView")]
        public WTaxCodes DefaultWVatCode
        {
            get { return GetDelayedPropertyValue<WTaxCodes>("DefaultWVatCode"); }
            set { SetDelayedPropertyValue<WTaxCodes>("DefaultWVatCode", value); }
        }

        // Unlimited length, edited as a memo. SyncGLAccount copies it to GLAccount.Notes.
        [Size(SizeAttribute.Unlimited), EditorAlias("MemoPropertyEditor")]
        public string Notes
        {
            get
            {
                return fNotes;
            }
            set
            {
                SetPropertyValue("Notes", ref fNotes, value);
            }
        }
        string fNotes;

        [Persistent("PostingAccountGroupId"), VisibleInListView(false), Delayed, ExcelTemplateMember, XafDisplayName("Account Group")]
        public PostingAccountGroups PostingAccountGroup
        {
            get => GetDelayedPropertyValue<PostingAccountGroups>("PostingAccountGroup");
            set => SetDelayedPropertyValue<PostingAccountGroups>("PostingAccountGroup", value);
        }

        #region Attachment
        XPCollection<AttachmentLink> _Files;
        [Aggregated]
        public XPCollection<AttachmentLink> Files
        {
            // Created once per instance as an AttachmentCollection bound to this customer.
            get
            {
                if (_Files == null)
                {
                    _Files = new AttachmentCollection(this);
                }
                return _Files;
            }

        }
        #endregion Attachment

        #region HasTransaction
        bool _HasTransaction;
        [Browsable(false), NonPersistent]
        public bool HasTransaction
        {
            // Only a true result is cached, so a false answer queries again on the next read.
            // Deleted and new customers return false without a query. The query looks for any
            // GLTransactions row whose GLAccountId equals this customer's Id, the same Id the
            // linked GL account shares.
            get
            {
                if (_HasTransaction)
                    return _HasTransaction;
                if (Session.IsObjectMarkedDeleted(this))
                    return false;
                if (Session.IsNewObject(this))
                    return false;
                object v = Session.ExecuteScalar("Select Id From GLTransactions Where GLAccountId=@Id", new string[] { "@Id" }, new object[] { Id });
                _HasTransaction = (v != null);
                return _HasTransaction;
            }
        }
        #endregion HasTransaction
        PriceHistoryInquiry _PriceHistory;
        [NonPersistent, VisibleInListView(false)]
        [EditorAlias("DetailProperty")]
        public PriceHistoryInquiry PriceHistory
        {
            // Created once per instance around this customer and shown through the DetailProperty
            // editor.
            get
            {
                if (_PriceHistory == null) _PriceHistory = new PriceHistoryInquiry(this);
                return _PriceHistory;
            }
        }
        #region StockSalesPriceHistory
        // Owned by the customer, not cloned, and listed in RuleObjectNotInUse.
        [Association("StockSalesPriceHistoryReferencesDebtors", typeof(StockSalesPriceHistory)), Aggregated, NonCloneable, VisibleInDetailView(false)]
        public XPCollection<StockSalesPriceHistory> StockSalesPriceHistory { get { return GetCollection<StockSalesPriceHistory>("StockSalesPriceHistory"); } }
        #endregion StockSalesPriceHistory

        #region DebtorPricingRules
        [Association("Debtor-DebtorPricingRules"), Aggregated, NonCloneable, XafDisplayName("Customer Price"), SysaVelModule3Member(ModuleValue3.CitemPrice)]
        public XPCollection<DebtorPricingRules> DebtorPricingRules { get { return GetCollection<DebtorPricingRules>("DebtorPricingRules"); } }
        #endregion DebtorPricingRules


        [Appearance("PictureNote", FontColor = "Red")]
        public string PictureNote
        {
            // Fixed text shown in red next to the picture. It is not stored.
            get
            {
                return "*** Suggest upload picture below or equal 500KB";
            }
        }

        #region PointCollectionSystem
        // Point caches for this instance. Null means not yet computed, and nothing here resets
        // them, so totals stay as first computed until the object is reloaded into a new instance.
        PointSetting _PointSetting = null;
        bool? _ComputePoints = null;
        decimal? _TotalPoints = null;
        decimal? _TotalAvailablePoints = null;
        [Persistent("PointCategoryId"), VisibleInListView(false), Delayed, ExcelTemplateMember, SysaVelModule1Member(ModuleValue.Point)]
        public PointCategory PointCategory
        {
            get { return GetDelayedPropertyValue<PointCategory>("PointCategory"); }
            set { SetDelayedPropertyValue<PointCategory>("PointCategory", value); }
        }


        // Holds the point status name. It is hidden and written through PointStatus.
        [Persistent("PointStatus"), SysaVelModule1Member(ModuleValue.Point), VisibleInListView(false), VisibleInDetailView(false), VisibleInLookupListView(false), ModelDefault("AllowEdit", "False"), Size(10), Browsable(false), ImmediatePostData(true)]
        public string PointStatusValue
        {
            get { return _PointStatusValue; }
            set { SetPropertyValue("PointStatusValue", ref _PointStatusValue, value); }
        }
        [NonPersistent, SysaVelModule1Member(ModuleValue.Point), VisibleInListView(false), System.ComponentModel.DisplayName("Status")]
        public PointMngtStatus PointStatus
        {
            // A null or empty value reads as NONE.
            get
            {
                PointMngtStatus status = PointMngtStatus.NONE;
                if (!string.IsNullOrEmpty(PointStatusValue))
                    Enum.TryParse(PointStatusValue, out status);
                return status;
            }
            set
            {
                string sv = value.ToString();
                SetPropertyValue<string>("PointStatus", ref _PointStatusValue, sv);
            }
        }
        string _PointStatusValue;


        [VisibleInListView(false), SysaVelModule1Member(ModuleValue.Point), System.ComponentModel.DisplayName("Point Expired"), ExcelTemplateMember]
        public DateTime PointExpiryDate
        {
            get { return GetPropertyValue<DateTime>("PointExpiryDate"); }
            set { SetPropertyValue<DateTime>("PointExpiryDate", value); }
        }

        [NonPersistent, Browsable(false)]
        public PointSetting PointSetting
        {
            // Fetched from PointSetting.GetInstance on first use. If that returns null, the fetch
            // is retried on every access.
            get
            {
                if (_PointSetting == null)
                    _PointSetting = PointSetting.GetInstance(Session);
                return _PointSetting;
            }
        }

        [NonPersistent, Browsable(false)]
        public bool ComputePoints
        {
            // Decided once and cached. It is false while saving or for a new customer, and false
            // for the rest of the instance if first read then. Otherwise it is true only when the
            // calculation option is BasedOnItemQuantity and a point start date has been set.
            get
            {
                if (_ComputePoints == null)
                {
                    if (IsSaving || IsNew)
                        _ComputePoints = false;
                    else if (PointSetting != null && PointSetting.PointCalculationOption == CalculationOption.BasedOnItemQuantity && PointSetting.PointStartDate != DateTime.MinValue)
                        _ComputePoints = true;
                    else
                        _ComputePoints = false;
                }

                return _ComputePoints.GetValueOrDefault();
            }
        }
        [NonPersistent]
        [ModelDefault("AllowEdit", "false")]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public bool IsComputedByTotalAvailablePoints
        {
            // True only when the point setting exists and calculates by TotalAvailablePoints. The
            // class-level Appearance rules use it to choose which total is shown.
            get
            {
                if (PointSetting != null && PointSetting.PointsCalculate == PointsCalculationBy.TotalAvailablePoints)
                    return true;
                else
                    return false;
            }
        }
        [NonPersistent, VisibleInListView(false), SysaVelModule1Member(ModuleValue.Point)]
        public decimal TotalPoints
        {
            // Returns 0 unless ComputePoints is true. The total starts from the first PointOB
            // row's points, or 0. Points on invoices, debit notes and cash sales dated on or after
            // the start date are added, credit note points are subtracted, adjustment points are
            // added, and redemptions are subtracted. Example: opening 100, invoice 50, credit note
            // 10, redemption 30 gives 110.
            get
            {
                if (ComputePoints)
                {
                    if (_TotalPoints == null)
                    {
                        decimal totalPoints = Session.Query<PointOB>().Any(a => a.Debtor == this) ? Session.Query<PointOB>().Where(a => a.Debtor == this).FirstOrDefault().Points : 0;
                        Session.Query<SalesInvoices>().Where(a => a.Debtor == this && a.SalesInvoiceDate >= PointSetting.PointStartDate).ForEach(a =>
                        {
                            totalPoints += a.TotalPoints;
                        });
                        Session.Query<SalesDN>().Where(a => a.Debtor == this && a.DNDate >= PointSetting.PointStartDate).ForEach(a =>
                        {
                            totalPoints += a.TotalPoints;
                        });
                        Session.Query<CashSales>().Where(a => a.Debtor == this && a.CashSalesDate >= PointSetting.PointStartDate).ForEach(a =>
                        {
                            totalPoints += a.TotalPoints;
                        });
                        Session.Query<SalesCN>().Where(a => a.Debtor == this && a.CNDate >= PointSetting.PointStartDate).ForEach(a =>
                        {
                            totalPoints -= a.TotalPoints;
                        });

                        Session.Query<PointAdjustmentDetail>().Where(a => a.Debtor == this && a.PointAdjustment.DocDate >= PointSetting.PointStartDate).ForEach(a =>
                        {
                            totalPoints += a.Points;
                        });
                        Session.Query<PointRedemption>().Where(a => a.Debtor == this && a.DocDate >= PointSetting.PointStartDate).ForEach(a =>
                        {
                            // Each redemption's points are recalculated before being subtracted,
                            // so the total reflects the recalculated figure rather than the stored
                            // one.
                            a.RecalculateRedemptionPoint();
                            totalPoints -= a.RedemptionPoints;
                        });
                        _TotalPoints = totalPoints;
                    }

                    return _TotalPoints.GetValueOrDefault();
                }
                else
                    return 0;
            }
        }


        [NonPersistent, VisibleInListView(false), SysaVelModule1Member(ModuleValue.Point)]
        public decimal TotalAvailablePoints
        {
            // Same sums as TotalPoints, except that invoices and debit notes count only once fully
            // settled (Outstanding is 0). Example: opening 100, a settled invoice of 50 and an
            // invoice of 40 with 20 outstanding give 150. Credit notes, adjustments and
            // redemptions are applied as in TotalPoints.
            get
            {
                if (ComputePoints)
                {
                    if (_TotalAvailablePoints == null)
                    {
                        decimal totalPoints = Session.Query<PointOB>().Any(a => a.Debtor == this) ? Session.Query<PointOB>().Where(a => a.Debtor == this).FirstOrDefault().Points : 0;
                        Session.Query<SalesInvoices>().Where(a => a.Debtor == this && a.SalesInvoiceDate >= PointSetting.PointStartDate).Select(o => o).
                          ForEach(a =>
                          {
                              if (a.Outstanding == 0)
                                  totalPoints += a.TotalPoints;
                          });

                        Session.Query<SalesDN>().Where(a => a.Debtor == this && a.DNDate >= PointSetting.PointStartDate).Select(o => o).
                          ForEach(a =>
                          {
                              if (a.Outstanding == 0)
                                  totalPoints += a.TotalPoints;
                          });

                        Session.Query<CashSales>().Where(a => a.Debtor == this && a.CashSalesDate >= PointSetting.PointStartDate).Select(o => o).
                          ForEach(a =>
                          {
                              // A cash sale not posted to AR always counts. One posted to AR
                              // counts only when nothing is outstanding.
                              if (!a.IsPostToAR)
                                  totalPoints += a.TotalPoints;
                              else if (a.IsPostToAR && a.Outstanding == 0)
                                  totalPoints += a.TotalPoints;
                          });

                        Session.Query<SalesCN>().Where(a => a.Debtor == this && a.CNDate >= PointSetting.PointStartDate).Select(o => o).
                          ForEach(a =>
                          {
                              totalPoints -= a.TotalPoints;
                          });

                        Session.Query<PointAdjustmentDetail>().Where(a => a.Debtor == this && a.PointAdjustment.DocDate >= PointSetting.PointStartDate).ForEach(a =>
                        {
                            totalPoints += a.Points;
                        });
                        Session.Query<PointRedemption>().Where(a => a.Debtor == this && a.DocDate >= PointSetting.PointStartDate).ForEach(a =>
                        {
                            a.RecalculateRedemptionPoint();
                            totalPoints -= a.RedemptionPoints;
                        });
                        _TotalAvailablePoints = totalPoints;
                    }

                    return _TotalAvailablePoints.GetValueOrDefault();
                }
                else
                    return 0;
            }
        }
        #endregion

        #region IEntityName members
        string IEntityName.Name
        {
            // Exposes CompanyName as the entity name.
            get { return CompanyName; }
        }
        #endregion IEntityName members


        #region ICreditControlOwner Members

        // Creates and fills the GL account on demand, so callers working with credit limits on an
        // unsaved customer still get an account.
        GLAccount ICreditLimitOwner.GetGLAccount()
        {
            if (GLAccount == null) SyncGLAccount();
            return GLAccount;
        }

        // Each call creates a new CreditControl for the GL account and caches it in
        // fCreditControl. CreditLimit and OverDueLimit then read from it without querying.
        CreditControl ICreditLimitOwner.CreateCreditControl()
        {
            if (GLAccount == null)
            {
                SyncGLAccount();
            }
            fCreditControl = new CreditControl(Session) { GLAccount = this.GLAccount };
            return fCreditControl;
        }
        #endregion


        #region IAutoCode Members

        [Browsable(false)]
        string IAutoCode.UniqueCode
        {
            get { return CompanyCode; }
        }

        // Builds the next code from the configured format, the control account's code and the
        // customer name. Assigning CompanyCode raises OnChanged, which copies the code to an
        // existing GL account. ControlAccount must be set before this is called.
        public void AutoCode()
        {
            CompanyCode = AutoCodeGenerator.GenerateNextAccCode(Session, AccountCodeFormat, ControlAccount.GLAccountCode, CompanyName);
        }
        #endregion

        #region IExcelAllowEmptyKey Members
        // Runs before an Excel import and assigns a generated code, replacing any code already
        // present.
        public void ActionBeforeImport()
        {
            AutoCode();
        }
        #endregion
        #region ICriteriaOperatorObject Members
        // Supplies no custom criteria.
        public CriteriaOperator CustomCriteriaOperator()
        {
            return null;
        }
        #endregion

        #region ISupportNotifyMSG interface
        // Plain in-memory text, neither saved nor shown in list or detail views. It is displayed
        // in bold red by its Appearance rule.
        [NonPersistent, EditorAlias("SysaVelLabelPropertyEditor"), VisibleInDetailView(false), VisibleInListView(false), Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
        public string Message { get; set; }
        #endregion ISupportNotifyMSG interface
        #region IObjectSpaceLink Members
        [Browsable(false)]
        public object ZoomInObject
        {
            // Returns the customer itself as the object to open.
            get { return this; }
        }
        #endregion IObjectSpaceLink Members

        #region IMergable Members
        string IMergable.Code
        {
            get { return CompanyCode; }
        }

        string IMergable.Name
        {
            get { return CompanyName; }
        }
        // Rejects a null target, or one with the same code as this customer. It also rejects a
        // target in a different currency, because balances in different currencies cannot be
        // combined.
        void IMergableValidation.ValidateMerge(IMergable targetObject)
        {
            Debtors nextObject = (Debtors)targetObject;
            if (targetObject == null || targetObject.Code == CompanyCode)
                throw new UserFriendlyException("Merge item must not be null or same");
            if (nextObject != null)
            {
                if (nextObject.Currency != Currency)
                    throw new UserFriendlyException("Merge item currency must be same");
            }
        }

        // Recomputes the AR balance for the target customer's GL account, identified by that
        // account's Id.
        void IMergableUpdateBalance.UpdateCurrentBalance(IMergable targetObject)
        {
            Debtors nextObject = (Debtors)targetObject;
            CurrentBalanceUpdater.UpdateAccountBalance(Session, SAType.AR, nextObject.GLAccount.Id);
        }

        IMergable IMergableLinkObject.LinkObject
        {
            // Offers the GL account as the linked object that the merge process handles alongside
            // the customer.
            get { return GLAccount; }
        }
        #endregion IMergable Members

        #region ISupportCountryTax Members
        // Semicolon-separated names of the tax-related properties.
        string ISupportCountryTax.TaxProperties { get => $"GSTRegTag;GSTRegTagValue;GSTRegNo"; }
        #endregion ISupportCountryTax Members
    }
}
