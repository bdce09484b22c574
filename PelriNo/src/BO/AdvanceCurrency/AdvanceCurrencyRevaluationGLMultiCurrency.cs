/*
 * Builds the inputs and the filter for a general-ledger multi-currency report, and defines the row
 * type that carries its results. The parameter object holds a date range, an account range or an
 * explicit account list, and a sort choice. GetGLAccountCriteriaCore turns these into one criteria
 * over TransactionDate and GLAccount.GLAccountCode. The result class holds one row of posting
 * data: account, local and foreign debit and credit amounts, balances, document, currency and
 * project fields. Its running-balance fields are not computed anywhere in this file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.ConditionalAppearance;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using System.Linq;
using PelriNo.BO.GL;
using PelriNo.BO.Others;
using PelriNo.BO.Posting;
using PelriNo.BO.Maint;

namespace PelriNo.BO.AdvanceCurrency
{
	[NonPersistent]
	[DomainComponent]
	[NavigationItem("Currency")]
	[XafDisplayName("GL Multi Currency Report")]
	[ImageName("BO_Report")]
	[SysaVelModule(ModuleValue.Advance)]
	[Appearance("HideActions", AppearanceItemType = "Action", TargetItems = @"New;Save;SaveAndClose;Refresh;SaveAndNew;Delete;Cancel;UserViewVariants;ResetViewSettings;PreviousObject;NextObject;", Visibility = ViewItemVisibility.Hide)]
	public class AdvanceCurrencyRevaluationGLMultiCurrency : XPBaseObject, IDefaultEditMode
	{
		/// <summary>
		/// The date range starts out as the first day of the month of AppData.WorkingDate through
		/// the working date itself. A working date on the 15th of a month gives DateFrom on the 1st
		/// and DateTo on the 15th of that month.
		/// </summary>
		public AdvanceCurrencyRevaluationGLMultiCurrency(Session session)
			: base(session)
		{
			DateTime dt = AppData.WorkingDate;
			DateFrom = new DateTime(dt.Year, dt.Month, 1);
			DateTo = dt;
		}

		private DateTime _DateFrom;
		public DateTime DateFrom
		{
			get
			{
				return _DateFrom;
			}
			set
			{
				SetPropertyValue(nameof(DateFrom), ref _DateFrom, value);
			}
		}


		private DateTime _DateTo;
		public DateTime DateTo
		{
			get
			{
				return _DateTo;
			}
			set
			{
				SetPropertyValue(nameof(DateTo), ref _DateTo, value);
			}
		}

		private GLAccount _GLAccountFrom;
		[XafDisplayName("Account Code From")]
		public GLAccount GLAccountFrom
		{
			get
			{
				return _GLAccountFrom;
			}
			set
			{
				SetPropertyValue(nameof(GLAccountFrom), ref _GLAccountFrom, value);
			}
		}

		private GLAccount _GLAccountTo;
		[XafDisplayName("Account Code To")]
		public GLAccount GLAccountTo
		{
			get
			{
				return _GLAccountTo;
			}
			set
			{
				SetPropertyValue(nameof(GLAccountTo), ref _GLAccountTo, value);
			}
		}

		/// <summary>
		/// This list is read-only and is changed only in place, so unlike the other properties it
		/// raises no change notification. Whenever it has any items, the account range below is
		/// ignored.
		/// </summary>
		private List<GLAccount> _GLAccountSelection = new List<GLAccount>();
		[CollectionOperationSet(AllowAdd = true, AllowRemove = true)]
		[ToolTip("GL Account Selection")]
		public List<GLAccount> GLAccountSelection
		{
			get { return _GLAccountSelection; }
		}

		public enum Sorting
		{
			[XafDisplayName("Account No")]
			AccountNo,
			[XafDisplayName("Account Name")]
			AccountName
		}

		private Sorting _Sort = Sorting.AccountNo;
		[ImmediatePostData]
		[EditorAlias("EnumRadioGroupPropertyEditor")]
		public Sorting Sort
		{
			get
			{
				return _Sort;
			}
			set
			{
				SetPropertyValue(nameof(Sort), ref _Sort, value);
			}
		}

		/// <summary>
		/// Combines a date filter and an optional account filter into one criteria. The account
		/// filter is chosen in this order: the explicit selection first, then both bounds, then one
		/// open bound, then none.
		/// </summary>
		public CriteriaOperator GetGLAccountCriteriaCore()
		{
			List<CriteriaOperator> CriteriaGLAccount = new List<CriteriaOperator>();
			// A year at or below the threshold, which includes an unset DateTime.MinValue, is
			// replaced by a far-off bound. This way an empty date field does not narrow the range.
			DateTime _FromDate = DateFrom.Year > 1973 ? DateFrom : new DateTime(1990, 1, 1);
			DateTime _ToDate = DateTo.Year > 1973 ? DateTo : new DateTime(2999, 12, 31);
			CriteriaOperator criteriaDate = CriteriaOperator.And(
							new BinaryOperator("TransactionDate", _FromDate, BinaryOperatorType.GreaterOrEqual),
							new BinaryOperator("TransactionDate", _ToDate, BinaryOperatorType.LessOrEqual)

						);
			// Adding "earlier than _FromDate" as an alternative keeps every transaction before the
			// range as well. As a result, the date part only excludes transactions after _ToDate.
			criteriaDate = CriteriaOperator.Or(
				criteriaDate,
				new BinaryOperator("TransactionDate", _FromDate, BinaryOperatorType.Less)
			);
			CriteriaOperator criteriaAccount = null;
			// With an empty selection and both account bounds null, criteriaAccount stays null.
			// CriteriaOperator.And skips null operands, so only the date filter applies.
			if (GLAccountSelection.Count > 0)
			{
				criteriaAccount = CriteriaOperator.And(
					new InOperator("GLAccount.GLAccountCode", GLAccountSelection.Select(o => o.GLAccountCode))
				);
			}
			else if (GLAccountFrom != null && GLAccountTo != null)
			{
				// The codes are compared as strings. For example, with From "100" and To "200",
				// the code "1500" falls inside the range because it sorts between them.
				criteriaAccount = CriteriaOperator.And(
					new BinaryOperator("GLAccount.GLAccountCode", GLAccountFrom.GLAccountCode, BinaryOperatorType.GreaterOrEqual),
					new BinaryOperator("GLAccount.GLAccountCode", GLAccountTo.GLAccountCode, BinaryOperatorType.LessOrEqual)
				);
			}
			else if (GLAccountFrom == null && GLAccountTo != null)
			{
				criteriaAccount = CriteriaOperator.And(
					new BinaryOperator("GLAccount.GLAccountCode", GLAccountTo.GLAccountCode, BinaryOperatorType.LessOrEqual)
				);
			}
			else if (GLAccountTo == null && GLAccountFrom != null)
			{
				criteriaAccount = CriteriaOperator.And(
					new BinaryOperator("GLAccount.GLAccountCode", GLAccountFrom.GLAccountCode, BinaryOperatorType.GreaterOrEqual)
				);
			}
			// The list holds just this one entry, so the final And returns the same filter.
			CriteriaOperator myCriteria = CriteriaOperator.And(criteriaDate, criteriaAccount);
			CriteriaGLAccount.Add(myCriteria);
			return CriteriaOperator.And(CriteriaGLAccount);
		}
	}

	/// <summary>
	/// This is a report row, not a stored record. Its amounts are kept in local and foreign
	/// currency side by side, with CurrencyCode and CurrencyRate linking the two.
	/// </summary>
	[NonPersistent]
	[VisibleInReports]
	[XafDisplayName("GL Multi Currency With Running Balance Report")]
	[SysaVelModule(ModuleValue.Advance)]
	public class AdvanceCurrencyRevaluationGLWithRunningBalanceResult : PersistentBase
	{
		public AdvanceCurrencyRevaluationGLWithRunningBalanceResult(Session session)
			: base(session)
		{

		}

		[NonPersistent]
		public GLAccount GL { get; set; }
		
		/// <summary>
		/// Shows the code and name joined by one space. If both are null, the result is a single
		/// space.
		/// </summary>
		public string GLAccount
		{
			get 
			{
				return string.Format("{0} {1}", GLAccountCode, GLAccountName);
			}
		}
		[VisibleInListView(false)]
		public string GLAccountCode { get; set; }

		[VisibleInListView(false)]
		public string GLAccountName { get; set; }

		[VisibleInListView(false)]
		public string DRCR { get; set; }

		[XafDisplayName("From Account")]
		public string FromAccountCode { get; set; }
		public string FromAccountName { get; set; }
		public decimal DebitLocal { get; set; }
		[VisibleInListView(false)]
		public decimal DebitForeign { get; set; }
		public decimal CreditLocal { get; set; }
		[VisibleInListView(false)]
		public decimal CreditForeign { get; set; }
		[VisibleInListView(false)]
		public decimal Balance { get; set; }
		[VisibleInListView(false)]
		public decimal BalanceForeign { get; set; }

		[VisibleInListView(false)]
		public Guid DocumentId { get; set; }
		public string DocumentCode { get; set; }
		[VisibleInListView(false)]
		public DateTime DocumentDate { get; set; }
		[XafDisplayName("Date")]
		public DateTime PostingDate { get; set; }
		public string Description { get; set; }
		[VisibleInListView(false)]
		public string DetailDescription { get; set; }
		[VisibleInListView(false)]
		public string ReferenceNo { get; set; }

		[VisibleInListView(false)]
		public string CurrencyCode { get; set; }

		[VisibleInListView(false)]
		public decimal CurrencyRate { get; set; }

		[VisibleInListView(false)]
		public string DocType { get; set; }

		[NonPersistent]
		public Project Project { get; set; }
		[VisibleInListView(false)]
		public string ProjectCode { get; set; }
		[VisibleInListView(false)]
		public string ProjectName { get; set; }

		[NonPersistent]
		public DateTime TransactionDate { get; set; }

		/// <summary>
		/// These fields are not set in this file, so they keep their default of zero until a caller
		/// fills them in.
		/// </summary>
		[NonPersistent]
		public decimal RunningBalance { get; set; }

		[NonPersistent]
		public decimal RunningBalanceForeign { get; set; }

		[NonPersistent]
		public GLTransaction GLTransaction { get; set; }
		
		[NonPersistent]
		public CompanyProfile CompanyName { get; set; }
		
		[NonPersistent]
		public Currencies Currencies { get; set; }
	}
}
