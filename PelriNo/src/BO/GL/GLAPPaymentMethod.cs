/*
 * Defines several XPO business classes for general-ledger work. A multi-payment line, linked to a
 * Payment, keeps that payment's cash and cheque running totals in step as its method or amount
 * changes. A bank-reconciliation subclass adds a cleared flag and an import helper. Non-persistent
 * master/detail rows hold twelve-column cash-flow forecast figures and sum them by column.
 * Read-only forecast rows list due invoices and bills. A stored forecast-expense line keeps its
 * description and end date in line with its account, frequency and start date.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.DB;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using PelriNo.Sys;
using PelriNo.Sys.Security;
using PelriNo.BO;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.Enums;
using PelriNo.Interfaces;
using PelriNo.Report;

namespace PelriNo.BO.GL
{
	#region GLAPPaymentMethod
	/// <summary>
	/// One payment-method line of a multi-payment. Its currency, rate and default description come
	/// from the owning Payment. Its Cash or Cheque amount is pushed into that Payment's running
	/// totals whenever the method or the amount is edited.
	/// </summary>
	[DefaultListViewOptions(true, NewItemRowPosition.Bottom)]
	[PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    [XafDisplayName("Multi-Payment")]
	public class GLAPPaymentMethod : PelriNo.BO.MultiPayment.PaymentMethod
	{
        /// <summary>
        /// Backing field for Payment, written only through SetPropertyValue so XPO tracks the
        /// change and raises OnChanged.
        /// </summary>
        private Payment _Payment;
        /// <summary>
        /// TotalCash and TotalCheque are scratch fields used as out targets. They hold values only
        /// between a GetTotalMultiplePaymentAmount call and the matching
        /// SetTotalMultiplePaymentAmount call, and carry no state between edits.
        /// </summary>
        decimal TotalCash;
        decimal TotalCheque;

        public GLAPPaymentMethod(Session session) : base(session) { }


        /// <summary>
        /// Many side of the association; the Payment holds the collection of lines under the same
        /// association name.
        /// </summary>
        [Association("Payment-MultiPayments")]
        public Payment Payment
        {
            get { return _Payment; }
            set { SetPropertyValue<Payment>("Payment", ref _Payment, value); }
        }

        /// <summary>
        /// Before the line is attached to a Payment it falls back to the session's local currency,
        /// so an unattached line still has a currency.
        /// </summary>
        protected override Currencies GetCurrency()
        {
            return this.Payment == null ? Currencies.GetLocalCurrency(this.Session) : this.Payment.Currency;
        }

        /// <summary>
        /// A rate of 1.0 for an unattached line matches the local-currency fallback above.
        /// </summary>
        protected override decimal GetCurrencyRate()
        {
            return this.Payment == null ? 1.0m : this.Payment.CurrencyRate;
        }

        /// <summary>
        /// Returns null when unattached, so no default description is offered until a Payment is
        /// set.
        /// </summary>
        protected override string GetDefaultDescription()
        {
            return this.Payment == null ? null : this.Payment.CreditorName;
        }

        /// <summary>
        /// base.OnChanged runs first. The PaymentOwner sync then runs even while loading, so loaded
        /// lines know their owner. The IsLoading return comes after it because loading an existing
        /// line must not add its amount to the totals a second time. Total updates happen only when
        /// a Payment is attached, so edits made before attaching never reach the totals.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            if (propertyName == "Payment")
            {
                this.PaymentOwner = this.Payment;
            }
            if (IsLoading)
                return;
            // On a method change, the current Amount is taken out of the old method's bucket and
            // put into the new one. For example, with Amount 100 and totals cash 500 / cheque 200,
            // switching Cash to Cheque gives cash 400, then cheque 300. Methods whose string form
            // is neither "Cash" nor "Cheque" leave both totals untouched, and a null old or new
            // side skips that half.
            if(propertyName == "PaymentMethodMaintenance" && this.Payment != null)
            {
                if(oldValue != null)
                {
                    if(oldValue.ToString() == "Cash")
                    {
                        // Each adjustment reads both totals fresh from the Payment and writes both
                        // back, so the untouched bucket is passed through unchanged.
                        this.Payment.GetTotalMultiplePaymentAmount(out TotalCash, out TotalCheque);
                        TotalCash -= Amount;
                        this.Payment.SetTotalMultiplePaymentAmount(TotalCash, TotalCheque);
                    }
                    else if (oldValue.ToString() == "Cheque")
                    {
                        this.Payment.GetTotalMultiplePaymentAmount(out TotalCash, out TotalCheque);
                        TotalCheque -= Amount;
                        this.Payment.SetTotalMultiplePaymentAmount(TotalCash, TotalCheque);
                    }
                }
                if(newValue != null)
                {
                    if (newValue.ToString() == "Cash")
                    {
                        this.Payment.GetTotalMultiplePaymentAmount(out TotalCash, out TotalCheque);
                        TotalCash += Amount;
                        this.Payment.SetTotalMultiplePaymentAmount(TotalCash, TotalCheque);
                    }
                    else if (newValue.ToString() == "Cheque")
                    {
                        this.Payment.GetTotalMultiplePaymentAmount(out TotalCash, out TotalCheque);
                        TotalCheque += Amount;
                        this.Payment.SetTotalMultiplePaymentAmount(TotalCash, TotalCheque);
                    }
                }
            }
            // On an amount change, the old amount is subtracted and the new Amount is added to the
            // bucket chosen by the current method's MethodCode. For example, a Cash line going
            // from 100 to 150 with cash total 500 gives 400, then 550. With no method set, or a
            // code other than "Cash" or "Cheque", the totals stay as they are.
            if(propertyName == "Amount" && this.Payment != null)
            {
                if(oldValue != null)
                {
                    if(this.PaymentMethodMaintenance != null)
                    {
                        if(this.PaymentMethodMaintenance.MethodCode == "Cash")
                        {
                            this.Payment.GetTotalMultiplePaymentAmount(out TotalCash, out TotalCheque);
                            // oldValue arrives as object and is cast back to decimal; the new side
                            // reads the property, which already holds newValue at this point.
                            TotalCash -= (decimal)oldValue;
                            this.Payment.SetTotalMultiplePaymentAmount(TotalCash, TotalCheque);
                        }
                        else if (this.PaymentMethodMaintenance.MethodCode == "Cheque")
                        {
                            this.Payment.GetTotalMultiplePaymentAmount(out TotalCash, out TotalCheque);
                            TotalCheque -= (decimal)oldValue;
                            this.Payment.SetTotalMultiplePaymentAmount(TotalCash, TotalCheque);
                        }
                    }
                }
                if(newValue != null)
                {
                    if (this.PaymentMethodMaintenance != null)
                    {
                        if (this.PaymentMethodMaintenance.MethodCode == "Cash")
                        {
                            this.Payment.GetTotalMultiplePaymentAmount(out TotalCash, out TotalCheque);
                            TotalCash += Amount;
                            this.Payment.SetTotalMultiplePaymentAmount(TotalCash, TotalCheque);
                        }
                        else if (this.PaymentMethodMaintenance.MethodCode == "Cheque")
                        {
                            this.Payment.GetTotalMultiplePaymentAmount(out TotalCash, out TotalCheque);
                            TotalCheque += Amount;
                            this.Payment.SetTotalMultiplePaymentAmount(TotalCash, TotalCheque);
                        }
                    }
                }
            }
        }
	}
    #endregion GLAPPaymentMethod

    #region BankReconciliationOB  
    /// <summary>
    /// Stored in the parent BankReconciliation table rather than a table of its own, so it shares
    /// the parent's rows and columns.
    /// </summary>
    [MapInheritance(MapInheritanceType.ParentTable)]
    public class BankReconciliationOB : BankReconciliation
    {
        public BankReconciliationOB(Session session) : base(session) { }
        /// <summary>
        /// DateTime.MinValue serves as the "no clear date" marker: any later ClearDate counts as
        /// cleared, and the default MinValue does not.
        /// </summary>
        public bool Cleared
        {
            get
            {
                if (this.ClearDate > DateTime.MinValue)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Fills an empty DocumentId with the Id of the row's GLAccount and leaves any existing
        /// DocumentId unchanged. When DocumentId is empty, GLAccount must be set, or reading its Id
        /// throws.
        /// </summary>
        public void AssignDocumentIdForImport()
        {
            if (this.DocumentId == Guid.Empty)
            {
                this.DocumentId = this.GLAccount.Id;
            }
        }
    }
    #endregion BankReconciliationOB

    #region Cash Flow Forecast Advisor Inquiry
    /// <summary>
    /// One detail row of the cash-flow forecast inquiry: a forecast type and GL account with twelve
    /// amount columns. It is never stored, and the FuncName attribute names the database function
    /// associated with it.
    /// </summary>
    [NonPersistent]
    [VisibleInReports(true)]
    [FuncName("dbo.QFN_CashFlowForecastStatement")]
    public class CashFlowForecastAdvisorInquiryDetailData : XPBaseObject
    {
        public CashFlowForecastAdvisorInquiryDetailData(Session session) : base(session) { }
        public string ForecastType { get; set; }

        public string GLAccountCode { get; set; }

        public string GLAccountName { get; set; }

        public decimal Amount1 { get; set; }

        public decimal Amount2 { get; set; }

        public decimal Amount3 { get; set; }

        public decimal Amount4 { get; set; }

        public decimal Amount5 { get; set; }

        public decimal Amount6 { get; set; }

        public decimal Amount7 { get; set; }

        public decimal Amount8 { get; set; }

        public decimal Amount9 { get; set; }

        public decimal Amount10 { get; set; }

        public decimal Amount11 { get; set; }

        public decimal Amount12 { get; set; }

        /// <summary>
        /// Back-reference to the owning master row. Its setter is internal, and within this class
        /// group it is set only by the master's add methods.
        /// </summary>
        [NonPersistent]
        public CashFlowForecastAdvisorInquiryMasterData MasterObj
        {
            get;
            internal set;
        }
    }

    /// <summary>
    /// Non-persistent master row grouping details by forecast type. Previous/next navigation
    /// actions are hidden, and rows whose Id is 3 or 5 are drawn in blue across all items.
    /// </summary>
    [NonPersistent]
    [VisibleInReports(true)]
    [Appearance("CashFlowForecastAdvisorInquiryMasterData_HiddenActions", AppearanceItemType = "Action",
        Visibility = ViewItemVisibility.Hide, TargetItems = "PreviousObject;NextObject")]
    [Appearance("Available_BalanceCF_Blue", Criteria = "Id = 3 Or Id = 5", FontColor = "Blue", TargetItems = "*")]
    public class CashFlowForecastAdvisorInquiryMasterData : XPBaseObject
    {
        public CashFlowForecastAdvisorInquiryMasterData(Session session) :
            base(session)
        {
        }

        /// <summary>
        /// Hidden from list views but still read by the blue-font appearance criterion on the
        /// class.
        /// </summary>
        [VisibleInListView(false)]
        public int Id { get; set; }
        public string ForecastType { get; set; }
        public decimal Amount1 { get; set; }
        public decimal Amount2 { get; set; }
        public decimal Amount3 { get; set; }
        public decimal Amount4 { get; set; }
        public decimal Amount5 { get; set; }
        public decimal Amount6 { get; set; }
        public decimal Amount7 { get; set; }
        public decimal Amount8 { get; set; }
        public decimal Amount9 { get; set; }
        public decimal Amount10 { get; set; }
        public decimal Amount11 { get; set; }
        public decimal Amount12 { get; set; }

        /// <summary>
        /// Details live only in this in-memory list, so they exist only as long as this master
        /// object does.
        /// </summary>
        IList<CashFlowForecastAdvisorInquiryDetailData> _details = new List<CashFlowForecastAdvisorInquiryDetailData>();

        /// <summary>
        /// Exposed as a mutable collection. Items added directly here do not get MasterObj set,
        /// unlike those added through the two add methods below.
        /// </summary>
        public ICollection<CashFlowForecastAdvisorInquiryDetailData> Details
        {
            get { return _details; }
        }

        /// <summary>
        /// Sets the back-reference and then appends each item in order. Duplicates are not checked,
        /// and a null list throws when enumerated.
        /// </summary>
        public void AddRangeDetailItem(List<CashFlowForecastAdvisorInquiryDetailData> details)
        {
            foreach (var item in details)
            {
                item.MasterObj = this;
                _details.Add(item);
            }
        }

        /// <summary>
        /// Single-item form of AddRangeDetailItem with the same back-reference step.
        /// </summary>
        public void AddDetailItem(CashFlowForecastAdvisorInquiryDetailData detail)
        {
            detail.MasterObj = this;
            _details.Add(detail);
        }

        /// <summary>
        /// Sums one named amount column over all details. The name must match "Amount1" to
        /// "Amount12" exactly, including case; any other name returns 0, and an empty Details also
        /// gives 0. For example, details with Amount3 of 10 and 25 return 35 for "Amount3".
        /// </summary>
        public decimal GetDetailSumAmount(string columnName)
        {
            switch (columnName)
            {
                case "Amount1":
                    return Details.Sum(o => o.Amount1);
                case "Amount2":
                    return Details.Sum(o => o.Amount2);
                case "Amount3":
                    return Details.Sum(o => o.Amount3);
                case "Amount4":
                    return Details.Sum(o => o.Amount4);
                case "Amount5":
                    return Details.Sum(o => o.Amount5);
                case "Amount6":
                    return Details.Sum(o => o.Amount6);
                case "Amount7":
                    return Details.Sum(o => o.Amount7);
                case "Amount8":
                    return Details.Sum(o => o.Amount8);
                case "Amount9":
                    return Details.Sum(o => o.Amount9);
                case "Amount10":
                    return Details.Sum(o => o.Amount10);
                case "Amount11":
                    return Details.Sum(o => o.Amount11);
                case "Amount12":
                    return Details.Sum(o => o.Amount12);
                default:
                    return 0;
            }
        }
    }
    #endregion Cash Flow Forecast Advisor Inquiry

    #region ForecastARDetail
    /// <summary>
    /// Non-persistent row for a due sales invoice in the forecast, associated by FuncName with
    /// dbo.QFN_ForecastARDueInvoices. Every column is read-only in the UI except ForecastDueDate.
    /// </summary>
    [NonPersistent]
    [FuncName("dbo.QFN_ForecastARDueInvoices")]
    [Appearance("ForecastARDetail_HiddenActions", AppearanceItemType = "Action",
        Visibility = ViewItemVisibility.Hide, TargetItems = "PreviousObject;NextObject")]
    public class ForecastARDetail : XPBaseObject, ISupportZoomIn
    {
        public ForecastARDetail(Session session) : base(session) { }

        [ModelDefault("AllowEdit", "false")]
        public string DocType { get; set; }

        /// <summary>
        /// Kept out of the UI, but it carries the document's Guid alongside the visible
        /// DocumentCode.
        /// </summary>
        [Browsable(false)]
        public Guid DocumentId { get; set; }

        [ModelDefault("AllowEdit", "false")]
        public string DocumentCode { get; set; }

        /// <summary>
        /// Shown as "Date" in the UI; it is the document's own date, separate from DueDate below.
        /// </summary>
        [XafDisplayName("Date")]
        [ModelDefault("AllowEdit", "false")]
        public DateTime DocumentDate { get; set; }

        [XafDisplayName("A/C #")]
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        public string GLAccountCode { get; set; }

        [XafDisplayName("A/C Name")]
        [ModelDefault("AllowEdit", "false")]
        public string GLAccountName { get; set; }

        [ModelDefault("AllowEdit", "false")]
        public decimal Amount { get; set; }

        [ModelDefault("AllowEdit", "false")]
        public decimal AmountLocal { get; set; }

        [ModelDefault("AllowEdit", "false")]
        public decimal Outstanding { get; set; }

        [ModelDefault("AllowEdit", "false")]
        public decimal OutstandingLocal { get; set; }

        [ModelDefault("AllowEdit", "false")]
        public string Term { get; set; }

        /// <summary>
        /// The project columns carry the TrackProject module marker and the cost-centre columns
        /// carry the Accounting one.
        /// </summary>
        [ModelDefault("AllowEdit", "false")]
        [SysaVelModule1Member(ModuleValue.TrackProject)]
        public string ProjectCode { get; set; }

        [ModelDefault("AllowEdit", "false")]
        [SysaVelModule1Member(ModuleValue.TrackProject)]
        [VisibleInListView(false)]
        public string ProjectName { get; set; }

        [ModelDefault("AllowEdit", "false")]
        [SysaVelModule1Member(ModuleValue.Accounting)]
        public string CostCentreCode { get; set; }

        [ModelDefault("AllowEdit", "false")]
        [SysaVelModule1Member(ModuleValue.Accounting)]
        [VisibleInListView(false)]
        public string CostCentreName { get; set; }

        [ModelDefault("AllowEdit", "false")]
        public DateTime DueDate { get; set; }

        /// <summary>
        /// The only editable field, and nullable, so a row can have no forecast date of its own
        /// alongside its fixed DueDate.
        /// </summary>
        public Nullable<DateTime> ForecastDueDate { get; set; }
            

        /// <summary>
        /// Zoom-in is keyed by DocumentCode, not by the hidden DocumentId.
        /// </summary>
        string ISupportZoomIn.ZoomInObjectKey => DocumentCode;
    }
    #endregion ForecastARDetail

    #region ForecastAPDetail
    /// <summary>
    /// Counterpart of ForecastARDetail for due purchase bills, associated by FuncName with
    /// dbo.QFN_ForecastAPDueBills. It has the same columns and the same read-only rule, with
    /// ForecastDueDate again left editable.
    /// </summary>
    [NonPersistent]
    [FuncName("dbo.QFN_ForecastAPDueBills")]
    [Appearance("ForecastARDetail_HiddenActions", AppearanceItemType = "Action",
        Visibility = ViewItemVisibility.Hide, TargetItems = "PreviousObject;NextObject")]
    public class ForecastAPDetail : XPBaseObject, ISupportZoomIn
    {
        public ForecastAPDetail(Session session) : base(session) { }

        [ModelDefault("AllowEdit", "false")]
        public string DocType { get; set; }

        /// <summary>
        /// Hidden Guid of the bill, matching the AR row's DocumentId.
        /// </summary>
        [Browsable(false)]
        public System.Guid DocumentId { get; set; }

        [ModelDefault("AllowEdit", "false")]
        public string DocumentCode { get; set; }

        [XafDisplayName("Date")]
        [ModelDefault("AllowEdit", "false")]
        public DateTime DocumentDate { get; set; }

        [XafDisplayName("A/C #")]
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        public string GLAccountCode { get; set; }

        [XafDisplayName("A/C Name")]
        [ModelDefault("AllowEdit", "false")]
        public string GLAccountName { get; set; }

        [ModelDefault("AllowEdit", "false")]
        public decimal Amount { get; set; }

        [ModelDefault("AllowEdit", "false")]
        public decimal AmountLocal { get; set; }

        [ModelDefault("AllowEdit", "false")]
        public decimal Outstanding { get; set; }

        [ModelDefault("AllowEdit", "false")]
        public decimal OutstandingLocal { get; set; }

        [ModelDefault("AllowEdit", "false")]
        public string Term { get; set; }

        [ModelDefault("AllowEdit", "false")]
        [SysaVelModule1Member(ModuleValue.TrackProject)]
        public string ProjectCode { get; set; }

        [ModelDefault("AllowEdit", "false")]
        [SysaVelModule1Member(ModuleValue.TrackProject)]
        [VisibleInListView(false)]
        public string ProjectName { get; set; }

        [ModelDefault("AllowEdit", "false")]
        [SysaVelModule1Member(ModuleValue.Accounting)]
        public string CostCentreCode { get; set; }

        [ModelDefault("AllowEdit", "false")]
        [SysaVelModule1Member(ModuleValue.Accounting)]
        [VisibleInListView(false)]
        public string CostCentreName { get; set; }

        [ModelDefault("AllowEdit", "false")]
        public DateTime DueDate { get; set; }

        /// <summary>
        /// Nullable and editable, like the AR row's ForecastDueDate.
        /// </summary>
        public Nullable<DateTime> ForecastDueDate { get; set; }

        /// <summary>
        /// As on the AR row, zoom-in uses the bill's code as the key.
        /// </summary>
        string ISupportZoomIn.ZoomInObjectKey => DocumentCode;
    }
    #endregion

    #region ForecastExpensesDetail
    /// <summary>
    /// A stored forecast expense line under a cash-flow forecast advisor, kept in the
    /// ForecastExpensesDetails table. EndDate is disabled in the UI while Frequency is OneTime,
    /// because OnChanged then keeps it equal to StartDate.
    /// </summary>
    [Persistent("ForecastExpensesDetails")]
    [Appearance("ForecastExpensesDetail_HiddenActions", AppearanceItemType = "Action",
        Visibility = ViewItemVisibility.Hide, TargetItems = "PreviousObject;NextObject")]
    [Appearance("ForecastExpensesDetail_Frequency", Enabled = false, TargetItems = "EndDate", Criteria = "Frequency = 'OneTime'")]
    public class ForecastExpensesDetail : XPBaseObject
    {
        #region private Data
        private int fId;
        private CashFlowForecastAdvisor fForecastAdvisor;
        private GLAccount fGLAccount;
        private string fDescription;
        private decimal fAmount;
        /// <summary>
        /// A new line defaults to Weekly.
        /// </summary>
        private PelriNo.Enums.ForecastFrequency fFrequency = PelriNo.Enums.ForecastFrequency.Weekly;
        /// <summary>
        /// StartDate defaults to AppData.WorkingDate as read when the object is constructed; values
        /// loaded from the database replace it. EndDate starts empty.
        /// </summary>
        private DateTime? fStartDate = AppData.WorkingDate;
        private DateTime? fEndDate = null;
        private PelriNo.BO.Others.Project fProject;
        private CostCentre fCostCentre;
        #endregion

        public ForecastExpensesDetail(Session session) : base(session) { }

        /// <summary>
        /// Runs its rules before base.OnChanged, so the dependent property changes are raised
        /// before this change's own notification.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == "GLAccount")
            {
                // Picking an account overwrites Description with a generated one; for example, an
                // account described as "Rent" gives "Forecast - Rent". Clearing the account clears
                // Description.
                if (newValue != null)
                    Description = "Forecast - " + AccountName;
                else
                    Description = string.Empty;
            }
            else if (propertyName == "Frequency")
            {
                // Switching to OneTime copies StartDate into EndDate. Switching back to another
                // frequency leaves EndDate as it was.
                if ((PelriNo.Enums.ForecastFrequency)newValue == PelriNo.Enums.ForecastFrequency.OneTime)
                    EndDate = StartDate;
            }
            else if (propertyName == "StartDate" && Frequency == PelriNo.Enums.ForecastFrequency.OneTime)
            {
                // While the line is OneTime, a new StartDate is copied into EndDate so both dates
                // stay equal.
                EndDate = StartDate;
            }
            base.OnChanged(propertyName, oldValue, newValue);
        }

        #region Properties
        /// <summary>
        /// Integer key generated by the database; it is hidden in the UI.
        /// </summary>
        [Key(AutoGenerate = true)]
        [Browsable(false)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue("Id", ref fId, value); }
        }

        /// <summary>
        /// Required link to the owning advisor, stored in the CashFlowForecastAdvisorId column. The
        /// line cannot be saved without it.
        /// </summary>
        [Association("ForecastExpensesDetailReferencesCashFlowForecastAdvisor"), Persistent("CashFlowForecastAdvisorId")]
        [RuleRequiredField]
        [Browsable(false)]
        public CashFlowForecastAdvisor ForecastAdvisor
        {
            get { return fForecastAdvisor; }
            set { SetPropertyValue("ForecastAdvisor", ref fForecastAdvisor, value); }
        }

        /// <summary>
        /// The lookup offers only active, non-sub accounts whose account type code is 'EXP'.
        /// </summary>
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND AccountType.AccountCode = 'EXP'")]
        [ModelDefault("LookupProperty", "Description")]
        [Persistent("GLAccountId")]
        [RuleRequiredField()]
        [XafDisplayName("Account")]
        public GLAccount GLAccount
        {
            get { return fGLAccount; }
            set { SetPropertyValue("GLAccount", ref fGLAccount, value); }
        }

        /// <summary>
        /// Not stored. It reads the account's Description and gives an empty string when no account
        /// is set, which feeds the generated Description above.
        /// </summary>
        [NonPersistent()]
        public string AccountName => this.GLAccount == null ? string.Empty : this.GLAccount.Description;


        public string Description
        {
            get { return fDescription; }
            set { SetPropertyValue("Description", ref fDescription, value); }
        }

        /// <summary>
        /// Stored with two decimal places, so amounts with more places are rounded by the database.
        /// </summary>
        [DbType("decimal(28,2)")]
        public decimal Amount
        {
            get { return fAmount; }
            set { SetPropertyValue("Amount", ref fAmount, value); }
        }

        [Persistent("ProjectId")]
        [SysaVelModule1Member(ModuleValue.TrackProject)]
        [DataSourceCriteria("IsActive = True")]
        public PelriNo.BO.Others.Project Project
        {
            get { return fProject; }
            set { SetPropertyValue("Project", ref fProject, value); }
        }

        [Persistent("CostCentreId")]
        [SysaVelModule1Member(ModuleValue.Accounting)]
        [DataSourceCriteria("IsActive = True")]
        public CostCentre CostCentre
        {
            get { return fCostCentre; }
            set { SetPropertyValue("CostCentre", ref fCostCentre, value); }
        }

        /// <summary>
        /// Posted to the object as soon as it is edited, so the EndDate rules in OnChanged update
        /// the view immediately; StartDate below is posted the same way.
        /// </summary>
        [ImmediatePostData]
        public PelriNo.Enums.ForecastFrequency Frequency
        {
            get { return fFrequency; }
            set { SetPropertyValue("Frequency", ref fFrequency, value); }
        }

        [ImmediatePostData]
        public DateTime? StartDate
        {
            get { return fStartDate; }
            set { SetPropertyValue("StartDate", ref fStartDate, value); }
        }

        public DateTime? EndDate
        {
            get { return fEndDate; }
            set { SetPropertyValue("EndDate", ref fEndDate, value); }
        }
        #endregion
    }
    #endregion ForecastExpensesDetail
}
