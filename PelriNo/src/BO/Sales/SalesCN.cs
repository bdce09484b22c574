/*
 * Defines the persisted sales credit note document: header fields, aggregated detail lines and
 * approval rows, and a mirror record in the AR credit note table. OnChanged cascades defaults when
 * the debtor, date, rate or net total changes, and keeps knockoff matches and forex posting dates
 * in step. OnSaving fills posting accounts and the document code, syncs and, for cancelled notes,
 * clears knockoff matches, then posts to ARCN; OnSaved regenerates knockoff info on that ARCN in
 * its own unit of work. Knockoff state lives in a lazily built ARMatch wrapper over MatchedData
 * rows whose PaymentId equals this Id. Deleting removes the ARCN, stock-in serial numbers and
 * matched rows, and explicit interface members expose the same fields to stock, GL, project,
 * recurring, email and unique-key services.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.ConditionalAppearance;
using PelriNo.BO.Base;
using PelriNo.Sys;
using PelriNo.ValidationRules;
using SYSAVEL.ERP.Sys.Plugin.Base;
namespace PelriNo.BO.Sales
{
    /// <summary>
    /// The inverted RuleObjectExists fails validation when another ARCN (different Id) already uses
    /// this CNCode as DocCode, and empty codes are skipped. The Appearance rule locks every item,
    /// plus approvals and notes, once HasApproved is true.
    /// </summary>
    [SysaVelModule(ModuleValue.SQ)]
	[SysaVelStarterPackModuleAttribute("")]
	[NavigationItem("Sales"), VisibleInReports()]
	[System.ComponentModel.DisplayName("Sales Credit Notes"), ImageName("BO_Note")]
	[FriendlyKeyProperty("CNCode"), XafDefaultProperty("CNCode")]
	[ModelDefault("IsCloneable", "true")]
	[DefaultClassOptions]
	[PelriNo.Sys.Security.SalesPermissions]
	[PelriNo.Sys.Security.ManagerPermissions("Navigate;Read")]
	[RuleObjectExists("Id != '@This.Id' And DocCode = '@This.CNCode'",
		InvertResult = true,
		SkipNullOrEmptyValues = true,
		CustomMessageTemplate = "Customer Credit Note '{CNCode}' already exists.",
		LooksFor = typeof(AR.ARCN))]
	[Appearance("HasApproved", "HasApproved = true", TargetItems = "*;SalesCNApprovalsCollection;Notes",
	Enabled = false)]
	[ListViewFilter("All", "")]
	[ListViewFilter("Today", "[CNDate] = LocalDateTimeToday()")]
	[ListViewFilter("This week", "[CNDate] >= LocalDateTimeThisWeek() AND [CNDate] < LocalDateTimeNextWeek()")]
	[ListViewFilter("This month", "[CNDate] >= LocalDateTimeThisMonth() AND [CNDate] < LocalDateTimeNextMonth()")]
	[Attributes.OnlineVideo(typeof(SalesCN))]
	public class SalesCN : SalesBaseObject, IDocBase, IDocDate, Common.IUserDefineField,
		IStockDocBase, ISupportStockPosting, Interfaces.IGLPostingHistory, IMultiLocation, ICancellable,
		Interfaces.IPayment, Interfaces.IKnockoffObject, ITaxableAccountDoc, IReferenceSimple, Interfaces.IMasterProject,
		Interfaces.IMasterCostCentre, Common.ISerialNumberDoc, Common.ISerialNumberDocStockIn,
		Interfaces.ITaxableDoc, Interfaces.IMasterLocation, ISupportDocBase,
		Interfaces.IBillingApprovalControl, Interfaces.IRecurring, Interfaces.IARKnockoffPayment, Interfaces.IKnockoffPayment,
		Interfaces.ISupportBatchEmail, Interfaces.ISupportGroupFooter, Interfaces.IUniqueKey, Interfaces.IDeferredVAT,
        Interfaces.IAfterKnockoffControl
	{
        // Holds the CNDate an existing document had before its first date edit in this session; it
        // stays MinValue for new objects and is only set from OnChanged.
        [NonPersistent, Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;
		// Cache passed by ref to CanComputePoints, so a point setting found on one ComputePoints
		// read can be reused on later reads.
		PointManagement.PointSetting pointSetting = null;

		public SalesCN(Session session) : base(session) { }
		// Tells the base class which property is the document date and which collection holds the
		// lines.
		protected override string DocDatePropertyName { get { return "CNDate"; } }
		protected override System.Collections.IList DetailsCollection
		{ get { return SalesCNDetailsCollection; } }

		public override void AfterConstruction()
		{
			base.AfterConstruction();
		}

		protected override void OnChanged(string propertyName, object oldValue, object newValue)
		{
			base.OnChanged(propertyName, oldValue, newValue);

			// While loading, copies the persisted ReferenceNo into the non-persistent
			// SalesInvReferenceNo so the editor shows it; user edits flow back the other way
			// further down.
			if (IsLoading) SalesInvReferenceNo = ReferenceNo;

			if (!IsLoading && !IsSaving)
			{
				#region Default Strong Entity Field
				if (propertyName == nameof(Debtor) || propertyName == nameof(CNDate))
				{
					// Captures only the first change: if the date is edited twice, the value from
					// before the first edit is kept, not the intermediate one.
					if (!IsNew && DefaultTransactionDate == DateTime.MinValue && propertyName == nameof(CNDate)) DefaultTransactionDate = (DateTime)oldValue;

					if (propertyName == nameof(Debtor))
					{
						// A debtor change resets currency, salesperson and both rates; with no
						// debtor it falls back to the local currency and the default salesperson.
						// Currency must be non-null here because its default rates are read next.
						Currency = Debtor == null ? Maint.Currencies.GetLocalCurrency(Session) : Debtor.Currency;
						SalesPerson = Debtor == null ? AR.SalesPersons.GetDefault(Session) : Debtor.SalesPerson;
						CurrencyRate = Currency.DefaultSalesRate;
						ReverseRate = Currency.DefaultSalesReverseRate;
					}

					// Returning here also skips the CNDate forex update and the ARMatch sync below
					// whenever Debtor or CNDate changes while no debtor is set.
					if (Debtor == null) return;
					var isNew = Session.IsNewObject(this);
					// Only new foreign-currency documents with a real date take the period rate; a
					// result of 0 or less means no rate was found, so the default sales rate
					// stays.
					if (isNew && Currency.IsForeign && !IsLoading && !IsSaving && CNDate != DateTime.MinValue) // Foreign Currency
					{
						var rate = Maint.Currencies.GetSalesCurrencyRateByPeriod(Session, Currency.Id, CNDate);
						if (rate > 0) CurrencyRate = rate;
					};
					// Deferred VAT follows the debtor only on new documents, so existing notes
					// keep their stored flag when the debtor is swapped.
					if (isNew && propertyName == nameof(Debtor)) IsDeferredVAT = Debtor.IsDeferredVAT;
				}
				else if (propertyName == "CurrencyRate")
				{
					// Local amounts of knockoff items depend on the rate, so every match is
					// recalculated.
					ARMatch.RematchAll();
				}
				else if (propertyName == "SalesInvReferenceNo") ReferenceNo = SalesInvReferenceNo;

				if (propertyName == "CNDate")
				{
					if (!Session.IsNewObject(this) && Currency != null && Currency.IsForeign)
					{
						// On a saved foreign-currency note, matched rows whose local payment
						// differs from the local pay-for amount carry a forex difference; their
						// ForexPostingDate moves with the new date. QueryInTransaction also sees
						// uncommitted changes in this session.
						foreach (var o in Session.QueryInTransaction<AR.ARMatchedData>().Where(o => o.PaymentId == Id && o.PaymentLocal != o.PayForAmountLocal).ToArray())
						{
							o.ForexPostingDate = CNDate;
						}
					}
				}

				if (propertyName == "NetTotalAmount")
				{
					// Rematches against the new total, then raises UnmatchAmount because its
					// calculated value only lists NetTotalAmount as a dependency.
					ARMatch.RematchAll();
					RaisePropertyChangedEvent("UnmatchAmount");
				}

				// Syncs only when the wrapper already exists, so the matched rows keep the current
				// Id, code and date.
				if (_ARMatch != null && (propertyName == "Id" || propertyName == "CNCode" || propertyName == "CNDate"))
				{
					_ARMatch.SyncMatchedData();
				}
				#endregion

			}
		}

		protected override void OnSaving()
		{
			// Runs only for a live object in the root object space, so nested child views do not
			// generate codes or post to ARCN.
			if (!Session.IsObjectMarkedDeleted(this) && Helpers.ObjectSpaceHelper.IsRoot(this))
			{
				foreach (SalesCNDetails dtl in this.SalesCNDetailsCollection)
				{
					if (dtl.Stock != null)
					{
						// Only lines that carry a stock item get default posting accounts.
						dtl.SetDefaultPostingAcount();
					}
				}

				if (string.IsNullOrEmpty(this.CNCode))
				{
					// The code is generated before syncing and posting so the matched rows and the
					// ARCN both receive the final code.
					this.CNCode = Helpers.AutoCodeGenerator.GenerateNextDocCode(Session, this.ClassInfo, CNDate, Project);
				}

				if (_ARMatch != null)
				{
					_ARMatch.SyncMatchedData();
				}

				if (this.IsCancelled)
				{
					// A cancelled note releases every knockoff allocation, so it no longer offsets
					// any invoice; IsCancelMatched warns about this beforehand.
					foreach (KnockoffDetailItem m in this.ARMatch.KnockoffItems)
					{
						m.ClearMatch();
					}
				}

                // Posting to ARCN comes last, after the code, accounts and matches are settled.
                Helpers.InheritanceHelper.PostSalesCNToARCN(this);
			}

			base.OnSaving();
		}

		protected override void OnSaved()
		{
            // A separate UnitOfWork loads the ARCN that shares this Id, regenerates its knockoff
            // info and commits on its own; SingleOrDefault throws if more than one row matches.
            using (var uow = new UnitOfWork())
            {
                var arcn = uow.QueryInTransaction<PelriNo.BO.AR.ARCN>().Where(o => o.Id == this.Id).SingleOrDefault();
                if (arcn != null)
                {
                    arcn.GenerateCNKnockoffServicesInfo(true);
                    uow.CommitChanges();
                }
            }
            if (_ARMatch != null)
			{
				// Refreshes knockoff data only outside a nested unit of work, matching the rule
				// used when ARMatch is first built.
				if (!(Session is NestedUnitOfWork)) _ARMatch.RefreshData();
			}
			base.OnSaved();
		}
		protected override void OnLoaded()
		{
			if (_ARMatch != null)
			{
				_ARMatch.RefreshData();
			}
			base.OnLoaded();
		}
		protected override void OnDeleting()
		{
			// The ARCN uses the same key as this note, so it is looked up by Id and deleted with
			// it.
			AR.ARCN recvObj = Session.GetObjectByKey<AR.ARCN>(this.Id);
			if (recvObj != null)
				recvObj.Delete();

			// Stock-in serial numbers are linked by DocId; an empty Id means nothing was ever
			// saved, so the query is skipped.
			if (this.Id != Guid.Empty)
			{
				XPCollection<SerialNumber.StockInSerialNo> stockInSerialNos = new XPCollection<SerialNumber.StockInSerialNo>(Session,
					new BinaryOperator("DocId", this.Id));

				Session.Delete(stockInSerialNos);
			}

			base.OnDeleting();
		}

		protected override void OnDeleted()
		{
			//Delete All Matched Data

			XPCollection<AR.ARMatchedData> mdtls = new XPCollection<AR.ARMatchedData>(this.Session, new BinaryOperator("PaymentId", this.Id));

			// Matched rows are found by PaymentId equal to this Id, the same key MatchedData uses.
			Session.Delete(mdtls);
			base.OnDeleted();
		}

		string IDocBase.DocCode
		{
			get { return CNCode; }
		}
		DateTime IDocDate.DocDate
		{
			get { return CNDate; }
			set { CNDate = value; }
		}
		string IDocBase.Description
		{
			// The document description shown to generic document services is the debtor name.
			get { return DebtorName; }
		}

		// Unique index, at most 30 characters; NonCloneable means a cloned note starts without a
		// code and gets a new one on save.
		[Indexed(Name = "UQ_SalesCN_CNCode", Unique = true), Size(30)]
		[DevExpress.Persistent.Base.EditorAlias("SysaVelAutoCodeEditor")]
		[NonCloneable]
		[ImmediatePostData]
		[Common.AutoDocCode(CodeField = "CNCode", DateField = "CNDate", TableName = "ARCN", ProjectField = "Project")]
		[Attributes.ExcelTemplateMember]
		[DevExpress.Xpo.DisplayName("CN #")]
		public string CNCode
		{
			get { return fCNCode; }
			set { SetPropertyValue<string>("CNCode", ref fCNCode, value); }
		}
		// Posting period and cutoff rules validate the date; NonCloneable makes clones start
		// without a date.
		[VisibleInLookupListView(true)]
		[RulePostingPeriod]
		[RuleCutoffDate]
		[NonCloneable]
		[ImmediatePostData]
		[EditorAlias("DocDatePropertyEditor")]
		[DevExpress.Xpo.DisplayName("Date")]
		[Attributes.ExcelTemplateMember]
		public DateTime CNDate
		{
			get { return fCNDate; }
			set { SetPropertyValue<DateTime>("CNDate", ref fCNDate, value); }
		}
		private string fCNCode;
		private DateTime fCNDate;

		private string _Reason;
		[Attributes.ExcelTemplateMember]
		[EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
		public string Reason
		{
			get { return _Reason; }
			set { SetPropertyValue("Reason", ref _Reason, value); }
		}

		#region non-peristenter
        [NonPersistent, VisibleInListView(false)]
        public string KnockOffItemsInfo
        {
            get
            {
                // Joins one "code (date) " entry per matched row with ", "; for rows A and B this
                // gives "A (dateA) , B (dateB) ", keeping the trailing spaces from the format.
                var list = MatchedData.Select(dtl =>
                                                string.Format("{0} ({1}) ", dtl.PayForCode,
                                                                            dtl.PayForDocDate.ToShortDateString())).ToArray();
                return string.Join(", ", list);
            }
        }
        private AR.ARKnockoff _ARMatch;
        [EditorAlias("DetailProperty"), NonPersistent, VisibleInListView(false)]
		public AR.ARKnockoff ARMatch
		{
			get
			{
				if (_ARMatch == null)
				{
					// Built once over MatchedData and cached in _ARMatch; data is loaded
					// immediately only outside a nested unit of work.
					_ARMatch = new AR.ARKnockoff(this, MatchedData);
					if (!(Session is NestedUnitOfWork)) _ARMatch.RefreshData();
				}
				return _ARMatch;
			}
		}

		private XPCollection<AR.ARMatchedData> _MatchedData;
		[VisibleInListView(false), VisibleInDetailView(false)]
		[PelriNo.Sys.Attributes.SerializationStrategy(PelriNo.Sys.SerializeStrategy.DeleteAll)]
		public XPCollection<AR.ARMatchedData> MatchedData
		{
			get
			{
				// Created on first read with criteria PaymentId = Id and reused afterwards.
				if (_MatchedData == null)
					_MatchedData = new XPCollection<AR.ARMatchedData>(Session,
						new BinaryOperator("PaymentId", this.Id));
				return _MatchedData;
			}
		}
		#endregion

		#region Association
		[Association("SalesCNDetailsReferencesSalesCN"), Aggregated]
		[Attributes.ExcelTemplateMember]
		public XPCollection<SalesCNDetails> SalesCNDetailsCollection
		{
			get { return GetCollection<SalesCNDetails>("SalesCNDetailsCollection"); }
		}
		#endregion


		#region IStockDoc
		public Common.TableType[] TableTypes()
		{
			// Stock services treat the header and detail tables as one document.
			return new Common.TableType[] { Common.TableType.SalesCN, Common.TableType.SalesCNDetails };
		}

		IList<IStockTransactionItem> ISupportStockPosting.GetStockPosting()
		{
			// Lines without stock, without UOM or with zero quantity are left out of stock
			// posting.
			return (from o in SalesCNDetailsCollection
					where o.Stock != null && o.UOM != null && o.Qty != 0
					select o).ToArray();
		}

		Guid Interfaces.IGLPostingHistory.GetGLPostingDocumentId()
		{
			return Id;
		}
		protected override IInventoryDetailItem[] GetInventoryDetailItems()
		{
			var itms = (from o in SalesCNDetailsCollection
						select o).ToArray();
			return itms;
		}
		protected override ICollection<IStockSalesItem> GetStockSalesItems()
		{
			return SalesCNDetailsCollection.ToArray();
		}
		GL.GLAccount Interfaces.IKnockoffObject.KnockoffAccount
		{
			get
			{
				// Knockoff and account postings use the debtor's GL account, and null when no
				// debtor is set.
				if (Debtor != null) return Debtor.GLAccount;
				else return null;
			}
		}

		Guid Interfaces.IKnockoffObject.KnockoffRefId
		{
			get { return Id; }
		}

		IAccountDoc Interfaces.IKnockoffObject.Doc
		{
			get { return this; }
		}

		// Knockoff works on the outstanding due amounts, not on the net total.
		decimal Interfaces.IKnockoffObject.Amount
		{ get { return DueAmount; } }
		decimal Interfaces.IKnockoffObject.AmountLocal
		{ get { return DueAmountLocal; } }
		#endregion

		#region IAccountDoc
		// Posted as journal type "CN" in the AR ledger on the credit side.
		string IAccountDoc.JournalType { get { return "CN"; } }
		Common.TranxType IAccountDoc.TransactionType
		{ get { return Common.TranxType.AR; } }
		GL.GLAccount IAccountDoc.GLAccount
		{
			get
			{
				if (Debtor == null) return null;
				else return Debtor.GLAccount;
			}
		}
		Common.DRCR IAccountDoc.DRCR
		{
			get { return Common.DRCR.CR; }
		}
		#endregion

		// Cancel
		[NonPersistent, Browsable(false)]
		[RuleFromBoolProperty(CustomMessageTemplate = "Credit Note is already knocked-off. Cancel this receipt will clear all knock-off items", ResultType=ValidationResultType.Warning)]
		public Boolean IsCancelMatched
		{
			get
			{
				if (IsCancelled)
				{
					// False only when the note is cancelled and some knockoff item still has a
					// positive payment, which triggers the warning rule above.
					KnockoffDetailItem item = ARMatch.KnockoffItems.Where(o => o.Payment > 0).FirstOrDefault();
					if (item == null)
						return true;
					else
						return false;
				}
				return true;
			}
		}
		// Project Start
		Others.Project Interfaces.IMasterProject.Project { get { return Project; } }
		IList<Interfaces.IDetailProject> Interfaces.IMasterProject.Details { get { return SalesCNDetailsCollection.ToArray(); } }
		// Project End

		// Costing Start
		CostCentre Interfaces.IMasterCostCentre.CostCentre { get { return CostCentre; } }
		IList<Interfaces.IDetailCostCentre> Interfaces.IMasterCostCentre.Details { get { return SalesCNDetailsCollection.ToArray(); } }
		// Costing End

		// Location Start
		PelriNo.BO.Stock.StockLocations Interfaces.IMasterLocation.Location { get { return StockLocation; } }
		IList<Interfaces.IDetailLocation> Interfaces.IMasterLocation.Details { get { return SalesCNDetailsCollection.ToArray(); } }
		// Location End
		// Serial Number Start
		public IList<Common.ISerialNumber> SerialNumbers
		{
			get
			{
				if (SalesCNDetailsCollection != null)
				{
					// Each detail line is exposed as a serial-number item; null is returned only
					// when the collection itself is null.
					var obj = SalesCNDetailsCollection.Select(o => o).ToList<Common.ISerialNumber>();
					return obj;
				}
				return null;
			}
		}
		// Serial Number End


		protected decimal MatchedAmount
		{
			// Sum of Payment over matched rows, used in the UnmatchAmount formula.
			get { return MatchedData.Sum(o => o.Payment); }
		}

		private decimal _UnmatchAmount;
		// Example: NetTotalAmount 1000 plus RoundingAdjustment 0.02 minus MatchedAmount 600 gives
		// 400.02.
		[ImmediatePostData, XafDisplayName("Unmatched Amount"), VisibleInListView(false)]
		[ModelDefault("AllowEdit", "false"), CalculatedValue(typeof(Calculators.CurrencyCalculator), "NetTotalAmount + RoundingAdjustment - MatchedAmount", Dependencies = "NetTotalAmount")]
		public decimal UnmatchAmount
		{
			get { return _UnmatchAmount; }
			set { SetPropertyValue<decimal>("UnmatchAmount", ref _UnmatchAmount, value); }
		}

		bool Interfaces.ITaxableDoc.IsTaxable()
		{
			// The note counts as taxable when at least one line has a tax code.
			return SalesCNDetailsCollection.Where(o => o.TaxCode != null).Count() > 0;
		}

        #region User Define Fields
        [Browsable(false)]
        public string RequestByUserId
        {
            get
            {
                // Returns the first creator id found in DocumentInfo, and null when the object is
                // invalidated or no entry has one.
                if (!IsInvalidated) return DocumentInfo?.Where(o => !string.IsNullOrEmpty(o.FirstCreatedUserId)).FirstOrDefault()?.FirstCreatedUserId;
                return null;
            }
        }
        #endregion

        #region Approval Process
        [VisibleInDetailView(false), VisibleInListView(false)]
		[ModelDefault("AllowEdit", "False"), Attributes.ExcelTemplateMember]
		public bool IsApproved
		{
			get { return fIsApproved; }
			set { SetPropertyValue<bool>("IsApproved", ref fIsApproved, value); }
		}
		private bool fIsApproved;

		[Browsable(false), NonPersistent]
		public decimal? ApprovedTotalAmount
		{
			get
			{
				// Null unless the approval module is enabled and some approval row has a nonzero
				// limit. Otherwise it sums the limits of approved rows: limits 5000 (approved) and
				// 20000 (pending) give 5000.
				if (SalesCNApprovalsCollection != null
					&& SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BillingApprovalControl, ModuleType.PL)
					&& SalesCNApprovalsCollection.Where(a => a.MaxAmountLimit != 0).Any())
					return SalesCNApprovalsCollection
						.Where(o => o.IsApproved == true)
						.Sum(o => o.MaxAmountLimit);
				else return null;
			}
		}

		[VisibleInDetailView(false), VisibleInListView(false), NonPersistent]
		public bool HasApproved
		{
			get
			{
				// True as soon as one approval row is approved, with the module enabled; this
				// drives the Appearance lock on the whole document.
				if (SalesCNApprovalsCollection != null
					&& SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BillingApprovalControl, ModuleType.PL))
				{
					foreach (var item in SalesCNApprovalsCollection)
					{
						if (item.IsApproved)
							return true;
					}
				}
				return false;
			}
		}

		[VisibleInDetailView(false), VisibleInListView(false), NonPersistent]
		public bool HasRejected
		{
			get
			{
				// Mirrors HasApproved but looks for any rejected approval row.
				if (SalesCNApprovalsCollection != null
					&& SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BillingApprovalControl, ModuleType.PL))
				{
					foreach (var item in SalesCNApprovalsCollection)
					{
						if (item.IsRejected)
							return true;
					}
				}
				return false;
			}
		}

		// A persistent alias over HasRejected, so rejection status can be used in criteria and
		// filters.
		[PersistentAlias("HasRejected"), Browsable(false)]
		public bool IsRejected { get { return (bool)EvaluateAlias("IsRejected"); } }

		[Association("SalesCNApprovalsReferencesSalesCN"), Aggregated, NonCloneable]
		[SysaVelModule2Member(ModuleValue2.BillingApprovalControl)]
		public XPCollection<BillingApprovalControl.SalesCNApprovals> SalesCNApprovalsCollection
		{
			get { return GetCollection<BillingApprovalControl.SalesCNApprovals>("SalesCNApprovalsCollection"); }
		}

		IEnumerable<Interfaces.IBillingApprovalProcess> Interfaces.IBillingApprovalControl.ApprovalDetails
		{
			get { return SalesCNApprovalsCollection; }
		}

		void Interfaces.IBillingApprovalControl.GetDefaultApprover()
		{
			// Default approvers are loaded only when the note has no approval rows yet, so
			// existing rows are never duplicated.
			if (SalesCNApprovalsCollection.Count == 0)
			{
				// Ranks approvers per level and table with the default approver first, then by
				// user id, keeps rank 1 for the given table id and orders by level, giving one
				// approver per level unless ranks tie.
				string queryString = "SELECT Level, ApproverUserID, MaxAmountLimit, Rank FROM " +
									 "(SELECT RANK() over (Partition By BA.LEVEL, BA.TableId ORDER BY IsDefaultApprover desc, ApproverUserId) 'Rank', " +
									 "BAD.ApproverUserId, BA.LEVEL, BA.TableId, BA.MaxAmountLimit FROM BillingApprovalDetails BAD JOIN BillingApprovals BA ON BA.Id = BAD.BillingApprovalId) Approver " +
									 "WHERE Rank = 1 AND TableId = {0} Order By Level";

				DevExpress.Xpo.DB.SelectedData ApprovalDetails =
					Session.ExecuteQuery(string.Format(queryString, "69"));

				Guid userid = Guid.Empty;
				BillingApprovalControl.SalesCNApprovals dtl = null;
				foreach (var key in ApprovalDetails.ResultSet[0].Rows)
				{
					// Values are read by column position: 0 level, 1 approver id, 2 limit. An
					// unparsable id becomes Guid.Empty and an unparsable limit becomes 0.
					Guid.TryParse(key.Values[1].ToString(), out userid);

					decimal amt; amt = 0;
					decimal.TryParse(key.Values[2].ToString(), out amt);

					dtl = new BillingApprovalControl.SalesCNApprovals(Session, userid);
					// Level is unboxed directly, so the column must come back as an int.
					dtl.Level = (int)key.Values[0];
					dtl.MaxAmountLimit = amt;
					SalesCNApprovalsCollection.Add(dtl);
				}
			}
		}
		#endregion

		[NonPersistent]
		[Size(50), EditorAlias("SalesCNReferenceNoPropertyEditor")]
		public string SalesInvReferenceNo
		{
			get { return fSalesInvReferenceNo; }
			set { SetPropertyValue<string>("SalesInvReferenceNo", ref fSalesInvReferenceNo, value); }
		}
		private string fSalesInvReferenceNo;

		#region IRecurring Members
		// Recurring generation can overwrite the code and date of the generated copy through these
		// setters.
		string Interfaces.IRecurring.DocCode
		{
			get { return CNCode; }
			set { CNCode = value; }
		}

		decimal Interfaces.IRecurring.Amount
		{
			// Recurring amounts use the net total, not the due amount used for knockoff.
			get { return NetTotalAmount; }
		}

		DateTime Interfaces.IRecurring.DocDate
		{
			get { return CNDate; }
			set { CNDate = value; }
		}
		#endregion

		#region IARKnockoffPayment
		Knockoff Interfaces.IKnockoffPayment.KnockoffObj
		{
			// Payment knockoff services work through the same cached ARMatch wrapper.
			get { return ARMatch; }
		}

		#endregion

		#region ISupportBatchEmail
		Interfaces.ICompany Interfaces.ISupportBatchEmail.Company
		{ get { return Debtor; } }
		string Interfaces.ISupportBatchEmail.Code
		{ get { return CNCode; } }
		#endregion

		#region IAfterKnockoffControl

		// This document has no AR detail lines, so only stock-bearing detail lines are reported
		// for after-knockoff checks.
		List<BO.SharedPart.ARDocDetail> Interfaces.IAfterKnockoffControl.ARDocDetails => null;

		List<DetailBaseObject> Interfaces.IAfterKnockoffControl.StockItemDetails => SalesCNDetailsCollection?.Where(o=>o.Stock!=null).ToList<DetailBaseObject>();

		#endregion

		#region IUniqueKey
		string Interfaces.IUniqueKey.GetCurrentCode()
		{
			return CNCode;
		}

        void Interfaces.IUniqueKey.GetNextCode()
		{
			// Always generates a fresh code from date and project, replacing any existing CNCode.
			CNCode = Helpers.AutoCodeGenerator.GenerateNextDocCode(Session, this.ClassInfo, CNDate, Project);
		}

		string Interfaces.IUniqueKey.TableName => "SalesCN";

		string Interfaces.IUniqueKey.DocCodeColumnName => nameof(CNCode);

        string Interfaces.IUniqueKey.DocCodePropertyName => nameof(CNCode);
		#endregion

		#region IDeferredVAT Interfaces.IDeferredVAT
		bool _IsDeferredVAT;
		[VisibleInListView(false), ImmediatePostData]
		[Attributes.ExcelTemplateMember(Index = 30), DevExpress.Xpo.DisplayName("Deferred VAT")]
		[SysaVelModule1Member(ModuleValue.PH_DeferredVAT)]
		[PelriNo.Sys.Attributes.Country("PH")]
		public bool IsDeferredVAT
		{
			get { return _IsDeferredVAT; }
			set { SetPropertyValue(nameof(IsDeferredVAT), ref _IsDeferredVAT, value); }
		}

		// Every detail line is offered for deferred VAT handling, with no filter on tax code.
		ICollection<ITaxableAccountDetailItem> Interfaces.IDeferredVAT.TaxableDetailItems => SalesCNDetailsCollection.ToArray();
		#endregion

		#region SysaVel Point

		[NonPersistent, Browsable(false)]
		public bool ComputePoints { get { return PointManagement.PointSetting.CanComputePoints(Session, CNDate, ref pointSetting); } }

		[NonPersistent, ModelDefault("AllowEdit", "false"), SysaVelModule1Member(ModuleValue.P), VisibleInListView(false)]
		public decimal TotalPoints
		{
			get
			{
				decimal totalPoint = 0m;

				// Returns 0 when points do not apply or there are no lines; otherwise the lines'
				// TotalPoint values are summed.
				if (ComputePoints && SalesCNDetailsCollection.Count > 0)
					totalPoint = SalesCNDetailsCollection.Sum(a => a.TotalPoint);

				return totalPoint;
			}
		}
		#endregion

		// Sums the per-line local one-cent rounding differences across all detail lines.
		decimal IAccountDoc.TotalLocalOneCentsDiff { get { return DetailsCollection.Cast<IAccountDetailItem>().Sum(o => o.LocalOneCentsDiff); } }
		
        #region e-Sales
		[VisibleInListView(false), VisibleInDetailView(false), ImmediatePostData, DevExpress.Xpo.DisplayName("e-Sales")]
		[PelriNo.Sys.Attributes.Country("PH")]
		public bool IsESales
		{
			get { return _IsESales; }
			set { SetPropertyValue(nameof(IsESales), ref _IsESales, value); }
		}
        bool _IsESales;
        #endregion
    }
}
