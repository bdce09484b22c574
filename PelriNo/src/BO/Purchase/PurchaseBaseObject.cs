/*
 * Abstract persistent base for purchase documents. It holds a creditor, currency and exchange
 * rates, project, location and purchaser, plus the header totals that detail-driven calculators
 * fill in. Subclasses supply the detail list, the inventory detail items and the name of their
 * document-date property, and many interface members here simply re-expose those through casts or
 * type filters. Edits flow through OnChanged: choosing a creditor resets currency and rates, a
 * reverse rate sets CurrencyRate to its inverse, a document-date change is copied into TaxDate,
 * and total changes re-announce the derived due and tax-exclusive amounts. Saving posts the
 * document to stock when it is a stock document, deleting removes its stock postings and
 * DocumentInfo rows, and the audit properties read from the lazily loaded DocumentInfo collection.
 */
using System;
using System.Linq;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;

using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Xpo;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Utils;
using DevExpress.Xpo.DB.Helpers;

using PelriNo.Attributes;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Attributes;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.BO.WTax;
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.BO.Inventory;
using PelriNo.BO.Purchase;
using PelriNo.BO.Sales;
using PelriNo.BO.Stock;
using PelriNo.BO.Others;
using PelriNo.ValidationRules;
using PelriNo.Calculators;
using PelriNo.Calculators.MasterCalculators;

