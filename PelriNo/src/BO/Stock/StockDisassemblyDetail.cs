/*
 * Stores one line of a stock disassembly document, which posts its item into stock as a stock-in
 * entry with quantity, unit cost, location, serial numbers and batch number. The line is linked to
 * its header through the StockDisassembly association. Many interface members simply forward to
 * that header (reference number, location, document) or to inherited values such as SubTotal,
 * UnitCost and StockLocation. Changing Qty or UnitCost tells the header to refresh its total cost.
 * For negative stock and negative batch checks, the line acts as its own control set with itself
 * as the only item, and its quantity is negated as the outgoing amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp;
using PelriNo.Attributes;
using PelriNo.Sys;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.BO.BatchNumber;
using PelriNo.ValidationRules;
using PelriNo.Interfaces;
using System.ComponentModel;
using DevExpress.Xpo.Metadata;
using PelriNo.BO.Maint;
using static DevExpress.Xpo.DB.DataStoreLongrunnersWatch;

namespace PelriNo.BO.Stock
{
    /// <summary>
    /// Qty becomes grey and read-only whenever NotAllowedModifyQty is true. Saving fails while Qty
    /// is below zero, though zero passes. An HSN rule for the stocks module is also attached.
    /// </summary>
    [AppearanceAttribute("Disable_Qty", "NotAllowedModifyQty = True",
        Enabled = false, FontColor = "Gray", TargetItems = "Qty")]
    [RuleCriteria("StockDisassemblyDetail_NotAllowedNegativeQty",
       DefaultContexts.Save, "Qty >= 0",
       CustomMessageTemplate = "Negative Qty is not allow.")]
    [RuleStockHsnRequiredAttribute(StockHsnTargetModule.StocksModule)]
    [ProcessCurrentObject(false)]
    public class StockDisassemblyDetail : BOMDetailBase, PelriNo.Sys.Interfaces.IPosition, IStockItemBase, IStockTransactionItem,
        IDetailBase, IBaseObject, IMultiLocation, ISupportProject, ISupportAmount, IStockItemDescription, 
        ISerialNumber, ISerialNumberStockIn, INumbering, 
        IBatchNoIn, IBatchNo, IMasterDetailObject, IStockEntriesItem, IDetailLocation, INegativeStockControlItem,
        INegativeStockControl, INegativeBatchNoControl, INegativeBatchNoItem
    {
        #region Fields
        /// <summary>
        /// OnChanged tests property names against this text with string.Contains, which is a
        /// substring test. "Qty" and "UnitCost" match, and so would any name found inside this
        /// text, such as "Cost".
        /// </summary>
        const string costingProperties = "Qty,UnitCost";
        private StockDisassembly fStockDisassembly;
        private int fPos;
        private string fRef1;
        private string fRef2;
        private string fRef3;
        private string fRef4;
        private string fRef5;
        private StockBatchNumbers fStockBatchNumber;
        private bool _IsBatchNoRequired = false;
        DateTime? fStockAgingDate;
        bool isWastage=false;
        /// <summary>
        /// New lines start as stock-in for serial number handling, which matches PostingType.
        /// </summary>
        StockInOutSerialNoType _StockType = StockInOutSerialNoType.StockIn;
        #endregion

        #region Constructors
        public StockDisassemblyDetail(Session session) : base(session) { }

        /// <summary>
        /// Builds a line from a BOM row. The base constructor receives the BOM row and the header,
        /// and Pos is then copied so the line takes the same position as its BOM row.
        /// </summary>
        public StockDisassemblyDetail(Session session, 
            StockBOMDetail bomDetail, BOMDocBase doc)
            : base(session, bomDetail, doc) 
        {
            Pos = bomDetail.Pos;
        }
        #endregion

        #region AfterConstruction
        public override void AfterConstruction()
        {
            base.AfterConstruction();
           
        }
        #endregion

        #region OnChanged
        protected override void OnChanged(string propertyName, 
            object oldValue, object newValue)
        {
            // Returning before base.OnChanged while XPO is saving or loading skips both the
            // inherited change handling and the header total refresh. This way, values read from
            // the database do not trigger a recalculation.
            if (IsSaving || IsLoading) return;
            base.OnChanged(propertyName, oldValue, newValue);

            // Only costing properties on a line that has a header trigger the header's total cost
            // refresh. A line with no header changes nothing upstream.
            if (StockDisassembly != null && costingProperties.Contains(propertyName))
            {
                StockDisassembly.RaiseTotalCostChanged();
            }
        }
        #endregion

        #region StockDisassembly
        [Association("StockDisassembly-Details"), Persistent("StockDisassemblyId")]
        public StockDisassembly StockDisassembly
        {
            get { return fStockDisassembly; }
            set
            {
                SetPropertyValue("StockDisassembly", ref fStockDisassembly, value);
            }
        }
        /// <summary>
        /// Private and exposed only for Excel templates. It returns UnitCost, which
        /// IStockEntriesItem.Price also reads through this property.
        /// </summary>
        [ExcelTemplateMember]
        decimal UnitPrice
        {
            get { return UnitCost; }
        }

        /// <summary>
        /// Disassembly lines always post as stock coming in.
        /// </summary>
        protected override StockPostingType PostingType
        {
            get { return StockPostingType.StockIn; }
        }
        /// <summary>
        /// The setter uses an as-cast, so assigning a BOMDocBase that is not a StockDisassembly
        /// sets the header to null.
        /// </summary>
        protected override BOMDocBase DocBase
        {
            get { return this.StockDisassembly; }
            set { StockDisassembly = value as StockDisassembly; }
        }

        string IDetailBase.ReferenceNo
        {
            get
            {
                // A line with no header reports an empty reference instead of throwing.
                if (StockDisassembly == null) return string.Empty;
                return StockDisassembly.ReferenceNo;
            }
        }

        StockLocations IMultiLocation.StockLocation
        {
            get
            {
                return StockLocation;
            }
            set
            {
                StockLocation = value;
            }
        }

        /// <summary>
        /// Amount and AmountLocal both return the same SubTotal, so no currency conversion is
        /// applied at line level.
        /// </summary>
        decimal ISupportAmount.Amount
        {
            get
            {
                return SubTotal;
            }
        }

        decimal ISupportAmount.AmountLocal
        {
            get
            {
                return SubTotal;
            }
        }
        #endregion
        #region Pos
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public int Pos
        {
            get { return fPos; }
            set { SetPropertyValue("Pos", ref fPos, value); }
        }
        #endregion

        #region Ref1
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Size(50)]
        public string Ref1
        {
            get { return fRef1; }
            set { SetPropertyValue("Ref1", ref fRef1, value); }
        }
        #endregion

        #region Ref2
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Size(50)]
        public string Ref2
        {
            get { return fRef2; }
            set { SetPropertyValue("Ref2", ref fRef2, value); }
        }
        #endregion

        #region Ref3
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Size(50)]
        public string Ref3
        {
            get { return fRef3; }
            set { SetPropertyValue("Ref3", ref fRef3, value); }
        }
        #endregion

        #region Ref4
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Size(50)]
        public string Ref4
        {
            get { return fRef4; }
            set { SetPropertyValue("Ref4", ref fRef4, value); }
        }
        #endregion

        #region Ref5
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Size(50)]
        public string Ref5
        {
            get { return fRef5; }
            set { SetPropertyValue("Ref5", ref fRef5, value); }
        }
        #endregion

        #region NotAllowedModifyQty
        /// <summary>
        /// Not cached: each read looks up the system setting in the line's session, passing false
        /// as the default. The Disable_Qty appearance rule reads this value.
        /// </summary>
        [NonPersistent, System.ComponentModel.Browsable(false)]
        public bool NotAllowedModifyQty
        {
            get
            {
                return BO.Maint.SystemData.GetSystemData<bool>(Session,
                     "NotAllowedModifyQuantityInStockDisassembly", false);
            }
        }

        #endregion

        #region MasterLocation
        [NonPersistent, System.ComponentModel.Browsable(false)]
        public StockLocations MasterLocation
        {
            get
            {
                // Null when the line has no header.
                return StockDisassembly == null ? null : StockDisassembly.StockLocation;
            }
        }

        #endregion

        /// <summary>
        /// Stored in the IsWastage column and shown as "Wastage".
        /// </summary>
        [Persistent("IsWastage"), DevExpress.Xpo.DisplayName("Wastage")]
        public bool IsWastage
        {
            get { return isWastage; }
            set { SetPropertyValue(nameof(IsWastage), ref isWastage, value); }
        }
        #region Doc
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public IDocBase Doc
        {
            get
            {
                return StockDisassembly;
            }
        }

        #endregion

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Appearance("StockType", Enabled = false)]
        public StockInOutSerialNoType StockType
        {
            get { return _StockType; }
            set { SetPropertyValue("StockType", ref _StockType, value); }
        }

        /// <summary>
        /// Size(-1) maps to text of unlimited length, and Delayed loads it from the database only
        /// when it is first read.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Appearance("SerialNumber", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.InventoryStockOut)]
        [Size(-1)]
        [Delayed(true)]
        public string SerialNumber
        {
            get { return
                    GetDelayedPropertyValue<string>("SerialNumber")
                    ; }
            set
            {
                SetDelayedPropertyValue<string>(
                    "SerialNumber"
                    , value);
            }
        }

        /// <summary>
        /// Serial Number Reference 1
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Appearance("SerialNumberRef1", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.InventoryStockOut)]
        [Size(-1)]
        public string SerialNumberRef1
        {
            get
            {
                return
                        GetDelayedPropertyValue<string>("SerialNumberRef1")
                        ;
            }
            set
            {
                SetDelayedPropertyValue<string>(
                    "SerialNumberRef1"
                    , value);
            }
        }

        /// <summary>
        /// Serial Number Reference 2
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Appearance("SerialNumberRef2", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.InventoryStockOut)]
        [Size(-1)]
        public string SerialNumberRef2
        {
            get
            {
                return
                        GetDelayedPropertyValue<string>("SerialNumberRef2")
                        ;
            }
            set
            {
                SetDelayedPropertyValue<string>(
                    "SerialNumberRef2"
                    , value);
            }
        }

        #region SerialNumberRange

        [NonPersistent, SysaVelModule1Member(ModuleValue.InventoryStockOut),
            VisibleInListView(false), VisibleInDetailView(false)]
        public string SerialNumberRange
        {
            get
            {
                // A null or empty SerialNumber gives an empty string. Otherwise the helper's range
                // result is joined with commas.
                if (!string.IsNullOrEmpty(SerialNumber))
                {
                    var serialNumberRange = SerialNumberStringHelper.
                        GetSerialNumbersRange(SerialNumber);
                    return string.Join(",", serialNumberRange);
                }
                return "";
            }
        }
        #endregion
        [NonPersistent, SysaVelModule1Member(ModuleValue.InventoryStockOut),
            ImmediatePostData, EditorAlias("SysaVelSerialNumberEditor"),
        DevExpress.Xpo.DisplayName("Serial No")]
        public string SerialNoCol
        {
            // Derived only from SerialNumber, giving "Yes" when one is present and an empty string
            // otherwise. Whatever the setter stores is therefore never read back here.
            get
            {
                if (!string.IsNullOrEmpty(SerialNumber))
                    return "Yes";
                else return "";
            }
            set
            {
                SetPropertyValue("SerialNoCol", value);
            }
        }

        /// <summary>
        /// Editable only when the line's Stock uses batch numbers. Choices are filtered by
        /// StockBatchNumberCriteria, and the value is not copied when the object is cloned. It is
        /// required on save only while IsBatchNoRequired is true.
        /// </summary>
        [Persistent("StockBatchNumberId")]
        [DataSourceCriteriaProperty("StockBatchNumberCriteria")]
        [Appearance("StockBatchNumber", Enabled = false,
            Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False")]
        [ImmediatePostData]
        [NonCloneable]
        [SysaVelModule2Member(ModuleValue2.FGStock)]
        [RuleRequiredField("StockDisassemblyDetails_StockBatchNumber_Required",
            DefaultContexts.Save, TargetCriteria = "IsBatchNoRequired")]
        [EditorAlias("StockBatchNumberPropertyEditor")]
        [DevExpress.Xpo.DisplayName("Batch No")]
        public StockBatchNumbers StockBatchNumber
        {
            get { return fStockBatchNumber; }
            set { SetPropertyValue("StockBatchNumber", ref fStockBatchNumber, value); }
        }

        #region StockBatchNumberCriteria
        [Browsable(false)]
        public CriteriaOperator StockBatchNumberCriteria
        {
            get
            {
                // Rebuilt on every read from the session and the line's current Stock, so the
                // batch choices follow any change of Stock.
                return StockBatchNumberHelper.GetStockBatchNumberCriteria(
                    Session, Stock);
            }
        }
        #endregion

        /// <summary>
        /// A plain field that is neither stored nor change-notified. It starts false on every load,
        /// so the required batch rule applies only once it has been set to true on this instance.
        /// </summary>
        [NonPersistent,ImmediatePostData, System.ComponentModel.Browsable(false)]
        public bool IsBatchNoRequired
        {
            get { return _IsBatchNoRequired; }
            set { _IsBatchNoRequired = value; }
        }
        #region IDocumentNumbering
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        IDocBase IBatchNo.Doc
        {
            get
            {
                // Reads the backing field directly, which gives the same header as the
                // StockDisassembly property.
                return fStockDisassembly;
            }
        }
        #endregion

        #region IMasterDetailObject
        IMasterObject IMasterDetailObject.MasterObject
        {
            get
            {
                return StockDisassembly;
            }
            set
            {
                StockDisassembly = value as StockDisassembly;
            }
        }
        #endregion

        #region IStockEntriesItem

        Stocks IStockEntriesItem.Stock { get { return this.Stock; } }
        UOMs IStockEntriesItem.UOM
        {
            get
            {
                return UOM;
            }
            set
            {
                UOM = value;
            }
        }

        /// <summary>
        /// Reads return UnitCost through UnitPrice, and writes go straight to UnitCost, so price
        /// and cost are one value on this line.
        /// </summary>
        decimal IStockEntriesItem.Price
        {
            get
            {
                return UnitPrice;
            }
            set
            {
                UnitCost = value;
            }
        }

        IDocBase IStockEntriesItem.Doc => this.StockDisassembly;

        BO.Inventory.StockEntriesPriceType IStockEntriesItem.PriceType => 
            BO.Inventory.StockEntriesPriceType.SDAM;
        #endregion


        #region IDetailLocation

        StockLocations IDetailLocation.Location
        {
            get
            {
                return StockLocation;
            }
            set
            {
                StockLocation = value;
            }
        }

        IMasterLocation IDetailLocation.MasterObject
        {
            get
            {
                return this.StockDisassembly;
            }
        }
        #endregion

        #region INegativeStockControl

        /// <summary>
        /// Uses this line's own Id, not the header's, because the line acts as its own control
        /// document.
        /// </summary>
        Guid INegativeStockControl.DocumentId => Id;

        IEnumerable<INegativeStockControlItem> INegativeStockControl.StockControlItems
        {
            // The line is the only item of its own control set, so each negative stock check
            // covers one line.
            get { return new StockDisassemblyDetail[] { this }; }
        }

        /// <summary>
        /// Negated because the line adds stock: a Qty of 5 reports a stock-out of -5.
        /// </summary>
        decimal INegativeStockControlItem.StockOutQty => -Qty;

        StockLocations INegativeStockControlItem.StockLocation
        {
            // Uses the line's StockLocation, and the header location when the line has none; the
            // fallback throws if the line has no header.
            get => StockLocation ?? StockDisassembly.StockLocation;
        }

        #endregion

        #region INegativeBatchNoControl

        IEnumerable<INegativeBatchNoItem> INegativeBatchNoControl.StockBatchNoItems
        {
            // The same single-item pattern is used for negative batch number checks.
            get { return new StockDisassemblyDetail[] { this }; }
        }

        #endregion

        /// <summary>
        /// Stored in a date column, so the time of day is not kept. The value is null when unset.
        /// </summary>
        [SysaVelModule3Member(ModuleValue3.FGStock)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [DbType("date")]
        public DateTime? StockAgingDate
        {
            get { return fStockAgingDate; }
            set { SetPropertyValue(nameof(StockAgingDate), ref fStockAgingDate, value); }
        }
    }
}
