/*
 * Represents a packing list document that gathers delivery orders and sales invoices not yet
 * assigned to any packing list. It also builds report-ready summaries of the documents it holds.
 * The DO_ and SINV_ range properties feed DeliveryOrderCriteria and SalesInvoiceCriteria, which
 * filter the lookups used to add documents to the two associated collections. Read-only list
 * properties are rebuilt from those collections on every get. The multi-UOM lists re-read the
 * plain stock-detail lists and regroup them. Deleting a packing list first detaches its documents
 * by nulling PackingListId in both tables. Codes come from IUniqueKey.GetNextCode, which depends
 * on PackingListDate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.Helpers;
using PelriNo.Sys;
using DevExpress.Data.Filtering;
using PelriNo.BO.Stock;

namespace PelriNo.BO.Sales
{
    /// <summary>
    /// The semicolon-separated names in UserDefaultValue match the DO_ and SINV_ project and agent
    /// range properties declared below.
    /// </summary>
    [NavigationItem("Sales")]
    [SysaVelModuleV2(ModuleValue2.Sales)]
    [DefaultClassOptions]
    [XafDisplayName("Packing List")]
    [VisibleInReports(true)]
    [ImageName("BO_Product_Group")]
    [UserDefaultValue("DO_ProjectFrom;DO_ProjectTo;SINV_ProjectFrom;SINV_ProjectTo", "Project")]
    [UserDefaultValue("DO_AgentFrom;DO_AgentTo;DO_DocAgentFrom;DO_DocAgentTo;SINV_AgentFrom;SINV_AgentTo;SINV_DocAgentFrom;SINV_DocAgentTo", "SalesPerson")]
    [FriendlyKeyProperty(nameof(PackingListCode))]
    [XafDefaultProperty(nameof(PackingListCode))]
    [DeferredDeletion(false)]
    public class PackingLists : XPBaseObject, IUniqueKey
    {
        #region Class variables

        /// <summary>
        /// Lower date bound used when a date-from filter is still DateTime.MinValue, so an unset
        /// start becomes this date instead of year 1.
        /// </summary>
        private const string minDateString = "1900/01/01";
        private DateTime minDate = DateTime.Parse(minDateString);
        /// <summary>
        /// Captured once per instance from AppData.WorkingDate. Every later default in this class
        /// reuses this captured value rather than reading AppData again.
        /// </summary>
        private DateTime workingDate = AppData.WorkingDate;
        /// <summary>
        /// Shared by the collection filters and the DO_/SINV_ document lookups. It keeps any
        /// document whose PackingList reference is already set out of the candidate lists,
        /// including documents already held by this packing list.
        /// </summary>
        private const string ExcludePackedDocsCriteria = "PackingList is Null";

        private string fPackingListCode;
        private DateTime fPackingListDate;
        private string fTransportNo;
        private string fTransporter;
        private string fRef1;
        private string fRef2;
        private string fRef3;
        private string fRef4;
        private string fRef5;
        private string fRef6;
        private string fRef7;
        private string fRef8;
        private string fRef9;
        private string fRef10;
        private string fRemarks;

        /// <summary>
        /// These six backing lists are reused by their getters, which clear and refill them on
        /// every read. A caller still holding a list from an earlier read will see its contents
        /// replaced.
        /// </summary>
        private List<GeneralInfo> fDeliveryOrderGeneralInfos = new();
        private List<GeneralInfo> fSalesInvoiceGeneralInfos = new();
        private List<PackingListStockDetails> fDeliveryOrderStockDetails = new();
        private List<PackingListStockDetails> fDeliveryOrderStockDetailsMultiUOM = new();
        private List<PackingListStockDetails> fSalesInvoiceStockDetails = new();
        private List<PackingListStockDetails> fSalesInvoiceStockDetailsMultiUOM = new();
        /// <summary>
        /// New instances start sorted by stock code. SortingItem is marked NonPersistent, so this
        /// value is not stored with the record.
        /// </summary>
        private PackingListSortingItem fSortingItem = PackingListSortingItem.StockCode;

        #endregion

        public PackingLists(Session session) : base (session)
        {
            // Date filters default to the current month up to the working date. For example, a
            // working date on the 15th gives a range from the 1st of that month to the 15th.
            DO_DateFrom = SINV_DateFrom = new DateTime(workingDate.Year, workingDate.Month, 1);
            // PackingListDate also starts at the working date, so GetNextCode produces a code for
            // that date unless the user changes it first.
            PackingListDate = DO_DateTo = SINV_DateTo = workingDate;
        }

        #region Class Methods

        /// <summary>
        /// Before the row is removed, linked delivery orders and sales invoices are released by
        /// clearing their PackingListId column with direct SQL. Released documents then match
        /// ExcludePackedDocsCriteria again and can be packed elsewhere.
        /// </summary>
        protected override void OnDeleting()
        {
            // Oid is an int key, so the interpolated value is a plain number. The same statement
            // is repeated for the SalesInvoices table on the next line.
            Session.ExecuteNonQuery($"UPDATE DeliveryOrders SET PackingListId = null where PackingListId = {Oid}");
            Session.ExecuteNonQuery($"UPDATE SalesInvoices SET PackingListId = null where PackingListId = {Oid}");
            // Base deletion runs only after both updates succeed. If either ExecuteNonQuery
            // throws, the delete does not proceed.
            base.OnDeleting();
        }

        #endregion

        #region Default properties

        [Key(AutoGenerate = true)]
        [Persistent("OID")]
        public int Oid { get; set; }

        /// <summary>
        /// Used by the RuleRequiredField target criteria on PackingListCode. Because of this, the
        /// code is only mandatory once the object is no longer new.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public bool IsNew => Session.IsNewObject(this);

        /// <summary>
        /// Uniqueness is enforced twice: by a unique database index and by an XAF validation rule
        /// that shows a readable message. AutoDocCode ties generation to PackingListDate and the
        /// PackingLists format type. Codes are limited to 30 characters.
        /// </summary>
        [Indexed(Name = "UQ_PackingLists_PackingListCode", Unique = true)]
        [XafDisplayName("Packing List No.")]
        [RuleRequiredField(TargetCriteria = "IsNew = False")]
        [RuleUniqueValue(CustomMessageTemplate = "Packing List '{PackingListCode}' already exists.")]
        [AutoDocCode(
            DateField = nameof(PackingListDate),
            CodeField = nameof(PackingListCode),
            TableName = "PackingLists",
            FormatTableType = TableType.PackingLists)]
        [Size(30)]
        [EditorAlias("SysaVelAutoCodeEditor")]
        [ImmediatePostData()]
        public string PackingListCode
        {
            get { return fPackingListCode; }
            set { SetPropertyValue(nameof(PackingListCode), ref fPackingListCode, value); }
        }

        /// <summary>
        /// Hidden in both views but still used: GetNextCode passes it to the generator. Changing it
        /// after a code exists does not regenerate the code by itself.
        /// </summary>
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [ImmediatePostData()]
        public DateTime PackingListDate
        {
            get { return fPackingListDate; }
            set { SetPropertyValue(nameof(PackingListDate), ref fPackingListDate, value); }
        }

        public string TransportNo
        {
            get { return fTransportNo; }
            set { SetPropertyValue(nameof(TransportNo), ref fTransportNo, value); }
        }

        public string Transporter
        {
            get { return fTransporter; }
            set { SetPropertyValue(nameof(Transporter), ref fTransporter, value); }
        }

        /// <summary>
        /// Ref1 to Ref10 are free-text fields of up to 50 characters each. No logic in this class
        /// reads them.
        /// </summary>
        [Size(50)]
        public string Ref1
        {
            get { return fRef1; }
            set { SetPropertyValue(nameof(Ref1), ref fRef1, value); }
        }

        [Size(50)]
        public string Ref2
        {
            get { return fRef2; }
            set { SetPropertyValue(nameof(Ref2), ref fRef2, value); }
        }

        [Size(50)]
        public string Ref3
        {
            get { return fRef3; }
            set { SetPropertyValue(nameof(Ref3), ref fRef3, value); }
        }

        [Size(50)]
        public string Ref4
        {
            get { return fRef4; }
            set { SetPropertyValue(nameof(Ref4), ref fRef4, value); }
        }

        [Size(50)]
        public string Ref5
        {
            get { return fRef5; }
            set { SetPropertyValue(nameof(Ref5), ref fRef5, value); }
        }

        [Size(50)]
        public string Ref6
        {
            get { return fRef6; }
            set { SetPropertyValue(nameof(Ref6), ref fRef6, value); }
        }

        [Size(50)]
        public string Ref7
        {
            get { return fRef7; }
            set { SetPropertyValue(nameof(Ref7), ref fRef7, value); }
        }

        [Size(50)]
        public string Ref8
        {
            get { return fRef8; }
            set { SetPropertyValue(nameof(Ref8), ref fRef8, value); }
        }

        [Size(50)]
        public string Ref9
        {
            get { return fRef9; }
            set { SetPropertyValue(nameof(Ref9), ref fRef9, value); }
        }

        [Size(50)]
        public string Ref10
        {
            get { return fRef10; }
            set { SetPropertyValue(nameof(Ref10), ref fRef10, value); }
        }

        public string Remarks
        {
            get { return fRemarks; }
            set { SetPropertyValue(nameof(Remarks), ref fRemarks, value); }
        }

        #endregion

        #region IUniqueKey Members

        /// <summary>
        /// Returns the stored code as is, which may be null or empty before a code has been
        /// generated.
        /// </summary>
        string IUniqueKey.GetCurrentCode()
        {
            return PackingListCode;
        }

        /// <summary>
        /// Overwrites any existing code with the next one for this class and PackingListDate. Set
        /// the date before calling it.
        /// </summary>
        void IUniqueKey.GetNextCode()
        {
            PackingListCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, PackingListDate);
        }

        /// <summary>
        /// These three names must stay in step with the table name in AutoDocCode and with the
        /// PackingListCode property and column.
        /// </summary>
        string IUniqueKey.TableName => "PackingLists";

        string IUniqueKey.DocCodeColumnName => "PackingListCode";

        string IUniqueKey.DocCodePropertyName => "PackingListCode";

        #endregion

        #region Associated Collections

        /// <summary>
        /// The association sets each delivery order's PackingList reference. That reference is what
        /// ExcludePackedDocsCriteria tests and what OnDeleting clears through PackingListId. The
        /// lookup for adding items is filtered by DeliveryOrderCriteria.
        /// </summary>
        [DataSourceCriteriaProperty(nameof(DeliveryOrderCriteria))]
        [Association("DeliveryOrdersReferencesPackingLists")]
        [XafDisplayName("Delivery Order No.")]
        public XPCollection<DeliveryOrders> DeliveryOrderCollection => GetCollection<DeliveryOrders>(nameof(DeliveryOrderCollection));

        /// <summary>
        /// Invoice counterpart of DeliveryOrderCollection. Its lookup is filtered by
        /// SalesInvoiceCriteria.
        /// </summary>
        [DataSourceCriteriaProperty(nameof(SalesInvoiceCriteria))]
        [Association("SalesInvoicesReferencesPackingLists")]
        [XafDisplayName("Sales Invoice No.")]
        public XPCollection<SalesInvoices> SalesInvoiceCollection => GetCollection<SalesInvoices>(nameof(SalesInvoiceCollection));

        #endregion

        #region Non-Persistent Properties

        /// <summary>
        /// Builds one AND condition for the delivery order lookup. The unpacked test and the date
        /// range are always included. Each other bound is added only when its property is set, so
        /// either end of a range may be left open. For example, setting DO_DebtorFrom to a debtor
        /// with code A100 and leaving DO_DebtorTo empty keeps every debtor code &gt;= A100.
        /// </summary>
        CriteriaOperator DeliveryOrderCriteria
        {
            get
            {
                List<CriteriaOperator> criterias = new();

                criterias.Add(CriteriaOperator.Parse(ExcludePackedDocsCriteria));

                // This getter writes defaults back into DO_DateFrom and DO_DateTo when they are
                // unset. Reading the criteria therefore changes those properties.
                if (DO_DateFrom == DateTime.MinValue) DO_DateFrom = minDate;
                if (DO_DateTo == DateTime.MinValue) DO_DateTo = workingDate;
                criterias.Add(new BinaryOperator(nameof(DeliveryOrders.DeliveryOrderDate), DO_DateFrom, BinaryOperatorType.GreaterOrEqual));
                criterias.Add(new BinaryOperator(nameof(DeliveryOrders.DeliveryOrderDate), DO_DateTo, BinaryOperatorType.LessOrEqual));

                // Document, debtor, staff, area, category, account and project bounds compare
                // codes rather than references. Both ends are inclusive.
                if (DO_DocFrom is not null) criterias.Add(CriteriaOperator.Parse("DeliveryOrderCode >= ?", DO_DocFrom.DeliveryOrderCode));
                if (DO_DocTo is not null) criterias.Add(CriteriaOperator.Parse("DeliveryOrderCode <= ?", DO_DocTo.DeliveryOrderCode));
                if (DO_DebtorFrom is not null) criterias.Add(CriteriaOperator.Parse("Debtor.CompanyCode >= ?", DO_DebtorFrom.CompanyCode));
                if (DO_DebtorTo is not null) criterias.Add(CriteriaOperator.Parse("Debtor.CompanyCode <= ?", DO_DebtorTo.CompanyCode));
                // The Agent bounds test the debtor's own salesperson. The DocAgent bounds below
                // test the salesperson recorded on the document itself.
                if (DO_AgentFrom is not null) criterias.Add(CriteriaOperator.Parse("Debtor.SalesPerson.StaffCode >= ?", DO_AgentFrom.StaffCode));
                if (DO_AgentTo is not null) criterias.Add(CriteriaOperator.Parse("Debtor.SalesPerson.StaffCode <= ?", DO_AgentTo.StaffCode));
                if (DO_DocAgentFrom is not null) criterias.Add(CriteriaOperator.Parse("SalesPerson.StaffCode >= ?", DO_DocAgentFrom.StaffCode));
                if (DO_DocAgentTo is not null) criterias.Add(CriteriaOperator.Parse("SalesPerson.StaffCode <= ?", DO_DocAgentTo.StaffCode));
                if (DO_AreaFrom is not null) criterias.Add(CriteriaOperator.Parse("Debtor.Area.AreaCode >= ?", DO_AreaFrom.AreaCode));
                if (DO_AreaTo is not null) criterias.Add(CriteriaOperator.Parse("Debtor.Area.AreaCode <= ?", DO_AreaTo.AreaCode));
                if (DO_CategoryFrom is not null) criterias.Add(CriteriaOperator.Parse("Debtor.Category.CategoryCode >= ?", DO_CategoryFrom.CategoryCode));
                if (DO_CategoryTo is not null) criterias.Add(CriteriaOperator.Parse("Debtor.Category.CategoryCode <= ?", DO_CategoryTo.CategoryCode));
                if (DO_ControlAccountFrom is not null) criterias.Add(CriteriaOperator.Parse("Debtor.ControlAccount.GLAccountCode >= ?", DO_ControlAccountFrom.GLAccountCode));
                if (DO_ControlAccountTo is not null) criterias.Add(CriteriaOperator.Parse("Debtor.ControlAccount.GLAccountCode <= ?", DO_ControlAccountTo.GLAccountCode));
                if (DO_ProjectFrom is not null) criterias.Add(CriteriaOperator.Parse("Project.ProjectCode >= ?", DO_ProjectFrom.ProjectCode));
                if (DO_ProjectTo is not null) criterias.Add(CriteriaOperator.Parse("Project.ProjectCode <= ?", DO_ProjectTo.ProjectCode));

                // The list always holds at least three conditions, so the AND is never built from
                // an empty list.
                return CriteriaOperator.And(criterias);
            }
        }

        /// <summary>
        /// Mirrors DeliveryOrderCriteria for sales invoices, using the SINV_ properties together
        /// with the invoice date and code. It has the same write-back of default dates.
        /// </summary>
        CriteriaOperator SalesInvoiceCriteria
        {
            get
            {
                List<CriteriaOperator> criterias = new();

                criterias.Add(CriteriaOperator.Parse(ExcludePackedDocsCriteria));

                // Like the delivery order version, this writes minDate and workingDate back into
                // unset SINV_ date properties.
                if (SINV_DateFrom == DateTime.MinValue) SINV_DateFrom = minDate;
                if (SINV_DateTo == DateTime.MinValue) SINV_DateTo = workingDate;
                criterias.Add(new BinaryOperator(nameof(SalesInvoices.SalesInvoiceDate), SINV_DateFrom, BinaryOperatorType.GreaterOrEqual));
                criterias.Add(new BinaryOperator(nameof(SalesInvoices.SalesInvoiceDate), SINV_DateTo, BinaryOperatorType.LessOrEqual));

                if (SINV_DocFrom is not null) criterias.Add(CriteriaOperator.Parse("SalesInvoiceCode >= ?", SINV_DocFrom.SalesInvoiceCode));
                if (SINV_DocTo is not null) criterias.Add(CriteriaOperator.Parse("SalesInvoiceCode <= ?", SINV_DocTo.SalesInvoiceCode));
                if (SINV_DebtorFrom is not null) criterias.Add(CriteriaOperator.Parse("Debtor.CompanyCode >= ?", SINV_DebtorFrom.CompanyCode));
                if (SINV_DebtorTo is not null) criterias.Add(CriteriaOperator.Parse("Debtor.CompanyCode <= ?", SINV_DebtorTo.CompanyCode));
                if (SINV_AgentFrom is not null) criterias.Add(CriteriaOperator.Parse("Debtor.SalesPerson.StaffCode >= ?", SINV_AgentFrom.StaffCode));
                if (SINV_AgentTo is not null) criterias.Add(CriteriaOperator.Parse("Debtor.SalesPerson.StaffCode <= ?", SINV_AgentTo.StaffCode));
                if (SINV_DocAgentFrom is not null) criterias.Add(CriteriaOperator.Parse("SalesPerson.StaffCode >= ?", SINV_DocAgentFrom.StaffCode));
                if (SINV_DocAgentTo is not null) criterias.Add(CriteriaOperator.Parse("SalesPerson.StaffCode <= ?", SINV_DocAgentTo.StaffCode));
                if (SINV_AreaFrom is not null) criterias.Add(CriteriaOperator.Parse("Debtor.Area.AreaCode >= ?", SINV_AreaFrom.AreaCode));
                if (SINV_AreaTo is not null) criterias.Add(CriteriaOperator.Parse("Debtor.Area.AreaCode <= ?", SINV_AreaTo.AreaCode));
                if (SINV_CategoryFrom is not null) criterias.Add(CriteriaOperator.Parse("Debtor.Category.CategoryCode >= ?", SINV_CategoryFrom.CategoryCode));
                if (SINV_CategoryTo is not null) criterias.Add(CriteriaOperator.Parse("Debtor.Category.CategoryCode <= ?", SINV_CategoryTo.CategoryCode));
                if (SINV_ControlAccountFrom is not null) criterias.Add(CriteriaOperator.Parse("Debtor.ControlAccount.GLAccountCode >= ?", SINV_ControlAccountFrom.GLAccountCode));
                if (SINV_ControlAccountTo is not null) criterias.Add(CriteriaOperator.Parse("Debtor.ControlAccount.GLAccountCode <= ?", SINV_ControlAccountTo.GLAccountCode));
                if (SINV_ProjectFrom is not null) criterias.Add(CriteriaOperator.Parse("Project.ProjectCode >= ?", SINV_ProjectFrom.ProjectCode));
                if (SINV_ProjectTo is not null) criterias.Add(CriteriaOperator.Parse("Project.ProjectCode <= ?", SINV_ProjectTo.ProjectCode));

                return CriteriaOperator.And(criterias);
            }
        }

        /// <summary>
        /// The DO_ properties are read only by DeliveryOrderCriteria. Null or MinValue means that
        /// bound is not applied.
        /// </summary>
        [VisibleInListView(false)]
        public DateTime DO_DateFrom { get; set; }

        [VisibleInListView(false)]
        public DateTime DO_DateTo { get; set; }

        /// <summary>
        /// Endpoint documents are picked only from unpacked delivery orders, the same set the
        /// collection lookup offers.
        /// </summary>
        [VisibleInListView(false)]
        [DataSourceCriteria(ExcludePackedDocsCriteria)]
        public DeliveryOrders DO_DocFrom { get; set; }

        [VisibleInListView(false)]
        [DataSourceCriteria(ExcludePackedDocsCriteria)]
        public DeliveryOrders DO_DocTo { get; set; }

        [VisibleInListView(false)]
        public Debtors DO_DebtorFrom { get; set; }

        [VisibleInListView(false)]
        public Debtors DO_DebtorTo { get; set; }

        [VisibleInListView(false)]
        public SalesPersons DO_AgentFrom { get; set; }

        [VisibleInListView(false)]
        public SalesPersons DO_AgentTo { get; set; }

        [VisibleInListView(false)]
        public SalesPersons DO_DocAgentFrom { get; set; }

        [VisibleInListView(false)]
        public SalesPersons DO_DocAgentTo { get; set; }

        [VisibleInListView(false)]
        public Areas DO_AreaFrom { get; set; }

        [VisibleInListView(false)]
        public Areas DO_AreaTo { get; set; }

        [VisibleInListView(false)]
        public DebtorCategory DO_CategoryFrom { get; set; }

        [VisibleInListView(false)]
        public DebtorCategory DO_CategoryTo { get; set; }

        /// <summary>
        /// Control account bounds list only accounts that pass this DataSourceCriteria. All items
        /// are loaded into the lookup, which displays the account Description. The criteria itself
        /// compares GLAccountCode.
        /// </summary>
        [VisibleInListView(false)]
        [ModelDefault("LookupProperty", "Description")]
        [DataSourceCriteria("IsActive = True AND SpecialAccount.Id = 8 AND HasChildInCoa = false")]
        [LookupEditorMode(LookupEditorMode.AllItems)]
        public GLAccount DO_ControlAccountFrom { get; set; }

        [VisibleInListView(false)]
        [ModelDefault("LookupProperty", "Description")]
        [DataSourceCriteria("IsActive = True AND SpecialAccount.Id = 8 AND HasChildInCoa = false")]
        [LookupEditorMode(LookupEditorMode.AllItems)]
        public GLAccount DO_ControlAccountTo { get; set; }

        [VisibleInListView(false)]
        public Project DO_ProjectFrom { get; set; }

        [VisibleInListView(false)]
        public Project DO_ProjectTo { get; set; }

        /// <summary>
        /// The SINV_ properties are read only by SalesInvoiceCriteria and behave like their DO_
        /// counterparts.
        /// </summary>
        [VisibleInListView(false)]
        public DateTime SINV_DateFrom { get; set; }

        [VisibleInListView(false)]
        public DateTime SINV_DateTo { get; set; }

        /// <summary>
        /// Endpoint invoices are picked only from invoices not yet on any packing list.
        /// </summary>
        [VisibleInListView(false)]
        [DataSourceCriteria(ExcludePackedDocsCriteria)]
        public SalesInvoices SINV_DocFrom { get; set; }

        [VisibleInListView(false)]
        [DataSourceCriteria(ExcludePackedDocsCriteria)]
        public SalesInvoices SINV_DocTo { get; set; }

        [VisibleInListView(false)]
        public Debtors SINV_DebtorFrom { get; set; }

        [VisibleInListView(false)]
        public Debtors SINV_DebtorTo { get; set; }

        [VisibleInListView(false)]
        public SalesPersons SINV_AgentFrom { get; set; }

        [VisibleInListView(false)]
        public SalesPersons SINV_AgentTo { get; set; }

        [VisibleInListView(false)]
        public SalesPersons SINV_DocAgentFrom { get; set; }

        [VisibleInListView(false)]
        public SalesPersons SINV_DocAgentTo { get; set; }

        [VisibleInListView(false)]
        public Areas SINV_AreaFrom { get; set; }

        [VisibleInListView(false)]
        public Areas SINV_AreaTo { get; set; }

        [VisibleInListView(false)]
        public DebtorCategory SINV_CategoryFrom { get; set; }

        [VisibleInListView(false)]
        public DebtorCategory SINV_CategoryTo { get; set; }

        /// <summary>
        /// Same account restriction and display settings as DO_ControlAccountFrom.
        /// </summary>
        [VisibleInListView(false)]
        [ModelDefault("LookupProperty", "Description")]
        [DataSourceCriteria("IsActive = True AND SpecialAccount.Id = 8 AND HasChildInCoa = false")]
        [LookupEditorMode(LookupEditorMode.AllItems)]
        public GLAccount SINV_ControlAccountFrom { get; set; }

        [VisibleInListView(false)]
        [ModelDefault("LookupProperty", "Description")]
        [DataSourceCriteria("IsActive = True AND SpecialAccount.Id = 8 AND HasChildInCoa = false")]
        [LookupEditorMode(LookupEditorMode.AllItems)]
        public GLAccount SINV_ControlAccountTo { get; set; }

        [VisibleInListView(false)]
        public Project SINV_ProjectFrom { get; set; }

        [VisibleInListView(false)]
        public Project SINV_ProjectTo { get; set; }

        /// <summary>
        /// Comma-separated delivery order codes in collection order, for example "DO1, DO2".
        /// Returns an empty string when none are linked.
        /// </summary>
        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public string ListOfDeliveryOrders
        {
            get
            {
                if (DeliveryOrderCollection.Count == 0) return "";
                return string.Join(", ", DeliveryOrderCollection.Select(o => o.DeliveryOrderCode));
            }
        }

        /// <summary>
        /// Comma-separated sales invoice codes in collection order. Returns an empty string when
        /// none are linked.
        /// </summary>
        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public string ListOfSalesInvoices
        {
            get
            {
                if (SalesInvoiceCollection.Count == 0) return "";
                return string.Join(", ", SalesInvoiceCollection.Select(o => o.SalesInvoiceCode));
            }
        }

        /// <summary>
        /// Rebuilt on every read: one row per linked delivery order, ordered by debtor company name
        /// and numbered from 1. Every linked document needs a Debtor, or the ordering dereferences
        /// null.
        /// </summary>
        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public List<GeneralInfo> DeliveryOrderGeneralInfos
        {
            get
            {
                fDeliveryOrderGeneralInfos.Clear();
                if (DeliveryOrderCollection.Any())
                {
                    var runningNo = 1;
                    foreach (var genInfo in DeliveryOrderCollection.OrderBy(o => o.Debtor.CompanyName))
                    {
                        fDeliveryOrderGeneralInfos.Add(new GeneralInfo
                        {
                            RunningNo = runningNo++,
                            DebtorCode = genInfo.Debtor.CompanyCode,
                            DebtorName = genInfo.Debtor.CompanyName,
                            DocCode = genInfo.DeliveryOrderCode,
                            DocDate = genInfo.DeliveryOrderDate,
                        });
                    }
                }

                return fDeliveryOrderGeneralInfos;
            }
        }

        /// <summary>
        /// Invoice counterpart of DeliveryOrderGeneralInfos, with the same ordering, numbering from
        /// 1 and Debtor requirement.
        /// </summary>
        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public List<GeneralInfo> SalesInvoiceGeneralInfos
        {
            get
            {
                fSalesInvoiceGeneralInfos.Clear();
                if (SalesInvoiceCollection.Count > 0)
                {
                    var runningNo = 1;
                    foreach (var genInfo in SalesInvoiceCollection.OrderBy(o => o.Debtor.CompanyName))
                    {
                        fSalesInvoiceGeneralInfos.Add(new GeneralInfo
                        {
                            RunningNo = runningNo++,
                            DebtorCode = genInfo.Debtor.CompanyCode,
                            DebtorName = genInfo.Debtor.CompanyName,
                            DocCode = genInfo.SalesInvoiceCode,
                            DocDate = genInfo.SalesInvoiceDate,
                        });
                    }
                }

                return fSalesInvoiceGeneralInfos;
            }
        }

        /// <summary>
        /// Flattens the lines of all linked delivery orders, taken in debtor-name order, into one
        /// row per qualifying line.
        /// </summary>
        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public List<PackingListStockDetails> DeliveryOrderStockDetails
        {
            get
            {
                fDeliveryOrderStockDetails.Clear();
                if (DeliveryOrderCollection.Any())
                {
                    foreach (var doInfo in DeliveryOrderCollection.OrderBy(o => o.Debtor.CompanyName))
                    {
                        if (doInfo.DeliveryOrderDetailsCollection.Any())
                        {
                            // A line is kept only if it has a stock item, an ItemTypeCode other
                            // than D or T, a positive Qty, and a stock-controlled item. The null
                            // check comes before StockControl so short-circuiting avoids
                            // dereferencing a missing Stock.
                            foreach (var doDetail in doInfo.DeliveryOrderDetailsCollection.Where(o => o.Stock is not null && o.ItemTypeCode != "D" && o.ItemTypeCode != "T" && o.Qty > 0 && o.Stock.StockControl))
                            {
                                fDeliveryOrderStockDetails.Add(new PackingListStockDetails
                                {
                                    Debtor = doDetail.DeliveryOrder.Debtor,
                                    DocCode = doDetail.DeliveryOrder.DeliveryOrderCode,
                                    Stock = doDetail.Stock,
                                    Qty = doDetail.Qty,
                                    UOM = doDetail.UOM,
                                    StockLocation = doDetail.DeliveryOrder.StockLocation,
                                    PackingUOM1 = doDetail.PackingUOM1,
                                    PackingUOM2 = doDetail.PackingUOM2,
                                    HighestUOM = doDetail.HighestUOM
                                });
                            }
                        }
                    }
                }

                return fDeliveryOrderStockDetails;
            }
        }

        /// <summary>
        /// Sums all delivery order stock per item and expresses the total in the item's active
        /// UOMs, largest rate first. Debtor, DocCode and StockLocation come from the first line of
        /// each group, so for multi-document totals they describe only one source line.
        /// </summary>
        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public List<PackingListStockDetails> DeliveryOrderStockDetailsMultiUOM
        {
            get
            {
                fDeliveryOrderStockDetailsMultiUOM.Clear();

                // Reading DeliveryOrderStockDetails rebuilds fDeliveryOrderStockDetails, which the
                // grouping below reads directly. That call must come first, or the grouping would
                // use stale rows.
                if (DeliveryOrderStockDetails.Count > 0)
                {
                    // First pass: merge lines that share the same Stock and UOM objects, summing
                    // Qty within each pair.
                    var groupedDtls = fDeliveryOrderStockDetails.GroupBy(dtl => new { dtl.Stock, dtl.UOM })
                        .Select(gdtl => new PackingListStockDetails
                        {
                            Debtor = gdtl.FirstOrDefault().Debtor,
                            DocCode = gdtl.FirstOrDefault().DocCode,
                            Stock = gdtl.Key.Stock,
                            Qty = gdtl.Sum(g => g.Qty),
                            UOM = gdtl.Key.UOM,
                            StockLocation = gdtl.FirstOrDefault().StockLocation
                        });

                    // Second pass: convert each merged quantity to the base UOM by multiplying by
                    // the UOM rate. For example, 2 cartons at rate 24 become 48 base units.
                    var convertedTobaseUOM = groupedDtls.Select(dtl => new PackingListStockDetails
                    {
                        Debtor = dtl.Debtor,
                        DocCode = dtl.DocCode,
                        Stock = dtl.Stock,
                        Qty = dtl.Qty * dtl.UOM.Rate,
                        UOM = dtl.Stock.BaseUOM,
                        StockLocation = dtl.StockLocation
                    });

                    // Third pass: merge all base-UOM rows of the same stock into one total per
                    // item.
                    var groupedSummary = convertedTobaseUOM.GroupBy(dtl => new { dtl.Stock })
                        .Select(grp => new PackingListStockDetails
                        {
                            Debtor = grp.FirstOrDefault().Debtor,
                            DocCode = grp.FirstOrDefault().DocCode,
                            Stock = grp.Key.Stock,
                            Qty = grp.Sum(g => g.Qty),
                            UOM = grp.FirstOrDefault().UOM,
                            StockLocation = grp.FirstOrDefault().StockLocation
                        });

                    foreach (var dtl in groupedSummary)
                    {
                        // Items with more than one UOM are broken down across the active UOMs. Any
                        // other item keeps its single summed base-UOM row.
                        if (dtl.Stock.UOMsCollection.Count > 1)
                        {
                            // The last entry of this descending list has the smallest rate and
                            // absorbs any remainder.
                            var UOMsInDescOrder = dtl.Stock.UOMsCollection.Where(o => o.IsActive).OrderByDescending(o => o.Rate).ToList();
                            var lastestUOM = UOMsInDescOrder.LastOrDefault();
                            decimal remainQty = dtl.Qty;

                            foreach (var UOM in UOMsInDescOrder)
                            {
                                // Each larger UOM takes only whole units. The smallest takes the
                                // exact remainder, which can be fractional. For example, 81 base
                                // units with rates 24, 6 and 1 give 3 cartons (9 left), 1 pack (3
                                // left), then 3 units. With rates 24 and 6 only, the result is 3
                                // cartons and 1.5 packs.
                                decimal updatingQty = Math.Floor(remainQty / UOM.Rate);
                                if (UOM == lastestUOM) updatingQty = remainQty / UOM.Rate;

                                // UOMs that receive no quantity are left out, so no zero-quantity
                                // rows appear.
                                if (updatingQty != 0)
                                {
                                    fDeliveryOrderStockDetailsMultiUOM.Add(new PackingListStockDetails
                                    {
                                        Debtor = dtl.Debtor,
                                        DocCode = dtl.DocCode,
                                        Stock = dtl.Stock,
                                        Qty = updatingQty,
                                        UOM = UOM,
                                        StockLocation = dtl.StockLocation
                                    });
                                }

                                // Removes the base units just assigned, so smaller UOMs only split
                                // what remains.
                                remainQty -= updatingQty * UOM.Rate;
                            }
                        }
                        else
                        {
                            // With one UOM or fewer, the base-UOM total row is added unchanged.
                            fDeliveryOrderStockDetailsMultiUOM.Add(dtl);
                        }
                    }
                }

                return fDeliveryOrderStockDetailsMultiUOM;
            }
        }

        /// <summary>
        /// Flattens linked invoice lines in debtor-name order, with the same line filter as
        /// DeliveryOrderStockDetails. The null check still precedes StockControl.
        /// </summary>
        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public List<PackingListStockDetails> SalesInvoiceStockDetails
        {
            get
            {
                fSalesInvoiceStockDetails.Clear();
                if (SalesInvoiceCollection.Count > 0)
                {
                    foreach (var invInfo in SalesInvoiceCollection.OrderBy(o => o.Debtor.CompanyName))
                    {
                        if (invInfo.SalesInvoiceDetailsCollection.Count > 0)
                        {
                            foreach (var invDetail in invInfo.SalesInvoiceDetailsCollection.Where(o => o.ItemTypeCode != "D" && o.ItemTypeCode != "T" && o.Stock is not null && o.Qty > 0 && o.Stock.StockControl))
                            {
                                fSalesInvoiceStockDetails.Add(new PackingListStockDetails
                                {
                                    Debtor = invDetail.SalesInvoice.Debtor,
                                    DocCode = invDetail.SalesInvoice.SalesInvoiceCode,
                                    Stock = invDetail.Stock,
                                    Qty = invDetail.Qty,
                                    UOM = invDetail.UOM,
                                    StockLocation = invDetail.SalesInvoice.StockLocation,
                                    PackingUOM1 = invDetail.PackingUOM1,
                                    PackingUOM2 = invDetail.PackingUOM2,
                                    HighestUOM = invDetail.HighestUOM
                                });
                            }
                        }
                    }
                }

                return fSalesInvoiceStockDetails;
            }
        }

        /// <summary>
        /// Invoice counterpart of DeliveryOrderStockDetailsMultiUOM, following the same four passes
        /// and worked breakdown. Its first-line Debtor, DocCode and StockLocation carry the same
        /// caveat.
        /// </summary>
        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public List<PackingListStockDetails> SalesInvoiceStockDetailsMultiUOM
        {
            get
            {
                fSalesInvoiceStockDetailsMultiUOM.Clear();

                // Reading SalesInvoiceStockDetails refills fSalesInvoiceStockDetails before the
                // grouping reads it, so this call must stay first.
                if (SalesInvoiceStockDetails.Count > 0)
                {
                    var groupedDtls = fSalesInvoiceStockDetails.GroupBy(dtl => new { dtl.Stock, dtl.UOM })
                        .Select(gdtl => new PackingListStockDetails
                        {
                            Debtor = gdtl.FirstOrDefault().Debtor,
                            DocCode = gdtl.FirstOrDefault().DocCode,
                            Stock = gdtl.Key.Stock,
                            Qty = gdtl.Sum(g => g.Qty),
                            UOM = gdtl.Key.UOM,
                            StockLocation = gdtl.FirstOrDefault().StockLocation
                        });

                    var convertedTobaseUOM = groupedDtls.Select(dtl => new PackingListStockDetails
                    {
                        Debtor = dtl.Debtor,
                        DocCode = dtl.DocCode,
                        Stock = dtl.Stock,
                        Qty = dtl.Qty * dtl.UOM.Rate,
                        UOM = dtl.Stock.BaseUOM,
                        StockLocation = dtl.StockLocation
                    });

                    var groupedSummary = convertedTobaseUOM.GroupBy(dtl => new { dtl.Stock })
                        .Select(grp => new PackingListStockDetails
                        {
                            Debtor = grp.FirstOrDefault().Debtor,
                            DocCode = grp.FirstOrDefault().DocCode,
                            Stock = grp.Key.Stock,
                            Qty = grp.Sum(g => g.Qty),
                            UOM = grp.FirstOrDefault().UOM,
                            StockLocation = grp.FirstOrDefault().StockLocation
                        });

                    foreach (var dtl in groupedSummary)
                    {
                        // Splitting applies only when the item has more than one UOM. The split
                        // then uses only the active ones, ordered by descending rate.
                        if (dtl.Stock.UOMsCollection.Count > 1)
                        {
                            var UOMsInDescOrder = dtl.Stock.UOMsCollection.Where(o => o.IsActive).OrderByDescending(o => o.Rate).ToList();
                            var lastestUOM = UOMsInDescOrder.LastOrDefault();
                            decimal remainQty = dtl.Qty;

                            foreach (var UOM in UOMsInDescOrder)
                            {
                                // Whole units for larger UOMs; the smallest active UOM takes the
                                // exact, possibly fractional, remainder.
                                decimal updatingQty = Math.Floor(remainQty / UOM.Rate);
                                if (UOM == lastestUOM) updatingQty = remainQty / UOM.Rate;

                                if (updatingQty != 0)
                                {
                                    fSalesInvoiceStockDetailsMultiUOM.Add(new PackingListStockDetails
                                    {
                                        Debtor = dtl.Debtor,
                                        DocCode = dtl.DocCode,
                                        Stock = dtl.Stock,
                                        Qty = updatingQty,
                                        UOM = UOM,
                                        StockLocation = dtl.StockLocation
                                    });
                                }

                                remainQty -= updatingQty * UOM.Rate;
                            }
                        }
                        else
                        {
                            fSalesInvoiceStockDetailsMultiUOM.Add(dtl);
                        }
                    }
                }

                return fSalesInvoiceStockDetailsMultiUOM;
            }
        }

        /// <summary>
        /// Sort choice shown as a radio group. It is held on the instance only and starts at
        /// StockCode each time an object is created.
        /// </summary>
        [NonPersistent]
        [EditorAlias("EnumRadioGroupPropertyEditor")]
        public PackingListSortingItem SortingItem
        {
            get { return fSortingItem; }
            set { SetPropertyValue(nameof(SortingItem), ref fSortingItem, value); }
        }

        #endregion
    }
}
