/*
 * Defines the persisted purchase invoice document: a header holding the supplier, dates,
 * addresses, term, currency and cost centre, plus aggregated detail lines and approval rows.
 * Header edits cascade through OnChanged, so picking a supplier or date also resets currency,
 * rate, term and due date. On save, a root invoice gets a generated code, its lines are prepared,
 * and it is posted to a Bills record that shares its Id; deleting the invoice removes that bill
 * and the serial-number stock-ins. Knock-off validation depends on ReadKnockoffObjectValues having
 * snapshotted header and line values before editing. The rule properties then compare current
 * values with that snapshot.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.ConditionalAppearance;
using System.ComponentModel;
using DevExpress.Persistent.BaseImpl;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Xpo.DB;
using PelriNo.BO.AP;
using PelriNo.BO.Maint;
using PelriNo.Sys;
using PelriNo.Sys.Security;
using PelriNo.Helpers;
using PelriNo.Common;
using PelriNo.Attributes;
using PelriNo.ValidationRules;
using PelriNo.Sys.Attributes;
using SYSAVEL.ERP.Sys.Plugin.Base;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Purchase
{
    // Several attribute criteria carry rules. The supplier is locked once any detail line has a
    // transfer link. Every item and both transfer actions are locked once any approval is
    // approved. The supplier invoice number must be unique per supplier company code. Copying maps
    // the listed header fields onto the P_-prefixed members. The object-exists rule is inverted,
    // so it fails when a Bills row with a different Id already uses this invoice code as its
    // DocCode.
    [SysaVelStarterPackPlusModule()]
    [SysaVelModule(ModuleValue.IV)]
    [NavigationItem("Purchases")]
    [VisibleInReports()]
    [Appearance("Disable_Creditor_Transferred", TargetItems = "Creditor", Context = "DetailView", Criteria = "PurchaseInvoiceDetailsCollection[Not IsNull(TransferLink)].Count() > 0 And Not IsNull(Creditor)", Enabled = false, FontColor = "Gray")]
    [ImageNameAttribute("BO_Invoice")]
    [FriendlyKeyProperty("PurchaseInvoiceCode")]
    [Appearance("HasApproved", TargetItems = "*;PurchaseInvoiceApprovalsCollection;Notes", Criteria = "HasApproved = true", Enabled = false)]
    [Appearance("HasApproved_Action", AppearanceItemType = "Action", TargetItems = "PurchaseTransfer;PurchasePartialTransfer", Criteria = "HasApproved = true", Enabled = false)]
    [DefaultClassOptions()]
    [System.ComponentModel.DisplayName("Purchase Invoices")]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    [ModelDefault("IsCloneable", "True")]
    [UserDefaultValue("CostCentre", "CostCentre")]
    [UserDefaultValue("Purchaser", "Purchaser")]
    [RuleCombinationOfPropertiesIsUnique("CreditorInvNo; Creditor.CompanyCode", TargetContextIDs = "Save", CustomMessageTemplate = "This supplier already has the supplier invoice number!")]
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
    [RuleObjectExists("Id != '@This.Id' And DocCode = '@This.PurchaseInvoiceCode'", SkipNullOrEmptyValues = true, CustomMessageTemplate = "Bill '{PurchaseInvoiceCode}' already exists.", LooksFor = typeof(Bills), InvertResult = true)]
    [ListViewFilter("All", "")]
    [ListViewFilter("Today", "[PurchaseInvoiceDate] = LocalDateTimeToday()")]
    [ListViewFilter("This week", "[PurchaseInvoiceDate] >= LocalDateTimeThisWeek() AND [PurchaseInvoiceDate] < LocalDateTimeNextWeek()")]
    [ListViewFilter("This month", "[PurchaseInvoiceDate] >= LocalDateTimeThisMonth() AND [PurchaseInvoiceDate] < LocalDateTimeNextMonth()")]
    [OnlineVideo(typeof(PurchaseInvoices))]
    public class PurchaseInvoices : PurchaseBaseObject, Interfaces.IDueDate, IStockDocBase
        , Common.IUserDefineField, Interfaces.ISupportInventoryPurchaseTransferByDoc
        , Interfaces.IGLPostingHistory
        , Interfaces.IMasterProject
        , Interfaces.IMasterCostCentre
        , ISerialNumberDocStockIn
        , Interfaces.ITaxableDoc
        , Interfaces.IMasterLocation
        , ITransferFromInfo
        , Interfaces.IImportedService
        , Interfaces.IKnockoffObjectValidator
        , Interfaces.IBillingApprovalControl
        , Interfaces.IDeferredVAT
        , Interfaces.ISupportBatchEmail
        , Interfaces.IUniqueKey
        , Interfaces.IRecurring
        , Interfaces.ISupportKnockoffValidation
    {
        #region Fields
        /// <summary>
        /// Snapshot of header values taken by ReadKnockoffObjectValues. AllowModifyAfterKnockoff
        /// and ClearMatchedNeeded compare the current values against it. If no bill existed when
        /// the snapshot ran, these keep their defaults (false or null).
        /// </summary>
        private bool _oldDeferredVAT;
        private string _oldReferenceNo;
        private string _oldTitle;
        private PelriNo.BO.Others.Project _oldProject;
        /// <summary>
        /// Backing store for MatchedDataCollection. It is built on first access and reused after
        /// that.
        /// </summary>
        private XPCollection<APMatchedData> _matchedDataCollection;
        private string fPurchaseInvoiceCode;
        private System.DateTime fPurchaseInvoiceDate;
        private string fCreditorName;
        private string fAttention;
        private string fPhone;
        private string fFax;
        private string fReferenceNo;
        private string fCreditorDONo;
        private string fCreditorInvNo;
        private Terms fTerm;
        private string fDeliveryTerm;
        private string fRef1;
        private string fRef2;
        private string fRemark1;
        private string fRemark2;
        private string fDeliverContact;
        private string fDeliverPhone;
        private string fDeliverFax;
        private bool fIsReceived;
        private System.DateTime fPostingDate;
        private CostCentre fCostCentre;
        private string fAddress1;
        private string fAddress2;
        private string fAddress3;
        private string fAddress4;
        private string fDeliverAddress1;
        private string fDeliverAddress2;
        private string fDeliverAddress3;
        private string fDeliverAddress4;
        private System.DateTime fDueDate;
        bool _IsDeferredVAT;
        bool _IsImportedServicePosted;
        private bool fIsApproved;
        /// <summary>
        /// When set, OnSaving leaves the bill's knock-off in place instead of clearing it.
        /// </summary>
        private bool _CanSkipKnockoffValidation = false;
        #endregion

        /// <summary>
        /// Holds the PostingDate that an existing invoice had before its first posting-date change
        /// in this session. DateTime.MinValue means no change has been captured yet.
        /// </summary>
        [NonPersistent(), Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;
        /// <summary>
        /// Cache for AllowChangeDetailItemAfterKnockoff. It is null until first computed for a
        /// saved invoice.
        /// </summary>
        private bool? allowChangeDetailItemAfterKnockoff = default(bool?);

        public PurchaseInvoices(Session session) : base(session) { }

        /// <summary>
        /// Seeds a new invoice from the application working date and computes its due date. The
        /// rate is set to 1 last, after any rate changes caused by the date assignments.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // PurchaseInvoiceDate is assigned next, and through OnChanged it copies itself into
            // PostingDate again, so both end up holding the working date.
            PostingDate = AppData.WorkingDate;
            PurchaseInvoiceDate = AppData.WorkingDate;
            UpdateDueDate(PostingDate);
            this.CurrencyRate = 1;
        }

        /// <summary>
        /// Reads the system setting and treats a missing value as true. An invalidated object
        /// returns false without touching the session.
        /// </summary>
        [NonPersistent(), VisibleInListView(false), VisibleInDetailView(false)]
        public bool CompulsorySelectSupplierToTransfer
        {
            get
            {
                if (!((IXPInvalidateableObject)this).IsInvalidated)
                    return SystemData.GetSystemData<bool>(this.Session, "CompulsorySelectSupplierToTransfer", true);
                else
                    return false;
            }
        }

        /// <summary>
        /// Exposes the detail lines and date property name to the base class under its generic
        /// names.
        /// </summary>
        protected override System.Collections.IList DetailsCollection { get { return PurchaseInvoiceDetailsCollection; } }
        protected override string DocDatePropertyName { get { return "PurchaseInvoiceDate"; } }

        /// <summary>
        /// Delegates to the shared due-date logic. The explicit IDueDate implementation below goes
        /// through the same call.
        /// </summary>
        public void UpdateDueDate(DateTime asOfDate)
        {
            Interfaces.IDueDateLogic.UpdateDueDate(this, asOfDate);
        }

        /// <summary>
        /// Lists the AP matched records whose PayForId equals this invoice's Id. The filter
        /// captures the Id at first access, and the grid cannot add or remove rows.
        /// </summary>
        [Aggregated()]
        [CollectionOperationSet(AllowAdd = false, AllowRemove = false)]
        [VisibleInDetailView(false)]
        public XPCollection<APMatchedData> MatchedDataCollection
        {
            get
            {
                if (_matchedDataCollection == null)
                    _matchedDataCollection = new XPCollection<APMatchedData>(Session, new BinaryOperator("PayForId", this.Id));
                return _matchedDataCollection;
            }
        }

        /// <summary>
        /// Amount paid so far. It is excluded from cloning, so a copied invoice starts unpaid.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false), NonCloneable]
        public decimal TotalPaid
        {
            get { return GetPropertyValue<decimal>("TotalPaid"); }
            set { SetPropertyValue<decimal>("TotalPaid", value); }
        }

        /// <summary>
        /// Computed as DueAmount minus TotalPaid. For example, a due amount of 1,000 with 400 paid
        /// gives 600.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false), NonPersistent()]
        public decimal Outstanding
        {
            get { return this.DueAmount - this.TotalPaid; }
        }

        /// <summary>
        /// Runs before persistence. The due date is always refreshed, but the bill-related work
        /// runs only for a root object that is not being deleted, so nested sessions skip it.
        /// </summary>
        protected override void OnSaving()
        {

            // Refreshes the due date from PostingDate, so a term or date changed without going
            // through OnChanged is still reflected.
            this.UpdateDueDate(this.PostingDate);
            // Everything in this block assumes the Bills record uses the invoice's own Id as its
            // key.
            if (ObjectSpaceHelper.IsRoot(this) && !Session.IsObjectMarkedDeleted(this))
            {
                PelriNo.BO.AP.Bills bill = Session.GetObjectByKey<PelriNo.BO.AP.Bills>(Id);
                if (bill != null)
                {
                    // Clears existing knock-off matches on the bill when the helper says the
                    // changes require it, unless the caller opted out through
                    // CanSkipKnockoffValidation.
                    if (!CanSkipKnockoffValidation && knockoffHelper.IsClearKnockoffNeeded(Session, bill))
                        knockoffHelper.ClearKnockoff(Session, bill);
                }

                // Landing cost is recalculated only when the SC module is enabled, and this
                // happens before lines resolve their posting accounts.
                if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.SC))
                    LandingCostHelper.RecalculateLandingCost(Session, PurchaseInvoiceDetailsCollection);

                // Each line makes sure it has a posting account before the bill is posted.
                foreach (PurchaseInvoiceDetails det in PurchaseInvoiceDetailsCollection)
                {
                    det.EnsurePostingAccount();
                }

                // The code is generated only when empty, from the invoice date and project. It
                // must exist before the next line copies it and before the bill is posted.
                if (string.IsNullOrEmpty(this.PurchaseInvoiceCode)) { this.PurchaseInvoiceCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, PurchaseInvoiceDate, Project); }
                // With no supplier invoice number entered, it falls back to the generated code,
                // which keeps the per-supplier uniqueness rule from comparing empty values.
                if (string.IsNullOrEmpty(this.CreditorInvNo)) { this.CreditorInvNo = this.PurchaseInvoiceCode; }
                // Creates or updates the Bills record from this invoice. It runs last, after the
                // code and line accounts are final.
                InheritanceHelper.PostPurchaseInvoiceToBill(this.Session, this);
            }
            base.OnSaving();
        }

        /// <summary>
        /// Removes dependent records before the base delete. These are the bill sharing this Id,
        /// the serial-number stock-ins tied to this document, and the purchase price history of
        /// stocked lines.
        /// </summary>
        protected override void OnDeleting()
        {
            // The bill is found by the invoice's own Id, so it is deleted together with the
            // invoice.
            PelriNo.BO.AP.Bills bill = Session.GetObjectByKey<PelriNo.BO.AP.Bills>(Id);
            if (bill != null)
                bill.Delete();

            // An empty Id means the invoice was never keyed, so there are no stock-in rows to look
            // up.
            if(Id != Guid.Empty)
            {
                XPCollection<SerialNumber.StockInSerialNo> stockIns = new XPCollection<SerialNumber.StockInSerialNo>(Session, new BinaryOperator("DocId", this.Id));
                Session.Delete(stockIns);
            }

            // Only lines with both a stock item and a UOM feed the purchase price history, so only
            // those are reverted.
            foreach (PurchaseInvoiceDetails det in PurchaseInvoiceDetailsCollection.Where(o => o.Stock != null && o.UOM != null))
                Inventory.StockPurchasePriceHistory.UpdateDeletedPrice(Session, det);
            base.OnDeleting();
        }

        /// <summary>
        /// Takes the baseline that the knock-off validations compare against, and must run before
        /// the user edits. Header values are captured only when a bill exists. Line snapshots are
        /// taken for any saved invoice.
        /// </summary>
        public void ReadKnockoffObjectValues()
        {
            PelriNo.BO.AP.Bills bill = Session.GetObjectByKey<PelriNo.BO.AP.Bills>(Id);
            if (bill != null)
            {
                knockoffHelper.ReadOriginalValues(bill);
                // These four header values are compared one by one in AllowModifyAfterKnockoff and
                // ClearMatchedNeeded.
                _oldDeferredVAT = this.IsDeferredVAT;
                _oldReferenceNo = ReferenceNo;
                _oldTitle = this.Title;
                _oldProject = this.Project;
            }
            // New invoices have no stored lines, so line snapshots are skipped for them.
            if (!Session.IsNewObject(this))
                PurchaseInvoiceDetailsCollection.ToList().ForEach(a => a.ReadOriginalValues());
        }

        /// <summary>
        /// Tracks the bill's original values and answers the knock-off questions: whether it is
        /// matched, and whether matches must be cleared.
        /// </summary>
        private PayForObjectValidationHelper<APMatchedData> knockoffHelper = new PayForObjectValidationHelper<APMatchedData>();

        /// <summary>
        /// After a save, the helper re-reads the bill, so the next validation compares against the
        /// values just stored.
        /// </summary>
        protected override void OnSaved()
        {
            PelriNo.BO.AP.Bills bill = Session.GetObjectByKey<PelriNo.BO.AP.Bills>(Id);
            if (bill != null)
                knockoffHelper.ReadOriginalValues(bill);
            base.OnSaved();
        }

        /// <summary>
        /// Cascades header edits. The base call runs first, and later assignments here re-enter
        /// this method through their own property changes.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            // Pushes the tax-inclusive flag down to every detail line, keeping the lines
            // consistent with the header.
            if (propertyName == "IsTaxInclusive")
            {
                foreach (PurchaseInvoiceDetails det in PurchaseInvoiceDetailsCollection) det.IsTaxInclusive = this.IsTaxInclusive;
            }
            // A change of posting date or term recalculates the due date from PostingDate.
            if (propertyName == "PostingDate" || propertyName == "Term")
            {
                // Captures the pre-edit posting date only once, and only for a saved invoice. For
                // example, changing 1 March to 5 March and then to 9 March leaves 1 March stored.
                if (!this.IsNew && this.DefaultTransactionDate == DateTime.MinValue && propertyName == "PostingDate")
                    DefaultTransactionDate = (DateTime)oldValue;
                this.UpdateDueDate(this.PostingDate);
            }
            // PurchaseInvoiceDate changes are mirrored into PostingDate, and that assignment
            // triggers the posting-date branch above and updates the due date.
            if (propertyName == "Creditor" || propertyName == "PurchaseInvoiceDate")
            {
                // Mirroring here means an invoice-date edit overwrites any separately entered
                // posting date.
                if (propertyName == "PurchaseInvoiceDate")
                    PostingDate = PurchaseInvoiceDate;

                if (propertyName == "Creditor")
                {
                    // With no supplier, currency, purchaser and term fall back to the system
                    // defaults. Otherwise they come from the supplier, and the Term assignment in
                    // turn recalculates the due date.
                    Currency = Creditor == null ? PelriNo.BO.Maint.Currencies.GetLocalCurrency(Session) : Creditor.Currency;
                    Purchaser = Creditor == null ? PelriNo.BO.AP.Purchasers.GetDefault(Session) : Creditor.Purchaser;
                    Term = Creditor == null ? PelriNo.BO.Maint.Terms.GetDefault(Session) : Creditor.Term;
                    // Rates start from the currency's default purchase rates. A period rate may
                    // then replace the forward rate below.
                    CurrencyRate = Currency.DefaultPurchaseRate;
                    ReverseRate = Currency.DefaultPurchaseReverseRate;
                }

                // No supplier means no period rate lookup and no deferred-VAT copy.
                if (Creditor == null) return;

                bool IsNew = Session.IsNewObject(this);
                // Only new, interactively edited invoices in a foreign currency with a set date
                // look up the rate for that date. A result of 0 or less keeps the default rate.
                if (IsNew && !IsLoading && !IsSaving && Currency.IsForeign && PurchaseInvoiceDate != DateTime.MinValue)
                {
                    decimal rate = PelriNo.BO.Maint.Currencies.GetPurchaseCurrencyRateByPeriod(Session, Currency.Id, PurchaseInvoiceDate);
                    if (rate > 0)
                        CurrencyRate = rate;
                }
                // The supplier's deferred-VAT flag is copied only on a new invoice, so later
                // supplier changes on saved invoices keep the stored flag.
                if (IsNew && propertyName == "Creditor")
                    IsDeferredVAT = Creditor.IsDeferredVAT;
            }
        }



        /// <summary>
        /// Copies the supplier's name, address lines, contact, fax and phone into the header. With
        /// no supplier, each field becomes an empty string rather than null.
        /// </summary>
        public void LoadCompanyInfo()
        {
            CreditorName = this.Creditor == null
                    ? string.Empty
                    : this.Creditor.CompanyName;
            Address1 = this.Creditor == null
                    ? string.Empty
                    : this.Creditor.Address1;
            Address2 = this.Creditor == null
                    ? string.Empty
                    : this.Creditor.Address2;
            Address3 = this.Creditor == null
                    ? string.Empty
                    : this.Creditor.Address3;
            Address4 = this.Creditor == null
                    ? string.Empty
                    : this.Creditor.Address4;
            Attention = this.Creditor == null
                    ? string.Empty
                    : this.Creditor.ContactPerson;
            Fax = this.Creditor == null
                    ? string.Empty
                    : this.Creditor.FaxNo1;
            Phone = this.Creditor == null
                    ? string.Empty
                    : this.Creditor.PhoneNo1;
        }

        /// <summary>
        /// Sets the supplier and the copied contact fields to null. Unlike LoadCompanyInfo, it
        /// clears with null, not empty strings.
        /// </summary>
        public void ClearCompanyInfo()
        {
            // Clearing Creditor fires OnChanged, which resets currency, purchaser, term and rates
            // to the system defaults.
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

        #region IStockDocBase Members
        /// <summary>
        /// Explicit interface members map the generic document code, date and description onto this
        /// document's code, invoice date and supplier name.
        /// </summary>
        string IDocBase.DocCode { get { return PurchaseInvoiceCode; } }

        DateTime IDocDate.DocDate
        {
            get { return PurchaseInvoiceDate; }
            set { PurchaseInvoiceDate = value; }
        }

        string IDocBase.Description { get { return CreditorName; } }

        public TableType[] TableTypes() { return new TableType[] { TableType.PurchaseInvoices, TableType.PurchaseInvoiceDetails }; }

        /// <summary>
        /// Returns the lines that move stock: lines with a stock item and a UOM, a non-zero
        /// quantity, and no transfer link to a goods received note detail.
        /// </summary>
        IList<IStockTransactionItem> ISupportStockPosting.GetStockPosting()
        {
            // A line transferred from a goods received note detail is left out here even when it
            // has stock and quantity.
            PurchaseInvoiceDetails[] items = PurchaseInvoiceDetailsCollection
                .Where(o => o.Stock != null && o.UOM != null && o.Qty != 0 && (o.TransferLink == null || o.TransferLink.GoodsReceivedNoteDetail == null))
                .ToArray();
            return items;
        }

        #endregion

        #region ISupportInventoryPurchaseTransferByDoc Members

        /// <summary>
        /// Exposes the lines as transfer targets, as a snapshot array.
        /// </summary>
        IList<Interfaces.IInventoryTransferTo> Interfaces.ISupportInventoryTransferByDoc.Details { get { return PurchaseInvoiceDetailsCollection.ToArray(); } }

        #endregion

        /// <summary>
        /// Unique index on the code. The auto-code attribute points numbering at the Bills table's
        /// BillCode, keyed by PostingDate and Project. Empty codes are filled in OnSaving.
        /// </summary>
        [Size(30)]
        [Indexed(Unique = true, Name = "UQ_PurchaseInvoices_PurchaseInvoiceCode")]
        [AutoDocCode(TableName = "Bills", CodeField = "BillCode", DateField = "PostingDate", ProjectField = "Project")]
        [NonCloneable, ImmediatePostData()]
        [EditorAlias("SysaVelAutoCodeEditor")]
        [ExcelTemplateMember]
        public string PurchaseInvoiceCode
        {
            get
            {
                return fPurchaseInvoiceCode;
            }
            set
            {
                SetPropertyValue<string>("PurchaseInvoiceCode", ref fPurchaseInvoiceCode, value);
            }
        }


        /// <summary>
        /// Changing this date posts immediately so that OnChanged can update PostingDate and the
        /// due date while the user edits.
        /// </summary>
        [NonCloneable, ImmediatePostData()]
        [ExcelTemplateMember]
        [EditorAlias("DocDatePropertyEditor")]
        public DateTime PurchaseInvoiceDate
        {
            get
            {
                return fPurchaseInvoiceDate;
            }
            set
            {
                SetPropertyValue<DateTime>("PurchaseInvoiceDate", ref fPurchaseInvoiceDate, value);
            }
        }
        [ExcelTemplateMember]
        public string CreditorName
        {
            get
            {
                return fCreditorName;
            }
            set
            {
                SetPropertyValue<string>("CreditorName", ref fCreditorName, value);
            }
        }
        public string Attention
        {
            get
            {
                return fAttention;
            }
            set
            {
                SetPropertyValue<string>("Attention", ref fAttention, value);
            }
        }
        [Size(100)]
        public string Phone
        {
            get
            {
                return fPhone;
            }
            set
            {
                SetPropertyValue<string>("Phone", ref fPhone, value);
            }
        }
        [Size(100)]
        public string Fax
        {
            get
            {
                return fFax;
            }
            set
            {
                SetPropertyValue<string>("Fax", ref fFax, value);
            }
        }
        [Size(50)]
        [ExcelTemplateMember]
        public string ReferenceNo
        {
            get
            {
                return fReferenceNo;
            }
            set
            {
                SetPropertyValue<string>("ReferenceNo", ref fReferenceNo, value);
            }
        }
        [Size(20)]
        [ExcelTemplateMember]
        public string CreditorDONo
        {
            get
            {
                return fCreditorDONo;
            }
            set
            {
                SetPropertyValue<string>("CreditorDONo", ref fCreditorDONo, value);
            }
        }
        /// <summary>
        /// Excluded from cloning, so a copied invoice does not break the per-supplier uniqueness
        /// rule. OnSaving fills it from the code when it is left empty.
        /// </summary>
        [Size(30), DevExpress.ExpressApp.DC.XafDisplayName("Supplier INV #"), ExcelTemplateMember]
        [NonCloneable]
        public string CreditorInvNo
        {
            get
            {
                return fCreditorInvNo;
            }
            set
            {
                SetPropertyValue<string>("CreditorInvNo", ref fCreditorInvNo, value);
            }
        }
        /// <summary>
        /// Stored in column TermId. A change recalculates the due date through OnChanged.
        /// </summary>
        [ExcelTemplateMember, Persistent("TermId")]
        public Terms Term
        {
            get
            {
                return fTerm;
            }
            set
            {
                SetPropertyValue<Terms>("Term", ref fTerm, value);
            }
        }
        [Size(50)]
        public string DeliveryTerm
        {
            get
            {
                return fDeliveryTerm;
            }
            set
            {
                SetPropertyValue<string>("DeliveryTerm", ref fDeliveryTerm, value);
            }
        }
        [Size(50)]
        public string Ref1
        {
            get
            {
                return fRef1;
            }
            set
            {
                SetPropertyValue<string>("Ref1", ref fRef1, value);
            }
        }
        [Size(50)]
        public string Ref2
        {
            get
            {
                return fRef2;
            }
            set
            {
                SetPropertyValue<string>("Ref2", ref fRef2, value);
            }
        }
        [Size(50)]
        public string Remark1
        {
            get
            {
                return fRemark1;
            }
            set
            {
                SetPropertyValue<string>("Remark1", ref fRemark1, value);
            }
        }
        [Size(50)]
        public string Remark2
        {
            get
            {
                return fRemark2;
            }
            set
            {
                SetPropertyValue<string>("Remark2", ref fRemark2, value);
            }
        }
        [Size(50)]
        public string DeliverContact
        {
            get
            {
                return fDeliverContact;
            }
            set
            {
                SetPropertyValue<string>("DeliverContact", ref fDeliverContact, value);
            }
        }
        [Size(100)]
        public string DeliverPhone
        {
            get
            {
                return fDeliverPhone;
            }
            set
            {
                SetPropertyValue<string>("DeliverPhone", ref fDeliverPhone, value);
            }
        }
        [Size(100)]
        public string DeliverFax
        {
            get
            {
                return fDeliverFax;
            }
            set
            {
                SetPropertyValue<string>("DeliverFax", ref fDeliverFax, value);
            }
        }
        /// <summary>
        /// Read-only in the UI, with cloning excluded. GetObjectStatus reports it as a status
        /// label.
        /// </summary>
        [NonCloneable, VisibleInListView(false), ModelDefault("AllowEdit", "False"), DisplayName("Received")]
        public bool IsReceived
        {
            get
            {
                return fIsReceived;
            }
            set
            {
                SetPropertyValue<bool>("IsReceived", ref fIsReceived, value);
            }
        }
        /// <summary>
        /// Validated as required and against the posting-period and cutoff-date rules. The due date
        /// is computed from it.
        /// </summary>
        [NonCloneable, RuleRequiredField, RulePostingPeriod, RuleCutoffDate, ExcelTemplateMember]
        public DateTime PostingDate
        {
            get
            {
                return fPostingDate;
            }
            set
            {
                SetPropertyValue<DateTime>("PostingDate", ref fPostingDate, value);
            }
        }
        /// <summary>
        /// Only active cost centres can be picked, and a rule decides whether choosing one is
        /// compulsory.
        /// </summary>
        [RuleCompulsorySelectCostCentre, ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        [Persistent("CostCentreId")]
        public CostCentre CostCentre
        {
            get
            {
                return fCostCentre;
            }
            set
            {
                SetPropertyValue<CostCentre>("CostCentre", ref fCostCentre, value);
            }
        }


        public string Address1
        {
            get
            {
                return fAddress1;
            }
            set
            {
                SetPropertyValue<string>("Address1", ref fAddress1, value);
            }
        }
        public string Address2
        {
            get
            {
                return fAddress2;
            }
            set
            {
                SetPropertyValue<string>("Address2", ref fAddress2, value);
            }
        }
        public string Address3
        {
            get
            {
                return fAddress3;
            }
            set
            {
                SetPropertyValue<string>("Address3", ref fAddress3, value);
            }
        }
        public string Address4
        {
            get
            {
                return fAddress4;
            }
            set
            {
                SetPropertyValue<string>("Address4", ref fAddress4, value);
            }
        }
        public string DeliverAddress1
        {
            get
            {
                return fDeliverAddress1;
            }
            set
            {
                SetPropertyValue<string>("DeliverAddress1", ref fDeliverAddress1, value);
            }
        }
        public string DeliverAddress2
        {
            get
            {
                return fDeliverAddress2;
            }
            set
            {
                SetPropertyValue<string>("DeliverAddress2", ref fDeliverAddress2, value);
            }
        }
        public string DeliverAddress3
        {
            get
            {
                return fDeliverAddress3;
            }
            set
            {
                SetPropertyValue<string>("DeliverAddress3", ref fDeliverAddress3, value);
            }
        }
        public string DeliverAddress4
        {
            get
            {
                return fDeliverAddress4;
            }
            set
            {
                SetPropertyValue<string>("DeliverAddress4", ref fDeliverAddress4, value);
            }
        }
        
        /// <summary>
        /// Not user-editable. UpdateDueDate writes it from PostingDate and Term.
        /// </summary>
        [NonCloneable, ExcelTemplateMember, ModelDefault("AllowEdit", "false")]
        public DateTime DueDate
        {
            get
            {
                return fDueDate;
            }
            set
            {
                SetPropertyValue<DateTime>("DueDate", ref fDueDate, value);
            }
        }
        /// <summary>
        /// Lines are aggregated, so they are saved and deleted together with the invoice.
        /// </summary>
        [Aggregated, Association("PurchaseInvoiceDetailsReferencesPurchaseInvoices", typeof(PurchaseInvoiceDetails)), ExcelTemplateMember]
        public XPCollection<PurchaseInvoiceDetails> PurchaseInvoiceDetailsCollection
        {
            get
            {
                return GetCollection<PurchaseInvoiceDetails>("PurchaseInvoiceDetailsCollection");
            }
        }
        /// <summary>
        /// Returns true for new invoices. For saved ones, it returns true when the bill is not
        /// matched or the system setting allows modification after knock-off. The answer is cached
        /// after the first evaluation.
        /// </summary>
        [NonPersistent, System.ComponentModel.Browsable(false)]
        public bool AllowChangeDetailItemAfterKnockoff
        {
            get
            {
                if (!this.Session.IsNewObject(this))
                {
                    // The bill lookup and setting read happen once per object instance. Later
                    // calls reuse the cached value even if matching changes.
                    if (!allowChangeDetailItemAfterKnockoff.HasValue)
                    {
                        bool b = knockoffHelper.IsMatched(this.Session, this.Session.GetObjectByKey<PelriNo.BO.AP.Bills>(this.Id));
                        bool allowModify = PelriNo.BO.Maint.SystemData.GetSystemData<bool>(this.Session, "AllowModifyAfterKnockOff", false);
                        // The non-short-circuit OR evaluates both sides. For example, matched with
                        // the setting off gives false; matched with the setting on gives true.
                        this.allowChangeDetailItemAfterKnockoff = !b | allowModify;
                        return this.allowChangeDetailItemAfterKnockoff.HasValue ? allowChangeDetailItemAfterKnockoff.Value : true;
                    }
                    else
                        return this.allowChangeDetailItemAfterKnockoff.HasValue ? allowChangeDetailItemAfterKnockoff.Value : true;
                }
                else
                    return this.allowChangeDetailItemAfterKnockoff.HasValue ? allowChangeDetailItemAfterKnockoff.Value : true;
            }
        }

        #region IDocStatus Members

        /// <summary>
        /// Builds a comma-separated status. Cancelled takes the place of the serial-number check,
        /// and Received and imported-service labels are appended after either.
        /// </summary>
        public override string GetObjectStatus()
        {
            string returnstring = string.Empty;

            // A cancelled invoice skips IsSerialNoInUsed, which would otherwise query stock-out
            // serial numbers.
            if (IsCancelled)
                returnstring += (returnstring == string.Empty ? string.Empty : ", ") + DevExpress.ExpressApp.Utils.CaptionHelper.GetDisplayText(PelriNo.Common.ObjectStatus.Cancelled);
            else
            {
                if (IsSerialNoInUsed)
                    returnstring += (returnstring == string.Empty ? string.Empty : ", ") + DevExpress.ExpressApp.Utils.CaptionHelper.GetDisplayText(PelriNo.Common.ObjectStatus.SerialNoUsed);
            }
            // Each label is prefixed with ", " only when something precedes it. For example,
            // received plus imported service yields two labels joined by one comma.
            if (IsReceived) returnstring += (returnstring == string.Empty ? string.Empty : ", ") + DevExpress.ExpressApp.Utils.CaptionHelper.GetDisplayText(PelriNo.Common.ObjectStatus.Received);

            if (IsImportedServicePosted) returnstring += (returnstring == string.Empty ? string.Empty : ", ") + DevExpress.ExpressApp.Utils.CaptionHelper.GetDisplayText(PelriNo.Common.ObjectStatus.ImportedServices);


            return returnstring;
        }

        #endregion

        #region IGLPostingHistory Members

        /// <summary>
        /// GL posting history is keyed by the invoice's own Id.
        /// </summary>
        Guid Interfaces.IGLPostingHistory.GetGLPostingDocumentId()
        {
            return this.Id;
        }

        #endregion

        #region IDueDate Members

        /// <summary>
        /// Explicit interface form of UpdateDueDate, sharing the same logic call.
        /// </summary>
        void Interfaces.IDueDate.UpdateDueDate(DateTime asOfDate)
        {
            Interfaces.IDueDateLogic.UpdateDueDate(this, asOfDate);
        }

        #endregion

        /// <summary>
        /// Hands the base class the detail lines as an inventory item array.
        /// </summary>
        protected override IInventoryDetailItem[] GetInventoryDetailItems()
        {
            IInventoryDetailItem[] arr = this.PurchaseInvoiceDetailsCollection.ToArray();
            return arr;
        }

        /// <summary>
        /// Save and delete fail with an error when this returns false. New invoices always pass.
        /// For a saved invoice the checks run in order: under country code PH with matches present
        /// and the setting off, any snapshot difference blocks; then the bill check may block.
        /// </summary>
        [NonPersistent()]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save;Delete", CustomMessageTemplate = "Invoice '{PurchaseInvoiceCode}' is already knocked-off. Modification is not allowed.", ResultType = ValidationResultType.Error)]
        public bool AllowModifyAfterKnockoff
        {
            get
            {
                if (!Session.IsNewObject(this))
                {
                    // The field-by-field comparison applies only when the global country code is
                    // "PH", and it reloads the matched rows so the count is current.
                    if (Sys.GlobalData.CountryCode == "PH")
                    {
                        MatchedDataCollection.Reload();
                        if (MatchedDataCollection.Count > 0)
                        {
                            // With the setting on, the field comparison is skipped entirely and
                            // only the bill check below applies.
                            if (!SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false))
                            {
                                if (_oldDeferredVAT != IsDeferredVAT)
                                    return false;
                                if (_oldReferenceNo != ReferenceNo)
                                    return false;
                                if (_oldTitle != Title)
                                    return false;
                                if (_oldProject != Project)
                                    return false;
                                foreach (PurchaseInvoiceDetails det in PurchaseInvoiceDetailsCollection.ToList())
                                {
                                    if (det.OldStock != det.Stock)
                                        return false;
                                    if (det.OldDescription != det.Description)
                                        return false;
                                    if (det.OldTaxCode != det.TaxCode)
                                        return false;
                                }
                            }
                        }
                    }
                    // The getter writes the invoice's totals, status, code, rate, supplier and
                    // date onto the bill before asking the helper, so that the comparison sees the
                    // pending values.
                    PelriNo.BO.AP.Bills bill = Session.GetObjectByKey<PelriNo.BO.AP.Bills>(Id);
                    if (bill != null)
                    {
                        bill.NetTotalAmount = this.NetTotalAmount;
                        bill.NetTotalAmountLocal = this.NetTotalAmountLocal;
                        bill.IsCancelled = this.IsCancelled;
                        bill.DocCode = this.PurchaseInvoiceCode;
                        bill.CurrencyRate = this.CurrencyRate;
                        bill.Creditor = this.Creditor;
                        bill.DocDate = PurchaseInvoiceDate;
                        // When clearing is needed, the result depends on the setting alone.
                        // Otherwise the check falls through to true.
                        bool IsClear = knockoffHelper.IsClearKnockoffNeeded(Session, bill);
                        if (IsClear)
                        {
                            bool allowModify = SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false);
                            return allowModify;
                        }
                    }
                }
                // Reached for new invoices, for invoices without a bill, and when no clearing is
                // needed.
                return true;
            }
        }

        /// <summary>
        /// The warning rule is inverted, so it fires on save or delete when this returns true. It
        /// is evaluated only when the setting allows modification after knock-off, so it pairs with
        /// AllowModifyAfterKnockoff, which blocks instead when the setting is off.
        /// </summary>
        [NonPersistent()]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save;Delete", InvertResult = true, CustomMessageTemplate = "{PurchaseInvoiceCode} is already knocked-off. Matched data will be cleared.", ResultType = ValidationResultType.Warning)]
        public bool ClearMatchedNeeded
        {
            get
            {
                if (!Session.IsNewObject(this))
                {
                    // Under country code PH with matches present, any snapshot difference returns
                    // true straight away, before the bill is consulted.
                    if (SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false))
                    {
                        if (Sys.GlobalData.CountryCode == "PH")
                        {
                            MatchedDataCollection.Reload();
                            if (MatchedDataCollection.Count > 0)
                            {
                                if (_oldDeferredVAT != IsDeferredVAT)
                                    return true;
                                if (_oldReferenceNo != ReferenceNo)
                                    return true;
                                if (_oldTitle != Title)
                                    return true;
                                if (_oldProject != Project)
                                    return true;
                                foreach (PurchaseInvoiceDetails det in PurchaseInvoiceDetailsCollection.ToList())
                                {
                                    if (det.OldStock != det.Stock)
                                        return true;
                                    if (det.OldDescription != det.Description)
                                        return true;
                                    if (det.OldTaxCode != det.TaxCode)
                                        return true;
                                }
                            }
                        }
                        // Same bill update as in AllowModifyAfterKnockoff. The helper's
                        // clear-needed answer becomes the result, and with no bill the result is
                        // false.
                        PelriNo.BO.AP.Bills bill = Session.GetObjectByKey<PelriNo.BO.AP.Bills>(Id);
                        if (bill != null)
                        {
                            bill.NetTotalAmount = this.NetTotalAmount;
                            bill.NetTotalAmountLocal = this.NetTotalAmountLocal;
                            bill.IsCancelled = this.IsCancelled;
                            bill.DocCode = this.PurchaseInvoiceCode;
                            bill.CurrencyRate = this.CurrencyRate;
                            bill.Creditor = this.Creditor;
                            bill.DocDate = PurchaseInvoiceDate;
                            bool IsClear = knockoffHelper.IsClearKnockoffNeeded(Session, bill);
                            return IsClear;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Delete-only warning, raised when the bill with this Id has knock-off matches.
        /// </summary>
        [NonPersistent()]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Delete", InvertResult = true, CustomMessageTemplate = "{PurchaseInvoiceCode} is already knocked-off. Matched data will be cleared.", ResultType = ValidationResultType.Warning)]
        public bool IsDeletingMatched
        {
            get
            {
                PelriNo.BO.AP.Bills bill = Session.GetObjectByKey<PelriNo.BO.AP.Bills>(Id);
                bool bln = knockoffHelper.IsMatched(Session, bill);
                return bln;
            }
        }
        PelriNo.BO.Others.Project Interfaces.IMasterProject.Project { get { return Project; } }

        IList<Interfaces.IDetailProject> Interfaces.IMasterProject.Details { get { return this.PurchaseInvoiceDetailsCollection.ToArray(); } }


        #region IMasterCostCentre Members

        CostCentre PelriNo.Interfaces.IMasterCostCentre.CostCentre
        {
            get { return this.CostCentre; }
        }

        IList<Interfaces.IDetailCostCentre> Interfaces.IMasterCostCentre.Details { get { return this.PurchaseInvoiceDetailsCollection.ToArray(); } }

        #endregion



        #region ISerialNumberDocBase Members

        /// <summary>
        /// Returns the detail lines cast to ISerialNumber. The cast requires every line to
        /// implement it.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false)]
        public System.Collections.Generic.IList<ISerialNumber> SerialNumbers
        {
            get
            {
                if (PurchaseInvoiceDetailsCollection != null)
                {
                    List<ISerialNumber> items = PurchaseInvoiceDetailsCollection.Select(o => o).Cast<ISerialNumber>().ToList();
                    return items;
                }
                return null;
            }
        }
        #endregion


        #region PelriNo.Common.ISerialNumberDocStockIn Members
        /// <summary>
        /// Returns true as soon as any serial number listed on a line has already been stocked out.
        /// </summary>
        [ImmediatePostData()]
        [Browsable(false)]
        public bool IsSerialNoInUsed
        {
            get
            {
                // Lines are selected by a non-empty SerialNoCol, and their SerialNumber text is
                // what gets split.
                IEnumerable<string> ss = PurchaseInvoiceDetailsCollection.Where(o => !string.IsNullOrEmpty(o.SerialNoCol)).Select(o => o.SerialNumber);
                foreach (string s in ss)
                {
                    // Serial numbers are stored as one comma-separated string. For example,
                    // "A1,A2" becomes two values, and each is looked for among stock-out records.
                    string[] srlnmbers = s.Split(',');
                    if (Session.Query<SerialNumber.StockOutSerialNo>().Where(a => srlnmbers.Contains(a.SerialNo)).Any())
                        return true;
                }
                return false;
            }
        }
        #endregion


        #region IDeferredVAT Members
        /// <summary>
        /// Shown only with the Deferred module and for country PH. OnChanged copies it from the
        /// supplier on new invoices.
        /// </summary>
        [VisibleInListView(false), ImmediatePostData(), DisplayName("Deferred VAT")]
        [ExcelTemplateMember(Index = 30)]
        [SysaVelModule1Member(ModuleValue.Deferred)]
        [Sys.Attributes.Country("PH")]
        public bool IsDeferredVAT
        {
            get
            {
                return _IsDeferredVAT;
            }
            set
            {
                SetPropertyValue("IsDeferredVAT", ref _IsDeferredVAT, value);
            }
        }

        /// <summary>
        /// Interface views expose the lines as array snapshots, one for each consumer interface.
        /// </summary>
        ICollection<ITaxableAccountDetailItem> Interfaces.IDeferredVAT.TaxableDetailItems { get { return this.PurchaseInvoiceDetailsCollection.ToArray(); } }

        #endregion



        /// <summary>
        /// The document counts as taxable when at least one line has a tax code.
        /// </summary>
        bool Interfaces.ITaxableDoc.IsTaxable() { return this.PurchaseInvoiceDetailsCollection.Count(o => o.TaxCode != null) > 0; }


        #region IMasterLocation Members

        /// <summary>
        /// Location and project come from the header, and the lines are exposed for per-line
        /// checks.
        /// </summary>
        PelriNo.BO.Stock.StockLocations Interfaces.IMasterLocation.Location { get { return StockLocation; } }

        IList<Interfaces.IDetailLocation> Interfaces.IMasterLocation.Details { get { return this.PurchaseInvoiceDetailsCollection.ToArray(); } }

        #endregion

        #region ITransferFromInfo Members

        /// <summary>
        /// Read-only text, not cloned, describing the documents this invoice was transferred from.
        /// It is limited to 3000 characters.
        /// </summary>
        [DisplayName("Transfer From"), EditorAlias("TransferFromInfoPropertyEditor"), NonCloneable, VisibleInListView(false), ModelDefault("AllowEdit", "False"), Size(3000)]
        public string TransferFromInfo
        {
            get { return GetPropertyValue<string>("TransferFromInfo"); }
            set { SetPropertyValue<string>("TransferFromInfo", value); }
        }

        #endregion


        #region IImportedService Members
        /// <summary>
        /// Hidden and not cloned. When set, GetObjectStatus adds the imported-services label.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false), ModelDefault("AllowEdit", "false"), DisplayName("Imported Service"), NonCloneable]
        public bool IsImportedServicePosted
        {
            get
            {
                return _IsImportedServicePosted;
            }
            set
            {
                SetPropertyValue("IsImportedServicePosted", ref _IsImportedServicePosted, value);
            }
        }

        /// <summary>
        /// Unlike the other interface views, this returns the live collection rather than an array.
        /// </summary>
        IEnumerable<ITaxableAccountDetailItem> Interfaces.IImportedService.DetailItems { get { return this.PurchaseInvoiceDetailsCollection; } }

        #endregion

        /// <summary>
        /// Returns the first non-empty FirstCreatedUserId found in DocumentInfo, or null when there
        /// is none or the object is invalidated.
        /// </summary>
        [Browsable(false)]
        public string RequestByUserId
        {
            get
            {
                // The null-conditional operators return null when DocumentInfo is null or no entry
                // qualifies.
                if (!((IXPInvalidateableObject)this).IsInvalidated)
                    return this.DocumentInfo?.Where(o => !string.IsNullOrEmpty(o.FirstCreatedUserId)).FirstOrDefault()?.FirstCreatedUserId;
                else
                    return null;
            }
        }

        /// <summary>
        /// Stored approval flag, read-only in the UI. HasApproved is computed separately from the
        /// approval rows.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false), ModelDefault("AllowEdit", "False")]
        [ExcelTemplateMember]
        public bool IsApproved
        {
            get { return fIsApproved; }
            set { SetPropertyValue<bool>("IsApproved", ref fIsApproved, value); }
        }


        /// <summary>
        /// Null when approval control is off or when every approval row has a zero limit. Otherwise
        /// it is the sum of the limits of approved rows. For example, limits 5,000 approved and
        /// 20,000 pending give 5,000.
        /// </summary>
        [NonPersistent(), Browsable(false)]
        public decimal? ApprovedTotalAmount
        {
            get
            {
                if (this.PurchaseInvoiceApprovalsCollection != null && Sys.SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.ApprovalControl))
                {
                    // A non-zero limit on at least one row is what switches the amount check on,
                    // even if no row is approved yet.
                    IEnumerable<PelriNo.BO.BillingApprovalControl.PurchaseInvoiceApprovals> apps = this.PurchaseInvoiceApprovalsCollection.Where(a => a.MaxAmountLimit != 0);
                    if (apps.Any())
                        return PurchaseInvoiceApprovalsCollection.Where(o => o.IsApproved).Sum(o => o.MaxAmountLimit);
                }
                return null;
            }
        }

        /// <summary>
        /// True when any approval row is approved, provided approval control is enabled. The class
        /// appearance rules use it to lock the document.
        /// </summary>
        [NonPersistent(), VisibleInDetailView(false), VisibleInListView(false)]
        public bool HasApproved
        {
            get
            {
                if (this.PurchaseInvoiceApprovalsCollection != null && Sys.SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.ApprovalControl))
                {
                    foreach (PelriNo.BO.BillingApprovalControl.PurchaseInvoiceApprovals app in this.PurchaseInvoiceApprovalsCollection)
                    {
                        if (app.IsApproved)
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True when any approval row is rejected, under the same module condition as HasApproved.
        /// </summary>
        [NonPersistent(), VisibleInDetailView(false), VisibleInListView(false)]
        public bool HasRejected
        {
            get
            {
                if (this.PurchaseInvoiceApprovalsCollection != null && Sys.SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.ApprovalControl))
                {
                    foreach (PelriNo.BO.BillingApprovalControl.PurchaseInvoiceApprovals app in this.PurchaseInvoiceApprovalsCollection)
                    {
                        if (app.IsRejected)
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Evaluates the alias, which resolves to HasRejected's value.
        /// </summary>
        [PersistentAlias("HasRejected"), Browsable(false)]
        public bool IsRejected { get => (bool)EvaluateAlias("IsRejected"); }

        /// <summary>
        /// Approval rows are aggregated, not cloned, and shown only with the approval control
        /// module.
        /// </summary>
        [Aggregated, Association("PurchaseInvoiceApprovalsReferencesPurchaseInvoices", typeof(PelriNo.BO.BillingApprovalControl.PurchaseInvoiceApprovals))]
        [SysaVelModule2Member(ModuleValue2.ApprovalControl), NonCloneable]
        public XPCollection<PelriNo.BO.BillingApprovalControl.PurchaseInvoiceApprovals> PurchaseInvoiceApprovalsCollection
        {
            get
            {
                return GetCollection<PelriNo.BO.BillingApprovalControl.PurchaseInvoiceApprovals>("PurchaseInvoiceApprovalsCollection");
            }
        }

        /// <summary>
        /// Exposes the approval rows to the approval process as they are.
        /// </summary>
        IEnumerable<Interfaces.IBillingApprovalProcess> Interfaces.IBillingApprovalControl.ApprovalDetails => PurchaseInvoiceApprovalsCollection;

        /// <summary>
        /// Fills the approval rows from the configured approvers, one row per level, but only when
        /// none exist yet, so repeat calls never duplicate rows.
        /// </summary>
        void Interfaces.IBillingApprovalControl.GetDefaultApprover()
        {
            // Existing rows, even a partial set, prevent any defaults from being added.
            if (PurchaseInvoiceApprovalsCollection.Count == 0)
            {
                // The query ranks approvers within each level and table, with the default approver
                // first and then by user id. It keeps rank 1 for the given table id, so each level
                // yields one approver, ordered by level. Column 0 is the level, 1 the user id, 2
                // the limit.
                string comm = string.Format(@"SELECT Level, ApproverUserID, MaxAmountLimit, Rank FROM (SELECT RANK() over (Partition By BA.LEVEL, BA.TableId ORDER BY IsDefaultApprover desc, ApproverUserId) 'Rank', BAD.ApproverUserId, BA.LEVEL, BA.TableId, BA.MaxAmountLimit FROM BillingApprovalDetails BAD JOIN BillingApprovals BA ON BA.Id = BAD.BillingApprovalId) Approver WHERE Rank = 1 AND TableId = {0} Order By Level", 77);
                SelectedData sproc = Session.ExecuteQuery(comm);
                PelriNo.BO.BillingApprovalControl.PurchaseInvoiceApprovals pi = null;
                Guid user = Guid.Empty;
                foreach (SelectStatementResultRow row in sproc.ResultSet[0].Rows)
                {
                    // Guid.TryParse sets the user to Guid.Empty when the value does not parse, so
                    // the row is still created.
                    Guid.TryParse(row.Values[1].ToString(), out user);
                    decimal amount = default(decimal);
                    // A limit that does not parse leaves the amount at 0, and such a row does not
                    // count in ApprovedTotalAmount.
                    decimal.TryParse(row.Values[2].ToString(), out amount);
                    pi = new PelriNo.BO.BillingApprovalControl.PurchaseInvoiceApprovals(this.Session, user);
                    pi.Level = (int)row.Values[0];
                    pi.MaxAmountLimit = amount;
                    PurchaseInvoiceApprovalsCollection.Add(pi);
                }
            }
        }
        #region ISupportBatchEmail Members

        /// <summary>
        /// Batch email addresses the supplier and uses the invoice code.
        /// </summary>
        Interfaces.ICompany Interfaces.ISupportBatchEmail.Company => this.Creditor;

        string Interfaces.ISupportBatchEmail.Code => this.PurchaseInvoiceCode;

        #endregion

        #region IUniqueKey Members

        /// <summary>
        /// Unique-key support reads the current code and can replace it with a freshly generated
        /// one from the invoice date and project, the same generator OnSaving uses.
        /// </summary>
        string Interfaces.IUniqueKey.GetCurrentCode()
        {
            return PurchaseInvoiceCode;
        }

        /// <summary>
        /// Overwrites any existing code unconditionally.
        /// </summary>
        void Interfaces.IUniqueKey.GetNextCode()
        {
            PurchaseInvoiceCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, PurchaseInvoiceDate, Project);
        }

        string Interfaces.IUniqueKey.TableName => "PurchaseInvoices";

        string Interfaces.IUniqueKey.DocCodeColumnName => "PurchaseInvoiceCode";

        string Interfaces.IUniqueKey.DocCodePropertyName => "PurchaseInvoiceCode";

        #endregion

        #region IRecurring Members

        /// <summary>
        /// Recurring-document support maps code and date onto this invoice's own properties, so
        /// setting DocDate also moves PostingDate through OnChanged.
        /// </summary>
        string Interfaces.IRecurring.DocCode
        {
            get { return PurchaseInvoiceCode; }
            set { PurchaseInvoiceCode = value; }
        }

        /// <summary>
        /// The recurring amount is the net total.
        /// </summary>
        decimal Interfaces.IRecurring.Amount { get { return NetTotalAmount; } }

        DateTime Interfaces.IRecurring.DocDate
        {
            get { return PurchaseInvoiceDate; }
            set { PurchaseInvoiceDate = value; }
        }

        #endregion

        /// <summary>
        /// Non-persistent flag read by OnSaving, so it must be set in the same session before
        /// saving.
        /// </summary>
        [NonPersistent(), Browsable(false)]
        public bool CanSkipKnockoffValidation
        {
            get { return _CanSkipKnockoffValidation; }
            set { SetPropertyValue("CanSkipKnockoffValidation", ref _CanSkipKnockoffValidation, value); }
        }
    }
}
