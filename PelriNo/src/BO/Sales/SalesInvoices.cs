/*
 * Models a sales invoice as a persistent XPO object that keeps a companion Invoices record, its
 * due date, its JomPay payment references and its knock-off state in step with edits.
 * AfterConstruction seeds the dates, the due date and the JomPay defaults from the working date
 * and the first company profile. OnChanged then cascades edits: a new invoice date moves the
 * posting date, which moves the due date, and a new debtor resets currency, rates and
 * customer-based references. The knock-off validation properties compare current values with a
 * baseline taken by ReadKnockoffObjectValues and refreshed in OnSaved, while OnSaving clears stale
 * matches, fills a missing code and hands the invoice to
 * InheritanceHelper.PostSalesInvoiceToInvoice. Matched deposit totals are cached in a value store
 * that OnLoaded empties, and the detail line collection backs most of the interface members.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.DC;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using PelriNo.BO.SharedPart;
using PelriNo.BO.AR;
using PelriNo.BO.Stock;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.BO.GST;
using DevExpress.ExpressApp.Model;
using PelriNo.Common;
using PelriNo.Interfaces;
using DevExpress.ExpressApp.ConditionalAppearance;
using PelriNo.Helpers;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using PelriNo.BO.GL;
using System.Data;
using PelriNo.Sys;
using PelriNo.BO.Inventory;
using PelriNo.BO.BillingApprovalControl;
using PelriNo.BO.PointManagement;
using PelriNo.BO.Base;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Utils;

namespace PelriNo.BO.Sales
{
    // In the detail view, the Appearance rules lock the Debtor once any line has a TransferLink,
    // unless changing the customer is allowed. As soon as one approval level is approved, they
    // also lock every field, the approvals, the notes and the two transfer actions. The
    // RuleObjectExists check is inverted, so it fails when an Invoices row with a different Id
    // already has a DocCode equal to this invoice code. Uniqueness is therefore checked against
    // Invoices, alongside the unique index on SalesInvoiceCode.
    [SysaVelStarterPackModule("")]
    [SysaVelModule(ModuleValue.Sales)]
    [NavigationItem("Sales")]
    [VisibleInReports()]
    [System.ComponentModel.DisplayName("Sales Invoices")]
    [ImageName("BO_Invoice")]
    [XafDefaultProperty("SalesInvoiceCode")]
    [FriendlyKeyProperty("SalesInvoiceCode")]
    [Appearance("Disable_Debtor_Transferred"
     , Criteria = "SalesInvoiceDetailsCollection[Not IsNull(TransferLink)].Count() > 0 And AllowChangeCustomerForSalesInvoice = false", Enabled = false, FontColor = "Gray", TargetItems = "Debtor", Context = "DetailView")]
    [Appearance("HasApproved", Criteria = "HasApproved = true", Enabled = false, TargetItems = "*;SalesInvoiceApprovalsCollection;Notes")]
    [Appearance("HasApproved_Action", Criteria = "HasApproved = true", Enabled = false, AppearanceItemType = "Action"
                 , TargetItems = "SalesTransfer;SalesPartialTransfer")]
    [Appearance("Disable_AmortizedMonths_HasFinalized",
        Criteria = "Not IsNull(FixedCommissionInfo) And FixedCommissionInfo.HasFinalizedInSalesInvoice = True",
        TargetItems = "FixedCommissionInfo.AmortizedMonths"
        , Enabled = false)]
    [Appearance("Disable_RenewalTypeItems"
    , Criteria = "UpdateCalculation = False", Enabled = false, TargetItems = "Debtor.RenewalTypeItems")]
    [ModelDefault("IsCloneable", "true")]
    [RuleObjectExists("Id != '@This.Id' And DocCode = '@This.SalesInvoiceCode'", LooksFor = typeof(Invoices), SkipNullOrEmptyValues = true, InvertResult = true
     , CustomMessageTemplate = "Invoice '{SalesInvoiceCode}' already exists.")]
    [DevExpress.Persistent.Base.DefaultClassOptions]
    [PelriNo.Sys.Security.SalesPermissions]
    [PelriNo.Sys.Security.ManagerPermissions("Navigate;Read")]
    [ListViewFilter("All","")]
    [ListViewFilter("Today", "[SalesInvoiceDate] = LocalDateTimeToday()")]
    [ListViewFilter("This week", "[SalesInvoiceDate] >= LocalDateTimeThisWeek() AND [SalesInvoiceDate] < LocalDateTimeNextWeek()")]
    [ListViewFilter("This month", "[SalesInvoiceDate] >= LocalDateTimeThisMonth() AND [SalesInvoiceDate] < LocalDateTimeNextMonth()")]    
    [PelriNo.Attributes.OnlineVideo(typeof(SalesInvoices))] 
    public class SalesInvoices : SalesBaseObject, IUserDefineField, IStockDocBase, ISupportStockPosting, ISupportInventorySalesTransferByDoc
        , ISupportInventoryTransferByDoc, IGLPostingHistory, ICancellable, IDueDate, IMasterProject, IMasterCostCentre, ISerialNumberDoc, IDebtorCreditControl, ITaxableDoc, IMasterLocation, ITransferFromInfo
        , IKnockoffObjectValidator, IBillingApprovalControl, IDeferredVAT, IRecurring, IStockSalesMinPriceControl
        , ISupportBatchEmail, ISupportOnlinePayment, ISupportGroupFooter, IAfterKnockoffControl, ISupportPrintBarcode
        , IUniqueKey, ISupportWVat, IPostingDate, ISupportKnockoffValidation
    {
        /// <summary>
        /// Per-instance cache of computed values, keyed by property name. MatchedDeposit and
        /// MatchedDepositLocal store their sums here, the amended-invoice helper is handed the same
        /// store, and OnLoaded clears it.
        /// </summary>
        private readonly LoadedValueStore _loadedValues;
        /// <summary>
        /// Holds the OriginalInvoice link outside this object's persistent fields. The
        /// OriginalInvoice getter and setter reach it through Session and Id.
        /// </summary>
        private readonly AmendedInvoiceLinkMemberValueHelper _amendedInvoiceHelper;
        private string fSalesInvoiceCode;
        private DateTime fSalesInvoiceDate;
        private DateTime fPostingDate;
        private string fOurDONO;
        private DateTime fDueDate;
        /// <summary>
        /// Backing field for MatchedDataCollection; it stays null until that getter first runs.
        /// </summary>
        private XPCollection<ARMatchedData> _matchedDataCollection;
        private PackingLists fPackingList;
        private string fBillerCode;
        private JomPayRefType fJomPayRefType1;
        private string fJomPayRef1;
        private JomPayRefType fJomPayRefType2;
        private string fJomPayRef2;
        private bool fUseCreditCard;
        private bool fIsApproved;
        /// <summary>
        /// The store is created before the helper because the helper's constructor is given it; in
        /// the reverse order the helper would receive null.
        /// </summary>
        public SalesInvoices(Session session)
            : base(session)
        {
            _loadedValues = new LoadedValueStore();
            _amendedInvoiceHelper = new AmendedInvoiceLinkMemberValueHelper(_loadedValues);
        }

        // Records the posting date as it was before the first edit on a saved invoice. It stays
        // MinValue for new invoices and until PostingDate first changes.
        [NonPersistent, Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;

        /// <summary>
        /// Not persisted and hidden from both views. The setting is read again on every access
        /// rather than cached.
        /// </summary>
        [NonPersistent, VisibleInDetailView(false), VisibleInListView(false)]
        public bool CompulsorySelectCustomerToTransfer
        {
            // An invalidated object must not touch its Session, so false is returned without
            // reading settings.
            get { return ((IXPInvalidateableObject)this).IsInvalidated ? false : SystemData.GetSystemData<bool>(Session, "CompulsorySelectCustomerToTransfer", true); }
          
        }
        [Browsable(false)]
        public bool AllowChangeCustomerForSalesInvoice
        {
            // New invoices never allow a customer change through this flag. Only saved ones
            // consult the setting.
            get {
                    bool res = false;
                    if (!IsNew)
                        res = SystemData.GetSystemData<bool>(Session, "AllowChangeCustomerForSalesInvoice", false);
                    return res;
                }
        }

        /// <summary>
        /// These overrides give the base class the detail lines and, by name, the property holding
        /// the document date. Using nameof keeps that name valid if SalesInvoiceDate is renamed.
        /// </summary>
        protected override System.Collections.IList DetailsCollection => SalesInvoiceDetailsCollection;
        protected override string DocDatePropertyName => nameof(SalesInvoiceDate);

        // The posting date is set before the due date is computed, because the due date is derived
        // from it.
        public override void AfterConstruction()
        {
            // Assigning SalesInvoiceDate below re-enters OnChanged, which copies it into
            // PostingDate and recomputes the due date. Both setters raise a change only when the
            // value differs, so the explicit UpdateDueDate call ensures the due date is computed
            // even if neither assignment raised one.
            base.AfterConstruction();
            PostingDate = AppData.WorkingDate;
            SalesInvoiceDate = AppData.WorkingDate;
            UpdateDueDate(PostingDate);
            // JomPay defaults are loaded last, while Debtor and SalesInvoiceCode are still empty.
            // Customer-based and transaction-based references therefore start from the profile
            // defaults, and OnChanged refines them later.
            LoadCompanyProfileJomPay();
        }

        private void LoadCompanyProfileJomPay()
        {
            // The first company profile found supplies the JomPay defaults. If there is none,
            // every JomPay field is left empty.
            CompanyProfile profile = Session.FindObject<CompanyProfile>(null);
            if (profile != null)
            {
                // Each reference type picks its source: manual text from the profile, a
                // customer-based default, or a transaction-based default. A type that matches none
                // of the three leaves the reference unassigned.
                JomPayRefType1 = profile.JomPayRefType1;
                if (JomPayRefType1 == JomPayRefType.ManuallyDefined)
                    JomPayRef1 = profile.Ref1ManualDefine;
                else if (JomPayRefType1 == JomPayRefType.FromCustomerMaintenance)
                    JomPayRef1 = profile.GetDefaultValueRefFromCustomerMain(profile.Ref1FromCustomerMain);
                else if (JomPayRefType1 == JomPayRefType.FromTransaction)
                    JomPayRef1 = profile.GetDefaultValueRefFromTransaction(profile.Ref1FromTransaction);
                // The second reference is resolved the same way as the first but independently,
                // from the profile's Ref2 settings.
                JomPayRefType2 = profile.JomPayRefType2;
                if (JomPayRefType2 == JomPayRefType.ManuallyDefined)
                    JomPayRef2 = profile.Ref2ManualDefine;
                else if (JomPayRefType2 == JomPayRefType.FromCustomerMaintenance)
                    JomPayRef2 = profile.GetDefaultValueRefFromCustomerMain(profile.Ref2FromCustomerMain);
                else if (JomPayRefType2 == JomPayRefType.FromTransaction)
                    JomPayRef2 = profile.GetDefaultValueRefFromTransaction(profile.Ref2FromTransaction);
                // Biller code and credit-card use are copied as they are, whatever the reference
                // types.
                BillerCode = profile.BillerCode;
                UseCreditCard = profile.UseCreditCard;
            }
        }
        /// <summary>
        /// ImmediatePostData sends each code edit straight to OnChanged. There it renames the
        /// DocCode of the matching Invoices row and refreshes JomPay references that take the doc
        /// code. The unique index rejects duplicate codes at database level. NonCloneable leaves a
        /// clone without a code, which OnSaving then generates.
        /// </summary>
        [Size(30), Indexed(Name = "UQ_SalesInvoices_SalesInvoiceCode", Unique = true), NonCloneable, ImmediatePostData]
        [XafDisplayName("Invoice #"), AutoDocCode(CodeField = "InvoiceCode", DateField = "PostingDate", TableName = "Invoices", ProjectField = "Project"), EditorAlias("SysaVelAutoCodeEditor")]
        [PelriNo.Attributes.ExcelTemplateMember]
        public string SalesInvoiceCode
        {
            get { return fSalesInvoiceCode; }
            set { SetPropertyValue("SalesInvoiceCode", ref fSalesInvoiceCode, value); }
        }
        /// <summary>
        /// On a new foreign-currency invoice, changing the date also fetches the period rate for
        /// that date in OnChanged, besides moving PostingDate and the due date.
        /// </summary>
        [XafDisplayName("Date"), VisibleInLookupListView(true), NonCloneable, ImmediatePostData, PelriNo.Attributes.ExcelTemplateMember]
        [EditorAlias("DocDatePropertyEditor")]
        public DateTime SalesInvoiceDate
        {
            get { return fSalesInvoiceDate; }
            set { SetPropertyValue("SalesInvoiceDate", ref fSalesInvoiceDate, value); }
        }
        /// <summary>
        /// Validated as required and against the posting period and cut-off date rules. It is the
        /// date that every UpdateDueDate call in this class uses.
        /// </summary>
        [NonCloneable, RuleRequiredField, PelriNo.ValidationRules.RulePostingPeriod, PelriNo.ValidationRules.RuleCutoffDate, PelriNo.Attributes.ExcelTemplateMember, VisibleInListView(false)]
        public DateTime PostingDate
        {
            get { return fPostingDate; }
            set { SetPropertyValue("PostingDate", ref fPostingDate, value); }
        }
        /// <summary>
        /// Limited to 50 characters, which is why OnSaving truncates the delivery order list it
        /// builds to that length.
        /// </summary>
        [DevExpress.Xpo.DisplayName("Our DO No"), VisibleInListView(false), Size(50), PelriNo.Attributes.ExcelTemplateMember]
        public string OurDONO
        {
            get { return fOurDONO; }
            set { SetPropertyValue("OurDONO", ref fOurDONO, value); }
        }
        /// <summary>
        /// Not editable in the UI; within this class it changes only through UpdateDueDate.
        /// </summary>
        [ModelDefault("AllowEdit", "false"), NonCloneable, VisibleInListView(false), VisibleInDetailView(false), PelriNo.Attributes.ExcelTemplateMember]
        public DateTime DueDate
        {
            get { return fDueDate; }
            set { SetPropertyValue("DueDate", ref fDueDate, value); }
        }
        /// <summary>
        /// The lookup offers only cancelled invoices not yet linked to an amended invoice. The
        /// editor stays disabled until IsAmendedInvoice is true.
        /// </summary>
        [NonPersistent, NonCloneable]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Country("IN"), SysaVelModule1Member(ModuleValue.GST)]
        [Appearance("SalesInvoices_OriginalInvoice_Disabled", Enabled = false, Criteria = "IsAmendedInvoice = False")]
        [DataSourceCriteria("IsCancelled = True And IsLinkedWithAmendedInvoice = False")]
        public Invoices OriginalInvoice
        {
            // Backed by the helper, not a column. Invalidated objects return null so the Session
            // is never queried.
            get => ((IXPInvalidateableObject)this).IsInvalidated ? null : _amendedInvoiceHelper.GetOriginalInvoice(Session, Id);
            set
            {
                // The link is written through the helper rather than SetPropertyValue, so the
                // property change is raised by hand for bound editors to refresh.
                _amendedInvoiceHelper.SetOriginalInvoice(Session, Id, value);
                RaisePropertyChangedEvent(nameof(OriginalInvoice));
            }
        }
        /// <summary>
        /// ImmediatePostData lets the PlaceOfSupply appearance rule, which disables that field
        /// while this flag is false, re-evaluate as soon as the box is ticked.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false)]
        [DevExpress.Xpo.DisplayName("Different Palce of Supply"), ToolTip("Place of supply is different from the location of recipient."), ImmediatePostData]
        [Country("IN"), SysaVelModule1Member(ModuleValue.GST)]
        public bool IsDifferentPOS
        {
            get { return GetPropertyValue<bool>("IsDifferentPOS"); }
            set { SetPropertyValue("IsDifferentPOS", value); }
        }
        /// <summary>
        /// Stored in the PlaceOfSupplyId column rather than under the property name.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false), Country("IN"), ToolTip("Place of Supply(only if different from the location of recipient)"), Size(100)]
        [SysaVelModule1Member(ModuleValue.GST), Appearance("SalesInvoices_PlaceOfSupply_Disabled", Enabled = false, Criteria = "IsDifferentPOS = False")]
        [Persistent("PlaceOfSupplyId")]
        public State PlaceOfSupply
        {
            get { return GetPropertyValue<State>("PlaceOfSupply"); }
            set { SetPropertyValue("PlaceOfSupply", value); }
        }
        [VisibleInListView(false), VisibleInDetailView(false), Country("IN"), SysaVelModule1Member(ModuleValue.GST), ToolTip("Indicate if supply attracts reverse charge.")]
        public bool ReverseCharge
        {
            get { return GetPropertyValue<bool>("ReverseCharge"); }
            set { SetPropertyValue("ReverseCharge", value); }
        }
        [VisibleInListView(false), VisibleInDetailView(false), Country("IN"), SysaVelModule1Member(ModuleValue.GST), ToolTip("Tax on this invoice is paid under provisional assessment.")]
        public bool IsPaidUnderPA
        {
            get { return GetPropertyValue<bool>("IsPaidUnderPA"); }
            set { SetPropertyValue("IsPaidUnderPA", value); }
        }
        [VisibleInListView(false), VisibleInDetailView(false), Country("IN"), SysaVelModule1Member(ModuleValue.GST), ToolTip("GSTIN of e-commerce operator(if aplicable)."), DevExpress.Xpo.DisplayName("E-GSTIN")]
        public string EGSTIN
        {
            get { return GetPropertyValue<string>("EGSTIN"); }
            set { SetPropertyValue("EGSTIN", value); }
        }
        /// <summary>
        /// NonCloneable, so a cloned invoice starts unflagged and without an original invoice link.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false), Country("IN"), SysaVelModule1Member(ModuleValue.GST), ToolTip("Amended from Original Invoice."), DevExpress.Xpo.DisplayName("Amended from Original Invoice")]
        [ImmediatePostData, NonCloneable]
        public bool IsAmendedInvoice
        {
            get { return GetPropertyValue<bool>("IsAmendedInvoice"); }
            // Clearing the flag during user editing also clears the linked original invoice. Loads
            // and saves leave the link untouched.
            set { SetPropertyValue("IsAmendedInvoice", value); if (!IsSaving && !IsLoading && !value) OriginalInvoice = null; }
        }
        [VisibleInListView(false), VisibleInDetailView(false), NonCloneable]
        public bool IsReliefTax
        {
            get { return GetPropertyValue<bool>("IsReliefTax"); }
            set { SetPropertyValue("IsReliefTax", value); }
        }
        /// <summary>
        /// Stored amounts that are hidden and not cloned. In this class TotalPaid and
        /// AdjustmentAmount are only read, as deductions in Outstanding.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false), NonCloneable]        
        public decimal TotalPaid
        {
            get { return GetPropertyValue<decimal>("TotalPaid"); }
            set { SetPropertyValue("TotalPaid", value); }
        }
        [VisibleInListView(false), VisibleInDetailView(false), NonCloneable]        
        public decimal AdjustmentAmount
        {
            get { return GetPropertyValue<decimal>("AdjustmentAmount"); }
            set { SetPropertyValue("AdjustmentAmount", value); }
        }
        [VisibleInListView(false), VisibleInDetailView(false), NonCloneable]
        public decimal TotalMatchedAmount
        {
            get { return GetPropertyValue<decimal>("TotalMatchedAmount"); }
            set { SetPropertyValue("TotalMatchedAmount", value); }
        }
        // Cached in _loadedValues until OnLoaded clears it. Matches recorded after the first read
        // are not reflected until the object is reloaded.
        [VisibleInListView(false), VisibleInDetailView(false), NonPersistent]
        public decimal MatchedDeposit
        {
            get
            {
                if (!_loadedValues.IsPropertyLoaded(nameof(MatchedDeposit)))
                {
                    // Only matches whose payment is a deposit Receipt are summed. Other receipt
                    // types and non-receipt payments are excluded by the join.
                    decimal val = (from m in MatchedDataCollection
                                   join r in Session.Query<Receipt>()
                                   on m.PaymentId equals r.Id
                                   where r.IsDepositDoc
                                   select m.Payment).Sum();
                    // The sum is stored even when it is zero, so a zero total counts as loaded and
                    // the join is not re-run on each read.
                    _loadedValues.SetPropertyValue(nameof(MatchedDeposit), val);
                }
                return _loadedValues.GetPropertyValue<decimal>(nameof(MatchedDeposit));
            }
        }
        /// <summary>
        /// Runs the same query as MatchedDeposit but sums PaymentLocal, the local-currency amount.
        /// It is cached under its own key, so either total can be read without computing the other.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false), NonPersistent]
        public decimal MatchedDepositLocal
        {
            get
            {
                if (!_loadedValues.IsPropertyLoaded(nameof(MatchedDepositLocal)))
                {
                    decimal val = (from m in MatchedDataCollection
                                   join r in Session.Query<Receipt>()
                                   on m.PaymentId equals r.Id
                                   where r.IsDepositDoc
                                   select m.PaymentLocal).Sum();
                    _loadedValues.SetPropertyValue(nameof(MatchedDepositLocal), val);
                }
                return _loadedValues.GetPropertyValue<decimal>(nameof(MatchedDepositLocal));
            }
        }
        // Example: due 1,000, paid 600, adjustment 50, withholding tax 20, withholding VAT 30
        // gives an outstanding amount of 300.
        [VisibleInListView(false), VisibleInDetailView(false), NonPersistent]
        public decimal Outstanding
        {
            get { return DueAmount - TotalPaid - AdjustmentAmount - WTaxTotalAmount - WVatTotalAmount; }
        }
        [VisibleInListView(false), VisibleInDetailView(false), NonPersistent]
        public decimal NettTotalLessWtax
        {
            // Only withholding tax is deducted, not withholding VAT. Example: a net total of 1,000
            // with 20 withholding tax gives 980.
            get { return NetTotalAmount - WTaxTotalAmount; }
        }
        // Matches are found by PayForId equal to this invoice's Id rather than through an
        // association. The collection is created lazily and kept for the object's lifetime.
        [DevExpress.Xpo.Aggregated, CollectionOperationSet(AllowAdd = false, AllowRemove = false), VisibleInDetailView(false)]
        [SerializationStrategy(SerializeStrategy.Ignore)]
        public XPCollection<ARMatchedData> MatchedDataCollection
        {
            get
            {
                // The filter captures the Id at first access, and later reads reuse the same
                // collection, so callers that need fresh rows must Reload it.
                if (_matchedDataCollection == null)
                    _matchedDataCollection = new XPCollection<ARMatchedData>(Session, new BinaryOperator("PayForId", Id));
                return _matchedDataCollection;
            }
        }
        /// <summary>
        /// Aggregated, so lines are saved and deleted with the invoice. Most interface members
        /// below expose this collection as an array copy, so adding to the returned array does not
        /// add a line.
        /// </summary>
        [DevExpress.Xpo.Aggregated, Association("SalesInvoiceDetailsReferencesSalesInvoices", typeof(SalesInvoiceDetails)), PelriNo.Attributes.ExcelTemplateMember]
        public XPCollection<SalesInvoiceDetails> SalesInvoiceDetailsCollection
        {
            get { return GetCollection<SalesInvoiceDetails>("SalesInvoiceDetailsCollection"); }
        }

        /// <summary>
        /// Stored in the PackingListId column and not cloned, so a copy is not tied to the same
        /// packing list.
        /// </summary>
        [Association("SalesInvoicesReferencesPackingLists"), NonCloneable, Persistent("PackingListId")]
        public PackingLists PackingList
        {
            get { return fPackingList; }
            set { SetPropertyValue("PackingList", ref fPackingList, value); }
        }
        /// <summary>
        /// The IDocDate setter writes SalesInvoiceDate. A date set through the interface therefore
        /// runs the same OnChanged chain to PostingDate and the due date as a user edit.
        /// </summary>
        string IDocBase.DocCode => SalesInvoiceCode;
        DateTime IDocDate.DocDate { get => SalesInvoiceDate; set => SalesInvoiceDate = value; }

        /// <summary>
        /// The document description is the debtor's name rather than any text field on the invoice.
        /// </summary>
        string IDocBase.Description => DebtorName;

        /// <summary>
        /// Seeded from the company profile in AfterConstruction and editable afterwards.
        /// </summary>
        [VisibleInListView(false), Size(50), Country("MY")]
        public string BillerCode
        {
            get { return fBillerCode; }
            set { SetPropertyValue("BillerCode", ref fBillerCode, value); }
        }

        /// <summary>
        /// Changing a reference type does not by itself recompute its reference. OnChanged
        /// refreshes references only when the debtor, the code, the reference number or a reference
        /// itself changes.
        /// </summary>
        [VisibleInListView(false), EditorAlias("EnumRadioGroupPropertyEditor"), Country("MY")]
        public JomPayRefType JomPayRefType1
        {
            get { return fJomPayRefType1; }
            set { SetPropertyValue("JomPayRefType1", ref fJomPayRefType1, value); }
        }
        [VisibleInListView(false), Size(50), Country("MY")]
        public string JomPayRef1
        {
            get { return fJomPayRef1; }
            set { SetPropertyValue("JomPayRef1", ref fJomPayRef1, value); }
        }
        [VisibleInListView(false), EditorAlias("EnumRadioGroupPropertyEditor"), Country("MY")]
        public JomPayRefType JomPayRefType2
        {
            get { return fJomPayRefType2; }
            set { SetPropertyValue("JomPayRefType2", ref fJomPayRefType2, value); }
        }
        [VisibleInListView(false), Size(50), Country("MY")]
        public string JomPayRef2
        {
            get { return fJomPayRef2; }
            set { SetPropertyValue("JomPayRef2", ref fJomPayRef2, value); }
        }

        [VisibleInListView(false), Country("MY")]
        public bool UseCreditCard
        {
            get { return fUseCreditCard; }
            set { SetPropertyValue("UseCreditCard", ref fUseCreditCard, value); }
        }
        /// <summary>
        /// Names both the header and the detail table, so callers working by table type cover the
        /// invoice and its lines.
        /// </summary>
        public TableType[] TableTypes()
        {
            return new TableType[] { TableType.SalesInvoices, TableType.SalesInvoiceDetails };
        }

        // Lines already moved through a delivery order are excluded, because that delivery order
        // has posted their stock.
        IList<IStockTransactionItem> ISupportStockPosting.GetStockPosting()
        {
            return SalesInvoiceDetailsCollection.Where(o => o.Stock != null && o.UOM != null && o.Qty != 0 && (o.TransferLink == null || o.TransferLink.DeliveryOrderDetail == null)).ToArray();
        }

        /// <summary>
        /// The GL history key is this object's Id, which is also the key used to find the matching
        /// Invoices row.
        /// </summary>
        Guid IGLPostingHistory.GetGLPostingDocumentId()
        {
            return Id;
        }
        // Set after each save and compared by credit control against the new total. It is zero for
        // an invoice that has not been saved in this instance.
        decimal previousNetTotalAmount;
        /// <summary>
        /// Exposed only through the interface. OnSaved overwrites any value set here with the saved
        /// net total.
        /// </summary>
        decimal IDebtorCreditControl.PreviousNetTotalAmount
        {
            get
            {
                return previousNetTotalAmount;
            }
            set
            {
                previousNetTotalAmount = value;
            }
        }
        /// <summary>
        /// Stored as a fraction from 0 to 1 and displayed as a whole percentage, so 0.25 shows as
        /// 25%.
        /// </summary>
        private decimal fGlobalProgressInvoicingRate = 0;

        /// <summary>
        /// ImmediatePostData sends each change to OnChanged, which copies a positive rate onto the
        /// transferred stock lines.
        /// </summary>
        [ModelDefault("DisplayFormat", "p0"), ModelDefault("EditMask", "p0"), XafDisplayName("Progress %"), NonCloneable]
        [ValueRange(0, 1), PelriNo.Attributes.ExcelTemplateMember(NumberFormat = "0%"), SysaVelModule2Member(ModuleValue2.ProgressInvoicing), ImmediatePostData]
        public decimal GlobalProgressInvoicingRate
        {
            get { return fGlobalProgressInvoicingRate; }
            set { SetPropertyValue(nameof(GlobalProgressInvoicingRate), ref fGlobalProgressInvoicingRate, value); }
        }

        /// <summary>
        /// Delegates to IDueDateLogic. Every caller in this class passes PostingDate:
        /// AfterConstruction, OnChanged on a posting date or term change, and OnSaving.
        /// </summary>
        public void UpdateDueDate(DateTime asOfDate)
        {
            IDueDateLogic.UpdateDueDate(this, asOfDate);
        }

        /// <summary>
        /// ToArray builds a new array on each call, so this view and the ones below are snapshots
        /// of the lines at that moment.
        /// </summary>
        IList<IInventoryTransferTo> ISupportInventoryTransferByDoc.Details => SalesInvoiceDetailsCollection.ToArray();

        protected override IInventoryDetailItem[] GetInventoryDetailItems()
        {
            // The lines are handed over as an array copy, so the base class cannot add to or
            // remove from the aggregated collection through it.
            IInventoryDetailItem[] items = SalesInvoiceDetailsCollection.ToArray();
            return items;
        }
        protected override ICollection<IStockSalesItem> GetStockSalesItems()
        {
            return SalesInvoiceDetailsCollection.ToArray();
        }

        // Error rule on both Save and Delete. It returns false when the invoice has matched
        // payments whose linked data changed, unless the AllowModifyAfterKnockOff setting is on.
        [NonPersistent, Browsable(false), RuleFromBoolProperty(TargetContextIDs = "Save;Delete", CustomMessageTemplate = "Invoice '{SalesInvoiceCode}' is already knocked-off. Modification is not allowed.", ResultType = ValidationResultType.Error)]
        public bool AllowModifyAfterKnockoff
        {
            get
            {
                // New invoices pass unchecked, since nothing can be matched against them yet.
                if (!Session.IsNewObject(this))
                {
                    // For the Philippines, changing deferred VAT, reference, title, project, or
                    // any detail's stock, description or tax code blocks the save whenever
                    // anything is matched. This applies even if the amounts have not changed.
                    if (GlobalData.CountryCode == "PH")
                    {
                        // Reloading makes the count reflect matches saved by other sessions, not a
                        // stale in-memory list.
                        MatchedDataCollection.Reload();
                        if (MatchedDataCollection.Count > 0 && !SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false))
                        {
                            // Each comparison uses the baseline from ReadKnockoffObjectValues.
                            // Example: if that method was never called, _oldTitle is null, so any
                            // non-empty Title counts as a change.
                            if (_oldDeferredVAT != IsDeferredVAT)
                                return false;
                            if (_oldReferenceNo != ReferenceNo)
                                return false;
                            if (_oldTitle != Title)
                                return false;
                            if (_oldProject != Project)
                                return false;
                            foreach (var item in SalesInvoiceDetailsCollection.ToList())
                            {
                                if (item.OldStock != item.Stock)
                                    return false;
                                if (item.OldDescription != item.Description)
                                    return false;
                                if (item.OldTaxCode != item.TaxCode)
                                    return false;
                            }
                        }
                    }
                    // The Invoices row with the same Id is synced with the current header values
                    // before the helper compares them. The knock-off check therefore sees the
                    // edited values, not the stored ones.
                    Invoices invoice = Session.GetObjectByKey<Invoices>(Id);
                    // With no Invoices row there is nothing to compare, so the rule passes.
                    if (invoice != null)
                    {
                        invoice.NetTotalAmount = NetTotalAmount;
                        invoice.NetTotalAmountLocal = NetTotalAmountLocal;
                        invoice.IsCancelled = IsCancelled;
                        invoice.DocCode = SalesInvoiceCode;
                        invoice.CurrencyRate = CurrencyRate;
                        invoice.Debtor = Debtor;
                        invoice.DocDate = SalesInvoiceDate;
                        invoice.TaxDate = TaxDate;
                        invoice.TotalServiceAmount = TotalServiceAmount;
                        // Either helper check counts as a conflict. The detail lines are passed in
                        // as their base type so that line values are compared as well as header
                        // values.
                        bool knockOff = knockoffHelper.IsClearKnockoffNeeded(Session, invoice) || knockoffHelper.IsPropertyChangedAfterKnockoff(Session, invoice, SalesInvoiceDetailsCollection.ToList<AccountSalesDetailBaseObject>());
                        if (knockOff)
                        {
                            // On a conflict the result equals the setting. With
                            // AllowModifyAfterKnockOff on, this error rule passes and the
                            // ClearMatchedNeeded warning reports instead; with it off, the save or
                            // delete is blocked.
                            bool modify = SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false);
                            return modify;
                        }
                    }
                }
                return true;
            }
        }

        // Warning only, and evaluated only when modification after knock-off is allowed. It tells
        // the user the save will clear existing matches, which OnSaving then does.
        [NonPersistent, Browsable(false), RuleFromBoolProperty(DefaultContexts.Save, ResultType = ValidationResultType.Warning, TargetContextIDs = "Save", InvertResult = true, CustomMessageTemplate = "{SalesInvoiceCode} is already knocked-off. Matched data will be cleared.")]
        public bool ClearMatchedNeeded
        {
            get
            {
                if (!Session.IsNewObject(this))
                {
                    // With the setting off, any conflict is already reported as an error by
                    // AllowModifyAfterKnockoff, so this warning returns false.
                    if (SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false))
                    {
                        // Mirrors the Philippines field checks in AllowModifyAfterKnockoff, with
                        // the result inverted: here a change means clearing is needed.
                        if (GlobalData.CountryCode == "PH")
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
                                foreach (var item in SalesInvoiceDetailsCollection.ToList())
                                {
                                    if (item.OldStock != item.Stock)
                                        return true;
                                    if (item.OldDescription != item.Description)
                                        return true;
                                    if (item.OldTaxCode != item.TaxCode)
                                        return true;
                                }
                            }
                        }
                        // Applies the same header sync as AllowModifyAfterKnockoff, so both rules
                        // judge the same values.
                        Invoices invoice = Session.GetObjectByKey<Invoices>(Id);
                        if (invoice != null)
                        {
                            invoice.NetTotalAmount = NetTotalAmount;
                            invoice.NetTotalAmountLocal = NetTotalAmountLocal;
                            invoice.IsCancelled = IsCancelled;
                            invoice.DocCode = SalesInvoiceCode;
                            invoice.CurrencyRate = CurrencyRate;
                            invoice.Debtor = Debtor;
                            invoice.DocDate = SalesInvoiceDate;
                            invoice.TaxDate = TaxDate;
                            invoice.TotalServiceAmount = TotalServiceAmount;
                            bool knockOff = knockoffHelper.IsClearKnockoffNeeded(Session, invoice) || knockoffHelper.IsPropertyChangedAfterKnockoff(Session, invoice, SalesInvoiceDetailsCollection.ToList<AccountSalesDetailBaseObject>());
                            // True means existing matches will be cleared; InvertResult turns that
                            // into a displayed warning.
                            return knockOff;
                        }
                    }

                }
                return false;
            }
        }

        // Warning on delete whenever any payment is matched against this invoice.
        [NonPersistent, Browsable(false), RuleFromBoolProperty(DefaultContexts.Delete, ResultType = ValidationResultType.Warning, TargetContextIDs = "Delete", InvertResult = true, CustomMessageTemplate = "{SalesInvoiceCode} is already knocked-off. Matched data will be cleared.")]
        public bool IsDeletingMatched
        {
            get
            {
                if (!Session.IsNewObject(this))
                {
                    // Looks up the Invoices row by Id and leaves it to the helper to decide
                    // whether that row has matches.
                    Invoices invoice = Session.GetObjectByKey<Invoices>(Id);
                    bool matched = knockoffHelper.IsMatched(Session, invoice);
                    return matched;
                }
                return false;
            }
        }

        /// <summary>
        /// With InvertResult, the rule fails for both Save and Delete whenever the flag is true.
        /// GetObjectStatus also appends a bad debt status while the flag is set.
        /// </summary>
        [Browsable(false), Country("MY"), SysaVelModule1Member(ModuleValue.GST), ImmediatePostData, RuleFromBoolProperty(TargetContextIDs = "Save;Delete"
            , InvertResult = true, CustomMessageTemplate = "This invoice has been set as bad debt relief. Modification is not allowed.", ResultType = ValidationResultType.Error)]
        public bool IsSSTBadDebt
        {
            get { return fIsSSTBadDebt; }
            set { SetPropertyValue("IsSSTBadDebt", ref fIsSSTBadDebt, value); }
        }

        // Computed once per object instance and cached. A setting changed later in the same
        // session is not picked up until the object is reloaded.
        [NonPersistent, Browsable(false)]
        public bool AllowChangeDetailItemAfterKnockoff
        {
            get
            {
                // New objects skip the lookup and fall through to true, since nothing can be
                // matched yet.
                if (!Session.IsNewObject(this) && allowChangeDetailItemAfterKnockoff == null)
                {
                    Invoices invoice = Session.GetObjectByKey<Invoices>(Id);
                    bool isMatched = knockoffHelper.IsMatched(Session, invoice);
                    bool allowModifyAfterKnockOff = SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false);
                    // Examples: a matched invoice with the setting off gives false. A matched
                    // invoice with the setting on, or an unmatched invoice, gives true.
                    allowChangeDetailItemAfterKnockoff = !isMatched || allowModifyAfterKnockOff;
                    return allowChangeDetailItemAfterKnockoff ?? true;
                }
                return allowChangeDetailItemAfterKnockoff ?? true;
            }
        }

        Project IMasterProject.Project => Project;

        IList<IDetailProject> IMasterProject.Details => SalesInvoiceDetailsCollection.ToArray();

        CostCentre IMasterCostCentre.CostCentre => this.CostCentre;

        IList<IDetailCostCentre> IMasterCostCentre.Details => SalesInvoiceDetailsCollection.ToArray();

        StockLocations IMasterLocation.Location => StockLocation;

        IList<IDetailLocation> IMasterLocation.Details => SalesInvoiceDetailsCollection.ToArray();

        public IList<ISerialNumber> SerialNumbers
        {
            get
            {
                if (SalesInvoiceDetailsCollection != null)
                {
                    // Every line is returned, whether or not it carries serial numbers. The null
                    // branch is reached only if the collection itself is null.
                    List<ISerialNumber> serials = SalesInvoiceDetailsCollection.Select(o => o).ToList<ISerialNumber>();
                    return serials;
                }
                return null;
            }
        }

        // Credit needed is the net total in document currency for foreign debtors, or the local
        // total otherwise. Saved invoices subtract matched payments. Example: net 1,000, 400
        // matched, so 600 is required.
        decimal ICreditControl.CreditRequired
        {
            get
            {
                decimal creditrequired;
                if (Currency.IsForeign)
                    creditrequired = NetTotalAmount;
                else
                    creditrequired = NetTotalAmountLocal;
                if (!Session.IsNewObject(this))
                {
                    decimal matchedAmount;
                    if (Currency.IsForeign)
                        matchedAmount = MatchedDataCollection.Sum(o => o.PayForDocNetTotalAmount);
                    else
                        matchedAmount = MatchedDataCollection.Sum(o => o.PayForAmountLocal);
                    creditrequired -= matchedAmount;
                }

                return creditrequired;
            }
        }

        bool ITaxableDoc.IsTaxable()
        {
            // Taxable as soon as one line has a tax code; an invoice with no lines is not taxable.
            return SalesInvoiceDetailsCollection.Where(o => o.TaxCode != null).Count() > 0;
        }
        /// <summary>
        /// Read-only text of up to 3000 characters, shown by a dedicated editor. The property name
        /// is taken from the calling member, so no name string is passed.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [EditorAlias("TransferFromInfoPropertyEditor"), NonCloneable, VisibleInListView(false), Size(3000)]
        [DevExpress.Xpo.DisplayName("Transfer From")]
        public string TransferFromInfo { get => GetPropertyValue<string>(); set => SetPropertyValue(value); }
        /// <summary>
        /// Takes the first DocumentInfo entry with a non-empty creator id. The result is null when
        /// the object is invalidated, when DocumentInfo is null, or when no entry has a creator id.
        /// </summary>
        [Browsable(false)]
        public string RequestByUserId => ((IXPInvalidateableObject)this).IsInvalidated ? null : DocumentInfo?.Where(o => !string.IsNullOrEmpty(o.FirstCreatedUserId))
            .FirstOrDefault()?.FirstCreatedUserId;
        /// <summary>
        /// Read-only in the UI and not assigned in this class; HasApproved is derived from the
        /// approval lines instead.
        /// </summary>
        [ModelDefault("AllowEdit", "False"), VisibleInListView(false), VisibleInDetailView(false), PelriNo.Attributes.ExcelTemplateMember]
        public bool IsApproved
        {
            get { return fIsApproved; }
            set { SetPropertyValue("IsApproved", ref fIsApproved, value); }
        }

        [Browsable(false)]
        [NonPersistent]
        public decimal? ApprovedTotalAmount
        {
            get
            {
                // Null means limit-based approval does not apply: either the module is off, or
                // every level has a zero limit.
                if (SalesInvoiceApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.InvoiceBillingApproval))
                {
                    if (SalesInvoiceApprovalsCollection.Where(a => a.MaxAmountLimit != 0).Any())
                    {
                        // Sums the limits of the approved levels. Example: levels of 10,000 and
                        // 50,000 with only the first approved give 10,000.
                        return SalesInvoiceApprovalsCollection.Where(o => o.IsApproved).Sum(o => o.MaxAmountLimit);
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// True once any single level is approved, not all of them; the class-level appearance rule
        /// locks the invoice on this value.
        /// </summary>
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public bool HasApproved
        {
            get
            {
                if (SalesInvoiceApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.InvoiceBillingApproval))
                {
                    foreach (var item in SalesInvoiceApprovalsCollection)
                    {
                        if (item.IsApproved)
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True once any level is rejected; IsRejected exposes the same answer for use in criteria.
        /// </summary>
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public bool HasRejected
        {
            get
            {
                if (SalesInvoiceApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.InvoiceBillingApproval))
                {
                    foreach (var item in SalesInvoiceApprovalsCollection)
                    {
                        if (item.IsRejected)
                            return true;
                    }
                }
                return false;
            }
        }

        // Persistent alias, so filters and criteria can use the rejection state.
        [PersistentAlias(nameof(HasRejected)), Browsable(false)]
        public bool IsRejected { get => (bool)EvaluateAlias(nameof(IsRejected)); }

        /// <summary>
        /// Aggregated, so approval lines are saved and deleted with the invoice. Because they are
        /// not cloned, a copy starts with none and can be seeded again.
        /// </summary>
        [DevExpress.Xpo.Aggregated, Association("SalesInvoiceApprovalsReferencesSalesInvoices", typeof(SalesInvoiceApprovals)), SysaVelModule2Member(ModuleValue2.InvoiceBillingApproval), NonCloneable]
        public XPCollection<SalesInvoiceApprovals> SalesInvoiceApprovalsCollection
        {
            get { return GetCollection<SalesInvoiceApprovals>(nameof(SalesInvoiceApprovalsCollection)); }
        }

        IEnumerable<IBillingApprovalProcess> IBillingApprovalControl.ApprovalDetails => SalesInvoiceApprovalsCollection;

        void IBillingApprovalControl.GetDefaultApprover()
        {
            // Default approvers are seeded only while the collection is empty, so calling this
            // again never adds duplicate levels.
            if (SalesInvoiceApprovalsCollection.Count == 0)
            {
                // Each level contributes only the approver ranked first within it: default
                // approvers sort ahead of others, then the approver user id breaks ties. TableId
                // 67 selects the billing approval setup used by this document.
                string sql = "SELECT Level, ApproverUserID, MaxAmountLimit, Rank FROM (SELECT RANK() over (Partition By BA.LEVEL, BA.TableId ORDER BY IsDefaultApprover desc, ApproverUserId) 'Rank', BAD.ApproverUserId, BA.LEVEL, BA.TableId, BA.MaxAmountLimit FROM BillingApprovalDetails BAD JOIN BillingApprovals BA ON BA.Id = BAD.BillingApprovalId) Approver WHERE Rank = 1 AND TableId = 67 Order By Level";
                // ResultSet[0] is the query's single result set, and its rows arrive ordered by
                // level.
                var results = Session.ExecuteQuery(sql);
                SalesInvoiceApprovals salesInvoiceApproval = null;
                Guid approverUserId = Guid.Empty;
                foreach (var item in results.ResultSet[0].Rows)
                {
                    // A value that fails to parse leaves Guid.Empty or zero for that row, and the
                    // approval record is still added.
                    Guid.TryParse(item.Values[1].ToString(), out approverUserId);

                    decimal value;
                    decimal.TryParse(item.Values[2].ToString(), out value);
                    // A new approval object is created for every row, so each level gets its own
                    // record with the parsed approver id.
                    salesInvoiceApproval = new SalesInvoiceApprovals(Session, approverUserId);
                    // Column 0 is Level, matching the order of the SELECT list; changing that list
                    // means changing these indexes too.
                    salesInvoiceApproval.Level = (int)item.Values[0];
                    salesInvoiceApproval.MaxAmountLimit = value;
                    // Adding to the association collection links the approval to this invoice.
                    SalesInvoiceApprovalsCollection.Add(salesInvoiceApproval);
                }
            }
        }

        /// <summary>
        /// Copied from the debtor on new invoices. The PH knock-off checks compare it with the
        /// value captured by ReadKnockoffObjectValues.
        /// </summary>
        private bool _IsDeferredVAT;
        [VisibleInListView(false), ImmediatePostData, PelriNo.Attributes.ExcelTemplateMember(Index = 30), DevExpress.Xpo.DisplayName("Deferred VAT")]
        [SysaVelModule1Member(ModuleValue.GST), Country("PH")]
        public bool IsDeferredVAT
        {
            get { return _IsDeferredVAT; }
            set { SetPropertyValue(nameof(IsDeferredVAT), ref _IsDeferredVAT, value); }
        }

        /// <summary>
        /// Hands deferred VAT handling an array copy of the lines.
        /// </summary>
        ICollection<ITaxableAccountDetailItem> IDeferredVAT.TaxableDetailItems => SalesInvoiceDetailsCollection.ToArray<SalesInvoiceDetails>();

        /// <summary>
        /// The IRecurring setters write the code and the date, so a date set through this interface
        /// also runs the OnChanged chain to PostingDate and the due date.
        /// </summary>
        string IRecurring.DocCode { get => SalesInvoiceCode; set => SalesInvoiceCode = value; }
        decimal IRecurring.Amount => NetTotalAmount;
        DateTime IRecurring.DocDate { get => SalesInvoiceDate; set => SalesInvoiceDate = value; }

        /// <summary>
        /// OfType keeps only the lines that implement the price control interface and skips the
        /// rest without error.
        /// </summary>
        IEnumerable<IStockSalesMinPriceControlItem> IStockSalesMinPriceControl.StockSalesMinPriceControlItems => GetInventoryDetailItems().OfType<IStockSalesMinPriceControlItem>();

        /// <summary>
        /// Batch email treats the debtor as the company.
        /// </summary>
        ICompany ISupportBatchEmail.Company => Debtor;

        string ISupportBatchEmail.Code => SalesInvoiceCode;

        string ISupportOnlinePayment.PayForCode => SalesInvoiceCode;

        /// <summary>
        /// No AR detail list is supplied; the after-knockoff checks receive only the lines that
        /// carry stock.
        /// </summary>
        List<ARDocDetail> IAfterKnockoffControl.ARDocDetails => null;

        List<DetailBaseObject> IAfterKnockoffControl.StockItemDetails => SalesInvoiceDetailsCollection.Where(o => o.Stock != null).ToList<DetailBaseObject>();

        string IUniqueKey.GetCurrentCode() => SalesInvoiceCode;

        /// <summary>
        /// Replaces the current code with the next generated one, using the same call and inputs as
        /// OnSaving.
        /// </summary>
        void IUniqueKey.GetNextCode() => SalesInvoiceCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, SalesInvoiceDate, Project);

        /// <summary>
        /// Given as string literals, so renaming the class or the code property does not update
        /// them.
        /// </summary>
        string IUniqueKey.TableName => "SalesInvoices";

        string IUniqueKey.DocCodeColumnName => "SalesInvoiceCode";

        string IUniqueKey.DocCodePropertyName => "SalesInvoiceCode";

        /// <summary>
        /// Every line is exposed, including lines without a withholding VAT code.
        /// </summary>
        IEnumerable<IWVat> ISupportWVat.WVatDetails => SalesInvoiceDetailsCollection;
        // Cached derived amounts are dropped on every load so they are recomputed from current
        // data.
        protected override void OnLoaded()
        {
            base.OnLoaded();
            _loadedValues.Clear();
            // Points the fixed commission info back at this invoice's Id after each load.
            if (FixedCommissionInfo != null)
                FixedCommissionInfo.SalesInvoiceId = Id;
        }

        private bool fIsSSTBadDebt = false;
        /// <summary>
        /// Null until AllowChangeDetailItemAfterKnockoff first computes it for a saved invoice;
        /// from then on that answer is reused.
        /// </summary>
        private bool? allowChangeDetailItemAfterKnockoff = null;
        /// <summary>
        /// Passed by ref to PointSetting.CanComputePoints and null until a call assigns it through
        /// that argument.
        /// </summary>
        private PointSetting pointSetting = null;
        /// <summary>
        /// Baseline values for the PH knock-off checks. ReadKnockoffObjectValues sets them; until
        /// then they hold their defaults.
        /// </summary>
        private string _oldReferenceNo;
        private string _oldTitle;
        private bool _oldDeferredVAT;
        private Project _oldProject;
        /// <summary>
        /// One helper per invoice. ReadKnockoffObjectValues and OnSaved give it the Invoices row
        /// through ReadOriginalValues.
        /// </summary>
        private PelriNo.Common.PayForObjectValidationHelper<ARMatchedData> knockoffHelper = new PelriNo.Common.PayForObjectValidationHelper<ARMatchedData>();
        /// <summary>
        /// Backing field for UpdateCalculation. While it is false, the class-level appearance rule
        /// disables the debtor's renewal type items.
        /// </summary>
        private bool fUpdateCalculation = false;

        // Snapshot of the values compared by the knock-off rules. It must run after loading and
        // before the user edits, or every field will look unchanged.
        public void ReadKnockoffObjectValues()
        {
            // New invoices have no stored state to compare against, so no baseline is taken.
            if (!IsNew)
            {
                Invoices invoice = Session.GetObjectByKey<Invoices>(Id);
                if (invoice != null)
                {
                    // The helper records the Invoices row values, while the four header fields
                    // compared by the PH rules are recorded locally.
                    knockoffHelper.ReadOriginalValues(invoice);
                    _oldDeferredVAT = IsDeferredVAT;
                    _oldReferenceNo = ReferenceNo;
                    _oldTitle = Title;
                    _oldProject = Project;
                }
                // Each line records its own stock, description and tax code, which are the values
                // the PH rules compare line by line.
                if (!Session.IsNewObject(this))
                    SalesInvoiceDetailsCollection.ToList().ForEach(a => a.ReadOriginalValues());
            }
        }

        // The knock-off baseline is refreshed after the save, so later edits are compared with
        // what is now stored.
        protected override void OnSaved()
        {
            // The Invoices row is read before base.OnSaved, and the saved net total is kept
            // afterwards. Example: an invoice saved at 1,000 and then edited to 1,200 shows credit
            // control a previous total of 1,000.
            Invoices invoice = Session.GetObjectByKey<Invoices>(Id);
            if (invoice != null)
                knockoffHelper.ReadOriginalValues(invoice);
            base.OnSaved();
            previousNetTotalAmount = NetTotalAmount;
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            // Base handling runs first, before the cascade of further property changes below.
            base.OnChanged(propertyName, oldValue, newValue);
            // Either a posting date or a payment term change moves the due date.
            if (propertyName == nameof(PostingDate) || propertyName == nameof(Term))
            {
                // DefaultTransactionDate keeps only the first old value. If a saved invoice's
                // posting date moves from day A to day B and then to day C, it stays A.
                UpdateDueDate(PostingDate);
                // The cast is valid because PostingDate is a non-nullable DateTime, so oldValue is
                // always boxed DateTime here.
                if (!IsNew && DefaultTransactionDate == DateTime.MinValue && propertyName == nameof(PostingDate))
                    DefaultTransactionDate = (DateTime)oldValue;
            }
            else if (propertyName == nameof(IsTaxInclusive))
            {
                // Every line takes the header's tax-inclusive flag, overwriting whatever the line
                // held.
                foreach (SalesInvoiceDetails item in SalesInvoiceDetailsCollection)
                {
                    item.IsTaxInclusive = IsTaxInclusive;
                }
            }
            else if (propertyName == nameof(Debtor) || propertyName == nameof(SalesInvoiceDate))
            {
                // The invoice date drives the posting date. Editing the date therefore also
                // refreshes the due date through the PostingDate branch.
                if (propertyName == nameof(SalesInvoiceDate))
                    PostingDate = SalesInvoiceDate;
                if (propertyName == nameof(Debtor))
                {
                    // With no debtor, currency and salesperson fall back to the local currency and
                    // the default salesperson. Rates are then reset from that currency.
                    Currency = Debtor == null ? Currencies.GetLocalCurrency(Session) : Debtor.Currency;
                    SalesPerson = Debtor == null ? SalesPersons.GetDefault(Session) : Debtor.SalesPerson;
                    // Rates start from the currency defaults. For a new foreign-currency invoice,
                    // the period rate below may then replace CurrencyRate.
                    CurrencyRate = Currency.DefaultSalesRate;
                    ReverseRate = Currency.DefaultSalesReverseRate;
                    // Only references typed as coming from customer maintenance are refreshed
                    // here; manual and transaction-based references keep their values.
                    CompanyProfile profile = Session.FindObject<CompanyProfile>(null);
                    if (profile != null)
                    {
                        if (JomPayRefType1 == JomPayRefType.FromCustomerMaintenance)
                        {
                            // Assigning null re-enters OnChanged through the JomPayRef1 branch,
                            // which refills the profile default at once. The switch then replaces
                            // it with the debtor's value when there is one.
                            JomPayRef1 = null;
                            if (Debtor != null)
                            {
                                switch (profile.Ref1FromCustomerMain)
                                {
                                    case RefFromCustomerMain.CompanyCode:
                                        JomPayRef1 = Debtor.CompanyCode;
                                        break;
                                    case RefFromCustomerMain.PhoneNo1:
                                        JomPayRef1 = Debtor.PhoneNo1;
                                        break;
                                    case RefFromCustomerMain.PhoneNo2:
                                        JomPayRef1 = Debtor.PhoneNo2;
                                        break;
                                    case RefFromCustomerMain.Email:
                                        JomPayRef1 = Debtor.Email;
                                        break;
                                    // An unlisted source assigns nothing, so the empty-value
                                    // fallback below decides the result.
                                    default:
                                        break;
                                }
                            }
                            // If the debtor field is empty or missing, the profile's default for
                            // that source is used.
                            if (string.IsNullOrEmpty(JomPayRef1))
                                JomPayRef1 = profile.GetDefaultValueRefFromCustomerMain(profile.Ref1FromCustomerMain);
                        }
                        if (JomPayRefType2 == JomPayRefType.FromCustomerMaintenance)
                        {
                            // Works as for the first reference, using the profile's Ref2 source.
                            JomPayRef2 = null;
                            if (Debtor != null)
                            {
                                switch (profile.Ref2FromCustomerMain)
                                {
                                    case RefFromCustomerMain.CompanyCode:
                                        JomPayRef2 = Debtor.CompanyCode;
                                        break;
                                    case RefFromCustomerMain.PhoneNo1:
                                        JomPayRef2 = Debtor.PhoneNo1;
                                        break;
                                    case RefFromCustomerMain.PhoneNo2:
                                        JomPayRef2 = Debtor.PhoneNo2;
                                        break;
                                    case RefFromCustomerMain.Email:
                                        JomPayRef2 = Debtor.Email;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            if (string.IsNullOrEmpty(JomPayRef2))
                                JomPayRef2 = profile.GetDefaultValueRefFromCustomerMain(profile.Ref2FromCustomerMain);
                        }
                    }
                }
                // The rest of this branch needs a debtor and its currency.
                if (Debtor == null)
                    return;
                // Whether the object is new decides both the period-rate lookup and the deferred
                // VAT copy below.
                var isNew = Session.IsNewObject(this);
                // The period rate applies only while a new invoice is being edited. Loading or
                // saving never overwrites a stored rate. A rate of zero or less means none was
                // found and the default is kept.
                if (isNew && !IsLoading && !IsSaving && Currency.IsForeign && SalesInvoiceDate != DateTime.MinValue)
                {
                    // Example: a default sales rate of 4.0 and a period rate of 4.2 for the
                    // invoice date give 4.2; a period rate of 0 keeps 4.0.
                    decimal rateByPeriod = Currencies.GetSalesCurrencyRateByPeriod(Session, Currency.Id, SalesInvoiceDate);
                    if (rateByPeriod > 0)
                        CurrencyRate = rateByPeriod;
                }
                // Deferred VAT is copied from the customer only on new invoices, so saved
                // documents keep their own setting.
                if (isNew && propertyName == nameof(Debtor))
                    IsDeferredVAT = Debtor.IsDeferredVAT;
            }
            else if(propertyName == nameof(SalesInvoiceCode))
            {
                // Keeps the DocCode of the Invoices row in step with the code as it is being
                // edited.
                Invoices invoice = Session.GetObjectByKey<Invoices>(Id);
                // When no Invoices row is found for this Id, nothing is renamed.
                if (invoice != null)
                    invoice.DocCode = SalesInvoiceCode;
                // References that take the doc code from the transaction follow the new code.
                // Example: with Ref1 typed FromTransaction on the doc code, renaming the invoice
                // copies the new code into JomPayRef1.
                CompanyProfile profile = Session.FindObject<CompanyProfile>(null);
                if (profile != null)
                {
                    if (JomPayRefType1 == JomPayRefType.FromTransaction && profile.Ref1FromTransaction == RefFromTransaction.DocCode)
                        JomPayRef1 = SalesInvoiceCode;
                    if (JomPayRefType2 == JomPayRefType.FromTransaction && profile.Ref2FromTransaction == RefFromTransaction.DocCode)
                        JomPayRef2 = SalesInvoiceCode;
                    // An empty reference falls back to the profile default for its transaction
                    // source, even when that source is not the doc code.
                    if (string.IsNullOrEmpty(JomPayRef1))
                        JomPayRef1 = profile.GetDefaultValueRefFromTransaction(profile.Ref1FromTransaction);
                    if (string.IsNullOrEmpty(JomPayRef2))
                        JomPayRef2 = profile.GetDefaultValueRefFromTransaction(profile.Ref2FromTransaction);
                }
            }
            else if(propertyName == nameof(ReferenceNo))
            {
                // Works like the code branch, but for references whose transaction source is the
                // reference number.
                CompanyProfile profile = Session.FindObject<CompanyProfile>(null);
                if (profile != null)
                {
                    if (JomPayRefType1 == JomPayRefType.FromTransaction && profile.Ref1FromTransaction == RefFromTransaction.RefNo)
                        JomPayRef1 = ReferenceNo;
                    if (JomPayRefType2 == JomPayRefType.FromTransaction && profile.Ref2FromTransaction == RefFromTransaction.RefNo)
                        JomPayRef2 = ReferenceNo;
                    if (string.IsNullOrEmpty(JomPayRef1))
                        JomPayRef1 = profile.GetDefaultValueRefFromTransaction(profile.Ref1FromTransaction);
                    if (string.IsNullOrEmpty(JomPayRef2))
                        JomPayRef2 = profile.GetDefaultValueRefFromTransaction(profile.Ref2FromTransaction);
                }
            }
            else if(propertyName == nameof(JomPayRef1) || propertyName == nameof(JomPayRef2))
            {
                // Clearing either reference restores its default from the profile according to its
                // type. Both references are checked, whichever one changed.
                CompanyProfile profile = Session.FindObject<CompanyProfile>(null);
                if (profile != null)
                {
                    if (string.IsNullOrEmpty(JomPayRef1))
                    {
                        if (JomPayRefType1 == JomPayRefType.ManuallyDefined)
                            JomPayRef1 = profile.Ref1ManualDefine;
                        else if (JomPayRefType1 == JomPayRefType.FromCustomerMaintenance)
                            JomPayRef1 = profile.GetDefaultValueRefFromCustomerMain(profile.Ref1FromCustomerMain);
                        else if (JomPayRefType1 == JomPayRefType.FromTransaction)
                            JomPayRef1 = profile.GetDefaultValueRefFromTransaction(profile.Ref1FromTransaction);
                    }
                    if (string.IsNullOrEmpty(JomPayRef2))
                    {
                        if (JomPayRefType2 == JomPayRefType.ManuallyDefined)
                            JomPayRef2 = profile.Ref2ManualDefine;
                        else if (JomPayRefType2 == JomPayRefType.FromCustomerMaintenance)
                            JomPayRef2 = profile.GetDefaultValueRefFromCustomerMain(profile.Ref2FromCustomerMain);
                        else if (JomPayRefType2 == JomPayRefType.FromTransaction)
                            JomPayRef2 = profile.GetDefaultValueRefFromTransaction(profile.Ref2FromTransaction);
                    }
                }
            }
            else if(propertyName == nameof(GlobalProgressInvoicingRate))
            {
                // A rate of zero leaves the line rates alone, so clearing the global rate does not
                // reset the lines. Only transferred stock lines are updated.
                if (GlobalProgressInvoicingRate > 0)
                {
                    // Lines without stock or without a TransferLink keep their own rate.
                    foreach (var item in SalesInvoiceDetailsCollection)
                    {
                        if (item.Stock != null && item.TransferLink != null)
                            item.ProgressInvoicingRate = GlobalProgressInvoicingRate;
                    }
                }
            }
        }

        protected override void OnSaving()
        {
            // The due date is recomputed on every save in case the term or posting date changed
            // without raising OnChanged.
            UpdateDueDate(PostingDate);
            // Runs only for the root object being saved. Nested saves and deletions skip knock-off
            // clearing and code generation.
            if (!Session.IsObjectMarkedDeleted(this) && ObjectSpaceHelper.IsRoot(this))
            {
                // When no Invoices row is found, knock-off clearing is skipped.
                Invoices invoice = Session.GetObjectByKey<Invoices>(Id);
                if (invoice != null)
                {
                    // Setting CanSkipKnockoffValidation keeps existing matches even when the
                    // compared values changed.
                    if (!CanSkipKnockoffValidation)
                    {
                        // Unlike the validation rules, this call passes no detail lines to the
                        // helper.
                        if (knockoffHelper.IsClearKnockoffNeeded(Session, invoice) || knockoffHelper.IsPropertyChangedAfterKnockoff(Session, invoice, null))
                        {
                            // Existing matches are removed here, which is the outcome the
                            // ClearMatchedNeeded warning announced.
                            knockoffHelper.ClearKnockoff(Session, invoice);
                        }
                    }
                }

                // Each stock line is asked to ensure its posting account before the invoice is
                // handed on for posting.
                foreach (var item in SalesInvoiceDetailsCollection)
                {
                    if (item.Stock != null)
                        item.EnsurePostingAcount();
                }
                // A code is generated only when none was entered, and before the Invoices row is
                // written, so that row receives the final code.
                if (string.IsNullOrEmpty(SalesInvoiceCode))
                {
                    // Uses the invoice date and project to pick the numbering sequence, the same
                    // as IUniqueKey.GetNextCode.
                    SalesInvoiceCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, SalesInvoiceDate, Project);
                }
                // Runs on every root save, for new and edited invoices alike, after the code has
                // been set.
                InheritanceHelper.PostSalesInvoiceToInvoice(this);
                if (Session.IsNewObject(this))
                {
                    // Filled only for new invoices with no user value. It lists the distinct
                    // delivery order codes from the lines, joined with commas and cut to the
                    // 50-character column size.
                    if (string.IsNullOrEmpty(OurDONO))
                    {
                        // Example: lines transferred from DO1, DO1 and DO2 give "DO1, DO2". Lines
                        // not linked to a delivery order are ignored.
                        if (SalesInvoiceDetailsCollection.Any(o=>o.TransferLink != null && o.TransferLink.DeliveryOrderDetail != null))
                        {
                            var OurDONOs = SalesInvoiceDetailsCollection.Where(o => o.TransferLink != null && o.TransferLink.DeliveryOrderDetail != null).Select(o => o.TransferLink.DeliveryOrderDetail.DeliveryOrder.DeliveryOrderCode).Distinct().ToArray();
                            var dos = String.Join(", ", OurDONOs);
                            // A list longer than 50 characters is cut at that length, which can
                            // end partway through a code.
                            if (dos.Length > 50)
                                OurDONO = dos.Substring(0,50);
                            else
                                OurDONO = dos;
                        }
                    }
                }
            }
            // Base saving runs last, after every change above has been applied.
            base.OnSaving();
        }

        // When the setting is on, saving needs at least one stock line. The rule does not check
        // the TransferLink on those lines.
        [NonPersistent, Browsable(false), RuleFromBoolProperty("SalesInvoiceMustTransferAndDetailNotNull", DefaultContexts.Save, "Sales Invoice must have item transferred from Delivery Order")]
        public bool SalesInvoiceMustTransferAndDetailNotNull
        {
            get
            {
                // When the setting is off, the rule passes. Example: with the setting on, two
                // lines without stock fail, while a single stock line passes.
                if (SystemData.GetSystemData<bool>(Session, "SalesInvoiceMustTransferFromDeliveryOrder", false))
                {
                    if (SalesInvoiceDetailsCollection.Where(o => o.Stock != null).Count() > 0)
                    {
                        return true;
                    }
                    return false;
                }
                return true;
            }
        }


        // The matching Invoices row and the stock-out serial numbers are deleted with this
        // document. Price history is updated for each line that has stock and a UOM.
        protected override void OnDeleting()
        {
            // The Invoices row with the same Id is deleted together with this invoice.
            Invoices invoice = Session.GetObjectByKey<Invoices>(Id);
            if (invoice != null)
                invoice.Delete();
            // An empty Id would select serial records with an empty DocId, so the serial cleanup
            // is skipped.
            if (Id != Guid.Empty)
            {
                // All stock-out serial records whose DocId equals this Id are gathered and deleted
                // in a single call.
                XPCollection<PelriNo.BO.SerialNumber.StockOutSerialNo> serialNumbers = new XPCollection<PelriNo.BO.SerialNumber.StockOutSerialNo>(Session, new BinaryOperator("DocId", Id));
                Session.Delete(serialNumbers);
            }

            // Lines lacking stock or a UOM have no price history to update.
            foreach (var item in SalesInvoiceDetailsCollection.Where(o => o.Stock != null && o.UOM != null))
                StockSalesPriceHistory.UpdateDeletedPrice(Session, item);

            base.OnDeleting();
        }

        /// <summary>
        /// Backing fields for the withholding VAT totals; Outstanding subtracts WVatTotalAmount.
        /// </summary>
        private decimal _WVatTotalAmount;
        private decimal _WVatTotalAmountLocal;
        /// <summary>
        /// Filled by the calculator named in CalculatedValue and not editable in the UI.
        /// </summary>
        [ModelDefault("AllowEdit", "false"), VisibleInDetailView(false), VisibleInListView(false)]
        [SysaVelModule2Member(ModuleValue2.SST)]
        [CalculatedValue(typeof(Calculators.MasterCalculators.InventoryWVatTotalAmountCalculator))]
        public decimal WVatTotalAmount
        {
            get { return _WVatTotalAmount; }
            set { SetPropertyValue<decimal>(nameof(WVatTotalAmount), ref _WVatTotalAmount, value); }
        }
        [ModelDefault("AllowEdit", "false"), VisibleInDetailView(false), VisibleInListView(false)]
        [SysaVelModule2Member(ModuleValue2.SST)]
        [CalculatedValue(typeof(Calculators.MasterCalculators.InventoryWVatTotalAmountLocalCalculator))]
        public decimal WVatTotalAmountLocal
        {
            get { return _WVatTotalAmountLocal; }
            set { SetPropertyValue<decimal>(nameof(WVatTotalAmountLocal), ref _WVatTotalAmountLocal, value); }
        }

        // pointSetting is passed by ref so the point setting can be reused between calls.
        [NonPersistent, Browsable(false)]
        public bool ComputePoints { get => PointSetting.CanComputePoints(Session, SalesInvoiceDate, ref pointSetting); }
        /// <summary>
        /// Zero when points cannot be computed for the invoice date or when there are no lines;
        /// otherwise the sum of the lines' TotalPoint.
        /// </summary>
        [SysaVelModule1Member(ModuleValue.PointManagement), VisibleInListView(false), ModelDefault("AllowEdit", "false"), NonPersistent]
        public decimal TotalPoints
        {
            get
            {
                decimal rtnAmt = 0;
                if (ComputePoints)
                {
                    if (SalesInvoiceDetailsCollection.Count > 0)
                        rtnAmt = SalesInvoiceDetailsCollection.Sum(a => a.TotalPoint);
                }
                return rtnAmt;
            }
        }

        /// <summary>
        /// Not stored in the database; it starts false on each new instance.
        /// </summary>
        [NonPersistent, ImmediatePostData, SysaVelModule3Member(ModuleValue3.POS)]
        public bool UpdateCalculation
        {
            get => fUpdateCalculation;
            set => SetPropertyValue(nameof(UpdateCalculation), ref fUpdateCalculation, value);
        }

        private bool _IsESales;

        /// <summary>
        /// Stored flag hidden from both views and not read elsewhere in this class.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false), ImmediatePostData, DevExpress.Xpo.DisplayName("e-Sales"), Country("PH")]
        public bool IsESales
        {
            get { return _IsESales; }
            set { SetPropertyValue(nameof(IsESales), ref _IsESales, value); }
        }

        public override string GetObjectStatus()
        {
            // Example: a base status "X" gives "X, " followed by the bad debt caption, while an
            // empty base status gives the caption alone.
            string currentProcessStatus = base.GetObjectStatus();
            // Appends the status with a comma separator, or uses it alone when the base status is
            // empty.
            if (IsSSTBadDebt)
                currentProcessStatus = currentProcessStatus + (currentProcessStatus == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.SSTBadDebt);
            return currentProcessStatus;
        }

        /// <summary>
        /// Not persisted; OnSaving skips knock-off clearing while it is true.
        /// </summary>
        private bool _CanSkipKnockoffValidation = false;
        [NonPersistent, Browsable(false)]
        public bool CanSkipKnockoffValidation { get => _CanSkipKnockoffValidation; set => SetPropertyValue(nameof(CanSkipKnockoffValidation), ref _CanSkipKnockoffValidation, value); }

        /// <summary>
        /// True when any line has a withholding VAT code. It is the TargetCriteria that switches
        /// the BIR warning on.
        /// </summary>
        [NonPersistent, Browsable(false)]
        public bool HasWVat { get => SalesInvoiceDetailsCollection.Any(a => a.WVatCode != null); }

        // Warning only, shown when a line carries withholding VAT. It fails when the debtor is
        // missing or its BIR classification is not Government.
        [NonPersistent, RuleFromBoolProperty(TargetContextIDs = "Save", TargetCriteria = nameof(HasWVat) + " = True"
           , CustomMessageTemplate = "Witbholding VAT Amount is reflected but Customer BIR Classification is not categorized as 'Government'."
           , ResultType = ValidationResultType.Warning), Browsable(false)]
        public bool IsBIRGovernment
        {
            // Example: a debtor with no BIR classification yields null compared with Government,
            // which is false, so the warning shows.
            get { return Debtor != null ? Debtor.BIRClassification?.WACate == WithholdingAgentCategory.Government : false; }
        }
    }
}
