/*
 * Defines the shared base for accounts-receivable documents, which concrete document types extend
 * by supplying a code, a date and a detail list. The constructor fixes the debit/credit side and
 * journal type that the IAccountDoc members expose. Totals are computed by the calculator types
 * named in CalculatedValue attributes and stored in the backing fields. OnChanged cascades edits:
 * a date change updates TaxDate, a customer change resets currency, rate and agent, and a
 * reverse-rate change recomputes CurrencyRate. Saving posts the document to the general ledger,
 * and deleting clears its GL entries by Id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PelriNo.Common;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.Calculators;
using PelriNo.Calculators.MasterCalculators;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.ValidationRules;
using PelriNo.BO.WTax;
using PelriNo.Attributes;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.BO.Posting;
using PelriNo.BO.Base;

namespace PelriNo.BO.SharedPart
{
    /// <summary>
    /// The list view filters use XAF criteria functions over DocDate and IsCancelled, and user
    /// defaults are kept for Project, CostCentre and SalesPerson. NonPersistent on this abstract
    /// class means XPO creates no table of its own for it, so its persistent members are stored in
    /// the tables of the concrete descendants.
    /// </summary>
    [
    ListViewFilter("All records", ""),
    ListViewFilter("Cancelled", "[IsCancelled] = True"),
    ListViewFilter("Today", "[DocDate] = LocalDateTimeToday()"),
    ListViewFilter("This week", "[DocDate] >= LocalDateTimeThisWeek() AND [DocDate] < LocalDateTimeNextWeek()"),
    ListViewFilter("This month", "[DocDate] >= LocalDateTimeThisMonth() AND [DocDate] < LocalDateTimeNextMonth()"),
    UserDefaultValue(nameof(Project), nameof(Project)),
    UserDefaultValue(nameof(CostCentre), nameof(CostCentre)),
    UserDefaultValue(nameof(SalesPerson), nameof(SalesPerson)),
    NonPersistent,
    ]
    public abstract class ARDoc : DocBaseObject, IGLPostingDetailDescription, IGLPostingHistory, ITaxableAccountDoc, IMasterProject, IMasterCostCentre, ICashRounding, ISupportProject, ISupportCostCentre, ISupportWTax, IGLPosting, ISupportBatchEmail, ISupportProjectHeader, ISupportNonTaxInvoice, ISupportOneCentsDiff, ISelfBearWTax, IMultiCurrency, ITaxDate
    {
        decimal _RoundingAdjustmentLocal;
        bool _IsRounding;
        decimal _RoundingAdjustment;
        GLAccount _RoundingAdjustmentAccount;
        bool _IsTaxInclusive;
        decimal _NetTotalAmountLocal;
        decimal _NetTotalAmount;
        decimal _TaxTotalAmountLocal;
        decimal _TaxTotalAmount;
        decimal _WTaxTotalAmountLocal;
        decimal _WTaxTotalAmount;
        /// <summary>
        /// Set once in the constructor and returned through IAccountDoc.DRCR, so each subclass
        /// decides which side of the ledger the document posts to.
        /// </summary>
        readonly DRCR _DRCR;
        /// <summary>
        /// Set once in the constructor and returned through IAccountDoc.JournalType.
        /// </summary>
        readonly string _JournalType;
        DateTime _TaxDate;
        string fDescription;
        string _Notes;
        string fReferenceNo;
        Debtors fDebtor;
        Project fProject;
        Currencies fCurrency;
        decimal fCurrencyRate;
        decimal fReverseRate;
        decimal fTotalAmount;
        decimal fTotalAmountLocal;
        /// <summary>
        /// Backs the public property TaxExclusiveTotalAmount; the field name does not match the
        /// property name.
        /// </summary>
        decimal _TaxableTotalAmount;
        decimal _TaxableTotalAmountLocal;
        bool fIsNonTaxInvoice;
        SalesPersons fSalesPerson;
        Department fDepartment;
        CostCentre fCostCentre;
        bool fIsDetailForGLPosting;
        string fFromDocType;
        Guid fFromDoc;
        /// <summary>
        /// Created on first read of GLTransactions and then reused for the life of this instance.
        /// </summary>
        XPCollection<GLTransaction> _GLTransactions;
        decimal _SubtotalAmount;
        decimal _SubtotalAmountLocal;
        bool fIsSelfBearWTax;

        /// <summary>
        /// Returned by ToString, IDocBase.DocCode and ISupportBatchEmail.Code, so a subclass must
        /// supply it before the document is shown or posted.
        /// </summary>
        protected abstract string Code { get; }
        /// <summary>
        /// AfterConstruction writes the working date here, and the foreign-currency rate lookup in
        /// OnChanged reads it.
        /// </summary>
        protected abstract DateTime Date { get; set; }
        /// <summary>
        /// The single source of detail lines for withholding tax, non-tax invoices, project, cost
        /// centre, GL posting and the royalty check in HasSelfBearWTax.
        /// </summary>
        protected abstract IList<ARDocDetail> DetailItems { get; }

        /// <summary>
        /// Subclasses pass a fixed debit/credit side and journal type; neither can change after
        /// construction.
        /// </summary>
        public ARDoc(Session session, DRCR DRCR, string journalType)
            : base(session)
        {
            _DRCR = DRCR;
            _JournalType = journalType;
        }

        /// <summary>
        /// GL posting runs before base.OnSaving, so the ledger entries join the same save. It is
        /// skipped when the object is marked deleted, and also when the helper does not report this
        /// document as the root object.
        /// </summary>
        protected override void OnSaving()
        {
            if (!Session.IsObjectMarkedDeleted(this) && ObjectSpaceHelper.IsRoot(this))
            {
                GLPostingHelper.PostDocToGL(Session, this, true);
            }
            base.OnSaving();
        }

        protected override void OnSaved()
        {
            base.OnSaved();
        }

        protected override void OnDeleting()
        {
            // GL entries are removed by this document's Id before the base deletion runs, while Id
            // is still available.
            GLPostingHelper.CleanUp(Session, Id);
            base.OnDeleting();
        }

        public override string ToString()
        {
            // The document shows as its code in lookups and captions.
            return Code;
        }

        /// <summary>
        /// Stored as a date-only column. OnChanged copies every user change of DocDate into it, and
        /// it is not carried over when a document is cloned.
        /// </summary>
        [DbType("date"),
        RuleTaxableDate,
        VisibleInListView(false),
        VisibleInDetailView(false),
        ExcelTemplateMember,
        NonCloneable]
        public DateTime TaxDate
        {
            get { return _TaxDate; }
            set { SetPropertyValue(nameof(TaxDate), ref _TaxDate, value); }
        }

        [Size(250), EditorAlias("SysaVelPredefinedValuesPropertyEditor"), ExcelTemplateMember]
        public string Description
        {
            get { return fDescription; }
            set { SetPropertyValue(nameof(Description), ref fDescription, value); }
        }

        [Size(-1), EditorAlias("MemoPropertyEditor"), VisibleInListView(false)]
        public string Notes
        {
            get { return _Notes; }
            set { SetPropertyValue(nameof(Notes), ref _Notes, value); }
            
        }

        [Size(50), ExcelTemplateMember]
        public string ReferenceNo
        {
            get { return fReferenceNo; }
            set { SetPropertyValue(nameof(ReferenceNo), ref fReferenceNo, value); }
        }

        [
        DevExpress.Xpo.DisplayName("Customer"),
        DataSourceCriteria("([StatusValue] = 'ACTIVE' or [StatusValue] = 'SUSPENDED') And ISNULL(IsGroupCompany, false) = false"),
        ModelDefault("LookupProperty", nameof(Debtors.CompanyCode)),
        LookupEditorMode(LookupEditorMode.Search),
        ImmediatePostData, ExcelTemplateMember,
        RuleRequiredField,
        Persistent("DebtorId"),
        ]
        public Debtors Debtor
        {
            get { return fDebtor; }
            set { SetPropertyValue(nameof(Debtor), ref fDebtor, value); }
        }

        [
        DataSourceCriteria("IsActive = True"),
        RuleCompulsorySelectProject,
        VisibleInListView(false),
        Persistent("ProjectId"), ImmediatePostData,
        ExcelTemplateMember,
        ]
        public Project Project
        {
            get { return fProject; }
            set { SetPropertyValue(nameof(Project), ref fProject, value); }
        }

        [
        Persistent("CurrencyId"), ImmediatePostData, RuleRequiredField,
        Appearance("ARCurrency", Enabled = false, Priority = 0),
        ]
        public Currencies Currency
        {
            get { return fCurrency; }
            set
            {
                // Assigning null stores the local currency instead, so a user edit through this
                // setter never leaves the document without a currency.
                if (value == null)
                    value = Currencies.GetLocalCurrency(Session);
                SetPropertyValue(nameof(Currency), ref fCurrency, value);
                // Default sales rates are copied only on user edits, not while the object is being
                // loaded or saved. Because the rate setters ignore non-positive values, a currency
                // whose default rate is zero keeps the previous rate.
                if (!IsLoading && !IsSaving && fCurrency != null)
                {
                    CurrencyRate = fCurrency.DefaultSalesRate;
                    ReverseRate = fCurrency.DefaultSalesReverseRate;
                }
            }
        }

        [
        RuleRequiredField,
        VisibleInListView(false),
        Appearance("CurrencyRate", Enabled = false, Criteria = "Currency Is Null Or Currency.IsForeign = False Or Currency.ReverseRate = True"),
        SysaVelModule1Member(ModuleValue.MultiCurrency),
        ModelDefault("DisplayFormat", "N8"),
        ModelDefault("EditMask", "N8"),
        ExcelTemplateMember(NumberFormat = "N8"),
        ]
        public decimal CurrencyRate
        {
            get { return fCurrencyRate; }
            set
            {
                // Zero or negative values are dropped silently and the old rate stays. For
                // example, assigning 0 after 3.5 leaves 3.5.
                if (value <= 0) return;
                SetPropertyValue(nameof(CurrencyRate), ref fCurrencyRate, value);
            }
        }

        [
        VisibleInListView(false),
        Appearance("ReverseRate", Criteria = "Currency Is Null Or Currency.IsForeign = False Or (Currency.IsForeign = True And Currency.ReverseRate = False)", Visibility = ViewItemVisibility.Hide),
        ImmediatePostData,
        SysaVelModule1Member(ModuleValue.MultiCurrency),
        ModelDefault("DisplayFormat", "N8"),
        ModelDefault("EditMask", "N8"),
        ExcelTemplateMember(NumberFormat = "N8"),
        ]
        public decimal ReverseRate
        {
            get { return fReverseRate; }
            set 
            { 
                // As with CurrencyRate, non-positive input is ignored. This keeps the division in
                // OnChanged from seeing a zero value set through this property.
                if (value <= 0) return;
                SetPropertyValue(nameof(ReverseRate), ref fReverseRate, value); 
            }
        }

        /// <summary>
        /// The value is produced by TotalAmountCalculator rather than typed by the user. The setter
        /// exists so the calculator can store its result and raise change notifications.
        /// </summary>
        [ModelDefault("AllowEdit", "false"), ExcelTemplateMember, CalculatedValue(typeof(TotalAmountCalculator))]
        public decimal TotalAmount
        {
            get { return fTotalAmount; }
            set { SetPropertyValue(nameof(TotalAmount), ref fTotalAmount, value); }
        }

        [ModelDefault("AllowEdit", "false"), VisibleInListView(false), CalculatedValue(typeof(TotalAmountLocalCalculator))]
        public decimal TotalAmountLocal
        {
            get { return fTotalAmountLocal; }
            set { SetPropertyValue(nameof(TotalAmountLocal), ref fTotalAmountLocal, value); }
        }

        [
        XafDisplayName("Tax Inclusive"),
        ImmediatePostData, VisibleInListView(false),
        SysaVelMultipleModuleMember(ModuleValue.XXXAccounting, ModuleValue2.SalesAndPurchase),
        ExcelTemplateMember,
        ]
        public bool IsTaxInclusive
        {
            // Editing this flag immediately posts the value back to the server, so the calculated
            // tax and total fields can be refreshed at once.
            get { return _IsTaxInclusive; }
            set { SetPropertyValue(nameof(IsTaxInclusive), ref _IsTaxInclusive, value); }
        }

        [
        ModelDefault("AllowEdit", "false"),
        CalculatedValue(typeof(SubtotalAmountCalculator)),
        VisibleInListView(false),
        VisibleInDetailView(false),
        ]
        public decimal SubtotalAmount
        {
            get { return _SubtotalAmount; }
            set { SetPropertyValue(nameof(SubtotalAmount), ref _SubtotalAmount, value); }
        }

        [
        ModelDefault("AllowEdit", "false"), CalculatedValue(typeof(SubtotalAmountLocalCalculator)),
        VisibleInListView(false),
        VisibleInDetailView(false)
        ]
        public decimal SubtotalAmountLocal
        {
            get { return _SubtotalAmountLocal; }
            set { SetPropertyValue(nameof(SubtotalAmountLocal), ref _SubtotalAmountLocal, value); }
        }

        [ModelDefault("AllowEdit", "false"),
        SysaVelMultipleModuleMember(ModuleValue.XXXAccounting, ModuleValue2.SalesAndPurchase),
        CalculatedValue(typeof(TaxTotalAmountCalculator)), VisibleInListView(false)]
        public decimal TaxTotalAmount
        {
            get { return _TaxTotalAmount; }
            set { SetPropertyValue(nameof(TaxTotalAmount), ref _TaxTotalAmount, value); }
        }

        [ModelDefault("AllowEdit", "false"),
        
        SysaVelMultipleModuleMember(ModuleValue.XXXAccounting, ModuleValue2.SalesAndPurchase),
        CalculatedValue(typeof(TaxTotalAmountLocalCalculator)), VisibleInListView(false)]
        public decimal TaxTotalAmountLocal
        {
            get { return _TaxTotalAmountLocal; }
            set { SetPropertyValue(nameof(TaxTotalAmountLocal), ref _TaxTotalAmountLocal, value); }
        }

        [ModelDefault("AllowEdit", "false"),
        
        XafDisplayName("Taxable Amt"),
        ToolTip("Tax Exclusive Total Amount"),
        SysaVelMultipleModuleMember(ModuleValue.XXXAccounting, ModuleValue2.SalesAndPurchase),
        CalculatedValue(typeof(TaxExclusiveTotalAmountCalculator))]
        public decimal TaxExclusiveTotalAmount
        {
            // Named differently from its backing field. OnChanged raises a change for it whenever
            // the net totals or IsRounding change.
            get { return _TaxableTotalAmount; }
            set { SetPropertyValue(nameof(TaxExclusiveTotalAmount), ref _TaxableTotalAmount, value); }
        }

        [ModelDefault("AllowEdit", "false"),
        
        SysaVelMultipleModuleMember(ModuleValue.XXXAccounting, ModuleValue2.SalesAndPurchase),
        XafDisplayName("Taxable Amt Local"),
        ToolTip("Tax Exclusive Total Amount Local"),
        CalculatedValue(typeof(TaxExclusiveTotalAmountLocalCalculator))]
        public decimal TaxExclusiveTotalAmountLocal
        {
            get { return _TaxableTotalAmountLocal; }
            set { SetPropertyValue(nameof(TaxExclusiveTotalAmountLocal), ref _TaxableTotalAmountLocal, value); }
        }

        #region India
        [
        SysaVelModule1Member(ModuleValue.XXXAccounting),
        VisibleInListView(false),
        VisibleInDetailView(false),
        ModelDefault("AllowEdit", "false"),
        Country("IN"),
        CalculatedValue(typeof(SgstTotalAmountCalculator))
        ]
        public decimal SgstTotalAmount
        {
            // The Indian GST totals have no backing fields. They keep their values in XPO's
            // internal property value store through GetPropertyValue and SetPropertyValue.
            get { return GetPropertyValue<decimal>(nameof(SgstTotalAmount)); }
            set { SetPropertyValue(nameof(SgstTotalAmount), value); }
        }

        [
        SysaVelModule1Member(ModuleValue.XXXAccounting),
        VisibleInListView(false),
        VisibleInDetailView(false),
        ModelDefault("AllowEdit", "false"),
        Country("IN"),
        CalculatedValue(typeof(SgstTotalAmountLocalCalculator))
        ]
        public decimal SgstTotalAmountLocal
        {
            get { return GetPropertyValue<decimal>(nameof(SgstTotalAmountLocal)); }
            set { SetPropertyValue(nameof(SgstTotalAmountLocal), value); }
        }

        [
        SysaVelModule1Member(ModuleValue.XXXAccounting),
        VisibleInListView(false),
        VisibleInDetailView(false),
        ModelDefault("AllowEdit", "false"),
        Country("IN"),
        CalculatedValue(typeof(CgstTotalAmountCalculator))
        ]
        public decimal CgstTotalAmount
        {
            get { return GetPropertyValue<decimal>(nameof(CgstTotalAmount)); }
            set { SetPropertyValue(nameof(CgstTotalAmount), value); }
        }

        [
        SysaVelModule1Member(ModuleValue.XXXAccounting),
        VisibleInListView(false),
        VisibleInDetailView(false),
        ModelDefault("AllowEdit", "false"),
        Country("IN"),
        CalculatedValue(typeof(CgstTotalAmountLocalCalculator))
        ]
        public decimal CgstTotalAmountLocal
        {
            get { return GetPropertyValue<decimal>(nameof(CgstTotalAmountLocal)); }
            set { SetPropertyValue(nameof(CgstTotalAmountLocal), value); }
        }
        [
        SysaVelModule1Member(ModuleValue.XXXAccounting),
        VisibleInListView(false),
        VisibleInDetailView(false),
        ModelDefault("AllowEdit", "false"),
        Country("IN"),
        CalculatedValue(typeof(IgstTotalAmountCalculator))
        ]
        public decimal IgstTotalAmount
        {
            get { return GetPropertyValue<decimal>(nameof(IgstTotalAmount)); }
            set { SetPropertyValue(nameof(IgstTotalAmount), value); }
        }

        [
        SysaVelModule1Member(ModuleValue.XXXAccounting),
        VisibleInListView(false),
        VisibleInDetailView(false),
        ModelDefault("AllowEdit", "false"),
        Country("IN"),
        CalculatedValue(typeof(IgstTotalAmountLocalCalculator))
        ]
        public decimal IgstTotalAmountLocal
        {
            get { return GetPropertyValue<decimal>(nameof(IgstTotalAmountLocal)); }
            set { SetPropertyValue(nameof(IgstTotalAmountLocal), value); }
        }

        #endregion
        /// <summary>
        /// AR documents always report the creditable withholding-tax type.
        /// </summary>
        WTaxType ISupportWTax.WTaxType
        {
            get
            {
                return WTaxType.Creditable;
            }
        }
        /// <summary>
        /// The detail lines are returned as the withholding-tax items; no separate list is built.
        /// </summary>
        IEnumerable<IWTax> ISupportWTax.WTaxDetails
        {
            get
            {
                return DetailItems;
            }
        }

        [
        ModelDefault("AllowEdit", "false"),
        CalculatedValue(typeof(WTaxTotalAmountCalculator)),
        VisibleInListView(false),
        SysaVelModule2Member(ModuleValue2.WithholdingTax),
        ]
        public decimal WTaxTotalAmount
        {
            get { return _WTaxTotalAmount; }
            set { SetPropertyValue(nameof(WTaxTotalAmount), ref _WTaxTotalAmount, value); }
        }

        [
        ModelDefault("AllowEdit", "false"),
        CalculatedValue(typeof(WTaxTotalAmountLocalCalculator)),
       SysaVelModule2Member(ModuleValue2.WithholdingTax),
        VisibleInListView(false)
        ]
        public decimal WTaxTotalAmountLocal
        {
            get { return _WTaxTotalAmountLocal; }
            set { SetPropertyValue(nameof(WTaxTotalAmountLocal), ref _WTaxTotalAmountLocal, value); }
        }

        [Country("KH"),
        VisibleInListView(false),
        ImmediatePostData,
        XafDisplayName("Non Tax Invoice"),
        ExcelTemplateMember]
        public bool IsNonTaxInvoice
        {
            get { return fIsNonTaxInvoice; }
            set { SetPropertyValue(nameof(IsNonTaxInvoice), ref fIsNonTaxInvoice, value); }
        }
        IEnumerable<ITaxableAccountDetailItem> ISupportNonTaxInvoice.TaxableDetailItems
        {
            get { return DetailItems; }
        }

        /// <summary>
        /// A zero net total raises a validation warning only, so saving is not blocked.
        /// </summary>
        [
        ModelDefault("AllowEdit", "false"),
        CalculatedValue(typeof(NetTotalAmountCalculator)),
        RuleValueComparison(ValueComparisonType.NotEquals, 0, ResultType = ValidationResultType.Warning, CustomMessageTemplate = "{DocCode}'s net total amount is zero.")]
        public decimal NetTotalAmount
        {
            get { return _NetTotalAmount; }
            set { SetPropertyValue(nameof(NetTotalAmount), ref _NetTotalAmount, value); }
        }

        [
        ModelDefault("AllowEdit", "false"),
        CalculatedValue(typeof(NetTotalAmountLocalCalculator)),
        VisibleInListView(false)
        ]
        public decimal NetTotalAmountLocal
        {
            get { return _NetTotalAmountLocal; }
            set { SetPropertyValue(nameof(NetTotalAmountLocal), ref _NetTotalAmountLocal, value); }
        }

        [DevExpress.Xpo.DisplayName("Agent"), ExcelTemplateMember,
        DataSourceCriteria("IsActive"),
        RuleCompulsorySelectAgent,
        Persistent("SalesPersonId")]
        public SalesPersons SalesPerson
        {
            get { return fSalesPerson; }
            set { SetPropertyValue(nameof(SalesPerson), ref fSalesPerson, value); }
        }

        /// <summary>
        /// Hidden from every view and from property grids, but still stored in the DepartmentId
        /// column.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInDetailView(false), Browsable(false), Persistent("DepartmentId")]
        public Department Department
        {
            get { return fDepartment; }
            set { SetPropertyValue(nameof(Department), ref fDepartment, value); }
        }

        [DataSourceCriteria("IsActive = True"), ExcelTemplateMember, VisibleInListView(false), VisibleInDetailView(false), Persistent("CostCentreId"), RuleCompulsorySelectCostCentre]
        public CostCentre CostCentre
        {
            get { return fCostCentre; }
            set { SetPropertyValue(nameof(CostCentre), ref fCostCentre, value); }
        }

        [VisibleInDetailView(false), VisibleInListView(false)]
        public bool IsDetailForGLPosting
        {
            get
            {
                return fIsDetailForGLPosting;
            }
            set
            {
                SetPropertyValue(nameof(IsDetailForGLPosting), ref fIsDetailForGLPosting, value);
            }
        }
        
        /// <summary>
        /// Together with FromDoc, this records the document this one was created from. Neither
        /// value is cloned or saved by model serialization.
        /// </summary>
        [
        Size(20),
        NonCloneable,
        SerializationStrategy(SerializeStrategy.DoNotSave),
        VisibleInListView(false),
        VisibleInDetailView(false)]
        public string FromDocType
        {
            get { return fFromDocType; }
            set { SetPropertyValue(nameof(FromDocType), ref fFromDocType, value); }
        }

        [
        Persistent("FromDocId"),
        NonCloneable,
        SerializationStrategy(SerializeStrategy.DoNotSave),
        VisibleInListView(false),
        VisibleInDetailView(false)]
        public Guid FromDoc
        {
            get { return fFromDoc; }
            set { SetPropertyValue(nameof(FromDoc), ref fFromDoc, value); }
        }

        /// <summary>
        /// GL lines are read through this collection; the UI cannot add or remove them.
        /// </summary>
        [
        Aggregated,
        Browsable(false),
        CollectionOperationSet(AllowAdd = false, AllowRemove = false)
        ]
        public XPCollection<GLTransaction> GLTransactions
        {
            get
            {
                // The filter captures Id when the collection is first read, so later reads reuse
                // that same filter.
                if (_GLTransactions == null)
                    _GLTransactions = new XPCollection<GLTransaction>(Session, new BinaryOperator("DocumentId", this.Id));
                return _GLTransactions;
            }
        }

        #region Overrides
        /// <summary>
        /// Values are set in order. Currency is set first, and its setter copies the currency's
        /// default sales rate; CurrencyRate is then forced to 1, so a new document always starts at
        /// rate 1 in local currency.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            Id = Guid.NewGuid();
            Date = AppData.WorkingDate;
            Currency = Currencies.GetLocalCurrency(Session);
            CurrencyRate = decimal.One;
            IsCancelled = false;

            // Defaults for the agent, the rounding GL account and the description come from their
            // own lookups. If a lookup returns nothing, the property is left empty.
            SalesPerson = SalesPersons.GetDefault(Session);
            RoundingAdjustmentAccount = DefaultInterfaceAccounts.GetDIA(DIAType.RoundingAdjustment, Session);
            Descriptions.SetDefaultDescription(this, nameof(Description));
        }

        /// <summary>
        /// Reacts only to user edits; changes made while loading or saving return early so stored
        /// values are not rewritten.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            if (IsLoading) return;
            if (IsSaving) return;

            // The property is matched by the literal name "DocDate". TaxDate follows every date
            // change, which overwrites any tax date the user entered earlier.
            if (propertyName == "DocDate" && newValue != null)
                TaxDate = (DateTime)newValue;
            if (propertyName == nameof(Debtor) || propertyName == "DocDate")
            {
                // Changing the customer copies its currency and agent. Clearing the customer falls
                // back to the local currency and the default agent. The Currency assignment also
                // runs the currency setter, which copies default rates.
                if (propertyName == nameof(Debtor))
                {
                    Currency = Debtor == null ? Currencies.GetLocalCurrency(Session) : Debtor.Currency;
                    SalesPerson = Debtor == null ? SalesPersons.GetDefault(Session) : Debtor.SalesPerson;
                }
                // Without a customer, no rate lookup happens.
                if (Debtor == null) return;

                bool isNewObject = Session.IsNewObject(this);
                
                // The period rate is looked up only for documents not yet saved; saved documents
                // keep their stored rate when the customer or date changes.
                if (isNewObject)
                {
                    if (Currency != null && Currency.IsForeign && Date != DateTime.MinValue)
                    {
                        // The rate is looked up with the document's own currency; a non-positive
                        // result keeps the current rate.
                        decimal rate = Currencies.GetSalesCurrencyRateByPeriod(Session, Currency.Id, Date);
                        if (rate > 0)
                            CurrencyRate = rate;
                    }
                        
                    // For a new document, a customer change sets SalesPerson from the customer
                    // again after the rate lookup.
                    if (isNewObject && propertyName == nameof(Debtor))
                        SalesPerson = Debtor.SalesPerson;

                }
            }
            else if (propertyName == nameof(NetTotalAmount) || propertyName == nameof(NetTotalAmountLocal) || propertyName == nameof(IsRounding))
            {
                // DueAmount and its local and tax-exclusive companions are not stored fields.
                // Views learn of their change only through these explicit notifications.
                RaisePropertyChangedEvent(nameof(DueAmount));
                RaisePropertyChangedEvent(nameof(DueAmountLocal));
                RaisePropertyChangedEvent(nameof(TaxExclusiveTotalAmount));
                RaisePropertyChangedEvent(nameof(TaxExclusiveTotalAmountLocal));
            }
            else if (propertyName == nameof(ReverseRate))
            {
                // The direct rate is the reciprocal of the reverse rate: a reverse rate of 4 gives
                // a CurrencyRate of 0.25, and 0.5 gives 2. The zero check covers the initial field
                // value, which the setter's guard does not.
                if (ReverseRate != decimal.Zero)
                    CurrencyRate = decimal.One / ReverseRate;
            }
        }
        #endregion

        #region Implementation IAccountDoc

        string IAccountDoc.JournalType
        {
            get { return _JournalType; }
        }

        TranxType IAccountDoc.TransactionType
        {
            get { return TranxType.AR; }
        }

        GLAccount IAccountDoc.GLAccount
        {
            // With no customer set, the document has no control account.
            get { return Debtor == null ? null : Debtor.GLAccount; }
        }

        DRCR IAccountDoc.DRCR
        {
            get { return _DRCR; }
        }

        string IDocBase.DocCode
        {
            get { return Code; }
        }

        DateTime IDocDate.DocDate
        {
            get { return this.Date; }
            set { this.Date = value; }
        }

        /// <summary>
        /// Sums each line's local one-cent difference; an empty detail collection gives 0. Cast
        /// throws if any item does not implement IAccountDetailItem.
        /// </summary>
        decimal IAccountDoc.TotalLocalOneCentsDiff
        {
            get
            {
                return DetailsCollection.Cast<IAccountDetailItem>().Sum(o => o.LocalOneCentsDiff);
            }
        }
        #endregion

        #region IGLPostingHistory Members

        Guid IGLPostingHistory.GetGLPostingDocumentId()
        {
            return Id;
        }

        #endregion

        Project IMasterProject.Project
        {
            get { return Project; }
        }

        IList<IDetailProject> IMasterProject.Details
        {
            // ToArray returns a copy, so changes to the returned list do not reach the document's
            // own details.
            get { return DetailItems.ToArray(); }
        }

        CostCentre IMasterCostCentre.CostCentre
        {
            get
            {
                return CostCentre;
            }
        }

        IList<IDetailCostCentre> IMasterCostCentre.Details
        {
            get { return DetailItems.ToArray(); }
        }

        #region ICashRounding
        GLAccount ICashRounding.FromAccount
        {
            // Goes through the virtual method so a subclass can post rounding from a different
            // account.
            get { return GetRoundingFromAccount(); }
        }

        [Country("MY;BN;SG;KH")]
        public GLAccount RoundingAdjustmentAccount
        {
            get { return _RoundingAdjustmentAccount; }
            set { SetPropertyValue(nameof(RoundingAdjustmentAccount), ref _RoundingAdjustmentAccount, value); }
        }

        protected virtual GLAccount GetRoundingFromAccount()
        {
            // By default, rounding is posted against the customer's control account, or against no
            // account when no customer is set.
            return Debtor == null ? null : Debtor.GLAccount;
        }

        /// <summary>
        /// Computed by RoundingAdjustmentCalculator with an expression that gives zero when
        /// IsRounding is off. Its value feeds DueAmount, and OnChanged refreshes DueAmount when
        /// IsRounding changes.
        /// </summary>
        [
        ModelDefault("AllowEdit", "false"),
        XafDisplayName("Rounding Adj"),
        Country("MY;BN;SG;KH"),
        CalculatedValue(typeof(RoundingAdjustmentCalculator), "IIf(IsRounding, NetTotalAmount, 0)")
        ]
        public decimal RoundingAdjustment
        {
            get { return _RoundingAdjustment; }
            set { SetPropertyValue(nameof(RoundingAdjustment), ref _RoundingAdjustment, value); }
        }

        /// <summary>
        /// The attribute's expression converts the adjustment into local currency by multiplying by
        /// CurrencyRate.
        /// </summary>
        [
        VisibleInDetailView(false),
        VisibleInListView(false),
        CalculatedValue(typeof(CurrencyCalculator), "RoundingAdjustment * CurrencyRate"),
        Country("MY;BN;SG;KH")
        ]
        public decimal RoundingAdjustmentLocal
        {
            get { return _RoundingAdjustmentLocal; }
            set { SetPropertyValue(nameof(RoundingAdjustmentLocal), ref _RoundingAdjustmentLocal, value); }
        }

        /// <summary>
        /// The getter and the alias use the same sum, so in-memory reads and database criteria
        /// agree. For example, a net total of 100.02 with an adjustment of -0.02 gives 100.00.
        /// </summary>
        [PersistentAlias("NetTotalAmount+RoundingAdjustment")]
        public decimal DueAmount
        {
            get { return NetTotalAmount + RoundingAdjustment; }
        }

        [PersistentAlias("NetTotalAmountLocal+RoundingAdjustmentLocal"),
        VisibleInDetailView(false), VisibleInListView(false)]
        public decimal DueAmountLocal
        {
            get
            {
                // The getter also adds each line's local one-cent difference, which the
                // PersistentAlias expression does not include. A query over DueAmountLocal
                // therefore returns only the net total plus the rounding adjustment.
                decimal oneCentsDiff = DetailsCollection.Cast<IAccountDetailItem>().Sum(o => o.LocalOneCentsDiff);
                return NetTotalAmountLocal + oneCentsDiff + RoundingAdjustmentLocal;
            }
        }

        decimal ICashRounding.BaseTotalAmount
        {
            // Cash rounding is based on the foreign-currency net total, before any rounding
            // adjustment.
            get { return NetTotalAmount; }
        }

        [Country("MY;BN;SG;KH"), ImmediatePostData, ExcelTemplateMember, XafDisplayName("Rounding")]
        public bool IsRounding
        {
            get { return _IsRounding; }
            set { SetPropertyValue(nameof(IsRounding), ref _IsRounding, value); }
        }
        #endregion

        string IGLPostingDetailDescription.DetailDescription
        {
            // The GL detail text is built from the descriptions of the detail lines.
            get { return GLPostingHelper.GetDetailDescription(DetailItems.Select(o => o.Description)); }
        }

        IEnumerable<IAccountDetailItem> IGLPosting.DetailItems
        {
            get { return DetailItems; }
        }

        void IGLPosting.OnCollectGLPostingItems(CollectGLPostingItemsArguments args)
        {
            // Forwards the interface call to a virtual hook whose base body is empty, so
            // subclasses add their own extra posting lines there.
            CollectGLPostingItems(args);
        }

        protected virtual void CollectGLPostingItems(CollectGLPostingItemsArguments args)
        {

        }

        /// <summary>
        /// The customer is used as the company for batch e-mailing.
        /// </summary>
        ICompany ISupportBatchEmail.Company => Debtor;

        string ISupportBatchEmail.Code => Code;
        IEnumerable<IAccountDetailItem> ISupportOneCentsDiff.DetailsCollection
        {
            get
            {
                return DetailsCollection.Cast<IAccountDetailItem>();
            }
        }

        /// <summary>
        /// Held only in memory; it is never written to the database.
        /// </summary>
        [NonPersistent]
        public Guid RecurID { get; set; }

        /// <summary>
        /// The appearance rule hides this flag whenever HasSelfBearWTax evaluates to false.
        /// </summary>
        [SysaVelModule2Member(ModuleValue2.WithholdingTax),
        Country("MY"), ImmediatePostData, XafDisplayName("Self Borne W/Tax"),
        Appearance("SelfBearWTax_Hide", Criteria ="HasSelfBearWTax = False", Visibility = ViewItemVisibility.Hide),
        VisibleInListView(false)]
        public bool IsSelfBearWTax
        {
            get { return fIsSelfBearWTax; }
            set { SetPropertyValue(nameof(IsSelfBearWTax), ref fIsSelfBearWTax, value); }
        }

        [Country("MY")]
        public bool HasSelfBearWTax
        {
            // Each read also writes: if no detail carries the royalty withholding code,
            // IsSelfBearWTax is reset to false, so evaluating the hide rule clears a stale flag.
            get
            {
            bool hasRoyalty = false;
                // With no detail lines the check is skipped, the result is false, and the flag is
                // cleared. Each line is cast to IWTax and its code compared exactly with
                // "ROYALTY-10%".
                if (DetailItems.Any())
                    hasRoyalty = DetailItems
                        .Where(a => ((IWTax)a).WTaxCode != null && ((IWTax)a).WTaxCode.Code == "ROYALTY-10%")
                        .Any();
                if (!hasRoyalty) IsSelfBearWTax = false;

                return hasRoyalty;
            }
        }

    }
}
