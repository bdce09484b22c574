/*
 * Defines the persistent purchase requisition document: header fields, a details collection, an
 * approvals collection and lookups for the requesting user. New documents get the working date, a
 * due date and a rate of 1 on construction. Later edits flow through OnChanged, where a creditor
 * change resets currency, purchaser, term and rates, and a date or term change refreshes the due
 * date. On save a code is generated if none was typed. On delete, transfer links and
 * purchase-price history for the lines are cleaned up first. Many interfaces are implemented
 * explicitly by projecting the header or a snapshot array of the detail lines.
 */
namespace PelriNo.BO.Purchase {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;

    using DevExpress.Data.Filtering;
    using DevExpress.ExpressApp;
    using DevExpress.ExpressApp.ConditionalAppearance;
    using DevExpress.ExpressApp.DC;
    using DevExpress.ExpressApp.Model;
    using DevExpress.ExpressApp.SystemModule;
    using DevExpress.ExpressApp.Utils;
    using DevExpress.Persistent.Base;
    using DevExpress.Persistent.Validation;
    using DevExpress.Xpo;
    using DevExpress.Xpo.DB;
    using DevExpress.Xpo.Metadata;

    using PelriNo.Attributes;
    using PelriNo.BO.AP;
    using PelriNo.BO.Inventory;
    using PelriNo.BO.Maint;
    using PelriNo.BO.Others;
    using PelriNo.BO.Stock;
    using PelriNo.Common;
    using PelriNo.Helpers;
    using PelriNo.Interfaces;
    using PelriNo.Sys;
    using PelriNo.Sys.Security;
    using PelriNo.ValidationRules;

    using SYSAVEL.ERP.Sys.Plugin.Base;

