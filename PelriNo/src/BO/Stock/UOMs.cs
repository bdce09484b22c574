/*
 * Stores one unit of measure for a stock item as an XPO record that XAF shows as a detail of its
 * Stocks master. Each unit carries a conversion rate, prices, discounts and a barcode. When the
 * unit is flagged as base, OnChanged copies certain edits onto the owning Stocks object. Price and
 * cost lookups fall back to the stock's own price times the rate when the unit's value is zero,
 * then convert by a currency rate. Whether other records reference the unit is checked once per
 * instance and cached, and that cached value decides whether Rate can be edited.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using PelriNo.Helpers;
using PelriNo.Attributes;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using PelriNo.Common;
using PelriNo.ValidationRules;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.ConditionalAppearance;
using PelriNo.Interfaces;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Stock
{
    /// <summary>
    /// Two uniqueness rules apply to Stock plus UOMCode: one on save, and one only when UOMCode is
    /// non-empty. Imports match a unit by the stock's code together with the UOM code, and rows
    /// whose IsBaseUOM is true are drawn in bold.
    /// </summary>
    [DefaultProperty("UOMCode")]
    [RuleCombinationOfPropertiesIsUnique("Unique Stock UOM Code", DefaultContexts.Save, "Stock,UOMCode")]
    [DefaultListViewOptions(true, NewItemRowPosition.None)]
    [MasterMember("Stock")]
    [FriendlyKeyProperty("UOMCode")]
    [SecondaryFriendlyKeyProperty("Id")]
    [VisibleInReports(true)]
    [ProcessCurrentObject(false)]
    [RuleCombinationOfPropertiesIsUnique("Stock,UOMCode", TargetCriteria = "Not IsNullOrEmpty(UOMCode)", CustomMessageTemplate = "UOM Code must be unique.")]
    [RuleObjectNotInUse("Stocks;StockUOMLinks;StockBundles;StockSalesPriceHistory;StockPurchasePriceHistory;StockTransactions")]
    [ImportCompoundKey("Stock.StockCode,UOMCode")]
    [ExcelImportCompoundKey("Stock.StockCode=@Stock,UOMCode=@UOM")]
    [SecondaryExcelImportCompoundKey("StockBundle", "Stock.StockCode=@SubItem,UOMCode=@UOM")]
    [ShowInReportKey("Id")]
    [SalesPermissions("Navigate;Read")]
    [PurchasePermissions("Navigate;Read")]
    [ManagerPermissions("Navigate;Read")]
    [AppearanceAttribute("BoldBaseUOM", FontStyle = FontStyle.Bold, Criteria = "IsBaseUOM = True", TargetItems = "*")]

    public class UOMs : XPBaseObject, IMergable,IMergableShouldSkip, IPosition, IMasterDetailObject, ISupportZoomInMaster, ISupportGroupFooter
    {
        public UOMs(Session session) : base(session)
        {
        }

        public const string CURRENT_STOCK_ACTIVE_UOM = "Stock = '@This.Stock' And IsActive = True";

        bool _IsActive;
        string _BarCode;

        Guid fId;
        Stocks fStock;
        string fUOMCode;
        decimal fRate;
        string fDescription;
        Decimal fSalesPrice;
        Decimal fPurchasePrice;
        string fSalesDiscount;
        string fPurchaseDiscount;
        bool fIsBaseUOM;
        bool fIsBatchBaseUOM;
        Decimal fMinSalesPrice;
        Decimal fMaxSalesPrice;
        Decimal fMinPurchasePrice;
        Decimal fMaxPurchasePrice;
        /// <summary>
        /// The cached result of CheckIsUOMInUse, valid only once _IsChecked is true.
        /// </summary>
        bool _IsUOMInUse;
        int _Pos;
        private bool fIsECProduct;
        /// <summary>
        /// Set on the first read of IsUOMInUse and never cleared here, so later reads return the
        /// result of that first database check.
        /// </summary>
        bool _IsChecked = false;
        /// <summary>
        /// Runs for newly created objects and assigns a fresh Guid key. Setting IsActive here
        /// triggers OnChanged, but nothing is copied to the stock because IsBaseUOM is still false.
        /// </summary>
        public override void AfterConstruction()
        {
            IsActive = true;
            Id = Guid.NewGuid();
            base.AfterConstruction();
        }

        /// <summary>
        /// Uses the unit's SalesPrice, or the stock's ListPrice times Rate when SalesPrice is zero.
        /// For example, with SalesPrice 0, ListPrice 10 and Rate 12 the base is 120, and a
        /// currencyRate of 4 gives 30 at the SalesPricePrecision setting (default 2). A
        /// currencyRate of zero or less skips the conversion. A zero price with no Stock returns 0.
        /// </summary>
        public decimal GetStandardPrice(decimal currencyRate)
        {
            decimal BaseCost = SalesPrice;
            if ((BaseCost == decimal.Zero) && (Stock != null))
                BaseCost = Stock.ListPrice * Rate;
            if (currencyRate > decimal.Zero)
            {
                BaseCost = AdjustmentHelper.RoundUp(BaseCost / currencyRate, BO.Maint.SystemData.GetSystemData<int>(Session, "SalesPricePrecision", 2), MidpointRounding.AwayFromZero);
            }
            return BaseCost;
        }

        /// <summary>
        /// Mirrors GetStandardPrice for cost, falling back to Stock.PurchasePrice times Rate and
        /// rounding with the PurchasePricePrecision setting (default 2).
        /// </summary>
        public decimal GetStandardCost(decimal currencyRate)
        {
            decimal BaseCost = PurchasePrice;
            if ((BaseCost == decimal.Zero) && (Stock != null))
                BaseCost = Stock.PurchasePrice * Rate;
            if (currencyRate > decimal.Zero)
            {
                BaseCost = AdjustmentHelper.RoundUp(BaseCost / currencyRate, BO.Maint.SystemData.GetSystemData<int>(Session, "PurchasePricePrecision", 2), MidpointRounding.AwayFromZero);
            }
            return BaseCost;
        }

        /// <summary>
        /// Passes the names of every referencing table to ValidationHelper.ObjectInUseBy. A
        /// non-empty result means at least one reference exists, and a null or empty result means
        /// none.
        /// </summary>
        bool CheckIsUOMInUse()
        {
            string[] objectInUseBy = new[]
                {
                    "CashPurchaseDetails", "CashSalesDetails",
                    "DeliveryOrderDetails", "GoodsReceivedNoteDetails",
                    "PurchaseDNDetails", "PurchaseInvoiceDetails",
                    "PurchaseReturnDetails", "PurchaseOrderDetails",
                    "PurchaseRequisitionDetails", "QuotationDetails",
                    "SalesOrderDetails", "PurchaseTransferLink",
                    "SalesCNDetails", "SalesDNDetails",
                    "SalesInvoiceDetails", "SalesTransferLink",
                    "SOTOPOTransferLink", "StockAdjustmentDetails",
                    "StockAssembly", "StockAssemblyDetail",
                    "StockDisassembly", "StockDisassemblyDetail",
                    "StockInDetails", "StockOBDetails",
                    "StockOutDetails", "StockPurchasePriceHistory",
                    "StockSalesPriceHistory", "StockTakeAdjustmentDetails",
                    "StockTakeDetails", "StockTransferDetails",
                    "StockTransferInDetails", "StockTransferLink",
                    "StockTransferOutDetails", "StockUOMLinks", "StockBundles", "StockBOMDetail",
                    "DebtorPricingRules","FreeGiftJournal"
                };
            string result = ValidationHelper.ObjectInUseBy(Session, this, objectInUseBy);

            if (!string.IsNullOrEmpty(result))
                return true;

            return false;
        }

        /// <summary>
        /// The base call runs first so normal change tracking happens before mirroring. Setting
        /// IsBaseUOM to true copies nothing by itself, because IsBaseUOM is not one of the names
        /// SyncWithStock handles. Only later edits of the mapped properties flow to the stock.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            if ((IsBaseUOM) && (Stock != null))
            {
                SyncWithStock(propertyName);
            }
        }

        /// <summary>
        /// At most one stock field is written per change. SalesPrice maps to ListPrice and
        /// MinSalesPrice maps to MinPrice. Rate, Description, MaxSalesPrice and the purchase price
        /// limits are not mirrored.
        /// </summary>
        void SyncWithStock(string propertyName)
        {
            #region SyncWithStock

            if (propertyName == nameof(UOMCode))
                Stock.UOMCode = UOMCode;
            else
            if (propertyName == nameof(BarCode))
                Stock.BarCode = BarCode;
            else
            if (propertyName == nameof(SalesPrice))
                Stock.ListPrice = SalesPrice;
            else
            if (propertyName == nameof(PurchasePrice))
                Stock.PurchasePrice = PurchasePrice;
            else
            if (propertyName == nameof(SalesDiscount))
                Stock.SalesDiscount = SalesDiscount;
            else
            if (propertyName == nameof(PurchaseDiscount))
                Stock.PurchaseDiscount = PurchaseDiscount;
            else
            if (propertyName == nameof(MinSalesPrice))
                Stock.MinPrice = MinSalesPrice;
            #endregion SyncWithStock
        }

        [Key(autoGenerate: true), VisibleInListView(false), VisibleInDetailView(false)]
        public Guid Id
        {
            get => fId;
            set => SetPropertyValue("Id", ref fId, value);
        }

        /// <summary>
        /// The lookup offers only active, non-bundled stocks, and the value is stored in the
        /// StockId column. The user cannot edit it, and a change posts to the server at once so
        /// dependent UI refreshes.
        /// </summary>
        [DataSourceCriteria("IsActive And IsBundled = False")]
        [Association("UOMsReferencesStocks"), VisibleInListView(false), VisibleInDetailView(true)]
        [Persistent("StockId"), ModelDefault("AllowEdit", "False"), ImmediatePostData]
        public Stocks Stock
        {
            get => fStock;
            set => SetPropertyValue("Stock", ref fStock, value);
        }

        [Size(50)]
        [SerializationKey]
        [VisibleInListView(true), VisibleInLookupListView(true), DisplayName("UOM Code")]
        public string UOMCode
        {
            get => fUOMCode;
            set => SetPropertyValue("UOMCode", ref fUOMCode, value);
        }

        /// <summary>
        /// Must be unique across all units only when non-empty, so many units may leave BarCode
        /// blank.
        /// </summary>
        [RuleUniqueValue(TargetCriteria = "Not IsNullOrEmpty(BarCode)"), VisibleInListView(true)]
        public string BarCode
        {
            get => _BarCode;
            set => SetPropertyValue(nameof(BarCode), ref _BarCode, value);
        }

        /// <summary>
        /// Multiplies the stock's price in GetStandardPrice and GetStandardCost, and validation
        /// requires it to be greater than zero. The appearance rule locks it for the base unit or a
        /// unit in use; evaluating that rule reads IsUOMInUse and so may trigger the database
        /// check.
        /// </summary>
        [RuleValueComparison(ValueComparisonType.GreaterThan, 0)]
        [AppearanceAttribute("Rate", Enabled =false, FontColor = "Gray", Criteria = "IsBaseUOM || IsUOMInUse")]
        [EditorAlias("QtyPropertyEditor")]
        public Decimal Rate
        {
            get => fRate;
            set => SetPropertyValue("Rate", ref fRate, value);
        }

        public string Description
        {
            get => fDescription;
            set => SetPropertyValue("Description", ref fDescription, value);
        }

        [EditorAlias("PricePropertyEditor")]
        public Decimal SalesPrice
        {
            get => fSalesPrice;
            set => SetPropertyValue("SalesPrice", ref fSalesPrice, value);
        }

        [EditorAlias("PricePropertyEditor"), UnitCostMember]
        public Decimal PurchasePrice
        {
            get => fPurchasePrice;
            set => SetPropertyValue("PurchasePrice", ref fPurchasePrice, value);
        }

        [Size(20)]
        public string SalesDiscount
        {
            get => fSalesDiscount;
            set => SetPropertyValue("SalesDiscount", ref fSalesDiscount, value);
        }

        [Size(20)]
        public string PurchaseDiscount
        {
            get => fPurchaseDiscount;
            set => SetPropertyValue("PurchaseDiscount", ref fPurchaseDiscount, value);
        }

        [VisibleInListView(false), DisplayName("Base UOM")]
        public bool IsBaseUOM
        {
            get => fIsBaseUOM;
            set => SetPropertyValue("IsBaseUOM", ref fIsBaseUOM, value);
        }

        [VisibleInListView(false), DisplayName("Batch Base UOM")]
        public bool IsBatchBaseUOM
        {
            get => fIsBatchBaseUOM;
            set => SetPropertyValue("IsBatchBaseUOM", ref fIsBatchBaseUOM, value);
        }

        [EditorAlias("PricePropertyEditor")]
        public Decimal MinSalesPrice
        {
            get => fMinSalesPrice;
            set => SetPropertyValue("MinSalesPrice", ref fMinSalesPrice, value);
        }

        [VisibleInListView(false), EditorAlias("PricePropertyEditor")]
        public Decimal MaxSalesPrice
        {
            get => fMaxSalesPrice;
            set => SetPropertyValue("MaxSalesPrice", ref fMaxSalesPrice, value);
        }

        [EditorAlias("PricePropertyEditor"), UnitCostMember, VisibleInListView(false)]
        public Decimal MinPurchasePrice
        {
            get => fMinPurchasePrice;
            set => SetPropertyValue("MinPurchasePrice", ref fMinPurchasePrice, value);
        }

        [EditorAlias("PricePropertyEditor"), UnitCostMember, VisibleInListView(false)]
        public Decimal MaxPurchasePrice
        {
            get => fMaxPurchasePrice;
            set => SetPropertyValue("MaxPurchasePrice", ref fMaxPurchasePrice, value);
        }

        [DisplayName("Active"), ImmediatePostData]
        public bool IsActive
        {
            get => _IsActive;
            set => SetPropertyValue("IsActive", ref _IsActive, value);
        }

        /// <summary>
        /// Computed lazily: the first read runs CheckIsUOMInUse, and later reads return the cached
        /// flag.
        /// </summary>
        [Browsable(false)]
        public bool IsUOMInUse
        {
            get
            {
                if (!_IsChecked)
                {
                    _IsUOMInUse = CheckIsUOMInUse();
                    _IsChecked = true;
                }
                return _IsUOMInUse;
            }
        }

        /// <summary>
        /// For merging, the unit is identified by UOMCode, and its name is Description.
        /// </summary>
        string IMergable.Code => UOMCode;

        string IMergable.Name => Description;

        #region IMergableShouldSkip
        /// <summary>
        /// Skips only the Stocks table during a merge, matched case-insensitively, so "STOCKS" is
        /// skipped too.
        /// </summary>
        bool IMergableShouldSkip.ShouldSkip(string tableName)
        {
            return string.Equals(tableName,nameof(Stocks),StringComparison.InvariantCultureIgnoreCase);
        }
        #endregion

        [VisibleInListView(false), VisibleInDetailView(false)]
        public int Pos
        {
            get => _Pos;
            set => SetPropertyValue("Pos", ref _Pos, value);
        }

        [VisibleInDetailView(false), VisibleInListView(false), XafDisplayName("E-Commerce Product")]
        public bool IsECProduct
        {
            get => fIsECProduct;
            set => SetPropertyValue(nameof(IsECProduct), ref fIsECProduct, value);
        }

        #region Association 
        /// <summary>
        /// These history collections are aggregated, so XPO deletes their rows with this unit.
        /// NonCloneable keeps them out of copies.
        /// </summary>
        [Association("StockSalesPriceHistoryReferencesUOMs", typeof(Inventory.StockSalesPriceHistory)), Aggregated]
        [VisibleInDetailView(false), NonCloneable]
        public XPCollection<Inventory.StockSalesPriceHistory> StockSalesPriceHistory => GetCollection<Inventory.StockSalesPriceHistory>(nameof(StockSalesPriceHistory));

        [Association("StockPurchasePriceHistoryReferencesUOMs", typeof(Inventory.StockPurchasePriceHistory)), Aggregated]
        [VisibleInDetailView(false), NonCloneable]
        public XPCollection<Inventory.StockPurchasePriceHistory> StockPurchasePriceHistory => GetCollection<Inventory.StockPurchasePriceHistory>(nameof(StockPurchasePriceHistory));

        [Association("StockEntriesPriceHistoryReferencesUOMs", typeof(Inventory.StockEntriesPriceHistory)), Aggregated]
        [VisibleInDetailView(false), NonCloneable]
        public XPCollection<Inventory.StockEntriesPriceHistory> StockEntriesPriceHistory => GetCollection<Inventory.StockEntriesPriceHistory>(nameof(StockEntriesPriceHistory));
        #endregion Association

        #region IMasterDetailObject 
        /// <summary>
        /// The setter casts the value, so any master object that is not a Stocks instance sets
        /// Stock to null.
        /// </summary>
        IMasterObject IMasterDetailObject.MasterObject { get => Stock; set => Stock = value as Stocks; }
        #endregion IMasterDetailObject 

        #region IZoomInMaster
        /// <summary>
        /// Gives the owning stock as the object to open when zooming into the master.
        /// </summary>
        [Browsable(false)]
        public object ZoomInObject => Stock;
        #endregion
    }
}
