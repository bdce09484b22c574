/*
 * A persistent XPO line item of a stock transfer document, with one row per stocked item moved,
 * holding its stock, unit, quantity, price, packing breakdown, batch and serial data. It
 * implements many interfaces so that stock posting, batch, bundle, negative-stock and location
 * code can read the line. Most of those interfaces take their document and locations from the
 * parent StockTransfer and use Price as the unit price. Packing entry drives quantity through
 * OnChanged: choosing PackingUOM copies its rate into PackingQty, and any change to PackingQty or
 * Packing sets Qty to their product. Several read-only getters recompute packing figures with
 * session queries over the stock's active UOMs, except while the object is loading, saving or
 * invalidated.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.BatchNumber;
using PelriNo.BO.Inventory;
using PelriNo.BO.Maint;
using PelriNo.Calculators;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using PelriNo.ValidationRules;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Stock
{
    /// <summary>
    /// Appearance rules grey out and lock Stock and UOM on sub-item rows, and show every field in
    /// bold green on bundled rows.
    /// </summary>
    [ProcessCurrentObject(true)]
    [RuleStockHsnRequired(StockHsnTargetModule.StocksModule)]
    [CopyAliasAttribute("StkDocDtl")]
    [Appearance("SubItem_Disabled", "IsSubItem = True", TargetItems = "Stock;UOM", Enabled = false, FontColor = "Gray")]
    [Appearance("Bundled_Green", "IsBundled = True", TargetItems = "*", FontColor = "Green", FontStyle = FontStyle.Bold)]

    public class StockTransferDetails : XPBaseObject, IPosition, IStockTransactionItem, IStockItemDescription, IMasterDetailObject, ISerialNumber, ISerialNumberStockTransferDetail
        , INumbering, INegativeStockControlItem, ISupportZoomIn, IStockDetailWithUOM, IBatchNo, INegativeBatchNoItem, IStockBundle, IStockEntriesItem, ISupportGroupFooter, IPackingUOMStock, IPackingUOM,
        IStockTransferLocation, IStockInExcelImport, ISupportStockLastPrices
    {
        /// <summary>
        /// XPO needs this session-bound constructor. Defaults go in AfterConstruction, which XPO
        /// runs for newly created objects but not for loaded ones.
        /// </summary>
        public StockTransferDetails(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            // The primary key is assigned when the object is created, so the line already has an
            // Id before its first save.
            Id = Guid.NewGuid();
            // IsBundled is nullable. New rows start at false rather than null, although the
            // IStockBundle view also treats null as false.
            IsBundled = false;
            base.AfterConstruction();
        }
        #region Interfaces

        /// <summary>
        /// Every transfer line posts as StockIn. The unit price read and written through this
        /// interface is Price itself.
        /// </summary>
        StockPostingType IStockTransactionItem.PostingType { get { return StockPostingType.StockIn; } }
        decimal IStockTransactionItem.UnitPrice { get => Price; set { Price = value; } }
        Stocks IStockItemDescription.Stock => Stock;
        string IStockItemDescription.Description => Description;
        /// <summary>
        /// The setter casts with "as", so assigning a master that is not a StockTransfers leaves
        /// StockTransfer null.
        /// </summary>
        IMasterObject IMasterDetailObject.MasterObject { get => StockTransfer; set => StockTransfer = value as StockTransfers; }
        [VisibleInDetailView(false), VisibleInListView(false)]
        IDocBase ISerialNumber.Doc => StockTransfer;
        #endregion
        #region StockInOutSerialNoType StockType
        /// <summary>
        /// Hidden from both views and locked, so StockType is only set by code.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Appearance("StockType", Enabled = false)]
        public StockInOutSerialNoType StockType { get => _StockType; set => SetPropertyValue(nameof(StockType), ref _StockType, value); }
        #endregion
        #region delayed SerialNumberInfo 
        /// <summary>
        /// Delayed loading means this unlimited-size text is fetched from the database only when
        /// first read, not with the rest of the row.
        /// </summary>
        [Size(SizeAttribute.Unlimited)]
        [Delayed(true)]
        [Appearance("SerialNumber", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.SerialNo)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public string SerialNumber { get => GetDelayedPropertyValue<string>(nameof(SerialNumber)); set => SetDelayedPropertyValue<string>(nameof(SerialNumber), value); }
        [Size(SizeAttribute.Unlimited)]
        [Appearance("SerialNumberRef1", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.SerialNo)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public string SerialNumberRef1 { get => GetDelayedPropertyValue<string>(nameof(SerialNumberRef1)); set => SetDelayedPropertyValue<string>(nameof(SerialNumberRef1), value); }
        [Size(SizeAttribute.Unlimited)]
        [Appearance("SerialNumberRef2", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.SerialNo)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public string SerialNumberRef2 { get => GetDelayedPropertyValue<string>(nameof(SerialNumberRef2)); set => SetDelayedPropertyValue<string>(nameof(SerialNumberRef2), value); }
        #endregion
        #region SerialNumberRange  string for view detail
        /// <summary>
        /// Expands the stored SerialNumber text with SerialNumberStringHelper and joins the result
        /// with commas. Returns an empty string when nothing is stored.
        /// </summary>
        [NonPersistent, SysaVelModule1Member(ModuleValue.SerialNo)]
        [VisibleInListView(false), VisibleInDetailView(false)]

        public string SerialNumberRange
        {
            get
            {
                if (!string.IsNullOrEmpty(SerialNumber))
                {
                    var SerialNos = SerialNumberStringHelper.GetSerialNumbersRange(SerialNumber);
                    return string.Join(",", SerialNos);
                }
                return "";
            }
        }
        #endregion

        #region string property to show in SerialNo in Grid
        /// <summary>
        /// The grid column shows "Yes" when serial numbers are stored and stays blank otherwise.
        /// The getter always derives its text from SerialNumber, so a value passed to the setter
        /// goes to XPO change tracking but is not read back.
        /// </summary>
        [NonPersistent, SysaVelModule1Member(ModuleValue.SerialNo)]
        [ImmediatePostData]
        [DisplayName("Serial No")]
        [EditorAlias("SysaVelSerialNumberEditor")]
        public String SerialNoCol
        {
            get
            {
                if (!string.IsNullOrEmpty(SerialNumber))
                    return "Yes";
                return "";
            }
            set
            {
                SetPropertyValue<string>(nameof(SerialNoCol), value);
            }
        }
        #endregion
        #region StockBatchNumber StockBatchNumbers
        /// <summary>
        /// Negative-stock checks treat the parent's source location and this line's Qty as the
        /// outgoing movement. Both interface members require StockTransfer to be set.
        /// </summary>
        StockLocations INegativeStockControlItem.StockLocation => StockTransfer.StockLocation;
        decimal INegativeStockControlItem.StockOutQty => Qty;

        /// <summary>
        /// Batch is required on save only when IsBatchNoRequired is true. It is disabled until a
        /// stock that uses batch numbers is chosen, and its lookup is filtered by
        /// StockBatchNumberCriteria. NonCloneable keeps copies of the line from carrying the batch
        /// over.
        /// </summary>
        [SysaVelModule2Member(ModuleValue2.BatchNo), RuleRequiredField("StockTransferDetails_StockBatchNumber_Required", DefaultContexts.Save, TargetCriteria = "IsBatchNoRequired")]
        [ImmediatePostData]
        [NonCloneable]
        [DataSourceCriteriaProperty("StockBatchNumberCriteria")]
        [Appearance("StockBatchNumber", Enabled = false, Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False")]
        [Persistent("StockBatchNumberId")]
        [ExcelTemplateMember]
        [DisplayName("Batch No")]
        [EditorAlias("StockBatchNumberPropertyEditor")]
        public StockBatchNumbers StockBatchNumber { get => fStockBatchNumber; set => SetPropertyValue(nameof(StockBatchNumber), ref fStockBatchNumber, value); }
        /// <summary>
        /// Rebuilt on every read from the session and the current Stock, so the batch lookup
        /// follows stock changes.
        /// </summary>
        [Browsable(false)]
        public CriteriaOperator StockBatchNumberCriteria
        {
            get => StockBatchNumberHelper.GetStockBatchNumberCriteria(Session, this.Stock);
        }
        /// <summary>
        /// Held only in memory and set without change notification. It is false on every freshly
        /// loaded or created object until something assigns it.
        /// </summary>
        [NonPersistent]
        [ImmediatePostData]
        [Browsable(false)]
        public bool IsBatchNoRequired
        {
            get => _IsBatchNoRequired;
            set => _IsBatchNoRequired = value;
        }
        #endregion
        #region IBatchNo
        [VisibleInListView(false), VisibleInDetailView(false)]
        IDocBase IBatchNo.Doc => StockTransfer;
        #endregion
        #region ISupportZoomIn
        /// <summary>
        /// Zoom-in opens the parent transfer by its Id, which needs StockTransfer to be set.
        /// </summary>
        string ISupportZoomIn.ZoomInObjectKey => this.StockTransfer.Id.ToString();
        #endregion

        #region Interface IStockDetailWithUOM
        decimal IStockDetailWithUOM.UnitPrice => Price;
        #endregion
        #region bool? IsBundled
        [VisibleInListView(false), VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        public bool? IsBundled
        {
            get => _IsBundled; set => SetPropertyValue(nameof(IsBundled), ref _IsBundled, value);
        }
        #endregion
        #region bool IsSubItem
        [VisibleInListView(false), VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        public bool IsSubItem
        {
            get => _IsSubItem; set => SetPropertyValue(nameof(IsSubItem), ref _IsSubItem, value);
        }
        #endregion
        #region Guid BundledTransactionId
        [Browsable(false)]
        public Guid BundledTransactionId
        {
            get => _BundledTransactionId; set => SetPropertyValue(nameof(BundledTransactionId), ref _BundledTransactionId, value);
        }
        #endregion
        #region Interface IStockBundle
        /// <summary>
        /// A null IsBundled counts as not bundled.
        /// </summary>
        bool IStockBundle.IsBundled => IsBundled.HasValue == false ? false : IsBundled.Value;
        decimal IStockBundle.UnitPrice { get => Price; set { Price = value; } }
        #endregion
        #region IStockEntriesItem
        Stocks IStockEntriesItem.Stock => Stock;
        UOMs IStockEntriesItem.UOM { get => UOM; set => UOM = value; }
        decimal IStockEntriesItem.Price { get => Price; set => Price = value; }
        IDocBase IStockEntriesItem.Doc => StockTransfer;

        /// <summary>
        /// Lines from this document are tagged with the STT price type when stock entries read
        /// their prices.
        /// </summary>
        StockEntriesPriceType IStockEntriesItem.PriceType => StockEntriesPriceType.STT;
        #endregion
        #region IStockTransferLocation
        /// <summary>
        /// Goods move from the parent's StockLocation to its ToStockLocation. The line has no
        /// location of its own.
        /// </summary>
        StockLocations IStockTransferLocation.FromStockLocation => StockTransfer.StockLocation;
        StockLocations IStockTransferLocation.ToStockLocation => StockTransfer.ToStockLocation;
        #endregion
        #region Properties
        #region PackingUOM1 decimal
        /// <summary>
        /// A stored count of whole highest-UOM units. Outside load and save, the getter returns a
        /// freshly computed value instead.
        /// </summary>
        [ModelDefault("AllowEdit", "False"), VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [DbType("decimal(28,2)")]
        [XafDisplayName("P UOM 1")]
        public decimal PackingUOM1
        {
            get
            {
                // While loading, saving or invalidated, only the stored field is returned, so the
                // database receives the last value assigned, not the recomputed one. Otherwise
                // each read runs the queries in GetDisplayPacking and returns their result
                // whenever it differs, without writing it to the field.
                if (!this.IsInvalidated && (!this.IsSaving && !this.IsLoading))
                {
                    var d = GetDisplayPacking(1);
                    if (d != fPackingUOM1) return d;
                }
                return fPackingUOM1;
            }
            set => SetPropertyValue(nameof(PackingUOM1), ref fPackingUOM1, value);
        }
        #endregion
        #region PackingUOM2 decimal
        [ModelDefault("AllowEdit", "False"), VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [DbType("decimal(28,2)")]
        [XafDisplayName("P UOM 2")]
        public decimal PackingUOM2
        {
            get
            {
                // Same pattern as PackingUOM1, but for the remainder in base units (slot 2 of
                // GetDisplayPacking).
                if (!this.IsInvalidated && (!this.IsSaving && !this.IsLoading))
                {
                    var d = GetDisplayPacking(2);
                    if (d != fPackingUOM2) return d;
                }
                return fPackingUOM2;
            }
            set => SetPropertyValue(nameof(PackingUOM2), ref fPackingUOM2, value);
        }
        #endregion
        #region HighestUOM
        [ModelDefault("AllowEdit", "False"), VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [XafDisplayName("Highest UOM Code")]
        public string HighestUOM
        {
            get
            {
                if (!this.IsInvalidated && (!this.IsSaving && !this.IsLoading))
                {
                    // Picks the code of the active UOM with the largest Rate for this stock. The
                    // result is null when the stock has no active units.
                    var d = (from a in this.Session.Query<UOMs>() where a.Stock == this.Stock && a.IsActive == true orderby a.Rate descending select a.UOMCode).FirstOrDefault();
                    if (d != fHighestPackingUOM) return d;
                }
                return fHighestPackingUOM;
            }
            set => SetPropertyValue("HighestPackingUOM", ref fHighestPackingUOM, value);
        }
        #endregion
        #region DisplayPackingUOM1
        [ModelDefault("AllowEdit", "False"), SysaVelModule3Member(ModuleValue3.StockProperty4)]
        [XafDisplayName("Packing UOM 1")]
        [NonPersistent]
        public string DisplayPackingUOM1
        {
            get
            {
                // The cast drops any fraction. For example, PackingUOM1 3 with highest unit code
                // BOX shows "3 BOX", and zero shows nothing.
                if (PackingUOM1 > 0) return ((int)PackingUOM1) + " " + HighestUOM;
                return "";
            }
        }
        #endregion
        #region DisplayPackingUOM2
        [ModelDefault("AllowEdit", "False"), SysaVelModule3Member(ModuleValue3.StockProperty4)]
        [XafDisplayName("Packing UOM")]
        [NonPersistent]
        public string DisplayPackingUOM2
        {
            get
            {
                // Needs the stock's BaseUOM whenever a stock is set and PackingUOM2 is positive.
                if (PackingUOM2 > 0) return ((int)PackingUOM2) + " " + this.Stock?.BaseUOM.UOMCode;
                return "";
            }
        }
        /// <summary>
        /// Splits the line quantity into whole highest units and a base-unit remainder. Slot 1
        /// returns the first and any other number returns the second. For example, Qty 2.5 in a
        /// unit of Rate 12 gives 30 base units; with a highest Rate of 24, slot 1 is 1 and slot 2
        /// is int(30 - 24) = 6.
        /// </summary>
        decimal GetDisplayPacking(int PackingUOMNo)
        {
            decimal value = 0;
            var c = (from a in this.Session.Query<UOMs>() where a.Stock == this.Stock && a.IsActive == true select a);
            // Count() and the later ordering each run a separate query. With zero or one active
            // unit, no split is made: slot 1 stays 0 and slot 2 returns Qty as entered.
            if (c.Count() > 1)
            {
                var baseUOM = this.Stock.BaseUOM;
                var highestUOM = c.OrderByDescending(a => a.Rate).FirstOrDefault();
                // Without a UOM the base quantity is 0, so both slots become 0.
                decimal qty = this.Qty * (this.UOM != null ? this.UOM.Rate : 0);
                var pUOM1 = (int)(qty / highestUOM.Rate);
                // The remainder is truncated, so fractional base units are dropped from the
                // display.
                var pUOM2 = (int)(qty - (pUOM1 * highestUOM.Rate));
                if (PackingUOMNo == 1) value = pUOM1; else value = pUOM2;
            }
            else
            {
                if (PackingUOMNo == 2) value = this.Qty;
            }

            return value;
        }


        #endregion
        #region Property StockAgingDate      
        /// <summary>
        /// Stored as a date column, so any time part is not kept.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [DbType("date")]
        [SysaVelModule3Member(ModuleValue3.StockAging)]
        public DateTime? StockAgingDate { get => fStockAgingDate; set => SetPropertyValue(nameof(StockAgingDate), ref fStockAgingDate, value); }
        #endregion
        #region Id Guid Primary Key
        [Key(true), VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public Guid Id { get => fId; set => SetPropertyValue(nameof(Id), ref fId, value); }

        /// <summary>
        /// Limited to 10 characters in the database.
        /// </summary>
        [Size(10), VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public string Numbering { get => fNumbering; set => SetPropertyValue(nameof(Numbering), ref fNumbering, value); }
        #endregion
        #region StockTransfer StockTransfers
        /// <summary>
        /// The XPO association to the parent transfer, stored in the TransferId column.
        /// MasterObject, Doc and the location members all go through it.
        /// </summary>
        [Association("StockTransferDetailsReferencesStockTransfers")]
        [Persistent("TransferId")]
        public StockTransfers StockTransfer { get => fStockTransfer; set => SetPropertyValue(nameof(StockTransfer), ref fStockTransfer, value); }
        #endregion
        #region Stock Stocks
        /// <summary>
        /// The lookup offers only active stocks whose ItemTypeCode is null or empty.
        /// </summary>
        [ImmediatePostData]
        [DataSourceCriteria("IsActive And (IsNull(ItemTypeCode) Or ItemTypeCode = '')")]
        [Persistent("StockId")]
        [ExcelTemplateMember]
        public Stocks Stock
        {
            get => fStock;
            set
            {
                // The new value is stored first. Resets run only for user or code edits, never
                // while XPO is loading or saving.
                SetPropertyValue(nameof(Stock), ref fStock, value);
                if (!IsLoading && !IsSaving)
                {
                    // Clearing the stock blanks the line. Choosing a different non-null stock
                    // leaves description, units, quantity and price as they were.
                    if (value == null)
                    {
                        this.Description = string.Empty;
                        // The chained assignment sets Price to 0 and then Qty to 0.
                        this.Qty = this.Price = 0;
                        this.UOM = this.PackingUOM = null;
                        // Each assignment here also passes through OnChanged, which recomputes Qty
                        // as PackingQty × Packing. With Packing already 0, that recomputation
                        // keeps Qty at 0.
                        this.Packing = this.PackingQty = 0;
                    }
                }
            }
        }
        [Size(250), ExcelTemplateMember]
        public string Description { get => fDescription; set => SetPropertyValue(nameof(Description), ref fDescription, value); }
        #endregion
        #region Pos
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public int Pos { get => fPos; set => SetPropertyValue(nameof(Pos), ref fPos, value); }
        #endregion
        #region ItemTypeCode
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Size(20)]
        public string ItemTypeCode { get => fItemTypeCode; set => SetPropertyValue(nameof(ItemTypeCode), ref fItemTypeCode, value); }
        #endregion
        #region UOM UOMs

        /// <summary>
        /// UOM becomes required only once a Stock is chosen. Its lookup lists only active units
        /// belonging to this line's stock.
        /// </summary>
        [RuleRequiredField(TargetCriteria = "Not IsNull(Stock)")]
        [Persistent("UOMId")]
        [DataSourceCriteria("Stock = '@This.Stock' And IsActive = True")]
        [Appearance("UOM", Enabled = false, Criteria = "IsNull(Stock)")]
        [ExcelTemplateMember]
        public UOMs UOM { get => fUOM; set => SetPropertyValue(nameof(UOM), ref fUOM, value); }
        #endregion
        #region PackingUOM UOMs
        /// <summary>
        /// ImmediatePostData makes the view post a new choice at once, so OnChanged copies its Rate
        /// into PackingQty while the user edits.
        /// </summary>
        [Persistent("PackingUOMId")]
        [DataSourceCriteria("Stock = '@This.Stock' And IsActive = True")]
        [Appearance("PackingUOM", Enabled = false, Criteria = "IsNull(Stock)")]
        [ExcelTemplateMember]
        [ImmediatePostData]
        [XafDisplayName("P UOM")]
        public UOMs PackingUOM { get => fPackingUOM; set => SetPropertyValue(nameof(PackingUOM), ref fPackingUOM, value); }
        #endregion
        #region Packing

        /// <summary>
        /// The number of packing units. Changing it recomputes Qty in OnChanged.
        /// </summary>
        [EditorAlias("PackingQtyStockPropertyEditor")]
        [DbType("decimal(28,8)")]
        [ExcelTemplateMember]
        [ImmediatePostData]
        public decimal Packing { get => fPacking; set => SetPropertyValue(nameof(Packing), ref fPacking, value); }
        #endregion
        #region PackingQty
        /// <summary>
        /// Base units per packing unit. It is locked in the UI and filled from PackingUOM.Rate, and
        /// any change still recomputes Qty.
        /// </summary>
        [XafDisplayName("PQty")]
        [ModelDefault("AllowEdit", "false")]
        [DbType("decimal(28,8)")]
        [EditorAlias("PackingQtyStockPropertyEditor")]
        [ImmediatePostData]
        [ExcelTemplateMember]
        public decimal PackingQty { get => fPackingQty; set => SetPropertyValue(nameof(PackingQty), ref fPackingQty, value); }
        #endregion
        #region PackingUOMInfo

        [NonPersistent]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string PackingUOMInfo
        {
            get
            {
                // Needs both a stock and a packing unit. The two decimal settings are read from
                // SystemData on every call and default to 0. For example, Packing 2 in BOX with
                // PackingQty 12 on a stock whose base code is EA gives "2 BOX x 12 EA".
                if (Stock != null && PackingUOM != null)
                {
                    var round = SystemData.GetSystemData<int>(this.Session, "PackingDecimalPointInStock", 0);
                    var round1 = SystemData.GetSystemData<int>(this.Session, "PackingQtyDecimalPointInStock", 0);
                    return Packing.ToString($"N{round}") + " " + PackingUOM.UOMCode + " x " + PackingQty.ToString($"N{round1}") + " " + Stock.BaseUOM.UOMCode;
                }
                return "";
            }
        }
        #endregion
        #region Qty
        /// <summary>
        /// The save rule rejects zero as well as negative values, since the comparison is strictly
        /// greater than 0. Qty is disabled until a stock is chosen, and OnChanged overwrites it
        /// whenever Packing or PackingQty changes.
        /// </summary>
        [Appearance("Qty", Enabled = false, Criteria = "IsNull(Stock)")]
        [EditorAlias("QtyPropertyEditor")]
        [RuleValueComparison(DefaultContexts.Save, ValueComparisonType.GreaterThan, 0, CustomMessageTemplate = "Negative Qty is not allow.")]
        [Rounding(typeof(QtyRounding))]
        [ExcelTemplateMember]
        [ImmediatePostData]
        public decimal Qty { get => fQty; set => SetPropertyValue(nameof(Qty), ref fQty, value); }
        #endregion
        #region Price decimal
        /// <summary>
        /// Locked until a stock is chosen. Several interfaces read and write the unit price through
        /// this property.
        /// </summary>
        [Appearance("Price", Enabled = false, Criteria = "IsNull(Stock)")]
        [EditorAlias("PricePropertyEditor")]
        [Rounding(typeof(PriceRounding))]
        [UnitCostMember]
        [ExcelTemplateMember]
        public decimal Price { get => fPrice; set => SetPropertyValue(nameof(Price), ref fPrice, value); }
        #endregion
        #region Amount
        /// <summary>
        /// Filled by the calculated-value mechanism from Price × Qty with CurrencyCalculator, and
        /// not editable by the user.
        /// </summary>
        [CalculatedValue(typeof(CurrencyCalculator), "Price * Qty")]
        [ModelDefault("AllowEdit", "false")]
        [UnitCostMember]
        public decimal Amount { get => fAmount; set => SetPropertyValue(nameof(Amount), ref fAmount, value); }
        #endregion
        #region Reference1
        /// <summary>
        /// Free-text references shown in detail views, with up to 255 characters each.
        /// </summary>
        [VisibleInListView(false)]
        [Size(255)]
        public string Reference1 { get => fReference1; set => SetPropertyValue(nameof(Reference1), ref fReference1, value); }
        [Size(255), VisibleInListView(false)]
        public string Reference2 { get => fReference2; set => SetPropertyValue(nameof(Reference2), ref fReference2, value); }
        #endregion
        #region Ref1 string
        /// <summary>
        /// Ref1 to Ref5 are hidden from both views and hold up to 50 characters each, so only code
        /// fills them.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Size(50)]
        public string Ref1 { get => fRef1; set => SetPropertyValue(nameof(Ref1), ref fRef1, value); }
        #endregion
        #region Ref2 string
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Size(50)]
        public string Ref2 { get => fRef2; set => SetPropertyValue(nameof(Ref2), ref fRef2, value); }
        #endregion
        #region Ref3 string
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Size(50)]
        public string Ref3 { get => fRef3; set => SetPropertyValue(nameof(Ref3), ref fRef3, value); }
        #endregion
        #region Ref4 string
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Size(50)]
        public string Ref4 { get => fRef4; set => SetPropertyValue(nameof(Ref4), ref fRef4, value); }
        #endregion
        #region Ref5 string
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Size(50)]
        public string Ref5 { get => fRef5; set => SetPropertyValue(nameof(Ref5), ref fRef5, value); }
        #endregion
        #endregion
        /// <summary>
        /// Keeps quantity in step with packing entry. For example, with Packing 3, choosing a
        /// PackingUOM of Rate 12 sets PackingQty to 12, which re-enters this method and sets Qty to
        /// 36. Clearing PackingUOM leaves PackingQty unchanged. Editing Qty directly does not
        /// update Packing.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == nameof(PackingUOM))
            {
                if (PackingUOM != null) PackingQty = PackingUOM.Rate;
            }
            else if (propertyName == nameof(PackingQty) || propertyName == nameof(Packing))
            {
                Qty = PackingQty * Packing;
            }
            // The base notification for the original property is raised only after the dependent
            // PackingQty and Qty changes have already raised theirs.
            base.OnChanged(propertyName, oldValue, newValue);
        }
        #region Variables
        /// <summary>
        /// Backing fields for the persisted and in-memory properties. fPackingUOM1, fPackingUOM2
        /// and fHighestPackingUOM hold the stored copies of values that the getters otherwise
        /// recompute.
        /// </summary>
        private StockInOutSerialNoType _StockType;
        private StockBatchNumbers fStockBatchNumber;
        bool _IsBatchNoRequired;
        private bool? _IsBundled;
        private bool _IsSubItem;
        private Guid _BundledTransactionId;
        private decimal fPackingUOM1;
        private decimal fPackingUOM2;
        private string fHighestPackingUOM;
        private DateTime? fStockAgingDate;
        private Guid fId;
        private string fNumbering;
        private StockTransfers fStockTransfer;
        private Stocks fStock;
        private string fDescription;
        private int fPos;
        private string fItemTypeCode;
        private UOMs fUOM;
        private UOMs fPackingUOM;
        private decimal fPacking;
        private decimal fPackingQty;
        private decimal fQty;
        private decimal fPrice;
        private decimal fAmount;
        private string fReference1;
        private string fReference2;
        private string fRef1;
        private string fRef2;
        private string fRef3;
        private string fRef4;
        private string fRef5;
        #endregion
    }
}