    #region Purchase Requisitions
    // The appearance and rule attributes lock the document in stages. Creditor turns gray and
    // read-only once any detail line has Transferred > 0. Every member and the details turn
    // read-only when AllowModifyTransferredTransaction is false. Members, approvals and Notes,
    // plus the two SO-to-PO transfer actions, turn read-only once HasApproved is true. Deletion
    // fails with an error while any line is transferred. Each CopyMemberAlias pairs a header
    // member with a P_-prefixed name, and the list filters compare PurchaseRequisitionDate with
    // local today, week and month bounds.
    [SysaVelStarterPackPlusModule("")]
    [SysaVelModule(ModuleValue.SysaVelStarterPackPlus)]
    [NavigationItem("Purchases")]
    [VisibleInReports]
    [PurchasePermissions()]
    [ManagerPermissions("Navigate;Read")]
    [Appearance("Disable_Creditor_Transferred", TargetItems = "Creditor", Context = "DetailView;ListView", Criteria = "PurchaseRequisitionDetailsCollection[Transferred > 0].Count() > 0", FontColor = "Gray", Enabled = false)]
    [Appearance("PurchaseRequisition_NotAllowEditTransferred", TargetItems = "*;PurchaseRequisitionDetailsCollection", FontColor = "Gray", Criteria = "AllowModifyTransferredTransaction = False", Enabled = false)]
    [XafDefaultProperty("PurchaseRequisitionCode")]
    [FriendlyKeyProperty("PurchaseRequisitionCode")]
    [System.ComponentModel.DisplayName("Purchase Requisitions")]
    [ImageName("Sales_QT")]
    [RuleCriteria(DefaultContexts.Delete, "PurchaseRequisitionDetailsCollection[Transferred > 0].Count() == 0", ResultType = ValidationResultType.Error, CustomMessageTemplate = "{PurchaseRequisitionCode} has been transferred.")]
    [DefaultClassOptions]
    [ModelDefault("IsCloneable", "True")]
    [Appearance("HasApproved", TargetItems = "*;PurchaseRequisitionApprovalsCollection;Notes", Criteria = "HasApproved = true", Enabled = false)]
    [Appearance("HasApproved_Action", AppearanceItemType = "Action", TargetItems = "SOtoPOTransfer;SOtoPOPartialTransfer", Criteria = "HasApproved = true", Enabled = false)]
    [UserDefaultValue("CostCentre", "CostCentre")]
    [UserDefaultValue("Purchaser", "Purchaser")]
    [CopyMemberAlias("Address1", "P_Address1")]
    [CopyMemberAlias("Address2", "P_Address2")]
    [CopyMemberAlias("Address3", "P_Address3")]
    [CopyMemberAlias("Address4", "P_Address4")]
    [CopyMemberAlias("Phone", "P_Phone")]
    [CopyMemberAlias("Fax", "P_Fax")]
    [CopyMemberAlias("DeliverAddress1", "P_DOAddress1")]
    [CopyMemberAlias("DeliverAddress2", "P_DOAddress2")]
    [CopyMemberAlias("DeliverAddress3", "P_DOAddress3")]
    [CopyMemberAlias("DeliverAddress4", "P_DOAddress4")]
    [CopyMemberAlias("DeliverPhone", "P_DOPhone")]
    [CopyMemberAlias("DeliverFax", "P_DOFax")]
    [CopyMemberAlias("DeliverContact", "P_DOContact")]
    [CopyMemberAlias("Attention", "P_Attention")]
    [CopyMemberAlias("ReferenceNo", "P_ReferenceNo")]
    [CopyMemberAlias("Ref1", "P_Ref1")]
    [CopyMemberAlias("Ref2", "P_Ref2")]
    [CopyMemberAlias("Remark1", "P_Remark1")]
    [CopyMemberAlias("Remark2", "P_Remark2")]
    [ListViewFilter("All", "")]
    [ListViewFilter("Today", "[PurchaseRequisitionDate] = LocalDateTimeToday()")]
    [ListViewFilter("This week", "[PurchaseRequisitionDate] >= LocalDateTimeThisWeek() AND [PurchaseRequisitionDate] < LocalDateTimeNextWeek()")]
    [ListViewFilter("This month", "[PurchaseRequisitionDate] >= LocalDateTimeThisMonth() AND [PurchaseRequisitionDate] < LocalDateTimeNextMonth()")]
    [OnlineVideo(typeof(PurchaseRequisitions))]
    public class PurchaseRequisitions : PurchaseBaseObject, IDocBase, IDocDate, IUserDefineField,
        IDueDate, IMasterProject, IMasterCostCentre, IMasterLocation, ITransferToInfo,
        ISupportDocBase, IBillingApprovalControl, ISuspendedCheck, ISupportBatchEmail, ISupportGroupFooter
        , ITransferFromSalesInfo 
        , ISupportInventoryPurchaseTransferByDoc , ISupportInventoryTransferByDoc , ISupportInventoryTransferSOtoPO , IUniqueKey
        , IRecurring , ITransferablePurchaseDoc, ISupportRulePosting {
        public PurchaseRequisitions(Session session) : base(session) {
        }
        
        // Runs for newly created objects only. Setting PurchaseRequisitionDate fires OnChanged,
        // but Creditor is still null there, so OnChanged returns before its own due-date refresh.
        // That is why UpdateDueDate is called explicitly right after. The requester defaults to
        // the current security user id stored as a string, or null when no user is logged on.
        public override void AfterConstruction() {
            base.AfterConstruction();
            this.PurchaseRequisitionDate = AppData.WorkingDate;
            this.UpdateDueDate(this.PurchaseRequisitionDate);
            this.CurrencyRate = 1M;
            this.fRequestByUserId = DevExpress.ExpressApp.SecuritySystem.CurrentUserId?.ToString();
        }

        // Hands the base class the detail lines it works on generically, so its logic reads this
        // requisition's lines.
        protected override System.Collections.IList DetailsCollection {
            get {
                return this.PurchaseRequisitionDetailsCollection; 
            }
        }

        // Names the date member the base class uses when it needs the document date by name; it
        // must stay in step with the real property name.
        protected override string DocDatePropertyName {
            get { return "PurchaseRequisitionDate"; }
        }

        // Builds one approval line per approval level. Without the auto-margin module, PRApprovers
        // rows are ranked within each Level with default approvers first, then by ApproverUserId,
        // and only rank 1 is kept. For example, two approvers on level 1 of which one is default
        // yield a single level-1 line. With the module, the ranking is done over
        // BillingApprovalDetails joined to BillingApprovals for TableId 73, partitioned by level
        // and TableId, and MaxAmountLimit is also returned.
        void IBillingApprovalControl.GetDefaultApprover() {
            string sqlStr = "SELECT Level, ApproverUserID, Rank FROM " +
                                        " (SELECT RANK() over (Partition By Level ORDER BY IsDefaultApprover desc, ApproverUserId) 'Rank', * FROM PRApprovers) Approver" +
                                        " WHERE Rank = 1 Order By Level";
            // Both queries put Level in column 0 and the approver id in column 1, so the loop
            // below reads them the same way. Only this variant has a column 2, which is why the
            // limit is read under the same module check.
            if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.AutoMarginBilling, ModuleType.AutoMarginBilling))
                sqlStr = string.Format("SELECT Level, ApproverUserID, MaxAmountLimit, Rank" +
                                        " FROM (SELECT RANK() over (Partition By BA.LEVEL, BA.TableId ORDER BY IsDefaultApprover desc, ApproverUserId) 'Rank'," +
                                        " BAD.ApproverUserId, BA.LEVEL, BA.TableId, BA.MaxAmountLimit FROM BillingApprovalDetails BAD" +
                                        " JOIN BillingApprovals BA ON BA.Id = BAD.BillingApprovalId) Approver" +
                                        " WHERE Rank = 1 AND TableId = {0} Order By Level", 73);

