/*
 * Holds one purchase order header and its aggregated detail lines and approval rows, and keeps
 * header values consistent as the user edits. A new order is seeded with the working date, a rate
 * of one, a due date and the company profile's delivery address. After that, OnChanged drives the
 * cascades: a creditor change pulls currency, purchaser, term and rates, and a date or term change
 * recomputes the due date. Saving fills an empty document code and can demand a creditor, while
 * deleting removes transfer links and reverts price history. Approval rows set HasApproved, and
 * together with transferred lines this locks editing through the class-level appearance rules.
 * Explicit interface members expose the header and its detail lines to transfer, project, cost
 * centre, location, recurring, batch email and unique-key helpers.
 */
namespace PelriNo.BO.Purchase {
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
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using SYSAVEL.ERP.Sys.Plugin.Base;
    using PelriNo.Attributes;
    using PelriNo.BO.AP;
    using PelriNo.BO.AR;
    using PelriNo.BO.BillingApprovalControl;
    using PelriNo.BO.Inventory;
    using PelriNo.BO.Maint;
    using PelriNo.BO.Others;
    using PelriNo.BO.Purchase;
    using PelriNo.BO.Sales;
    using PelriNo.BO.Stock;
    using PelriNo.Common;
    using PelriNo.Helpers;
    using PelriNo.Interfaces;
    using PelriNo.Localization;
    using PelriNo.Sys;
    using PelriNo.Sys.Security;
    using PelriNo.ValidationRules;
    
    
    /// <summary>
    /// Defines a class that represents a single record of the Purchase.PurchaseOrders table.
    /// </summary>
    [SysaVelStarterPackPlusModule("")]
    [SysaVelModule(ModuleValue.Purchase)]
    [NavigationItem("Purchases")]
    [VisibleInReports()]
    [Appearance("Disable_Creditor_Transferred", "PurchaseOrderDetailsCollection[Not IsNull(TransferLink) Or Transferred > 0].Count() > 0 And Not IsNull(Creditor)", Enabled=false, TargetItems="Creditor", Context="DetailView;ListView", FontColor="Gray")]
    [Appearance("PurchaseOrder_NotAllowEditTransferred", "AllowModifyTransferredTransaction = False", TargetItems="*;PurchaseOrderDetailsCollection", Enabled=false, FontColor="Gray")]
    [Appearance("HasApproved", "HasApproved = true", TargetItems="*;PurchaseOrderApprovalsCollection;Notes", Enabled=false)]
    [Appearance("HasApproved_Action", "HasApproved = true", AppearanceItemType="Action", TargetItems="PurchaseTransfer;PurchasePartialTransfer", Enabled=false)]
    [XafDefaultProperty("PurchaseOrderCode")]
    [FriendlyKeyProperty("PurchaseOrderCode")]
    [System.ComponentModel.DisplayName("Purchase Orders")]
    [ImageName("Sales_SO")]
    [RuleCriteria(DefaultContexts.Save, "PurchaseOrderDetailsCollection[Transferred > 0].Count() == 0", ResultType=ValidationResultType.Error, CustomMessageTemplate="{PurchaseOrderCode} has been transferred.")]
    [DefaultClassOptions()]
    [PurchasePermissions()]
    [ManagerPermissions("Navigate;Read")]
    [ModelDefault("IsCloneable", "True")]
    [UserDefaultValue("CostCentre", "CostCentre")]
    [UserDefaultValue("Purchaser", "Purchaser")]
    [CopyMemberAlias("Address1","P_Address1")]
    [CopyMemberAlias("Address2","P_Address2")]
    [CopyMemberAlias("Address3","P_Address3")]
    [CopyMemberAlias("Address4","P_Address4")]
    [CopyMemberAlias("Phone","P_Phone")]
    [CopyMemberAlias("Fax","P_Fax")]
    [CopyMemberAlias("DeliverAddress1","P_DOAddress1")]
    [CopyMemberAlias("DeliverAddress2","P_DOAddress2")]
    [CopyMemberAlias("DeliverAddress3","P_DOAddress3")]
    [CopyMemberAlias("DeliverAddress4","P_DOAddress4")]
    [CopyMemberAlias("DeliverPhone","P_DOPhone")]
    [CopyMemberAlias("DeliverFax","P_DOFax")]
    [CopyMemberAlias("DeliverContact","P_DOContact")]
    [CopyMemberAlias("Attention","P_Attention")]
    [CopyMemberAlias("ReferenceNo","P_ReferenceNo")]
    [CopyMemberAlias("Ref1","P_Ref1")]
    [CopyMemberAlias("Ref2","P_Ref2")]
    [CopyMemberAlias("Remark1","P_Remark1")]
    [CopyMemberAlias("Remark2","P_Remark2")]
    [ListViewFilter("All", "")]
    [ListViewFilter("Today", "[PurchaseOrderDate] = LocalDateTimeToday()")]
    [ListViewFilter("This week", "[PurchaseOrderDate] >= LocalDateTimeThisWeek() AND [PurchaseOrderDate] < LocalDateTimeNextWeek()")]
    [ListViewFilter("This month", "[PurchaseOrderDate] >= LocalDateTimeThisMonth() AND [PurchaseOrderDate] < LocalDateTimeNextMonth()")]
    [OnlineVideo(typeof(PurchaseOrders))]
    public class PurchaseOrders : PurchaseBaseObject, IDocBase, IBaseObject, IDocDate
        , IUserDefineField, ISupportInventoryPurchaseTransferByDoc, ISupportInventoryTransferByDoc, IDueDate, IMasterProject, IMasterCostCentre, IMasterLocation, ITransferToInfo, ITransferFromInfo, ISupportDocBase, IBillingApprovalControl, ISuspendedCheck, ITransferFromSalesInfo, ISupportBatchEmail, ISupportInventoryTransferSOtoPO, ISupportGroupFooter, IUniqueKey, IRecurring, ITransferablePurchaseDoc, ITransferableDoc, ISupportRulePosting {
        
        // Backing fields for the persisted header properties; each property writes through
        // SetPropertyValue, so change notification and OnChanged fire on every real change.
        private String fPurchaseOrderCode;
        
        private DateTime fPurchaseOrderDate;
        
        private Boolean fIsClosed;
        
        private String fCreditorName;
        
        private String fAttention;
        
        private String fPhone;
        
        private String fFax;
        
        [VisibleInListView(false)]
        private String fReferenceNo;
        
        private PelriNo.BO.Maint.Terms fTerm;
        
        private DateTime fRequireDate;
        
        private String fDeliveryTerm;
        
        private String fRef1;
        
        private String fRef2;
        
        private String fRemark1;
        
        private String fRemark2;
        
        private String fDeliverContact;
        
        private String fDeliverPhone;
        
        private String fDeliverFax;
        
        private CostCentre fCostCentre;
        
        private String fAddress1;
        
        private String fAddress2;
        
        private String fAddress3;
        
        private String fAddress4;
        
        private String fDeliverAddress1;
        
        private String fDeliverAddress2;
        
        private String fDeliverAddress3;
        
        private String fDeliverAddress4;
        
        [VisibleInListView(false)]
        private DateTime fDueDate;
        
        private Boolean fIsPast;
        
        private Boolean fIsApproved;
        
        // Holds the order date as it was before the first date edit on an already saved record.
        // DateTime.MinValue means nothing has been captured yet. OnChanged is its only writer, and
        // because it is non-persistent it resets whenever the object is reloaded.
        [NonPersistent()]
        [Browsable(false)]
        public DateTime DefaultTransactionDate {
            get;
            private set;
        } = DateTime.MinValue;
        
        // Reads the system setting on every access and defaults to true when the setting is
        // absent; OnSaving uses it to decide whether a save without a creditor is rejected.
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [NonPersistent()]
        public Boolean CompulsorySelectSupplierToTransfer {
            get {
                return SystemData.GetSystemData<Boolean>(this.Session, "CompulsorySelectSupplierToTransfer", true);
            }
        }
        
        // The posting-period rule on PurchaseOrderDate targets IsCheckValid = True, so setting
        // this to false lets a save skip that rule; it starts as true.
        [NonPersistent()]
        [Browsable(false)]
        public bool IsCheckValid { get; set; } = true;
        
        // Not editable in the UI and not copied when cloning; when set, it adds the Closed text to
        // GetObjectStatus.
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [DevExpress.Xpo.DisplayName("Close")]
        [NonCloneable()]
        public Boolean IsClosed {
            get {
                return this.fIsClosed;
            }
            set {
                SetPropertyValue("IsClosed", ref this.fIsClosed, value);
            }
        }
        
        // Snapshot of the creditor's company name filled by LoadCompanyInfo; it also serves as
        // IDocBase.Description.
        [XafDisplayName("Creditor Name")]
        [ExcelTemplateMember()]
        public String CreditorName {
            get {
                return this.fCreditorName;
            }
            set {
                SetPropertyValue("CreditorName", ref this.fCreditorName, value);
            }
        }
        
        [VisibleInListView(false)]
        public String Attention {
            get {
                return this.fAttention;
            }
            set {
                SetPropertyValue("Attention", ref this.fAttention, value);
            }
        }
        
        [Size(100)]
        [VisibleInListView(false)]
        public String Phone {
            get {
                return this.fPhone;
            }
            set {
                SetPropertyValue("Phone", ref this.fPhone, value);
            }
        }
        
        [Size(100)]
        [VisibleInListView(false)]
        public String Fax {
            get {
                return this.fFax;
            }
            set {
                SetPropertyValue("Fax", ref this.fFax, value);
            }
        }
        
        [VisibleInListView(false)]
        [Size(50)]
        [ExcelTemplateMember()]
        public String ReferenceNo {
            get {
                return this.fReferenceNo;
            }
            set {
                SetPropertyValue("ReferenceNo", ref this.fReferenceNo, value);
            }
        }
        
        // Stored in the TermId column. A change recomputes the due date in OnChanged, and a
        // creditor change overwrites it with the creditor's term or the default term.
        [Persistent("TermId")]
        [ExcelTemplateMember()]
        public PelriNo.BO.Maint.Terms Term {
            get {
                return this.fTerm;
            }
            set {
                SetPropertyValue("Term", ref this.fTerm, value);
            }
        }
        
        [VisibleInListView(false)]
        [ExcelTemplateMember()]
        public DateTime RequireDate {
            get {
                return this.fRequireDate;
            }
            set {
                SetPropertyValue("RequireDate", ref this.fRequireDate, value);
            }
        }
        
        [VisibleInListView(false)]
        [Size(50)]
        public String DeliveryTerm {
            get {
                return this.fDeliveryTerm;
            }
            set {
                SetPropertyValue("DeliveryTerm", ref this.fDeliveryTerm, value);
            }
        }
        
        [VisibleInListView(false)]
        [Size(50)]
        public String Ref1 {
            get {
                return this.fRef1;
            }
            set {
                SetPropertyValue("Ref1", ref this.fRef1, value);
            }
        }
        
        [VisibleInListView(false)]
        [Size(50)]
        public String Ref2 {
            get {
                return this.fRef2;
            }
            set {
                SetPropertyValue("Ref2", ref this.fRef2, value);
            }
        }
        
        [VisibleInListView(false)]
        [Size(50)]
        public String Remark1 {
            get {
                return this.fRemark1;
            }
            set {
                SetPropertyValue("Remark1", ref this.fRemark1, value);
            }
        }
        
        [VisibleInListView(false)]
        [Size(50)]
        public String Remark2 {
            get {
                return this.fRemark2;
            }
            set {
                SetPropertyValue("Remark2", ref this.fRemark2, value);
            }
        }
        
        [VisibleInListView(false)]
        [Size(50)]
        public String DeliverContact {
            get {
                return this.fDeliverContact;
            }
            set {
                SetPropertyValue("DeliverContact", ref this.fDeliverContact, value);
            }
        }
        
        [VisibleInListView(false)]
        [Size(100)]
        public String DeliverPhone {
            get {
                return this.fDeliverPhone;
            }
            set {
                SetPropertyValue("DeliverPhone", ref this.fDeliverPhone, value);
            }
        }
        
        [VisibleInListView(false)]
        [Size(100)]
        public String DeliverFax {
            get {
                return this.fDeliverFax;
            }
            set {
                SetPropertyValue("DeliverFax", ref this.fDeliverFax, value);
            }
        }
        
        // The lookup offers only active cost centres; the value is stored in CostCentreId and is
        // also exposed as IMasterCostCentre.CostCentre.
        [RuleCompulsorySelectCostCentre()]
        [Persistent("CostCentreId")]
        [VisibleInListView(false)]
        [ExcelTemplateMember()]
        [DataSourceCriteria("IsActive = True")]
        public CostCentre CostCentre {
            get {
                return this.fCostCentre;
            }
            set {
                SetPropertyValue("CostCentre", ref this.fCostCentre, value);
            }
        }
        
        // Address1 to Address4 hold the creditor's address: LoadCompanyInfo copies them from the
        // creditor and ClearCompanyInfo sets them to null.
        [VisibleInListView(false)]
        public String Address1 {
            get {
                return this.fAddress1;
            }
            set {
                SetPropertyValue("Address1", ref this.fAddress1, value);
            }
        }
        
        [VisibleInListView(false)]
        public String Address2 {
            get {
                return this.fAddress2;
            }
            set {
                SetPropertyValue("Address2", ref this.fAddress2, value);
            }
        }
        
        [VisibleInListView(false)]
        public String Address3 {
            get {
                return this.fAddress3;
            }
            set {
                SetPropertyValue("Address3", ref this.fAddress3, value);
            }
        }
        
        [VisibleInListView(false)]
        public String Address4 {
            get {
                return this.fAddress4;
            }
            set {
                SetPropertyValue("Address4", ref this.fAddress4, value);
            }
        }
        
        // DeliverAddress1 to DeliverAddress4 are seeded from the company profile at construction,
        // not from the creditor, and are left alone by LoadCompanyInfo and ClearCompanyInfo.
        [VisibleInListView(false)]
        public String DeliverAddress1 {
            get {
                return this.fDeliverAddress1;
            }
            set {
                SetPropertyValue("DeliverAddress1", ref this.fDeliverAddress1, value);
            }
        }
        
        [VisibleInListView(false)]
        public String DeliverAddress2 {
            get {
                return this.fDeliverAddress2;
            }
            set {
                SetPropertyValue("DeliverAddress2", ref this.fDeliverAddress2, value);
            }
        }
        
        [VisibleInListView(false)]
        public String DeliverAddress3 {
            get {
                return this.fDeliverAddress3;
            }
            set {
                SetPropertyValue("DeliverAddress3", ref this.fDeliverAddress3, value);
            }
        }
        
        [VisibleInListView(false)]
        public String DeliverAddress4 {
            get {
                return this.fDeliverAddress4;
            }
            set {
                SetPropertyValue("DeliverAddress4", ref this.fDeliverAddress4, value);
            }
        }
        
        // Detail lines are aggregated, so they are deleted with the header. This same collection
        // backs DetailsCollection, GetInventoryDetailItems, GetObjectStatus and every explicit
        // Details member.
        [Association("PurchaseOrderDetailsReferencesPurchaseOrders", typeof(PurchaseOrderDetails))]
        [Aggregated()]
        [ExcelTemplateMember()]
        public XPCollection<PurchaseOrderDetails> PurchaseOrderDetailsCollection {
            get {
                return GetCollection<PurchaseOrderDetails>("PurchaseOrderDetailsCollection");
            }
        }
        
        // XPO creates and loads objects through this session constructor; setup for new records
        // lives in AfterConstruction, which runs only when an object is created, not when it is
        // loaded.
        public PurchaseOrders(Session session) : 
                base(session) {
        }
        
        // The date is set before UpdateDueDate because the due date is computed from it. The
        // explicit UpdateDueDate call is needed: with no creditor yet, OnChanged returns early on
        // the date change and never reaches its own due-date step. The rate of one matches a
        // local-currency order until a creditor is chosen.
        public override void AfterConstruction() {
            base.AfterConstruction();
            PurchaseOrderDate = AppData.WorkingDate;
            CurrencyRate = Decimal.One;
            UpdateDueDate(PurchaseOrderDate);
            LoadCompanyProfileDeliveryAddress();
        }
        
        // FindObject with a null criteria returns the first company profile found. If no profile
        // exists, the delivery fields stay empty.
        private void LoadCompanyProfileDeliveryAddress() {
            CompanyProfile company = this.Session.FindObject<CompanyProfile>(null);
            if ((company != null)) {
                this.DeliverAddress1 = company.Address1;
                this.DeliverAddress2 = company.Address2;
                this.DeliverAddress3 = company.Address3;
                this.DeliverAddress4 = company.Address4;
                this.DeliverContact = company.ContactPerson;
                this.DeliverFax = company.Fax1;
                this.DeliverPhone = company.Phone1;
            }
        }
        
        // Gives the base class the detail list it works over.
        protected override System.Collections.IList DetailsCollection {
            get {
                return this.PurchaseOrderDetailsCollection;
            }
        }
        
        // Tells the base class which property holds the document date.
        protected override string DocDatePropertyName {
            get {
                return "PurchaseOrderDate";
            }
        }
        
        // Delegates to the shared due-date logic, passing this object as IDueDate; the explicit
        // IDueDate.UpdateDueDate below does the same, so both entry points give one result.
        public void UpdateDueDate(DateTime asOfDate) {
            IDueDateLogic.UpdateDueDate(this, asOfDate);
        }

        string IDocBase.DocCode {
            get {
                return this.PurchaseOrderCode;
            }
        }
        
        DateTime IDocDate.DocDate {
            get {
                return this.PurchaseOrderDate;
            }
            set {
                PurchaseOrderDate = value;
            }
        }
        
        string IDocBase.Description {
            get {
                return this.CreditorName;
            }
        }
        
        // Builds a comma-separated, localized status in the fixed order Closed, Cancelled,
        // Transferred, IsPast, and returns an empty string when none apply. For example, a closed
        // order with one line whose Transferred is above zero yields the closed text, a comma and
        // a space, then the transferred text.
        public override string GetObjectStatus() {
            string objStatus = string.Empty;
            if (IsClosed) objStatus += (objStatus == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.Closed);
            if (IsCancelled) objStatus += (objStatus == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.Cancelled);
            if (PurchaseOrderDetailsCollection.Where(o => o.Transferred > decimal.Zero).Count() > 0) objStatus += (objStatus == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.Transferred);
            if (IsPast) objStatus += (objStatus == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.IsPast);
            return objStatus;
        }
        
        // Runs only when ObjectSpaceHelper.IsRoot is true and the object is not marked deleted.
        // The code is generated only when empty, so a code typed by the user is kept, and
        // generation uses the current date and project. The thrown exception stops the save before
        // base.OnSaving runs.
        protected override void OnSaving() {
            if (ObjectSpaceHelper.IsRoot(this) && !this.Session.IsObjectMarkedDeleted(this)) {
                if ((string.IsNullOrEmpty(PurchaseOrderCode)))
                    PurchaseOrderCode = AutoCodeGenerator.GenerateNextDocCode(this.Session, this.ClassInfo, this.PurchaseOrderDate, this.Project);
                if (Creditor == null && CompulsorySelectSupplierToTransfer)
                    throw new UserFriendlyException(MessagesLocalizer.Active.GetLocalizedString("SelectSupplier"));
            }
            base.OnSaving();
        }
        
        // Before base deletion proceeds, deletes every purchase transfer link whose detail points
        // at this order. Then, for each line that has both a stock item and a UOM, it asks
        // StockPurchasePriceHistory to update the purchase price history for the deleted line.
        protected override void OnDeleting() {
            XPCollection<PurchaseTransferLink> pOlinks = new XPCollection<PurchaseTransferLink>(Session, new BinaryOperator("PurchaseOrderDetail.PurchaseOrder", this));
            XPCollection<SOTOPOTransferLink> soLinks = new XPCollection<SOTOPOTransferLink>(Session, new BinaryOperator("PurchaseOrderDetail.SOTOPOTransferLink", this));
            this.Session.Delete(pOlinks);
            foreach (PurchaseOrderDetails details in PurchaseOrderDetailsCollection.Where(o => o.Stock != null && o.UOM != null)) {
                StockPurchasePriceHistory.UpdateDeletedPrice(this.Session, details);
            }
            base.OnDeleting();
        }
        
        // Calls the base first, then cascades header changes to lines and related header fields.
        protected override void OnChanged(string propertyName, object oldValue, object newValue) {
            base.OnChanged(propertyName, oldValue, newValue);
            // Copies the header's tax-inclusive flag to every detail line, so all lines follow the
            // header.
            if ((propertyName == "IsTaxInclusive")) {
                foreach (PurchaseOrderDetails dt in PurchaseOrderDetailsCollection) {
                    dt.IsTaxInclusive = this.IsTaxInclusive;
                }
            }
            if (((propertyName == "Creditor") 
                        || (propertyName == "PurchaseOrderDate"))) {
                // Only the first date change on a saved record is captured. Changing D1 to D2 and
                // then to D3 leaves DefaultTransactionDate at D1, because after the first change
                // it is no longer MinValue.
                if (!IsNew && DefaultTransactionDate == DateTime.MinValue && propertyName == "PurchaseOrderDate") DefaultTransactionDate = (DateTime)oldValue;
                if (propertyName == "Creditor") {
                    // Each of these fields falls back to a default when the creditor is cleared:
                    // local currency, default purchaser, default term. Setting Term re-enters
                    // OnChanged and recomputes the due date. Currency is then non-null, so the
                    // rates come from its default purchase rates.
                    Currency = Creditor == null ? Currencies.GetLocalCurrency(Session) : Creditor.Currency;
                    Purchaser = Creditor == null ? Purchasers.GetDefault(Session) : Creditor.Purchaser;
                    Term = Creditor == null ? Terms.GetDefault(Session) : Creditor.Term;
                    CurrencyRate = Currency.DefaultPurchaseRate;
                    ReverseRate = Currency.DefaultPurchaseReverseRate;
                }
                // Without a creditor the period-rate step is skipped. For a date change this
                // also skips it.
                if (this.Creditor == null) return;
                // The period rate replaces the default rate only for a new, unsaved order that is
                // not loading or saving, has a foreign currency and has a set date. For example,
                // with a default of 4.2 and a period rate of 4.35 the rate becomes 4.35; a period
                // rate of zero keeps 4.2.
                bool isNew = Session.IsNewObject(this);
                if (isNew && !IsLoading && !IsSaving && Currency.IsForeign && PurchaseOrderDate != DateTime.MinValue) {
                    decimal rate = Currencies.GetPurchaseCurrencyRateByPeriod(Session, Currency.Id, PurchaseOrderDate);
                    if (rate > decimal.Zero) CurrencyRate = rate;
                }
            }
            // A Term change always reaches this step. A PurchaseOrderDate change reaches it only
            // when a creditor is set, because of the early return above.
            if ((propertyName == "PurchaseOrderDate") 
                        || (propertyName == "Term")) {
                UpdateDueDate(PurchaseOrderDate);
            }
        }

        // Copies the creditor's contact details into the header snapshot, using empty strings when
        // there is no creditor. OnChanged does not call it, so callers must invoke it after
        // changing the creditor.
        public void LoadCompanyInfo() {
            CreditorName = Creditor == null ? string.Empty : Creditor.CompanyName;
            Address1 = Creditor == null ? string.Empty : Creditor.Address1;
            Address2 = Creditor == null ? string.Empty : Creditor.Address2;
            Address3 = Creditor == null ? string.Empty : Creditor.Address3;
            Address4 = Creditor == null ? string.Empty : Creditor.Address4;
            Attention = Creditor == null ? string.Empty : Creditor.ContactPerson;
            Fax = Creditor == null ? string.Empty : Creditor.FaxNo1;
            Phone = Creditor == null ? string.Empty : Creditor.PhoneNo1;
        }

        // Clearing Creditor first fires OnChanged, which resets currency, purchaser, term and
        // rates to their defaults. The snapshot fields are then set to null rather than to empty
        // strings.
        public void ClearCompanyInfo() {
            Creditor = null;
            CreditorName = null;
            Address1 = null;
            Address2 = null;
            Address3 = null;
            Address4 = null;
            Attention = null;
            Fax = null;
            Phone = null;
        }
        // Uniqueness is enforced by both a unique database index and a validation rule; the code
        // is limited to 30 characters and is not cloned, so a copied order gets a fresh code when
        // it is saved.
        [Indexed(Name="UQ_PurchaseOrders_PurchaseOrderCode", Unique=true)]
        [RuleUniqueValue(CustomMessageTemplate="Purchase Order '{PurchaseOrderCode}' already exists.")]
        [Size(30)]
        [AutoDocCode(DateField="PurchaseOrderDate", ProjectField="Project", TableName="PurchaseOrders")]
        [XafDisplayName("PO #")]
        [EditorAlias("SysaVelAutoCodeEditor")]
        [NonCloneable()]
        [ImmediatePostData()]
        [ExcelTemplateMember()]
        public String PurchaseOrderCode {
            get {
                return this.fPurchaseOrderCode;
            }
            set {
                SetPropertyValue("PurchaseOrderCode", ref this.fPurchaseOrderCode, value);
            }
        }
        
        // The posting-period rule applies only while IsCheckValid is true. Changes drive the due
        // date, the period currency rate and DefaultTransactionDate in OnChanged.
        [XafDisplayName("Date")]
        [RulePostingPeriod(TargetCriteria="IsCheckValid = True")]
        [RuleCutoffDate()]
        [NonCloneable()]
        [ImmediatePostData()]
        [ExcelTemplateMember()]
        public DateTime PurchaseOrderDate {
            get {
                return this.fPurchaseOrderDate;
            }
            set {
                SetPropertyValue("PurchaseOrderDate", ref this.fPurchaseOrderDate, value);
            }
        }
        
        // Not editable in the UI; UpdateDueDate maintains it from the date and term.
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [ExcelTemplateMember()]
        [NonCloneable()]
        public DateTime DueDate {
            get {
                return this.fDueDate;
            }
            set {
                SetPropertyValue("DueDate", ref this.fDueDate, value);
            }
        }
        
        // When true, adds the IsPast text to GetObjectStatus.
        [Browsable(false)]
        [NonCloneable()]
        public bool IsPast {
            get {
                return this.fIsPast;
            }
            set {
                SetPropertyValue("IsPast", ref this.fIsPast, value);
            }
        }
        
        // Lists both the header table and the detail table that make up this document.
        public TableType[] TableTypes() {
            return new TableType[] {
                    TableType.PurchaseOrders,
                    TableType.PurchaseOrderDetails};
        }
        
        // ToArray returns a fixed-size array copy of the lines, so consumers cannot add or remove
        // lines through this list.
        IList<IInventoryTransferTo> ISupportInventoryTransferByDoc.Details {
            get {
                return this.PurchaseOrderDetailsCollection.ToArray();
            }
        }
        
        IList<IInventorySOtoPOTransferTo> ISupportInventoryTransferSOtoPO.Details {
            get {
                return this.PurchaseOrderDetailsCollection.ToArray();
            }
        }
        
        Creditors ISupportInventoryPurchaseTransferByDoc.Creditor {
            get {
                return this.Creditor;
            }
        }
        
        void IDueDate.UpdateDueDate(DateTime asOfDate) {
            IDueDateLogic.UpdateDueDate(this, asOfDate);
        }
        
        // Supplies the base class with the detail lines as inventory items, using the same
        // array-copy approach as the Details members.
        protected override IInventoryDetailItem[] GetInventoryDetailItems() {
            IInventoryDetailItem[] items = this.PurchaseOrderDetailsCollection.ToArray();
            return items;
        }
        
        Project IMasterProject.Project {
            get {
                return this.Project;
            }
        }
        
        IList<IDetailProject> IMasterProject.Details {
            get {
                return this.PurchaseOrderDetailsCollection.ToArray();
            }
        }
        
        CostCentre IMasterCostCentre.CostCentre {
            get {
                return this.CostCentre;
            }
        }
        
        IList<IDetailCostCentre> IMasterCostCentre.Details {
            get {
                return this.PurchaseOrderDetailsCollection.ToArray();
            }
        }
        
        StockLocations IMasterLocation.Location {
            get {
                return this.StockLocation;
            }
        }
        
        IList<IDetailLocation> IMasterLocation.Details {
            get {
                return this.PurchaseOrderDetailsCollection.ToArray();
            }
        }
        
        // The three transfer-info strings have no explicit backing field; XPO stores them through
        // GetPropertyValue and SetPropertyValue. Each is read-only in the UI, up to 3000
        // characters and not cloned.
        [EditorAlias("TransferFromInfoPropertyEditor")]
        [NonCloneable()]
        [ModelDefault("AllowEdit", "False")]
        [VisibleInListView(false)]
        [DevExpress.Xpo.Size(3000)]
        [DevExpress.Xpo.DisplayName("Transfer From")]
        public String TransferFromInfo {
            get {
                return GetPropertyValue<String>("TransferFromInfo");
            }
            set {
                SetPropertyValue<String>("TransferFromInfo", value);
            }
        }
        
        [EditorAlias("TransferFromInfoPropertyEditor")]
        [NonCloneable()]
        [ModelDefault("AllowEdit", "False")]
        [VisibleInListView(false)]
        [DevExpress.Xpo.Size(3000)]
        [DevExpress.Xpo.DisplayName("Transfer From SO")]
        public String TransferFromSOInfo {
            get {
                return GetPropertyValue<String>("TransferFromSOInfo");
            }
            set {
                SetPropertyValue<String>("TransferFromSOInfo", value);
            }
        }
        
        [EditorAlias("TransferToInfoPropertyEditor")]
        [NonCloneable()]
        [ModelDefault("AllowEdit", "False")]
        [VisibleInListView(false)]
        [DevExpress.Xpo.Size(3000)]
        [DevExpress.Xpo.DisplayName("Transfer To")]
        public String TransferToInfo {
            get {
                return GetPropertyValue<String>("TransferToInfo");
            }
            set {
                SetPropertyValue<String>("TransferToInfo", value);
            }
        }
        
        // Returns null for an invalidated object. Otherwise it takes the first DocumentInfo entry
        // that has a FirstCreatedUserId, falls back to the current user's id, and returns an empty
        // string when neither exists.
        [Browsable(false)]
        public string RequestByUserId {
            get {
                if (((IXPInvalidateableObject)this).IsInvalidated) return null;
                DocumentInfo firstOrDefaultDocumentInfo = this.DocumentInfo?.Where(o => !String.IsNullOrEmpty(o.FirstCreatedUserId)).FirstOrDefault();
                string requestUserId = string.Empty;
                if ((firstOrDefaultDocumentInfo?.FirstCreatedUserId != null) && (!string.IsNullOrEmpty(firstOrDefaultDocumentInfo?.FirstCreatedUserId))) {
                    requestUserId = firstOrDefaultDocumentInfo.FirstCreatedUserId;
                } else {
                    if (SecuritySystem.CurrentUserId != null) requestUserId = SecuritySystem.CurrentUserId.ToString();
                }
                return requestUserId;
            }
        }
        
        // Persisted approval flag, hidden from both list and detail views and read-only.
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "False")]
        [ExcelTemplateMember()]
        public bool IsApproved {
            get {
                return this.fIsApproved;
            }
            set {
                SetPropertyValue("IsApproved", ref this.fIsApproved, value);
            }
        }
        
        // Null unless the approvals collection exists, the approval module is enabled and at least
        // one row has a non-zero limit. In that case it sums the limits of approved rows only; for
        // example, approved 1000 and unapproved 5000 gives 1000.
        [Browsable(false)]
        [NonPersistent()]
        public decimal? ApprovedTotalAmount {
            get {
                if ((PurchaseOrderApprovalsCollection != null) && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BillingApprovalControl, ModuleType.Enterprise) && PurchaseOrderApprovalsCollection.Any(a => a.MaxAmountLimit != decimal.Zero)) {
                    return PurchaseOrderApprovalsCollection.Where(o => o.IsApproved).Sum(o => o.MaxAmountLimit);
                }
                return null;
            }
        }
        
        // True as soon as any approval row is approved, and always false when the approval module
        // is disabled. The class-level appearance rules use it to lock the fields, the approvals
        // and the transfer actions.
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [NonPersistent()]
        public Boolean HasApproved {
            get {
                if ((PurchaseOrderApprovalsCollection != null) && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BillingApprovalControl, ModuleType.Enterprise)) {
                    foreach (PurchaseOrderApprovals a in PurchaseOrderApprovalsCollection) {
                        if (a.IsApproved) return true;
                    }
                }
                return false;
            }
        }
        
        // Same scan as HasApproved, but looks for any rejected row.
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [NonPersistent()]
        public Boolean HasRejected {
            get {
                if ((PurchaseOrderApprovalsCollection != null) && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BillingApprovalControl, ModuleType.Enterprise)) {
                    foreach (PurchaseOrderApprovals a in PurchaseOrderApprovalsCollection) {
                        if (a.IsRejected) return true;
                    }
                }
                return false;
            }
        }
        
        // Exposes HasRejected as a persistent alias, evaluated through EvaluateAlias.
        [PersistentAlias("HasRejected")]
        [Browsable(false)]
        public bool IsRejected {
            get {
                return ((bool)(this.EvaluateAlias("IsRejected")));
            }
        }
        
        // Approval rows are aggregated with the order, tied to the approval module and not copied
        // when cloning.
        [Association("PurchaseOrderApprovalsReferencesPurchaseOrders", typeof(PurchaseOrderApprovals))]
        [Aggregated()]
        [SysaVelModule2Member(ModuleValue2.BillingApprovalControl)]
        [NonCloneable()]
        public XPCollection<PurchaseOrderApprovals> PurchaseOrderApprovalsCollection {
            get {
                return GetCollection<PurchaseOrderApprovals>("PurchaseOrderApprovalsCollection");
            }
        }
        
        IEnumerable<IBillingApprovalProcess> IBillingApprovalControl.ApprovalDetails {
            get {
                return PurchaseOrderApprovalsCollection;
            }
        }
        
        // Does nothing when approval rows already exist. The query ranks approvers per level for
        // the purchase order table type, preferring the default approver and then the lowest user
        // id, keeps rank 1 and orders the rows by level. Two rows with the same rank both come
        // back.
        void IBillingApprovalControl.GetDefaultApprover() {
            if (PurchaseOrderApprovalsCollection.Count == 0) {
                string strSQL = String.Format("SELECT Level, ApproverUserID, MaxAmountLimit, Rank FROM (SELECT RANK() over (Partition By BA.LEVEL, BA.TableId ORDER BY IsDefaultApprover desc, ApproverUserId) 'Rank', BAD.ApproverUserId, BA.LEVEL, BA.TableId, BA.MaxAmountLimit FROM BillingApprovalDetails BAD JOIN BillingApprovals BA ON BA.Id = BAD.BillingApprovalId) Approver WHERE Rank = 1 AND TableId = {0} Order By Level", (int)TableType.PurchaseOrders);
                SelectedData data = Session.ExecuteQuery(strSQL);
                PelriNo.BO.BillingApprovalControl.PurchaseOrderApprovals po = null;
                Guid gUserId = Guid.Empty;
                foreach (SelectStatementResultRow row in data.ResultSet[0].Rows) {
                    // Values are read by position in the SELECT list, so reordering the columns
                    // breaks this mapping. A failed parse leaves Guid.Empty or zero, and the Level
                    // cast requires an int column.
                    Guid.TryParse(row.Values[1].ToString(), out gUserId);
                    decimal maxAmount = new decimal();
                    decimal.TryParse(row.Values[2].ToString(), out maxAmount);
                    po = new PelriNo.BO.BillingApprovalControl.PurchaseOrderApprovals(Session, gUserId);
                    po.Level = (int)row.Values[0];
                    po.MaxAmountLimit = maxAmount;
                    PurchaseOrderApprovalsCollection.Add(po);
                }
            }
        }
        
        // The save-context rule fails only for an existing, cancelled order with at least one
        // transferred line; new orders and orders that are not cancelled always pass.
        [NonPersistent()]
        [RuleFromBoolProperty(CustomMessageTemplate="This purchase order has been transferred. Transferred document cannot be cancelled.", TargetContextIDs="Save", ResultType=ValidationResultType.Error)]
        [Browsable(false)]
        public bool DisallowCancelledTransferredTo {
            get {
                if (!this.Session.IsNewObject(this)) {
                    if (this.IsCancelled) {
                        bool valid = this.PurchaseOrderDetailsCollection.Where(o => o.Transferred > decimal.Zero).Count() == 0;
                        return valid;
                    }
                }
                return true;
            }
        }
        
        // Batch email addresses the creditor and labels each message with the order code.
        ICompany ISupportBatchEmail.Company {
            get => this.Creditor;
        }
        
        string ISupportBatchEmail.Code {
            get => this.PurchaseOrderCode;
        }
        
        string IUniqueKey.GetCurrentCode() {
            return PurchaseOrderCode;
        }
        
        // Unlike OnSaving, this regenerates the code even when one already exists, again using the
        // current date and project.
        void IUniqueKey.GetNextCode() {
            PurchaseOrderCode = PelriNo.Helpers.AutoCodeGenerator.GenerateNextDocCode(this.Session, this.ClassInfo, this.PurchaseOrderDate, this.Project);
        }
        
        // These names must match the persisted table, column and property so that uniqueness
        // checks target PurchaseOrderCode.
        string IUniqueKey.TableName {
            get => "PurchaseOrders";
        }
        
        string IUniqueKey.DocCodeColumnName {
            get => "PurchaseOrderCode";
        }
        
        string IUniqueKey.DocCodePropertyName {
            get => "PurchaseOrderCode";
        }
        // False only when some line is transferred and the user lacks the
        // ModifyTransferredPurchaseTransaction permission; the class-level appearance rule then
        // disables every item and the details collection.
        [Browsable(false)]
        public bool AllowModifyTransferredTransaction {
            get {
                if (PurchaseOrderDetailsCollection.Where(o => o.Transferred > decimal.Zero).Count() > 0 && !SecuritySystem.IsGranted(new OperationPermissionRequest("ModifyTransferredPurchaseTransaction"))) return false;
                else return true;
            }
        }
        
        // The recurring feature reads and writes the order code and date directly through these
        // members.
        string IRecurring.DocCode {
            get {
                return this.PurchaseOrderCode;
            }
            set {
                this.PurchaseOrderCode = value;
            }
        }
        
        // The recurring amount is the base class's NetTotalAmount.
        decimal IRecurring.Amount {
            get {
                return this.NetTotalAmount;
            }
        }
        
        DateTime IRecurring.DocDate {
            get {
                return this.PurchaseOrderDate;
            }
            set {
                this.PurchaseOrderDate = value;
            }
        }
    }
}
