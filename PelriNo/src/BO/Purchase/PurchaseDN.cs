/*
 * Supplier debit note business object, stored through XPO. It holds header fields, a details
 * collection and an approvals collection, and on save it writes itself into an APDN record with
 * the same Id. OnChanged chains header values together: DNDate drives PostingDate, PostingDate and
 * Term drive DueDate, and Creditor drives currency, purchaser, term and rates. The knock-off
 * validation properties compare current values against a snapshot, so ReadKnockoffObjectValues
 * must run before the user edits and OnSaved refreshes the helper afterwards. Deleting also
 * removes the APDN mirror and the StockInSerialNo rows keyed by this Id.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.I18n;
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
using PelriNo.BO.BillingApprovalControl;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.BO.SerialNumber;
using PelriNo.BO.Stock;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.ValidationRules;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SYSAVEL.ERP.Sys.Plugin.Base;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Security;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Purchase
{
    // Class attributes configure the UI and validation. Once HasApproved is true, every item plus
    // the approvals and notes is disabled. The RuleObjectExists check fails when an APDN with a
    // different Id already has DocCode equal to DNCode, and empty codes are skipped. The
    // CopyMemberAlias pairs map this object's address and reference fields to the given alias
    // names.
    [SysaVelStarterPackPlusModule()]
    [SysaVelModule(ModuleValue.CORE)]
    [ImageName("BO_Note")]
    [DefaultClassOptions]
    [NavigationItem("Purchases")]
    [FriendlyKeyProperty("DNCode")]
    [ModelDefault("IsCloneable", "true")]
    [XafDefaultProperty("DNCode")]
    [System.ComponentModel.DisplayName("Purchase Debit Notes")]
    [VisibleInReports]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]

    [Appearance("HasApproved", "HasApproved = true", Enabled = false, TargetItems = "*;PurchaseDNApprovalsCollection;Notes")]

    [ListViewFilter("All", "")]
    [ListViewFilter("Today", "[DNDate] = LocalDateTimeToday()")]
    [ListViewFilter("This week", "[DNDate] >= LocalDateTimeThisWeek() AND [DNDate] < LocalDateTimeNextWeek()")]
    [ListViewFilter("This month", "[DNDate] >= LocalDateTimeThisMonth() AND [DNDate] < LocalDateTimeNextMonth()")]
    [RuleObjectExists("Id != '@This.Id' And DocCode = '@This.DNCode'", LooksFor = typeof(APDN), SkipNullOrEmptyValues = true, InvertResult = true, CustomMessageTemplate = "Supplier Debit Note '{DNCode}' already exists.")]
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
    [OnlineVideo(typeof(PurchaseDN))]
    public class PurchaseDN : PurchaseBaseObject, IDueDate, IPostingDate, IMasterProject,
                                             IMasterCostCentre, IDocBase, IBaseObject, IDocDate, IUserDefineField, IStockDocBase,
                                             ISupportStockPosting, IGLPostingHistory, IMultiLocation, ICancellable, ISerialNumberDoc,
                                             ISerialNumberDocBase, ISerialNumberDocStockIn, ITaxableDoc, IMasterLocation, IImportedService, IKnockoffObjectValidator,
                                             ISupportDocBase,ISuspendedCheck, IDeferredVAT, IBillingApprovalControl, ISupportBatchEmail, ISupportGroupFooter, IUniqueKey, IRecurring
    {
        // Snapshot of header values taken by ReadKnockoffObjectValues. AllowModifyAfterKnockoff
        // and ClearMatchedNeeded compare against it to detect edits once the note is matched.
        private bool _oldDeferredVAT;
        private string _oldReferenceNo;
        private string _oldTitle;
        private Project _oldProject;
        // Built lazily by MatchedDataCollection and then reused, so its PayForId filter uses the
        // Id at first access.
        XPCollection<APMatchedData> _MatchedDataCollection;
        private string _Reason;
        private PurchaseInvoices _PurchaseInvoice;

        // Holds the PostingDate value from before the first PostingDate change on an already saved
        // object. It stays MinValue for new objects and until such a change happens.
        [NonPersistent]
        [Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;

        public PurchaseDN(Session session) : base(session) { }
        // XPO calls this only for newly created objects, so loaded notes keep their stored dates.
        // PostingDate and DNDate both start at the application working date, and DueDate is then
        // derived from PostingDate.
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            PostingDate = AppData.WorkingDate;
            DNDate = AppData.WorkingDate;
            UpdateDueDate(PostingDate);
        }
        // Delegates to IDueDateLogic with this object as the IDueDate, which sets DueDate from
        // asOfDate. The explicit IDueDate implementation further down forwards to the same logic.
        public void UpdateDueDate(DateTime asOfDate)
        {
            IDueDateLogic.UpdateDueDate(this, asOfDate);
        }
        [Aggregated]
        [VisibleInDetailView(false)]
        [CollectionOperationSet(AllowAdd = false, AllowRemove = false)]
        public XPCollection<APMatchedData> MatchedDataCollection
        {
            // Loads the APMatchedData rows whose PayForId equals this note's Id. The Aggregated
            // attribute makes XPO treat these rows as owned by the note.
            get
            {
                if (_MatchedDataCollection == null)
                    _MatchedDataCollection = new XPCollection<APMatchedData>(Session, new BinaryOperator("PayForId", Id));
                return _MatchedDataCollection;
            }
        }
        // Cache for AllowChangeDetailItemAfterKnockoff. It stays null until first computed for a
        // saved object and is never reset in this class.
        private bool? allowChangeDetailItemAfterKnockoff = null;

        // Keeps the original values of the mirrored APDN, so later calls can tell whether matched
        // (knocked-off) data must be cleared.
        readonly PayForObjectValidationHelper<APMatchedData> knockoffHelper = new PayForObjectValidationHelper<APMatchedData>();

        // Takes the snapshot used by the knock-off checks: four header values here, plus each
        // detail's original values for already saved notes. The helper only receives APDN values
        // when that record exists, so a brand-new note gives it nothing to compare against.
        public void ReadKnockoffObjectValues()
        {
            var purchaseDn = Session.GetObjectByKey<APDN>(Id);
            _oldDeferredVAT = IsDeferredVAT;
            _oldReferenceNo = ReferenceNo;
            _oldTitle = Title;
            _oldProject = Project;
            if (purchaseDn != null)
                knockoffHelper.ReadOriginalValues(purchaseDn);
            if (!Session.IsNewObject(this))
                PurchaseDNDetailsCollection.ToList().ForEach(a => a.ReadOriginalValues());
        }
        // Re-reads the APDN originals after a save, so the next round of edits is compared against
        // what was just stored rather than the values from before this save.
        protected override void OnSaved()
        {
            var purchaseDn = Session.GetObjectByKey<APDN>(Id);
            if (purchaseDn != null)
                knockoffHelper.ReadOriginalValues(purchaseDn);
            base.OnSaved();
        }
        // Cascades header changes. Example: setting DNDate to the 15th sets PostingDate to the
        // 15th, which re-enters this method as "PostingDate" and recomputes DueDate from the 15th
        // and the current Term.
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            if (propertyName == "PostingDate" || propertyName == "Term")
            {
                UpdateDueDate(PostingDate);
                // Only the first PostingDate change on a saved object is recorded; later changes
                // leave DefaultTransactionDate as it is.
                if (!IsNew && DefaultTransactionDate == DateTime.MinValue && propertyName == "PostingDate")
                    DefaultTransactionDate = (DateTime)oldValue;
            }               
           
            if (propertyName == "Creditor" || propertyName == "DNDate")
            {
                if (propertyName == "DNDate")
                    PostingDate = DNDate;

                if (propertyName == "Creditor")
                {
                    // With no creditor, the defaults are the local currency, the default purchaser
                    // and the default term. Setting Term here re-enters OnChanged and recomputes
                    // DueDate. The two rate lines that follow read Currency without a null check,
                    // so Currency must be non-null at that point.
                    Currency = Creditor == null ? Currencies.GetLocalCurrency(Session) : Creditor.Currency;
                    Purchaser = Creditor == null ? Purchasers.GetDefault(Session) : Creditor.Purchaser;
                    Term = Creditor == null ? Terms.GetDefault(Session) : Creditor.Term;
                    CurrencyRate = Currency.DefaultPurchaseRate;
                    ReverseRate = Currency.DefaultPurchaseReverseRate;
                }

                // Without a creditor, the period rate lookup and the deferred VAT copy below are
                // skipped.
                if (Creditor == null) return;
                var isNewObject = Session.IsNewObject(this);
                // The period rate replaces the currency's default rate only when all of these
                // hold: the note is new, it is not loading or saving, the currency is foreign, and
                // DNDate is set. A lookup result of 0 or less keeps the default rate.
                if (isNewObject && !IsLoading && !IsSaving && Currency.IsForeign && DNDate != DateTime.MinValue)
                {
                    var curr = Currencies.GetPurchaseCurrencyRateByPeriod(Session, Currency.Id, DNDate);
                    if (curr > 0) CurrencyRate = curr;
                }
                // Deferred VAT is inherited from the creditor only when a new note changes
                // creditor, so editing a saved note keeps its stored flag.
                if (isNewObject && propertyName == "Creditor") IsDeferredVAT = Creditor.IsDeferredVAT;
            }
        }
        // Copies the creditor's name, address, contact and phone details into the header, using
        // empty strings when there is no creditor.
        public void LoadCompanyInfo()
        {
            CreditorName = Creditor == null ? string.Empty : Creditor.CompanyName;
            Address1 = Creditor == null ? string.Empty : Creditor.Address1;
            Address2 = Creditor == null ? string.Empty : Creditor.Address2;
            Address3 = Creditor == null ? string.Empty : Creditor.Address3;
            Address4 = Creditor == null ? string.Empty : Creditor.Address4;
            Attention = Creditor == null ? string.Empty : Creditor.ContactPerson;
            Fax = Creditor == null ? string.Empty : Creditor.FaxNo1;
            Phone = Creditor == null ? string.Empty : Creditor.PhoneNo1;
        }
        // Unlike LoadCompanyInfo, this sets the fields to null and also clears Creditor. Clearing
        // Creditor triggers OnChanged, which resets currency, purchaser, term and rates to their
        // defaults.
        public void ClearCompanyInfo()
        {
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
        // Runs the posting steps only for the root object space and only when the note is not
        // being deleted. Order matters: stale knock-off data is cleared first, details are
        // completed, and the code is generated before PostPurchaseDNToAPDN, so the APDN receives
        // the final DNCode.
        protected override void OnSaving()
        {
            if (ObjectSpaceHelper.IsRoot(this) && !Session.IsObjectMarkedDeleted(this))
            {
                var purchaseDn = Session.GetObjectByKey<APDN>(Id);
                if (purchaseDn != null)
                {
                    // Knock-off data is cleared only when the helper decides the edits conflict
                    // with the values it read earlier.
                    if (knockoffHelper.IsClearKnockoffNeeded(Session, purchaseDn))
                    {
                        knockoffHelper.ClearKnockoff(Session, purchaseDn);
                    }
                }
                // When the module is enabled, landing cost is recalculated over all detail lines.
                if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.QCON))
                    LandingCostHelper.RecalculateLandingCost(Session, PurchaseDNDetailsCollection);
                foreach (var details in PurchaseDNDetailsCollection)
                {
                    // Posting accounts are ensured only for lines that carry a stock item.
                    if (details.Stock != null)
                    {
                        details.EnsurePostingAcount();
                    }
                }
                // A code is generated only when DNCode is null or empty, so a code typed by the
                // user is kept. Generation uses DNDate and Project.
                if (string.IsNullOrEmpty(DNCode))
                    DNCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DNDate, Project);
                InheritanceHelper.PostPurchaseDNToAPDN(Session, this);
            }
            base.OnSaving();
        }
        protected override void OnDeleting()
        {
            // Removes the APDN mirror first, so the payable record does not outlive the note.
            var purchaseDn = Session.GetObjectByKey<APDN>(Id);
            if (purchaseDn != null) purchaseDn.Delete();

            // An empty Id means nothing was ever keyed to this note, so the serial-number cleanup
            // is skipped.
            if (this.Id != Guid.Empty)
            {
                var stockInSerialNos = new XPCollection<StockInSerialNo>(Session, new BinaryOperator("DocId", Id));
                Session.Delete(stockInSerialNos);
            }
            base.OnDeleting();
        }
        // Document number, unique across PurchaseDN rows and limited to 30 characters. The
        // AutoDocCode attribute names PostingDate as its date field and APDN as its table.
        // NonCloneable keeps a cloned note from carrying the same number.
        [Indexed(Unique = true, Name = "UQ_PurchaseDN_DNCode")]
        [Size(30)]
        [AutoDocCode(CodeField = "DNCode", DateField = "PostingDate", TableName = "APDN", ProjectField = "Project")]
        [EditorAlias("SysaVelAutoCodeEditor")]
        [NonCloneable]
        [DisplayName("DN #")]
        [VisibleInListView(false)]
        [ImmediatePostData]
        [ExcelTemplateMember]
        public string DNCode
        {
            get { return fDNCode; }
            set { SetPropertyValue("DNCode", ref fDNCode, value); }
        }
        private string fDNCode;

        // Only active cost centres are offered. The value is stored in the CostCentreId column,
        // and a user default can prefill it.
        [RuleCompulsorySelectCostCentre]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        [Persistent("CostCentreId")]
        public CostCentre CostCentre
        {
            get { return fCostCentre; }
            set { SetPropertyValue("CostCentre", ref fCostCentre, value); }
        }
        private CostCentre fCostCentre;

        [Size(20)]
        [ExcelTemplateMember]
        public string CreditorDONo
        {
            get { return fCreditorDONo; }
            set { SetPropertyValue("CreditorDONo", ref fCreditorDONo, value); }
        }
        private string fCreditorDONo;

        [Size(30)]
        [ExcelTemplateMember]
        [XafDisplayName("Supplier INV #")]
        public string CreditorInvNo
        {
            get { return fCreditorInvNo; }
            set { SetPropertyValue("CreditorInvNo", ref fCreditorInvNo, value); }
        }
        private string fCreditorInvNo;

        public string CreditorName
        {
            get { return fCreditorName; }
            set { SetPropertyValue("CreditorName", ref fCreditorName, value); }
        }
        private string fCreditorName;

        [Size(50)]
        public string DeliverContact
        {
            get { return fDeliverContact; }
            set { SetPropertyValue("DeliverContact", ref fDeliverContact, value); }
        }
        private string fDeliverContact;

        [Size(100)]
        public string DeliverFax
        {
            get { return fDeliverFax; }
            set { SetPropertyValue("DeliverFax", ref fDeliverFax, value); }
        }
        private string fDeliverFax;

        [Size(100)]
        public string DeliverPhone
        {
            get { return fDeliverPhone; }
            set { SetPropertyValue("DeliverPhone", ref fDeliverPhone, value); }
        }
        private string fDeliverPhone;

        [Size(50)]
        public string DeliveryTerm
        {
            get { return fDeliveryTerm; }
            set { SetPropertyValue("DeliveryTerm", ref fDeliveryTerm, value); }
        }
        private string fDeliveryTerm;

        // Read-only in the UI; it is recalculated by UpdateDueDate whenever PostingDate or Term
        // changes.
        [ExcelTemplateMember]
        [NonCloneable]
        [ModelDefault("AllowEdit", "false")]
        public DateTime DueDate
        {
            get { return fDueDate; }
            set { SetPropertyValue("DueDate", ref fDueDate, value); }
        }
        private DateTime fDueDate;

        [Size(100)]
        public string Fax
        {
            get { return fFax; }
            set { SetPropertyValue("Fax", ref fFax, value); }
        }
        private string fFax;

        // Read-only flag; when true, GetObjectStatus adds the Received text.
        [DisplayName("Received")]
        [ModelDefault("AllowEdit", "False")]
        [VisibleInListView(false)]
        [NonCloneable]
        public bool IsReceived
        {
            get { return fIsReceived; }
            set { SetPropertyValue("IsReceived", ref fIsReceived, value); }
        }
        private bool fIsReceived;

        [Size(100)]
        public string Phone
        {
            get { return fPhone; }
            set { SetPropertyValue("Phone", ref fPhone, value); }
        }
        private string fPhone;

        // Validated against the posting period and cutoff-date rules and required. Every change
        // recomputes DueDate, and DNDate changes overwrite it.
        [RulePostingPeriod()]
        [RuleCutoffDate()]
        [RuleRequiredField()]
        [NonCloneable]
        [ExcelTemplateMember]
        public DateTime PostingDate
        {
            get { return fPostingDate; }
            set { SetPropertyValue("PostingDate", ref fPostingDate, value); }
        }
        private DateTime fPostingDate;

        [Size(50)]
        public string Ref1
        {
            get { return fRef1; }
            set { SetPropertyValue("Ref1", ref fRef1, value); }
        }
        private string fRef1;

        [Size(50)]
        public string Ref2
        {
            get { return fRef2; }
            set { SetPropertyValue("Ref2", ref fRef2, value); }
        }
        private string fRef2;

        [Size(50)]
        public string ReferenceNo
        {
            get { return fReferenceNo; }
            set { SetPropertyValue("ReferenceNo", ref fReferenceNo, value); }
        }
        private string fReferenceNo;

        [Size(50)]
        public string Remark1
        {
            get { return fRemark1; }
            set { SetPropertyValue("Remark1", ref fRemark1, value); }
        }
        private string fRemark1;

        [Size(50)]
        public string Remark2
        {
            get { return fRemark2; }
            set { SetPropertyValue("Remark2", ref fRemark2, value); }
        }
        private string fRemark2;

        // Stored in TermId. Changing it recomputes DueDate from the current PostingDate.
        [Persistent("TermId")]
        public Terms Term
        {
            get { return fTerm; }
            set { SetPropertyValue("Term", ref fTerm, value); }
        }
        private Terms fTerm;

        public string Address1
        {
            get { return fAddress1; }
            set { SetPropertyValue("Address1", ref fAddress1, value); }
        }
        private string fAddress1;
        public string Address2
        {
            get { return fAddress2; }
            set { SetPropertyValue("Address2", ref fAddress2, value); }
        }
        private string fAddress2;
        public string Address3
        {
            get { return fAddress3; }
            set { SetPropertyValue("Address3", ref fAddress3, value); }
        }
        private string fAddress3;

        public string Address4
        {
            get { return fAddress4; }
            set { SetPropertyValue("Address4", ref fAddress4, value); }
        }
        private string fAddress4;

        public string Attention
        {
            get { return fAttention; }
            set { SetPropertyValue("Attention", ref fAttention, value); }
        }
        private string fAttention;

        public string DeliverAddress1
        {
            get { return fDeliverAddress1; }
            set { SetPropertyValue("DeliverAddress1", ref fDeliverAddress1, value); }
        }
        private string fDeliverAddress1;

        public string DeliverAddress2
        {
            get { return fDeliverAddress2; }
            set { SetPropertyValue("DeliverAddress2", ref fDeliverAddress2, value); }
        }
        private string fDeliverAddress2;

        public string DeliverAddress3
        {
            get { return fDeliverAddress3; }
            set { SetPropertyValue("DeliverAddress3", ref fDeliverAddress3, value); }
        }
        private string fDeliverAddress3;

        public string DeliverAddress4
        {
            get { return fDeliverAddress4; }
            set { SetPropertyValue("DeliverAddress4", ref fDeliverAddress4, value); }
        }
        private string fDeliverAddress4;

        // ImmediatePostData sends edits to the object at once, so OnChanged updates PostingDate
        // and the exchange rate while the user is still editing.
        [DisplayName("Date")]
        [VisibleInLookupListView(true)]
        [ExcelTemplateMember]
        [NonCloneable]
        [EditorAlias("DocDatePropertyEditor")]
        [ImmediatePostData]
        public DateTime DNDate
        {
            get { return fDNDate; }
            set { SetPropertyValue("DNDate", ref fDNDate, value); }
        }
        private DateTime fDNDate;

        // Links the note to a purchase invoice through the PurchaseInvoiceId column.
        [DisplayName("For INV")]
        [VisibleInLookupListView(false)]
        [Persistent("PurchaseInvoiceId")]
        public PurchaseInvoices PurchaseInvoice
        {
            get { return _PurchaseInvoice; }
            set { SetPropertyValue("PurchaseInvoice", ref _PurchaseInvoice, value); }
        }
        
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        [VisibleInLookupListView(false)]
        public string Reason
        {
            get { return _Reason; }
            set { SetPropertyValue("Reason", ref _Reason, value); }
        }
        // Detail lines owned by this note. They are the source for stock posting, serial numbers,
        // tax checks and the project, cost-centre and location details.
        [Association("PurchaseDNDetailsReferencesPurchaseDN", typeof(PurchaseDNDetails)), Aggregated]
        [ExcelTemplateMember]
        public XPCollection<PurchaseDNDetails> PurchaseDNDetailsCollection { get { return GetCollection<PurchaseDNDetails>("PurchaseDNDetailsCollection"); } }
        // For saved notes, editing detail items is allowed when the APDN is not matched or when
        // the AllowModifyAfterKnockOff system setting is on. The result is cached after the first
        // read. New notes always get true and nothing is cached.
        [NonPersistent]
        [Browsable(false)]
        public bool AllowChangeDetailItemAfterKnockoff
        {
            get
            {
                if (!Session.IsNewObject(this) &&
                    allowChangeDetailItemAfterKnockoff == null)
                {
                    var isMatched = knockoffHelper.IsMatched(
                        Session,
                        Session.GetObjectByKey<APDN>(Id));
                    var allow = SystemData.GetSystemData<bool>(
                        Session,
                        "AllowModifyAfterKnockOff",
                        false);
                    allowChangeDetailItemAfterKnockoff = !isMatched || allow;
                    return allowChangeDetailItemAfterKnockoff ?? true;
                }
                return allowChangeDetailItemAfterKnockoff ?? true;
            }
        }
        // Exposes DNCode as the generic document code and CreditorName as the generic description.
        string IDocBase.DocCode
        {
            get { return DNCode; }
        }
        DateTime IDocDate.DocDate
        {
            get { return DNDate; }
            set { DNDate = value; }
        }
        string IDocBase.Description
        {
            get { return CreditorName; }
        }
        // Lists the header and detail table types this document covers.
        public TableType[] TableTypes()
        {
            return new[] { TableType.PurchaseDN, TableType.PurchaseDNDetails };
        }
        // Only lines with a stock item, a UOM and a non-zero quantity are posted to stock; lines
        // with a negative quantity are included.
        IList<IStockTransactionItem> ISupportStockPosting.GetStockPosting()
        {
            return PurchaseDNDetailsCollection.Where(o => o.Stock != null && o.UOM != null && o.Qty != 0).ToArray();
        }
        // Appends status texts to the base status with ", " separators. Example: an empty base
        // status with IsReceived and IsSerialNoInUsed both true yields the Received text, then ",
        // ", then the SerialNoUsed text.
        public override string GetObjectStatus()
        {
            var result = base.GetObjectStatus();
            if (IsReceived) result += (result == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.Received);
            if (IsSerialNoInUsed) result += (result == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.SerialNoUsed);
            if (IsImportedServicePosted) result += (result == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.ImportedServices);
            return result;
        }
        // GL postings for this document are keyed by the note's own Id.
        Guid IGLPostingHistory.GetGLPostingDocumentId()
        {
            return Id;
        }
        void IDueDate.UpdateDueDate(DateTime asOfDate)
        {
            IDueDateLogic.UpdateDueDate(this, asOfDate);
        }
        // Supplies the detail lines to the base class, both as inventory items and as the generic
        // details list.
        protected override IInventoryDetailItem[] GetInventoryDetailItems()
        {
            var items = PurchaseDNDetailsCollection.ToArray();
            return items;
        }
        protected override IList DetailsCollection
        {
            get { return PurchaseDNDetailsCollection; }
        }
        // Tells the base class that DNDate is the document-date property.
        protected override string DocDatePropertyName
        {
            get { return "DNDate"; }
        }
        // Returns each detail line as an ISerialNumber.
        public IList<ISerialNumber> SerialNumbers
        {
            get
            {
                if (PurchaseDNDetailsCollection != null)
                {
                    var items =
                        PurchaseDNDetailsCollection.Select(o => o).ToList<ISerialNumber>();
                    return items;
                }
                return null;
            }
        }
        // True when any serial number on a line with SerialNoCol set already appears in
        // StockOutSerialNo. Each line's SerialNumber is split on commas, so "A1,A2" checks A1 and
        // A2, and one query runs per line.
        [Browsable(false)]
        [ImmediatePostData]
        public bool IsSerialNoInUsed
        {
            get
            {
                var docIds = PurchaseDNDetailsCollection.Where(o => !string.IsNullOrEmpty(o.SerialNoCol)).Select(o => o.SerialNumber);
                foreach (var srlNo in docIds)
                {
                    var srlnmbers = srlNo.Split(',');
                    if (Session.Query<StockOutSerialNo>().Any(a => srlnmbers.Contains(a.SerialNo)))
                        return true;
                }
                return false;
            }
        }
        // Hidden, read-only flag; when true, GetObjectStatus adds the ImportedServices text.
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        [DisplayName("Imported Service")]
        [NonCloneable]
        public bool IsImportedServicePosted
        {
            get { return _IsImportedServicePosted; }
            set { SetPropertyValue("IsImportedServicePosted", ref _IsImportedServicePosted, value); }
        }
        // Detail lines are exposed as the taxable items for imported-service processing.
        IEnumerable<ITaxableAccountDetailItem> IImportedService.DetailItems
        {
            get { return PurchaseDNDetailsCollection; }
        }
        // Error rule on Save and Delete: returning false blocks the action. New notes pass. Under
        // country code "PH", with matched rows present and the setting off, any change to the
        // snapshot header fields or to a line's stock, description or tax code blocks the action.
        // The current totals, cancel flag, code, rate, creditor and date are then copied onto the
        // APDN in this session before the helper decides whether clearing is needed. If clearing
        // is needed, the setting decides the result.
        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save;Delete", CustomMessageTemplate = "Supplier Debit Note '{DNCode}' is already knocked-off. Modification is not allowed.", ResultType = ValidationResultType.Error)]
        public bool AllowModifyAfterKnockoff
        {
            get
            {
                if (!Session.IsNewObject(this))
                {
                    if (GlobalData.CountryCode == "PH")
                    {
                        MatchedDataCollection.Reload();
                        if (MatchedDataCollection.Count > 0 && !SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false))
                        {
                            if (_oldDeferredVAT != IsDeferredVAT) return false;
                            if (_oldReferenceNo != ReferenceNo) return false;
                            if (_oldTitle != Title) return false;
                            if (_oldProject != Project) return false;
                            foreach (var details in PurchaseDNDetailsCollection)
                            {
                                if (details.OldStock != details.Stock) return false;
                                if (details.OldDescription != details.Description) return false;
                                if (details.OldTaxCode != details.TaxCode) return false;
                            }
                        }
                    }
                    var purchaseDn = Session.GetObjectByKey<APDN>(Id);
                    purchaseDn.NetTotalAmount = NetTotalAmount;
                    purchaseDn.NetTotalAmountLocal = NetTotalAmountLocal;
                    purchaseDn.IsCancelled = IsCancelled;
                    purchaseDn.DocCode = DNCode;
                    purchaseDn.CurrencyRate = CurrencyRate;
                    purchaseDn.Creditor = Creditor;
                    purchaseDn.DocDate = DNDate;
                    var clear = knockoffHelper.IsClearKnockoffNeeded(Session, purchaseDn);
                    if (clear)
                    {
                        var modify = SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false);
                        return modify;
                    }
                }
                return true;
            }
        }
        // Warning rule on Save; because of InvertResult, the warning appears when this returns
        // true. It only applies to saved notes when AllowModifyAfterKnockOff is on. It uses the
        // same "PH" snapshot comparison as AllowModifyAfterKnockoff, but there a difference means
        // true, and otherwise the result is the helper's decision after the same values are copied
        // onto the APDN.
        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save", InvertResult = true, CustomMessageTemplate = "{DNCode} is already knocked-off. Matched data will be cleared.", ResultType = ValidationResultType.Warning)]
        public bool ClearMatchedNeeded
        {
            get
            {
                if (!Session.IsNewObject(this) &&
                    SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false))
                {
                    if (GlobalData.CountryCode == "PH")
                    {
                        if (!Session.IsNewObject(this))
                        {
                            MatchedDataCollection.Reload();
                            if (MatchedDataCollection.Count > 0)
                            {
                                if (_oldDeferredVAT != IsDeferredVAT) return true;
                                if (_oldReferenceNo != ReferenceNo) return true;
                                if (_oldTitle != Title) return true;
                                if (_oldProject != Project) return true;
                                foreach (var details in PurchaseDNDetailsCollection)
                                {
                                    if (details.OldStock != details.Stock) return true;
                                    if (details.OldDescription != details.Description) return true;
                                    if (details.OldTaxCode != details.TaxCode) return true;
                                }
                            }
                        }
                    }
                    var purchaseDn = Session.GetObjectByKey<APDN>(Id);
                    purchaseDn.NetTotalAmount = NetTotalAmount;
                    purchaseDn.NetTotalAmountLocal = NetTotalAmountLocal;
                    purchaseDn.IsCancelled = IsCancelled;
                    purchaseDn.DocCode = DNCode;
                    purchaseDn.CurrencyRate = CurrencyRate;
                    purchaseDn.Creditor = Creditor;
                    purchaseDn.DocDate = DNDate;
                    var clear = knockoffHelper.IsClearKnockoffNeeded(Session, purchaseDn);
                    return clear;
                }
                return false;
            }
        }
        // Warning rule on Delete: it fires when the APDN mirror has matched data, which deletion
        // will clear.
        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Delete", InvertResult = true, CustomMessageTemplate = "{DNCode} is already knocked-off. Matched data will be cleared.", ResultType = ValidationResultType.Warning)]
        public bool IsDeletingMatched
        {
            get
            {
                var purchaseDn = Session.GetObjectByKey<APDN>(Id);
                var result = knockoffHelper.IsMatched(Session, purchaseDn);
                return result;
            }
        }
        #region IMasterProject Members
        // The project, cost-centre and location interfaces expose the header value plus the detail
        // lines cast to the matching detail interface.
        Project IMasterProject.Project
        {
            get { return Project; }
        }
        IList<IDetailProject> IMasterProject.Details
        {
            get { return PurchaseDNDetailsCollection.ToArray<IDetailProject>(); }
        }
        #endregion

        #region IMasterCostCentre Members
        CostCentre IMasterCostCentre.CostCentre
        {
            get { return CostCentre; }
        }
        IList<IDetailCostCentre> IMasterCostCentre.Details
        {
            get { return PurchaseDNDetailsCollection.ToArray<IDetailCostCentre>(); }
        }
        #endregion
        #region IMasterLocation Members
        StockLocations IMasterLocation.Location
        {
            get { return StockLocation; }
        }
        IList<IDetailLocation> IMasterLocation.Details
        {
            get { return PurchaseDNDetailsCollection.ToArray<IDetailLocation>(); }
        }
        #endregion

        // The document counts as taxable as soon as one detail line has a tax code.
        bool ITaxableDoc.IsTaxable()
        {
            return PurchaseDNDetailsCollection.Where(o => o.TaxCode != null).Count() > 0;
        }
        // Shown only for country "PH" when the deferred VAT module is enabled. New notes copy it
        // from the creditor, and a change after knock-off is one of the edits the knock-off checks
        // detect.
        [ExcelTemplateMember(Index = 30)]
        [DisplayName("Deferred VAT")]
        [SysaVelModule1Member(ModuleValue.PH_DEFERREDVAT)]
        [VisibleInListView(false)]
        [ImmediatePostData]
        [Country("PH")]
        public bool IsDeferredVAT
        {
            get { return _IsDeferredVAT; }
            set { SetPropertyValue("IsDeferredVAT", ref _IsDeferredVAT, value); }
        }
        // Detail lines serve as the taxable items for deferred VAT handling.
        ICollection<ITaxableAccountDetailItem> IDeferredVAT.TaxableDetailItems
        {
            get { return PurchaseDNDetailsCollection.ToArray(); }
        }
        // Returns the first non-empty FirstCreatedUserId from DocumentInfo. It returns null when
        // the object is invalidated, DocumentInfo is null or no entry has an id.
        [Browsable(false)]
        public string RequestByUserId
        {
            get
            {
                if (!IsInvalidated)
                {
                    var documentInfo = DocumentInfo?.Where(o => !string.IsNullOrEmpty(o.FirstCreatedUserId))?.FirstOrDefault();
                    return documentInfo?.FirstCreatedUserId;
                }
                return null;
            }
        }
        // Hidden, read-only approval flag, available to Excel templates.
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [ExcelTemplateMember]
        public bool IsApproved
        {
            get { return fIsApproved; }
            set { SetPropertyValue("IsApproved", ref fIsApproved, value); }
        }
        private bool _IsImportedServicePosted;
        private bool _IsDeferredVAT;
        private bool fIsApproved;
        // Null unless approval control is enabled and at least one approval row has a non-zero
        // limit; otherwise it is the sum of the limits of approved rows. Example: limits 1000
        // (approved) and 5000 (pending) give 1000.
        [Browsable(false)]
        [NonPersistent]
        public decimal? ApprovedTotalAmount
        {
            get
            {
                if (PurchaseDNApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.APPROVALCONTROL))
                {
                    if (PurchaseDNApprovalsCollection.Where(a => a.MaxAmountLimit != 0).Any())
                    {
                        return PurchaseDNApprovalsCollection.Where(o => o.IsApproved).Sum(o => o.MaxAmountLimit);
                    }
                }
                return default(decimal?);
            }
        }
        // True once any approval row is approved while approval control is enabled. This drives
        // the class Appearance rule that locks the note.
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [NonPersistent]
        public bool HasApproved
        {
            get
            {
                if (PurchaseDNApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.APPROVALCONTROL))
                {
                    foreach (var approval in PurchaseDNApprovalsCollection)
                    {
                        if (approval.IsApproved) return true;
                    }
                }
                return false;
            }
        }
        // True once any approval row is rejected while approval control is enabled.
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [NonPersistent]
        public bool HasRejected
        {
            get
            {
                if (PurchaseDNApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.APPROVALCONTROL))
                {
                    foreach (var approval in PurchaseDNApprovalsCollection)
                    {
                        if (approval.IsRejected) return true;
                    }
                }
                return false;
            }
        }
        // Persistent alias over HasRejected, read through EvaluateAlias.
        [PersistentAlias("HasRejected")]
        [Browsable(false)]
        public bool IsRejected => (bool)EvaluateAlias("IsRejected");

        // Approval rows owned by this note, shown only when the approval control module is enabled
        // and not copied on clone.
        [Association("PurchaseDNApprovalsReferencesPurchaseDN", typeof(PurchaseDNApprovals)), Aggregated]
        [SysaVelModule2Member(ModuleValue2.APPROVALCONTROL)]
        [NonCloneable]
        public XPCollection<PurchaseDNApprovals> PurchaseDNApprovalsCollection
        {
            get
            {
                return GetCollection<PurchaseDNApprovals>("PurchaseDNApprovalsCollection");
            }
        }
        IEnumerable<IBillingApprovalProcess> IBillingApprovalControl.ApprovalDetails => PurchaseDNApprovalsCollection;
        // Fills default approvers only when the collection is empty, so existing rows are never
        // duplicated. The query ranks the approvers of each level for the PurchaseDN table,
        // putting default approvers first and then ordering by user id, keeps rank 1 and orders
        // the result by level. Each row becomes one approval. An unparsable id gives Guid.Empty
        // and an unparsable limit gives 0.
        void IBillingApprovalControl.GetDefaultApprover()
        {
            if (PurchaseDNApprovalsCollection.Count == 0)
            {
                var sql = $"SELECT Level, ApproverUserID, MaxAmountLimit, Rank FROM (SELECT RANK() over (Partition By BA.LEVEL, BA.TableId ORDER BY IsDefaultApprover desc, ApproverUserId) 'Rank', BAD.ApproverUserId, BA.LEVEL, BA.TableId, BA.MaxAmountLimit FROM BillingApprovalDetails BAD JOIN BillingApprovals BA ON BA.Id = BAD.BillingApprovalId) Approver WHERE Rank = 1 AND TableId = {(int)TableType.PurchaseDN} Order By Level";
                var selectedData = Session.ExecuteQuery(sql);
                PurchaseDNApprovals approval = null;
                Guid approver = Guid.Empty;
               
                foreach (SelectStatementResultRow row in selectedData.ResultSet[0].Rows)
                {
                    // results are Level, ApproverUserID, MaxAmount
                    Guid.TryParse(row.Values[1].ToString(), out approver);
                    decimal maxAmt = default(decimal);
                    decimal.TryParse(row.Values[2].ToString(), out maxAmt);
                    approval = new PurchaseDNApprovals(Session,approver);
                    // Column 0 is read with a direct cast, so the Level value must come back as an
                    // int.
                    approval.Level = (int)row.Values[0];
                    approval.MaxAmountLimit = maxAmt;
                    PurchaseDNApprovalsCollection.Add(approval);
                }
            }
        }
        // Batch email uses the creditor as the company and DNCode as the reference.
        ICompany ISupportBatchEmail.Company => Creditor;
        string ISupportBatchEmail.Code => DNCode;
        string IUniqueKey.GetCurrentCode()
        {
            return DNCode;
        }
        // Always replaces DNCode with a newly generated code, even if one already exists, using
        // DNDate and Project.
        void IUniqueKey.GetNextCode()
        {
            DNCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DNDate, Project);
        }
        string IUniqueKey.TableName => "PurchaseDN";
        string IUniqueKey.DocCodeColumnName => "DNCode";
        string IUniqueKey.DocCodePropertyName => "DNCode";

        // Recurring documents read and write the code and date through DNCode and DNDate and use
        // NetTotalAmount as the amount.
        string IRecurring.DocCode { get { return DNCode; } set { DNCode = value; } }
        decimal IRecurring.Amount { get { return NetTotalAmount; } }
        DateTime IRecurring.DocDate { get { return DNDate; } set { DNDate = value; } }
    }
}
