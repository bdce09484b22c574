/*
 * A persisted foreign-account adjustment document in XPO/XAF: a header with calculated debit and
 * credit totals and an aggregated list of positioned detail lines. Saving a root, non-deleted
 * object fills in a missing date and code, and if the totals are exactly one cent apart it moves
 * that cent into a detail's tax amount. It then posts the document to the GL and to a journal.
 * Deleting removes the Journal stored under the same key and cleans up the GL postings. The
 * IAccountDoc and ITaxableAccountDoc members return fixed values, while GL posting items are built
 * line by line from the details' local amounts.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Model;
using PelriNo.BO.Base;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.BO.Maint;
using PelriNo.BO.GL;
using PelriNo.BO.AP;
using PelriNo.BO.Others;
using PelriNo.ValidationRules;
using PelriNo.BO.Posting;
using PelriNo.Attributes;
using PelriNo.Sys.Helpers;
using PelriNo.Helpers;
using PelriNo.Calculators.MasterCalculators;
using DevExpress.XtraReports.UI;

namespace PelriNo.BO.AdvanceCurrency
{
	/// <summary>
	/// The second RuleCriteria evaluates isDebitCreditEqual, whose getter runs DoAdjustment, so
	/// validating on save can change detail tax amounts before the totals are compared.
	/// </summary>
	[SysaVelModule(ModuleValue.BackOffice)]
	[NavigationItem("Currency")]
	[VisibleInReports()]
	[ImageName("BO_JV")]
	[DefaultProperty("DocCode")]
	[RuleCriteria("TotalDebit > 0 And TotalCredit > 0",
		CustomMessageTemplate = "Total amount must be greater than zero.")]
	[DefaultClassOptions()]
	[FriendlyKeyProperty("DocCode")]
	[JournalType("FAA")]
	[ModelDefault("IsCloneable", "True")]
	[UserDefaultValue("Project", "Project")]
	[RuleCriteria("FAAdjustment_TotalDebitEqualsTotalCredit", DefaultContexts.Save, "isDebitCreditEqual", CustomMessageTemplate = "Total Debit({TotalDebit}) and Total Credit({TotalCredit}) is not tally." )]
	[Persistent("ForeignAccAdjustment")]
	public class ForeignAccountAdjustment : DocBaseObject, ITaxableAccountDoc, IAccountDoc, IDocBase, IBaseObject, IDocDate, IReferenceSimple, ITaxInclusive, IGLPostingHistory, IObjectStatus, ITaxableDoc, ITaxDate, IGLPosting, ISupportDocBase, IUniqueKey, IMasterProject, ISupportProject {
		/// <summary>
		/// Starts at DateTime.MinValue and can only be set from inside this class.
		/// </summary>
		[NonPersistent]
		[Browsable(false)]
		public DateTime DefaultTransactionDate {
			get;
			private set;
		} = DateTime.MinValue;
		bool _IsTaxInclusive;
		string fDocCode;
		DateTime fDocDate;
		string fDescription;
		string _Notes;
		decimal fTotalDebit;
		decimal fTotalCredit;
		Project fProject;
		public ForeignAccountAdjustment(Session session) : base(session) { }
		/// <summary>
		/// Steps run only for a root object that is not marked deleted. The date is defaulted
		/// before DocCode is generated because the code generator takes DocDate. GL posting follows
		/// the one-cent adjustment so it sees the adjusted amounts.
		/// </summary>
		protected override void OnSaving() {
			if (!Session.IsObjectMarkedDeleted(this) && ObjectSpaceHelper.IsRoot(this)) {
				if (Session.IsNewObject(this)) {
					if (DocDate == DateTime.MinValue)
						DocDate = AppData.WorkingDate;
				}
				if (string.IsNullOrEmpty(DocCode))
					DocCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DocDate); 
				// DoAdjustment only acts when the gap is exactly 0.01; larger gaps are left for
				// the save rule to reject.
				if (TotalDebit != TotalCredit) {
					DoAdjustment();
				}
				if (IsCancelled) {
					foreach (ForeignAccountAdjustmentDetail det in Details) {
						// The null-conditional gives a null SACode for lines without an account,
						// so such lines match neither AR nor AP and are not saved here.
						if (det.GLAccount?.SACode == SAType.AR || det.GLAccount?.SACode == SAType.AP)
							det.Save();
					}
				}
				if (!IsDeleted) GLPostingHelper.PostDocToGL(Session, this, true);
				InheritanceHelper.PostForeignAccountAdjToJournal(this);
			}
			base.OnSaving();
		}

		protected override void OnDeleting() {
			// The journal shares this document's Id as its key, so it can be fetched directly and
			// removed together with the GL entries.
			var jv = Session.GetObjectByKey<Journal>(Id);
			jv?.Delete();
			GLPostingHelper.CleanUp(Session, Id);
			base.OnDeleting();
		}

		protected override void OnChanged(string propertyName, object oldValue, object newValue) {
			base.OnChanged(propertyName, oldValue, newValue);
		}

		/// <summary>
		/// Required only once the object is no longer new, because OnSaving generates the code when
		/// it is empty.
		/// </summary>
		[RuleUniqueValue(CustomMessageTemplate = "Foreign Account Adjustment '{DocCode}' already exists.")]
		[RuleRequiredField(TargetCriteria = "IsNew = False")]
		[AutoDocCode(DateField = "DocDate", TableName = "Journals", CodeField = "JournalCode")]
		[XafDisplayName("Journal #")]
		[ModelDefault("SortOrder", "Descending")]
		[ModelDefault("Width", "50")]
		[EditorAlias("SysaVelAutoCodeEditor")]
		[NonCloneable()]
		[ImmediatePostData()]
		[ExcelTemplateMember]
		[Indexed(Name = "UQ__ForeignAccountAdjustment__9C167142076201D4", Unique = true)]
		[Size(30)]
		public string DocCode {
			get { return fDocCode; }
			set { SetPropertyValue("DocCode", ref fDocCode, value); }
		}
		[RuleRequiredField()]
		[XafDisplayName("Date")]
		[ModelDefault("Width", "50")]
		[RulePostingPeriod()]
		[RuleCutoffDate()]
		[NonCloneable()]
		[ImmediatePostData()]
		[ExcelTemplateMember]
		[EditorAlias("DocDatePropertyEditor")]
		public DateTime DocDate {
			get { return fDocDate; }
			set {
				SetPropertyValue("DocDate", ref fDocDate, value);
			}
		}
		[Size(250)]
		[ModelDefault("Width", "400")]
		[EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
		[ExcelTemplateMember]
		public string Description {
			get { return fDescription; }
			set { SetPropertyValue("Description", ref fDescription, value); }
		}
		[VisibleInListView(false)]
		[Size(SizeAttribute.Unlimited)]
		[EditorAlias("MemoPropertyEditor")]
		public string Notes {
			get { return _Notes; }
			set { SetPropertyValue("Notes", ref _Notes, value); }
		}
		/// <summary>
		/// Filled by the calculator and shown read-only; OnSaving and DoAdjustment compare it
		/// against TotalCredit.
		/// </summary>
		[CalculatedValue(typeof(TotalDebitLocalCalculator)), Appearance("TotalDebit", Enabled = false)]
		public decimal TotalDebit {
			get { return fTotalDebit; }
			set { SetPropertyValue("TotalDebit", ref fTotalDebit, value); }
		}
		[CalculatedValue(typeof(TotalCreditLocalCalculator)), Appearance("TotalCredit", Enabled = false)]
		public decimal TotalCredit {
			get { return fTotalCredit; }
			set { SetPropertyValue("TotalCredit", ref fTotalCredit, value); }
		}
		[NonPersistent]
		[VisibleInListView(false)]
		[VisibleInDetailView(false)]
		[ExcelTemplateMember]
		[DataSourceCriteria("IsActive = True")]
		[ImmediatePostData()]
		public Project Project {
			get { return fProject; }
			set { SetPropertyValue("Project", ref fProject, value); }
		}
		/// <summary>
		/// Absolute gap between the totals, e.g. debit 100.00 and credit 99.99 give 0.01.
		/// </summary>
		[NonPersistent]
		[VisibleInListView(false)]
		public decimal Different => Math.Abs(TotalCredit - TotalDebit);

		[Association("FAAdjustmentDetailsReferencesFAAdjustment")]
		[Aggregated()]
		[ExcelTemplateMember]
		public XPCollection<ForeignAccountAdjustmentDetail> Details {
			get {
				return GetCollection<ForeignAccountAdjustmentDetail>("Details");
			}
		}
		[Aggregated()]
		[VisibleInListView(false)]
		[VisibleInDetailView(false)]
		[CollectionOperationSet(AllowAdd = false, AllowRemove = false)]
		[NonCloneable()]
		public XPCollection<GLTransaction> GLTransactions {
			get {
				// Created lazily on first access from every GLTransaction whose DocumentId equals
				// this Id, then reused for the object's lifetime.
				if (_GLTransactions == null) {
					_GLTransactions = new XPCollection<GLTransaction>(Session, new BinaryOperator("DocumentId", Id));
				}
				return _GLTransactions;
			}
		}

		/// <summary>
		/// With a null anchor the line is appended at Count + 1. Otherwise, for positions 1..4 with
		/// an insert before 2, rows 2, 3 and 4 become 3, 4 and 5 and the new line takes 2. The
		/// shift runs before Add, so the new line is not shifted itself.
		/// </summary>
		public void InsertNew(IPosition insertBefore) {
			var newDetail = new ForeignAccountAdjustmentDetail(Session);
			if (insertBefore == null)
				newDetail.Pos = Details.Count + 1;
			else {
				var insertPos = insertBefore.Pos;
				// Rows at or after the insert position shift down one to make room. The new
				// detail takes the freed position.
				newDetail.Pos = insertPos;
				var toUpdates = from o in Details
								where o.Pos >= insertPos
								select o;
				foreach (var o in toUpdates) {
					o.Pos++;
				}
			}
			Details.Add(newDetail);
		}

		/// <summary>
		/// Closes the gap left by the removed line: removing position 2 from 1..4 turns 3 and 4
		/// into 2 and 3. The cast throws InvalidCastException if row is not a
		/// ForeignAccountAdjustmentDetail.
		/// </summary>
		public void Remove(IPosition row) {
			if (row == null)
				return;
			var removePos = row.Pos;
			Details.Remove((ForeignAccountAdjustmentDetail)row);
			var toUpdates = from ForeignAccountAdjustmentDetail o in Details
							where o.Pos > removePos
							select o;
			foreach (var o in toUpdates) {
				o.Pos--;
			}
		}
		private XPCollection<GLTransaction> _GLTransactions;
		public override void AfterConstruction() {
			base.AfterConstruction();
			// New objects get the working date here, so the MinValue check in OnSaving only
			// applies if the date was cleared afterwards.
			DocDate = AppData.WorkingDate;
			Descriptions.SetDefaultDescription(this, "Description");
		}
		public void ArrangeDetailsPosition() {
			// Renumbers from 1 with the largest DebitLocal first and ties broken by larger
			// CreditLocal. Debit lines come first, then credit-only lines ordered by credit
			// amount.
			var rows = Details.OrderByDescending(o => o.DebitLocal).ThenByDescending(o => o.CreditLocal).ToArray();
			for (int i = 0; i < rows.Length; i++) {
				rows[i].Pos = i + 1;
			}
		}
		[VisibleInListView(false)]
		[XafDisplayName("Tax Inclusive")]
		[ImmediatePostData()]
		[SysaVelMultipleModuleMember(ModuleValue.FunderMS, ModuleValue2.ExchangeDistribution)]
		[ExcelTemplateMember]
		public bool IsTaxInclusive {
			get { return _IsTaxInclusive; }
			set { SetPropertyValue("IsTaxInclusive", ref _IsTaxInclusive, value); }
		}
		#region IGLPosting
		Guid IGLPostingHistory.GetGLPostingDocumentId() {
			return Id;
		}
		string IObjectStatus.GetObjectStatus() {
			List<string> status = CollectObjectStatus();
			return String.Join(", ", status.ToArray());
		}
		/// <summary>
		/// Only a Cancelled entry is produced here, so GetObjectStatus returns an empty string for
		/// an uncancelled document.
		/// </summary>
		protected virtual List<string> CollectObjectStatus() {
			List<string> status = new List<string>();
			if (IsCancelled) status.Add(CaptionHelper.GetDisplayText(ObjectStatus.Cancelled));
			return status;
		}
		bool ITaxableDoc.IsTaxable() {
			// The document counts as taxable when at least one detail has a TaxCode.
			return Details.Where(o => o.TaxCode != null).Count() > 0;
		}
		IEnumerable<IAccountDetailItem> IGLPosting.DetailItems {
			get {
				return ((IEnumerable<IAccountDetailItem>)Details);
			}
		}
		void IGLPosting.OnCollectGLPostingItems(CollectGLPostingItemsArguments args) {
			CollectGLPostingItems(args);
		}

		#region IAccountDoc

		/// <summary>
		/// Fixed header values: local currency at rate 1, no header account or dimensions, and zero
		/// totals. Posting amounts come from the detail items instead.
		/// </summary>
		DRCR IAccountDoc.DRCR => DRCR.CR;
		string IAccountDoc.JournalType { get { return "FAA"; } }
		TranxType IAccountDoc.TransactionType { get { return TranxType.GL; } }
		string IReferenceSimple.ReferenceNo { get { return null; } }
		Currencies IAccountDoc.Currency { get { return Currencies.GetLocalCurrency(Session); } }
		decimal IAccountDoc.CurrencyRate { get { return 1m; } }
		Project IAccountDoc.Project { get { return null; } }
		Department IAccountDoc.Department { get { return null; } }
		CostCentre IAccountDoc.CostCentre { get { return null; } }
		GLAccount IAccountDoc.GLAccount { get { return null; } }
		decimal IAccountDoc.TotalAmount { get { return 0m; } }
		decimal IAccountDoc.TotalAmountLocal { get { return 0m; } }
		decimal ITaxableAccountDoc.SubtotalAmount { get { return 0m; } }
		decimal ITaxableAccountDoc.SubtotalAmountLocal { get { return 0m; } }
		decimal ITaxableAccountDoc.TaxTotalAmount { get { return 0m; } }
		decimal ITaxableAccountDoc.TaxTotalAmountLocal { get { return 0m; } }
		decimal ITaxableAccountDoc.NetTotalAmount { get { return 0m; } }
		decimal ITaxableAccountDoc.NetTotalAmountLocal { get { return 0m; } }
		decimal IAccountDoc.TotalLocalOneCentsDiff { get { return 0m; } }

		#endregion
		protected override IList DetailsCollection { get { return Details; } }

		#endregion
		#region IUniqueKey
		string IUniqueKey.GetCurrentCode() {
			return DocCode;
		}
		void IUniqueKey.GetNextCode() {
			DocCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DocDate);
		}
		string IUniqueKey.TableName => "ForeignAccAdjustment";

		string IUniqueKey.DocCodeColumnName =>"DocCode";

		string IUniqueKey.DocCodePropertyName => "DocCode";

		#endregion
		private DateTime _TaxDate;
		[DbType("date")]
		[RuleTaxableDate()]
		[VisibleInListView(false)]
		[VisibleInDetailView(false)]
		[ExcelTemplateMember]
		[NonCloneable()]
		public DateTime TaxDate {
			get { return _TaxDate; }
			set { SetPropertyValue("TaxDate", ref _TaxDate, value); }
		}

		/// <summary>
		/// Not a pure read: each evaluation may add a cent to a detail's tax amount through
		/// DoAdjustment.
		/// </summary>
		[NonPersistent]
		[VisibleInListView(false)]
		[VisibleInDetailView(false)]
		public bool isDebitCreditEqual {
			get {
				DoAdjustment();
				return TotalDebit == TotalCredit;
			}
		}
		/// <summary>
		/// Runs only when the owner's runtime type is exactly this class, and it replaces any items
		/// already collected. Lines with neither an account nor a description are skipped. Amounts
		/// are signed, with debits positive and credits negative: DebitLocal 250 gives 250 and
		/// CreditLocal 80 gives -80. Withholding tax is added to the net amount only when the
		/// country code is PH.
		/// </summary>
		protected virtual void CollectGLPostingItems(CollectGLPostingItemsArguments args) {
			var list = args.PostingItems;
			if (args.Owner.GetType() == typeof(ForeignAccountAdjustment)) {
				list.Clear();
				var lastRemarks = string.Empty;
				var taxList = new List<TaxableAccountDetailItem>();
				// Lines are visited from the highest Pos down. This order decides which account
				// line receives the remarks collected in the second pass.
				foreach (ForeignAccountAdjustmentDetail d in (IEnumerable<ForeignAccountAdjustmentDetail>)Details.OrderByDescending(o => o.Pos)) {
					decimal wTaxDebit = decimal.Zero, wTaxCredit = decimal.Zero;
					if (GlobalData.CountryCode == "PH") {
						wTaxDebit = d.WTaxDebit;
						wTaxCredit = d.WTaxCredit;
					}
					if (d.GLAccount == null && string.IsNullOrEmpty(d.Description)) continue;
					taxList.Add(new TaxableAccountDetailItem(d.Id) {
						Doc = this,
						Description = d.Description,
						DetailDescription = d != null ? ((IGLPostingDetailDescription)d).DetailDescription : string.Empty,
						ReferenceNo = d.ReferenceNo,
						Department = d.Department,
						CostCentre = d.CostCentre,
						Project = d.Project,
						GLAccount = d.GLAccount,
						TaxCode = d.ServiceTaxCode ?? d.TaxCode,
						TaxRate = d.TaxRate,
						TaxClass = d.TaxClass,
						TaxClassValue = d.TaxClassValue,
						TaxClassValueRef = d.TaxClassValueRef,
						IsTaxInclusive = d.IsTaxInclusive,
						AmountLocal = d.CreditLocal == decimal.Zero ? d.DebitLocal : -d.CreditLocal,
						SubAmountLocal = d.CreditLocal == decimal.Zero ? d.DebitLocal : -d.CreditLocal,
						TaxAmountLocal = d.TaxCreditLocal == decimal.Zero ? d.TaxDebitLocal : -d.TaxCreditLocal,
						NetAmountLocal = d.NetCreditLocal == decimal.Zero ?
							d.NetDebitLocal + wTaxDebit : -d.NetCreditLocal - wTaxCredit,
						TaxExclusiveAmountLocal =
							d.TaxExclusiveCreditLocal == decimal.Zero ? d.TaxExclusiveDebitLocal : -d.TaxExclusiveCreditLocal,
						GroupPosting = false
					});

				}
				// Description-only lines are still posted, and their text is appended to the next
				// account line in the list. With pos 4 "n1", pos 3 "n2" and pos 2 "Cash", remarks
				// become ", n1" and then ", n2, n1", so pos 2 reads "Cash, n2, n1". Remarks after
				// the last account line are attached to nothing.
				foreach (TaxableAccountDetailItem item in taxList) {
					if (item.GLAccount == null) {
						lastRemarks = lastRemarks.Insert(0, ", " + item.Description);
					}
					else {
						item.Description += lastRemarks;
						lastRemarks = string.Empty;
					}
					list.Add(item);
				}
			}
		}
		/// <summary>
		/// Acts only when the difference is exactly ±0.01. For debit 100.01 and credit 100.00,
		/// amount is 0.01, so the last credit line's TaxCreditLocal rises by 0.01. For amount
		/// -0.01, the last debit line's TaxDebitLocal rises by 0.01 through the subtraction. That
		/// line's other calculated fields are then recomputed, followed by the header totals.
		/// </summary>
		public void DoAdjustment() {
			var amount = TotalDebit - TotalCredit;
			if(Math.Abs(amount) == 0.01M) {
				if (amount > decimal.Zero) {
					Details.Where(o => o.CreditLocal > decimal.Zero).LastOrDefault().TaxCreditLocal += amount;
					RecalculateAmountsByAdjustment(Details.Where(o => o.CreditLocal > decimal.Zero).LastOrDefault(), "TaxCreditLocal");
				}else {
					Details.Where(o => o.DebitLocal > decimal.Zero).LastOrDefault().TaxDebitLocal -= amount;
					RecalculateAmountsByAdjustment(Details.Where(o => o.DebitLocal > decimal.Zero).LastOrDefault(), "TaxDebitLocal");
				}
				RecalculateAmountsByAdjustment(this);
			}
		}
		/// <summary>
		/// Recomputes every calculator registered for the target's exact runtime type except the
		/// named members. Excluding TaxCreditLocal keeps the cent just added from being
		/// recalculated away. Names are split on commas without trimming, so a spaced list would
		/// not match.
		/// </summary>
		private void RecalculateAmountsByAdjustment(IXPSimpleObject targetObject, string excludedProperties = "") {
			if (targetObject == null) return;
			var evals = new List<IEvaluateExpression>();
			var ti = XafTypesInfo.Instance.FindTypeInfo(targetObject.GetType());
			evals.AddRange(EvaluateExpressionHelper.CollectCalculators(ti));

			foreach (IEvaluateExpression evalExp in evals) {
				if (targetObject.GetType() == evalExp.TypeInfo.Type) {
					if (!excludedProperties.Split(',').Contains(evalExp.MemberInfo.Name))
						evalExp.Update(targetObject);
				}
			}
		}
  #region IMasterProject
  Project IMasterProject.Project => Project;

  /// <summary>
  /// Returns a new array of the current details rather than the live collection.
  /// </summary>
  IList<IDetailProject> IMasterProject.Details => Details.ToArray();
  #endregion
	}
}
