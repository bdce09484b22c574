/*
 * Defines the shared line item for supplier-payable documents. Each row carries a GL account,
 * descriptive text, project and cost-centre tags, and base and local amounts for sales tax,
 * withholding tax and India GST. Most amount properties only store a value; their attributes hand
 * the computation to calculator classes such as AmountLocalCalculator, TaxAmountCalculator and
 * NetAmountCalculator. The GLAccount setter holds the only edit logic: when the account changes
 * outside loading and saving, it clears or fills dependent fields. The abstract MasterObject links
 * the line to its APDoc, and the explicit interface members expose that master, the project, the
 * cost centre and the posting text to code that works through the interfaces.
 */
using System;
using System.ComponentModel;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.BO.Others;
using PelriNo.BO.WTax;
using PelriNo.Calculators;
using PelriNo.Calculators.DetailCalculators;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.ValidationRules;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.SharedPart
{
    /// <summary>
    /// Abstract, non-persistent base for supplier-payable document lines; subclasses bind it to
    /// their own master type. Project and CostCentre take user default values when a line is
    /// created.
    /// </summary>
    [NonPersistent]
    [UserDefaultValue("Project", "Project")]
    [UserDefaultValue("CostCentre", "CostCentre")]
    public abstract class APDocDetail : XPBaseObject, ITaxableAccountDetailItem, IAccountDetailItem, IMasterDetailObject, IDetailProject, IDetailCostCentre, IGroupPosting, IGLPostingDetailDescription, ITaxInclusive, IWTax, IAmountLocalAdjustment, GST.IIndiaGST, ITaxExclusiveDtlAmtDiscrepancy
    {
        /// <summary>
        /// Concrete detail classes supply the typed master; the interface setter below assigns
        /// through it, and a master that is not an APDoc becomes null.
        /// </summary>
        protected abstract APDoc MasterObject { get; set; }

        /// <summary>
        /// The constructor does no setup of its own. New-line defaults belong in AfterConstruction,
        /// so they are not applied again when XPO builds a line from a stored row.
        /// </summary>
        protected APDocDetail(Session session) : base(session)
        {

        }

        #region DB Fields
        /// <summary>
        /// Backing fields for the tax properties. The remaining backing fields of this region are
        /// declared further down, after their properties, which C# permits.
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
        /// Primary key of the line. It is hidden from every view and is never edited by users.
        /// </summary>
        private Guid fId;
        [Key(true), VisibleInListView(false), VisibleInDetailView(false), VisibleInLookupListView(false)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue("Id", ref fId, value); }
        }

        /// <summary>
        /// Position of the line within its document. It is hidden from all views and nothing in
        /// this class assigns it. ToString prints it after the document code.
        /// </summary>
        private int fPos;
        [VisibleInLookupListView(false), VisibleInListView(false), VisibleInDetailView(false)]
        public int Pos
        {
            get { return fPos; }
            set { SetPropertyValue("Pos", ref fPos, value); }
        }

        private GLAccount fGLAccount;
        /// <summary>
        /// The lookup offers only active accounts that are not sub-accounts and that either have no
        /// special account or have one whose Id is in the listed set. ImmediatePostData commits
        /// each pick at once, so the setter's clearing and copying, and the appearance rules that
        /// test IsNull(GLAccount), take effect while the user is still editing.
        /// </summary>
        [DisplayName("Acc Code")]
        [Persistent("GLAccountId")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [ModelDefault("LookupProperty", "GLAccountCode")]
        [ImmediatePostData(true)]
        [ExcelTemplateMember]
        public GLAccount GLAccount
        {
            get { return fGLAccount; }
            set
            {
                // The new value is stored before the checks below. Because of this, the else
                // branch can read GLAccount.TariffCode and get the newly chosen account's code.
                SetPropertyValue("GLAccount", ref fGLAccount, value);
                // While the object is loading or saving, setting the account only stores it; the
                // clearing and copying below run only on user or code edits, so loaded rows keep
                // their stored reference, description, amounts and tariff code.
                if (IsSaving || IsLoading) return;
                // Clearing the account wipes the dependent fields so a line without an account
                // carries no amount; the Amount, AmountLocal, TaxCode, TariffCode and WTaxCode
                // editors are also disabled while GLAccount is null.
                if (value == null)
                {
                    // Each field is reset through its property, so change notifications fire and
                    // dependent calculated values can react. For example, a line with Amount 100
                    // drops to Amount 0 and AmountLocal 0 as soon as its account is cleared.
                    // ReferenceNo and Description become empty strings, not null.
                    ReferenceNo = string.Empty;
                    Description = string.Empty;
                    Amount = decimal.Zero;
                    AmountLocal = decimal.Zero;
                    // TaxCode and WTaxCode are not reset in this branch. Their editors are only
                    // disabled, so a cleared line keeps whatever tax codes it had.
                    TariffCode = null;
                }
                else
                {
                    // Master reference and description are copied only into empty detail fields,
                    // so text the user already typed is never overwritten. A null MasterObject
                    // skips both copies.
                    if (!string.IsNullOrEmpty(MasterObject?.ReferenceNo) && string.IsNullOrEmpty(ReferenceNo))
                        ReferenceNo = MasterObject.ReferenceNo;
                    // Both conditions must hold for the copy. For example, if the master's
                    // Description is "Office rent" and the line's is empty, the line takes "Office
                    // rent". If the line already reads "Rent for branch", it is kept. The same
                    // rule applies to ReferenceNo above.
                    if (!string.IsNullOrEmpty(MasterObject?.Description) && string.IsNullOrEmpty(Description))
                        Description = MasterObject.Description;
                    // The tariff code always follows the newly chosen account, replacing any
                    // earlier value, including with null when the account has none.
                    TariffCode = GLAccount.TariffCode;
                }
            }
        }

        /// <summary>
        /// Exposed only for Excel alias templates. It is hidden from the UI and is not stored.
        /// </summary>
        [NonPersistent, Browsable(false)]
        [ExcelAliasTemplateMember]
        public string GLAccountName
        {
            // Read through the property and the field below read the field directly; both return
            // an empty string when no account is set.
            get { return GLAccount == null ? string.Empty : GLAccount.Description; }
        }

        /// <summary>
        /// Shown as the Acc Desc column in list views only. It is computed on every read, so it
        /// always follows the current account's description.
        /// </summary>
        [DisplayName("Acc Desc")]
        [NonPersistent]
        [VisibleInDetailView(false), VisibleInLookupListView(false)]
        public string GLDescription
        {
            get { return fGLAccount == null ? string.Empty : fGLAccount.Description; }
        }

        /// <summary>
        /// Limited to 250 characters. It is filled from the master when an account is chosen and
        /// left empty, and it is the posting text whenever DetailDescriptionHolder is empty.
        /// </summary>
        private string fDescription;
        [Size(250)]
        [ExcelTemplateMember]
        public string Description
        {
            get { return fDescription; }
            set { SetPropertyValue("Description", ref fDescription, value); }
        }

        /// <summary>
        /// Stored in the ProjectId column. The editor is greyed out and disabled while the master
        /// has a project. The compulsory-selection rule is checked only on lines that have an
        /// account, so lines with no account can be saved without a project.
        /// </summary>
        private Project fProject;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Persistent("ProjectId")]
        [Appearance("UseMasterProject", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterProject)")]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        [RuleCompulsorySelectDetailProject(TargetCriteria = "Not IsNull(GLAccount)")]
        public Project Project
        {
            get { return fProject; }
            set { SetPropertyValue("Project", ref fProject, value); }
        }

        /// <summary>
        /// Null both when no master is attached and when the master has no project. Either case
        /// leaves the line's own Project editable through the UseMasterProject rule.
        /// </summary>
        [NonPersistent, Browsable(false)]
        public Project MasterProject
        {
            get { return MasterObject == null ? null : MasterObject.Project; }
        }

        /// <summary>
        /// Limited to 50 characters. It is copied from the master only while it is empty and an
        /// account is being set.
        /// </summary>
        private string fReferenceNo;
        [Size(50)]
        [ExcelTemplateMember]
        public string ReferenceNo
        {
            get { return fReferenceNo; }
            set { SetPropertyValue("ReferenceNo", ref fReferenceNo, value); }
        }

        /// <summary>
        /// Base amount of the line. SubAmount's calculator is given this property's name as its
        /// input. ImmediatePostData pushes each edit at once so the calculated amounts refresh. The
        /// editor stays disabled until an account is chosen.
        /// </summary>
        private decimal fAmount;
        [ImmediatePostData(true)]
        [Appearance("Amount", Enabled = false, Criteria = "IsNull(GLAccount)")]
        [ExcelTemplateMember]
        public decimal Amount
        {
            get { return fAmount; }
            set
            {
                SetPropertyValue("Amount", ref fAmount, value);
            }
        }

        /// <summary>
        /// Stored in the DepartmentId column but hidden from every view and from binding. Nothing
        /// in this class sets or reads it.
        /// </summary>
        private Department fDepartment;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Persistent("DepartmentId")]
        [Browsable(false)]
        public Department Department
        {
            get { return fDepartment; }
            set { SetPropertyValue("Department", ref fDepartment, value); }
        }

        private CostCentre fCostCentre;
        /// <summary>
        /// As with Project, the line's cost centre is locked while the master sets one.
        /// </summary>
        [Appearance("UseMasterCostCentre", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterCostCentre)")]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [Persistent("CostCentreId")]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        public CostCentre CostCentre
        {
            get { return fCostCentre; }
            set { SetPropertyValue("CostCentre", ref fCostCentre, value); }
        }

        /// <summary>
        /// Null when there is no master or the master has no cost centre. Either case leaves the
        /// line's CostCentre editable.
        /// </summary>
        [NonPersistent, Browsable(false)]
        public CostCentre MasterCostCentre
        {
            get { return MasterObject == null ? null : MasterObject.CostCentre; }
        }

        /// <summary>
        /// Filled by AmountLocalCalculator through this plain setter, and zeroed by the GLAccount
        /// setter when the account is cleared. It is hidden in list and detail views and disabled
        /// while no account is set.
        /// </summary>
        private decimal fAmountLocal;
        [Appearance("AmountLocal", Enabled = false, Criteria = "IsNull(GLAccount)")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [CalculatedValue(typeof(AmountLocalCalculator))]
        [XafDisplayName("AmtL"), ToolTip("Amount Local")]
        public decimal AmountLocal
        {
            get { return fAmountLocal; }
            set { SetPropertyValue("AmountLocal", ref fAmountLocal, value); }
        }

        /// <summary>
        /// Free-text note of unlimited size, hidden from list and detail views. Nothing here sets
        /// it.
        /// </summary>
        private string fNote;
        [Size(SizeAttribute.Unlimited)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string Note
        {
            get { return fNote; }
            set { SetPropertyValue("Note", ref fNote, value); }
        }

        /// <summary>
        /// Stored code of up to 20 characters, hidden from views. Nothing in this class sets or
        /// reads it.
        /// </summary>
        private string fItemTypeCode;
        [Size(20)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string ItemTypeCode
        {
            get { return fItemTypeCode; }
            set { SetPropertyValue("ItemTypeCode", ref fItemTypeCode, value); }
        }

        /// <summary>
        /// Read-only in the UI; CurrencyCalculator writes it. The calculator is given
        /// nameof(Amount), so it works from the Amount value rather than from this field.
        /// </summary>
        [XafDisplayName("Sub"), ToolTip("Sub Amount"),ModelDefault("AllowEdit", "false")]
        [CalculatedValue(typeof(CurrencyCalculator), nameof(Amount))]
        [VisibleInListView(false)]
        public decimal SubAmount
        {
            get { return _SubAmount; }
            set { SetPropertyValue(nameof(SubAmount), ref _SubAmount, value); }
        }

        /// <summary>
        /// Read-only local counterpart of SubAmount, written by SubAmountLocalCalculator.
        /// </summary>
        [XafDisplayName("SubL"), ToolTip("Sub Amount Local"), ModelDefault("AllowEdit", "false")]
        [CalculatedValue(typeof(SubAmountLocalCalculator))]
        [VisibleInListView(false)]
        public decimal SubAmountLocal
        {
            get { return _SubAmountLocal; }
            set { SetPropertyValue(nameof(SubAmountLocal), ref _SubAmountLocal, value); }
        }

        /// <summary>
        /// The Appearance rule has no criteria, so the editor is disabled in every state. Only code
        /// can change this flag, even though ImmediatePostData would push such a change at once.
        /// </summary>
        [VisibleInListView(false)]
        [XafDisplayName("Tax Inclusive")]
        [SysaVelMultipleModuleMember(ModuleValue.IndiaGST, ModuleValue2.Malaysia)]
        [ExcelTemplateMember]
        [ImmediatePostData(true)]
        [Appearance("IsTaxInclusive_Disabled", Enabled = false)]
        public bool IsTaxInclusive
        {
            get { return _IsTaxInclusive; }
            set { SetPropertyValue(nameof(IsTaxInclusive), ref _IsTaxInclusive, value); }
        }

        /// <summary>
        /// The lookup list comes from TaxCodeCriteria rather than a fixed string. The editor is
        /// disabled while no account is set. Changing the code refreshes dependent values at once
        /// through ImmediatePostData.
        /// </summary>
        [ImmediatePostData(true)]
        [Persistent("TaxCodeId")]
        [Appearance("TaxCode", Enabled = false, Criteria = "IsNull(GLAccount)")]
        [DataSourceCriteriaProperty(nameof(TaxCodeCriteria))]
        [SysaVelMultipleModuleMember(ModuleValue.IndiaGST, ModuleValue2.Malaysia)]
        [ExcelTemplateMember]
        public TaxCodes TaxCode
        {
            get { return _TaxCode; }
            set { SetPropertyValue(nameof(TaxCode), ref _TaxCode, value); }
        }

        /// <summary>
        /// Stored in the TariffCodeId column. Besides manual edits, the GLAccount setter overwrites
        /// it with the chosen account's tariff code and nulls it when the account is cleared.
        /// </summary>
        [Persistent("TariffCodeId")]
        [ExcelTemplateMember]
        [Appearance("TariffCode", Enabled = false, Criteria = "IsNull(GLAccount)")]
        [Country("MY")]
        [SysaVelMultipleModuleMember(ModuleValue.IndiaGST, ModuleValue2.Malaysia)]
        [ImmediatePostData(true)]
        public TariffCodes TariffCode
        {
            get { return _TariffCode; }
            set { SetPropertyValue(nameof(TariffCode), ref _TariffCode, value); }
        }

        /// <summary>
        /// A new criteria object is parsed on every read. The filter text is constant, so each call
        /// yields the same condition.
        /// </summary>
        [Browsable(false)]
        [NonPersistent]
        [ImmediatePostData(true)]
        public CriteriaOperator TaxCodeCriteria
        {
            get
            {
                // Limits the tax code lookup to active input tax codes, excluding the two listed
                // tax classes while still allowing codes with no class.
                return CriteriaOperator.Parse("IsActive = True And IsOutputTax = False And ((TaxClass != 'ATSSchemePurchase' And TaxClass != 'ImportedGoods') Or TaxClass Is Null)");
            }
        }

        [Browsable(false)]
        protected virtual bool IsDeferredVATTransaction()
        {
            // Lines are not deferred VAT by default; subclasses override this to change that.
            return false;
        }

        /// <summary>
        /// Computed on each read from TaxCode and not stored, so it changes as soon as the tax code
        /// changes.
        /// </summary>
        [DisplayName("Tax Type"), NonPersistent, VisibleInDetailView(false), VisibleInLookupListView(false)]
        [SysaVelMultipleModuleMember(ModuleValue.IndiaGST, ModuleValue2.Malaysia)]
        public TaxTypes TaxType
        {
            // Null when no tax code is chosen, so callers must handle a missing tax type.
            get { return TaxCode == null ? null : TaxCode.TaxType; }
        }

        /// <summary>
        /// Stored as entered; no calculator fills it. The standard P format shows a fraction as a
        /// percentage, so a stored 0.06 displays as 6.00 %. The editor is disabled while no tax
        /// code is chosen.
        /// </summary>
        [ModelDefault("DisplayFormat", "P")]
        [ModelDefault("EditMask", "p")]
        [SysaVelMultipleModuleMember(ModuleValue.IndiaGST, ModuleValue2.Malaysia)]
        [Appearance("TaxRate", Enabled = false, Criteria = "IsNull(TaxCode)")]
        [EditorAlias("PercentagePropertyEditor")]
        [ExcelTemplateMember]
        public decimal TaxRate
        {
            get { return _TaxRate; }
            set { SetPropertyValue(nameof(TaxRate), ref _TaxRate, value); }
        }

        /// <summary>
        /// Written by TaxAmountCalculator. Unlike TaxAmountLocal, it carries no AllowEdit=false
        /// setting, so its editor is enabled once a tax code is set.
        /// </summary>
        [SysaVelMultipleModuleMember(ModuleValue.IndiaGST, ModuleValue2.Malaysia)]
        [CalculatedValue(typeof(TaxAmountCalculator))]
        [Appearance("TaxAmount", Enabled = false, Criteria = "IsNull(TaxCode)")]
        [XafDisplayName("Tax"), ToolTip("Tax Amount")]
        public decimal TaxAmount
        {
            get { return _TaxAmount; }
            set { SetPropertyValue(nameof(TaxAmount), ref _TaxAmount, value); }
        }

        /// <summary>
        /// TaxClass, TaxClassValue and TaxClassValueRef are plain stored values. Nothing in this
        /// class reads or sets them.
        /// </summary>
        [SysaVelMultipleModuleMember(ModuleValue.IndiaGST, ModuleValue2.Malaysia)]
        public TaxClass TaxClass
        {
            get { return _TaxClass; }
            set { SetPropertyValue(nameof(TaxClass), ref _TaxClass, value); }
        }

        [SysaVelMultipleModuleMember(ModuleValue.IndiaGST, ModuleValue2.Malaysia)]
        public string TaxClassValue
        {
            get { return _TaxClassValue; }
            set { SetPropertyValue(nameof(TaxClassValue), ref _TaxClassValue, value); }
        }

        [SysaVelMultipleModuleMember(ModuleValue.IndiaGST, ModuleValue2.Malaysia)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string TaxClassValueRef
        {
            get { return _TaxClassValueRef; }
            set { SetPropertyValue(nameof(TaxClassValueRef), ref _TaxClassValueRef, value); }
        }

        /// <summary>
        /// Read-only local tax amount, written by TaxAmountLocalCalculator and hidden from list
        /// views.
        /// </summary>
        [VisibleInListView(false)]
        [SysaVelMultipleModuleMember(ModuleValue.IndiaGST, ModuleValue2.Malaysia)]
        [CalculatedValue(typeof(TaxAmountLocalCalculator))]
        [ModelDefault("AllowEdit", "false")]
        [XafDisplayName("TaxL"), ToolTip("Tax Amount Local")]
        public decimal TaxAmountLocal
        {
            get { return _TaxAmountLocal; }
            set { SetPropertyValue(nameof(TaxAmountLocal), ref _TaxAmountLocal, value); }
        }

        /// <summary>
        /// Read-only tax-exclusive amount, written by TaxExclusiveAmountCalculator.
        /// TaxExclusiveAmtDiscrepancy below holds a transient difference for the same contract.
        /// </summary>
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [SysaVelMultipleModuleMember(ModuleValue.IndiaGST, ModuleValue2.Malaysia)]
        [CalculatedValue(typeof(TaxExclusiveAmountCalculator))]
        [XafDisplayName("Tax Excl."), ToolTip("Tax Exclusive Amount")]
        public decimal TaxExclusiveAmount
        {
            // These backing fields keep the older "Taxable" naming while the properties are named
            // TaxExclusive; rename both together if changed.
            get { return _TaxableAmount; }
            set { SetPropertyValue(nameof(TaxExclusiveAmount), ref _TaxableAmount, value); }
        }

        /// <summary>
        /// Local counterpart of TaxExclusiveAmount, written by TaxExclusiveAmountLocalCalculator
        /// and read-only in the UI.
        /// </summary>
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [SysaVelMultipleModuleMember(ModuleValue.IndiaGST, ModuleValue2.Malaysia)]
        [CalculatedValue(typeof(TaxExclusiveAmountLocalCalculator))]
        [XafDisplayName("Tax Excl.L"), ToolTip("Tax Exclusive Amount Local")]
        public decimal TaxExclusiveAmountLocal
        {
            get { return _TaxableAmountLocal; }
            set { SetPropertyValue(nameof(TaxExclusiveAmountLocal), ref _TaxableAmountLocal, value); }
        }

        /// <summary>
        /// Read-only net amount from NetAmountCalculator. IsGLAccountValid also reads it: a line
        /// whose net amount is not zero needs an account unless its master is an
        /// ITaxableAccountPastDoc.
        /// </summary>
        [ModelDefault("AllowEdit", "false"), VisibleInListView(false)]
        [CalculatedValue(typeof(NetAmountCalculator))]
        [XafDisplayName("Net"), ToolTip("Net Amount")]
        public decimal NetAmount
        {
            get { return fNetAmount; }
            set { SetPropertyValue("NetAmount", ref fNetAmount, value); }
        }

        /// <summary>
        /// Read-only local net amount, written by NetAmountLocalCalculator.
        /// </summary>
        [ModelDefault("AllowEdit", "false"), VisibleInListView(false)]
        [CalculatedValue(typeof(NetAmountLocalCalculator))]
        [XafDisplayName("NetL"), ToolTip("Net Amount Local")]
        public decimal NetAmountLocal
        {
            get { return fNetAmountLocal; }
            set { SetPropertyValue("NetAmountLocal", ref fNetAmountLocal, value); }
        }

        /// <summary>
        /// The column type decimal(28,2) stores two decimal places. The value is read-only in the
        /// UI, hidden from views, but available to Excel templates.
        /// </summary>
        [ModelDefault("AllowEdit", "false")]
        [DbType("decimal(28,2)")]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [ExcelTemplateMember]
        public decimal LocalOneCentsDiff
        {
            get { return fLocalOneCentsDiff; }
            set { SetPropertyValue("LocalOneCentsDiff", ref fLocalOneCentsDiff, value); }
        }

        /// <summary>
        /// Backing fields for the net, cent-difference and tax-exclusive properties above.
        /// </summary>
        private decimal fNetAmountLocal;
        private decimal fNetAmount;
        private decimal fLocalOneCentsDiff;
        private decimal _TaxableAmount;
        private decimal _TaxableAmountLocal;
        private WTaxCodes fWTaxCode;
        /// <summary>
        /// Only active withholding codes that have a payable account and are not WVAT codes can be
        /// chosen.
        /// </summary>
        [DataSourceCriteria("IsActive = True And Not IsNull(PayableAccount) And IsWVat = False")]
        [SysaVelModule2Member(ModuleValue2.FaroeIslands)]
        [Appearance("WTaxCode", Enabled = false, Criteria = "IsNull(GLAccount)")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Country("PH;MM;VN;TH;LA;KH;ID;US;MY")]
        [ExcelTemplateMember]
        public WTaxCodes WTaxCode
        {
            get { return fWTaxCode; }
            set { SetPropertyValue("WTaxCode", ref fWTaxCode, value); }
        }


        /// <summary>
        /// ExpressionCalculator evaluates the expression on the attribute: 0 when no withholding
        /// code is set, otherwise the code's Rate. For example, a code with Rate 0.02 gives 0.02,
        /// which the P format displays as 2.00 %.
        /// </summary>
        decimal fWTaxRate;
        [ModelDefault("DisplayFormat", "P")]
        [ModelDefault("EditMask", "p")]
        [SysaVelModule2Member(ModuleValue2.FaroeIslands)]
        [CalculatedValue(typeof(ExpressionCalculator), "Iif(IsNull(WTaxCode), 0m, WTaxCode.Rate)")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Country("PH;MM;VN;TH;LA;KH;ID;US;MY")]
        [ExcelTemplateMember]
        public decimal WTaxRate
        {
            get { return fWTaxRate; }
            set { SetPropertyValue("WTaxRate", ref fWTaxRate, value); }
        }

        /// <summary>
        /// Written by WTaxAmountCalculator and hidden from list and detail views.
        /// </summary>
        decimal fWTaxAmount;
        [CalculatedValue(typeof(WTaxAmountCalculator))]
        [SysaVelModule2Member(ModuleValue2.FaroeIslands)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Country("PH;MM;VN;TH;LA;KH;ID;US;MY"), XafDisplayName("WTax"), ToolTip("WTax Amount")]
        public decimal WTaxAmount
        {
            get { return fWTaxAmount; }
            set { SetPropertyValue("WTaxAmount", ref fWTaxAmount, value); }
        }

        /// <summary>
        /// Local counterpart of WTaxAmount, written by WTaxAmountLocalCalculator.
        /// </summary>
        decimal fWTaxAmountLocal;
        [CalculatedValue(typeof(WTaxAmountLocalCalculator))]
        [SysaVelModule2Member(ModuleValue2.FaroeIslands)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Country("PH;MM;VN;TH;LA;KH;ID;US;MY")]
        [XafDisplayName("WTaxL"), ToolTip("WTax Amount Local")]
        public decimal WTaxAmountLocal
        {
            get { return fWTaxAmountLocal; }
            set { SetPropertyValue("WTaxAmountLocal", ref fWTaxAmountLocal, value); }
        }
        #endregion
        #region Property
        /// <summary>
        /// Returns the typed master viewed as its document. It is null while the line is detached.
        /// </summary>
        IDocBase IAccountDetailItem.Doc
        {
            get { return this.MasterObject; }
        }
        #endregion
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // A new GUID is assigned once on construction so the line has its key before it is
            // first saved; loaded objects keep their stored Id.
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// The getter returns the typed master unchanged, so the interface and the subclass
        /// property always refer to the same object.
        /// </summary>
        IMasterObject IMasterDetailObject.MasterObject
        {
            get
            {
                return this.MasterObject;
            }
            set
            {
                // The "as" cast yields null for any master that is not an APDoc, so such an
                // assignment detaches the line rather than throwing.
                MasterObject = value as APDoc;
            }
        }

        public override string ToString()
        {
            // Shows the master's document code and line position, for example "DOC001 at Pos 3";
            // falls back to the base text when no master is set.
            return MasterObject != null ? $"{((IDocBase)MasterObject).DocCode} at Pos {Pos}" : base.ToString();
        }

        /// <summary>
        /// The validation rule fails when this is false and shows the custom message. The line
        /// passes when its master is an ITaxableAccountPastDoc, when NetAmount is zero, or when an
        /// account is set. For example, NetAmount 150 with no account under an ordinary master
        /// fails. A null master is not an ITaxableAccountPastDoc, so it falls through to the other
        /// two tests.
        /// </summary>
        [NonPersistent, Browsable(false)]
        [RuleFromBoolProperty(CustomMessageTemplate = "GL Posting Account is required")]
        public bool IsGLAccountValid => MasterObject is ITaxableAccountPastDoc || NetAmount == decimal.Zero || GLAccount != null;

        /// <summary>
        /// Reads and writes go through the public Project property, so interface callers get the
        /// same change notifications as UI edits.
        /// </summary>
        Project IDetailProject.Project { get => Project; set => Project = value; }
        /// <summary>
        /// Exposes the typed master as the project source that interface-based code checks.
        /// </summary>
        IMasterProject IDetailProject.MasterObject => MasterObject;

        /// <summary>
        /// Maps the interface to the public CostCentre property, so assignments go through
        /// SetPropertyValue.
        /// </summary>
        PelriNo.BO.CostCentre IDetailCostCentre.CostCentre
        {
            get { return CostCentre; }
            set { CostCentre = value; }
        }

        /// <summary>
        /// Exposes the typed master as the cost-centre source for interface-based code.
        /// </summary>
        PelriNo.Interfaces.IMasterCostCentre IDetailCostCentre.MasterObject { get { return MasterObject; } }
        /// <summary>
        /// Account lines are never grouped for posting; each line posts on its own.
        /// </summary>
        bool IGroupPosting.GroupPosting { get { return false; } }

        /// <summary>
        /// A non-empty holder overrides the line description in the posting text; null or empty
        /// falls back to Description.
        /// </summary>
        string IGLPostingDetailDescription.DetailDescription { get { return string.IsNullOrEmpty(DetailDescriptionHolder) ? Description : DetailDescriptionHolder; } }

        /// <summary>
        /// Backing field for a transient posting-text override. It is never written to the
        /// database.
        /// </summary>
        private string fDetailDescriptionHolder;
        /// <summary>
        /// Not stored, so the override is lost when the object is reloaded.
        /// </summary>
        [NonPersistent, Browsable(false)]
        public string DetailDescriptionHolder
        {
            get { return fDetailDescriptionHolder; }
            set { SetPropertyValue(nameof(DetailDescriptionHolder), ref fDetailDescriptionHolder, value); }
        }

        #region "GST"
        /// <summary>
        /// There are six GST amounts: SGST, CGST and IGST, each in document and local form. Each is
        /// filled by its own calculator, is hidden from list and detail views, and is shown under
        /// the Country("IN") setting.
        /// </summary>
        [Country("IN")]
        [SysaVelModule1Member(ModuleValue.IndiaGST)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [CalculatedValue(typeof(SgstAmountCalculator))]
        [XafDisplayName("SGST"), ToolTip("SGST Amount")]
        public decimal SgstAmount
        {
            // The GST amounts use XPO's keyed property storage instead of explicit backing fields;
            // they read zero until set.
            get { return GetPropertyValue<decimal>(nameof(SgstAmount)); }
            set { SetPropertyValue(nameof(SgstAmount), value); }
        }

        [Country("IN")]
        [SysaVelModule1Member(ModuleValue.IndiaGST)]
        [XafDisplayName("CGST"), ToolTip("CGST Amount")]
        [CalculatedValue(typeof(CgstAmountCalculator))]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public decimal CgstAmount
        {
            get { return GetPropertyValue<decimal>(nameof(CgstAmount)); }
            set { SetPropertyValue(nameof(CgstAmount), value); }
        }

        [Country("IN")]
        [SysaVelModule1Member(ModuleValue.IndiaGST)]
        [XafDisplayName("IGST"), ToolTip("IGST Amount")]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [CalculatedValue(typeof(IgstAmountCalculator))]
        public decimal IgstAmount
        {
            get { return GetPropertyValue<decimal>(nameof(IgstAmount)); }
            set { SetPropertyValue(nameof(IgstAmount), value); }
        }

        /// <summary>
        /// The local GST amounts mirror the three above. Each is written by its own local
        /// calculator and kept in XPO's keyed storage.
        /// </summary>
        [Country("IN")]
        [SysaVelModule1Member(ModuleValue.IndiaGST)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [CalculatedValue(typeof(SgstAmountLocalCalculator))]
        [XafDisplayName("SGSTL"), ToolTip("SGST Amount Local")]
        public decimal SgstAmountLocal
        {
            get { return GetPropertyValue<decimal>(nameof(SgstAmountLocal)); }
            set { SetPropertyValue(nameof(SgstAmountLocal), value); }
        }

        [Country("IN")]
        [SysaVelModule1Member(ModuleValue.IndiaGST)]
        [XafDisplayName("CGSTL"), ToolTip("CGST Amount Local")]
        [CalculatedValue(typeof(CgstAmountLocalCalculator))]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public decimal CgstAmountLocal
        {
            get { return GetPropertyValue<decimal>(nameof(CgstAmountLocal)); }
            set { SetPropertyValue(nameof(CgstAmountLocal), value); }
        }

        [Country("IN")]
        [SysaVelModule1Member(ModuleValue.IndiaGST)]
        [XafDisplayName("IGSTL"), ToolTip("IGST Amount Local")]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [CalculatedValue(typeof(IgstAmountLocalCalculator))]
        public decimal IgstAmountLocal
        {
            get { return GetPropertyValue<decimal>(nameof(IgstAmountLocal)); }
            set { SetPropertyValue(nameof(IgstAmountLocal), value); }
        }

        /// <summary>
        /// Not stored; it holds a transient difference for the ITaxExclusiveDtlAmtDiscrepancy
        /// contract and resets on reload.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public decimal TaxExclusiveAmtDiscrepancy
        {
            get { return _TaxExclusiveAmtDiscrepancy; }
            set { SetPropertyValue(nameof(TaxExclusiveAmtDiscrepancy), ref _TaxExclusiveAmtDiscrepancy, value); }
        }

        private decimal _TaxExclusiveAmtDiscrepancy;
        #endregion
    }

}
