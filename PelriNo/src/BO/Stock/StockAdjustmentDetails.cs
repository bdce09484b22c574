/*
 * Persistent detail line of a stock adjustment document. It holds a stock item, unit, quantity,
 * price, location, project, cost centre, batch and serial data, and exposes them through many
 * interfaces read by stock posting, negative-stock, reorder-level and balance-by-location code.
 * Quantity can come from packing: picking a packing UOM copies its rate into PackingQty, and a
 * change to PackingQty or Packing recomputes Qty as their product. The line posts as stock in,
 * while the negative-stock and reorder views read it as -Qty going out. The packing display
 * properties recompute from the stock's active UOMs while the object is live, and fall back to
 * their stored values during load or save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using PelriNo.Attributes;
using PelriNo.BO.BatchNumber;
using PelriNo.BO.Inventory;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.Calculators;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using PelriNo.ValidationRules;

namespace PelriNo.BO.Stock
{
    /// <summary>
    /// Project, StockLocation and CostCentre are greyed and locked whenever the adjustment header
    /// carries its own value for them. Sub-item lines of a bundle lock Stock and UOM. Every field
    /// of a bundled line is drawn in bold green.
    /// </summary>
    [ProcessCurrentObject(true)]
    [Appearance("UseMasterProject", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterProject)", TargetItems = "Project")]
    [Appearance("UseMasterLocation", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterLocation)", TargetItems = "StockLocation")]
    [Appearance("UseMasterCostCentre", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterCostCentre)", TargetItems = "CostCentre")]
    [Appearance("SubItem_Disabled", "IsSubItem = True", Enabled = false, FontColor = "Gray", TargetItems = "Stock;UOM")]
    [Appearance("Bundled_Green", "IsBundled = True", FontColor = "Green", FontStyle = FontStyle.Bold, TargetItems = "*")]
    [CopyAlias("StkDocDtl")]
    [RuleStockHsnRequired(StockHsnTargetModule.StocksModule)]
    public class StockAdjustmentDetails : XPBaseObject, IStockEntriesItem, IStockTransactionItem, ISupportNetAmount, IStockPostingItem, ISupportProject
        , ISupportCostCentre, ISupportAmount, ISupportTaxExclusiveAmount, IMasterDetailObject, IBaseObject
        , IDetailProject, IDetailCostCentre, ISerialNumber, ISerialNumberStockInOut, INumbering, IStockDetailWithUOM
        , INegativeStockControlItem, ISupportZoomIn, IDetailLocation, IBatchNo, IStockReorderLevelControlItem
        , INegativeBatchNoControl, INegativeBatchNoItem, IStockBalanceByLocation, IStockBundle, ISupportGroupFooter
        , IPackingUOMStock, IPackingUOM, IStockInExcelImport
    {
        public StockAdjustmentDetails(Session session) : base(session) { }

        /// <summary>
        /// Runs for newly created lines. It gives the line its Guid key and starts the nullable
        /// IsBundled at false instead of null.
        /// </summary>
        public override void AfterConstruction()
        {
            Id = Guid.NewGuid();
            IsBundled = false;
            base.AfterConstruction();
        }

        /// <summary>
        /// The base call comes first so the normal change notification is raised before the packing
        /// chain runs. The two branches chain: setting PackingUOM writes PackingQty, and that write
        /// re-enters this method and recomputes Qty. Example: Packing 3 with a packing UOM of Rate
        /// 12 gives PackingQty 12, then Qty 36. XPO only raises this method when a value actually
        /// changes, so a rate equal to the current PackingQty does not recompute Qty.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            if (propertyName == nameof(PackingUOM))
            {
                // Clearing the packing UOM leaves PackingQty and Qty as they were.
                if (PackingUOM != null) PackingQty = PackingUOM.Rate;
            }
            else if (propertyName == nameof(PackingQty) || propertyName == nameof(Packing))
            {
                // Overwrites any Qty typed by hand. Setting Qty directly never updates Packing or
                // PackingQty.
                Qty = PackingQty * Packing;
            }
        }

        [Key(true), VisibleInListView(false), VisibleInDetailView(false)]
        public Guid Id
        {
            get => fId;
            set => SetPropertyValue(nameof(Id), ref fId, value);
        }
        Guid fId;

        /// <summary>
        /// The owning adjustment. MasterObject, Doc, the master project, location and cost centre,
        /// and the zoom-in key are all read through this reference.
        /// </summary>
        [Association("StockAdjustmentDetailsReferencesStockAdjustments"), Persistent("StockAdjustmentId")]
        public StockAdjustments StockAdjustment
        {
            get => fStockAdjustment;
            set => SetPropertyValue(nameof(StockAdjustment), ref fStockAdjustment, value);
        }
        StockAdjustments fStockAdjustment;

        [VisibleInListView(false), VisibleInDetailView(false)]
        public int Pos
        {
            get => fPos;
            set => SetPropertyValue(nameof(Pos), ref fPos, value);
        }
        int fPos;

        /// <summary>
        /// Five-character value exposed through INumbering.
        /// </summary>
        [Size(5), VisibleInListView(false), VisibleInDetailView(false)]
        public string Numbering
        {
            get => fNumbering;
            set => SetPropertyValue(nameof(Numbering), ref fNumbering, value);
        }
        string fNumbering;

        /// <summary>
        /// The pick list offers only active stocks with no item type code, whether that code is
        /// null or empty.
        /// </summary>
        [Persistent("StockId"), DataSourceCriteria("IsActive And (IsNull(ItemTypeCode) Or ItemTypeCode = '')")]
        [ImmediatePostData]
        [ExcelTemplateMember]
        public Stocks Stock
        {
            get => fStock;
            set
            {
                SetPropertyValue(nameof(Stock), ref fStock, value);
                // The guard keeps rows read from or written to the database from having their
                // fields wiped. Choosing a different non-null stock resets nothing here.
                if (!IsLoading && !IsSaving)
                {
                    // Clearing the stock zeroes quantity, price and packing, and drops both units.
                    // Zeroing PackingQty re-enters OnChanged, which writes Qty again as 0.
                    if (value == null)
                    {
                        Description = string.Empty;
                        Qty = 0;
                        UnitPrice = 0;
                        UOM = PackingUOM = null;
                        PackingQty = Packing = 0;
                    }
                }
            }
        }
        Stocks fStock;

        [Size(250)]
        [ExcelTemplateMember]
        public string Description
        {
            get => fDescription;
            set => SetPropertyValue(nameof(Description), ref fDescription, value);
        }
        string fDescription;

        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string ReferenceNo
        {
            get => fReferenceNo;
            set => SetPropertyValue(nameof(ReferenceNo), ref fReferenceNo, value);
        }
        string fReferenceNo;

        [XafDisplayName("Further Desc")]
        [Size(SizeAttribute.Unlimited)]
        [EditorAlias("RichTextPopopPropertyEditor")]
        [ExcelTemplateMember]
        public string Note
        {
            get => fNote;
            set => SetPropertyValue(nameof(Note), ref fNote, value);
        }
        string fNote;

        /// <summary>
        /// Only active units of this line's own stock are offered. A unit is required only once a
        /// stock is chosen, and the field stays locked until then.
        /// </summary>
        [Persistent("UOMId")]
        [DataSourceCriteria("Stock = '@This.Stock' And IsActive = True")]
        [RuleRequiredField(TargetCriteria = "Not IsNull(Stock)")]
        [Appearance("UOM", Enabled = false, Criteria = "IsNull(Stock)")]
        [ExcelTemplateMember]
        public UOMs UOM
        {
            get => fUOM;
            set => SetPropertyValue(nameof(UOM), ref fUOM, value);
        }
        UOMs fUOM;

        /// <summary>
        /// Offers the same list as UOM. Immediate post makes OnChanged fill PackingQty as soon as
        /// the user picks a unit.
        /// </summary>
        [Persistent("PackingUOMId")]
        [DataSourceCriteria("Stock = '@This.Stock' And IsActive = True")]
        [Appearance("PackingUOM", Enabled = false, Criteria = "IsNull(Stock)")]
        [ExcelTemplateMember]
        [ImmediatePostData]
        [XafDisplayName("P UOM")]
        public UOMs PackingUOM
        {
            get => fPackingUOM;
            set => SetPropertyValue(nameof(PackingUOM), ref fPackingUOM, value);
        }
        UOMs fPackingUOM;

        /// <summary>
        /// Number of packing units, stored with eight decimals. Each change recomputes Qty through
        /// OnChanged.
        /// </summary>
        [ExcelTemplateMember]
        [ImmediatePostData]
        [DbType("decimal(28,8)")]
        [EditorAlias("PackingStockPropertyEditor")]
        public decimal Packing
        {
            get => fPacking;
            set => SetPropertyValue(nameof(Packing), ref fPacking, value);
        }
        decimal fPacking;

        /// <summary>
        /// Read-only in the UI; it is filled from the packing UOM's Rate in OnChanged.
        /// </summary>
        [ExcelTemplateMember]
        [ImmediatePostData]
        [XafDisplayName("PQty")]
        [ModelDefault("AllowEdit", "false")]
        [DbType("decimal(28,8)")]
        [EditorAlias("PackingQtyStockPropertyEditor")]
        public decimal PackingQty
        {
            get => fPackingQty;
            set => SetPropertyValue(nameof(PackingQty), ref fPackingQty, value);
        }
        decimal fPackingQty;

        [NonPersistent]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string PackingUOMInfo
        {
            get
            {
                // Builds text such as "3 CTN x 12 PCS" from Packing, the packing unit, PackingQty
                // and the stock's base unit. The stock's BaseUOM must be set whenever both Stock
                // and PackingUOM are.
                if (Stock != null && PackingUOM != null)
                {
                    // Decimal places for each number come from two system settings, each
                    // defaulting to 0 when not set.
                    var packingDecimals = SystemData.GetSystemData(Session, "PackingDecimalPointInStock", 0);
                    var packingQtyDecimals = SystemData.GetSystemData(Session, "PackingQtyDecimalPointInStock", 0);
                    return Packing.ToString($"N{packingDecimals}") + $" {PackingUOM.UOMCode} x " + PackingQty.ToString($"N{packingQtyDecimals}") + $" {Stock.BaseUOM.UOMCode}";
                }
                else return "";
            }
        }

        /// <summary>
        /// Rounded through QtyRounding and locked until a stock is chosen. It is written by
        /// OnChanged, the Stock setter and SetQuitity as well as by the user.
        /// </summary>
        [ImmediatePostData]
        [Appearance("Qty", Enabled = false, Criteria = "IsNull(Stock)")]
        [EditorAlias("QtyPropertyEditor")]
        [Rounding(typeof(QtyRounding))]
        [ExcelTemplateMember]
        public decimal Qty
        {
            get => fQty;
            set => SetPropertyValue(nameof(Qty), ref fQty, value);
        }
        decimal fQty;

        /// <summary>
        /// Stored in the "Price" column. It is also reached as IStockEntriesItem.Price.
        /// </summary>
        [Persistent("Price")]
        [Appearance(nameof(UnitPrice), Enabled = false, Criteria = "IsNull(Stock)")]
        [EditorAlias("PricePropertyEditor")]
        [Rounding(typeof(PriceRounding))]
        [UnitCostMember]
        [ExcelTemplateMember]
        public decimal UnitPrice
        {
            get => fPrice;
            set => SetPropertyValue(nameof(UnitPrice), ref fPrice, value);
        }
        decimal fPrice;

        /// <summary>
        /// Declared as UnitPrice * Qty through the currency calculator and not editable by hand.
        /// </summary>
        [ModelDefault("AllowEdit", "false")]
        [UnitCostMember]
        [CalculatedValue(typeof(CurrencyCalculator), "UnitPrice * Qty")]
        public decimal Amount
        {
            get => fAmount;
            set => SetPropertyValue(nameof(Amount), ref fAmount, value);
        }
        decimal fAmount;

        [Persistent("CostCentreId")]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        public CostCentre CostCentre
        {
            get => fCostCentre;
            set => SetPropertyValue(nameof(CostCentre), ref fCostCentre, value);
        }
        CostCentre fCostCentre;

        /// <summary>
        /// The compulsory-project rule applies only once a stock is chosen. StockLocation below
        /// follows the same pattern.
        /// </summary>
        [Persistent("ProjectId")]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        [RuleCompulsorySelectDetailProject(TargetCriteria = "Not IsNull(Stock)")]
        public Project Project
        {
            get => fProject;
            set => SetPropertyValue(nameof(Project), ref fProject, value);
        }
        Project fProject;

        [Persistent("StockLocationId")]
        [ExcelTemplateMember]
        [RuleCompulsorySelectDetailLocation(TargetCriteria = "Not IsNull(Stock)")]
        public StockLocations StockLocation
        {
            get => fStockLocation;
            set => SetPropertyValue(nameof(StockLocation), ref fStockLocation, value);
        }
        StockLocations fStockLocation;

        /// <summary>
        /// Ref1 to Ref5 are hidden 50-character strings that this class only stores.
        /// </summary>
        [Size(50), VisibleInListView(false), VisibleInDetailView(false)]
        public string Ref1
        {
            get => fRef1;
            set => SetPropertyValue(nameof(Ref1), ref fRef1, value);
        }
        string fRef1;

        [Size(50), VisibleInListView(false), VisibleInDetailView(false)]
        public string Ref2
        {
            get => fRef2;
            set => SetPropertyValue(nameof(Ref2), ref fRef2, value);
        }
        string fRef2;

        [Size(50), VisibleInListView(false), VisibleInDetailView(false)]
        public string Ref3
        {
            get => fRef3;
            set => SetPropertyValue(nameof(Ref3), ref fRef3, value);
        }
        string fRef3;

        [Size(50), VisibleInListView(false), VisibleInDetailView(false)]
        public string Ref4
        {
            get => fRef4;
            set => SetPropertyValue(nameof(Ref4), ref fRef4, value);
        }
        string fRef4;

        [Size(50), VisibleInListView(false), VisibleInDetailView(false)]
        public string Ref5
        {
            get => fRef5;
            set => SetPropertyValue(nameof(Ref5), ref fRef5, value);
        }
        string fRef5;

        /// <summary>
        /// Nullable; IStockBundle reads null as false.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        public bool? IsBundled { get => _IsBundled; set => SetPropertyValue(nameof(IsBundled), ref _IsBundled, value); }
        bool? _IsBundled;

        [VisibleInDetailView(false), VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        public bool IsSubItem { get => _IsSubItem; set => SetPropertyValue(nameof(IsSubItem), ref _IsSubItem, value); }
        bool _IsSubItem;

        [Browsable(false)]
        public Guid BundledTransactionId { get => _BundledTransactionId; set => SetPropertyValue(nameof(BundledTransactionId), ref _BundledTransactionId, value); }
        Guid _BundledTransactionId;

        bool IStockBundle.IsBundled => IsBundled.HasValue ? IsBundled.Value : false;

        /// <summary>
        /// Assigning a master that is not a StockAdjustments stores null, because of the "as" cast.
        /// </summary>
        IMasterObject IMasterDetailObject.MasterObject { get => StockAdjustment; set => StockAdjustment = value as StockAdjustments; }
        /// <summary>
        /// Net, local and tax-exclusive amounts all report the same Amount.
        /// </summary>
        decimal ISupportAmount.Amount => Amount;
        decimal ISupportAmount.AmountLocal => Amount;
        decimal ISupportNetAmount.NetAmount => Amount;
        decimal ISupportNetAmount.NetAmountLocal => Amount;
        decimal ISupportTaxExclusiveAmount.TaxExclusiveAmount => Amount;
        decimal ISupportTaxExclusiveAmount.TaxExclusiveAmountLocal => Amount;

        /// <summary>
        /// Null when the line has no header. A non-null value triggers the UseMasterProject rule
        /// that locks Project.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public Project MasterProject => StockAdjustment == null ? null : StockAdjustment.Project;
        Project IDetailProject.Project { get => Project; set => Project = value; }
        IMasterProject IDetailProject.MasterObject => StockAdjustment;

        [NonPersistent]
        [Browsable(false)]
        public CostCentre MasterCostCentre => StockAdjustment == null ? null : StockAdjustment.CostCentre;
        CostCentre IDetailCostCentre.CostCentre { get => CostCentre; set => CostCentre = value; }
        IMasterCostCentre IDetailCostCentre.MasterObject => StockAdjustment;

        [NonPersistent]
        [Browsable(false)]
        public StockLocations MasterLocation => StockAdjustment == null ? null : StockAdjustment.StockLocation;

        StockLocations IDetailLocation.Location { get => StockLocation; set => StockLocation = value; }

        IMasterLocation IDetailLocation.MasterObject => StockAdjustment;

        #region ISerialNumber

        [VisibleInDetailView(false), VisibleInListView(false)]
        [Appearance("StockType", Enabled = false)]
        public StockInOutSerialNoType StockType { get => _StockType; set => SetPropertyValue(nameof(StockType), ref _StockType, value); }
        StockInOutSerialNoType _StockType;

        [VisibleInDetailView(false), VisibleInListView(false)]
        public IDocBase Doc => StockAdjustment;

        /// <summary>
        /// Delayed, so XPO loads this possibly long text only when it is first read.
        /// </summary>
        [SysaVelModule1Member(ModuleValue.SysaVelPlus30XP9)]
        [Appearance("SerialNumber", Enabled = false)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [Delayed(true)]
        [Size(SizeAttribute.Unlimited)]
        public string SerialNumber { get => GetDelayedPropertyValue<string>(nameof(SerialNumber)); set => SetDelayedPropertyValue(nameof(SerialNumber), value); }

        [SysaVelModule1Member(ModuleValue.SysaVelPlus30XP9)]
        [Appearance("SerialNumberRef1", Enabled = false)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [Size(SizeAttribute.Unlimited)]
        public string SerialNumberRef1 { get => GetDelayedPropertyValue<string>(nameof(SerialNumberRef1)); set => SetDelayedPropertyValue(nameof(SerialNumberRef1), value); }

        [SysaVelModule1Member(ModuleValue.SysaVelPlus30XP9)]
        [Appearance("SerialNumberRef2", Enabled = false)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [Size(SizeAttribute.Unlimited)]
        public string SerialNumberRef2 { get => GetDelayedPropertyValue<string>(nameof(SerialNumberRef2)); set => SetDelayedPropertyValue(nameof(SerialNumberRef2), value); }

        [SysaVelModule1Member(ModuleValue.SysaVelPlus30XP9)]
        [NonPersistent, VisibleInDetailView(false), VisibleInListView(false)]
        public string SerialNumberRange
        {
            get
            {
                // The range text is the helper's result for SerialNumber joined with commas. It is
                // empty when no serial numbers are stored.
                if (!string.IsNullOrEmpty(SerialNumber))
                {
                    var numbers = SerialNumberStringHelper.GetSerialNumbersRange(SerialNumber);
                    return string.Join(",", numbers);
                }
                else return "";
            }
        }

        [SysaVelModule1Member(ModuleValue.SysaVelPlus30XP9)]
        [NonPersistent]
        [ImmediatePostData]
        [EditorAlias("SysaVelSerialNumberEditor")]
        [DevExpress.Xpo.DisplayName("Serial No")]
        public string SerialNoCol
        {
            get
            {
                // The getter looks only at SerialNumber, so the column shows "Yes" or nothing
                // whatever is passed to the setter.
                if (!string.IsNullOrEmpty(SerialNumber)) return "Yes";
                else return "";
            }
            set { SetPropertyValue(nameof(SerialNoCol), value); }
        }
        #endregion


        #region Batch No
        /// <summary>
        /// Choices come from StockBatchNumberCriteria. The field is locked when there is no stock
        /// or the stock does not use batch numbers. It is required on save only while
        /// IsBatchNoRequired is true. NonCloneable keeps copies of the line from carrying the batch
        /// over.
        /// </summary>
        [DataSourceCriteriaProperty(nameof(StockBatchNumberCriteria))]
        [Persistent("StockBatchNumberId")]
        [Appearance("StockBatchNumber", Enabled = false, Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False")]
        [ExcelTemplateMember]
        [ImmediatePostData]
        [NonCloneable]
        [DevExpress.Xpo.DisplayName("Batch No")]
        [SysaVelModule2Member(ModuleValue2.DistributionXV3YFeb23)]
        [RuleRequiredField("StockAdjustmentDetails_StockBatchNumber_Required", DefaultContexts.Save, TargetCriteria = "IsBatchNoRequired")]
        [EditorAlias("StockBatchNumberPropertyEditor")]
        public StockBatchNumbers StockBatchNumber
        {
            get => fStockBatchNumber;
            set => SetPropertyValue(nameof(StockBatchNumber), ref fStockBatchNumber, value);
        }
        StockBatchNumbers fStockBatchNumber;

        [Browsable(false)]
        public CriteriaOperator StockBatchNumberCriteria => StockBatchNumberHelper.GetStockBatchNumberCriteria(Session, Stock);

        [NonPersistent]
        [ImmediatePostData]
        [Browsable(false)]
        public bool IsBatchNoRequired
        {
            get => _IsBatchNoRequired;
            set
            {
                _IsBatchNoRequired = value;
            }
        }
        bool _IsBatchNoRequired;

        [VisibleInDetailView(false), VisibleInListView(false)]
        IDocBase IBatchNo.Doc => this.StockAdjustment;
        #endregion

        /// <summary>
        /// The line always posts as stock in, whatever the sign of Qty.
        /// </summary>
        StockPostingType IStockTransactionItem.PostingType => StockPostingType.StockIn;

        /// <summary>
        /// The outgoing views negate Qty. Qty -5 gives an outflow of 5, while Qty 10 gives -10.
        /// </summary>
        decimal INegativeStockControlItem.StockOutQty => -Qty;
        decimal INegativeBatchNoItem.Qty => -Qty;
        /// <summary>
        /// The line is its own and only batch item for negative batch checks.
        /// </summary>
        IEnumerable<INegativeBatchNoItem> INegativeBatchNoControl.StockBatchNoItems => new[] { this };
        decimal IStockReorderLevelControlItem.StockOutQty => -Qty;

        /// <summary>
        /// Needs StockAdjustment to be set, because its Id is read directly.
        /// </summary>
        string ISupportZoomIn.ZoomInObjectKey => StockAdjustment.Id.ToString();

        Stocks IStockBalanceByLocation.Stock => Stock;
        /// <summary>
        /// Gives Guid.Empty when the line has no header.
        /// </summary>
        Guid IStockBalanceByLocation.DocumentId => (MasterObject as IDocBase) == null ? Guid.Empty : (MasterObject as IDocBase).Id;

        protected IMasterObject MasterObject
        {
            get => StockAdjustment;
            set => StockAdjustment = value as StockAdjustments;
        }
        /// <summary>
        /// Balance-by-location setters write through the public properties. SetStock(null)
        /// therefore clears the dependent fields, and SetQuitity sets Qty without touching packing.
        /// </summary>
        void IStockBalanceByLocation.SetMaster(IMasterObject master)
        {
            this.MasterObject = master;
        }
        void IStockBalanceByLocation.SetLocation(StockLocations location)
        {
            StockLocation = location;
        }
        void IStockBalanceByLocation.SetStock(Stocks stock)
        {
            this.Stock = stock;
        }
        void IStockBalanceByLocation.SetQuitity(decimal qty)
        {
            Qty = qty;
        }
        void IStockBalanceByLocation.SetUOM(UOMs uom)
        {
            UOM = uom;
        }

        Stocks IStockEntriesItem.Stock => Stock;
        UOMs IStockEntriesItem.UOM { get => UOM; set => UOM = value; }
        decimal IStockEntriesItem.Price { get => UnitPrice; set => UnitPrice = value; }
        IDocBase IStockEntriesItem.Doc => StockAdjustment;
        /// <summary>
        /// Price entries from this line are tagged with the stock-adjustment price type.
        /// </summary>
        StockEntriesPriceType IStockEntriesItem.PriceType => StockEntriesPriceType.SAdj;

        /// <summary>
        /// While the object is live, each read recomputes slot 1 from GetDisplayPacking and returns
        /// that result. During load, save or after invalidation it returns the stored two-decimal
        /// value. The setter is the only path that updates the stored value.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false)]
        [DbType("decimal(28,2)")]
        [ModelDefault("AllowEdit", "False")]
        [XafDisplayName("P UOM 1")]
        public decimal PackingUOM1
        {
            get
            {
                if (!((IXPInvalidateableObject)this).IsInvalidated && !IsSaving && !IsLoading)
                {
                    var p1 = GetDisplayPacking(1);
                    if (p1 != fPackingUOM1) return p1;
                }
                return fPackingUOM1;
            }
            set => SetPropertyValue(nameof(PackingUOM1), ref fPackingUOM1, value);
        }
        decimal fPackingUOM1;

        /// <summary>
        /// Same pattern as PackingUOM1, for the remainder slot.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false)]
        [DbType("decimal(28,2)")]
        [ModelDefault("AllowEdit", "False")]
        [XafDisplayName("P UOM 2")]
        public decimal PackingUOM2
        {
            get
            {
                if (!((IXPInvalidateableObject)this).IsInvalidated && !IsSaving && !IsLoading)
                {
                    var p2 = GetDisplayPacking(2);
                    if (p2 != fPackingUOM2) return p2;
                }
                return fPackingUOM2;
            }
            set => SetPropertyValue(nameof(PackingUOM2), ref fPackingUOM2, value);
        }
        decimal fPackingUOM2;

        [VisibleInDetailView(false), VisibleInListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [XafDisplayName("Highest UOM Code")]
        public string HighestUOM
        {
            get
            {
                // Each live read queries the stock's active units and returns the code of the one
                // with the largest Rate. It returns null when the stock has none.
                if (!((IXPInvalidateableObject)this).IsInvalidated && !IsSaving && !IsLoading)
                {
                    var p = Session.Query<UOMs>().Where(a => a.Stock == Stock && a.IsActive).OrderByDescending(a => a.Rate).Select(a => a.UOMCode).FirstOrDefault();
                    if (p != fHighestPackingUOM) return p;
                }
                return fHighestPackingUOM;
            }
            set => SetPropertyValue("HighestPackingUOM", ref fHighestPackingUOM, value);
        }
        string fHighestPackingUOM;

        [SysaVelModule3Member(ModuleValue3.QueslyBaseConversionFeaturesV2002)]
        [XafDisplayName("Packing UOM 1")]
        [NonPersistent]
        [ModelDefault("AllowEdit", "False")]
        public string DisplayPackingUOM1
        {
            get
            {
                // The count is truncated to a whole number and paired with the largest unit's
                // code. Zero or negative counts show nothing.
                if (PackingUOM1 > 0) return ((int)PackingUOM1) + " " + HighestUOM;
                else return "";
            }
        }

        [SysaVelModule3Member(ModuleValue3.QueslyBaseConversionFeaturesV2002)]
        [XafDisplayName("Packing UOM")]
        [NonPersistent]
        [ModelDefault("AllowEdit", "False")]
        public string DisplayPackingUOM2
        {
            get
            {
                // Needs the stock's BaseUOM to be non-null whenever a stock is set and
                // PackingUOM2 is positive.
                if (PackingUOM2 > 0) return ((int)PackingUOM2) + " " + Stock?.BaseUOM.UOMCode;
                else return "";
            }
        }

        /// <summary>
        /// Splits the line's quantity into whole units of the largest active unit plus a remainder.
        /// When the stock has at most one active unit, slot 1 is 0 and slot 2 is Qty unchanged.
        /// </summary>
        decimal GetDisplayPacking(int PackingUOMNo)
        {
            var p = 0m;
            var list = Session.Query<UOMs>().Where(a => a.Stock == Stock && a.IsActive);
            if (list.Count() > 1)
            {
                var stockBae = Stock.BaseUOM;
                var uom = list.OrderByDescending(a => a.Rate).FirstOrDefault();
                // Without a UOM the total is 0. The result is in base units.
                var x = UOM == null ? 0 : Qty * UOM.Rate;
                // With a largest unit of Rate 12, l = 2 and lm = 30 - 24 = 6, so slot 1 shows "2
                // CTN" and slot 2 shows "6" in the base unit. Both casts to int truncate toward
                // zero, so fractions are dropped.
                var l = (int)(x / uom.Rate);
                var lm = (int)(x - (l * uom.Rate));
                if (PackingUOMNo == 1) p = l;
                else p = lm;
            }
            else
            {
                if (PackingUOMNo == 2) p = Qty;
            }
            return p;
        }

        /// <summary>
        /// Nullable and stored as a date only, with no time part.
        /// </summary>
        [SysaVelModule3Member(ModuleValue3.StockModifyDateAndBatchNoV2002)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [DbType("date")]
        public DateTime? StockAgingDate
        {
            get => fStockAgingDate;
            set => SetPropertyValue(nameof(StockAgingDate), ref fStockAgingDate, value);
        }
        DateTime? fStockAgingDate;
    }
}
