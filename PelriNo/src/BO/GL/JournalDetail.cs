/*
 * Models one persisted line of a general-ledger journal: a foreign-currency debit or credit
 * against an account, with tax, withholding tax, bad-debt links, company details and AR/AP
 * knockoff data. Attribute-driven calculators derive the local, tax and net amounts, while
 * OnChanged cascades edits of the account, company name, tax code and amounts into dependent
 * fields. Four knockoff helpers snapshot the line in ReadKnockoffObjectValues and again in
 * OnSaved; OnSaving and the rule properties compare against those snapshots, so
 * ReadKnockoffObjectValues must run before the line is edited. SetServiceTaxData rebuilds this
 * line's SSTMatched rows from its AR matches, and OnDeleting removes those rows and other
 * dependent records before deletion.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Model;
using PelriNo.Common;
using PelriNo.Calculators;
using PelriNo.Calculators.DetailCalculators;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using PelriNo.Interfaces;
using PelriNo.BO.Others;
using PelriNo.GL.Helpers;
using PelriNo.BO.WTax;
using PelriNo.BO.GST;
using PelriNo.BO.AR;
using PelriNo.BO.AP;
using DevExpress.ExpressApp.ConditionalAppearance;
using PelriNo.ValidationRules;
using DevExpress.ExpressApp;
using PelriNo.BO.Maint;
using PelriNo.Attributes;
using DevExpress.Persistent.Validation.Confirmations;
using PelriNo.Helpers;
using PelriNo.BO.GL;
using Xpand.Persistent.Base.General;

namespace PelriNo.BO.GL
{
	/// <summary>
	/// The appearance rules disable every view item of the line when its journal is a bad-debt
	/// relief, bad-debt recovery, unpaid purchase or payment-for-unpaid-purchase journal, and
	/// disable only TaxCode when the account's special account code is AR or AP.
	/// </summary>
	[ValidationRules.RuleModifyAfterBankReconAttribute(), Persistent("JournalDetails"), ProcessCurrentObject(true)]
	[Appearance("IsSpecialJournal_DisabledAll_JournalDetail", AppearanceItemType.ViewItem, "Journal.IsBadDebtRelief Or Journal.IsBadDebtRecovery Or Journal.IsUnpaidPurchase Or Journal.IsPaymentForUnpaidPurchase",
TargetItems = "*", Enabled = false)]
	[Appearance("JournalDetail_DisableTaxCode_ARAP", AppearanceItemType.ViewItem, "GLAccount.SpecialAccount.SpecialAccountCode = 'AR' Or GLAccount.SpecialAccount.SpecialAccountCode = 'AP'",
		Enabled = false, TargetItems = "TaxCode")]

	public class JournalDetail : XPBaseObject, ITaxableAccountDetailItem, IPosition, IPayment, IKnockoffObject, IPayFor, IMasterDetailObject, IWTax, IReferenceComplex, IReferenceSimple, IGroupPosting, ITaxInclusive, IKnockoffObjectValidator, BO.GST.IIndiaGST, IGLPostingDescription,
		IGLPostingDetailDescription, IDeferredVAT, IServiceTaxJournalItem, IServiceTaxPaymentItem, IDetailProject, ISupportCountryTaxMY, ISupportCountryTax, ISupportBankReconGL, ISupportBankRecon, IDetailCostCentre

	{
		#region Variables
		/// <summary>
		/// Snapshot of the journal's description and project, assigned only in
		/// ReadKnockoffObjectValues; AllowModifyAfterKnockoff and ClearMatchedNeeded compare the
		/// current journal against them. OnSaved does not refresh them.
		/// </summary>
		private string _oldDescription;
		private Project _oldProject;
		/// <summary>
		/// Stored input/output flag, read by IsOutputTax only while TaxCode is null.
		/// </summary>
		private bool _IsOutputTax;
		private string _TaxClassValue;
		private string _TaxClassValueRef;
		private PelriNo.Common.TaxClass _TaxClass;
		/// <summary>
		/// Backing fields of the net amounts; the NetDebitForeign and NetCreditForeign properties
		/// map them to the NetDebit and NetCredit columns.
		/// </summary>
		private decimal _NetCreditLocal;
		private decimal _NetDebitLocal;
		private decimal _NetCredit;
		private decimal _NetDebit;

		#endregion

		#region PayForObjectValidationHelper

		/// <summary>
		/// Each helper keeps its own snapshot of this line, read in ReadKnockoffObjectValues and
		/// OnSaved, and decides whether the AR or AP matched data for its role must be cleared or
		/// counts as matched.
		/// </summary>
		private PayForObjectValidationHelper<ARMatchedData> _ARPayForValidator = new PayForObjectValidationHelper<ARMatchedData>();

		private PayForObjectValidationHelper<APMatchedData> _APPayForValidator = new PayForObjectValidationHelper<APMatchedData>();

		#endregion

		#region PaymentObjectValidationHelper

		private PaymentObjectValidationHelper<ARMatchedData> _ARPaymentValidator = new PaymentObjectValidationHelper<ARMatchedData>();

		private PaymentObjectValidationHelper<APMatchedData> _APPaymentValidator = new PaymentObjectValidationHelper<APMatchedData>();

		#endregion

		/// <summary>
		/// Account the line had before an account change, set by this class only in OnChanged and
		/// read by the bank reconciliation check; not persisted, so it starts as null on every
		/// load.
		/// </summary>
		[NonPersistent, Browsable(false)]
		public GLAccount DefaultGLAccount { get; set; } = null;

		/// <summary>
		/// Used by XPO both to create new lines and to load stored ones; only new lines get their
		/// Id in AfterConstruction.
		/// </summary>
		public JournalDetail(Session session) : base(session) { }

		/// <summary>
		/// Takes the snapshot that the knockoff checks compare against: each helper reads its
		/// original values from this line, and the journal's description and project are stored.
		/// Journal must already be set, since its members are read without a null check. Call it
		/// after loading and before any edit.
		/// </summary>
		public void ReadKnockoffObjectValues()
		{
			_ARPayForValidator.ReadOriginalValues(this);
			_ARPaymentValidator.ReadOriginalValues(this);
			_APPayForValidator.ReadOriginalValues(this);
			_APPaymentValidator.ReadOriginalValues(this);
			_oldDescription = Journal.Description;
			_oldProject = Journal.Project;
		}

		/// <summary>
		/// After a successful save the helpers re-read their originals, so the next edit is
		/// compared with what was just stored rather than the earlier state.
		/// </summary>
		protected override void OnSaved()
		{
			_ARPayForValidator.ReadOriginalValues(this);
			_ARPaymentValidator.ReadOriginalValues(this);
			_APPayForValidator.ReadOriginalValues(this);
			_APPaymentValidator.ReadOriginalValues(this);

			base.OnSaved();
		}

		/// <summary>
		/// Before the line is written, each helper clears its matched data only when it reports
		/// that the edit requires it; all four run in turn, then the typed company details are
		/// turned into a PaymentReceiptInfo link.
		/// </summary>
		protected override void OnSaving()
		{
			if (_ARPayForValidator.IsClearKnockoffNeeded(Session, this))
			{
				_ARPayForValidator.ClearKnockoff(Session, this);
			}
			if (_APPayForValidator.IsClearKnockoffNeeded(Session, this))
			{
				_APPayForValidator.ClearKnockoff(Session, this);
			}
			if (_ARPaymentValidator.IsClearKnockoffNeeded(Session, this))
			{
				_ARPaymentValidator.ClearKnockoff(Session, this);
			}
			if (_APPaymentValidator.IsClearKnockoffNeeded(Session, this))
			{
				_APPaymentValidator.ClearKnockoff(Session, this);
			}

			// A company name typed without a linked record gets one. The search looks only at
			// objects pending save in this session, so two lines naming the same company in one
			// save share a single new record instead of creating two; a stored record with that
			// name is linked by OnChanged when the name is set.
			if (PaymentReceiptInfo == null && !string.IsNullOrEmpty(CompanyName))
			{
				PaymentReceiptInfo pri = Session.GetObjectsToSave().OfType<PaymentReceiptInfo>().Where(o => o.Description == fCompanyName && !o.IsDeleted).FirstOrDefault();

				if (pri == null) pri = new PaymentReceiptInfo(Session);

				// Reused or new, the record takes this line's current name and both registration
				// numbers, so when lines disagree the last one saved wins.
				pri.Description = CompanyName;
				pri.RegistrationNo = RegistrationNo;
				pri.GSTRegNo = GSTRegNo;

				PaymentReceiptInfo = pri;
			}

			base.OnSaving();
		}

		/// <summary>
		/// Removes dependents in a fixed order before the base delete: SST matches pointing at this
		/// line, then all four knockoffs without the IsClearKnockoffNeeded test, then the GST
		/// transaction links, then bad-debt recovery past entries recovered by this line.
		/// </summary>
		protected override void OnDeleting()
		{
			//Start: Delete SST Matched Payments and Invoices
			var payment = Session.Query<SSTMatched>().Where(
			o => o.JournalDetail == this).ToList();

			Session.Delete(payment);
			//End: Delete SST Matched Payments and Invoices

			_ARPayForValidator.ClearKnockoff(Session, this);
			_ARPaymentValidator.ClearKnockoff(Session, this);
			_APPayForValidator.ClearKnockoff(Session, this);
			_APPaymentValidator.ClearKnockoff(Session, this);
			// The link collection is null for a line that was never saved, because its getter
			// builds it only for stored objects.
			Session.Delete(GSTJournalDetailGLTransactionLink);

			// Delete bad debt recovery past entries recovered by this detail
			var ssts = Session.Query<SSTBadDebtRecoverPastEntry>().Where(o => o.PaymentRecoverJournalDtl == this).ToList();
			Session.Delete(ssts);

			base.OnDeleting();
		}

		protected override void OnDeleted()
		{
			base.OnDeleted();
		}
		#region Properties

		/// <summary>
		/// Primary key, given a new Guid in AfterConstruction. The matched-data collections filter
		/// on it when first read, and it serves as the knockoff reference id.
		/// </summary>
		[Key(true), Browsable(false)]
		public Guid Id
		{
			get { return fId; }
			set { SetPropertyValue<Guid>("Id", ref fId, value); }
		}
		Guid fId;

		/// <summary>
		/// Parent journal, required on save; the local withholding amount, the interface amounts,
		/// the snapshot and the validation rules dereference it without a null check.
		/// </summary>
		[Association("JournalDetailsReferencesJournals", typeof(Journal)), Persistent("JournalId")]
		[RuleRequiredField(DefaultContexts.Save)]
		public Journal Journal
		{
			get { return fJournal; }
			set { SetPropertyValue<Journal>("Journal", ref fJournal, value); }
		}
		Journal fJournal;

		[VisibleInDetailView(false), VisibleInListView(false)]
		public int Pos
		{
			get { return fPos; }
			set { SetPropertyValue<int>("Pos", ref fPos, value); }
		}
		int fPos;

		/// <summary>
		/// The lookup offers active accounts that are not sub-accounts and either have no special
		/// account or one whose id is in the listed set. The account is required only when a net
		/// amount is positive, and ImmediatePostData makes the OnChanged cascade run as soon as an
		/// account is picked.
		/// </summary>
		[Persistent("GLAccountId"), XafDisplayName("Account"), ModelDefault("LookupProperty", "GLAccountCode"), ImmediatePostData]
		[DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 2, 3, 4, 5, 9, 11, 13, 14, 15))")]
		[ExcelTemplateMember, RuleRequiredField(DefaultContexts.Save, TargetCriteria = "NetDebitForeign >0 Or NetCreditForeign>0")]
		public GLAccount GLAccount
		{
			get { return fGLAccount; }
			set { SetPropertyValue<GLAccount>("GLAccount", ref fGLAccount, value); }
		}
		GLAccount fGLAccount;

		/// <summary>
		/// Both names return the account's description, or an empty string when no account is set.
		/// </summary>
		[NonPersistent, Browsable(false), ExcelAliasTemplateMember]
		public string GLAccountName => GLAccount == null ? string.Empty : GLAccount.Description;

		[
		NonPersistent,
		Appearance("ReadOnlyAccountName", FontColor = "Gray")
		]
		public string AccountName => GLAccount == null ? string.Empty : GLAccount.Description;

		[Size(250), ExcelTemplateMember]
		public string Description
		{
			get { return fDescription; }
			set { SetPropertyValue<string>("Description", ref fDescription, value); }
		}
		string fDescription;

		/// <summary>
		/// A project must be chosen once an account is set; when the journal has its own project
		/// the field is greyed out and disabled.
		/// </summary>
		[Persistent("ProjectId"), ExcelTemplateMember]
		[DataSourceCriteria("IsActive = True")]
		[RuleCompulsorySelectDetailProject(TargetCriteria = "Not IsNull(GLAccount)")]
		[Appearance("UseMasterProject", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterProject)")]
		public Project Project
		{
			get { return fProject; }
			set { SetPropertyValue<Project>("Project", ref fProject, value); }
		}
		Project fProject;

		[NonPersistent, Browsable(false)]
		public Project MasterProject => Journal == null ? null : Journal.Project;

		[Persistent("DepartmentId"), VisibleInListView(false), VisibleInDetailView(false), Browsable(false)]
		public Department Department
		{
			get { return fDepartment; }
			set { SetPropertyValue<Department>("Department", ref fDepartment, value); }
		}
		Department fDepartment;

		/// <summary>
		/// Greyed out and disabled when the journal has its own cost centre.
		/// </summary>
		[Persistent("CostCentreId"), ExcelTemplateMember]
		[DataSourceCriteria("IsActive = True")]
		[Appearance("UseMasterCostCentre", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterCostCentre)")]
		public CostCentre CostCentre
		{
			get { return fCostCentre; }
			set { SetPropertyValue<CostCentre>("CostCentre", ref fCostCentre, value); }
		}
		CostCentre fCostCentre;

		[NonPersistent, Browsable(false)]
		public CostCentre MasterCostCentre => Journal == null ? null : Journal.CostCentre;

		/// <summary>
		/// Also exposed as IReferenceComplex.Ref1 and IReferenceSimple.ReferenceNo; cleared when
		/// the account is cleared.
		/// </summary>
		[Size(50), ExcelTemplateMember]
		[DevExpress.Xpo.DisplayName("Reference/ Tax Inv #")]
		public string ReferenceNo
		{
			get { return fReferenceNo; }
			set { SetPropertyValue<string>("ReferenceNo", ref fReferenceNo, value); }
		}
		string fReferenceNo;

		/// <summary>
		/// Outside loading, a negative value is dropped without error and the debit stays as it
		/// was; a positive debit first zeroes the credit, so at most one side is non-zero. Example:
		/// credit 100, set debit 50, giving credit 0 and debit 50. Stored values are taken as they
		/// are while loading.
		/// </summary>
		[Persistent("Debit"), XafDisplayName("Debit")]
		[Appearance("DebitForeign", Enabled = false, Criteria = "IsNull(GLAccount)")]
		[ExcelTemplateMember]
		public decimal DebitForeign
		{
			get { return fDebitForeign; }
			set
			{
				if (!IsLoading)
				{
					if (value < 0) return;
					if (value > 0 && CreditForeign != 0) CreditForeign = 0;
				}
				SetPropertyValue<decimal>("DebitForeign", ref fDebitForeign, value);
			}
		}
		decimal fDebitForeign;

		/// <summary>
		/// Mirror of DebitForeign: negatives are ignored outside loading and a positive credit
		/// zeroes the debit. Zeroing calls the other setter with 0, which changes nothing further,
		/// so the two setters do not loop.
		/// </summary>
		[Persistent("Credit"), XafDisplayName("Credit")]
		[Appearance("CreditForeign", Enabled = false, Criteria = "IsNull(GLAccount)")]
		[ExcelTemplateMember]
		public decimal CreditForeign
		{
			get { return fCreditForeign; }
			set
			{
				if (!IsLoading)
				{
					if (value < 0) return;
					if (value > 0 && DebitForeign != 0) DebitForeign = 0;
				}
				SetPropertyValue<decimal>("CreditForeign", ref fCreditForeign, value);
			}
		}
		decimal fCreditForeign;

		/// <summary>
		/// Derived by its calculator from the expression; for example a debit of 100 at a journal
		/// rate of 4.2 gives 420.
		/// </summary>
		[VisibleInListView(false)]
		[CalculatedValue(typeof(JournalDetailLocalAmountCalculator), "DebitForeign * Journal.CurrencyRate")]
		public decimal DebitLocal
		{
			get { return fDebitLocal; }
			set { SetPropertyValue<decimal>("DebitLocal", ref fDebitLocal, value); }
		}
		decimal fDebitLocal;

		[VisibleInListView(false)]
		[CalculatedValue(typeof(JournalDetailLocalAmountCalculator), "CreditForeign * Journal.CurrencyRate")]
		public decimal CreditLocal
		{
			get { return fCreditLocal; }
			set { SetPropertyValue<decimal>("CreditLocal", ref fCreditLocal, value); }
		}
		decimal fCreditLocal;

		[Size(SizeAttribute.Unlimited), VisibleInListView(false)]
		public string Note
		{
			get { return fNote; }
			set { SetPropertyValue<string>("Note", ref fNote, value); }
		}
		string fNote;

		[Size(20)]
		[VisibleInListView(false), VisibleInDetailView(false)]
		public string ItemTypeCode
		{
			get { return fItemTypeCode; }
			set { SetPropertyValue<string>("ItemTypeCode", ref fItemTypeCode, value); }
		}
		string fItemTypeCode;

		/// <summary>
		/// Non-persistent: the getter returns the tax code's own flag when a code is set, so after
		/// a reload the value comes from TaxCode. Outside saving and loading the setter clears
		/// TaxCode, because the TaxCode list is filtered on this flag; clearing it also resets
		/// TaxRate to 0 through OnChanged.
		/// </summary>
		[NonPersistent, ImmediatePostData, XafDisplayName("Input/Output Tax"), SysaVelMultipleModuleMember(ModuleValue.GST_BO,ModuleValue2.Main | ModuleValue2.GST),
		CaptionsForBoolValues("Output Tax", "Input Tax")]
		public bool IsOutputTax
		{
			get
			{
				if(TaxCode != null) return TaxCode.IsOutputTax;

				return _IsOutputTax;
			}
			set
			{
				if (!IsSaving && !IsLoading)
				{
					TaxCode = null;
				}
				SetPropertyValue(nameof(IsOutputTax), ref _IsOutputTax, value);
			}
		}

		/// <summary>
		/// The lookup lists active codes whose output flag equals IsOutputTax; disabled while no
		/// account is set. A change updates TaxRate in OnChanged.
		/// </summary>
		[Persistent("TaxCodeId"), XafDisplayName("Tax Code"), ImmediatePostData, SysaVelMultipleModuleMember(ModuleValue.GST_BO,ModuleValue2.Main | ModuleValue2.GST),ExcelTemplateMember ]
		[DataSourceCriteria("IsActive = True And IsOutputTax = '@This.IsOutputTax'")]
		[Appearance("TaxCode", Enabled = false, Criteria = "IsNull(GLAccount)")]
		public TaxCodes TaxCode
		{
			get { return _TaxCode; }
			set { SetPropertyValue(nameof(TaxCode), ref _TaxCode, value); }
		}
		TaxCodes _TaxCode;

		/// <summary>
		/// Copied from the account whenever the account changes and cleared when the account is
		/// cleared.
		/// </summary>
		[Persistent("TariffCodeId"), ExcelTemplateMember]
		[Sys.Attributes.Country("MY"), SysaVelMultipleModuleMember(ModuleValue.GST_BO,ModuleValue2.Main | ModuleValue2.GST), ImmediatePostData]
		[Appearance("TariffCode", Enabled = false, Criteria = "IsNull(GLAccount)")]
		public TariffCodes TariffCode
		{
			get { return _TariffCode; }
			set { SetPropertyValue(nameof(TariffCode), ref _TariffCode, value); }
		}
		TariffCodes _TariffCode;

		[VisibleInListView(false), SysaVelMultipleModuleMember(ModuleValue.GST_BO,ModuleValue2.Main | ModuleValue2.GST)]
		public PelriNo.Common.TaxClass TaxClass
		{
			get { return _TaxClass; }
			set { SetPropertyValue("TaxClass", ref _TaxClass, value); }
		}

		[VisibleInListView(false), SysaVelMultipleModuleMember(ModuleValue.GST_BO,ModuleValue2.Main | ModuleValue2.GST)]
		public string TaxClassValue
		{
			get { return _TaxClassValue; }
			set { SetPropertyValue("TaxClassValue", ref _TaxClassValue, value); }
		}

		[VisibleInListView(false), SysaVelMultipleModuleMember(ModuleValue.GST_BO,ModuleValue2.Main | ModuleValue2.GST)]
		public string TaxClassValueRef
		{
			get { return _TaxClassValueRef; }
			set { SetPropertyValue("TaxClassValueRef", ref _TaxClassValueRef, value); }
		}

		/// <summary>
		/// Disabled in every view by an appearance rule with no criteria, so only code sets it.
		/// When true, debit and credit already contain the tax, which changes the net and
		/// withholding tax formulas.
		/// </summary>
		[VisibleInListView(false), XafDisplayName("Tax Inclusive"), SysaVelMultipleModuleMember(ModuleValue.GST_BO,ModuleValue2.Main | ModuleValue2.GST),ExcelTemplateMember,ImmediatePostData]
		[Appearance("IsTaxInclusive_Disabled", Enabled = false)]
		public bool IsTaxInclusive
		{
			get { return _IsTaxInclusive; }
			set { SetPropertyValue(nameof(IsTaxInclusive), ref _IsTaxInclusive, value); }
		}
		bool _IsTaxInclusive;

		/// <summary>
		/// Shown as a percentage and not editable in the view.
		/// </summary>
		[ModelDefault("AllowEdit", "false"), ModelDefault("DisplayFormat", "P"), ModelDefault("EditMask", "p"), SysaVelMultipleModuleMember(ModuleValue.GST_BO,ModuleValue2.Main | ModuleValue2.GST)]
		[ExcelTemplateMember(NumberFormat = "0.00%"), EditorAlias(EditorAliases.PercentagePropertyEditor)]
		public decimal TaxRate
		{
			get { return _TaxRate; }
			set { SetPropertyValue(nameof(TaxRate), ref _TaxRate, value); }
		}
		decimal _TaxRate;

		/// <summary>
		/// Worked out by its calculator and disabled while there is no tax code.
		/// </summary>
		[SysaVelMultipleModuleMember(ModuleValue.GST_BO,ModuleValue2.Main | ModuleValue2.GST), Appearance("TaxDebit", Enabled = false, Criteria = "IsNull(TaxCode)")]
		[CalculatedValue(typeof(TaxDebitCalculator))]
		public decimal TaxDebit
		{
			get { return _TaxDebit; }
			set { SetPropertyValue(nameof(TaxDebit), ref _TaxDebit, value); }
		}
		decimal _TaxDebit;

		[SysaVelMultipleModuleMember(ModuleValue.GST_BO,ModuleValue2.Main | ModuleValue2.GST), Appearance("TaxCredit", Enabled = false, Criteria = "IsNull(TaxCode)")]
		[CalculatedValue(typeof(TaxCreditCalculator))]
		public decimal TaxCredit
		{
			get { return _TaxCredit; }
			set { SetPropertyValue(nameof(TaxCredit), ref _TaxCredit, value); }
		}
		decimal _TaxCredit;

		[ModelDefault("AllowEdit", "false"), VisibleInListView(false), SysaVelMultipleModuleMember(ModuleValue.GST_BO,ModuleValue2.Main | ModuleValue2.GST)]
		[CalculatedValue(typeof(JournalDetailLocalAmountCalculator), "TaxDebit * Journal.CurrencyRate")]
		public decimal TaxDebitLocal
		{
			get { return _TaxDebitLocal; }
			set { SetPropertyValue(nameof(TaxDebitLocal), ref _TaxDebitLocal, value); }
		}
		decimal _TaxDebitLocal;

		[ModelDefault("AllowEdit", "false"), VisibleInListView(false), SysaVelMultipleModuleMember(ModuleValue.GST_BO,ModuleValue2.Main | ModuleValue2.GST)]
		[CalculatedValue(typeof(JournalDetailLocalAmountCalculator), "TaxCredit * Journal.CurrencyRate")]
		public decimal TaxCreditLocal
		{
			get { return _TaxCreditLocal; }
			set { SetPropertyValue(nameof(TaxCreditLocal), ref _TaxCreditLocal, value); }
		}
		decimal _TaxCreditLocal;

		/// <summary>
		/// Worked out by their calculators; ITaxableAccountDetailItem.TaxExclusiveAmount reads them
		/// as debit minus credit.
		/// </summary>
		[ModelDefault("AllowEdit", "false"), VisibleInListView(false), SysaVelMultipleModuleMember(ModuleValue.GST_BO,ModuleValue2.Main | ModuleValue2.GST)]
		[CalculatedValue(typeof(TaxExclusiveDebitCalculator))]
		public decimal TaxExclusiveDebit
		{
			get { return _TaxExclusiveDebit; }
			set { SetPropertyValue(nameof(TaxExclusiveDebit), ref _TaxExclusiveDebit, value); }
		}
		decimal _TaxExclusiveDebit;

		[ModelDefault("AllowEdit", "false"), VisibleInListView(false), SysaVelMultipleModuleMember(ModuleValue.GST_BO,ModuleValue2.Main | ModuleValue2.GST)]
		[CalculatedValue(typeof(TaxExclusiveCreditCalculator))]
		public decimal TaxExclusiveCredit
		{
			get { return _TaxExclusiveCredit; }
			set { SetPropertyValue(nameof(TaxExclusiveCredit), ref _TaxExclusiveCredit, value); }
		}
		decimal _TaxExclusiveCredit;

		[ModelDefault("AllowEdit", "false"), VisibleInListView(false), SysaVelMultipleModuleMember(ModuleValue.GST_BO,ModuleValue2.Main | ModuleValue2.GST)]
		[CalculatedValue(typeof(JournalDetailLocalAmountCalculator), "TaxExclusiveDebit * Journal.CurrencyRate")]
		public decimal TaxExclusiveDebitLocal
		{
			get { return _TaxExclusiveDebitLocal; }
			set { SetPropertyValue(nameof(TaxExclusiveDebitLocal), ref _TaxExclusiveDebitLocal, value); }
		}
		decimal _TaxExclusiveDebitLocal;

		[ModelDefault("AllowEdit", "false"), VisibleInListView(false), SysaVelMultipleModuleMember(ModuleValue.GST_BO,ModuleValue2.Main | ModuleValue2.GST)]
		[CalculatedValue(typeof(JournalDetailLocalAmountCalculator), "TaxExclusiveCredit * Journal.CurrencyRate")]
		public decimal TaxExclusiveCreditLocal
		{
			get { return _TaxExclusiveCreditLocal; }
			set { SetPropertyValue(nameof(TaxExclusiveCreditLocal), ref _TaxExclusiveCreditLocal, value); }
		}
		decimal _TaxExclusiveCreditLocal;

		/// <summary>
		/// When tax-inclusive the debit already holds the tax, otherwise the tax is added;
		/// withholding tax is subtracted in both cases. Example: debit 100, tax 6, withholding 2
		/// gives 104 exclusive or 98 inclusive. The dependency makes it recalculate when WTaxDebit
		/// changes.
		/// </summary>
		[VisibleInListView(false), XafDisplayName("Net Debit"), Persistent("NetDebit")]
		[ModelDefault("AllowEdit", "false")]
		[CalculatedValue(typeof(CurrencyCalculator), "IIf(IsTaxInclusive, DebitForeign, DebitForeign + TaxDebit) - WTaxDebit", Dependencies = nameof(WTaxDebit))]
		public decimal NetDebitForeign
		{
			get { return _NetDebit; }
			set { SetPropertyValue(nameof(NetDebitForeign), ref _NetDebit, value); }
		}

		/// <summary>
		/// Same rule on the credit side. SetServiceTaxData uses it for this line's open tax and
		/// payment cap, and a positive value makes GLAccount required.
		/// </summary>
		[VisibleInListView(false), XafDisplayName("Net Credit"), Persistent("NetCredit")]
		[ModelDefault("AllowEdit", "false")]
		[CalculatedValue(typeof(CurrencyCalculator), "IIf(IsTaxInclusive, CreditForeign, CreditForeign + TaxCredit) - WTaxCredit", Dependencies = nameof(WTaxCredit))]
		public decimal NetCreditForeign
		{
			get { return _NetCredit; }
			set { SetPropertyValue(nameof(NetCreditForeign), ref _NetCredit, value); }
		}

		/// <summary>
		/// Converted at the journal rate by its own calculator type, not the one used for the other
		/// local amounts.
		/// </summary>
		[VisibleInListView(false), ModelDefault("AllowEdit", "false")]
		[CalculatedValue(typeof(NetDebitLocalAmountCalculator), "NetDebitForeign * Journal.CurrencyRate")]
		public decimal NetDebitLocal
		{
			get { return _NetDebitLocal; }
			set { SetPropertyValue(nameof(NetDebitLocal), ref _NetDebitLocal, value); }
		}

		[VisibleInListView(false), ModelDefault("AllowEdit", "false")]
		[CalculatedValue(typeof(NetCreditLocalAmountCalculator), "NetCreditForeign * Journal.CurrencyRate")]
		public decimal NetCreditLocal
		{
			get { return _NetCreditLocal; }
			set { SetPropertyValue(nameof(NetCreditLocal), ref _NetCreditLocal, value); }
		}

		/// <summary>
		/// Stored with two decimals; this class only holds the value and never computes it.
		/// </summary>
		[ModelDefault("AllowEdit", "false"), DbType("decimal(28,2)"), VisibleInDetailView(false), VisibleInListView(false), ExcelTemplateMember]
		public decimal LocalOneCentsDiff
		{
			get { return fLocalOneCentsDiff; }
			set { SetPropertyValue<decimal>("LocalOneCentsDiff", ref fLocalOneCentsDiff, value); }
		}
		decimal fLocalOneCentsDiff;

		/// <summary>
		/// Bad-debt link to a journal line. This and the other BD and Recovered links are
		/// NonCloneable, so a cloned line starts without them.
		/// </summary>
		[Persistent("BDJournalDetailId"), VisibleInDetailView(false), VisibleInListView(false)]
		[NonCloneable]
		public JournalDetail BDJournalDetail
		{
			get { return _BDJournalDetail; }
			set { SetPropertyValue<JournalDetail>("BDJournalDetail", ref _BDJournalDetail, value); }
		}
		JournalDetail _BDJournalDetail;

		[Persistent("BDInvoiceDetailId"), VisibleInDetailView(false), VisibleInListView(false)]
		[NonCloneable]
		public InvoiceDetails BDInvoiceDetail
		{
			get { return _BDInvoiceDetail; }
			set { SetPropertyValue<InvoiceDetails>("BDInvoiceDetail", ref _BDInvoiceDetail, value); }
		}
		InvoiceDetails _BDInvoiceDetail;

		[Persistent("BDARDNDetailId"), VisibleInDetailView(false), VisibleInListView(false)]
		[NonCloneable]
		public ARDNDetails BDARDNDetail
		{
			get { return _BDARDNDetail; }
			set { SetPropertyValue<ARDNDetails>("BDARDNDetail", ref _BDARDNDetail, value); }
		}
		ARDNDetails _BDARDNDetail;

		[Persistent("BDBillDetailId"), VisibleInDetailView(false), VisibleInListView(false)]
		[NonCloneable]
		public BillDetails BDBillDetail
		{
			get { return _BDBillDetail; }
			set { SetPropertyValue<BillDetails>("BDBillDetail", ref _BDBillDetail, value); }
		}
		BillDetails _BDBillDetail;

		[Persistent("BDAPDNDetailId"), VisibleInDetailView(false), VisibleInListView(false)]
		[NonCloneable]
		public APDNDetails BDAPDNDetail
		{
			get { return _BDAPDNDetail; }
			set { SetPropertyValue<APDNDetails>("BDAPDNDetail", ref _BDAPDNDetail, value); }
		}
		APDNDetails _BDAPDNDetail;

		/// <summary>
		/// Links from a recovery line to the journal line or past invoice it recovers.
		/// </summary>
		[Persistent("RecoveredJournalDetailId"), VisibleInDetailView(false), VisibleInListView(false)]
		[NonCloneable]
		public JournalDetail RecoveredJournalDetail
		{
			get { return _RecoveredJournalDetail; }
			set { SetPropertyValue<JournalDetail>("RecoveredJournalDetail", ref _RecoveredJournalDetail, value); }
		}
		JournalDetail _RecoveredJournalDetail;

		[Persistent("RecoveredPastInvoiceId"), VisibleInDetailView(false), VisibleInListView(false)]
		[NonCloneable]
		public PastInvoices RecoveredPastInvoice
		{
			get { return _RecoveredPastInvoice; }
			set { SetPropertyValue<PastInvoices>("RecoveredPastInvoice", ref _RecoveredPastInvoice, value); }
		}
		PastInvoices _RecoveredPastInvoice;

		/// <summary>
		/// Detail-style bad-debt links to past documents, one property per document type.
		/// </summary>
		[Persistent("BDPastInvoiceId"), VisibleInDetailView(false), VisibleInListView(false)]
		[NonCloneable]
		public PastInvoices BDPastInvoice
		{
			get { return _BDPastInvoice; }
			set { SetPropertyValue<PastInvoices>("BDPastInvoice", ref _BDPastInvoice, value); }
		}
		PastInvoices _BDPastInvoice;

		[Persistent("BDPastARDNId"), VisibleInDetailView(false), VisibleInListView(false)]
		[NonCloneable]
		public PastARDN BDPastARDN
		{
			get { return _BDPastARDN; }
			set { SetPropertyValue<PastARDN>("BDPastARDN", ref _BDPastARDN, value); }
		}
		PastARDN _BDPastARDN;

		[Persistent("BDPastBillId"), VisibleInDetailView(false), VisibleInListView(false)]
		[NonCloneable]
		public PastBills BDPastBill
		{
			get { return _BDPastBill; }
			set { SetPropertyValue<PastBills>("BDPastBill", ref _BDPastBill, value); }
		}
		PastBills _BDPastBill;

		[Persistent("BDPastAPDNId"), VisibleInDetailView(false), VisibleInListView(false)]
		[NonCloneable]
		public PastAPDN BDPastAPDN
		{
			get { return _BDPastAPDN; }
			set { SetPropertyValue<PastAPDN>("BDPastAPDN", ref _BDPastAPDN, value); }
		}
		PastAPDN _BDPastAPDN;

		/// <summary>
		/// Document-level bad-debt links, one per document type, kept beside the detail-level links
		/// above.
		/// </summary>
		[Persistent("BDBillId"), VisibleInDetailView(false), VisibleInListView(false)]
		[NonCloneable]
		public Bills BDBill
		{
			get { return _BDBill; }
			set { SetPropertyValue<Bills>("BDBill", ref _BDBill, value); }
		}
		Bills _BDBill;

		[Persistent("BDJournalId"), VisibleInDetailView(false), VisibleInListView(false)]
		[NonCloneable]
		public Journal BDJournal
		{
			get { return _BDJournal; }
			set { SetPropertyValue<Journal>("BDJournal", ref _BDJournal, value); }
		}
		Journal _BDJournal;

		[Persistent("BDInvoiceId"), VisibleInDetailView(false), VisibleInListView(false)]
		[NonCloneable]
		public Invoices BDInvoice
		{
			get { return _BDInvoice; }
			set { SetPropertyValue<Invoices>("BDInvoice", ref _BDInvoice, value); }
		}
		Invoices _BDInvoice;

		[Persistent("BDARDNId"), VisibleInDetailView(false), VisibleInListView(false)]
		[NonCloneable]
		public ARDN BDARDN
		{
			get { return _BDARDN; }
			set { SetPropertyValue<ARDN>("BDARDN", ref _BDARDN, value); }
		}
		ARDN _BDARDN;

		[Persistent("BDAPDNId"), VisibleInDetailView(false), VisibleInListView(false)]
		[NonCloneable]
		public APDN BDAPDN
		{
			get { return _BDAPDN; }
			set { SetPropertyValue<APDN>("BDAPDN", ref _BDAPDN, value); }
		}
		APDN _BDAPDN;

		/// <summary>
		/// Non-persistent value filled from outside; the setter raises the change event even when
		/// the value is unchanged.
		/// </summary>
		[XafDisplayName("Unmatched Amount")]
		[NonPersistent, ModelDefault("AllowEdit", "false"), VisibleInListView(false), Browsable(false)]
		public decimal UnmatchAmount
		{
			get { return _UnmatchAmount; }
			set
			{
				_UnmatchAmount = value;
				RaisePropertyChangedEvent("UnmatchAmount");
			}
		}
		decimal _UnmatchAmount;

		/// <summary>
		/// Not edited directly: OnChanged sets it to true when credit exceeds debit. It chooses the
		/// withholding tax code list in JournalWTaxCodeCriteria.
		/// </summary>
		[ModelDefault("AllowEdit", "false"), ImmediatePostData]
		[XafDisplayName("Creditable/Payable")]
		[CaptionsForBoolValues("Creditable", "Payable")]
		[ExcelTemplateMember]
		public bool IsCreditable
		{
			get { return _IsCreditable; }
			set { SetPropertyValue(nameof(IsCreditable), ref _IsCreditable, value); }
		}
		bool _IsCreditable;


		/// <summary>
		/// Creditable lines list active codes with a creditable account, other lines active codes
		/// with a payable account; withholding VAT codes are left out in both cases.
		/// </summary>
		[Browsable(false), Sys.Attributes.Country("PH")]
		[NonPersistent]
		public CriteriaOperator JournalWTaxCodeCriteria
		{
			get
			{
				if (IsCreditable)
				return CriteriaOperator.Parse("IsActive = True And Not IsNull(CreditableAccount) And IsWVat = False");
				else
					
				return CriteriaOperator.Parse("IsActive = True And Not IsNull(PayableAccount) And IsWVat = False");
			}
		}

		[ExcelTemplateMember,Sys.Attributes.Country("PH")]
		[Appearance("WTaxCode", Enabled = false, Criteria = "IsNull(GLAccount)")]
		[DataSourceCriteriaProperty("JournalWTaxCodeCriteria")]
		[VisibleInDetailView(false)]
		public WTaxCodes WTaxCode
		{
			get { return _WTaxCode; }
			set { SetPropertyValue(nameof(WTaxCode), ref _WTaxCode, value); }
		}
		WTaxCodes _WTaxCode;

		/// <summary>
		/// Rate of the selected code, or 0 without one, which makes both withholding amounts 0.
		/// </summary>
		[ExcelTemplateMember(NumberFormat = "0.00%"),Sys.Attributes.Country("PH"), NonPersistent]
		[ModelDefault("AllowEdit", "false"), ModelDefault("DisplayFormat", "P"), ModelDefault("EditMask", "p"), VisibleInDetailView(false), EditorAlias(EditorAliases.PercentagePropertyEditor)]
		public decimal WTaxRate
		{
			get
			{
				if (WTaxCode != null) return WTaxCode.Rate;
				return 0;
			}
		}

		/// <summary>
		/// Debit side when positive, otherwise credit side when positive, otherwise 0.
		/// </summary>
		[VisibleInDetailView(false), VisibleInListView(false), NonPersistent,Sys.Attributes.Country("PH")]
		public decimal WTaxAmount
		{
			get
			{
				if (WTaxDebit > 0)
				{
					return WTaxDebit;
				}
				else if (WTaxCredit > 0)
				{
					return WTaxCredit;
				}
				return 0;
			}
		}

		/// <summary>
		/// Multiplies by the journal rate directly, so Journal must be set.
		/// </summary>
		[VisibleInDetailView(false), VisibleInListView(false), NonPersistent,Sys.Attributes.Country("PH")]
		public decimal WTaxAmountLocal
		{
			get { return WTaxAmount * Journal.CurrencyRate; }
		}

		/// <summary>
		/// With no code the amount is 0. When tax-inclusive the debit is first divided by one plus
		/// the tax rate to take the tax out. Example: debit 112, withholding rate 0.02, tax rate
		/// 0.12 gives 2 inclusive and 2.24 exclusive.
		/// </summary>
		[VisibleInDetailView(false), ModelDefault("AllowEdit", "false"),Sys.Attributes.Country("PH")]
		[CalculatedValue(typeof(WTaxAmountCalculator), "IIf(IsNull(WTaxCode), 0, IIf(IsTaxInclusive, (DebitForeign * WTaxRate) / (1 + TaxRate), DebitForeign * WTaxRate))")]
		public decimal WTaxDebit
		{
			get { return _WTaxDebit; }
			set { SetPropertyValue(nameof(WTaxDebit), ref _WTaxDebit, value); }
		}
		decimal _WTaxDebit;

		/// <summary>
		/// Same formula on the credit side.
		/// </summary>
		[VisibleInDetailView(false), ModelDefault("AllowEdit", "false"), Sys.Attributes.Country("PH")]
		[CalculatedValue(typeof(WTaxAmountCalculator), "IIf(IsNull(WTaxCode), 0, IIf(IsTaxInclusive, (CreditForeign * WTaxRate) / (1 + TaxRate), CreditForeign * WTaxRate))")]
		public decimal WTaxCredit
		{
			get { return _WTaxCredit; }
			set { SetPropertyValue(nameof(WTaxCredit), ref _WTaxCredit, value); }
		}
		decimal _WTaxCredit;

		#region Matched Data

		/// <summary>
		/// Matches whose PaymentId is this line's Id, built on first read and cached afterwards;
		/// SetServiceTaxData walks this collection.
		/// </summary>
		[SerializationStrategy(SerializeStrategy.Ref), VisibleInDetailView(false)]
		public XPCollection<ARMatchedData> ARMatchedData
		{
			get
			{
				if (_ARMatchedData == null)
					_ARMatchedData = new XPCollection<ARMatchedData>(Session, new BinaryOperator("PaymentId", this.Id));

				return _ARMatchedData;
			}
		}
		XPCollection<ARMatchedData> _ARMatchedData;

		/// <summary>
		/// AP counterpart, filtered and cached the same way.
		/// </summary>
		[VisibleInDetailView(false)]
		public XPCollection<APMatchedData> APMatchedData
		{
			get
			{
				if (_APMatchedData == null)
					_APMatchedData = new XPCollection<APMatchedData>(Session, new BinaryOperator("PaymentId", this.Id));

				return _APMatchedData;
			}
		}
		XPCollection<APMatchedData> _APMatchedData;
		#endregion
		#endregion

		#region Event
		/// <summary>
		/// Runs only for new objects, so each new line gets a fresh key before the base logic;
		/// loaded lines keep their stored Id.
		/// </summary>
		public override void AfterConstruction()
		{
			this.Id = Guid.NewGuid();
			base.AfterConstruction();
		}

		/// <summary>
		/// Dispatches by property name; the branches exclude each other, and the block for new
		/// objects at the end runs after whichever branch applied.
		/// </summary>
		protected override void OnChanged(string propertyName, object oldValue, object newValue)
		{
			base.OnChanged(propertyName, oldValue, newValue);

			if (propertyName == nameof(GLAccount))
			{
				// Reset on every account change, so the BIR lookup below runs for each new
				// account.
				_GLBIRClsInfo = null;

				// Clearing the account wipes reference, description, amounts and tariff code. The
				// amount setters raise their own changes, which re-enter OnChanged and recompute
				// IsCreditable.
				if (fGLAccount == null)
				{
					this.ReferenceNo = string.Empty;
					this.Description = string.Empty;
					this.DebitForeign = 0;
					this.CreditForeign = 0;

					TariffCode = null;
				}
				else
				{
					// The account's currency is read without a null check, so every account set
					// here needs a currency. A blank description takes the journal's, and an
					// account in a foreign currency switches the journal to that currency.
					this.TariffCode = GLAccount.TariffCode;
					if (Journal != null)
					{
						if (string.IsNullOrWhiteSpace(this.Description))
							this.Description = this.Journal.Description;

						if ((GLAccount.Currency.IsForeign))
						{
							Journal.Currency = GLAccount.Currency;
						}
					}

					// Keeps the first non-null previous account: when a new line's first account
					// follows null the value stays null and is filled on the next change.
					if (DefaultGLAccount == null)
						DefaultGLAccount = (GLAccount)oldValue;

					if (_GLBIRClsInfo == null)
					{
						// GLBIRInfoHelper.SetCurrentBirCompany picks the BIR classification for
						// the new account.
						_GLBIRClsInfo = GLBIRInfoHelper.SetCurrentBirCompany(Session, fGLAccount);
					}
				}
			}
			else if (propertyName == nameof(CompanyName))
			{

				if (!string.IsNullOrEmpty(fCompanyName))
				{
					PaymentReceiptInfo pri = Session.Query<PaymentReceiptInfo>().Where(o => o.Description == fCompanyName).FirstOrDefault();
					if (pri != null)
					{
						PaymentReceiptInfo = pri;
						GSTRegNo = pri.GSTRegNo;
						RegistrationNo = pri.RegistrationNo;
					}
					else
					{
						PaymentReceiptInfo = null;
						// Setting the numbers re-enters OnChanged through the branch below.
						GSTRegNo = RegistrationNo = string.Empty;
					}
				}
				else
				{
					PaymentReceiptInfo = null;
					GSTRegNo = RegistrationNo = string.Empty;
				}
			}
			else if (propertyName == nameof(RegistrationNo) || propertyName == nameof(GSTRegNo))
			{
				if (!string.IsNullOrEmpty(fCompanyName))
				{
					PaymentReceiptInfo pri = Session.Query<PaymentReceiptInfo>().Where(o => o.Description == fCompanyName).FirstOrDefault();
					if (pri != null)
					{
						if (propertyName == nameof(RegistrationNo)) pri.RegistrationNo = RegistrationNo;
						if (propertyName == nameof(GSTRegNo)) pri.GSTRegNo = GSTRegNo;
					}
				}
			}
			else if (propertyName == nameof(TaxCode))
			{
				// TaxRate cannot be edited and follows TaxCode; no code gives a rate of zero.
				TaxRate = TaxCode != null ? TaxCode.TaxRate : 0;
			}
			else if (propertyName == nameof(DebitForeign) || propertyName == nameof(CreditForeign))
			{
				IsCreditable = CreditForeign - DebitForeign > 0;

			}

			// For new lines only, a pure debit switches the line to input tax and a pure credit to
			// output tax. The flag is assigned only when it differs, and since the setter clears
			// TaxCode, a code picked before the amount is dropped. Example: output tax set, debit
			// 100, credit 0 gives input tax with no code.
			if (Session.IsNewObject(this))
			{
				if (propertyName == nameof(DebitForeign) ||
					propertyName == nameof(CreditForeign))
				{
					if (DebitForeign > 0 && CreditForeign == 0 && IsOutputTax)
						IsOutputTax = false;
					else if (DebitForeign == 0 && CreditForeign > 0 && !IsOutputTax)
						IsOutputTax = true;
				}
			}
        }

		#endregion

		#region  Interface Implementation
		/// <summary>
		/// The journal serves as the document for the account, knockoff, master-detail, project and
		/// cost-centre interfaces.
		/// </summary>
		IDocBase IAccountDetailItem.Doc => Journal;

		GLAccount IKnockoffObject.KnockoffAccount => GLAccount;
		Guid IKnockoffObject.KnockoffRefId => Id;

		IAccountDoc IKnockoffObject.Doc => Journal;

		/// <summary>
		/// Knockoff amounts are absolute differences, so the side is lost: debit 0 and credit 30
		/// gives 30.
		/// </summary>
		decimal IKnockoffObject.Amount => Math.Abs(DebitForeign - CreditForeign);
		decimal IKnockoffObject.AmountLocal => Math.Abs(DebitLocal - CreditLocal);

		IMasterObject IMasterDetailObject.MasterObject
		{
			get { return this.Journal; }
			set { this.Journal = value as Journal; }
		}
		/// <summary>
		/// For the three ACR entry types the foreign amount is 0; for every other type it is debit
		/// minus credit. The local amount below has no such case.
		/// </summary>
		decimal IAccountDetailItem.Amount => this.Journal.JournalEntryType switch
		{
			JournalEntryType.ACR_GL => 0,
			JournalEntryType.ACR_AR => 0,
			JournalEntryType.ACR_AP => 0,
			_ => DebitForeign - CreditForeign 

	};

		decimal IAccountDetailItem.AmountLocal => DebitLocal - CreditLocal;

		/// <summary>
		/// Positive for a debit line and negative for a credit line.
		/// </summary>
		decimal ITaxableAccountDetailItem.SubAmount => DebitForeign - CreditForeign;

		decimal ITaxableAccountDetailItem.SubAmountLocal => DebitLocal - CreditLocal;

		/// <summary>
		/// Zero for the three ACR entry types, as with Amount; the local net amount has no such
		/// case.
		/// </summary>
		decimal ITaxableAccountDetailItem.NetAmount => this.Journal.JournalEntryType switch
		{
			JournalEntryType.ACR_GL => 0,
			JournalEntryType.ACR_AR => 0,
			JournalEntryType.ACR_AP => 0,
			_ => NetDebitForeign - NetCreditForeign 
	};

		decimal ITaxableAccountDetailItem.NetAmountLocal => NetDebitLocal - NetCreditLocal;

		decimal ITaxableAccountDetailItem.TaxAmount => TaxDebit - TaxCredit;

		decimal ITaxableAccountDetailItem.TaxAmountLocal => TaxDebitLocal - TaxCreditLocal;

		decimal ITaxableAccountDetailItem.TaxExclusiveAmount => TaxExclusiveDebit - TaxExclusiveCredit;

		decimal ITaxableAccountDetailItem.TaxExclusiveAmountLocal => TaxExclusiveDebitLocal - TaxExclusiveCreditLocal;

		/// <summary>
		/// A service tax code set by SetServiceTaxData takes precedence over the line's own tax
		/// code.
		/// </summary>
		TaxCodes ITaxableAccountDetailItem.TaxCode => ServiceTaxCode != null ? ServiceTaxCode : TaxCode;

		[NonPersistent, Browsable(false)]
		public string GLAccountCurrency => (GLAccount != null && GLAccount.Currency != null) ? GLAccount.Currency.CurrencyCode : string.Empty;

		/// <summary>
		/// Lines on AR or AP accounts must be in the account's currency, so the save rule fails
		/// when the journal currency differs. Lines on other accounts always pass.
		/// </summary>
		[NonPersistent, Browsable(false), RuleFromBool(DefaultContexts.Save, CustomMessageTemplate = "A/C : {GLAccount} is required transaction done in currency {GLAccountCurrency}"), EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsGLAccountCurrencyValid
		{
			get
			{
				if (GLAccount != null && (GLAccount.SACode == SAType.AP || GLAccount.SACode == SAType.AR))
					return Journal.Currency == GLAccount.Currency;
				else
					return true;
			}
		}

		/// <summary>
		/// Error rule on save. When any matched data has this line as PayForId and the setting
		/// AllowModifyAfterKnockOff is off or missing, a journal description or project that
		/// differs from the snapshot fails. Then, if any helper needs to clear knockoffs, the
		/// setting decides. Without a snapshot the stored nulls differ from any set description or
		/// project.
		/// </summary>
		[NonPersistent, Browsable(false)]
		[RuleFromBool(DefaultContexts.Save, CustomMessageTemplate = "Journal Entry '{Journal}' is already knocked-off. Modification is not allowed.", ResultType = ValidationResultType.Error)]
		public bool AllowModifyAfterKnockoff
		{
			get
			{
				ARMatchedData amARData = Session.FindObject<ARMatchedData>(new BinaryOperator("PayForId", ((IKnockoffObject)this).KnockoffRefId));
				APMatchedData amAPData = Session.FindObject<APMatchedData>(new BinaryOperator("PayForId", ((IKnockoffObject)this).KnockoffRefId));

				//If Existing Journal and Aging Knockoff Exist then Prompt
				if (amARData != null || amAPData != null)
				{
					if (!SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false))
					{
						//GL Level - To Restrict Both Journal and Aging
						if (_oldDescription != Journal.Description) return false;

						if (_oldProject != Journal.Project) return false;
					}

				}

				if (
						_ARPayForValidator.IsClearKnockoffNeeded(Session, this) ||
						_APPayForValidator.IsClearKnockoffNeeded(Session, this) ||
						_ARPaymentValidator.IsClearKnockoffNeeded(Session, this) ||
						_APPaymentValidator.IsClearKnockoffNeeded(Session, this)
					)
				{

					return SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false);

				}

				return true;
			}
		}

		/// <summary>
		/// Deleting a matched line is allowed only when AllowModifyAfterKnockOff is on; unmatched
		/// lines always pass.
		/// </summary>
		[NonPersistent, Browsable(false)]
		[RuleFromBool(DefaultContexts.Delete, CustomMessageTemplate = "{Journal} is already knocked-off. Deletion is not allowed.", ResultType = ValidationResultType.Error)]
		public bool AllowDeleteAfterKnockoff
		{
			get
			{
				if (IsMatched)
				{
					return SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false);
				}
				return true;
			}
		}

		/// <summary>
		/// Warning counterpart of AllowModifyAfterKnockoff: it fires only when the setting is on
		/// and the save will clear matches, because the description or project changed under
		/// existing matches or a helper needs clearing. With the setting off it returns false and
		/// the error rule above handles the case.
		/// </summary>
		[NonPersistent, Browsable(false)]
		[RuleFromBool(DefaultContexts.Save, InvertResult = true, CustomMessageTemplate = "{Journal} is already knocked-off. Matched data will be cleared.", ResultType = ValidationResultType.Warning)]
		public bool ClearMatchedNeeded
		{
			get
			{
				ARMatchedData amARData = Session.FindObject<ARMatchedData>(new BinaryOperator("PayForId", ((IKnockoffObject)this).KnockoffRefId));
				APMatchedData amAPData = Session.FindObject<APMatchedData>(new BinaryOperator("PayForId", ((IKnockoffObject)this).KnockoffRefId));

				//If Existing Journal and Aging Knockoff Exist then Prompt
				if (amARData != null || amAPData != null)
				{
					if (SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false))
					{
						if (_oldDescription != Journal.Description)
							return true;

						if (_oldProject != Journal.Project)
							return true;
					}
				}

				if (SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false))
				{
					return
						 (
							_ARPayForValidator.IsClearKnockoffNeeded(Session, this) ||
							_APPayForValidator.IsClearKnockoffNeeded(Session, this) ||
							_ARPaymentValidator.IsClearKnockoffNeeded(Session, this) ||
							_APPaymentValidator.IsClearKnockoffNeeded(Session, this)
						 );
				}

				return false;
			}
		}

		[NonPersistent, Browsable(false)]
		[RuleFromBool(DefaultContexts.Delete, InvertResult = true, CustomMessageTemplate = "{Journal} is already knocked-off. Matched data will be cleared.", ResultType = ValidationResultType.Warning)]
		public bool IsMatched => _ARPayForValidator.IsMatched(Session, this) || _APPayForValidator.IsMatched(Session, this) || _ARPaymentValidator.IsMatched(Session, this) || _APPaymentValidator.IsMatched(Session, this);

		/// <summary>
		/// k1Payments is filled by the getter below and inserted into the rule's message, so it
		/// holds the documents found by the last check.
		/// </summary>
		private K1GoodsRemovedValidationHelper k1Helper = new K1GoodsRemovedValidationHelper();
		private string k1Payments;

		[NonPersistent, Browsable(false)]
		[RuleFromBool(TargetContextIDs = "Save;Delete", InvertResult = true, CustomMessageTemplate = "This journal has been declared in K1 Goods Removed{k1Payments}. Modification is not allowed.", ResultType = ValidationResultType.Error)]
		public bool IsK1GoodsRemovedDeclared
		{
			get
			{
				var result = false;

				// Any non-empty list of documents marks the line as declared and blocks both save
				// and delete.
				k1Payments = k1Helper.GetK1GoodsRemovedDocuments(Session, Id);

				if (!string.IsNullOrEmpty(k1Payments))
					result = true;
				return result;

			}
		}

        #region IGST - IMS Validation
        /// <summary>
        /// The save check passes NetDebitForeign along with the Id, while the delete check passes
        /// only the Id; each keeps its own message field.
        /// </summary>
        private ImportedServiceValidationHelper imsHelper = new ImportedServiceValidationHelper();
		private string imsPayments;
		private string imsPayments2;

		[NonPersistent, Browsable(false)]
		[RuleFromBool(TargetContextIDs = "Save", InvertResult = true, CustomMessageTemplate = "This journal has been declared in Payment's Imported Service{imsPayments}. Modification is not allowed.", ResultType = ValidationResultType.Error)]
		public bool IsIMSPaymentDeclaredOnSave
		{
			get
			{
				var result = false;
				imsPayments = imsHelper.GetImportedServiceDocumentsOnSave(Session, Id, NetDebitForeign);
				if (!string.IsNullOrEmpty(imsPayments))
					result = true;
				return result;

			}
		}

		[NonPersistent, Browsable(false)]
		[RuleFromBool(TargetContextIDs = "Delete", InvertResult = true, CustomMessageTemplate = "This invoice has been declared in Payment's Imported Service{imsPayments2}. Modification is not allowed.", ResultType = ValidationResultType.Error)]
		public bool IsIMSPaymentDeclaredOnDelete
		{
			get
			{
				var result = false;
				imsPayments2 = imsHelper.GetImportedServiceDocumentsOnDelete(Session, Id);
				if (!string.IsNullOrEmpty(imsPayments2))
					result = true;
				return result;

			}
		}
		#endregion

		#region Bad Debt Recovery Validation
		/// <summary>
		/// Same pattern as the K1 check: a non-empty list of recovery documents fills the message
		/// and blocks save and delete.
		/// </summary>
		private BadDebtValidationHelper badDebtHelper = new BadDebtValidationHelper();
		private string badDebtRecoverDocuments;

		[NonPersistent, Browsable(false)]
		[RuleFromBool(TargetContextIDs = "Save;Delete", InvertResult = true, CustomMessageTemplate = "This journal has been set as bad debt recover{badDebtRecoverDocuments}. Modification is not allowed.", ResultType = ValidationResultType.Error)]
		public bool IsBadDebtRecoverDeclared
		{
			get
			{
				var result = false;

				badDebtRecoverDocuments = badDebtHelper.GetBadDebtRecoverDocuments(Session, Id);

				if (!string.IsNullOrEmpty(badDebtRecoverDocuments))
					result = true;
				return result;

			}
		}
		#endregion

		/// <summary>
		/// Sets the forex posting date on the AR and AP matches where this line is the payment and
		/// the payment's local amount differs from the pay-for local amount; matches with equal
		/// local amounts are left alone. Nothing is committed here.
		/// </summary>
		internal void UpdateForexPostingDate(DateTime dateTime)
		{
			var ardata = Session.Query<ARMatchedData>().Where(o =>
			o.PaymentId == this.Id
			 &&
			 o.PaymentLocal != o.PayForAmountLocal
			).ToArray();
			foreach (var item in ardata)
			{
				item.ForexPostingDate = dateTime;

			}

			var apdata = Session.Query<APMatchedData>().Where(
			o => o.PaymentId == this.Id
			 &&
			 o.PaymentLocal != o.PayForAmountLocal
			).ToArray();
			foreach (var item in apdata)
			{
				item.ForexPostingDate = dateTime;
			}
		}

		#endregion

		#region IReferenceCmplex and IReferenceSimple Implementation
		/// <summary>
		/// The reference interfaces expose the reference number and the description.
		/// </summary>
		string IReferenceComplex.Ref1 => ReferenceNo;

		string IReferenceComplex.Ref2 => Description;

		string IReferenceSimple.ReferenceNo => ReferenceNo;
		#endregion

		#region To Store BIR Classification

		/// <summary>
		/// Set in OnChanged whenever the account changes.
		/// </summary>
		[Sys.Attributes.Country("PH;MM;VN;TH;LA;KH;ID;US;LK"), XafDisplayName("BIR Classification")]
		public GLBIRClsInfo GLBIRClsInfo
		{
			get { return _GLBIRClsInfo; }
			set { SetPropertyValue(nameof(GLBIRClsInfo), ref _GLBIRClsInfo, value); }
		}
		GLBIRClsInfo _GLBIRClsInfo;

		#endregion

		#region MY - SST

		/// <summary>
		/// Hidden link to the shared company record, kept in step with CompanyName by OnChanged and
		/// OnSaving.
		/// </summary>
		[XafDisplayName("Pay To Info"), ImmediatePostData, Persistent("PaymentReceiptInfoId"), VisibleInListView(false), VisibleInDetailView(false), VisibleInLookupListView(false)]
		public PaymentReceiptInfo PaymentReceiptInfo
		{
			get { return fPaymentReceiptInfo; }
			set { SetPropertyValue<PaymentReceiptInfo>(nameof(PaymentReceiptInfo), ref fPaymentReceiptInfo, value); }
		}		
		PaymentReceiptInfo fPaymentReceiptInfo;

		/// <summary>
		/// When the field is empty the getter takes the linked record's value and caches it in the
		/// field without a change event, so a later change to that record is not seen once cached.
		/// RegistrationNo and GSTRegNo work the same way.
		/// </summary>
		[NonPersistent, Size(250), Sys.Attributes.Country("MY;BN")]
		public string CompanyName
		{
			get
			{
				if (string.IsNullOrEmpty(fCompanyName) && this.PaymentReceiptInfo != null)
					fCompanyName = PaymentReceiptInfo.Description;
				return fCompanyName;
			}
			set { SetPropertyValue<string>(nameof(CompanyName), ref fCompanyName, value); }
		}
		string fCompanyName;

		[NonPersistent, Size(20),Sys.Attributes.Country("MY;BN")]
		public string RegistrationNo
		{
			get
			{
				if (string.IsNullOrEmpty(fRegistrationNo) && this.PaymentReceiptInfo != null)
					fRegistrationNo = PaymentReceiptInfo.RegistrationNo;
				return fRegistrationNo;
			}
			set { SetPropertyValue<string>(nameof(RegistrationNo), ref fRegistrationNo, value); }
		}
		string fRegistrationNo;

		[NonPersistent, Size(20), DevExpress.Xpo.DisplayName("GST Reg. No"),Sys.Attributes.Country("MY;BN")]
		public string GSTRegNo
		{
			get
			{
				if (string.IsNullOrEmpty(fGSTRegNo) && this.PaymentReceiptInfo != null)
					fGSTRegNo = PaymentReceiptInfo.GSTRegNo;
				return fGSTRegNo;
			}
			set { SetPropertyValue(nameof(GSTRegNo), ref fGSTRegNo, value); }
		}
		string fGSTRegNo;

		/// <summary>
		/// Null for a line never saved; otherwise built on first read from the links pointing at
		/// this line. OnDeleting deletes it.
		/// </summary>
		[NonPersistent, Aggregated, VisibleInListView(false), VisibleInDetailView(false), NonCloneable]
		public XPCollection<GSTJournalDetailGLTransactionLink> GSTJournalDetailGLTransactionLink
		{
			get
			{
				if (!Session.IsNewObject(this) && _GSTJournalDetailGLTransactionLink == null)
					_GSTJournalDetailGLTransactionLink = new XPCollection<GSTJournalDetailGLTransactionLink>(Session, new BinaryOperator("JournalDetail", this));

				return _GSTJournalDetailGLTransactionLink;
			}
		}
		XPCollection<GSTJournalDetailGLTransactionLink> _GSTJournalDetailGLTransactionLink;
		#endregion

		#region IGroupPosting
		/// <summary>
		/// This line is never grouped for posting.
		/// </summary>
		bool IGroupPosting.GroupPosting => false;

		#endregion

		#region IGST Impl. Debit & Credit
		/// <summary>
		/// For India - SGST Debit Amount
		/// </summary>
		[Sys.Attributes.Country("IN"), SysaVelModule1Member(PelriNo.Sys.ModuleValue.GST_BO)]
		[VisibleInDetailView(false), VisibleInListView(false)]
		[CalculatedValue(typeof(SgstDebitCalculator))]
		[XafDisplayName("SGST Debit")]
		[ToolTip("SGST Debit")]
		public decimal SgstDebit
		{
			// The India GST amounts live in XPO's own property storage rather than a declared
			// field and are filled by the named calculator types.
			get { return GetPropertyValue<decimal>(nameof(SgstDebit)); }
			set { SetPropertyValue(nameof(SgstDebit), value); }
		}

		/// <summary>
		/// For Indian - CGST Debit Amount
		/// </summary>
		[Sys.Attributes.Country("IN"), SysaVelModule1Member(PelriNo.Sys.ModuleValue.GST_BO)]
		[XafDisplayName("CGST Debit")]
		[ToolTip("CGST Debit")]
		[CalculatedValue(typeof(CgstDebitCalculator))]
		[VisibleInDetailView(false), VisibleInListView(false)]
		public decimal CgstDebit
		{
			get { return GetPropertyValue<decimal>(nameof(CgstDebit)); }
			set { SetPropertyValue(nameof(CgstDebit), value); }
		}

		/// <summary>
		/// For India = IGST Debit Amount
		/// </summary>
		[Sys.Attributes.Country("IN"), SysaVelModule1Member(PelriNo.Sys.ModuleValue.GST_BO)]
		[XafDisplayName("IGST Debit")]
		[ToolTip("IGST Debit")]
		[VisibleInDetailView(false), VisibleInListView(false)]
		[CalculatedValue(typeof(IgstDebitCalculator))]
		public decimal IgstDebit
		{
			get { return GetPropertyValue<decimal>(nameof(IgstDebit)); }
			set { SetPropertyValue(nameof(IgstDebit), value); }
		}

		/// <summary>
		/// For India - SGST Debit Amount
		/// </summary>
		[Sys.Attributes.Country("IN"), SysaVelModule1Member(PelriNo.Sys.ModuleValue.GST_BO)]
		[VisibleInDetailView(false), VisibleInListView(false)]
		[CalculatedValue(typeof(SgstDebitLocalCalculator))]
		[XafDisplayName("SGST Debit.L")]
		[ToolTip("SGST Debit Local")]
		public decimal SgstDebitLocal
		{
			get { return GetPropertyValue<decimal>(nameof(SgstDebitLocal)); }
			set { SetPropertyValue(nameof(SgstDebitLocal), value); }
		}

		/// <summary>
		/// For Indian - CGST Debit Amount
		/// </summary>
		[Sys.Attributes.Country("IN"), SysaVelModule1Member(PelriNo.Sys.ModuleValue.GST_BO)]
		[XafDisplayName("CGST Debit.L")]
		[ToolTip("CGST Debit Local")]
		[CalculatedValue(typeof(CgstDebitLocalCalculator))]
		[VisibleInDetailView(false), VisibleInListView(false)]
		public decimal CgstDebitLocal
		{
			get { return GetPropertyValue<decimal>(nameof(CgstDebitLocal)); }
			set { SetPropertyValue(nameof(CgstDebitLocal), value); }
		}

		/// <summary>
		/// For India - IGST Debit Amount
		/// </summary>
		[Sys.Attributes.Country("IN"), SysaVelModule1Member(PelriNo.Sys.ModuleValue.GST_BO)]
		[XafDisplayName("IGST Debit.L")]
		[ToolTip("IGST Debit Local")]
		[VisibleInDetailView(false), VisibleInListView(false)]
		[CalculatedValue(typeof(IgstDebitLocalCalculator))]
		public decimal IgstDebitLocal
		{
			get { return GetPropertyValue<decimal>(nameof(IgstDebitLocal)); }
			set { SetPropertyValue(nameof(IgstDebitLocal), value); }
		}

		/// <summary>
		/// For India - SGST Credit Amount
		/// </summary>
		[Sys.Attributes.Country("IN"), SysaVelModule1Member(PelriNo.Sys.ModuleValue.GST_BO)]
		[VisibleInDetailView(false), VisibleInListView(false)]
		[CalculatedValue(typeof(SgstCreditCalculator))]
		[XafDisplayName("SGST Credit")]
		[ToolTip("SGST Credit")]
		public decimal SgstCredit
		{
			get { return GetPropertyValue<decimal>(nameof(SgstCredit)); }
			set { SetPropertyValue(nameof(SgstCredit), value); }
		}

		/// <summary>
		/// For India - CGST Credit Amount
		/// </summary>
		[Sys.Attributes.Country("IN"), SysaVelModule1Member(PelriNo.Sys.ModuleValue.GST_BO)]
		[XafDisplayName("CGST Credit")]
		[ToolTip("CGST Credit")]
		[VisibleInDetailView(false), VisibleInListView(false)]
		[CalculatedValue(typeof(CgstCreditCalculator))]
		public decimal CgstCredit
		{
			get { return GetPropertyValue<decimal>(nameof(CgstCredit)); }
			set { SetPropertyValue(nameof(CgstCredit), value); }
		}

		/// <summary>
		/// For India - IGST Credit Amount
		/// </summary>
		[Sys.Attributes.Country("IN"), SysaVelModule1Member(PelriNo.Sys.ModuleValue.GST_BO)]
		[XafDisplayName("IGST Credit")]
		[ToolTip("IGST Credit")]
		[VisibleInDetailView(false), VisibleInListView(false)]
		[CalculatedValue(typeof(IgstCreditCalculator))]
		public decimal IgstCredit
		{
			get { return GetPropertyValue<decimal>(nameof(IgstCredit)); }
			set { SetPropertyValue(nameof(IgstCredit), value); }
		}

		/// <summary>
		/// For India - SGST Credit Amount
		/// </summary>
		[Sys.Attributes.Country("IN"), SysaVelModule1Member(PelriNo.Sys.ModuleValue.GST_BO)]
		[VisibleInDetailView(false), VisibleInListView(false)]
		[CalculatedValue(typeof(SgstCreditLocalCalculator))]
		[XafDisplayName("SGST Credit.L")]
		[ToolTip("SGST Credit Local")]
		public decimal SgstCreditLocal
		{
			get { return GetPropertyValue<decimal>(nameof(SgstCreditLocal)); }
			set { SetPropertyValue(nameof(SgstCreditLocal), value); }
		}

		/// <summary>
		/// For India - CGST Credit Amount
		/// </summary>
		[Sys.Attributes.Country("IN"), SysaVelModule1Member(PelriNo.Sys.ModuleValue.GST_BO)]
		[XafDisplayName("CGST Credit.L")]
		[ToolTip("CGST Credit Local")]
		[VisibleInDetailView(false), VisibleInListView(false)]
		[CalculatedValue(typeof(CgstCreditLocalCalculator))]
		public decimal CgstCreditLocal
		{
			get { return GetPropertyValue<decimal>(nameof(CgstCreditLocal)); }
			set { SetPropertyValue(nameof(CgstCreditLocal), value); }
		}

		/// <summary>
		/// For India - IGST Credit Amount
		/// </summary>
		[Sys.Attributes.Country("IN"), SysaVelModule1Member(PelriNo.Sys.ModuleValue.GST_BO)]
		[XafDisplayName("IGST Credit.L")]
		[ToolTip("IGST Credit Local")]
		[VisibleInDetailView(false), VisibleInListView(false)]
		[CalculatedValue(typeof(IgstCreditLocalCalculator))]
		public decimal IgstCreditLocal
		{
			get { return GetPropertyValue<decimal>(nameof(IgstCreditLocal)); }
			set { SetPropertyValue(nameof(IgstCreditLocal), value); }
		}
		#endregion

		#region IGST Impl. SGST, CGST, IGST
		/// <summary>
		/// Each India GST amount is debit minus credit.
		/// </summary>
		decimal BO.GST.IIndiaGST.SgstAmount => SgstDebit - SgstCredit;

		decimal BO.GST.IIndiaGST.CgstAmount => CgstDebit - CgstCredit;

		decimal BO.GST.IIndiaGST.IgstAmount => IgstDebit - IgstCredit;

		decimal BO.GST.IIndiaGST.SgstAmountLocal => SgstDebitLocal - SgstCreditLocal;

		decimal BO.GST.IIndiaGST.CgstAmountLocal => CgstDebitLocal - CgstCreditLocal;

		decimal BO.GST.IIndiaGST.IgstAmountLocal => IgstDebitLocal - IgstCreditLocal;

		#endregion

		#region IGLPostingDescription, IGLPostingDetailDescription

		/// <summary>
		/// Posting takes the journal's description as the header and the line's own as the detail.
		/// </summary>
		string IGLPostingDescription.Description => Journal.Description;

		string IGLPostingDetailDescription.DetailDescription => Description;

		#endregion

		#region IDeferredVAT implementation

		/// <summary>
		/// The setter raises no change event.
		/// </summary>
		private bool _IsDeferredVAT = false;

		[Browsable(false), Sys.Attributes.Country("PH")]
		public bool IsDeferredVAT
		{
			get { return _IsDeferredVAT; }
			set
			{
				_IsDeferredVAT = value;
			}
		}

		/// <summary>
		/// No taxable items are supplied.
		/// </summary>
		ICollection<ITaxableAccountDetailItem> IDeferredVAT.TaxableDetailItems => null;

		#endregion

		#region IDetailProject
		Project IDetailProject.Project
		{
			get => Project;
			set => Project = value;
		}


		IMasterProject IDetailProject.MasterObject => this.Journal;
		#endregion

		#region IDetailCostCentre

		CostCentre IDetailCostCentre.CostCentre
		{
			get => CostCentre;
			set => CostCentre = value;
		}

		IMasterCostCentre IDetailCostCentre.MasterObject => this.Journal;

		#endregion

		#region ISupportCountryTaxMY
		/// <summary>
		/// Semicolon-separated names of the three company properties.
		/// </summary>
		string ISupportCountryTax.TaxProperties => nameof(GSTRegNo) + ";" + nameof(RegistrationNo) + ";" + nameof(CompanyName);
		#endregion

		#region SST Validation

		/// <summary>
		/// Set only by SetServiceTaxData and not editable; ITaxableAccountDetailItem.TaxCode
		/// prefers this code over TaxCode.
		/// </summary>
		[ModelDefault("AllowEdit", "False"), Browsable(false)]
		public TaxCodes ServiceTaxCode
		{
			get { return GetPropertyValue<TaxCodes>(nameof(ServiceTaxCode)); }
			set { SetPropertyValue(nameof(ServiceTaxCode), value); }
		}

		[ModelDefault("AllowEdit", "False"), Browsable(false)]
		public DateTime ServicePostingDate
		{
			get { return GetPropertyValue<DateTime>(nameof(ServicePostingDate)); }
			set { SetPropertyValue(nameof(ServicePostingDate), value); }
		}

		[ModelDefault("AllowEdit", "False"), Browsable(false)]
		public decimal ServiceTaxAmount
		{
			get { return GetPropertyValue<decimal>(nameof(ServiceTaxAmount)); }
			set { SetPropertyValue(nameof(ServiceTaxAmount), value); }
		}

		#endregion

		#region ISupportBankReconGL

		/// <summary>
		/// Record found by the last UpdateBankReconNeeded read; null before that.
		/// </summary>
		BankReconciliation ISupportBankRecon.BankRecon => _BankRecon;

		private BankReconciliation _BankRecon;
		/// <summary>
		/// Returns false when the journal has no bank reconciliation record or the record has no
		/// clear date. When the record matches by entry date or document code, or the
		/// DefaultGLAccount test holds, the result is false if both local debit and credit differ
		/// from the journal totals. With AllowModifyAfterBankRecon off, a differing stored
		/// description, line count or project returns false, as does the absence of pending AR or
		/// of pending AP matched data; otherwise the result is true.
		/// </summary>
		bool ISupportBankRecon.UpdateBankReconNeeded
		{
			get
			{
				// A missing setting reads as false.
				var brSys = SystemData.GetSystemData<bool>(Session, "AllowModifyAfterBankRecon", false);

				// Get Bank Reconciliation Record
				_BankRecon = Session.FindObject<BankReconciliation>(new BinaryOperator("DocumentId", this.Journal.Id));

				// If Unclear or not belong to bank happy to pass through
				if (_BankRecon == null || _BankRecon.ClearDate == null)
					return false;

				if (_BankRecon.EntryDate == this.Journal.DocDate || _BankRecon.DocumentCode == this.Journal.DocCode
					||
					(DefaultGLAccount == null && this.GLAccount == DefaultGLAccount))
				{
					if (_BankRecon.DebitLocal != this.Journal.TotalDebit &&
						_BankRecon.CreditLocal != this.Journal.TotalCredit)
						return false;
				}

				if (!brSys)
				{
					// Compare Description, Details and Project of the stored journal
					using (Session storedSession = new Session(Session.DataLayer))
					{
						// The lookup runs on the new session, so it reads the stored journal and
						// not the edited state in this object's Session.
						var storedJournal = storedSession.FindObject<Journal>(new BinaryOperator("Id", this.Journal.Id));
						// The stored journal must exist, as it is dereferenced; lines are compared
						// by count only, not content.
						if (storedJournal.Description != Journal.Description
							|| storedJournal.Details.Count != Journal.Details.Count
							|| storedJournal.Project?.Id != Journal.Project?.Id)
							return false;
					}

					// Get updated Details for AR and AP Settlements
					var arMatched = Session.GetObjectsToSave().OfType<ARMatchedData>();
					// Scans every object pending save in the session.
					if (arMatched == null || arMatched.Count() == 0)
						return false;

					var apMatched = Session.GetObjectsToSave().OfType<APMatchedData>();
					if (apMatched == null || apMatched.Count() == 0)
						return false;
				}

				return true;
			}
		}

		#endregion

		#region ISupportServiceTax

		/// <summary>
		/// Calculate SST Tax from invoices
		/// </summary>
		public void SetServiceTaxData()
		{
			// Existing SST rows of this line are deleted first so each run rebuilds them from
			// scratch; the settlement query below also skips rows of this line.
			var sstMatches = Session.Query<SSTMatched>().Where(o => o.JournalDetail == this).ToList();
			Session.Delete(sstMatches);

			if (ARMatchedData == null || ARMatchedData.Count == 0)
			{
				// DateTime.MinValue marks the absence of a service posting date.
				ServicePostingDate = DateTime.MinValue;
				ServiceTaxCode = null;
				ServiceTaxAmount = 0;
			}
			else
			{
				// The code looks the service tax code up by its code "SV6", active and with
				// a rate above zero. The first match wins. Without one there is no service tax to
				// match, so the fields are reset as above; otherwise every rate calculation below
				// reads taxCode.TaxRate directly.
				var taxCode = Session.Query<TaxCodes>().Where(o => o.TaxCode == "SV6" && o.IsActive == true && o.TaxRate > 0).FirstOrDefault();
				if (taxCode == null)
				{
					ServicePostingDate = DateTime.MinValue;
					ServiceTaxCode = null;
					ServiceTaxAmount = 0;
					return;
				}


				decimal payment, tax;

				decimal totalPayment = 0;
				decimal totalTaxAmount = 0;

				// Tax contained in this line's net credit, the most this line can match. Example:
				// net credit 110 at rate 0.10 gives 10.
				decimal totalTaxOutOsAmount = NetCreditForeign * taxCode.TaxRate / (1 + taxCode.TaxRate);
				totalTaxOutOsAmount = AdjustmentHelper.RoundUp(totalTaxOutOsAmount, 2, MidpointRounding.AwayFromZero);

				// Starts at the journal's tax date and moves forward to the latest tax date among
				// the service-tax documents handled.
				DateTime postingDate = this.Journal.TaxDate;
				foreach (var referInvoice in ARMatchedData)
				{

					// Only documents that are service-tax documents and report service tax are
					// handled; others are skipped.
					var referPayFor = referInvoice.GetPayForObject();
					if ((referPayFor.Doc is IServiceTaxAccountDoc) && ((IServiceTaxAccountDoc)referPayFor.Doc).HasServiceTax())
					{
						decimal totPaid = 0;
						decimal totTaxPaid = 0;

						if (((ITaxDate)referPayFor.Doc).TaxDate > postingDate)
							postingDate = ((ITaxDate)referPayFor.Doc).TaxDate;

						// Past documents use their local net total as the service amount instead.
						decimal serviceAmountInvoiceFC = ((IServiceTaxAccountDoc)referPayFor.Doc).TotalServiceAmount;
						ITaxableAccountPastDoc referPastDoc = referPayFor.Doc as ITaxableAccountPastDoc;
						if (referPastDoc != null) serviceAmountInvoiceFC = referPastDoc.NetTotalAmountLocal;

						decimal totalAmountInvoiceFC = ((ITaxableAccountDoc)referPayFor.Doc).NetTotalAmount;

						// Most tax the invoice can carry in total. Example: service amount 220 at
						// rate 0.10 gives 20.
						decimal maxInvoiceTax = serviceAmountInvoiceFC * taxCode.TaxRate / (1 + taxCode.TaxRate);
						maxInvoiceTax = AdjustmentHelper.RoundUp(maxInvoiceTax, 2, MidpointRounding.AwayFromZero);

						// Earlier settlements of the same invoice or AR debit note by other lines.
						// Receipts count their net amount and a tax worked out from it; credit
						// notes and other journal lines count their stored payment and tax.
						var payments = Session.Query<SSTMatched>().Where(o => (o.Invoice.Id == referPayFor.KnockoffRefId && o.ARDN == null || o.ARDN.Id == referPayFor.KnockoffRefId && o.Invoice == null) &&  (o.JournalDetail == null || o.JournalDetail.Id != this.Id)).ToList();
						foreach (var settled in payments)
						{
							if (!settled.IsDeleted && settled.ReceiptDetail != null)
							{
								payment = settled.ReceiptDetail.NetAmount;
								tax = AdjustmentHelper.RoundUp(settled.ReceiptDetail.NetAmount * taxCode.TaxRate / (1 + taxCode.TaxRate), 2, MidpointRounding.AwayFromZero);

								totPaid += payment;
								totTaxPaid += tax;
							}
							else if (!settled.IsDeleted && (settled.ARCN != null || settled.JournalDetail != null))//To get ARCN or JV Donot increase SST Amt
							{
										payment = settled.MatchPayment;
										tax = settled.MatchTax;

										totPaid += payment;
										totTaxPaid += tax;
							}
						}

						// Only invoices not yet fully paid on their service amount are matched.
						// The matched payment is scaled by the service share of the invoice:
						// payment 110, service 220, total 330 gives about 73.33 and tax about
						// 6.67. The invoice total must not be zero, as decimal division by zero
						// throws.
						if (totPaid < serviceAmountInvoiceFC)
						{
							payment = referInvoice.Payment;//Inv Out
							payment = serviceAmountInvoiceFC / totalAmountInvoiceFC * payment;

							tax = AdjustmentHelper.RoundUp(payment * taxCode.TaxRate / (1 + taxCode.TaxRate), 2, MidpointRounding.AwayFromZero);

							// Several caps apply in turn. The tax may not exceed this line's open
							// tax still left, and the tax paid plus this tax may not exceed the invoice
							// total. The payment may not exceed this line's net credit, and the
							// amount paid plus this payment may not exceed the service amount. The
							// order matters, because the tax caps use the tax worked out before
							// the payment is clamped.
							if (tax > totalTaxOutOsAmount - totalTaxAmount)
								tax = totalTaxOutOsAmount - totalTaxAmount;

							if (totTaxPaid + tax > maxInvoiceTax)
								tax = maxInvoiceTax - totTaxPaid;

							if (payment > NetCreditForeign)
								payment = NetCreditForeign;

							if (totPaid + payment > serviceAmountInvoiceFC)
								payment = serviceAmountInvoiceFC - totPaid;

							// Create SST Matched
							if (tax > 0)
							{

                                    // The row gets whichever of invoice or AR debit note the
                                    // document is, leaving the other null; created in this
                                    // session, it is saved along with the line.
                                    Invoices inv = null;
                                    if (referPayFor.Doc is Invoices) inv = referPayFor.Doc as Invoices;
                                    ARDN arDebit = null;
                                    if (referPayFor.Doc is ARDN) arDebit = referPayFor.Doc as ARDN;

                                    SSTMatched sstOut = new SSTMatched(Session)
							{
								JournalDetail = this,
								MatchPayment =payment,
								MatchPaymentLocal = payment * this.Journal.CurrencyRate,
								MatchTax = tax,
								Invoice =inv,
								ARDN = arDebit

							};
							}

							// The totals grow even when no row was made because the tax came out
							// at zero or below.
							totalPayment += payment;
							totalTaxAmount += tax;
						}

						// Matching stops once the matched tax equals this line's open tax;
						// otherwise the next AR match is tried.
						if (totalTaxAmount == totalTaxOutOsAmount)
							break;
						else
							continue;
					}
				}
				// The service tax fields are set only when some payment was matched. Otherwise
				// they are reset as on the branch with no AR data.
				if (totalPayment > 0)
				{
					// ServiceTaxAmount holds the matched payment total, not the tax.
					ServiceTaxAmount = totalPayment;
					ServiceTaxCode = taxCode;
					ServicePostingDate = postingDate;
				}
				else
				{
					ServicePostingDate = DateTime.MinValue;
					ServiceTaxCode = null;
					ServiceTaxAmount = 0;
				}
			}
		}


		#endregion
	}
}
