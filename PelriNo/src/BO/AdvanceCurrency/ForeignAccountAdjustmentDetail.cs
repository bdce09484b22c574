/*
 * Holds one posting line of a foreign account adjustment in local amounts. The setters keep only
 * one of debit or credit non-zero, and the flags that depend on the side follow that choice. Tax,
 * net and withholding amounts come from calculator attributes, and they read the debit, credit,
 * tax code and rate fields. OnChanged reacts to changes of account, company name and registration
 * numbers, and to a new line's side. Pay-to details are typed into non-persistent fields and
 * stored in a shared PaymentReceiptInfo record, which OnSaving creates or reuses. Explicit
 * interface members give the local figures to posting, knock-off, tax and project code, and the
 * members without the Local suffix return zero.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Xpo;
using DevExpress.Persistent.Validation;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.BO.Others;
using PelriNo.BO.WTax;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;

using PelriNo.Common;

using PelriNo.Attributes;
using PelriNo.Calculators;
using PelriNo.Calculators.DetailCalculators;
using PelriNo.Interfaces;
using PelriNo.GL.Helpers;

namespace PelriNo.BO.AdvanceCurrency
{
    /// <summary>
    /// The class is stored in the table named ForeignAccAdjustmentDetail, not under the class name.
    /// The many interfaces are mostly implemented explicitly near the end of the class.
    /// </summary>
    [ProcessCurrentObject(true)]
    [Persistent("ForeignAccAdjustmentDetail")]
    public class ForeignAccountAdjustmentDetail : XPBaseObject, ITaxableAccountDetailItem, IAccountDetailItem, IPosition, IPayment, IKnockoffObject, IPayFor, IMasterDetailObject, IWTax, IReferenceComplex, IReferenceSimple, IGroupPosting, ITaxInclusive, IGLPostingDetailDescription, IDeferredVAT, IServiceTaxJournalItem, IServiceTaxPaymentItem, IDetailProject
    {
        /// <summary>
        /// Used only while no TaxCode is chosen. Once a code is set, IsOutputTax reads the code's
        /// own flag instead.
        /// </summary>
        private bool _IsOutputTax;
        private string _TaxClassValue;
        private string _TaxClassValueRef;
        private TaxClass _TaxClass;
        private decimal _NetCreditLocal;
        private decimal _NetDebitLocal;
        private Guid fId;
        private ForeignAccountAdjustment fForeignAccountAdjustment;
        private int fPos;
        private GLAccount fGLAccount;
        private string fDescription;
        private Project fProject;
        private Department fDepartment;
        private CostCentre fCostCentre;
        private string fReferenceNo;
        private decimal fDebitLocal;
        private decimal fCreditLocal;
        private string fNote;
        private string fItemTypeCode;
        private decimal _TaxCreditLocal;
        private decimal _TaxDebitLocal;
        private decimal _TaxExclusiveCreditLocal;
        private decimal _TaxExclusiveDebitLocal;
        private decimal _TaxRate;
        private bool _IsTaxInclusive;
        private TaxCodes _TaxCode;
        private WTaxCodes _WTaxCode;
        private decimal _WTaxDebit;
        private decimal _WTaxCredit;
        private bool _IsCreditable;
        private XPCollection<ARMatchedData> _ARMatchedData;
        private XPCollection<APMatchedData> _APMatchedData;
        private decimal _UnmatchAmount;
        /// <summary>
        /// Cleared and looked up again every time GLAccount changes. It is assigned directly, so
        /// that reset raises no change notification.
        /// </summary>
        private GLBIRClsInfo _GLBIRClsInfo;
        private PaymentReceiptInfo fPaymentReceiptInfo;
        /// <summary>
        /// These three company fields are not persisted. When they are empty, their getters fill
        /// them from the linked PaymentReceiptInfo.
        /// </summary>
        private string fCompanyName;
        private string fRegistrationNo;
        private string fGSTRegNo;
        /// <summary>
        /// Kept only in memory and raises no change events; nothing in this class reads it.
        /// </summary>
        private decimal _LocalOneCentsDiff;

        public ForeignAccountAdjustmentDetail(Session session) : base(session)
        {
        }

        protected override void OnSaved()
        {
            base.OnSaved();
        }

        /// <summary>
        /// Handles a company name typed without a linked record. It first looks for a
        /// PaymentReceiptInfo with the same Description that is already queued for saving in this
        /// session and is not deleted. Two lines that name the same new company in one save then
        /// share one record instead of creating two.
        /// </summary>
        protected override void OnSaving()
        {
            if (PaymentReceiptInfo == null && !string.IsNullOrEmpty(CompanyName))
            {
                PaymentReceiptInfo info = Session.GetObjectsToSave().OfType<PaymentReceiptInfo>()
                    .FirstOrDefault(o => o.Description == fCompanyName && !o.IsDeleted);
                if (info == null)
                    info = new PaymentReceiptInfo(Session);
                // The reused or new record takes this line's company name and registration
                // numbers. If several lines share the record, the values from the last line saved
                // win.
                info.Description = CompanyName;
                info.RegistrationNo = RegistrationNo;
                info.GSTRegNo = GSTRegNo;
                PaymentReceiptInfo = info;
            }
            // Linking the record before base.OnSaving lets the PaymentReceiptInfoId reference be
            // written in the same save.
            base.OnSaving();
        }

        protected override void OnDeleting()
        {
            base.OnDeleting();
        }

        protected override void OnDeleted()
        {
            base.OnDeleted();
        }

        /// <summary>
        /// AfterConstruction fills this with a new Guid. The same value also filters the
        /// matched-data collections (as PaymentId) and is exposed as KnockoffRefId.
        /// </summary>
        [Key(true)]
        [Browsable(false)]
        public Guid Id { get => fId; set => SetPropertyValue(nameof(Id), ref fId, value); }

        /// <summary>
        /// A required link to the parent document. Doc, MasterObject, MasterProject and
        /// DetailDescription all read through it, and DetailDescription would throw if it were
        /// null.
        /// </summary>
        [Association("FAAdjustmentDetailsReferencesFAAdjustment", typeof(ForeignAccountAdjustment))]
        [Persistent("ForeignAccountAdjustmentId")]
        [RuleRequiredField]
        public ForeignAccountAdjustment ForeignAccountAdjustment { get => fForeignAccountAdjustment; set => SetPropertyValue(nameof(ForeignAccountAdjustment), ref fForeignAccountAdjustment, value); }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public int Pos { get => fPos; set => SetPropertyValue(nameof(Pos), ref fPos, value); }

        /// <summary>
        /// An account is required only when a net side is positive, so a blank line with zero
        /// amounts can still be saved. ImmediatePostData makes a UI change reach the GLAccount
        /// branch of OnChanged at once.
        /// </summary>
        [Persistent("GLAccountId")]
        [XafDisplayName("Account")]
        [ModelDefault("LookupProperty", "GLAccountCode")]
        [ImmediatePostData]
        [ExcelTemplateMember]
        [RuleRequiredField(TargetCriteria = "NetDebitLocal > 0 Or NetCreditLocal > 0")]
        public GLAccount GLAccount { get => fGLAccount; set => SetPropertyValue(nameof(GLAccount), ref fGLAccount, value); }

        [NonPersistent]
        [Appearance("ReadOnlyAccountName", FontColor = "Gray")]
        public string AccountName { get => GLAccount == null ? string.Empty : GLAccount.Description; }

        [Size(250)]
        [ExcelTemplateMember]
        public string Description { get => fDescription; set => SetPropertyValue(nameof(Description), ref fDescription, value); }

        /// <summary>
        /// Only active projects are offered. The editor is grayed and disabled whenever the parent
        /// document has its own project.
        /// </summary>
        [Persistent("ProjectId")]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        [Appearance("UseMasterProject", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterProject)")]
        public Project Project { get => fProject; set => SetPropertyValue(nameof(Project), ref fProject, value); }

        [NonPersistent]
        [Browsable(false)]
        public Project MasterProject { get => ForeignAccountAdjustment == null ? null : ForeignAccountAdjustment.Project; }

        [Persistent("DepartmentId")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Browsable(false)]
        public Department Department { get => fDepartment; set => SetPropertyValue(nameof(Department), ref fDepartment, value); }

        [Persistent("CostCentreId")]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        public CostCentre CostCentre { get => fCostCentre; set => SetPropertyValue(nameof(CostCentre), ref fCostCentre, value); }

        [Size(50)]
        [ExcelTemplateMember]
        [DevExpress.Xpo.DisplayName("Reference/ Tax Inv #")]
        public string ReferenceNo { get => fReferenceNo; set => SetPropertyValue(nameof(ReferenceNo), ref fReferenceNo, value); }

        /// <summary>
        /// The editor is disabled until an account is chosen. The appearance rule id says Foreign,
        /// but the rule disables this local debit field.
        /// </summary>
        [Appearance("DebitForeign", Enabled = false, Criteria = "IsNull(GLAccount)")]
        public decimal DebitLocal
        {
            get => fDebitLocal;
            // While the object is loading, the value is stored as it is. For user edits, a
            // negative value is ignored and nothing is stored.
            set
            {
                if (!IsLoading)
                {
                    if (value < 0m)
                        return;
                    // Entering a positive debit clears the credit. The credit setter sets
                    // IsCreditable to true, and the next line sets it back to false. Example:
                    // debit 100 over credit 50 ends as debit 100, credit 0, IsCreditable false.
                    // Moving IsCreditable above this call would leave the line marked creditable.
                    if (value > 0m && CreditLocal != 0m)
                        CreditLocal = 0m;
                    // Any debit edit, even to zero, marks the line payable. This changes which
                    // withholding codes WTaxCodeCriteria offers.
                    IsCreditable = false;
                }
                SetPropertyValue(nameof(DebitLocal), ref fDebitLocal, value);
            }
        }

        [Appearance("CreditLocal", Enabled = false, Criteria = "IsNull(GLAccount)")]
        public decimal CreditLocal
        {
            get => fCreditLocal;
            set
            {
                // Mirrors the debit setter. Negative values are ignored, a positive credit zeroes
                // the debit, and any credit edit, even zero, marks the line creditable.
                if (!IsLoading)
                {
                    if (value < 0m)
                        return;
                    if (value > 0m && DebitLocal != 0m)
                        DebitLocal = 0m;
                    IsCreditable = true;
                }
                SetPropertyValue(nameof(CreditLocal), ref fCreditLocal, value);
            }
        }

        [Size(SizeAttribute.Unlimited)]
        [VisibleInListView(false)]
        public string Note { get => fNote; set => SetPropertyValue(nameof(Note), ref fNote, value); }

        [Size(20)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public string ItemTypeCode { get => fItemTypeCode; set => SetPropertyValue(nameof(ItemTypeCode), ref fItemTypeCode, value); }

        [NonPersistent]
        [ImmediatePostData]
        [XafDisplayName("Input/Output Tax")]
        [CaptionsForBoolValues("Output Tax", "Input Tax")]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST)]
        public bool IsOutputTax
        {
            // A chosen tax code decides the direction. The stored flag is used only when no code
            // is set.
            get
            {
                if (TaxCode != null)
                    return TaxCode.IsOutputTax;
                return _IsOutputTax;
            }
            set
            {
                // A user change of direction drops the current tax code, so a code of the opposite
                // direction cannot stay selected. The filter on TaxCode then offers only codes
                // matching the new value. Loading and saving skip this, so stored codes are not
                // lost.
                if (!IsSaving && !IsLoading)
                    TaxCode = null;
                SetPropertyValue(nameof(IsOutputTax), ref _IsOutputTax, value);
            }
        }

        [ImmediatePostData]
        [Persistent("TaxCodeId")]
        [XafDisplayName("Tax Code")]
        [Appearance("TaxCode", Enabled = false, Criteria = "IsNull(GLAccount)")]
        [DataSourceCriteria("IsActive = True And IsOutputTax = '@This.IsOutputTax'")]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST)]
        [ExcelTemplateMember]
        public TaxCodes TaxCode { get => _TaxCode; set => SetPropertyValue(nameof(TaxCode), ref _TaxCode, value); }

        [VisibleInListView(false)]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST)]
        public TaxClass TaxClass { get => _TaxClass; set => SetPropertyValue(nameof(TaxClass), ref _TaxClass, value); }

        [VisibleInListView(false)]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST)]
        public string TaxClassValue { get => _TaxClassValue; set => SetPropertyValue(nameof(TaxClassValue), ref _TaxClassValue, value); }

        [VisibleInListView(false)]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST)]
        public string TaxClassValueRef { get => _TaxClassValueRef; set => SetPropertyValue(nameof(TaxClassValueRef), ref _TaxClassValueRef, value); }

        [VisibleInListView(false)]
        [XafDisplayName("Tax Inclusive")]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST)]
        [ExcelTemplateMember]
        [ImmediatePostData]
        [Appearance("IsTaxInclusive_Disabled", Enabled = false)]
        public bool IsTaxInclusive { get => _IsTaxInclusive; set => SetPropertyValue(nameof(IsTaxInclusive), ref _IsTaxInclusive, value); }

        [ModelDefault("AllowEdit", "false")]
        [ModelDefault("DisplayFormat", "P")]
        [ModelDefault("EditMask", "p")]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST)]
        [ExcelTemplateMember(NumberFormat = "0.00%")]
        [EditorAlias("PercentagePropertyEditor")]
        public decimal TaxRate { get => _TaxRate; set => SetPropertyValue(nameof(TaxRate), ref _TaxRate, value); }

        /// <summary>
        /// Calculated by TaxDebitCalculator and disabled while no tax code is chosen.
        /// TaxCreditLocal below works the same way for the credit side.
        /// </summary>
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST)]
        [Appearance("TaxDebit", Enabled = false, Criteria = "IsNull(TaxCode)")]
        [CalculatedValue(typeof(TaxDebitCalculator))]
        public decimal TaxDebitLocal { get => _TaxDebitLocal; set => SetPropertyValue(nameof(TaxDebitLocal), ref _TaxDebitLocal, value); }

        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST)]
        [Appearance("TaxCredit", Enabled = false, Criteria = "IsNull(TaxCode)")]
        [CalculatedValue(typeof(TaxCreditCalculator))]
        public decimal TaxCreditLocal { get => _TaxCreditLocal; set => SetPropertyValue(nameof(TaxCreditLocal), ref _TaxCreditLocal, value); }

        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST)]
        [CalculatedValue(typeof(TaxExclusiveDebitCalculator))]
        public decimal TaxExclusiveDebitLocal { get => _TaxExclusiveDebitLocal; set => SetPropertyValue(nameof(TaxExclusiveDebitLocal), ref _TaxExclusiveDebitLocal, value); }

        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST)]
        [CalculatedValue(typeof(TaxExclusiveCreditCalculator))]
        public decimal TaxExclusiveCreditLocal { get => _TaxExclusiveCreditLocal; set => SetPropertyValue(nameof(TaxExclusiveCreditLocal), ref _TaxExclusiveCreditLocal, value); }

        /// <summary>
        /// Inclusive tax is already inside DebitLocal, so tax is added only when the line is not
        /// tax-inclusive. Withholding is always subtracted. Example: debit 100, tax 6, withholding
        /// 2 gives 104 when exclusive and 98 when inclusive.
        /// </summary>
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [CalculatedValue(typeof(CurrencyCalculator), "IIf(IsTaxInclusive, DebitLocal, DebitLocal + TaxDebitLocal) - WTaxDebit")]
        public decimal NetDebitLocal { get => _NetDebitLocal; set => SetPropertyValue(nameof(NetDebitLocal), ref _NetDebitLocal, value); }

        /// <summary>
        /// Same rule for the credit side. Example: credit 200, tax 12, withholding 4 gives 208 when
        /// exclusive and 196 when inclusive.
        /// </summary>
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [CalculatedValue(typeof(CurrencyCalculator), "IIf(IsTaxInclusive, CreditLocal, CreditLocal + TaxCreditLocal) - WTaxCredit")]
        public decimal NetCreditLocal { get => _NetCreditLocal; set => SetPropertyValue(nameof(NetCreditLocal), ref _NetCreditLocal, value); }

        [NonPersistent]
        [Browsable(false)]
        public decimal LocalOneCentsDiff { get => _LocalOneCentsDiff; set => _LocalOneCentsDiff = value; }

        /// <summary>
        /// Only the DebitLocal and CreditLocal setters change this value; it is read-only in the
        /// UI. It also chooses the filter in WTaxCodeCriteria.
        /// </summary>
        [ImmediatePostData]
        [XafDisplayName("Creditable/Payable")]
        [CaptionsForBoolValues("Creditable", "Payable")]
        [ModelDefault("AllowEdit", "false")]
        public bool IsCreditable { get => _IsCreditable; set => SetPropertyValue(nameof(IsCreditable), ref _IsCreditable, value); }

        [Browsable(false)]
        [NonPersistent]
        [Country("PH")]
        public CriteriaOperator WTaxCodeCriteria
        {
            get
            {
                // Credit lines may pick withholding codes that have a creditable account, and
                // debit lines codes that have a payable account. Both exclude codes flagged
                // IsWVat.
                if (IsCreditable)
                    return CriteriaOperator.Parse("IsActive = True And Not IsNull(CreditableAccount) And IsWVat = False");
                return CriteriaOperator.Parse("IsActive = True And Not IsNull(PayableAccount) And IsWVat = False");
            }
        }

        [Appearance("WTaxCode", Enabled = false, Criteria = "IsNull(GLAccount)")]
        [DataSourceCriteriaProperty("WTaxCodeCriteria")]
        [Country("PH")]
        [VisibleInDetailView(false)]
        public WTaxCodes WTaxCode { get => _WTaxCode; set => SetPropertyValue(nameof(WTaxCode), ref _WTaxCode, value); }

        [NonPersistent]
        [Country("PH")]
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        [ModelDefault("DisplayFormat", "P")]
        [ModelDefault("EditMask", "p")]
        [ExcelTemplateMember(NumberFormat = "0.00%")]
        [EditorAlias("PercentagePropertyEditor")]
        public decimal WTaxRate { get => WTaxCode != null ? WTaxCode.Rate : 0m; }

        [NonPersistent]
        [Country("PH")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public decimal WTaxAmountLocal
        {
            get
            {
                // The debit side is checked first. If neither withholding amount is positive,
                // including negative values, the result is 0.
                if (WTaxDebit > 0m)
                    return WTaxDebit;
                if (WTaxCredit > 0m)
                    return WTaxCredit;
                return 0m;
            }
        }

        /// <summary>
        /// The non-local withholding amount is always reported as zero; only local figures are kept
        /// on this line.
        /// </summary>
        decimal IWTax.WTaxAmount { get => 0m; }

        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        [Country("PH")]
        [CalculatedValue(typeof(WTaxAmountCalculator), "IIf(WTaxCode != NULL, DebitLocal * WTaxRate, 0)")]
        public decimal WTaxDebit { get => _WTaxDebit; set => SetPropertyValue(nameof(WTaxDebit), ref _WTaxDebit, value); }

        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        [Country("PH")]
        [CalculatedValue(typeof(WTaxAmountCalculator), "IIf(WTaxCode != NULL, CreditLocal * WTaxRate, 0)")]
        public decimal WTaxCredit { get => _WTaxCredit; set => SetPropertyValue(nameof(WTaxCredit), ref _WTaxCredit, value); }

        /// <summary>
        /// Built on first access and then cached. It loads AR matched rows whose PaymentId equals
        /// this line's Id at that moment.
        /// </summary>
        [VisibleInDetailView(false)]
        public XPCollection<ARMatchedData> ARMatchedData
        {
            get
            {
                if (_ARMatchedData == null)
                    _ARMatchedData = new XPCollection<ARMatchedData>(Session, new BinaryOperator("PaymentId", Id));
                return _ARMatchedData;
            }
        }

        [VisibleInDetailView(false)]
        public XPCollection<APMatchedData> APMatchedData
        {
            get
            {
                // Same lazy, cached pattern for AP matched rows, also keyed on PaymentId = Id.
                if (_APMatchedData == null)
                    _APMatchedData = new XPCollection<APMatchedData>(Session, new BinaryOperator("PaymentId", Id));
                return _APMatchedData;
            }
        }

        public override void AfterConstruction()
        {
            // The Guid is assigned before base.AfterConstruction, so Id is already set when any
            // base initialization runs.
            Id = Guid.NewGuid();
            base.AfterConstruction();
        }

        /// <summary>
        /// The base call comes first so normal change handling finishes before the dependent fields
        /// below are updated.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            if (propertyName == nameof(GLAccount))
            {
                _GLBIRClsInfo = null;
                // Removing the account blanks the reference and description and zeroes both
                // amounts through their setters. CreditLocal is set last, so the line ends marked
                // creditable.
                if (fGLAccount == null)
                {
                    ReferenceNo = string.Empty;
                    Description = string.Empty;
                    DebitLocal = 0m;
                    CreditLocal = 0m;
                }
                else
                {
                    // A new account copies the parent's description only when the line has none of
                    // its own. The BIR classification is then fetched for the account.
                    if (ForeignAccountAdjustment != null && string.IsNullOrWhiteSpace(Description))
                        Description = ForeignAccountAdjustment.Description;
                    if (_GLBIRClsInfo == null)
                        _GLBIRClsInfo = GLBIRInfoHelper.SetCurrentBirCompany(Session, fGLAccount);
                }
            }
            else if (propertyName == nameof(CompanyName))
            {
                PaymentReceiptInfo info = null;
                // An empty name skips the lookup. Otherwise the query matches a stored
                // PaymentReceiptInfo by exact Description.
                if (!string.IsNullOrEmpty(fCompanyName))
                    info = Session.Query<PaymentReceiptInfo>().FirstOrDefault(o => o.Description == fCompanyName);

                // A match links the record and copies its registration numbers. These assignments
                // re-enter OnChanged and write the same values back to the record.
                if (info != null)
                {
                    PaymentReceiptInfo = info;
                    GSTRegNo = info.GSTRegNo;
                    RegistrationNo = info.RegistrationNo;
                }
                else
                {
                    // No match unlinks any record and clears both numbers. OnSaving may later
                    // create a new record from the typed name.
                    PaymentReceiptInfo = null;
                    RegistrationNo = string.Empty;
                    GSTRegNo = string.Empty;
                }
            }
            else if (propertyName == nameof(RegistrationNo) || propertyName == nameof(GSTRegNo))
            {
                // An edited registration number is written into the shared record found by company
                // name. Every line linked to that company then sees the new value.
                if (!string.IsNullOrEmpty(fCompanyName))
                {
                    PaymentReceiptInfo info = Session.Query<PaymentReceiptInfo>().FirstOrDefault(o => o.Description == fCompanyName);
                    if (info != null)
                    {
                        if (propertyName == nameof(RegistrationNo))
                            info.RegistrationNo = RegistrationNo;
                        if (propertyName == nameof(GSTRegNo))
                            info.GSTRegNo = GSTRegNo;
                    }
                }
            }

            // Only new lines get this automatic choice, so stored lines keep their tax direction
            // when amounts are edited.
            if (Session.IsNewObject(this))
            {
                if (propertyName == nameof(DebitLocal) || propertyName == nameof(CreditLocal))
                {
                    // A debit-only line becomes input tax and a credit-only line becomes output
                    // tax. Example: a new line with credit 500 and an input tax code reads
                    // IsOutputTax as false, is switched to true, and the setter clears the tax
                    // code.
                    if (DebitLocal > 0m && CreditLocal == 0m && IsOutputTax)
                        IsOutputTax = false;
                    else if (DebitLocal == 0m && CreditLocal > 0m && !IsOutputTax)
                        IsOutputTax = true;
                }
            }
        }

        IDocBase IAccountDetailItem.Doc { get => ForeignAccountAdjustment; }

        GLAccount IKnockoffObject.KnockoffAccount { get => GLAccount; }

        Guid IKnockoffObject.KnockoffRefId { get => Id; }

        IAccountDoc IKnockoffObject.Doc { get => ForeignAccountAdjustment; }

        decimal IKnockoffObject.Amount { get => 0m; }

        /// <summary>
        /// Knock-off uses the size without sign. Example: credit 300 and debit 0 give 300.
        /// </summary>
        decimal IKnockoffObject.AmountLocal { get => Math.Abs(DebitLocal - CreditLocal); }

        IMasterObject IMasterDetailObject.MasterObject
        {
            get => ForeignAccountAdjustment;
            // A master of any other type becomes null through the as-cast.
            set => ForeignAccountAdjustment = value as ForeignAccountAdjustment;
        }

        decimal IAccountDetailItem.Amount { get => 0m; }

        /// <summary>
        /// Signed local amount, debit minus credit. Example: credit 300 gives -300. The non-local
        /// Amount above is always zero.
        /// </summary>
        decimal IAccountDetailItem.AmountLocal { get => DebitLocal - CreditLocal; }

        decimal ITaxableAccountDetailItem.SubAmount { get => 0m; }

        decimal ITaxableAccountDetailItem.SubAmountLocal { get => DebitLocal - CreditLocal; }

        decimal ITaxableAccountDetailItem.NetAmount { get => 0m; }

        /// <summary>
        /// Net local amount, taken as net debit minus net credit from the calculated NetDebitLocal
        /// and NetCreditLocal.
        /// </summary>
        decimal ITaxableAccountDetailItem.NetAmountLocal { get => NetDebitLocal - NetCreditLocal; }

        decimal ITaxableAccountDetailItem.TaxAmount { get => 0m; }

        decimal ITaxableAccountDetailItem.TaxAmountLocal { get => TaxDebitLocal - TaxCreditLocal; }

        decimal ITaxableAccountDetailItem.TaxExclusiveAmount { get => 0m; }

        decimal ITaxableAccountDetailItem.TaxExclusiveAmountLocal { get => TaxExclusiveDebitLocal - TaxExclusiveCreditLocal; }

        /// <summary>
        /// A service tax code, when set, takes precedence over the line's own TaxCode for tax
        /// reporting.
        /// </summary>
        TaxCodes ITaxableAccountDetailItem.TaxCode { get => ServiceTaxCode != null ? ServiceTaxCode : TaxCode; }

        string IReferenceComplex.Ref1 { get => ReferenceNo; }

        string IReferenceComplex.Ref2 { get => Description; }

        string IReferenceSimple.ReferenceNo { get => ReferenceNo; }

        [XafDisplayName("Unmatched Amount")]
        [NonPersistent]
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [Browsable(false)]
        public decimal UnmatchAmount
        {
            // Kept only in memory. The setter raises the change event itself because it does not
            // go through SetPropertyValue.
            get => _UnmatchAmount;
            set
            {
                _UnmatchAmount = value;
                RaisePropertyChangedEvent(nameof(UnmatchAmount));
            }
        }

        /// <summary>
        /// Filled automatically from the chosen account in OnChanged, but it can also be set
        /// directly.
        /// </summary>
        [XafDisplayName("BIR Classification")]
        [Country("PH;MM;VN;TH;LA;KH;ID;US;LK")]
        public GLBIRClsInfo GLBIRClsInfo { get => _GLBIRClsInfo; set => SetPropertyValue(nameof(GLBIRClsInfo), ref _GLBIRClsInfo, value); }

        [Persistent("PaymentReceiptInfoId")]
        [XafDisplayName("Pay To Info")]
        [ImmediatePostData]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        public PaymentReceiptInfo PaymentReceiptInfo { get => fPaymentReceiptInfo; set => SetPropertyValue(nameof(PaymentReceiptInfo), ref fPaymentReceiptInfo, value); }

        [NonPersistent]
        [Size(250)]
        [Country("MY;BN")]
        public string CompanyName
        {
            // When the name is empty, the getter copies it from the linked record. It writes the
            // field directly and raises no change event.
            get
            {
                if (string.IsNullOrEmpty(fCompanyName) && PaymentReceiptInfo != null)
                    fCompanyName = PaymentReceiptInfo.Description;
                return fCompanyName;
            }
            set => SetPropertyValue(nameof(CompanyName), ref fCompanyName, value);
        }

        [NonPersistent]
        [Size(20)]
        [Country("MY;BN")]
        public string RegistrationNo
        {
            // Same fallback for the registration number from the linked record.
            get
            {
                if (string.IsNullOrEmpty(fRegistrationNo) && PaymentReceiptInfo != null)
                    fRegistrationNo = PaymentReceiptInfo.RegistrationNo;
                return fRegistrationNo;
            }
            set => SetPropertyValue(nameof(RegistrationNo), ref fRegistrationNo, value);
        }

        [NonPersistent]
        [Size(20)]
        [DevExpress.Xpo.DisplayName("GST Reg. No")]
        [Country("MY;BN")]
        public string GSTRegNo
        {
            // Same fallback for the GST number from the linked record.
            get
            {
                if (string.IsNullOrEmpty(fGSTRegNo) && PaymentReceiptInfo != null)
                    fGSTRegNo = PaymentReceiptInfo.GSTRegNo;
                return fGSTRegNo;
            }
            set => SetPropertyValue(nameof(GSTRegNo), ref fGSTRegNo, value);
        }

        /// <summary>
        /// Always false, so this line is never grouped with other lines in posting.
        /// </summary>
        bool IGroupPosting.GroupPosting { get { return false; } }

        /// <summary>
        /// Each posting line uses the parent document's description, not this line's own
        /// Description.
        /// </summary>
        string IGLPostingDetailDescription.DetailDescription { get => ForeignAccountAdjustment.Description; }

        #region IDeferredVAT Members

        /// <summary>
        /// A plain field. Its setter does not use SetPropertyValue, so changes raise no change
        /// notification.
        /// </summary>
        private bool _IsDeferredVAT = false;

        [Browsable(false)]
        [CountryAttribute("PH")]
        public bool IsDeferredVAT { get => _IsDeferredVAT; set => _IsDeferredVAT = value; }

        /// <summary>
        /// Always null; this line exposes no list of deferred taxable items.
        /// </summary>
        ICollection<ITaxableAccountDetailItem> IDeferredVAT.TaxableDetailItems { get => null; }

        #endregion

        #region IDetailProject Members

        Project IDetailProject.Project { get => Project; set => Project = value; }

        IMasterProject IDetailProject.MasterObject { get => ForeignAccountAdjustment; }

        #endregion

        #region ITaxableAccountDetailItem Members
        /// <summary>
        /// These service-tax values are kept through XPO's property-value store, not backing
        /// fields. They are hidden and not editable in the UI, and nothing in this class sets them.
        /// </summary>
        [ModelDefault("AllowEdit", "false")]
        [Browsable(false)]
        public TaxCodes ServiceTaxCode { get => GetPropertyValue<TaxCodes>(nameof(ServiceTaxCode)); set => SetPropertyValue(nameof(ServiceTaxCode), value); }

        [ModelDefault("AllowEdit", "false")]
        [Browsable(false)]
        public DateTime ServicePostingDate { get => GetPropertyValue<DateTime>(nameof(ServicePostingDate)); set => SetPropertyValue(nameof(ServicePostingDate), value); }
        
        [ModelDefault("AllowEdit", "false")]
        [Browsable(false)]
        public decimal ServiceTaxAmount { get => GetPropertyValue<decimal>(nameof(ServiceTaxAmount)); set => SetPropertyValue(nameof(ServiceTaxAmount), value); }
        #endregion

        
    }
}