namespace PelriNo.BO.Purchase
{
    /// <summary>
    /// NonPersistent on an XPO class means it gets no table of its own, and its members are stored
    /// with each concrete subclass. The Appearance rule paints every view item red while
    /// IsCancelled is true.
    /// </summary>
    [NonPersistent, ExpandObjectMembers(ExpandObjectMembers.Always), UserDefaultValue("Project", "Project"), UserDefaultValue("StockLocation", "Location")]
    [Appearance("HighlightCancelledPurchaseObject", FontColor = "Red", Criteria = "IsCancelled = True", TargetItems = "*")]
    [CopyAlias("StkDocHeader"), CopyMemberAlias("Title", "P_Title")]
    public abstract class PurchaseBaseObject :
        XPBaseObject,
            ITaxInclusive,
            IObjectStatus,
            IMultiCurrency,
            IInventoryDoc,
            IMasterObject,
            ICashRounding,
            ITaxDate,
            ISupportWTax,
            IPrintedControl,
            INotifyMessage,
            IStockBundleMasterObject,
            ICalculatable,
            ISupportProjectHeader,
            IIsPurchaseType,
            INegativeStockControl,
            ISupportNonTaxInvoice,
            ISupportMasterDiscount,
            ISupportStockLastPrices,
            IStockPostingDoc,
            ISupportOneCentsDiff,
            ISelfBearWTax,
            INegativeBatchNoControl
    {
        /// <summary>
        /// XPO calls this constructor when it loads existing rows as well as for new objects, so
        /// defaults for new documents belong in AfterConstruction, not here.
        /// </summary>
        protected PurchaseBaseObject(Session session) : base(session) { }
        /// <summary>
        /// Runs only when a new document is created, not when one is loaded. It seeds identity,
        /// local currency at rate 1, a default title and the rounding account, then lets the base
        /// class finish.
        /// </summary>
        public override void AfterConstruction()
        {
            // Set explicitly so Id is non-empty from the start. The DocumentInfo filter and the
            // guard in OnDeleting both key on this value.
            Id = Guid.NewGuid();
            Currency = Currencies.GetLocalCurrency(Session);
            // A local-currency document converts one to one, so local amounts equal document
            // amounts until a creditor or user changes the rate.
            CurrencyRate = 1;
            Descriptions.SetDefaultDescription(this, "Title");
            // Seeds the rounding adjustment account from the default interface accounts of this
            // session. The user may still change it afterwards.
            RoundingAdjustmentAccount = DefaultInterfaceAccounts.GetDIA(DIAType.RoundingAdjustment, Session);
            base.AfterConstruction();
        }
        /// <summary>
        /// Posting happens only when the helper reports this object as the root of its save and the
        /// object is not marked for deletion. Nested or deleting saves post nothing.
        /// </summary>
        protected override void OnSaving()
        {
            if (ObjectSpaceHelper.IsRoot(this) && !Session.IsObjectMarkedDeleted(this))
            {
                // Only subclasses that also implement IStockDocBase post stock. Other purchase
                // documents pass straight to the base save.
                if (this is IStockDocBase) StockPostingHelper.PostDoc(Session, this as IStockDocBase);
            }
            base.OnSaving();
        }
        protected override void OnSaved()
        {
            // The collection is reloaded only if something has already built it. It then re-reads
            // the rows for this Id, so the audit properties below show the stored values, not the
            // ones cached before the save.
            if (_DocumentInfo != null) _DocumentInfo.Reload();
            base.OnSaved();
        }
        protected override void OnDeleting()
        {
            // Stock postings recorded under this document's Id are cleared before the document
            // itself goes, for stock documents only.
            if (this is IStockDocBase) StockPostingHelper.CleanUpByDocId(Session, Id);
            if (Id != Guid.Empty)
            {
                // Deleting the collection deletes each DocumentInfo row whose DocumentId matches
                // this document. An empty Id keys nothing, so that case is skipped.
                Session.Delete(DocumentInfo);
            }
            base.OnDeleting();
        }
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            // The guard keeps values read from the database, or written back during saving, from
            // triggering the cascades below. Only edits on a live object reach them.
            if (!IsLoading && !IsSaving)
            {
                if (propertyName == nameof(Creditor))
                {
                    // Picking a creditor copies its currency and that currency's default purchase
                    // rate and reverse rate, replacing any rate entered earlier.
                    if (Creditor != null)
                    {
                        Currency = Creditor.Currency;
                        CurrencyRate = Creditor.Currency.DefaultPurchaseRate;
                        ReverseRate = Creditor.Currency.DefaultPurchaseReverseRate;
                    }
                    else
                    {
                        // Clearing the creditor falls back to local currency at rate 1.
                        // ReverseRate keeps its last value.
                        Currency = Currencies.GetLocalCurrency(Session);
                        CurrencyRate = 1;
                    }
                }
                else if (propertyName == nameof(NetTotalAmount) || propertyName == nameof(NetTotalAmountLocal) || propertyName == nameof(IsRounding) || propertyName == nameof(WTaxTotalAmount) || propertyName == nameof(WTaxTotalAmountLocal))
                {
                    // DueAmount and DueAmountLocal are computed getters with no setter, so nothing
                    // else raises their change events. Re-announcing them, along with the
                    // tax-exclusive totals, makes bound views refresh whenever one of their inputs
                    // changes.
                    RaisePropertyChangedEvent(nameof(DueAmount));
                    RaisePropertyChangedEvent(nameof(DueAmountLocal));
                    RaisePropertyChangedEvent(nameof(TaxExclusiveTotalAmount));
                    RaisePropertyChangedEvent(nameof(TaxExclusiveTotalAmountLocal));
                }
                else if (propertyName == DocDatePropertyName && newValue != null)
                {
                    // DocDatePropertyName comes from the subclass. Every non-null change to that
                    // date overwrites TaxDate, including a tax date the user set by hand earlier.
                    TaxDate = (DateTime)newValue;
                }
                else if (propertyName == nameof(ReverseRate))
                {
                    // The two rates are kept inverse to each other. For example, ReverseRate 4
                    // gives CurrencyRate 0.25. The zero check guards the division, and the setter
                    // already drops values of zero or less.
                    if (ReverseRate != 0m) CurrencyRate = 1 / ReverseRate;
                }
            }
            base.OnChanged(propertyName, oldValue, newValue);
        }
        [NonPersistent, Browsable(false)]
        public bool IsNew
        {
            get
            {
                // True until the first save commits this object to the database.
                return Session.IsNewObject(this);
            }
        }
        Guid fId;
        /// <summary>
        /// Key(true) marks Id as the primary key, which XPO can generate itself. AfterConstruction
        /// assigns it anyway, so the value exists before the first save.
        /// </summary>
        [Key(true), VisibleInDetailView(false), VisibleInListView(false)]
        public Guid Id
        {
            get
            {
                return fId;
            }
            set
            {
                SetPropertyValue(nameof(Id), ref fId, value);
            }
        }
        private DateTime _TaxDate;
        /// <summary>
        /// Stored as a date without time. NonCloneable keeps a copied document from carrying over
        /// the source's tax date.
        /// </summary>
        [DbType("date"), RuleTaxableDate, VisibleInListView(false), VisibleInDetailView(false), ExcelTemplateMember, NonCloneable]
        public DateTime TaxDate
        {
            get
            {
                return _TaxDate;
            }
            set
            {
                SetPropertyValue(nameof(TaxDate), ref _TaxDate, value);
            }
        }
        Creditors fCreditor;
        /// <summary>
        /// ImmediatePostData sends the selection to the object as soon as the user picks it, so the
        /// currency cascade in OnChanged shows at once.
        /// </summary>
        [Persistent("CreditorId"), VisibleInListView(true), ImmediatePostData, XafDisplayName("Creditor"), ExcelTemplateMember, LookupEditorMode(LookupEditorMode.Search), CopyAlias("Creditor")]
        public Creditors Creditor
        {
            get
            {
                return fCreditor;
            }
            set
            {
                SetPropertyValue(nameof(Creditor), ref fCreditor, value);
            }
        }
        string fTitle;
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor"), VisibleInListView(false)]
        public string Title
        {
            get
            {
                return fTitle;
            }
            set
            {
                SetPropertyValue(nameof(Title), ref fTitle, value);
            }
        }
        decimal fTaxTotalAmount;
        /// <summary>
        /// Read-only in the UI. The named calculator fills the value, and the backing field only
        /// stores it.
        /// </summary>
        [VisibleInDetailView(true), VisibleInListView(false), ModelDefault("AllowEdit", "false"), Appearance("TaxTotalAmount", Enabled = false), SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.VAT), CalculatedValue(typeof(InventoryTaxTotalAmountCalculator))]
        public decimal TaxTotalAmount
        {
            get
            {
                return fTaxTotalAmount;
            }
            set
            {
                SetPropertyValue(nameof(TaxTotalAmount), ref fTaxTotalAmount, value);
            }
        }
        decimal fTaxTotalAmountLocal;
        /// <summary>
        /// Local-currency counterpart of TaxTotalAmount, filled by its own calculator rather than
        /// derived here from CurrencyRate.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false), ModelDefault("AllowEdit", "false"), Appearance("TaxTotalAmountLocal", Enabled = false), SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.VAT), CalculatedValue(typeof(InventoryTaxTotalAmountLocalCalculator))]
        public decimal TaxTotalAmountLocal
        {
            get
            {
                return fTaxTotalAmountLocal;
            }
            set
            {
                SetPropertyValue(nameof(TaxTotalAmountLocal), ref fTaxTotalAmountLocal, value);
            }
        }
        /// <summary>
        /// These six totals keep their value through XPO's name-keyed storage instead of a backing
        /// field, so the string passed in must match the property name exactly. They come in
        /// document and local-currency pairs.
        /// </summary>
        [VisibleInDetailView(false), ModelDefault("AllowEdit", "false"), VisibleInListView(false), SysaVelModule1Member(ModuleValue.GST), Country("IN"), CalculatedValue(typeof(InventorySgstTotalAmountCalculator))]
        public decimal SgstTotalAmount
        {
            get { return GetPropertyValue<decimal>("SgstTotalAmount"); }
            set { SetPropertyValue("SgstTotalAmount", value); }
        }
        [VisibleInDetailView(false), ModelDefault("AllowEdit", "false"), VisibleInListView(false), SysaVelModule1Member(ModuleValue.GST), Country("IN"), CalculatedValue(typeof(InventorySgstTotalAmountLocalCalculator))]
        public decimal SgstTotalAmountLocal
        {
            get { return GetPropertyValue<decimal>("SgstTotalAmountLocal"); }
            set { SetPropertyValue("SgstTotalAmountLocal", value); }
        }
        [VisibleInDetailView(false), ModelDefault("AllowEdit", "false"), VisibleInListView(false), SysaVelModule1Member(ModuleValue.GST), Country("IN"), CalculatedValue(typeof(InventoryCgstTotalAmountCalculator))]
        public decimal CgstTotalAmount
        {
            get { return GetPropertyValue<decimal>("CgstTotalAmount"); }
            set { SetPropertyValue("CgstTotalAmount", value); }
        }
        [VisibleInDetailView(false), ModelDefault("AllowEdit", "false"), VisibleInListView(false), SysaVelModule1Member(ModuleValue.GST), Country("IN"), CalculatedValue(typeof(InventoryCgstTotalAmountLocalCalculator))]
        public decimal CgstTotalAmountLocal
        {
            get { return GetPropertyValue<decimal>("CgstTotalAmountLocal"); }
            set { SetPropertyValue("CgstTotalAmountLocal", value); }
        }
        [VisibleInDetailView(false), ModelDefault("AllowEdit", "false"), VisibleInListView(false), SysaVelModule1Member(ModuleValue.GST), Country("IN"), CalculatedValue(typeof(InventoryIgstTotalAmountCalculator))]
        public decimal IgstTotalAmount
        {
            get { return GetPropertyValue<decimal>("IgstTotalAmount"); }
            set { SetPropertyValue("IgstTotalAmount", value); }
        }
        [VisibleInDetailView(false), ModelDefault("AllowEdit", "false"), VisibleInListView(false), SysaVelModule1Member(ModuleValue.GST), Country("IN"), CalculatedValue(typeof(InventoryIgstTotalAmountLocalCalculator))]
        public decimal IgstTotalAmountLocal
        {
            get { return GetPropertyValue<decimal>("IgstTotalAmountLocal"); }
            set { SetPropertyValue("IgstTotalAmountLocal", value); }
        }
        /// <summary>
        /// Withholding tax on a purchase is always of the payable type.
        /// </summary>
        WTaxType ISupportWTax.WTaxType
        {
            get
            {
                return WTaxType.Payable;
            }
        }
        IEnumerable<IWTax> ISupportWTax.WTaxDetails
        {
            // Every detail line is exposed as IWTax. Cast fails with InvalidCastException at the
            // first line that does not implement it.
            get
            {
                return DetailsCollection.Cast<IWTax>();
            }
        }
        decimal fWTaxTotalAmount;
        /// <summary>
        /// Filled by the withholding tax calculator. Changes to it re-announce DueAmount through
        /// OnChanged.
        /// </summary>
        [VisibleInDetailView(false), ModelDefault("AllowEdit", "false"), VisibleInListView(true), SysaVelModule2Member(ModuleValue2.WTax), CalculatedValue(typeof(InventoryWTaxTotalAmountCalculator))]
        public decimal WTaxTotalAmount
        {
            get
            {
                return fWTaxTotalAmount;
            }
            set
            {
                SetPropertyValue(nameof(WTaxTotalAmount), ref fWTaxTotalAmount, value);
            }
        }
        decimal fWTaxTotalAmountLocal;
        [VisibleInDetailView(false), ModelDefault("AllowEdit", "false"), SysaVelModule2Member(ModuleValue2.WTax), CalculatedValue(typeof(InventoryWTaxTotalAmountLocalCalculator))]
        public decimal WTaxTotalAmountLocal
        {
            get
            {
                return fWTaxTotalAmountLocal;
            }
            set
            {
                SetPropertyValue(nameof(WTaxTotalAmountLocal), ref fWTaxTotalAmountLocal, value);
            }
        }
        decimal _SubtotalAmount;
        /// <summary>
        /// Calculated subtotal kept next to the net and tax totals. It is hidden in detail views
        /// and cannot be edited.
        /// </summary>
        [VisibleInDetailView(false), ModelDefault("AllowEdit", "false"), CalculatedValue(typeof(InventorySubtotalAmountCalculator))]
        public decimal SubtotalAmount
        {
            get { return _SubtotalAmount; }
            set { SetPropertyValue(nameof(SubtotalAmount), ref _SubtotalAmount, value); }
        }
        decimal _SubtotalAmountLocal;
        [VisibleInDetailView(false), ModelDefault("AllowEdit", "false"), CalculatedValue(typeof(InventorySubtotalAmountLocalCalculator))]
        public decimal SubtotalAmountLocal
        {
            get { return _SubtotalAmountLocal; }
            set { SetPropertyValue(nameof(SubtotalAmountLocal), ref _SubtotalAmountLocal, value); }
        }
        Project fProject;
        /// <summary>
        /// ImmediatePostData plus the DataSourceCriteria mean only active projects can be picked,
        /// and the choice posts at once. RuleCompulsorySelectProject governs whether a project is
        /// required.
        /// </summary>
        [Persistent("ProjectId"), VisibleInListView(false), ImmediatePostData, ExcelTemplateMember, RuleCompulsorySelectProject, DataSourceCriteria("IsActive = True")]
        public Project Project
        {
            get
            {
                return fProject;
            }
            set
            {
                SetPropertyValue(nameof(Project), ref fProject, value);
            }
        }
        Department fDepartment;
        [Persistent("DepartmentId"), VisibleInListView(false), Browsable(false)]
        public Department Department
        {
            get
            {
                return fDepartment;
            }
            set
            {
                SetPropertyValue(nameof(Department), ref fDepartment, value);
            }
        }
        StockLocations fStockLocation;
        [Persistent("StockLocationId"), VisibleInListView(false), ExcelTemplateMember, RuleCompulsorySelectLocation]
        public StockLocations StockLocation
        {
            get
            {
                return fStockLocation;
            }
            set
            {
                SetPropertyValue(nameof(StockLocation), ref fStockLocation, value);
            }
        }
        private Currencies _Currency;
        /// <summary>
        /// The Creditor cascade in OnChanged assigns this. With no creditor it holds the local
        /// currency.
        /// </summary>
        [Persistent("CurrencyId"), ExcelTemplateMember(NumberFormat = "N8")]
        public Currencies Currency
        {
            get
            {
                return _Currency;
            }
            set
            {
                SetPropertyValue(nameof(Currency), ref _Currency, value);
            }
        }
        decimal fCurrencyRate;
        /// <summary>
        /// Editable only for a foreign currency that does not use a reverse rate. Otherwise the
        /// field is disabled and is set by AfterConstruction, the Creditor cascade or ReverseRate.
        /// </summary>
        [ModelDefault("DisplayFormat", "N8"), ModelDefault("EditMask", "N8"), Appearance("DisableCurrencyRate", Enabled = false, Criteria = "Currency Is Null Or Currency.IsForeign = False Or Currency.ReverseRate = True"), VisibleInListView(false), ExcelTemplateMember, SysaVelModule1Member(ModuleValue.MultiCurrency), EditorAlias("SysaVelGetLatestExchangeRateEditor")]
        public decimal CurrencyRate
        {
            get
            {
                return fCurrencyRate;
            }
            set
            {
                SetPropertyValue(nameof(CurrencyRate), ref fCurrencyRate, value);
            }
        }
        decimal fReverseRate;
        /// <summary>
        /// Visible only for a foreign currency flagged ReverseRate, which is the case where
        /// CurrencyRate is disabled. The user types the reverse rate and CurrencyRate follows
        /// through OnChanged.
        /// </summary>
        [ImmediatePostData, VisibleInListView(false), Appearance("ReverseRate", Visibility = ViewItemVisibility.Hide, Criteria = "Currency Is Null Or Currency.IsForeign = False Or (Currency.IsForeign = True And Currency.ReverseRate = False)"), SysaVelModule1Member(ModuleValue.MultiCurrency), ModelDefault("DisplayFormat", "N8"), ModelDefault("EditMask", "N8"), ExcelTemplateMember(NumberFormat = "N8")]
        public decimal ReverseRate
        {
            get
            {
                return fReverseRate;
            }
            set
            {
                // Values of zero or less are silently ignored. The previous rate stays, and
                // OnChanged never sees a divisor of zero from here.
                if (value <= 0m) return;
                SetPropertyValue(nameof(ReverseRate), ref fReverseRate, value);
            }
        }
        decimal fTotalAmount;
        /// <summary>
        /// Document-currency total, calculator-filled and hidden from both views. Its local
        /// counterpart further down is the one shown in detail views.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false), ModelDefault("AllowEdit", "false"), CalculatedValue(typeof(InventoryTotalAmountCalculator))]
        public decimal TotalAmount
        {
            get
            {
                return fTotalAmount;
            }
            set
            {
                SetPropertyValue(nameof(TotalAmount), ref fTotalAmount, value);
            }
        }
        decimal fTotalAmountLocal;
        [VisibleInListView(false), ModelDefault("AllowEdit", "false"), CalculatedValue(typeof(InventoryTotalAmountLocalCalculator))]
        public decimal TotalAmountLocal
        {
            get
            {
                return fTotalAmountLocal;
            }
            set
            {
                SetPropertyValue(nameof(TotalAmountLocal), ref fTotalAmountLocal, value);
            }
        }
        string fDiscount;
        /// <summary>
        /// Free text of at most 20 characters, entered by the user. The two amount properties below
        /// are separate stored values that the user cannot edit.
        /// </summary>
        [Size(20), VisibleInListView(false), XafDisplayName("Disc")]
        public string Discount
        {
            get
            {
                return fDiscount;
            }
            set
            {
                SetPropertyValue(nameof(Discount), ref fDiscount, value);
            }
        }
        decimal fDiscountAmount;
        [VisibleInListView(false), ModelDefault("AllowEdit", "false"), XafDisplayName("Disc Amt"), ToolTip("Total discount amount")]
        public decimal DiscountAmount
        {
            get
            {
                return fDiscountAmount;
            }
            set
            {
                SetPropertyValue(nameof(DiscountAmount), ref fDiscountAmount, value);
            }
        }
        decimal fDiscountAmountLocal;
        [VisibleInListView(false), ModelDefault("AllowEdit", "false"), XafDisplayName("Disc AmtL"), ToolTip("Total discount amount local")]
        public decimal DiscountAmountLocal
        {
            get
            {
                return fDiscountAmountLocal;
            }
            set
            {
                SetPropertyValue(nameof(DiscountAmountLocal), ref fDiscountAmountLocal, value);
            }
        }
        decimal fNetTotalAmount;
        /// <summary>
        /// Changes here re-announce DueAmount and the tax-exclusive totals through OnChanged. It is
        /// also the base amount the cash-rounding interface works from.
        /// </summary>
        [VisibleInListView(false), ModelDefault("AllowEdit", "false"), CalculatedValue(typeof(InventoryNetTotalAmountCalculator))]
        public decimal NetTotalAmount
        {
            get
            {
                return fNetTotalAmount;
            }
            set
            {
                SetPropertyValue(nameof(NetTotalAmount), ref fNetTotalAmount, value);
            }
        }
        decimal fNetTotalAmountLocal;
        [VisibleInListView(false), ModelDefault("AllowEdit", "false"), CalculatedValue(typeof(InventoryNetTotalAmountLocalCalculator))]
        public decimal NetTotalAmountLocal
        {
            get
            {
                return fNetTotalAmountLocal;
            }
            set
            {
                SetPropertyValue(nameof(NetTotalAmountLocal), ref fNetTotalAmountLocal, value);
            }
        }

        /// <summary>
        /// The backing field name differs from the property name. SetPropertyValue uses
        /// nameof(TaxExclusiveTotalAmount), so change events carry the property's name.
        /// </summary>
        decimal _TaxableTotalAmount;
        [ModelDefault("AllowEdit", "false"), SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.VAT), XafDisplayName("Taxable Amt"), CalculatedValue(typeof(InventoryTotalTaxExclusiveTotalAmountCalculator))]
        public decimal TaxExclusiveTotalAmount
        {
            get { return _TaxableTotalAmount; }
            set { SetPropertyValue(nameof(TaxExclusiveTotalAmount), ref _TaxableTotalAmount, value); }
        }
        decimal _TaxableTotalAmountLocal;
        [ModelDefault("AllowEdit", "false"), SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.VAT), XafDisplayName("Taxable Amt Local"), CalculatedValue(typeof(InventoryTotalTaxExclusiveTotalAmountLocalCalculator))]
        public decimal TaxExclusiveTotalAmountLocal
        {
            get { return _TaxableTotalAmountLocal; }
            set { SetPropertyValue(nameof(TaxExclusiveTotalAmountLocal), ref _TaxableTotalAmountLocal, value); }
        }


        bool fIsCancelled;
        /// <summary>
        /// When true, the class-level Appearance turns the whole view red and GetObjectStatus
        /// reports the cancelled caption.
        /// </summary>
        [ExcelTemplateMember, VisibleInListView(false)]
        public bool IsCancelled
        {
            get
            {
                return fIsCancelled;
            }
            set
            {
                SetPropertyValue(nameof(IsCancelled), ref fIsCancelled, value);
            }
        }

        string _Notes;
        [VisibleInListView(false), Size(SizeAttribute.Unlimited), EditorAlias(EditorAliases.MemoPropertyEditor)]
        public string Notes
        {
            get
            {
                return _Notes;
            }
            set
            {
                SetPropertyValue(nameof(Notes), ref _Notes, value);
            }
        }

        Purchasers fPurchaser;
        [Persistent("PurchaserId"), ExcelTemplateMember, DataSourceCriteria("IsActive = True"), RuleCompulsorySelectPurchaser]
        public Purchasers Purchaser
        {
            get
            {
                return fPurchaser;
            }
            set
            {
                SetPropertyValue(nameof(Purchaser), ref fPurchaser, value);
            }
        }
        /// <summary>
        /// Always true, so print control applies to every purchase document.
        /// </summary>
        [NonPersistent, Browsable(false)]
        public bool AllowPrintControl
        {
            get
            {
                return true;
            }
        }
        public string FirstCreatedUser
        {
            get
            {
                // Reads only the first DocumentInfo row. The result is null when no row exists or
                // that row has no first-created user.
                var firstCreated = DocumentInfo.Select((o) => o.FirstCreatedUser).FirstOrDefault();
                if (firstCreated == null) return null;
                return firstCreated.UserName;
            }
        }
        public DateTime? FirstCreatedDate
        {
            get
            {
                // The cast to DateTime? makes an empty collection yield null rather than
                // DateTime.MinValue. LastModifiedDate below works the same way.
                var firstCreated = DocumentInfo.Select((o) => (DateTime?)o.FirstCreatedDate).FirstOrDefault();
                return firstCreated;
            }
        }
        public string LastModifiedUser
        {
            get
            {
                // Same rule as FirstCreatedUser, applied to the last-modified user of the first
                // row.
                var lastCreated = DocumentInfo.Select((o) => o.LastModifiedUser).FirstOrDefault();
                if (lastCreated == null) return null;
                return lastCreated.UserName;
            }
        }
        public DateTime? LastModifiedDate
        {
            get
            {
                var lastCreated = DocumentInfo.Select((o) => (DateTime?)o.LastModifiedDate).FirstOrDefault();
                return lastCreated;
            }
        }
        public int PrintCount
        {
            get
            {
                // Yields 0 when the document has no DocumentInfo row yet.
                return DocumentInfo.Select((o) => o.PrintCount).FirstOrDefault();
            }
        }
        XPCollection<DocumentInfo> _DocumentInfo;
        [CollectionOperationSet(AllowAdd = false, AllowRemove = false), VisibleInListView(false), VisibleInDetailView(false), Aggregated, NonCloneable]
        public XPCollection<DocumentInfo> DocumentInfo
        {
            get
            {
                // Built once, filtered on DocumentId equal to Id at first access. It is safe to
                // build early because AfterConstruction has already fixed Id.
                if (_DocumentInfo == null)
                    _DocumentInfo = new XPCollection<DocumentInfo>(Session, new BinaryOperator("DocumentId", Id));

                return _DocumentInfo;
            }
        }
        XPCollection<AttachmentLink> _Files;
        [Aggregated]
        public XPCollection<AttachmentLink> Files
        {
            get
            {
                if (_Files == null)
                {
                    // Built once per instance. Aggregated means attachment links are treated as
                    // owned by this document.
                    _Files = new AttachmentCollection(this);
                }

                return _Files;
            }
        }
        /// <summary>
        /// Virtual so subclasses can report other statuses. This version returns the localized
        /// Cancelled caption, or an empty string when not cancelled.
        /// </summary>
        public virtual string GetObjectStatus()
        {
            var display = CaptionHelper.GetDisplayText(ObjectStatus.Cancelled);
            return (IsCancelled ? display : string.Empty);
        }
        private bool _IsTaxInclusive;
        [VisibleInListView(false), ImmediatePostData, ExcelTemplateMember, DevExpress.Xpo.DisplayName("Tax Inclusive"), SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.VAT)]
        public bool IsTaxInclusive
        {
            get { return _IsTaxInclusive; }
            set { SetPropertyValue(nameof(IsTaxInclusive), ref _IsTaxInclusive, value); }
        }

        /// <summary>
        /// The interface member forwards to the abstract method each time, so every read asks the
        /// subclass for a fresh array.
        /// </summary>
        IInventoryDetailItem[] IInventoryDoc.DetailItems => GetInventoryDetailItems();
        protected abstract IInventoryDetailItem[] GetInventoryDetailItems();

        /// <summary>
        /// OfType skips detail items that don't implement the batch interface instead of failing,
        /// unlike the Cast calls elsewhere in this class.
        /// </summary>
        IEnumerable<INegativeBatchNoItem> INegativeBatchNoControl.StockBatchNoItems => GetInventoryDetailItems().OfType<INegativeBatchNoItem>();
        GLAccount ICashRounding.FromAccount => GetRoundingFromAccount();
        GLAccount _RoundingAdjustmentAccount;
        [Country("MY;BN;SG;KH")]
        public GLAccount RoundingAdjustmentAccount
        {
            get
            {
                return _RoundingAdjustmentAccount;
            }
            set
            {
                SetPropertyValue(nameof(RoundingAdjustmentAccount), ref _RoundingAdjustmentAccount, value);
            }
        }
        /// <summary>
        /// Rounding is booked from the creditor's GL account, and there is none without a creditor.
        /// It is virtual so a subclass can choose another account.
        /// </summary>
        protected virtual GLAccount GetRoundingFromAccount()
        {
            if (Creditor != null) return Creditor.GLAccount;
            return null;
        }

        decimal _RoundingAdjustment;
        /// <summary>
        /// The calculator is configured with IIf(IsRounding, NetTotalAmount, 0), so with rounding
        /// switched off its input is 0.
        /// </summary>
        [ModelDefault("AllowEdit", "false"), XafDisplayName("Rounding Adj"), CalculatedValue(typeof(RoundingAdjustmentCalculator), "IIf(IsRounding, NetTotalAmount, 0)"), Country("MY;BN;SG;KH")]
        public decimal RoundingAdjustment
        {
            get { return _RoundingAdjustment; }
            set { SetPropertyValue(nameof(RoundingAdjustment), ref _RoundingAdjustment, value); }
        }
        decimal _RoundingAdjustmentLocal;
        /// <summary>
        /// Configured as RoundingAdjustment * CurrencyRate. For example, an adjustment of 0.05 at
        /// rate 4.2 gives 0.21 in local currency.
        /// </summary>
        [ModelDefault("AllowEdit", "false"), VisibleInListView(false), VisibleInDetailView(false), CalculatedValue(typeof(CurrencyCalculator), "RoundingAdjustment * CurrencyRate"), Country("MY;BN;SG;KH")]
        public decimal RoundingAdjustmentLocal
        {
            get { return _RoundingAdjustmentLocal; }
            set { SetPropertyValue(nameof(RoundingAdjustmentLocal), ref _RoundingAdjustmentLocal, value); }
        }

        [PersistentAlias("NetTotalAmount+RoundingAdjustment-WTaxTotalAmount")]
        public decimal DueAmount => NetTotalAmount + RoundingAdjustment - Math.Round(WTaxTotalAmount, 2, MidpointRounding.AwayFromZero);
        [PersistentAlias("NetTotalAmountLocal+RoundingAdjustmentLocal-WTaxTotalAmountLocal"), VisibleInDetailView(false), VisibleInListView(false)]
        public decimal DueAmountLocal => NetTotalAmountLocal + RoundingAdjustmentLocal - Math.Round(WTaxTotalAmountLocal, 2, MidpointRounding.AwayFromZero);

        /// <summary>
        /// Cash rounding works from the net total before withholding tax is deducted.
        /// </summary>
        decimal ICashRounding.BaseTotalAmount => NetTotalAmount;
        bool _IsRounding;
        /// <summary>
        /// ImmediatePostData lets OnChanged re-announce the due amounts as soon as the box is
        /// toggled.
        /// </summary>
        [ImmediatePostData, ExcelTemplateMember, XafDisplayName("Rounding"), Country("MY;BN;SG;KH")]
        public bool IsRounding
        {
            get { return _IsRounding; }
            set { SetPropertyValue(nameof(IsRounding), ref _IsRounding, value); }
        }
        IList IMasterObject.DetailsCollection => DetailsCollection;
        [NonPersistent, EditorAlias("SysaVelLabelPropertyEditor"), VisibleInDetailView(false), VisibleInListView(false), Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
        public string Message { get; set; }

        bool ICalculatable.CanRecalculate()
        {
            // Recalculation is never blocked for purchase documents.
            return true;
        }
        IEnumerable<IXPSimpleObject> ICalculatable.GetObjectsToCalculate()
        {
            List<IXPSimpleObject> objs = new List<IXPSimpleObject>();
            // Detail lines come first in Pos order, and the header is added last, so any header
            // calculation runs after every line has been calculated. Each detail must implement
            // IPosition for the Cast to succeed.
            objs.AddRange(DetailsCollection.Cast<IPosition>().OrderBy((IPosition dtl) => dtl.Pos).Cast<IXPSimpleObject>());
            objs.Add(this);
            return objs;
        }

        /// <summary>
        /// Each subclass names its own document-date property. OnChanged compares against it to
        /// keep TaxDate in step.
        /// </summary>
        protected abstract string DocDatePropertyName { get; }
        /// <summary>
        /// The subclass's detail lines. Several interface members above expose this same list
        /// through casts or type filters.
        /// </summary>
        protected abstract IList DetailsCollection { get; }

        /// <summary>
        /// Negative-stock checks identify the document by the same Id that stock postings and
        /// DocumentInfo use.
        /// </summary>
        Guid INegativeStockControl.DocumentId => Id;
        IEnumerable<INegativeStockControlItem> INegativeStockControl.StockControlItems => GetInventoryDetailItems().OfType<INegativeStockControlItem>();
        bool fIsNonTaxInvoice;
        [VisibleInListView(false), ExcelTemplateMember, ImmediatePostData, XafDisplayName("Non Tax Invoice"), Country("KH")]
        public bool IsNonTaxInvoice { get => fIsNonTaxInvoice; set => SetPropertyValue(nameof(IsNonTaxInvoice), ref fIsNonTaxInvoice, value); }
        IEnumerable<ITaxableAccountDetailItem> ISupportNonTaxInvoice.TaxableDetailItems => GetInventoryDetailItems().OfType<ITaxableAccountDetailItem>();

        /// <summary>
        /// Every detail is cast to IAccountDetailItem, so a line that lacks it fails when the
        /// sequence is enumerated.
        /// </summary>
        IEnumerable<IAccountDetailItem> ISupportOneCentsDiff.DetailsCollection => DetailsCollection.Cast<IAccountDetailItem>();
        [NonPersistent]
        public Guid RecurID { get; set; }
        public IInventoryDetailItem[] DetailItems => GetInventoryDetailItems();

        bool fIsSelfBearWTax;
        /// <summary>
        /// Hidden whenever HasSelfBearWTax is false, so the flag can only be set when a qualifying
        /// detail exists.
        /// </summary>
        [VisibleInListView(false), SysaVelModule2Member(ModuleValue2.WTax), ImmediatePostData, XafDisplayName("Self Borne W/Tax"), Country("MY"), Appearance("SelfBearWTax_Hide", Criteria = "HasSelfBearWTax = False", Visibility = ViewItemVisibility.Hide)]
        public bool IsSelfBearWTax { get => fIsSelfBearWTax; set => SetPropertyValue(nameof(IsSelfBearWTax), ref fIsSelfBearWTax, value); }
        [Country("MY")]
        public bool HasSelfBearWTax
        {
            get
            {
                bool anyWTax = false;
                // True only if some detail's withholding tax code is exactly "ROYALTY-10%". Each
                // item is read through IWTax, and an empty list stays false.
                if (this.DetailItems.Any()) anyWTax = this.DetailItems.Where(a => ((IWTax)a).WTaxCode != null && ((IWTax)a).WTaxCode.Code == "ROYALTY-10%").Any();
                // Reading this property has a side effect: when no line qualifies, it clears
                // IsSelfBearWTax, so evaluating the Appearance criterion also resets the flag.
                if (!anyWTax) IsSelfBearWTax = false;
                return anyWTax;
            }
        }
    }
}
