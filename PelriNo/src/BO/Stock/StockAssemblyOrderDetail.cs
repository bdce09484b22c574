/*
 * Holds one line of a stock assembly order, built either empty or from a BOM detail, and posted as
 * stock out. The line reports its Qty, UnitCost, UOM, Stock and parent order to the serial number,
 * batch number, stock entry, transfer and stock control interfaces it implements. Any change to
 * Qty or UnitCost tells the parent order to raise its total cost change. Views read non-persistent
 * flags and the Transferred amount to decide which fields can be edited.
 */
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.BatchNumber;
using PelriNo.BO.Inventory;
using PelriNo.BO.Maint;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Security;
using PelriNo.Sys;
using PelriNo.ValidationRules;
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Xpo;
using PelriNo.Sys.Interfaces;
using PelriNo.BO.Purchase;
using DevExpress.ExpressApp;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Stock
{
    /// <summary>
    /// Qty is locked when the NotAllowedModifyQty system flag is on. Stock and TransferLink are
    /// locked once Transferred is above zero. UnitCost is locked only when something has been
    /// transferred and AllowChangeUnitCost is false.
    /// </summary>
    [RuleStockHsnRequired(StockHsnTargetModule.StocksModule)]
    [Appearance("Disable_Qty",
    TargetItems = nameof(Qty),
    Criteria = nameof(NotAllowedModifyQty) + " = True",
    Enabled = false,
    FontColor = "Gray")]
    [Appearance("Disable_Stock_Transferred",
    TargetItems = nameof(Stock) + ", " + nameof(TransferLink),
    Criteria = nameof(Transferred) + " > 0",
    Enabled = false,
    FontColor = "Gray")]
    [Appearance("Disable_UnitCost",
    TargetItems = nameof(UnitCost),
    Criteria = nameof(Transferred) + " > 0 And " + nameof(AllowChangeUnitCost) + " = false",
    Enabled = false,
    FontColor = "Gray")]
    [CopyAlias("StkDocDtl")]
    [ProcessCurrentObject(true)]
    public class StockAssemblyOrderDetail : BOMDetailBase, IDetailBase, IMultiLocation, IPosition, IStockTransactionItem
        , ISupportAmount, ISupportProject, IStockItemDescription, ISerialNumber, ISerialNumberStockOut 
        , INumbering, IBatchNoOut, IBatchNo ,INegativeBatchNoItem, IMasterDetailObject, IStockEntriesItem, IInventoryTransferFrom, 
        INegativeStockControlItem, IStockReorderLevelControlItem
    {
        #region Fields

        /// <summary>
        /// OnChanged checks this text with string.Contains, so any property name found as a
        /// substring of "Qty,UnitCost" counts as a costing change.
        /// </summary>
        const string costingProperties = nameof(Qty) + "," + nameof(UnitCost);
        private StockAssemblyOrder fStockAssemblyOrder;
        private int fPos;
        private string fRef1;
        private string fRef2;
        private string fRef3;
        private string fRef4;
        private string fRef5;
        /// <summary>
        /// Quantity already passed on through TransferLink. Any value above zero drives the
        /// read-only appearance rules on Stock, TransferLink and UnitCost.
        /// </summary>
        private decimal _Transferred;
        private StockTransferLink _transferLink;
        private StockInOutSerialNoType _StockType;
        private StockBatchNumbers fStockBatchNumber;
        #endregion

        #region Constructors

        public StockAssemblyOrderDetail(Session session) : base(session) { }
        /// <summary>
        /// The base constructor builds the line from the BOM detail and document. Pos is then
        /// copied so the line keeps the BOM detail's ordering.
        /// </summary>
        public StockAssemblyOrderDetail(Session session, StockBOMDetail bomDetail, BOMDocBase doc)
            : base(session, bomDetail, doc)
        {
            Pos = bomDetail.Pos;
        }

        #endregion

        #region IDocTransaction Members

        /// <summary>
        /// The association name resolves to "StockAssemblyOrder_StockAssemblyOrderDetails" and must
        /// match the parent's collection side. The link is stored in column StockAssemblyOrderId.
        /// </summary>
        [Association(nameof(StockAssemblyOrder) + "_" + nameof(StockAssemblyOrderDetail) + "s"), Persistent(nameof(StockAssemblyOrder) + "Id")]
        public StockAssemblyOrder StockAssemblyOrder
        {
            get { return fStockAssemblyOrder; }
            set { SetPropertyValue(nameof(StockAssemblyOrder), ref fStockAssemblyOrder, value); }
        }

        public override void AfterConstruction()
        {
            // Each new line gets a fresh Guid Id, assigned before the base AfterConstruction runs.
            Id = Guid.NewGuid();
            base.AfterConstruction();
        }
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            // Returns before anything else while the object is loading or saving. In those phases
            // neither the base change handling nor the parent total refresh runs.
            if (IsSaving || IsLoading) return;
            base.OnChanged(propertyName, oldValue, newValue);
            // For example, editing Qty on a line attached to an order calls RaiseTotalCostChanged
            // on that order. A detached line, whose StockAssemblyOrder is null, raises nothing.
            if (StockAssemblyOrder != null && costingProperties.Contains(propertyName))
            {
                StockAssemblyOrder.RaiseTotalCostChanged();
            }
        }
        #endregion

        #region IStockTransaction Members

        Stocks IStockTransactionItem.Stock { get { return Stock; } }
        StockLocations IMultiLocation.StockLocation { get { return StockLocation; } set { StockLocation = value; } }
        /// <summary>
        /// The base class reads this value. Every line of this type posts as stock out.
        /// </summary>
        protected override StockPostingType PostingType
        {
            get
            {
                return StockPostingType.StockOut;
            }
        }

        /// <summary>
        /// The setter casts with "as", so assigning a BOMDocBase that is not a StockAssemblyOrder
        /// leaves the parent null.
        /// </summary>
        protected override BOMDocBase DocBase { get => StockAssemblyOrder; set => StockAssemblyOrder = value as StockAssemblyOrder; }
        UOMs IStockTransactionItem.UOM { get { return UOM; } set { UOM = value; } }

        #endregion
        #region ISupportAmount

        /// <summary>
        /// Exposes UnitCost under the name UnitPrice for Excel templates, and is the getter behind
        /// IStockEntriesItem.Price.
        /// </summary>
        [ExcelTemplateMember]
        private decimal UnitPrice { get { return UnitCost; } }
        string IDetailBase.Description { get { return Description; } }
        /// <summary>
        /// Returns an empty string instead of failing when the line has no parent order.
        /// </summary>
        string IDetailBase.ReferenceNo { get { if (StockAssemblyOrder == null) return string.Empty; return StockAssemblyOrder.ReferenceNo; } }
        /// <summary>
        /// Amount and AmountLocal both return SubTotal unchanged, with no currency conversion
        /// between them.
        /// </summary>
        private decimal Amount { get { return SubTotal; } }
        private decimal AmountLocal { get { return SubTotal; } }

        #endregion

        #region IStockItemDescription Members

        [VisibleInListView(false), VisibleInDetailView(false)]
        public int Pos
        {
            get { return fPos; }
            set { SetPropertyValue(nameof(Pos), ref fPos, value); }
        }

        [Size(50)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string Ref1
        {
            get
            {
                return fRef1;
            }
            set { SetPropertyValue(nameof(Ref1), ref fRef1, value); }
        }

        [Size(50)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string Ref2
        {
            get
            {
                return fRef2;
            }
            set { SetPropertyValue(nameof(Ref2), ref fRef2, value); }
        }

        [Size(50)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string Ref3
        {
            get
            {
                return fRef3;
            }
            set { SetPropertyValue(nameof(Ref3), ref fRef3, value); }
        }

        [Size(50)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string Ref4
        {
            get
            {
                return fRef4;
            }
            set { SetPropertyValue(nameof(Ref4), ref fRef4, value); }
        }

        [Size(50)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string Ref5
        {
            get
            {
                return fRef5;
            }
            set { SetPropertyValue(nameof(Ref5), ref fRef5, value); }
        }
        #endregion

        [NonPersistent]
        [Browsable(false)]
        public bool NotAllowedModifyQty
        {
            get
            {
                // Read from system data on every access, falling back to false when the setting is
                // absent. When it is true, the Disable_Qty appearance rule greys out Qty.
                return Maint.SystemData.GetSystemData<bool>(Session, "NotAllowedModifyQuantityInStockAssemblyOrder", false);
            }
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [NonCloneable]
        [NonKIVAuditable]
        [EditorAlias("QtyPropertyEditor")]
        public decimal Transferred
        {
            get => _Transferred;
            set => SetPropertyValue(nameof(Transferred), ref _Transferred, value);
        }

        [NonPersistent]
        [Browsable(false)]
        public bool AllowChangeUnitCost
        {
            get
            {
                // Finds the object space that holds this line and asks UnitCostSecurityHelper
                // whether unit cost may change on StockAssemblyOrder. The answer is recomputed on
                // each read.
                var objectSpace = XPObjectSpace.FindObjectSpaceByObject(this);
                return UnitCostSecurityHelper.CanChangeUnitCost(objectSpace, typeof(StockAssemblyOrder));
            }
        }

        /// <summary>
        /// The transfer link is aggregated, so this line owns it. It is loaded lazily, and its
        /// members are shown inline under "Transfer To".
        /// </summary>
        [Aggregated]
        [VisibleInListView(false)]
        [NonCloneable]
        [Delayed]
        [ExpandObjectMembers(ExpandObjectMembers.Always)]
        [DisplayName("Transfer To")]
        public StockTransferLink TransferLink
        {
            get => _transferLink;
            set => SetPropertyValue(nameof(TransferLink), ref _transferLink, value);
        }

        #region ISerialNumber Members

        [VisibleInListView(false), VisibleInDetailView(false)]
        IDocBase ISerialNumber.Doc
        {
            get
            {
                return StockAssemblyOrder;
            }
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [Appearance("StockType", Enabled = false)]
        public StockInOutSerialNoType StockType
        {
            get { return _StockType; }
            set { SetPropertyValue(nameof(StockType), ref _StockType, value); }
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [Appearance("SerialNumber", Enabled = false)]
        [Size(SizeAttribute.Unlimited)]
        [SysaVelModule1Member(ModuleValue.IMEI)]
        [Delayed(true)]
        public string SerialNumber
        {
            // Stored as a delayed property, so the potentially long serial number text is fetched
            // only when first read.
            get { return GetDelayedPropertyValue<string>(nameof(SerialNumber)); }
            set { SetDelayedPropertyValue(nameof(SerialNumber), value); }
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [Appearance("SerialNumberRef1", Enabled = false)]
        [Size(SizeAttribute.Unlimited)]
        [SysaVelModule1Member(ModuleValue.IMEI)]
        public string SerialNumberRef1
        {
            get { return GetDelayedPropertyValue<string>(nameof(SerialNumberRef1)); }
            set { SetDelayedPropertyValue(nameof(SerialNumberRef1), value); }
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [Appearance("SerialNumberRef2", Enabled = false)]
        [Size(SizeAttribute.Unlimited)]
        [SysaVelModule1Member(ModuleValue.IMEI)]
        public string SerialNumberRef2
        {
            get { return GetDelayedPropertyValue<string>(nameof(SerialNumberRef2)); }
            set { SetDelayedPropertyValue(nameof(SerialNumberRef2), value); }
        }

        [NonPersistent]
        [SysaVelModule1Member(ModuleValue.IMEI)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string SerialNumberRange
        {
            get
            {
                // Expands SerialNumber through SerialNumberStringHelper and joins the result with
                // commas. An empty or null SerialNumber gives "".
                if (!string.IsNullOrEmpty(SerialNumber))
                {
                    var lst = SerialNumberStringHelper.GetSerialNumbersRange(SerialNumber);
                    return string.Join(",", lst);
                }
                else
                    return "";
            }
        }

        [NonPersistent]
        [EditorAlias("SysaVelSerialNumberEditor")]
        [ImmediatePostData]//Refresh the Controller
        [DisplayName("Serial No")]
        [SysaVelModule1Member(ModuleValue.IMEI)]
        public string SerialNoCol
        {
            get
            {
                // The list column shows "Yes" whenever SerialNumber holds text and "" otherwise,
                // whatever value was last assigned through the setter.
                if (!string.IsNullOrEmpty(SerialNumber))
                    return "Yes";
                else
                    return "";
            }
            set
            {
                SetPropertyValue("SerialNoCol", value);
            }
        }
        #endregion
        #region IMasterDetailObject Members

        IMasterObject IMasterDetailObject.MasterObject { get => this.StockAssemblyOrder; set => this.StockAssemblyOrder = value as StockAssemblyOrder; }
        #endregion
        #region IBatchNoOut Members

        /// <summary>
        /// Enabled only when a Stock is chosen and that stock uses batch numbers. Required on save
        /// only while IsBatchNoRequired is true, and the lookup list is filtered by
        /// StockBatchNumberCriteria.
        /// </summary>
        [Persistent("StockBatchNumberId")]
        [DataSourceCriteriaProperty(nameof(StockBatchNumberCriteria))]
        [ImmediatePostData, NonCloneable]
        [Appearance("StockBatchNumber",
            Criteria = "IsNull(" + nameof(Stock) + ") Or " + nameof(Stock) + "." + nameof(Stock.UseBatchNo) + " = False",
            Enabled = false)]
        [RuleRequiredField("StockAssemblyOrderDetails_StockBatchNumber_Required", DefaultContexts.Save, TargetCriteria = nameof(IsBatchNoRequired))]
        [SysaVelModule2Member(ModuleValue2.BatchNumber)]
        [DisplayName("Batch No")]
        [EditorAlias("StockBatchNumberPropertyEditor")]
        public StockBatchNumbers StockBatchNumber
        {
            get { return fStockBatchNumber; }
            set { SetPropertyValue(nameof(StockBatchNumber), ref fStockBatchNumber, value); }
        }

        [Browsable(false)]
        public CriteriaOperator StockBatchNumberCriteria
        {
            get
            {
                // Built from the current Stock on each read, so the batch choices follow whichever
                // stock is selected.
                return StockBatchNumberHelper.GetStockBatchNumberCriteria(Session, Stock);
            }
        }

        /// <summary>
        /// Plain in-memory flag that is neither persisted nor derived here. It drives the
        /// StockBatchNumber required rule through its TargetCriteria.
        /// </summary>
        private bool _IsBatchNoRequired;

        [Browsable(false)]
        [NonPersistent]
        [ImmediatePostData]//for enabled and Required rule
        public bool IsBatchNoRequired
        {
            get => _IsBatchNoRequired;
            set => _IsBatchNoRequired = value;
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        IDocBase IBatchNo.Doc
        {
            get
            {
                return StockAssemblyOrder;
            }
        }
        #endregion
        Stocks IStockEntriesItem.Stock => Stock;
        UOMs IStockEntriesItem.UOM { get => UOM; set => UOM = value; }
        /// <summary>
        /// Reading returns UnitCost through UnitPrice, and writing sets UnitCost. A stock entries
        /// price therefore round-trips into the same field.
        /// </summary>
        decimal IStockEntriesItem.Price { get => UnitPrice; set => UnitCost = value; }
        IDocBase IStockEntriesItem.Doc => StockAssemblyOrder;
        StockEntriesPriceType IStockEntriesItem.PriceType => StockEntriesPriceType.SAM;
        /// <summary>
        /// Negative stock control and reorder level control both take the line's Qty as the
        /// quantity going out.
        /// </summary>
        decimal INegativeStockControlItem.StockOutQty => Qty;

        decimal IStockReorderLevelControlItem.StockOutQty => Qty;

        UOMs IInventoryTransferFrom.PackingUOM => UOM;

        /// <summary>
        /// Reads UOM.Rate directly, so UOM must be set before a transfer asks for the packing
        /// quantity.
        /// </summary>
        decimal IInventoryTransferFrom.PackingQty => UOM.Rate;
    }
}
