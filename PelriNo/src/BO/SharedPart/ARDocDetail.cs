/*
 * Defines the abstract detail row of an ARDoc: each row holds a GL account, a description and
 * reference, an amount with its local-currency figure, and GST, Indian SGST/CGST/IGST and
 * withholding-tax values, plus the project and cost centre it is charged to. Most amount and tax
 * properties only store values, because the types named in their CalculatedValue attributes
 * compute them. The GLAccount setter is the one place with its own logic: it fills defaults from
 * the master document or clears the row. Derived classes supply the MasterObject link, and the
 * explicit interface members expose the row to posting, project and cost-centre code through that
 * link.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Data.Filtering;
using System.ComponentModel;
using Xpand.Persistent.Base.General;
using PelriNo.Sys;
using PelriNo.BO;
using PelriNo.BO.GL;
using PelriNo.BO.Others;
using PelriNo.Calculators;
using PelriNo.Calculators.DetailCalculators;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.ValidationRules;
using PelriNo.BO.GST;
using PelriNo.BO.WTax;
using PelriNo.Sys.Attributes;
using PelriNo.Attributes;
using DevExpress.ExpressApp;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.SharedPart
{
    /// <summary>
    /// The class is marked NonPersistent, so XPO maps no table for it and its persistent properties
    /// are stored in the tables of the derived classes. The two UserDefaultValue attributes name
    /// the Project and CostCentre properties.
    /// </summary>
    [UserDefaultValue("Project", "Project")]
    [UserDefaultValue("CostCentre", "CostCentre")]
    [NonPersistent]
    public abstract class ARDocDetail : XPBaseObject, IWTax, IMasterDetailObject, IDetailProject, IDetailCostCentre, IGroupPosting, IGLPostingDetailDescription, ITaxableAccountDetailItem, IAccountDetailItem
    {
        /// <summary>
        /// Each derived class maps this to its own header reference. Members below reach it through
        /// null checks or null-conditional access, so a row with no master still returns empty or
        /// default values instead of throwing.
        /// </summary>
        protected abstract ARDoc MasterObject { get; set; }

        /// <summary>
        /// XPO creates rows through a Session, so derived classes must pass one on.
        /// </summary>
        protected ARDocDetail(Session session) : base(session) { }

        /// <summary>
        /// Only forwards to the base class, so a property change triggers no extra work here;
        /// reactions live in setters such as GLAccount's and in the calculator attributes.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
        }

        /// <summary>
        /// These fields back the tax properties further down.
        /// </summary>
        private string _TaxClassValue;
        private string _TaxClassValueRef;
        private TaxClass _TaxClass;
        private decimal _SubAmountLocal;
        private decimal _SubAmount;
        private decimal _TaxRate;
        private bool _IsTaxInclusive;
        private decimal _TaxAmountLocal;
        private decimal _TaxAmount;
        private TaxCodes _TaxCode;
        private TariffCodes _TariffCode;
        /// <summary>
        /// _TaxableAmount backs TaxExclusiveAmount and _TaxableAmountLocal backs
        /// TaxExclusiveAmountLocal, so the field names differ from the property names.
        /// </summary>
        private decimal _TaxableAmount;
        private decimal _TaxableAmountLocal;

        Guid fId;
        [Key(true)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        public Guid Id { get { return fId; } set { SetPropertyValue("Id", ref fId, value); } }

        /// <summary>
        /// Row position within the document; ToString prints it after the master's document code.
        /// </summary>
        int fPos;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        public int Pos { get { return fPos; } set { SetPropertyValue("Pos", ref fPos, value); } }

        GLAccount fGLAccount;
        /// <summary>
        /// Stored in the GLAccountId column. The lookup offers only active accounts that are not
        /// sub-accounts and that either have no SpecialAccount or one whose Id is in the listed
        /// set.
        /// </summary>
        [Persistent("GLAccountId")]
        [DisplayName("Acc Code")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND " +
            "(SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [ModelDefault("LookupProperty", "GLAccountCode")]
        [ImmediatePostData]
        [ExcelTemplateMember(Index = 0)]
        public GLAccount GLAccount
        {
            get { return fGLAccount; }
            set
            {
                // The value is stored first, and only then are the defaults below applied.
                SetPropertyValue("GLAccount", ref fGLAccount, value);
                // While XPO loads or saves the object, the defaulting is skipped so that values
                // read from the database are not overwritten or cleared.
                if (IsLoading || IsSaving) return;
                // Clearing the account resets reference, description, both amounts and the tariff
                // code, so a row without an account carries no amount; this matches Amount being
                // disabled while GLAccount is null.
                if (value == null)
                {
                    ReferenceNo = string.Empty;
                    Description = string.Empty;
                    Amount = 0;
                    AmountLocal = 0;
                    TariffCode = null;
                }
                else
                {
                    // Master values are copied only into empty fields. For example, if the
                    // master's ReferenceNo is INV-7 and the row's is empty, the row gets INV-7; if
                    // the user already typed R-2, it stays R-2 when the account changes.
                    if (!string.IsNullOrEmpty(MasterObject?.ReferenceNo) && string.IsNullOrEmpty(ReferenceNo))
                        ReferenceNo = MasterObject.ReferenceNo;
                    if (!string.IsNullOrEmpty(MasterObject?.Description) && string.IsNullOrEmpty(Description))
                        Description = MasterObject.Description;
                    // Unlike reference and description, the tariff code is always replaced by the
                    // account's, even when the account has none and the result is null.
                    TariffCode = GLAccount.TariffCode;
                }
            }
        }

        /// <summary>
        /// Same text as AccountName, exposed under its own name for the Excel template alias at
        /// index 1.
        /// </summary>
        [NonPersistent, ExcelAliasTemplateMember(Index = 1)]
        [Browsable(false)]
        public string GLAccountName { get { return GLAccount == null ? string.Empty : GLAccount.Description; } }

        /// <summary>
        /// Read-only display of the chosen account's description; it is empty when no account is
        /// set.
        /// </summary>
        [NonPersistent]
        [DevExpress.ExpressApp.ConditionalAppearance.Appearance("ReadOnlyAccountName", Enabled = false)]
        public string AccountName { get { return GLAccount == null ? string.Empty : GLAccount.Description; } }

        string fDescription;
        [Size(PelriNo.Sys.CommonStatic.Max250), ExcelTemplateMember(Index = 2)]
        public string Description { get { return fDescription; } set { SetPropertyValue("Description", ref fDescription, value); } }

        Project fProject;
        /// <summary>
        /// When the master has a project, this field is greyed out and disabled. The selection rule
        /// applies only to rows that have a GLAccount.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Persistent("ProjectId"), ExcelTemplateMember]
        [Appearance("UseMasterProject", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterProject)")]
        [DataSourceCriteria("IsActive = True")]
        [RuleCompulsorySelectDetailProject(TargetCriteria = "Not IsNull(GLAccount)")]
        public Project Project { get { return fProject; } set { SetPropertyValue("Project", ref fProject, value); } }
        /// <summary>
        /// Null when there is no master or the master has no project; the Appearance criterion on
        /// Project depends on it.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public Project MasterProject { get { return MasterObject?.Project; } }

        Department fDepartment;
        /// <summary>
        /// Persisted in DepartmentId and importable through the Excel template, but hidden from
        /// every view.
        /// </summary>
        [VisibleInListView(false)]
        [Persistent("DepartmentId"), ExcelTemplateMember]
        [VisibleInDetailView(false)]
        [Browsable(false)]
        public Department Department { get { return fDepartment; } set { SetPropertyValue("Department", ref fDepartment, value); } }

        CostCentre fCostCentre;
        /// <summary>
        /// Behaves like Project: it is disabled and greyed out when the master supplies a cost
        /// centre, and the lookup lists only active cost centres.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Persistent("CostCentreId"), ExcelTemplateMember]
        [Appearance("UseMasterCostCentre", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterCostCentre)")]
        [DataSourceCriteria("IsActive = True")]
        public CostCentre CostCentre { get { return fCostCentre; } set { SetPropertyValue("CostCentre", ref fCostCentre, value); } }
        /// <summary>
        /// Null when there is no master or the master has no cost centre; the Appearance criterion
        /// on CostCentre depends on it.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public CostCentre MasterCostCentre { get { return MasterObject?.CostCentre; } }

        string fReferenceNo;
        [Size(50), ExcelTemplateMember]
        public string ReferenceNo { get { return fReferenceNo; } set { SetPropertyValue("ReferenceNo", ref fReferenceNo, value); } }

        decimal fAmount;
        /// <summary>
        /// The display format has three sections: positives print as 1,234.50, negatives print in
        /// parentheses as (1,234.50), and zero prints as a blank. Editing stays disabled until a GL
        /// account is chosen.
        /// </summary>
        [ModelDefault("DisplayFormat", "#,###,###,##0.00;(#,###,###,##0.00); ")]
        [Appearance("Amount", Enabled = false, Criteria = "IsNull(GLAccount)")]
        [ExcelTemplateMember]
        public decimal Amount
        {
            get
            {
                return fAmount;
            }
            set
            {
                SetPropertyValue("Amount", ref fAmount, value);
            }
        }

        decimal fAmountLocal;
        /// <summary>
        /// Filled by AmountLocalCalculator and not editable; the GLAccount setter also zeroes it
        /// when the account is cleared.
        /// </summary>
        [VisibleInListView(false)]
        [ModelDefault("DisplayFormat", "#,###,###,##0.00;(#,###,###,##0.00); "), ModelDefault("AllowEdit", "false")]
        [CalculatedValue(typeof(AmountLocalCalculator))]
        [XafDisplayName("AmtL"), ToolTip("Amount Local")]
        public decimal AmountLocal { get { return fAmountLocal; } set { SetPropertyValue("AmountLocal", ref fAmountLocal, value); } }

        /// <summary>
        /// CurrencyCalculator is given Amount as its source member, so this value is derived from
        /// Amount rather than entered.
        /// </summary>
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [CalculatedValue(typeof(CurrencyCalculator), nameof(Amount))]
        [XafDisplayName("Sub"), ToolTip("Sub Amount")]
        public decimal SubAmount
        {
            get
            {
                return _SubAmount;
            }
            set
            {
                SetPropertyValue(nameof(SubAmount), ref _SubAmount, value);
            }
        }

        /// <summary>
        /// Computed by SubAmountLocalCalculator and not editable by the user.
        /// </summary>
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [CalculatedValue(typeof(SubAmountLocalCalculator))]
        [XafDisplayName("SubL"), ToolTip("Sub Amount Local")]
        public decimal SubAmountLocal
        {
            get
            {
                return _SubAmountLocal;
            }
            set
            {
                SetPropertyValue(nameof(SubAmountLocal), ref _SubAmountLocal, value);
            }
        }

        /// <summary>
        /// The Appearance rule has no criterion, so the checkbox is always disabled in the UI; the
        /// value can still be set by code or by the Excel template.
        /// </summary>
        [VisibleInListView(false)]
        [ImmediatePostData]
        [XafDisplayName("Tax Inclusive")]
        [SysaVelMultipleModuleMember(PelriNo.Sys.ModuleValue.GstIn, PelriNo.Sys.ModuleValue2.Gst), ExcelTemplateMember]
        [Appearance(nameof(IsTaxInclusive)+"_Disabled", Enabled = false)]
        public bool IsTaxInclusive
        {
            get
            {
                return _IsTaxInclusive;
            }
            set
            {
                SetPropertyValue(nameof(IsTaxInclusive), ref _IsTaxInclusive, value);
            }
        }

        /// <summary>
        /// Stored in TaxCodeId. The lookup is filtered by TaxCodeCriteria, and the field stays
        /// disabled until a GL account is chosen.
        /// </summary>
        [Persistent("TaxCodeId")]
        [ImmediatePostData]
        [DataSourceCriteriaProperty(nameof(TaxCodeCriteria))]
        [Appearance("TaxCode", Enabled = false, Criteria = "IsNull(GLAccount)")]
        [SysaVelMultipleModuleMember(PelriNo.Sys.ModuleValue.GstIn, PelriNo.Sys.ModuleValue2.Gst), ExcelTemplateMember(Index = 3)]
        public TaxCodes TaxCode
        {
            get
            {
                return _TaxCode;
            }
            set
            {
                SetPropertyValue(nameof(TaxCode), ref _TaxCode, value);
            }
        }

        /// <summary>
        /// Set automatically from the account in the GLAccount setter. The Country attribute limits
        /// it to MY, and the field is disabled while no account is set.
        /// </summary>
        [Persistent("TariffCodeId")]
        [ExcelTemplateMember]
        [Appearance("TariffCode", Enabled = false, Criteria = "IsNull(GLAccount)")]
        [Country("MY")]
        [SysaVelMultipleModuleMember(PelriNo.Sys.ModuleValue.GstIn, PelriNo.Sys.ModuleValue2.Gst)]
        [ImmediatePostData]
        public TariffCodes TariffCode
        {
            get
            {
                return _TariffCode;
            }
            set
            {
                SetPropertyValue(nameof(TariffCode), ref _TariffCode, value);
            }
        }

        /// <summary>
        /// A new criteria object is parsed on every read. It limits tax code lookups to active
        /// output-tax codes.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        [ImmediatePostData]
        public CriteriaOperator TaxCodeCriteria => CriteriaOperator.Parse("IsActive = True And IsOutputTax = True");

        /// <summary>
        /// Returns false by default; derived row types can override it.
        /// </summary>
        [Browsable(false)]
        protected virtual bool IsDeferredVATTransaction() => false;

        /// <summary>
        /// Held as a fraction and shown with the "P" format, so 0.06 displays as 6.00%; the Excel
        /// template uses 0.00% in the same way. It is disabled until a tax code is chosen.
        /// </summary>
        [ImmediatePostData]
        [ModelDefault("DisplayFormat", "P"), ModelDefault("EditMask", "p")]
        [Appearance("TaxRate", Enabled = false, Criteria = "IsNull(TaxCode)")]
        [ExcelTemplateMember(NumberFormat = "0.00%", Index = 4)]
        [EditorAlias("PercentagePropertyEditor")]
        public decimal TaxRate
        {
            get
            {
                return _TaxRate;
            }
            set
            {
                SetPropertyValue(nameof(TaxRate), ref _TaxRate, value);
            }
        }

        /// <summary>
        /// Computed by TaxAmountCalculator. It has no AllowEdit restriction, so it stays editable
        /// once a tax code is set.
        /// </summary>
        [SysaVelMultipleModuleMember(PelriNo.Sys.ModuleValue.GstIn, PelriNo.Sys.ModuleValue2.Gst)]
        [CalculatedValue(typeof(TaxAmountCalculator)), XafDisplayName("Tax"), ToolTip("Tax Amount")]
        [Appearance("TaxAmount", Enabled = false, Criteria = "IsNull(TaxCode)")]
        public decimal TaxAmount
        {
            get
            {
                return _TaxAmount;
            }
            set
            {
                SetPropertyValue(nameof(TaxAmount), ref _TaxAmount, value);
            }
        }

        /// <summary>
        /// TaxClass and its two string values below are stored as given; no shown code derives
        /// them.
        /// </summary>
        [VisibleInListView(false)]
        [SysaVelMultipleModuleMember(PelriNo.Sys.ModuleValue.GstIn, PelriNo.Sys.ModuleValue2.Gst)]
        public TaxClass TaxClass
        {
            get
            {
                return _TaxClass;
            }
            set
            {
                SetPropertyValue(nameof(TaxClass), ref _TaxClass, value);
            }
        }

        [VisibleInListView(false)]
        [SysaVelMultipleModuleMember(PelriNo.Sys.ModuleValue.GstIn, PelriNo.Sys.ModuleValue2.Gst)]
        public string TaxClassValue
        {
            get
            {
                return _TaxClassValue;
            }
            set
            {
                SetPropertyValue(nameof(TaxClassValue), ref _TaxClassValue, value);
            }
        }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [SysaVelMultipleModuleMember(PelriNo.Sys.ModuleValue.GstIn, PelriNo.Sys.ModuleValue2.Gst)]
        public string TaxClassValueRef
        {
            get
            {
                return _TaxClassValueRef;
            }
            set
            {
                SetPropertyValue(nameof(TaxClassValueRef), ref _TaxClassValueRef, value);
            }
        }

        /// <summary>
        /// Local-currency tax, computed by TaxAmountLocalCalculator and not editable.
        /// </summary>
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [SysaVelMultipleModuleMember(PelriNo.Sys.ModuleValue.GstIn, PelriNo.Sys.ModuleValue2.Gst)]
        [CalculatedValue(typeof(TaxAmountLocalCalculator))]
        [XafDisplayName("TaxL"), ToolTip("Tax Amount Local")]
        public decimal TaxAmountLocal
        {
            get
            {
                return _TaxAmountLocal;
            }
            set
            {
                SetPropertyValue(nameof(TaxAmountLocal), ref _TaxAmountLocal, value);
            }
        }

        /// <summary>
        /// Hidden from views and computed by TaxExclusiveAmountCalculator; the value is held in
        /// _TaxableAmount.
        /// </summary>
        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [SysaVelMultipleModuleMember(PelriNo.Sys.ModuleValue.GstIn, PelriNo.Sys.ModuleValue2.Gst)]
        [CalculatedValue(typeof(TaxExclusiveAmountCalculator))]
        [XafDisplayName("Tax Excl."), ToolTip("Tax Exclusive Amount")]
        public decimal TaxExclusiveAmount
        {
            get
            {
                return _TaxableAmount;
            }
            set
            {
                SetPropertyValue(nameof(TaxExclusiveAmount), ref _TaxableAmount, value);
            }
        }

        /// <summary>
        /// Local-currency counterpart of TaxExclusiveAmount, held in _TaxableAmountLocal.
        /// </summary>
        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [SysaVelMultipleModuleMember(PelriNo.Sys.ModuleValue.GstIn, PelriNo.Sys.ModuleValue2.Gst)]
        [CalculatedValue(typeof(TaxExclusiveAmountLocalCalculator))]
        [XafDisplayName("Tax Excl.L"), ToolTip("Tax Exclusive Amount Local")]
        public decimal TaxExclusiveAmountLocal
        {
            get
            {
                return _TaxableAmountLocal;
            }
            set
            {
                SetPropertyValue(nameof(TaxExclusiveAmountLocal), ref _TaxableAmountLocal, value);
            }
        }

        decimal fNetAmount;
        /// <summary>
        /// Computed by NetAmountCalculator. IsGLAccountValid reads it to decide whether a GL
        /// account is required.
        /// </summary>
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [CalculatedValue(typeof(NetAmountCalculator)), XafDisplayName("Net"), ToolTip("Net Amount")]
        public decimal NetAmount { get { return fNetAmount; } set { SetPropertyValue("NetAmount", ref fNetAmount, value); } }

        decimal fNetAmountLocal;
        /// <summary>
        /// Local-currency counterpart of NetAmount, computed by NetAmountLocalCalculator.
        /// </summary>
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [CalculatedValue(typeof(NetAmountLocalCalculator)), XafDisplayName("NetL"), ToolTip("Net Amount Local")]
        public decimal NetAmountLocal { get { return fNetAmountLocal; } set { SetPropertyValue("NetAmountLocal", ref fNetAmountLocal, value); } }

        decimal fLocalOneCentsDiff;
        /// <summary>
        /// Stored with two decimals as decimal(28,2), not editable, and not computed by any
        /// attribute here; it can be carried through the Excel template.
        /// </summary>
        [ModelDefault("AllowEdit", "false")]
        [DbType("decimal(28,2)")]
        [VisibleInDetailView(false), VisibleInListView(false), ExcelTemplateMember]
        public decimal LocalOneCentsDiff { get { return fLocalOneCentsDiff; } set { SetPropertyValue("LocalOneCentsDiff", ref fLocalOneCentsDiff, value); } }

        decimal fServiceAmount;
        /// <summary>
        /// Hidden, computed by ServiceAmountCalculator, and limited to the MY country setting.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        [CalculatedValue(typeof(ServiceAmountCalculator))]
        [Country("MY")]
        public decimal ServiceAmount { get { return fServiceAmount; } set { SetPropertyValue("ServiceAmount", ref fServiceAmount, value); } }

        decimal fServiceAmountLocal;
        /// <summary>
        /// Local-currency counterpart of ServiceAmount, also limited to MY.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        [CalculatedValue(typeof(ServiceAmountLocalCalculator))]
        [Country("MY")]
        public decimal ServiceAmountLocal { get { return fServiceAmountLocal; } set { SetPropertyValue("ServiceAmountLocal", ref fServiceAmountLocal, value); } }

        WTaxCodes fWTaxCode;
        /// <summary>
        /// The lookup offers only active withholding codes that have a creditable account and are
        /// not WVat codes. The field is disabled until a GL account is set.
        /// </summary>
        [SysaVelModule2Member(PelriNo.Sys.ModuleValue2.WTax)]
        [DataSourceCriteria("IsActive = True And Not IsNull(CreditableAccount) And IsWVat = False")]
        [Country("PH;MM;VN;TH;LA;KH;ID;US;MY"), ExcelTemplateMember]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Appearance("WTaxCode", Enabled = false, Criteria = "IsNull(GLAccount)")]
        public WTaxCodes WTaxCode { get { return fWTaxCode; } set { SetPropertyValue("WTaxCode", ref fWTaxCode, value); } }

        /// <summary>
        /// The expression gives 0 when no code is selected, otherwise the code's Rate. For example,
        /// a code with Rate 0.02 yields 0.02, which shows as 2.00% under the "P" format.
        /// </summary>
        decimal fWTaxRate;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Country("PH;MM;VN;TH;LA;KH;ID;US;MY"), ExcelTemplateMember]
        [ModelDefault("DisplayFormat", "P"), ModelDefault("EditMask", "p")]
        [SysaVelModule2Member(PelriNo.Sys.ModuleValue2.WTax)]
        [CalculatedValue(typeof(ExpressionCalculator), "Iif(IsNull(WTaxCode), 0m, WTaxCode.Rate)")]
        public decimal WTaxRate { get { return fWTaxRate; } set { SetPropertyValue("WTaxRate", ref fWTaxRate, value); } }

        decimal fWTaxAmount;
        /// <summary>
        /// Computed by WTaxAmountCalculator and hidden from list and detail views.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [SysaVelModule2Member(PelriNo.Sys.ModuleValue2.WTax)]
        [Country("PH;MM;VN;TH;LA;KH;ID;US;MY")]
        [CalculatedValue(typeof(WTaxAmountCalculator)), XafDisplayName("WTax"), ToolTip("WTax Amount")]
        public decimal WTaxAmount { get { return fWTaxAmount; } set { SetPropertyValue("WTaxAmount", ref fWTaxAmount, value); } }

        decimal fWTaxAmountLocal;
        /// <summary>
        /// Local-currency counterpart of WTaxAmount, computed by WTaxAmountLocalCalculator.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Country("PH;MM;VN;TH;LA;KH;ID;US;MY")]
        [SysaVelModule2Member(PelriNo.Sys.ModuleValue2.WTax)]
        [CalculatedValue(typeof(WTaxAmountLocalCalculator)), XafDisplayName("WTaxL"), ToolTip("WTax Amount Local")]
        public decimal WTaxAmountLocal
        {
            get { return fWTaxAmountLocal; }
            set { SetPropertyValue("WTaxAmountLocal", ref fWTaxAmountLocal, value); }
        }

        string fNote;
        /// <summary>
        /// Size(-1) gives the column unlimited length, unlike Description's fixed limit.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        [Size(-1)]
        [XafDisplayName("Note"), ToolTip("Further Description")]
        public string Note { get { return fNote; } set { SetPropertyValue("Note", ref fNote, value); } }

        string fItemTypeCode;
        /// <summary>
        /// Hidden from every view and limited to 20 characters.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        [Size(20)]
        public string ItemTypeCode { get { return fItemTypeCode; } set { SetPropertyValue("ItemTypeCode", ref fItemTypeCode, value); } }

        /// <summary>
        /// Posting code reaches the owning document through this member.
        /// </summary>
        IDocBase IAccountDetailItem.Doc => MasterObject;

        /// <summary>
        /// XPO calls this only for newly created objects, not for rows loaded from the database, so
        /// existing Ids are never replaced.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// The setter casts with "as", so assigning a master that is not an ARDoc stores null.
        /// </summary>
        IMasterObject IMasterDetailObject.MasterObject { get => MasterObject; set => MasterObject = value as ARDoc; }

        /// <summary>
        /// For a master with DocCode INV001 and Pos 3 this returns "INV001 at Pos 3"; without a
        /// master it falls back to the base text.
        /// </summary>
        public override string ToString()
        {
            if (MasterObject != null) return string.Format("{0} at Pos {1}", ((IDocBase)MasterObject).DocCode, Pos);

            return base.ToString();
        }

        /// <summary>
        /// The validation rule reports "GL Posting Account is required" whenever this returns
        /// false.
        /// </summary>
        [Browsable(false)]
        [RuleFromBoolProperty(CustomMessageTemplate = "GL Posting Account is required")]
        [NonPersistent]
        public bool IsGLAccountValid
        {
            get
            {
                // Rows whose master is an ITaxableAccountPastDoc always pass.
                if (MasterObject is ITaxableAccountPastDoc) return true;

                // A row with NetAmount 0 passes without an account; NetAmount 100 with no
                // GLAccount fails.
                return NetAmount == 0 || GLAccount != null;
            }
        }

        /// <summary>
        /// Passes straight through to the public Project property, so the attributes and rules on
        /// it still apply.
        /// </summary>
        Project IDetailProject.Project
        {
            get { return Project; }
            set { Project = value; }
        }

        /// <summary>
        /// Project logic reads the master through this member, the same object that supplies
        /// MasterProject.
        /// </summary>
        IMasterProject IDetailProject.MasterObject => MasterObject;

        /// <summary>
        /// Passes straight through to the public CostCentre property.
        /// </summary>
        CostCentre IDetailCostCentre.CostCentre
        {
            get { return this.CostCentre; }
            set { this.CostCentre = value; }
        }

        IMasterCostCentre IDetailCostCentre.MasterObject => MasterObject;

        /// <summary>
        /// Always false, so this row type never reports group posting.
        /// </summary>
        bool IGroupPosting.GroupPosting => false;

        /// <summary>
        /// A non-empty holder takes precedence: with a holder of "Freight Jan" and Description
        /// "Freight", posting gets "Freight Jan"; with an empty holder it gets "Freight".
        /// </summary>
        string IGLPostingDetailDescription.DetailDescription =>
            string.IsNullOrEmpty(DetailDescriptionHolder) ? Description : DetailDescriptionHolder;

        string fDetailDescriptionHolder;
        /// <summary>
        /// Not persisted, so any override of the posting description is lost when the row is
        /// reloaded.
        /// </summary>
        [Browsable(false)]
        [NonPersistent]
        public string DetailDescriptionHolder
        {
            get { return fDetailDescriptionHolder; }
            set { SetPropertyValue(nameof(DetailDescriptionHolder), ref fDetailDescriptionHolder, value); }
        }

        /// <summary>
        /// The SGST, CGST and IGST properties below are limited to the IN country setting and the
        /// GstIn module. They keep their values in XPO's per-object property storage instead of a
        /// declared field.
        /// </summary>
        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.GstIn), Country("IN")]
        [CalculatedValue(typeof(SgstAmountCalculator)), XafDisplayName("SGST"), ToolTip("SGST Amount")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public decimal SgstAmount
        {
            get => GetPropertyValue<decimal>(nameof(SgstAmount));
            set => SetPropertyValue(nameof(SgstAmount), value);
        }

        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.GstIn), Country("IN")]
        [CalculatedValue(typeof(CgstAmountCalculator)), XafDisplayName("CGST"), ToolTip("CGST Amount")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public decimal CgstAmount
        {
            get => GetPropertyValue<decimal>(nameof(CgstAmount));
            set => SetPropertyValue(nameof(CgstAmount), value);
        }

        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.GstIn), Country("IN")]
        [CalculatedValue(typeof(IgstAmountCalculator)), XafDisplayName("IGST"), ToolTip("IGST Amount")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public decimal IgstAmount
        {
            get => GetPropertyValue<decimal>(nameof(IgstAmount));
            set => SetPropertyValue(nameof(IgstAmount), value);
        }

        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.GstIn), Country("IN")]
        [CalculatedValue(typeof(SgstAmountLocalCalculator)), XafDisplayName("SGSTL"), ToolTip("SGST Amount Local")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public decimal SgstAmountLocal
        {
            get => GetPropertyValue<decimal>(nameof(SgstAmountLocal));
            set => SetPropertyValue(nameof(SgstAmountLocal), value);
        }

        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.GstIn), Country("IN")]
        [CalculatedValue(typeof(CgstAmountLocalCalculator)), XafDisplayName("CGSTL"), ToolTip("CGST Amount Local")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public decimal CgstAmountLocal
        {
            get => GetPropertyValue<decimal>(nameof(CgstAmountLocal));
            set => SetPropertyValue(nameof(CgstAmountLocal), value);
        }

        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.GstIn), Country("IN")]
        [CalculatedValue(typeof(IgstAmountLocalCalculator)), XafDisplayName("IGSTL"), ToolTip("IGST Amount Local")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public decimal IgstAmountLocal
        {
            get => GetPropertyValue<decimal>(nameof(IgstAmountLocal));
            set => SetPropertyValue(nameof(IgstAmountLocal), value);
        }

        /// <summary>
        /// Not persisted and hidden; nothing in this class reads or computes it.
        /// </summary>
        private decimal _TaxExclusiveAmtDiscrepancy;
        [NonPersistent]
        [Browsable(false)]
        public decimal TaxExclusiveAmtDiscrepancy
        {
            get => _TaxExclusiveAmtDiscrepancy;
            set => SetPropertyValue(nameof(TaxExclusiveAmtDiscrepancy), ref _TaxExclusiveAmtDiscrepancy, value);
        }
    }
}