            SelectedData results = this.Session.ExecuteQuery(sqlStr);
            PurchaseRequisitionApprovals line = null;
            Guid approverId = Guid.Empty;
            // Rows come back ordered by Level, so lines are added in ascending level order. A
            // value that does not parse as a Guid leaves approverId as Guid.Empty rather than
            // throwing.
            foreach (SelectStatementResultRow row in results.ResultSet[0].Rows) {
                Guid.TryParse(row.Values[1].ToString(), out approverId);
                // Stays 0 when the module is off or the limit text does not parse, and
                // ApprovedTotalAmount treats 0 as no limit.
                decimal maxAmount = default(decimal);
                if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.AutoMarginBilling, ModuleType.AutoMarginBilling))
                    decimal.TryParse(row.Values[2].ToString(), out maxAmount);

                line = new PurchaseRequisitionApprovals(this.Session, approverId) {
                    Level = (int)row.Values[0],
                    MaxAmountLimit = maxAmount,
                };
                this.PurchaseRequisitionApprovalsCollection.Add(line);
            }
        }
        
        // Delegates to the shared due-date logic with this document, so the result depends on the
        // current Term and the given date.
        public void UpdateDueDate(DateTime asOfDate) {
            IDueDateLogic.UpdateDueDate(this, asOfDate);
        }

        string IDocBase.DocCode {
            get { return this.PurchaseRequisitionCode; }
        }

        // The setter writes the backing field directly, so unlike the property setter it raises no
        // change notification and does not refresh the due date or the currency rate.
        DateTime IDocDate.DocDate {
            get {
                return this.PurchaseRequisitionDate;
            }
            set {
                this.fPurchaseRequisitionDate = value;
            }
        }

        // The creditor name is used as the document description for callers that see it only
        // through IDocBase.
        string IDocBase.Description {
            get { return this.CreditorName; }
        }

        // A code is generated only for a root object that is not being deleted, and only when the
        // code is empty. A code the user typed is kept and is then checked by the unique index and
        // rule on PurchaseRequisitionCode. The generator is given the date and project, matching
        // the AutoDocCode attribute on the code property.
        protected override void OnSaving() {
            if (ObjectSpaceHelper.IsRoot(this) && !this.Session.IsObjectMarkedDeleted(this)) {
                if (string.IsNullOrEmpty(this.PurchaseRequisitionCode))
                    this.PurchaseRequisitionCode = AutoCodeGenerator.GenerateNextDocCode(this.Session, ClassInfo, PurchaseRequisitionDate, Project);
            }
            base.OnSaving();
        }

        // Runs before the base deletion. Transfer links pointing at any of this requisition's
        // detail lines are deleted first, so that no links to removed lines are left behind.
        protected override void OnDeleting() {
            XPCollection<PurchaseTransferLink> collection = new XPCollection<PurchaseTransferLink>(Session, new BinaryOperator("PurchaseRequisitionDetail.PurchaseRequisition", this));
            Session.Delete(collection);

            // Only lines with both a Stock and a UOM take part in price history, so lines lacking
            // either are skipped.
            foreach (PurchaseRequisitionDetails pc in this.PurchaseRequisitionDetailsCollection.Where(o => o.Stock != null && o.UOM != null)) {
                BO.Inventory.StockPurchasePriceHistory.UpdateDeletedPrice(this.Session, pc);
            }
            base.OnDeleting();
        }

        // Reacts only to user or code edits, never while the object is loading or being saved.
        protected override void OnChanged(string propertyName, object oldValue, object newValue) {
            base.OnChanged(propertyName, oldValue, newValue);
            if (!IsSaving && !IsLoading) {
                if (propertyName == "Creditor" || propertyName == "PurchaseRequisitionDate") {
                    // Records the first saved date before an edit on an existing document. If the
                    // saved date is D1 and the user changes it to D2 and then D3,
                    // DefaultTransactionDate stays D1 because it is no longer MinValue after the
                    // first change.
                    if (!this.IsNew && this.DefaultTransactionDate == DateTime.MinValue && propertyName == "PurchaseRequisitionDate")
                        this.DefaultTransactionDate = (DateTime)oldValue;

                    if (propertyName == "Creditor") {
                        // With no creditor, the local currency, default purchaser and default term
                        // are used. Assigning Term here goes through its setter and re-enters
                        // OnChanged, which refreshes the due date.
                        this.Currency = (this.Creditor == null) ? Currencies.GetLocalCurrency(this.Session) : this.Creditor.Currency;
                        this.Purchaser = (this.Creditor == null) ? Purchasers.GetDefault(this.Session) : this.Creditor.Purchaser;
                        this.Term = (this.Creditor == null) ? Terms.GetDefault(this.Session) : this.Creditor.Term;
                        // Rates are reset from the newly chosen currency. For a new
                        // foreign-currency document with a date, the block below may override the
                        // rate with a period rate.
                        this.CurrencyRate = this.Currency.DefaultPurchaseRate;
                        this.ReverseRate = this.Currency.DefaultPurchaseReverseRate;
                    }

                    // Leaving here also skips the due-date refresh further down, so a date change
                    // made while Creditor is null does not recompute DueDate.
                    if (this.Creditor == null)
                        return;

                    bool isAddMode = this.Session.IsNewObject(this);

                    // The period rate is looked up only for unsaved documents, so changing the
                    // date on a saved document keeps its rate. The rate is also looked up only
                    // when the currency is foreign and a date has been set.
                    if (isAddMode && !IsLoading && !IsSaving && this.Currency.IsForeign && this.fPurchaseRequisitionDate != DateTime.MinValue) {
                        decimal? currentCurrencyRate = Currencies.GetPurchaseCurrencyRateByPeriod(this.Session, this.Currency.Id, this.PurchaseRequisitionDate);
                        // A null result compares as false, so a missing period rate keeps the
                        // currency's default purchase rate; zero or negative rates are ignored
                        // too.
                        if (currentCurrencyRate > 0)
                            this.CurrencyRate = (decimal)currentCurrencyRate;
                    }
                }

                // Term changes arrive here both from direct edits and from the Term assignment
                // made when the creditor changes.
                if (propertyName == "PurchaseRequisitionDate" || propertyName == "Term") {
                    UpdateDueDate(this.PurchaseRequisitionDate);
                }
            }
        }

        // Copies the creditor's name, addresses, contact, fax and phone onto the document's own
        // fields, blanking them to empty strings when no creditor is set. Delivery addresses are
        // not touched.
        public void LoadCompanyInfo() {
            this.CreditorName = (this.Creditor == null) ? string.Empty : this.Creditor.CompanyName;
            this.Address1 = (this.Creditor == null) ? string.Empty : this.Creditor.Address1;
            this.Address2 = (this.Creditor == null) ? string.Empty : this.Creditor.Address2;
            this.Address3 = (this.Creditor == null) ? string.Empty : this.Creditor.Address3;
            this.Address4 = (this.Creditor == null) ? string.Empty : this.Creditor.Address4;
            this.Attention = (this.Creditor == null) ? string.Empty : this.Creditor.ContactPerson;
            this.Fax = (this.Creditor == null) ? string.Empty : this.Creditor.FaxNo1;
            this.Phone = (this.Creditor == null) ? string.Empty : this.Creditor.PhoneNo1;
        }

        // Uses null rather than empty strings, unlike LoadCompanyInfo. Setting Creditor to null
        // first goes through OnChanged, which resets currency, purchaser, term and rates to
        // defaults when not loading or saving.
        public void ClearCompanyInfo() {
            this.Creditor = null;
            this.CreditorName = null;
            this.Address1 = null;
            this.Address2 = null;
            this.Address3 = null;
            this.Address4 = null;
            this.Attention = null;
            this.Fax = null;
            this.Phone = null;
        }

        #region Implementation of IAppearance
        // MinValue means no earlier date has been recorded; only OnChanged sets it, through the
        // private setter.
        [NonPersistent, System.ComponentModel.Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;
        #endregion Implementation of IAppearance

        // Gates the posting-period rule on PurchaseRequisitionDate through its TargetCriteria, so
        // setting it to false skips that check.
        [NonPersistent, System.ComponentModel.Browsable(false)]
        public bool IsCheckValid { get; set; } = true;

        // Joins display captions with ", " in a fixed order: Closed, Cancelled, Transferred and
        // past. A closed document with one transferred line gives the Closed caption, a comma and
        // the Transferred caption. An empty string means none of the flags apply.
        public override string GetObjectStatus() {

            string status = string.Empty;
            if (this.IsClosed)
                status = status + (status == string.Empty ? string.Empty : ", ") +
                    CaptionHelper.GetDisplayText(ObjectStatus.Closed);
            if (this.IsCancelled)
                status = status + (status == string.Empty ? string.Empty : ", ") +
                    CaptionHelper.GetDisplayText(ObjectStatus.Cancelled);
            // Any single line with Transferred > 0 marks the whole document as transferred; this
            // is the same test the delete rule and appearance rules use.
            if (this.PurchaseRequisitionDetailsCollection.Where(o => o.Transferred > 0).Count() > 0)
                status = status + (status == string.Empty ? string.Empty : ", ") +
                    CaptionHelper.GetDisplayText(ObjectStatus.Transferred);
            if (this.IsPast)
                status = status + (status == string.Empty ? string.Empty : ", ") +
                    CaptionHelper.GetDisplayText(ObjectStatus.IsPast);
            return status;
        }


        string fPurchaseRequisitionCode;
        // Uniqueness is enforced both by a unique database index and by a validation rule, so a
        // duplicate typed code is reported before the insert fails.
        [Indexed(Name = "UQ_PurchaseRequisitions_PurchaseRequisitionCode", Unique = true)]
        [RuleUniqueValue(CustomMessageTemplate = "Purchase Requisition '{PurchaseRequisitionCode}' already exists.")]
        [Size(30)]
        [AutoDocCode(ProjectField = "Project", DateField = "PurchaseRequisitionDate", TableName = "PurchaseRequisitions")]
        [XafDisplayName("PR#")]
        [EditorAlias("SysaVelAutoCodeEditor")]
        [NonCloneable()]
        [ImmediatePostData()]
        [ExcelTemplateMember]
        public string PurchaseRequisitionCode {
            get { return this.fPurchaseRequisitionCode; }
            set { SetPropertyValue<string>("PurchaseRequisitionCode", ref this.fPurchaseRequisitionCode, value); }
        }
        DateTime fPurchaseRequisitionDate;
        // Also validated against the cutoff date. The posting-period check applies only while
        // IsCheckValid is true.
        [VisibleInListView(true)]
        [XafDisplayName("Date")]
        [RulePostingPeriod(TargetCriteria = "IsCheckValid = True")]
        [RuleCutoffDate()]
        [NonCloneable()]
        [ImmediatePostData()]
        [ExcelTemplateMember]
        public DateTime PurchaseRequisitionDate {
            get { return this.fPurchaseRequisitionDate; }
            set { SetPropertyValue<DateTime>("PurchaseRequisitionDate", ref this.fPurchaseRequisitionDate, value); }
        }
        string fAttention;
        [VisibleInListView(false)]
        public string Attention {
            get { return this.fAttention; }
            set { SetPropertyValue<string>("Attention", ref this.fAttention, value); }
        }
        string fPhone;
        [Size(100)]
        [VisibleInListView(false)]
        public string Phone {
            get { return this.fPhone; }
            set { SetPropertyValue<string>("Phone", ref this.fPhone, value); }
        }
        string fFax;
        [Size(100)]
        [VisibleInListView(false)]
        public string Fax {
            get { return this.fFax; }
            set { SetPropertyValue<string>("Fax", ref this.fFax, value); }
        }
        string fReferenceNo;
        [Size(50)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string ReferenceNo {
            get { return this.fReferenceNo; }
            set { SetPropertyValue<string>("ReferenceNo", ref this.fReferenceNo, value); }
        }
        // Stored in the TermId column. A change triggers the due-date refresh in OnChanged.
        Terms fTerm;
        [VisibleInListView(true)]
        [Persistent("TermId")]
        [ExcelTemplateMember]
        public Terms Term {
            get { return this.fTerm; }
            set { SetPropertyValue<Terms>("Term", ref this.fTerm, value); }
        }
        DateTime fRequireDate;
        [VisibleInListView(false)]
        public DateTime RequireDate {
            get { return this.fRequireDate; }
            set { SetPropertyValue<DateTime>("RequireDate", ref this.fRequireDate, value); }
        }
        string fDeliveryTerm;
        [Size(50)]
        [VisibleInListView(false)]
        public string DeliveryTerm {
            get { return this.fDeliveryTerm; }
            set { SetPropertyValue<string>("DeliveryTerm", ref this.fDeliveryTerm, value); }
        }
        string fRef1;
        [Size(50)]
        [VisibleInListView(false)]
        public string Ref1 {
            get { return this.fRef1; }
            set { SetPropertyValue<string>("Ref1", ref this.fRef1, value); }
        }
        string fRef2;
        [Size(50)]
        [VisibleInListView(false)]
        public string Ref2 {
            get { return this.fRef2; }
            set { SetPropertyValue<string>("Ref2", ref this.fRef2, value); }
        }
        string fCreditorName;
        [XafDisplayName("Creditor Name")]
        [VisibleInListView(true)]
        [ExcelTemplateMember]
        public string CreditorName {
            get { return this.fCreditorName; }
            set { SetPropertyValue<string>("CreditorName", ref this.fCreditorName, value); }
        }
        string fRemark1;
        [Size(50)]
        [VisibleInListView(false)]
        public string Remark1 {
            get { return this.fRemark1; }
            set { SetPropertyValue<string>("Remark1", ref this.fRemark1, value); }
        }
        string fRemark2;
        [Size(50)]
        [VisibleInListView(false)]
        public string Remark2 {
            get { return this.fRemark2; }
            set { SetPropertyValue<string>("Remark2", ref this.fRemark2, value); }
        }
        string fDeliverContact;
        [Size(50)]
        [VisibleInListView(false)]
        public string DeliverContact {
            get { return this.fDeliverContact; }
            set { SetPropertyValue<string>("DeliverContact", ref this.fDeliverContact, value); }
        }
        string fDeliverPhone;
        [Size(100)]
        [VisibleInListView(false)]
        public string DeliverPhone {
            get { return this.fDeliverPhone; }
            set { SetPropertyValue<string>("DeliverPhone", ref this.fDeliverPhone, value); }
        }
        string fDeliverFax;
        [Size(100)]
        [VisibleInListView(false)]
        public string DeliverFax {
            get { return this.fDeliverFax; }
            set { SetPropertyValue<string>("DeliverFax", ref this.fDeliverFax, value); }
        }
        // Read-only in the UI; GetObjectStatus reports it as Closed.
        [ModelDefault("AllowEdit", "False")]
        [VisibleInListView(false)]
        [DevExpress.Xpo.DisplayName("Close"), NonCloneable()]
        public bool IsClosed {
            get { return this.fIsClosed; }
            set { SetPropertyValue<bool>("IsClosed", ref this.fIsClosed, value); }
        }
        bool fIsClosed;
        CostCentre fCostCentre;
        // Must satisfy the compulsory cost-centre rule, and the lookup offers only active cost
        // centres. New documents may receive a per-user default through the UserDefaultValue
        // attribute on the class.
        [RuleCompulsorySelectCostCentreAttribute]
        [Persistent("CostCentreId")]
        [DataSourceCriteria("IsActive = True")]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public CostCentre CostCentre {
            get { return this.fCostCentre; }
            set { SetPropertyValue<CostCentre>("CostCentre", ref this.fCostCentre, value); }
        }
        string fAddress1;
        [VisibleInListView(false)]
        public string Address1 {
            get { return this.fAddress1; }
            set { SetPropertyValue<string>("Address1", ref this.fAddress1, value); }
        }
        string fAddress2;
        [VisibleInListView(false)]
        public string Address2 {
            get { return this.fAddress2; }
            set { SetPropertyValue<string>("Address2", ref this.fAddress2, value); }
        }
        string fAddress3;
        [VisibleInListView(false)]
        public string Address3 {
            get { return this.fAddress3; }
            set { SetPropertyValue<string>("Address3", ref this.fAddress3, value); }
        }
        string fAddress4;
        [VisibleInListView(false)]
        public string Address4 {
            get { return this.fAddress4; }
            set { SetPropertyValue<string>("Address4", ref this.fAddress4, value); }
        }
        string fDeliverAddress1;
        [VisibleInListView(false)]
        public string DeliverAddress1 {
            get { return this.fDeliverAddress1; }
            set { SetPropertyValue<string>("DeliverAddress1", ref this.fDeliverAddress1, value); }
        }
        string fDeliverAddress2;
        [VisibleInListView(false)]
        public string DeliverAddress2 {
            get { return this.fDeliverAddress2; }
            set { SetPropertyValue<string>("DeliverAddress2", ref this.fDeliverAddress2, value); }
        }
        string fDeliverAddress3;
        [VisibleInListView(false)]
        public string DeliverAddress3 {
            get { return this.fDeliverAddress3; }
            set { SetPropertyValue<string>("DeliverAddress3", ref this.fDeliverAddress3, value); }
        }
        string fDeliverAddress4;
        [VisibleInListView(false)]
        public string DeliverAddress4 {
            get { return this.fDeliverAddress4; }
            set { SetPropertyValue<string>("DeliverAddress4", ref this.fDeliverAddress4, value); }
        }
        // Not editable; it is filled by UpdateDueDate from the document date and Term.
        DateTime fDueDate;
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [ExcelTemplateMember]
        [NonCloneable()]
        public DateTime DueDate {
            get { return this.fDueDate; }
            set { SetPropertyValue<DateTime>("DueDate", ref this.fDueDate, value); }
        }
        // Hidden and read-only, with no backing field; the value is held through GetPropertyValue
        // and SetPropertyValue by name.
        [DevExpress.Xpo.DisplayName("Transfer From SO")]
        [EditorAlias("TransferFromInfoPropertyEditor")]
        [NonCloneable()]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "False")]
        [Size(3000)]
        public string TransferFromSOInfo {
            get { return GetPropertyValue<string>("TransferFromSOInfo"); }
            set { SetPropertyValue<string>("TransferFromSOInfo", value); }
        }
        #region Users Lookup Implementation
        // The requester is kept as the user's Oid in string form rather than as a reference;
        // RequestByUser turns it into a user object on demand.
        string fRequestByUserId;
        [VisibleInListView(false)]
        public string RequestByUserId {
            get { return fRequestByUserId; }
            set { SetPropertyValue(nameof(RequestByUserId), ref fRequestByUserId, value); }
        }

        SystemUser fRequestByUser;
        [NonPersistent]
        [SysaVelModule1Member(ModuleValue.SysaVelStarterPackPlus)]
        [DataSourceProperty(nameof(UsersLookup))]
        [DevExpress.Xpo.DisplayName("Request By")]
        public SystemUser RequestByUser {
            // Loads the user lazily by parsing the stored id and querying SecuritySystemUser, and
            // keeps the result in fRequestByUser for later reads. An id that is empty or not a
            // Guid yields null without querying.
            get {
                if (fRequestByUser == null) {
                    Guid key = Guid.Empty;
                    Guid.TryParse(fRequestByUserId, out key);
                    if (key != Guid.Empty) {
                        fRequestByUser = Session.GetObjectsFromQuery<SystemUser>("Select TOP 1 Oid, UserName, FullName, Signature From SecuritySystemUser Where Oid = @Oid"
                            , new string[] { "@Oid" }, new object[] { key }).FirstOrDefault();
                    }
                }
                return fRequestByUser;
            }

            // Resolves the chosen user back to an Oid by UserName and stores it as a string;
            // assigning null clears the stored id.
            set {
                if (value != null) {
                    string strSql = "SELECT TOP 1 Oid FROM SecuritySystemUser WHERE UserName = @UserName";
                    object keyValue = Session.ExecuteScalar(strSql, new string[] { "@UserName" }, new object[] { value.UserName });
                    this.RequestByUserId = keyValue.ToString();
                }
                else {
                    this.RequestByUserId = null;
                }
            }
        }

        ICollection<SystemUser> _UsersLookup;
        // Feeds the RequestByUser lookup with every user row, loaded once per instance and then
        // reused.
        ICollection<SystemUser> UsersLookup {
            get {
                if (_UsersLookup == null) {
                    _UsersLookup = Session.GetObjectsFromQuery<SystemUser>("Select Oid, UserName, FullName, Signature From SecuritySystemUser");
                }
                return _UsersLookup;
            }
        }
        #endregion


        bool fIsApproved;
        [VisibleInDetailView(false), VisibleInListView(false), ModelDefault("AllowEdit", "False")]
        [ExcelTemplateMember]
        public bool IsApproved {
            get { return this.fIsApproved; }
            set { this.SetPropertyValue("IsApproved", ref fIsApproved, value); }
        }

        // Returns null unless the auto-margin module is on and at least one approval line has a
        // non-zero limit. Otherwise it sums the limits of approved lines only: limits 1000 and
        // 5000 with only the first approved gives 1000.
        [Browsable(false), NonPersistent]
        public decimal? ApprovedTotalAmount {
            get {
                if (this.PurchaseRequisitionApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.AutoMarginBilling, ModuleType.AutoMarginBilling)
                    && this.PurchaseRequisitionApprovalsCollection.Any(a => a.MaxAmountLimit != 0))
                    return this.PurchaseRequisitionApprovalsCollection.Where(o => o.IsApproved).Sum(o => o.MaxAmountLimit);
                return null;
            }
        }

        [VisibleInDetailView(false), VisibleInListView(false), NonPersistent]
        public bool HasApproved {
            get {
                if (this.PurchaseRequisitionApprovalsCollection != null) {
                    foreach (PurchaseRequisitionApprovals approval in this.PurchaseRequisitionApprovalsCollection) {
                        if (approval.IsApproved) return true;
                    }
                }
                return false;
            }
        }

        [VisibleInDetailView(false), VisibleInListView(false), NonPersistent]
        public bool HasRejected {
            get {
                if (this.PurchaseRequisitionApprovalsCollection != null) {
                    foreach (PurchaseRequisitionApprovals approval in this.PurchaseRequisitionApprovalsCollection) {
                        if (approval.IsRejected) return true;
                    }
                }
                return false;
            }
        }

        // Evaluated through the HasRejected alias so the value can be used by name in criteria.
        [PersistentAlias("HasRejected"), Browsable(false)]
        public bool IsRejected {
            get { return (bool)EvaluateAlias("IsRejected"); }
        }

        // Aggregated, so approval lines are owned by the requisition and removed with it. The
        // attribute also excludes them from cloning, and GetDefaultApprover fills this collection.
        [Association("PurchaseRequisitionApprovalsReferencesPurchaseRequisitions", typeof(PurchaseRequisitionApprovals)), Aggregated()]
        [SysaVelModule1Member(ModuleValue.SysaVelStarterPackPlus), NonCloneable]
        public XPCollection<PurchaseRequisitionApprovals> PurchaseRequisitionApprovalsCollection {
            get { return base.GetCollection<PurchaseRequisitionApprovals>("PurchaseRequisitionApprovalsCollection"); }
        }
        // Aggregated detail lines. Their Transferred values drive the status text, locking, delete
        // and cancel rules throughout this class.
        [Association("PurchaseRequisitionDetailsReferencesPurchaseRequisitions", typeof(PurchaseRequisitionDetails)), Aggregated()]
        [ExcelTemplateMember]
        public XPCollection<PurchaseRequisitionDetails> PurchaseRequisitionDetailsCollection {
            get { return base.GetCollection<PurchaseRequisitionDetails>("PurchaseRequisitionDetailsCollection"); }
        }
        bool fIsPast;
        [Browsable(false), NonCloneable()]
        public bool IsPast {
            get { return this.fIsPast; }
            set { SetPropertyValue<bool>("IsPast", ref this.fIsPast, value); }
        }

        // Reports the header table and its detail table as the two tables making up this document.
        public TableType[] TableTypes() {
            return new TableType[] { TableType.PurchaseRequisitions, TableType.PurchaseRequisitionDetails };
        }

        #region IDueDate Members

        // Same delegation as the public UpdateDueDate, so both routes compute the due date the
        // same way.
        void IDueDate.UpdateDueDate(DateTime asOfDate) {
            IDueDateLogic.UpdateDueDate(this, asOfDate);
        }

        // ToArray returns a snapshot of the details, so adding to or removing from the collection
        // later does not change an array already handed out.
        IList<IInventorySOtoPOTransferTo> ISupportInventoryTransferSOtoPO.Details {
            get {
                return this.PurchaseRequisitionDetailsCollection.ToArray();
            }
        }

        Creditors ISupportInventoryPurchaseTransferByDoc.Creditor {
            get {
                return this.Creditor;
            }
        }

        IList<IInventoryTransferTo> ISupportInventoryTransferByDoc.Details {
            get {
                return this.PurchaseRequisitionDetailsCollection.ToArray();
            }
        }

        // Supplies the base class with a fresh array of detail lines as inventory items on each
        // call.
        protected override IInventoryDetailItem[] GetInventoryDetailItems() {
            IInventoryDetailItem[] detail = this.PurchaseRequisitionDetailsCollection.ToArray();

            return detail;
        }

        // Approval lines are exposed live, not as a snapshot, so callers see later additions.
        IEnumerable<IBillingApprovalProcess> IBillingApprovalControl.ApprovalDetails {
            get { return this.PurchaseRequisitionApprovalsCollection; }
        }

        Project IMasterProject.Project {
            get { return this.Project; }
        }

        IList<IDetailProject> IMasterProject.Details {
            get { return this.PurchaseRequisitionDetailsCollection.ToArray(); }
        }

        CostCentre IMasterCostCentre.CostCentre {
            get { return this.CostCentre; }
        }

        IList<IDetailCostCentre> IMasterCostCentre.Details {
            get { return this.PurchaseRequisitionDetailsCollection.ToArray(); }
        }

        // The location comes from StockLocation, a member not declared in this class.
        StockLocations IMasterLocation.Location {
            get { return this.StockLocation; }
        }

        IList<IDetailLocation> IMasterLocation.Details {
            get { return this.PurchaseRequisitionDetailsCollection.ToArray(); }
        }

        [DevExpress.Xpo.DisplayName("Transfer To")]
        [EditorAlias("TransferToInfoPropertyEditor")]
        [NonCloneable()]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "False")]
        [Size(3000)]
        public string TransferToInfo {
            get { return GetPropertyValue<string>("TransferToInfo"); }
            set { SetPropertyValue<string>("TransferToInfo", value); }
        }
        #endregion

        // Blocks saving only when an existing document is cancelled while some line has
        // Transferred > 0. For example, an existing cancelled requisition with one line at
        // Transferred 2 returns false and the Save rule shows the error. New documents, and
        // documents that are not cancelled, always pass.
        [NonPersistent, Browsable(false)]
        [RuleFromBoolProperty(CustomMessageTemplate = "This purchase requisition has been transferred. Transferred document cannot be cancelled.",
            ResultType = ValidationResultType.Error, TargetContextIDs = "Save")]
        public bool DisallowCancelledTransferredTo {
            get {
                if (!this.Session.IsNewObject(this)) {
                    if (IsCancelled) {
                        bool notAllowCancelledTransferedTo = this.PurchaseRequisitionDetailsCollection.Where(o => o.Transferred > 0).Count() == 0;
                        return notAllowCancelledTransferedTo;
                    }
                }
                return true;
            }
        }

        #region ISupportBatchEmail Members

        // The creditor serves as the batch-email recipient company, and the requisition code
        // identifies the document.
        ICompany ISupportBatchEmail.Company {
            get { return this.Creditor; }
        }

        string ISupportBatchEmail.Code {
            get { return this.PurchaseRequisitionCode; }
        }

        #endregion
        #region IUniqueKey Members

        string IUniqueKey.GetCurrentCode() {
            return this.PurchaseRequisitionCode;
        }

        // Unlike OnSaving, this always overwrites the current code with the next generated one.
        void IUniqueKey.GetNextCode() {
            this.PurchaseRequisitionCode = AutoCodeGenerator.GenerateNextDocCode(this.Session, ClassInfo, PurchaseRequisitionDate, Project);
        }

        string IUniqueKey.TableName {
            get { return "PurchaseRequisitions"; }
        }

        string IUniqueKey.DocCodeColumnName {
            get { return "PurchaseRequisitionCode"; }
        }

        string IUniqueKey.DocCodePropertyName {
            get { return "PurchaseRequisitionCode"; }
        }

        #endregion
        #region IRecurring Members

        string IRecurring.DocCode {
            get { return this.PurchaseRequisitionCode; }
            // The setter writes the code through its property, so the unique rule still checks it
            // on save.
            set {
                this.PurchaseRequisitionCode = value;
            }
        }

        // Recurring runs see the document's net total as their amount.
        decimal IRecurring.Amount {
            get { return this.NetTotalAmount; }
        }

        DateTime IRecurring.DocDate {
            get {
                return this.PurchaseRequisitionDate;
            }
            // Unlike IDocDate, this setter goes through the property, so OnChanged runs and may
            // refresh the due date and rate.
            set {
                this.PurchaseRequisitionDate = value;
            }
        }

        #endregion
        #region ITransferable Members

        [Browsable(false)]
        public bool AllowModifyTransferredTransaction {
            // False only when some line is transferred and the user lacks the
            // ModifyTransferredPurchaseTransaction permission. Documents with no transferred lines
            // stay editable for everyone. The class appearance rule uses this value to disable all
            // members.
            get {
                if (PurchaseRequisitionDetailsCollection.Where(o => o.Transferred > 0).Count() > 0
                    && !SecuritySystem.IsGranted(new OperationPermissionRequest("ModifyTransferredPurchaseTransaction"))) return false;
                return true;
            }
        }

        #endregion

    }
    #endregion

}
