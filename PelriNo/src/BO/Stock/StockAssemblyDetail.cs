/*
 * A component line of a stock assembly, built on BOMDetailBase and tied to its parent through
 * StockAssembly, which DocBase, MasterObject and every Doc member return. When the user edits Qty
 * or UOM, the base-unit quantity goes to any transfer link before the base handler runs.
 * Afterwards, cost edits tell the parent to refresh its item total, and the transfer reference is
 * kept in step with the link. The line presents itself through many stock interfaces: posting,
 * negative-stock, reorder and batch checks, serial and batch numbers, and stock entries priced
 * from UnitCost.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.Validation;
using PelriNo.BO.Maint;
using PelriNo.BO.Inventory;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Attributes;
using PelriNo.ValidationRules;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.ConditionalAppearance;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Stock
{
    /// <summary>
    /// Component line of a stock assembly. It is always posted as stock out and is checked on its
    /// own for negative stock and batch numbers.
    /// </summary>
    [PelriNo.Attributes.ProcessCurrentObject(true)]
    [RuleStockHsnRequired(StockHsnTargetModule.StocksModule)]
    [Appearance("Disable_Qty", TargetItems = "Qty", Criteria = "NotAllowedModifyQty = True", FontColor = "Gray", Enabled = false)]
    [Appearance("Disable_Stock_Transferred", TargetItems = "Stock, TransferLink", Criteria = "Not IsNull(TransferLink)", FontColor = "Gray", Enabled = false)]
    public class StockAssemblyDetail : BOMDetailBase, IPosition, IStockItemBase, IStockTransactionItem, IDetailBase, IMultiLocation, PelriNo.Common.ISerialNumber, PelriNo.Common.ISerialNumberStockOut, INumbering, INegativeStockControlItem, INegativeStockControl, IStockReorderLevelControlItem, IBatchNoOut, IBatchNo, INegativeBatchNoItem, IMasterDetailObject, IStockEntriesItem, IInventoryTransferTo, IDetailLocation, INegativeBatchNoControl
    {
        // Fields...
        private StockAssembly fStockAssembly;
        /// <summary>
        /// Ordering position of the line. A line built from a BOM line copies that line's position
        /// in the constructor.
        /// </summary>
        private int fPos;
        private string fRef1;
        private string fRef2;
        private string fRef3;
        private string fRef4;
        private string fRef5;
        /// <summary>
        /// Lists the cost inputs whose change should refresh the parent assembly total. Adding a
        /// property name to this text makes its edits do the same.
        /// </summary>
        private const string costingProperties = "Qty,UnitCost";
        /// <summary>
        /// Holds the source document code copied from TransferLink in OnChanged. It is not meant to
        /// be typed by the user.
        /// </summary>
        private string fRefTransferFrom;
        /// <summary>
        /// A line starts with the stock-out serial type, which matches its stock-out posting. A
        /// stored value replaces it when the object is loaded.
        /// </summary>
        private PelriNo.Common.StockInOutSerialNoType _StockType = PelriNo.Common.StockInOutSerialNoType.StockOut;
        private BO.BatchNumber.StockBatchNumbers fStockBatchNumber;
        private bool _IsBatchNoRequired;
        /// <summary>
        /// New lines start as not wastage.
        /// </summary>
        private bool isWastage = false;

        /// <summary>
        /// Used by XPO when it loads a line and for plain creation. No BOM line is applied, so Pos
        /// stays 0 unless something sets it.
        /// </summary>
        public StockAssemblyDetail(Session session) : base(session)
        {
        }

        /// <summary>
        /// The remaining setup from bomDetail and doc is passed to the BOMDetailBase constructor.
        /// bomDetail must not be null, because its Pos is read here.
        /// </summary>
        public StockAssemblyDetail(Session session, StockBOMDetail bomDetail, BOMDocBase doc) : base(session, bomDetail, doc)
        {
            // Lines built from a BOM keep that BOM line's position for ordering.
            Pos = bomDetail.Pos;
        }

        /// <summary>
        /// The many side of StockAssembly_StockAssemblyDetails, stored in the StockAssemblyId
        /// column. Changing it moves the line between assemblies.
        /// </summary>
        [Association("StockAssembly_StockAssemblyDetails")]
        [Persistent("StockAssemblyId")]
        public StockAssembly StockAssembly
        {
            get
            {
                return fStockAssembly;
            }
            set
            {
                // A change raises OnChanged, but this name is not in the costing list, so
                // attaching a line does not by itself refresh the parent total.
                SetPropertyValue<StockAssembly>(nameof(StockAssembly), ref fStockAssembly, value);
            }
        }

        public override void AfterConstruction()
        {
            // The key is assigned before base initialization, so it is already set when the base
            // AfterConstruction runs.
            Id = Guid.NewGuid();
            // Base initialization runs after the key is set and can rely on it.
            base.AfterConstruction();
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            // Derived values are only pushed on user edits, not while XPO loads or saves.
            if (IsSaving || IsLoading) return;

            if (propertyName == nameof(UOM) || propertyName == nameof(Qty))
            {
                // The transfer link must record the quantity in base units. Example: UOM.Rate 6
                // and Qty 4 give 24. With no UOM it records 0.
                if (TransferLink != null)
                {
                    // This is done before the base handler runs, so the link holds the new
                    // quantity before any recalculation that follows.
                    TransferLink.TransferredBaseUnit = UOM == null ? 0 : UOM.Rate * Qty;
                }
            }

            // The base handler sees the change only after the transfer link has been updated.
            base.OnChanged(propertyName, oldValue, newValue);

            // This is a substring test against "Qty,UnitCost", so any property name contained in
            // that text also triggers it. The parent total is refreshed only while the line is
            // attached to an assembly.
            if (StockAssembly != null && costingProperties.Contains(propertyName) )
            {
                // The parent raises a change for ItemTotalCost, so views bound to it read the line
                // subtotals again.
                StockAssembly.RaiseTotalCostChanged();
            }

            // Assigning RefTransferFrom here calls OnChanged again with the same name. XPO's
            // SetPropertyValue raises a change only when the value differs, so the second pass
            // finds nothing new and stops.
            if (propertyName == nameof(RefTransferFrom) || propertyName == nameof(TransferLink))
            {
                // RefTransferFrom mirrors the link's source document code. Removing the link
                // clears it.
                if (TransferLink != null) RefTransferFrom = TransferLink.FromDocCode;
                else RefTransferFrom = null;
            }
        }

        #region IStockTransactionItem

        /// <summary>
        /// Explicit interface members that expose the same Stock, location and UOM as the public
        /// properties.
        /// </summary>
        Stocks IStockTransactionItem.Stock
        {
            get { return Stock; }
        }

        StockLocations IMultiLocation.StockLocation
        {
            get { return StockLocation; }
            set { StockLocation = value; }
        }
        protected override PelriNo.Common.StockPostingType PostingType
        {
            get { return PelriNo.Common.StockPostingType.StockOut; }
        }

        /// <summary>
        /// Setting a document that is not a StockAssembly stores null, because of the as-cast.
        /// </summary>
        protected override BOMDocBase DocBase
        {
            get => StockAssembly;
            set => StockAssembly = value as StockAssembly;
        }

        UOMs IStockTransactionItem.UOM
        {
            get { return UOM; }
            set { UOM = value; }
        }

        /// <summary>
        /// Reads the line UnitCost. IStockEntriesItem.Price reads it, and it is marked as an Excel
        /// template member.
        /// </summary>
        [ExcelTemplateMember]
        private decimal UnitPrice
        {
            get { return UnitCost; }
        }

        #endregion

        #region IDetailBase

        string IDetailBase.Description
        {
            get { return Description; }
        }

        string IDetailBase.ReferenceNo
        {
            // A detached line reports an empty reference. Otherwise it reports the header
            // ReferenceNo, so every line of one assembly shares the same reference.
            get { if (StockAssembly == null) return string.Empty; else return StockAssembly.ReferenceNo; }
        }

        /// <summary>
        /// Both amounts are the line SubTotal. No currency conversion is applied between the local
        /// and document amounts.
        /// </summary>
        private decimal Amount
        {
            get { return SubTotal; }
        }

        private decimal AmountLocal
        {
            get { return SubTotal; }
        }

        #endregion

        #region Features

        /// <summary>
        /// Hidden from both views and kept only for ordering.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false)]
        public int Pos
        {
            get
            {
                return fPos;
            }
            set
            {
                SetPropertyValue<int>(nameof(Pos), ref fPos, value);
            }
        }

        /// <summary>
        /// Ref1 to Ref5 are hidden free-text references of at most 50 characters each. This class
        /// sets none of them.
        /// </summary>
        [Size(50)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string Ref1
        {
            get
            {
                return fRef1;
            }
            set
            {
                SetPropertyValue<string>(nameof(Ref1), ref fRef1, value);
            }
        }

        [Size(50)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string Ref2
        {
            get
            {
                return fRef2;
            }
            set
            {
                SetPropertyValue<string>(nameof(Ref2), ref fRef2, value);
            }
        }

        [Size(50)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string Ref3
        {
            get
            {
                return fRef3;
            }
            set
            {
                SetPropertyValue<string>(nameof(Ref3), ref fRef3, value);
            }
        }

        [Size(50)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string Ref4
        {
            get
            {
                return fRef4;
            }
            set
            {
                SetPropertyValue<string>(nameof(Ref4), ref fRef4, value);
            }
        }

        [Size(50)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string Ref5
        {
            get
            {
                return fRef5;
            }
            set
            {
                SetPropertyValue<string>(nameof(Ref5), ref fRef5, value);
            }
        }

        /// <summary>
        /// Read from system settings on every access. The Disable_Qty appearance rule uses it to
        /// lock the quantity.
        /// </summary>
        [Browsable(false), NonPersistent]
        public bool NotAllowedModifyQty { get { return SystemData.GetSystemData<bool>(Session, "NotAllowedModifyQuantityInStockAssembly", false); } }

        /// <summary>
        /// Returns the header location, or null while the line has no assembly.
        /// </summary>
        [Browsable(false), NonPersistent]
        public StockLocations MasterLocation
        {
            get
            {
                return StockAssembly == null ? null : StockAssembly.StockLocation;
            }
        }

        /// <summary>
        /// Stored in the IsWastage column. Nothing in this class reads it.
        /// </summary>
        [Persistent("IsWastage"), DisplayName("Wastage")]
        public bool IsWastage
        {
            get { return isWastage; }
            set { SetPropertyValue<bool>(nameof(IsWastage), ref isWastage, value); }
        }

        #endregion

        #region SysaVel

        /// <summary>
        /// At most 30 characters, read-only in the UI and left out of clones, so a copied line does
        /// not claim the same transfer source.
        /// </summary>
        [Persistent("RefTransferFrom"), VisibleInListView(false), VisibleInDetailView(false)]
        [Size(30), NonCloneable]
        [ModelDefault("AllowEdit", "false")]
        public string RefTransferFrom
        {
            get => fRefTransferFrom;
            set => SetPropertyValue(nameof(RefTransferFrom), ref fRefTransferFrom, value);
        }

        /// <summary>
        /// Loaded only when first read. Because it is aggregated, the link is owned by this line,
        /// and it is not cloned. While it is set, the Disable_Stock_Transferred rule locks Stock
        /// and the link in the UI.
        /// </summary>
        [DisplayName("Transfer From")]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        [NonCloneable, Delayed]
        [Aggregated, VisibleInListView(false)]
        public PelriNo.BO.Inventory.StockTransferLink TransferLink
        {
            get => GetDelayedPropertyValue<PelriNo.BO.Inventory.StockTransferLink>(nameof(TransferLink));
            set => SetDelayedPropertyValue(nameof(TransferLink), value);
        }

        /// <summary>
        /// Assigning a link that is not a StockTransferLink stores null, because of the as-cast.
        /// </summary>
        PelriNo.Interfaces.IInventoryTransferLink PelriNo.Interfaces.IInventoryTransferTo.TransferLink
        {
            get => TransferLink;
            set => TransferLink = value as BO.Inventory.StockTransferLink;
        }

        #endregion

        #region Serial No

        /// <summary>
        /// Serial numbers are attached to the parent assembly, not to the line. A detached line has
        /// no document.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false)]
        IDocBase PelriNo.Common.ISerialNumber.Doc
        {
            get { return StockAssembly; }
        }

        /// <summary>
        /// Shown disabled wherever it is displayed.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false)]
        [Appearance("StockType", Enabled = false)]
        public PelriNo.Common.StockInOutSerialNoType StockType
        {
            get
            {
                return _StockType;
            }
            set
            {
                SetPropertyValue(nameof(StockType), ref _StockType, value);
            }
        }

        /// <summary>
        /// The text may be unlimited in length and is loaded only when first read, so list queries
        /// do not fetch it.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false)]
        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.SerialNo)]
        [Appearance("SerialNumber", Enabled = false)]
        [Size(SizeAttribute.Unlimited), Delayed(true)]
        public string SerialNumber
        {
            get { return GetDelayedPropertyValue<string>(nameof(SerialNumber)); }
            set { SetDelayedPropertyValue(nameof(SerialNumber), value); }
        }

        [VisibleInDetailView(false), VisibleInListView(false)]
        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.SerialNo)]
        [Appearance("SerialNumberRef1", Enabled = false)]
        [Size(SizeAttribute.Unlimited)]
        public string SerialNumberRef1
        {
            get { return GetDelayedPropertyValue<string>(nameof(SerialNumberRef1)); }
            set { SetDelayedPropertyValue(nameof(SerialNumberRef1), value); }
        }

        [VisibleInDetailView(false), VisibleInListView(false)]
        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.SerialNo)]
        [Appearance("SerialNumberRef2", Enabled = false)]
        [Size(SizeAttribute.Unlimited)]
        public string SerialNumberRef2
        {
            get { return GetDelayedPropertyValue<string>(nameof(SerialNumberRef2)); }
            set { SetDelayedPropertyValue(nameof(SerialNumberRef2), value); }
        }

        /// <summary>
        /// Expands the stored serial text through the helper and joins the results with commas. It
        /// returns an empty string when there is no serial text.
        /// </summary>
        [NonPersistent]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.SerialNo)]
        public string SerialNumberRange
        {
            get
            {
                if (!string.IsNullOrEmpty(SerialNumber))
                {
                    var v = PelriNo.Helpers.SerialNumberStringHelper.GetSerialNumbersRange(SerialNumber);
                    return string.Join(",", v);
                }
                else return "";
            }
        }

        /// <summary>
        /// Shows "Yes" whenever serial text exists. The getter always derives from SerialNumber and
        /// ignores what the setter stores; the setter raises a change that the immediate-post
        /// editor can react to.
        /// </summary>
        [NonPersistent]
        [ImmediatePostData]
        [EditorAlias("SysaVelSerialNumberEditor")]
        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.SerialNo)]
        [DisplayName("Serial No")]
        public string SerialNoCol
        {
            get
            {
                if (!string.IsNullOrEmpty(SerialNumber))
                    return "Yes";
                else return "";
            }
            set
            {
                SetPropertyValue(nameof(SerialNoCol), value);
            }
        }

        #endregion

        #region IMasterDetailObject, PelriNo.Interfaces.IMasterObject

        /// <summary>
        /// Setting a master that is not a StockAssembly detaches the line, because of the as-cast.
        /// </summary>
        PelriNo.Interfaces.IMasterObject IMasterDetailObject.MasterObject
        {
            get { return StockAssembly; }
            set { StockAssembly = value as StockAssembly; }
        }

        #endregion

        #region INegativeStockControl

        /// <summary>
        /// The line's own Id stands in as the document key for negative-stock checks.
        /// </summary>
        Guid INegativeStockControl.DocumentId
        {
            get { return Id; }
        }

        IEnumerable<INegativeStockControlItem> INegativeStockControl.StockControlItems
        {
            get
            {
                // The line acts as its own document for negative-stock checks, so each line is
                // checked alone.
                return new StockAssemblyDetail[] { this };
            }
        }

        /// <summary>
        /// The quantity checked is Qty in the line's own unit, with no UOM rate applied.
        /// </summary>
        decimal INegativeStockControlItem.StockOutQty
        {
            get => Qty;
        }

        StockLocations INegativeStockControlItem.StockLocation
        {
            get
            {
                // Falls back to the header location when the line has none. This requires
                // StockAssembly to be set at that point.
                if (StockLocation != null) return StockLocation;
                else return StockAssembly.StockLocation;
            }
        }

        /// <summary>
        /// Batch checks also use a one-element list holding only this line.
        /// </summary>
        IEnumerable<INegativeBatchNoItem> INegativeBatchNoControl.StockBatchNoItems
        {
            get
            {
                return new StockAssemblyDetail[] { this };
            }
        }

        /// <summary>
        /// Reorder-level checks use the same line quantity as the negative-stock check.
        /// </summary>
        decimal IStockReorderLevelControlItem.StockOutQty
        {
            get
            {
                return Qty;
            }
        }

        #endregion

        #region SysaVel Module 2 features.

        /// <summary>
        /// The batch is required only when IsBatchNoRequired is set, and is disabled when the stock
        /// does not use batch numbers.
        /// </summary>
        [Persistent("StockBatchNumberId")]
        [DataSourceCriteriaProperty(nameof(StockBatchNumberCriteria))]
        [ImmediatePostData]
        [DisplayName("Batch No")]
        [SysaVelModule2Member(PelriNo.Sys.ModuleValue2.BatchNo)]
        [Appearance("StockBatchNumber", Enabled = false, Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False")]
        [NonCloneable]
        [RuleRequiredField("StockAssemblyDetails_StockBatchNumber_Required", DefaultContexts.Save, TargetCriteria = "IsBatchNoRequired")]
        [EditorAlias("StockBatchNumberPropertyEditor")]
        public BO.BatchNumber.StockBatchNumbers StockBatchNumber
        {
            // Choices are filtered through StockBatchNumberCriteria, and the value is posted
            // immediately so dependent fields update.
            get { return fStockBatchNumber; }
            set { SetPropertyValue<BO.BatchNumber.StockBatchNumbers>(nameof(StockBatchNumber), ref fStockBatchNumber, value); }
        }

        /// <summary>
        /// Rebuilt from the session and the current Stock on every read. When Stock changes, the
        /// batch list follows it.
        /// </summary>
        [Browsable(false)]
        public CriteriaOperator StockBatchNumberCriteria
        {
            get
            {
                return Helpers.StockBatchNumberHelper.GetStockBatchNumberCriteria(Session, Stock);
            }
        }

        [NonPersistent]
        [ImmediatePostData]
        [Browsable(false)]
        public bool IsBatchNoRequired
        {
            // A plain field, not persisted and raising no change event. Whoever sets it must do so
            // before validation so the required rule sees it.
            get { return _IsBatchNoRequired; }
            set { _IsBatchNoRequired = value; }
        }

        /// <summary>
        /// Batch numbers, like serial numbers, are attached to the parent assembly.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false)]
        IDocBase IBatchNo.Doc
        {
            get { return StockAssembly; }
        }

        #endregion

        /// <summary>
        /// Stock entries see the same Stock and UOM as the line itself.
        /// </summary>
        Stocks IStockEntriesItem.Stock
        {
            get { return Stock; }
        }

        UOMs IStockEntriesItem.UOM
        {
            get { return UOM; }
            set { UOM = value; }
        }

        decimal IStockEntriesItem.Price
        {
            get { return UnitPrice; }
            // Setting the price writes UnitCost, while reading goes through UnitPrice, which
            // returns UnitCost.
            set { UnitCost = value; }
        }

        /// <summary>
        /// Stock entries are attached to the parent assembly. A detached line reports no document.
        /// </summary>
        IDocBase IStockEntriesItem.Doc
        {
            get { return StockAssembly; }
        }

        /// <summary>
        /// Entries from these lines always report the SAM price type.
        /// </summary>
        PelriNo.BO.Inventory.StockEntriesPriceType IStockEntriesItem.PriceType
        {
            get { return PelriNo.BO.Inventory.StockEntriesPriceType.SAM; }
        }

        /// <summary>
        /// The detail location maps straight to the line StockLocation. Its master is the parent
        /// assembly, or null while the line has no assembly.
        /// </summary>
        StockLocations IDetailLocation.Location
        {
            get { return StockLocation; }
            set { StockLocation = value; }
        }

        IMasterLocation IDetailLocation.MasterObject
        {
            get { return this.StockAssembly; }
        }
    }
}
