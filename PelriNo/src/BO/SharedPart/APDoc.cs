/*
 * Serves as the abstract base for accounts-payable documents: it holds the supplier, currency and
 * rates, dates, totals and rounding fields, and posts itself to the general ledger. Subclasses
 * supply the document code, the document date and the detail lines, which the many interface
 * members read. While the user edits, OnChanged cascades values: a new document date flows into
 * the tax and posting dates, and a new supplier brings its currency and purchaser. For new
 * documents with a foreign currency, the period rate is also looked up again. On save the document
 * is posted through GLPostingHelper; on delete its GL entries are cleaned up by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Helpers;
using DevExpress.ExpressApp.DC;
using DevExpress.Data.Filtering;
using System.Collections;
using System.ComponentModel;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Utils;
using PelriNo.ValidationRules;
using PelriNo.BO.GL;
using PelriNo.BO.Base;
using PelriNo.BO.Maint;
using PelriNo.Calculators;
using PelriNo.Calculators.MasterCalculators;
using PelriNo.Common;
using PelriNo.Attributes;
using PelriNo.BO.AP;
using PelriNo.BO.Others;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.BO.WTax;

namespace PelriNo.BO.SharedPart
{
    // Summary: Class to define a master document for AP transaction.

    [ListViewFilter("All records", "")]
    [ListViewFilter("Cancelled", "[IsCancelled] = True")]
    [ListViewFilter("Today", "[DocDate] = LocalDateTimeToday()")]
    [ListViewFilter("This week", "[DocDate] >= LocalDateTimeThisWeek() AND [DocDate] < LocalDateTimeNextWeek()")]
    [ListViewFilter("This month", "[DocDate] >= LocalDateTimeThisMonth() AND [DocDate] < LocalDateTimeNextMonth()")]
    [NonPersistent]
    [SysaVelModule(ModuleValue.Finance)]

    [UserDefaultValue("Project", "Project")]
    [UserDefaultValue("CostCentre", "CostCentre")]
    [UserDefaultValue("Purchaser", "Purchaser")]
    public abstract class APDoc : DocBaseObject, IPostingDate, ISourceDoc, ITaxDate, IObjectStatus, ITaxableAccountDoc,
        IAccountDoc, IDocBase, IBaseObject, IDocDate, IReferenceSimple, IGLPostingDetailDescription, ITaxInclusive, IMasterProject
        , IMasterCostCentre, IMultiCurrency, IGLPostingHistory, ICashRounding, ISupportProject, ISupportCostCentre
        , ISupportWTax, IGLPosting, ISupportDocBase, ISupportBatchEmail, ISupportProjectHeader
        , ISupportNonTaxInvoice, ISupportOneCentsDiff, ISelfBearWTax
    {
        /// <summary>
        /// The debit/credit side and journal type are fixed per subclass at construction. They are
        /// stored in readonly fields that only the explicit IAccountDoc members expose.
        /// </summary>
        public APDoc(DevExpress.Xpo.Session session, DRCR DRCR, string journalType) : base(session) 
        { 
            _DRCR = DRCR; 
            _JournalType = journalType;
        }

        /// <summary>
        /// Starts at MinValue and is written once, in OnChanged, with the document date held before
        /// the first date change of an already-saved document. It is not persisted.
        /// </summary>
        [NonPersistent, Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;

        // Summary: Handle event before saving the document.
		protected override void OnSaving()
		{
            // Post the document to GL account.
			if (!base.Session.IsObjectMarkedDeleted(this) && ObjectSpaceHelper.IsRoot(this)) GLPostingHelper.PostDocToGL(base.Session, this, true);
            // GL posting runs before the base save logic. It is skipped when the object is marked
            // deleted or when ObjectSpaceHelper.IsRoot says this object is not the root, so the
            // posting helper sees the document's current values.
            base.OnSaving();
		}

	    // Summary: Handle event before deleting the document.
		protected override void OnDeleting()
        {
            // Posting entries keyed by this document's Id are removed before the base deletion
            // proceeds.
            GLPostingHelper.CleanUp(base.Session, Id);
            base.OnDeleting();
        }

        string fReferenceNo;
        [Size(50)]
        [ExcelTemplateMember]
        public string ReferenceNo
        {
            get { return fReferenceNo; }
            set 
            { 
                SetPropertyValue("ReferenceNo", ref fReferenceNo, value); 
            }
        }

        /// <summary>
        /// Stored in the CreditorId column. Changing it interactively makes OnChanged replace
        /// Currency and Purchaser with the supplier's own values.
        /// </summary>
        Creditors fCreditor;
        [ModelDefault("LookupProperty", "CompanyCode")]
        [DevExpress.Xpo.DisplayName("Supplier")]
        [Persistent("CreditorId")]
        [RuleRequiredField]
        [ImmediatePostData]
        [ExcelTemplateMember]
        [LookupEditorMode(LookupEditorMode.Search)]
        [DataSourceCriteria("([StatusValue] = 'ACTIVE' or [StatusValue] = 'SUSPENDED')")]
        public Creditors Creditor
        {
            get { return fCreditor; }
            set
            {
                SetPropertyValue("Creditor", ref fCreditor, value);
            }
        }

        Project fProject;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Persistent("ProjectId")]
        [ImmediatePostData]
        [ExcelTemplateMember]
        [RuleCompulsorySelectProject]
        [DataSourceCriteria("IsActive = True")]
        public Project Project
        {
            get { return fProject; }
            set
            {
                SetPropertyValue("Project", ref fProject, value);
            }
        }

        Currencies fCurrency;
        [VisibleInListView(false)]
        [Persistent("CurrencyId")]
        [ImmediatePostData]
        [RuleRequiredField]
        [Appearance("APCurrency", Enabled = false, Priority = 0)]
        public Currencies Currency
        {
            get { return fCurrency; }
            set 
            {
                // A null assignment is turned into the local currency, so this setter never stores
                // null.
                if (value == null) value = Currencies.GetLocalCurrency(Session);
                SetPropertyValue("Currency", ref fCurrency, value);

                // Default rates are copied only for interactive changes. While the object loads or
                // saves, the stored rates are left as they are.
                if (!IsLoading && !IsSaving)
                    if (fCurrency != null)
                    {
                        // CurrencyRate is written first, but a changed ReverseRate then triggers
                        // OnChanged, which sets CurrencyRate to 1/ReverseRate. For example, a
                        // default reverse rate of 4 leaves CurrencyRate at 0.25 rather than the
                        // default purchase rate.
                        CurrencyRate = fCurrency.DefaultPurchaseRate;
                        ReverseRate = fCurrency.DefaultPurchaseReverseRate;
                    }
            }
        }

        decimal fCurrencyRate;
        [VisibleInListView(false)]
        [DevExpress.Xpo.DisplayName("Rate")]
        [Appearance("CurrencyRate", Enabled = false, Criteria = "Currency Is Null Or Currency.IsForeign = False Or Currency.ReverseRate = True")]
        [RuleRequiredField]
        [ModelDefault("DisplayFormat", "N8")]
        [ModelDefault("EditMask", "N8")]
        [ExcelTemplateMember(NumberFormat = "N8")]
        public decimal CurrencyRate
        {
            get { return fCurrencyRate; }
            set
            {
                // Zero or negative rates are dropped silently and the previous rate stays. For
                // example, assigning 0 to a rate of 1 keeps 1.
                if (value <= 0) return;
                SetPropertyValue("CurrencyRate", ref fCurrencyRate, value);
            }
        }

        decimal fReverseRate;
        [ImmediatePostData]
        [VisibleInListView(false)]
        [Appearance("ReverseRate", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Hide, Criteria = "Currency Is Null Or Currency.IsForeign = False Or (Currency.IsForeign = True And Currency.ReverseRate = False)")]
        [SysaVelModule1Member(ModuleValue.SGMY)]
        [ModelDefault("DisplayFormat", "N8")]
        [ModelDefault("EditMask", "N8")]
        [ExcelTemplateMember(NumberFormat = "N8")]
        public decimal ReverseRate
        {
            get { return fReverseRate; }
            set
            {
                // Rejecting non-positive values here also keeps the 1/ReverseRate division in
                // OnChanged away from zero.
                if (value <= 0) return;
                SetPropertyValue("ReverseRate", ref fReverseRate, value);
            }
        }

        /// <summary>
        /// The amount is filled through the TotalAmountCalculator named in the attribute and is
        /// read-only in the UI. Like the other totals below, it uses a plain backing field.
        /// </summary>
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [ExcelTemplateMember]
        [CalculatedValue(typeof(TotalAmountCalculator))]
        public decimal TotalAmount
        {
            get
            { 
                return fTotalAmount;
            }
            set
            {
                SetPropertyValue("TotalAmount", ref fTotalAmount, value);
            }
        }
        decimal fTotalAmount;

        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [CalculatedValue(typeof(TotalAmountLocalCalculator))]
        public decimal TotalAmountLocal
        {
            get
            {
                return fTotalAmountLocal;
            }
            set
            {
                SetPropertyValue("TotalAmountLocal", ref fTotalAmountLocal, value);
            }
        }
        decimal fTotalAmountLocal;

        /// <summary>
        /// The backing field is named _TaxableTotalAmount. OnChanged raises change notifications
        /// for this property whenever net or withholding totals change.
        /// </summary>
        [ModelDefault("AllowEdit", "false")]
        [XafDisplayName("Taxable Amt")]
        [CalculatedValue(typeof(TaxExclusiveTotalAmountCalculator))]
        [SysaVelMultipleModuleMember(ModuleValue.SG | ModuleValue.IN, ModuleValue2.All)]
        public decimal TaxExclusiveTotalAmount
        {
            get { return _TaxableTotalAmount; }
            set { SetPropertyValue("TaxExclusiveTotalAmount", ref _TaxableTotalAmount, value); }
        }
        private decimal _TaxableTotalAmount;

        [ModelDefault("AllowEdit", "false")]
        [XafDisplayName("Taxable Amt Local")]
        [CalculatedValue(typeof(TaxExclusiveTotalAmountLocalCalculator))]
        [SysaVelMultipleModuleMember(ModuleValue.SG | ModuleValue.IN, ModuleValue2.All)]
        public decimal TaxExclusiveTotalAmountLocal
        {
            get { return _TaxableTotalAmountLocal; }
            set { SetPropertyValue("TaxExclusiveTotalAmountLocal", ref _TaxableTotalAmountLocal, value); }
        }
        private decimal _TaxableTotalAmountLocal;

        /// <summary>
        /// Hidden in both list and detail views, but still calculated and stored like the other
        /// totals.
        /// </summary>
        decimal _SubtotalAmount;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        [CalculatedValue(typeof(SubtotalAmountCalculator))]
        public decimal SubtotalAmount
        {
            get
            {
                return _SubtotalAmount;
            }
            set
            {
                SetPropertyValue("SubtotalAmount", ref _SubtotalAmount, value);
            }
        }

        decimal _SubtotalAmountLocal;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        [CalculatedValue(typeof(SubtotalAmountLocalCalculator))]
        public decimal SubtotalAmountLocal
        {
            get
            {
                return _SubtotalAmountLocal;
            }
            set
            {
                SetPropertyValue("SubtotalAmountLocal", ref _SubtotalAmountLocal, value);
            }
        }

        decimal fTaxTotalAmount;
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [SysaVelMultipleModuleMember(ModuleValue.MY | ModuleValue.SG | ModuleValue.IN, ModuleValue2.All)]
        [CalculatedValue(typeof(TaxTotalAmountCalculator))]
        public decimal TaxTotalAmount
        {
            get
            {
                return fTaxTotalAmount;
            }
            set
            {
                SetPropertyValue("TaxTotalAmount", ref fTaxTotalAmount, value);
            }
        }

        decimal fTaxTotalAmountLocal;
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [SysaVelMultipleModuleMember(ModuleValue.MY | ModuleValue.SG | ModuleValue.IN, ModuleValue2.All)]
        [CalculatedValue(typeof(TaxTotalAmountLocalCalculator))]
        public decimal TaxTotalAmountLocal
        {
            get
            {
                return fTaxTotalAmountLocal;
            }
            set
            {
                SetPropertyValue("TaxTotalAmountLocal", ref fTaxTotalAmountLocal, value);
            }
        }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        [SysaVelModule1Member(ModuleValue.SG)]
        [Country("IN")]
        [CalculatedValue(typeof(SgstTotalAmountCalculator))]
        public decimal SgstTotalAmount
        {
            // These per-tax totals keep their values in XPO's named property storage through
            // GetPropertyValue/SetPropertyValue instead of declared fields. The name strings must
            // match the property names.
            get { return GetPropertyValue<decimal>("SgstTotalAmount"); }
            set { SetPropertyValue<decimal>("SgstTotalAmount", value); }
        }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        [SysaVelModule1Member(ModuleValue.SG)]
        [Country("IN")]
        [CalculatedValue(typeof(SgstTotalAmountLocalCalculator))]
        public decimal SgstTotalAmountLocal
        {
            get { return GetPropertyValue<decimal>("SgstTotalAmountLocal"); }
            set { SetPropertyValue<decimal>("SgstTotalAmountLocal", value); }
        }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        [SysaVelModule1Member(ModuleValue.SG)]
        [Country("IN")]
        [CalculatedValue(typeof(CgstTotalAmountCalculator))]
        public decimal CgstTotalAmount
        {
            get { return GetPropertyValue<decimal>("CgstTotalAmount"); }
            set { SetPropertyValue<decimal>("CgstTotalAmount", value); }
        }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        [SysaVelModule1Member(ModuleValue.SG)]
        [Country("IN")]
        [CalculatedValue(typeof(CgstTotalAmountLocalCalculator))]
        public decimal CgstTotalAmountLocal
        {
            get { return GetPropertyValue<decimal>("CgstTotalAmountLocal"); }
            set { SetPropertyValue<decimal>("CgstTotalAmountLocal", value); }
        }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        [SysaVelModule1Member(ModuleValue.SG)]
        [Country("IN")]
        [CalculatedValue(typeof(IgstTotalAmountCalculator))]
        public decimal IgstTotalAmount
        {
            get { return GetPropertyValue<decimal>("IgstTotalAmount"); }
            set { SetPropertyValue<decimal>("IgstTotalAmount", value); }
        }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        [SysaVelModule1Member(ModuleValue.SG)]
        [Country("IN")]
        [CalculatedValue(typeof(IgstTotalAmountLocalCalculator))]
        public decimal IgstTotalAmountLocal
        {
            get { return GetPropertyValue<decimal>("IgstTotalAmountLocal"); }
            set { SetPropertyValue<decimal>("IgstTotalAmountLocal", value); }
        }

        /// <summary>
        /// Withholding tax on these documents is always treated as payable, and its per-line data
        /// comes from DetailItems.
        /// </summary>
        WTaxType ISupportWTax.WTaxType => WTaxType.Payable;
        IEnumerable<IWTax> ISupportWTax.WTaxDetails => DetailItems;

        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [SysaVelModule2Member(ModuleValue2.WTax)]
        [CalculatedValue(typeof(WTaxTotalAmountCalculator))]
        public decimal WTaxTotalAmount
        {
            get { return _WTaxTotalAmount; }
            set { SetPropertyValue("WTaxTotalAmount", ref _WTaxTotalAmount, value); }
        }
        private decimal _WTaxTotalAmount;

        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [SysaVelModule2Member(ModuleValue2.WTax)]
        [CalculatedValue(typeof(WTaxTotalAmountLocalCalculator))]
        public decimal WTaxTotalAmountLocal
        {
            get { return _WTaxTotalAmountLocal; }
            set { SetPropertyValue("WTaxTotalAmountLocal", ref _WTaxTotalAmountLocal, value); }
        }
        private decimal _WTaxTotalAmountLocal;

        [VisibleInListView(false)]
        [ExcelTemplateMember]
        [ImmediatePostData]
        [XafDisplayName("Non Tax Invoice")]
        [Country("KH")]
        public bool IsNonTaxInvoice
        {
            get { return fIsNonTaxInvoice; }
            set { SetPropertyValue("IsNonTaxInvoice", ref fIsNonTaxInvoice, value); }
        }
        bool fIsNonTaxInvoice;
        /// <summary>
        /// For non-tax-invoice handling, the same detail lines are exposed as taxable detail items.
        /// </summary>
        IEnumerable<ITaxableAccountDetailItem> ISupportNonTaxInvoice.TaxableDetailItems => DetailItems;

        string fDescription;
        [Size(250)]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        [ExcelTemplateMember]
        public string Description
        {
            get
            {
                return fDescription;
            }
            set
            {
                SetPropertyValue("Description", ref fDescription, value);
            }
        }

        string _Notes;
        [VisibleInListView(false)]
        [Size(SizeAttribute.Unlimited)]
        [EditorAlias(EditorAliases.MemoPropertyEditor)]
        public string Notes
        {
            get { return _Notes; }
            set { SetPropertyValue("Notes", ref _Notes, value); }
        }

        /// <summary>
        /// Not editable in the UI. When true, GetObjectStatus appends the Received status text.
        /// </summary>
        bool fIsReceived;
        [ExcelTemplateMember]
        [VisibleInListView(false)]
        [DevExpress.Xpo.DisplayName("Received")]
        [ModelDefault("AllowEdit", "False")]
        public bool IsReceived
        {
            get { return fIsReceived; }
            set
            {
                SetPropertyValue("IsReceived", ref fIsReceived, value);
            }
        }

        /// <summary>
        /// Persisted in the PostDate column and not copied when the document is cloned. OnChanged
        /// resets it to the document date on every interactive date change.
        /// </summary>
        DateTime fPostingDate;
        [Persistent("PostDate")]
        [VisibleInListView(false)]
        [RulePostingPeriod]
        [RuleCutoffDate]
        [ExcelTemplateMember]
        [NonCloneable]
        public DateTime PostingDate
        {
            get 
            { 
                return fPostingDate; 
            }
            set 
            { 
                SetPropertyValue("PostingDate", ref fPostingDate, value);
            }
        }
        /// <summary>
        /// Stored as a date-only database type. It follows the new document date whenever DocDate
        /// changes outside load and save.
        /// </summary>
        DateTime _TaxDate;
        [DbType("date"), RuleTaxableDate]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ExcelTemplateMember]
        [NonCloneable]
        public DateTime TaxDate
        {
            get { return _TaxDate; }
            set { SetPropertyValue("TaxDate", ref _TaxDate, value); }
        }

        /// <summary>
        /// A net total that is not above zero produces only a warning, so such a document can still
        /// be saved.
        /// </summary>
        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        [RuleValueComparison(ValueComparisonType.GreaterThan, 0, ResultType = ValidationResultType.Warning, CustomMessageTemplate = "{DocCode}'s net total amount is zero.")]
        [CalculatedValue(typeof(NetTotalAmountCalculator))]
        public decimal NetTotalAmount
        {
            get { return _NetTotalAmount; }
            set { SetPropertyValue("NetTotalAmount", ref _NetTotalAmount, value); }
        }
        decimal _NetTotalAmount;

        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        [CalculatedValue(typeof(NetTotalAmountLocalCalculator))]
        public decimal NetTotalAmountLocal
        {
            get { return _NetTotalAmountLocal; }
            set { SetPropertyValue("NetTotalAmountLocal", ref _NetTotalAmountLocal, value); }
        }
        decimal _NetTotalAmountLocal;

        /// <summary>
        /// Defaulted in AfterConstruction, then replaced by the supplier's purchaser whenever the
        /// supplier changes.
        /// </summary>
        Purchasers fPurchaser;
        [Persistent("PurchaserId")]
        [ExcelTemplateMember]
        [RuleCompulsorySelectPurchaser]
        public Purchasers Purchaser
        {
            get
            {
                return fPurchaser;
            }
            set
            {
                SetPropertyValue("Purchaser", ref fPurchaser, value);
            }
        }

        Department fDepartment;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Persistent("DepartmentId")]
        [Browsable(false)]
        public Department Department
        {
            get { return fDepartment; }
            set { SetPropertyValue("Department", ref fDepartment, value); }
        }

        CostCentre fCostCentre;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Persistent("CostCentreId")]
        [ExcelTemplateMember]
        [RuleCompulsorySelectCostCentre]
        [DataSourceCriteria("IsActive = True")]
        public CostCentre CostCentre
        {
            get { return fCostCentre; }
            set { SetPropertyValue("CostCentre", ref fCostCentre, value); }
        }

        /// <summary>
        /// Together with FromDoc, this records the document this one was created from. Neither
        /// value is cloned or serialized.
        /// </summary>
        string fFromDocType;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [NonCloneable]
        [Size(20)]
        [SerializationStrategy(SerializeStrategy.NonSerializable)]
        public string FromDocType
        {
            get
            {
                return fFromDocType;
            }
            set
            {
                SetPropertyValue("FromDocType", ref fFromDocType, value);
            }
        }

        Guid fFromDoc;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Persistent("FromDocId")]
        [NonCloneable]
        [SerializationStrategy(SerializeStrategy.NonSerializable)]
        public Guid FromDoc
        {
            get
            {
                return fFromDoc;
            }
            set
            {
                SetPropertyValue("FromDoc", ref fFromDoc, value);
            }
        }

        [VisibleInListView(false)]
        [XafDisplayName("Tax Inclusive")]
        [ImmediatePostData]
        [SysaVelMultipleModuleMember(ModuleValue.MY | ModuleValue.SG | ModuleValue.IN, ModuleValue2.All)]
        [ExcelTemplateMember]
        public bool IsTaxInclusive
        {
            get { return _IsTaxInclusive; }
            set { SetPropertyValue("IsTaxInclusive", ref _IsTaxInclusive, value); }
        }
        bool _IsTaxInclusive;

        /// <summary>
        /// Order matters. Setting Currency runs its setter, which copies the default purchase
        /// rates, and CurrencyRate is then forced back to 1.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // A fresh Id is needed before any GL posting or cleanup, because both key on it.
            Id = Guid.NewGuid();
            Currency = Currencies.GetLocalCurrency(Session);
            CurrencyRate = 1M;
            IsCancelled = false;
            DateTime dt;
            // The chained assignment runs right to left: TaxDate gets the working date first, dt
            // keeps it, and the subclass Date receives it last.
            Date = dt = TaxDate = AppData.WorkingDate;
            PostingDate = dt;
            Purchaser = Purchasers.GetDefault(Session);

            // The rounding account starts from the default interface account for rounding
            // adjustment. Users can change it later.
            RoundingAdjustmentAccount = DefaultInterfaceAccounts.GetDIA(DIAType.RoundingAdjustment, Session);
            Descriptions.SetDefaultDescription(this, nameof(Description));
        }

        /// <summary>
        /// Every cascade below is skipped while the object is loading or saving, so stored values
        /// are never rewritten during those phases.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            if (!IsLoading && !IsSaving)
            {
                // "DocDate" is the property name that a subclass's Date change reports. TaxDate
                // takes the new value and PostingDate copies Date.
                if (propertyName == "DocDate")
                {
                    TaxDate = (DateTime)newValue;
                    PostingDate = Date;

                    // Only the first date change of a saved document is remembered. If a date is
                    // moved from day A to day B and then to day C, DefaultTransactionDate keeps
                    // day A.
                    if (!IsNew && DefaultTransactionDate == DateTime.MinValue)
                        DefaultTransactionDate = (DateTime)oldValue;
                }
                if (propertyName == nameof(Creditor) || propertyName == "DocDate")
                {
                    if (propertyName == nameof(Creditor))
                    {
                        // With no supplier, Currency and Purchaser fall back to the local currency
                        // and the default purchaser. Otherwise both come from the supplier.
                        Currency = Creditor == null ? Currencies.GetLocalCurrency(Session) : Creditor.Currency;
                        Purchaser = Creditor == null ? Purchasers.GetDefault(Session) : Creditor.Purchaser;
                    }
                    // Returning here ends the whole handler, so with no supplier neither a
                    // supplier change nor a date change reaches the rate lookup.
                    if (Creditor == null) return;
                    var isNewObject = Session.IsNewObject(this);
                    // Only unsaved documents get a fresh period rate. Saved documents keep their
                    // stored rate when the date or supplier changes.
                    if (isNewObject)
                    {
                        var currency = Currency;
                        if (currency != null)
                            if (currency.IsForeign)
                                if (Date != DateTime.MinValue)
                                {
                                    // The rate is looked up by the document's own Currency. A
                                    // non-positive result leaves the current rate unchanged.
                                    decimal rate = Currencies.GetPurchaseCurrencyRateByPeriod(Session, Currency.Id, Date);
                                    // A period rate of, say, 3.2 replaces the current rate. A
                                    // lookup result of 0 keeps whatever rate the currency defaults
                                    // set.
                                    if (rate > 0) CurrencyRate = rate;
                                }
                        if (isNewObject)
                            if (propertyName == nameof(Creditor)) Purchaser = Creditor.Purchaser;
                    }
                }
                else if (propertyName == "NetTotalAmount" ||
                        propertyName == "NetTotalAmountLocal" ||
                        propertyName == "IsRounding" ||
                        propertyName == nameof(WTaxTotalAmount) ||
                        propertyName == nameof(WTaxTotalAmountLocal))
                {
                    // DueAmount, DueAmountLocal and the taxable totals are recalculated from other
                    // fields. The UI only refreshes them because these notifications are raised
                    // explicitly.
                    RaisePropertyChangedEvent(nameof(DueAmount));
                    RaisePropertyChangedEvent(nameof(DueAmountLocal));
                    RaisePropertyChangedEvent(nameof(TaxExclusiveTotalAmount));
                    RaisePropertyChangedEvent(nameof(TaxExclusiveTotalAmountLocal));
                }
                else if (propertyName == nameof(ReverseRate))
                {
                    // The reverse rate is turned into a direct rate by reciprocal. For example, a
                    // reverse rate of 0.5 gives a CurrencyRate of 2.
                    if (ReverseRate != 0)
                        CurrencyRate = 1 / ReverseRate;
                }
            }
        }

        /// <summary>
        /// Adds the Received display text to the base status values and joins them with ", ". When
        /// the base list is empty and IsReceived is false, the result is an empty string.
        /// </summary>
        public virtual string GetObjectStatus()
        {
            var statusValues = GetObjectStatusValues();
            if (IsReceived) statusValues.Add(CaptionHelper.GetDisplayText(ObjectStatus.Received));
            return string.Join(", ", statusValues);
        }

        readonly DRCR _DRCR;
        PelriNo.Common.DRCR IAccountDoc.DRCR { get { return _DRCR; } }

        readonly string _JournalType;
        string IAccountDoc.JournalType { get { return _JournalType; } }

        TranxType IAccountDoc.TransactionType => TranxType.AP;

        /// <summary>
        /// The document code and date come from abstract members, so each subclass maps them onto
        /// its own fields.
        /// </summary>
        string IDocBase.DocCode => Code;
        protected abstract string Code { get; set; }

        DateTime IDocDate.DocDate
        {
            get { return Date; }
            set { Date = value; }
        }
        protected abstract DateTime Date { get; set; }

        DateTime IPostingDate.PostingDate
        {
            get { return PostingDate; }
            set { PostingDate = value; }
        }

        Currencies IAccountDoc.Currency => Currency;
        decimal IAccountDoc.CurrencyRate => CurrencyRate;
        bool IAccountDoc.IsCancelled => IsCancelled;
        /// <summary>
        /// The supplier's GL account is the document's control account. It is null when no supplier
        /// is set.
        /// </summary>
        GLAccount IAccountDoc.GLAccount => Creditor == null ? null : Creditor.GLAccount;

        /// <summary>
        /// The concrete detail lines that every detail-based interface member below reads.
        /// </summary>
        [Browsable(false)]
        internal abstract IList<APDocDetail> DetailItems { get; }

        /// <summary>
        /// Sums LocalOneCentsDiff over DetailsCollection from the base class, not over DetailItems.
        /// </summary>
        decimal IAccountDoc.TotalLocalOneCentsDiff => DetailsCollection.Cast<IAccountDetailItem>().Sum(o => o.LocalOneCentsDiff);

        Guid IGLPostingHistory.GetGLPostingDocumentId() => Id;

        Project IMasterProject.Project => Project;
        /// <summary>
        /// ToArray hands callers a snapshot array. Adding to or removing from it does not touch the
        /// document's own detail collection.
        /// </summary>
        IList<IDetailProject> IMasterProject.Details => DetailItems.ToArray();

        CostCentre IMasterCostCentre.CostCentre => CostCentre;
        IList<IDetailCostCentre> IMasterCostCentre.Details => DetailItems.ToArray();

        /// <summary>
        /// By default the rounding source account is the supplier's GL account. Subclasses can
        /// change this by overriding GetRoundingFromAccount.
        /// </summary>
        GLAccount ICashRounding.FromAccount => GetRoundingFromAccount();

        [Country("MY;BN;SG;KH")]
        public GLAccount RoundingAdjustmentAccount
        {
            get { return _RoundingAdjustmentAccount; }
            set { SetPropertyValue("RoundingAdjustmentAccount", ref _RoundingAdjustmentAccount, value); }
        }
        GLAccount _RoundingAdjustmentAccount;

        protected virtual GLAccount GetRoundingFromAccount()
        {
            return Creditor == null ? null : Creditor.GLAccount;
        }

        /// <summary>
        /// The attribute passes the expression IIf(IsRounding, NetTotalAmount, 0) to
        /// RoundingAdjustmentCalculator, which produces the stored value.
        /// </summary>
        [XafDisplayName("Rounding Adj")]
        [ModelDefault("AllowEdit", "false")]
        [Country("MY;BN;SG;KH")]
        [CalculatedValue(typeof(RoundingAdjustmentCalculator), "IIf(IsRounding, NetTotalAmount, 0)")]
        public decimal RoundingAdjustment
        {
            get { return _RoundingAdjustment; }
            set { SetPropertyValue("RoundingAdjustment", ref _RoundingAdjustment, value); }
        }
        decimal _RoundingAdjustment;

        /// <summary>
        /// The local amount is RoundingAdjustment times CurrencyRate. For example, 0.05 at a rate
        /// of 3 gives 0.15.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [CalculatedValue(typeof(CurrencyCalculator), "RoundingAdjustment * CurrencyRate")]
        [Country("MY;BN;SG;KH")]
        public decimal RoundingAdjustmentLocal
        {
            get { return _RoundingAdjustmentLocal; }
            set { SetPropertyValue("RoundingAdjustmentLocal", ref _RoundingAdjustmentLocal, value); }
        }
        decimal _RoundingAdjustmentLocal;

        /// <summary>
        /// The getter rounds the withholding total to two places, away from zero, while the alias
        /// used in criteria subtracts it as stored. For example, net 100.00, rounding 0.02 and
        /// withholding 2.345 give 100.02 - 2.35 = 97.67.
        /// </summary>
        [PersistentAlias("NetTotalAmount+RoundingAdjustment-WTaxTotalAmount")]
        public decimal DueAmount
        {
            get
            {
                return NetTotalAmount + RoundingAdjustment - Math.Round(WTaxTotalAmount, 2, MidpointRounding.AwayFromZero);
            }
        }

        [PersistentAlias("NetTotalAmountLocal+RoundingAdjustmentLocal-WTaxTotalAmountLocal")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public decimal DueAmountLocal
        {
            get
            {
                // The local figure also adds the per-line one-cent differences, so it can differ
                // from the alias expression, which has no such term.
                var oneCentsTotal = DetailsCollection.Cast<IAccountDetailItem>().Sum(o => o.LocalOneCentsDiff);
                return NetTotalAmountLocal + oneCentsTotal + RoundingAdjustmentLocal - Math.Round(WTaxTotalAmountLocal, 2, MidpointRounding.AwayFromZero);
            }
        }

        /// <summary>
        /// Cash rounding works from the net total before withholding tax.
        /// </summary>
        decimal ICashRounding.BaseTotalAmount => NetTotalAmount;

        [ImmediatePostData]
        [ExcelTemplateMember]
        [XafDisplayName("Rounding")]
        [Country("MY;BN;SG;KH")]
        public bool IsRounding
        {
            get { return _IsRounding; }
            set { SetPropertyValue("IsRounding", ref _IsRounding, value); }
        }
        bool _IsRounding;

        /// <summary>
        /// The GL detail description is built from the descriptions of all detail lines.
        /// </summary>
        string IGLPostingDetailDescription.DetailDescription => GLPostingHelper.GetDetailDescription(DetailItems.Select(o => o.Description));

        IEnumerable<IAccountDetailItem> IGLPosting.DetailItems => DetailItems;
        /// <summary>
        /// Forwards to a protected virtual hook, which does nothing by default. Subclasses override
        /// it to add extra posting items.
        /// </summary>
        void IGLPosting.OnCollectGLPostingItems(CollectGLPostingItemsArguments args)
        {
            OnCollectGLPostingItems(args);
        }
        protected virtual void OnCollectGLPostingItems(CollectGLPostingItemsArguments args) { }

        /// <summary>
        /// Batch e-mail addresses the supplier and uses the document code.
        /// </summary>
        ICompany ISupportBatchEmail.Company => Creditor;
        string ISupportBatchEmail.Code => Code;

        IEnumerable<IAccountDetailItem> ISupportOneCentsDiff.DetailsCollection
        {
            get { return DetailsCollection.Cast<IAccountDetailItem>(); }
        }

        /// <summary>
        /// Held only in memory and not persisted.
        /// </summary>
        [NonPersistent]
        public Guid RecurID { get; set; }

        [VisibleInListView(false)]
        [SysaVelModule2Member(ModuleValue2.WTax)]
        [ImmediatePostData]
        [XafDisplayName("Self Borne W/Tax")]
        [Country("MY")]
        [Appearance("SelfBearWTax_Hide", "HasSelfBearWTax = False", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Hide)]
        public bool IsSelfBearWTax
        {
            get { return fIsSelfBearWTax; }
            set { SetPropertyValue("IsSelfBearWTax", ref fIsSelfBearWTax, value); }
        }
        bool fIsSelfBearWTax;

        /// <summary>
        /// Reading this property has a side effect. When no detail line carries the withholding
        /// code "ROYALTY-10%", or there are no lines, IsSelfBearWTax is reset to false. The
        /// appearance rule on IsSelfBearWTax reads this property, so displaying the form can clear
        /// the flag.
        /// </summary>
        [Country("MY")]
        public bool HasSelfBearWTax
        {
            get 
            {
                var returnValue = false;
                if (DetailItems.Any())
                    returnValue = DetailItems.Where(a => ((IWTax)a).WTaxCode != null && ((IWTax)a).WTaxCode.Code == "ROYALTY-10%").Any();

                if (!returnValue)
                    IsSelfBearWTax = false;

                return returnValue;
            }
        }
    }
}
