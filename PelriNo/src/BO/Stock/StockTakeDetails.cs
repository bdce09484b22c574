/*
 * Records one counted line of a stock take and compares the counted Qty with the book balance of
 * the same stock. The book balance is the sum of StockTransactions Qty up to the stock take's
 * date. It is filtered by the master's location, and also by batch number when the FnB module is
 * enabled. OnLoaded and OnChanged recompute the non-persistent CurrentBalance and Variance, and
 * copy them into the persisted PrevBalance and PrevVariance while the master is not yet
 * transferred; once it is transferred, the loaded line shows the stored copies instead. The
 * packing members split Qty into counts of the stock's highest-rate UOM and loose base units.
 * StockTakeLinks is a separate persisted record that ties an adjustment detail to a matched stock
 * take.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.ConditionalAppearance;

using PelriNo.Attributes;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.BO.Base;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.BO.BatchNumber;
using PelriNo.Helpers;
using PelriNo.ValidationRules;

namespace PelriNo.BO.Stock
{
    /// <summary>
    /// A stock take line. Most interface members forward to the owning StockTake, so the line
    /// expects its master to be set before those members are read.
    /// </summary>
    [ProcessCurrentObject(false)]
    [RuleStockHsnRequired(StockHsnTargetModule.StocksModule)]
    public class StockTakeDetails : XPBaseObject, Sys.Interfaces.IPosition, IStockItemDescription, IMasterDetailObject, INumbering, ISupportZoomIn, IStockTransactionItem, ISupportLoadStock, Common.ISerialNumber, Common.ISerialNumberStockInOut
,IStockItemBase, IDetailBase, IBaseObject, IMultiLocation, IBatchNo, IStockDetailWithUOM, IPackingUOMStock, IPackingUOM
    {
        /// <summary>
        /// Backing field for the non-persistent Barcode lookup value; it is never saved.
        /// </summary>
        private string _Barcode;
        /// <summary>
        /// Book balance and variance are held in plain fields and are never stored. OnLoaded and
        /// OnChanged write them directly, so those writes raise no property change.
        /// </summary>
        private decimal _CurrentBalance;
        private decimal _Variance;
        private StockLocations _Location;
        /// <summary>
        /// Unit price for the two interface members that expose it; it is not persisted, so it only
        /// lives as long as this object instance.
        /// </summary>
        private decimal _UnitPrice;
        private bool _IsBatchNoRequired;
        /// <summary>
        /// Stored values behind the persisted PackingUOM1, PackingUOM2 and HighestUOM; their
        /// getters return a live value instead whenever it differs.
        /// </summary>
        private decimal fPackingUOM1;
        private decimal fPackingUOM2;
        private string fHighestPackingUOM;
        /// <summary>
        /// Backing fields for the non-persistent PackingUOM, Packing and PackingQty members.
        /// </summary>
        private UOMs fPackingUOM;
        private decimal fPacking;
        private decimal fPackingQty;

        public StockTakeDetails(Session session)
            : base(session)
        {
        }

        /// <summary>
        /// AfterConstruction runs only for newly created objects, so each new line gets a fresh
        /// Guid key, while loaded lines keep their stored key.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();

            Id = Guid.NewGuid();
        }

        [Key(true)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public Guid Id
        {
            get { return GetPropertyValue<Guid>("Id"); }
            set { SetPropertyValue("Id", value); }
        }

        [Size(10)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string Numbering
        {
            get { return GetPropertyValue<string>("Numbering"); }
            set { SetPropertyValue("Numbering", value); }
        }

        /// <summary>
        /// Owning stock take; the association pairs this reference with the master's detail
        /// collection, stored in the StockTakeId column.
        /// </summary>
        [Association("StockTakeDetailsReferencesStockTake")]
        [Persistent("StockTakeId")]
        public StockTake StockTake
        {
            get { return GetPropertyValue<StockTake>("StockTake"); }
            set { SetPropertyValue("StockTake", value); }
        }

        /// <summary>
        /// The lookup only offers active stocks that are not bundled and have an empty or null item
        /// type code.
        /// </summary>
        [ImmediatePostData]
        [DataSourceCriteria("IsActive And (IsNull(ItemTypeCode) Or ItemTypeCode = '') And IsBundled = False")]
        [Persistent("StockId")]
        [ExcelTemplateMember]
        public Stocks Stock
        {
            get { return GetPropertyValue<Stocks>("Stock"); }
            set
            {
                SetPropertyValue("Stock", value);
                // The reset only runs for edits made outside load and save. Only a null value
                // clears the line; choosing another stock keeps the current Description, Qty and
                // UOM.
                if (!IsLoading && !IsSaving) // When do transaction item copying, Stock is null
                {
                    if (value == null)
                    {
                        Description = string.Empty;
                        Qty = 0;

                        UOM = null;
                    }
                }
            }
        }

        [NonPersistent]
        [System.ComponentModel.Browsable(false)]
        [ImmediatePostData]
        public string Barcode
        {
            // When a Stock is already chosen, the typed value is ignored and the stock's own
            // barcode is kept. Only a line without a stock uses the value to look one up.
            get { return _Barcode; }
            set
            {
                if (this.Stock != null)
                {
                    _Barcode = this.Stock.BarCode;
                }
                else
                {
                    _Barcode = value;

                    if (!string.IsNullOrEmpty(value))
                    {
                        // FindObject gives null when no stock has this barcode, and the Stock
                        // setter then clears Description, Qty and UOM. An empty barcode leaves
                        // Stock untouched.
                        this.Stock = Session.FindObject<Stocks>(CriteriaOperator.Parse("BarCode = ?", value));

                        // Raised explicitly so that views bound to Stock refresh after a stock is
                        // found by barcode.
                        RaisePropertyChangedEvent("Stock");
                    }
                }
            }
        }

        [Size(250)]
        [ExcelTemplateMember]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        public int Pos
        {
            get { return GetPropertyValue<int>("Pos"); }
            set { SetPropertyValue("Pos", value); }
        }

        #region UOM, Qty (Duplicated with StockTransactionLinkDetail - Problem to follow with different default UOM Rate while StockTransferDetail link qty from StockTransferDetail)
        // UOM's DataSourceCriteria is use Stock only, disable UOM in GUI when link Stock is null
        [Persistent("UOMId")]
        [DataSourceCriteria("Stock = '@This.Stock' And IsActive = True")]
        [Appearance("UOM", Enabled = false, Criteria = "IsNull(Stock)")]
        [RuleRequiredField(TargetCriteria = "Not IsNull(Stock)")]
        [ExcelTemplateMember]
        public UOMs UOM
        {
            // Required only once a Stock is chosen. The lookup lists just the active UOMs that
            // belong to this line's stock.
            get { return GetPropertyValue<UOMs>("UOM"); }
            set { SetPropertyValue("UOM", value); }
        }

        [Appearance("Qty", Enabled = false, Criteria = "IsNull(Stock)")]
        [EditorAlias("QtyPropertyEditor")]
        [Rounding(typeof(QtyRounding))]
        [ExcelTemplateMember]
        public decimal Qty
        {
            // Counted quantity in the line's UOM; each change to it reaches OnChanged, which
            // recomputes Variance as Qty minus CurrentBalance.
            get { return GetPropertyValue<decimal>("Qty"); }
            set { SetPropertyValue("Qty", value); }
        }
        #endregion

        [NonPersistent]
        [NonCloneable]
        [EditorAlias("QtyPropertyEditor")]
        [Rounding(typeof(QtyRounding))]
        [ModelDefault("AllowEdit", "false")]
        public decimal CurrentBalance
        {
            // Book balance as of the stock take date; read-only in the UI and filled by OnLoaded
            // and OnChanged.
            get { return _CurrentBalance; }
            set { SetPropertyValue("CurrentBalance", ref _CurrentBalance, value); }
        }

        [NonPersistent]
        [NonCloneable]
        [EditorAlias("QtyPropertyEditor")]
        [Rounding(typeof(QtyRounding))]
        [ModelDefault("AllowEdit", "false")]
        public decimal Variance
        {
            // Counted Qty minus CurrentBalance. Example: 8 counted against a balance of 10 gives
            // -2.
            get { return _Variance; }
            set { SetPropertyValue("Variance", ref _Variance, value); }
        }

        [EditorAlias("QtyPropertyEditor")]
        [Rounding(typeof(QtyRounding))]
        [NonCloneable]
        [ModelDefault("AllowEdit", "false")] // Only able to input "Qty", not allow modify "Balance" directly
        [ExcelTemplateMember]
        public decimal PrevBalance
        {
            // Persisted copy of the balance. While the master is not transferred it follows
            // CurrentBalance; after transfer, OnLoaded shows it as the balance.
            get { return GetPropertyValue<decimal>("PrevBalance"); }
            set { SetPropertyValue("PrevBalance", value); }
        }

        [EditorAlias("QtyPropertyEditor")]
        [Rounding(typeof(QtyRounding))]
        [NonCloneable]
        [ModelDefault("AllowEdit", "false")]
        [ExcelTemplateMember]
        public decimal PrevVariance
        {
            // Persisted copy of Variance with the same rule as PrevBalance: refreshed until the
            // master is transferred, then used as the shown variance.
            get { return GetPropertyValue<decimal>("PrevVariance"); }
            set { SetPropertyValue("PrevVariance", value); }
        }

        [NonPersistent]
        [Browsable(false)]
        public StockLocations Location
        {
            // Non-persistent; OnLoaded and OnChanged always set it to the master's StockLocation
            // before querying. A null location selects transactions whose LocationId is null.
            get { return _Location; }
            set { SetPropertyValue<StockLocations>("Location", ref _Location, value); }
        }

        /// <summary>
        /// Recomputes the balance each time a line with a stock is loaded. It reads StockTake, so
        /// the master is expected to be present.
        /// </summary>
        protected override void OnLoaded()
        {
            base.OnLoaded();

            if (this.Stock != null)
            {
                // The location is taken from the master, not from the line, so every line of one
                // stock take queries the same location.
                _Location = this.StockTake.StockLocation;

                object result;
                // With the FnB module enabled, the balance is also narrowed to this line's batch
                // number, and StockBatchNumber.Id is read for the query.
                if (SysaVelModuleHelper.IsModuleEnabled(Sys.ModuleValue2.FnB, SYSAVEL.ERP.Sys.Plugin.Base.ModuleType.EntModule))
                {
                    if (Location != null)
                        result = Session.ExecuteScalar(@"SELECT SUM(Qty) FROM StockTransactions WHERE StockId = @p0 AND LocationId = @p1 AND TransactionDate <= @p2 AND StockBatchNumberId = @p3", new QueryParameterCollection(new OperandValue(Stock.Id), new OperandValue(Location.Id), new OperandValue(StockTake.StockTakeDate), new OperandValue(StockBatchNumber.Id)));
                    else
                        result = Session.ExecuteScalar(@"SELECT SUM(Qty) FROM StockTransactions WHERE StockId = @p0 AND LocationId is null AND TransactionDate <= @p1 AND StockBatchNumberId = @p2", new QueryParameterCollection(new OperandValue(Stock.Id), new OperandValue(StockTake.StockTakeDate), new OperandValue(StockBatchNumber.Id)));
                    // SUM over no matching rows gives no value; a null result is treated as a
                    // balance of 0.
                    _CurrentBalance = decimal.Parse(result == null ? "0" : result.ToString());
                }
                else
                {
                    if (Location != null)
                        result = Session.ExecuteScalar(@"SELECT SUM(Qty) FROM StockTransactions WHERE StockId = @p0 AND LocationId = @p1 AND TransactionDate <= @p2", new QueryParameterCollection(new OperandValue(Stock.Id), new OperandValue(Location.Id), new OperandValue(StockTake.StockTakeDate)));
                    else
                        result = Session.ExecuteScalar(@"SELECT SUM(Qty) FROM StockTransactions WHERE StockId = @p0 AND LocationId is null AND TransactionDate <= @p1", new QueryParameterCollection(new OperandValue(Stock.Id), new OperandValue(StockTake.StockTakeDate)));
                    _CurrentBalance = decimal.Parse(result == null ? "0" : result.ToString());
                }

                // Assigned to the field, so loading raises no change and does not mark the line
                // modified through this value.
                _Variance = Qty - CurrentBalance;

                // Before transfer, the stored copies are refreshed from the live figures and are
                // assigned only when they differ. After transfer, the live figures are discarded
                // in favour of the stored ones.
                if (!this.StockTake.IsTransferred)
                {
                    if (PrevBalance != CurrentBalance)
                        PrevBalance = CurrentBalance;
                    if (PrevVariance != Variance)
                        PrevVariance = Variance;
                }
                else
                {
                    // Example: a transferred line saved with PrevBalance 10 and PrevVariance -2
                    // shows 10 and -2, even if later transactions changed the live sum.
                    _CurrentBalance = PrevBalance;
                    _Variance = PrevVariance;
                }
            }
        }

        /// <summary>
        /// Keeps CurrentBalance and Variance in step with user edits. It does nothing while loading
        /// or saving or when the line has no master.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            if (!IsLoading && !IsSaving && StockTake != null)
            {
                // The batch number only triggers a new balance query when the FnB module is
                // enabled, matching the batch filter applied inside the query.
                if (propertyName == "Stock" || propertyName == "Location" || (SysaVelModuleHelper.IsModuleEnabled(Sys.ModuleValue2.FnB, SYSAVEL.ERP.Sys.Plugin.Base.ModuleType.EntModule) && propertyName == "StockBatchNumber"))
                {
                    if (this.Stock != null)
                    {
                        // The field is set directly, so this assignment raises no Location change
                        // and does not re-enter this branch.
                        _Location = this.StockTake.StockLocation;

                        object result;
                        if (SysaVelModuleHelper.IsModuleEnabled(Sys.ModuleValue2.FnB, SYSAVEL.ERP.Sys.Plugin.Base.ModuleType.EntModule))
                        {
                            if (Location != null)
                                result = Session.ExecuteScalar(@"SELECT SUM(Qty) FROM StockTransactions WHERE StockId = @p0 AND LocationId = @p1 AND TransactionDate <= @p2 AND StockBatchNumberId = @p3", new QueryParameterCollection(new OperandValue(Stock.Id), new OperandValue(Location.Id), new OperandValue(StockTake.StockTakeDate), new OperandValue(StockBatchNumber.Id)));
                            else
                                result = Session.ExecuteScalar(@"SELECT SUM(Qty) FROM StockTransactions WHERE StockId = @p0 AND LocationId is null AND TransactionDate <= @p1 AND StockBatchNumberId = @p2", new QueryParameterCollection(new OperandValue(Stock.Id), new OperandValue(StockTake.StockTakeDate), new OperandValue(StockBatchNumber.Id)));
                            // The balance is written to the field, so no CurrentBalance change is
                            // raised from this branch. Variance is recomputed here only when Qty
                            // or CurrentBalance is changed through its setter.
                            _CurrentBalance = decimal.Parse(result == null ? "0" : result.ToString());
                        }
                        else
                        {
                            if (Location != null)
                                result = Session.ExecuteScalar(@"SELECT SUM(Qty) FROM StockTransactions WHERE StockId = @p0 AND LocationId = @p1 AND TransactionDate <= @p2", new QueryParameterCollection(new OperandValue(Stock.Id), new OperandValue(Location.Id), new OperandValue(StockTake.StockTakeDate)));
                            else
                                result = Session.ExecuteScalar(@"SELECT SUM(Qty) FROM StockTransactions WHERE StockId = @p0 AND LocationId is null AND TransactionDate <= @p1", new QueryParameterCollection(new OperandValue(Stock.Id), new OperandValue(StockTake.StockTakeDate)));
                            _CurrentBalance = decimal.Parse(result == null ? "0" : result.ToString());
                        }
                    }
                }
                else if (propertyName == "Qty" || propertyName == "CurrentBalance")
                {
                    // Assigning Variance and the Prev values re-enters OnChanged with names that
                    // match no branch, so the cascade stops there.
                    Variance = Qty - CurrentBalance;

                    // The stored copies follow the live figures only until the master is
                    // transferred.
                    if (!this.StockTake.IsTransferred)
                    {
                        PrevBalance = CurrentBalance;
                        PrevVariance = Variance;
                    }
                }
            }
        }

        #region IStockItemDescription
        Stocks IStockItemDescription.Stock
        {
            get { return this.Stock; }
        }

        string IStockItemDescription.Description
        {
            get { return this.Description; }
        }
        #endregion //IStockItemDescription

        #region IMasterDetailObject
        IMasterObject IMasterDetailObject.MasterObject
        {
            get { return this.StockTake; }
            // The `as` cast stores null when the given master is not a StockTake.
            set { StockTake = value as StockTake; }
        }
        #endregion // IMasterDetailObject

        #region ISupportZoomIn
        string ISupportZoomIn.ZoomInObjectKey
        {
            // Zooming in opens the master stock take, keyed by its Id.
            get { return StockTake.Id.ToString(); }
        }
        #endregion ISupportZoomIn

        #region IStockTransactionItem
        decimal IStockTransactionItem.UnitPrice
        {
            get { return _UnitPrice; }
            set { _UnitPrice = value; }
        }

        StockPostingType IStockTransactionItem.PostingType
        {
            // Each stock take line reports itself as stock in, whatever the sign of its Qty or
            // Variance.
            get { return StockPostingType.StockIn; }
        }
        #endregion // IStockTransactionItem

        #region IDocBase
        [VisibleInDetailView(false), VisibleInListView(false)]
        public IDocBase Doc
        {
            get
            {
                // The document for this line is its master stock take.
                return this.StockTake;
            }
        }
        #endregion

        #region ISerialNumber
        [Appearance("StockType", Enabled = false)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public StockInOutSerialNoType StockType
        {
            get { return GetPropertyValue<StockInOutSerialNoType>("StockType"); }
            set { SetPropertyValue("StockType", value); }
        }

        [Appearance("SerialNumber", Enabled = false)]
        [Size(-1), Delayed(true)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public string SerialNumber
        {
            // Delayed loading: the serial number text is read from the database only when first
            // accessed.
            get { return GetDelayedPropertyValue<string>("SerialNumber"); }
            set { SetDelayedPropertyValue("SerialNumber", value); }
        }

        [Appearance("SerialNumberRef1", Enabled = false)]
        [Size(-1)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public string SerialNumberRef1
        {
            get { return GetDelayedPropertyValue<string>("SerialNumberRef1"); }
            set { SetDelayedPropertyValue("SerialNumberRef1", value); }
        }

        [Appearance("SerialNumberRef2", Enabled = false)]
        [Size(-1)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public string SerialNumberRef2
        {
            get { return GetDelayedPropertyValue<string>("SerialNumberRef2"); }
            set { SetDelayedPropertyValue("SerialNumberRef2", value); }
        }

        [NonPersistent]
        [SysaVelModule1Member(ModuleValue.NS)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public string SerialNumberRange
        {
            get
            {
                // The stored serial numbers are turned into ranges by the helper and joined with
                // commas. An empty or null value gives an empty string.
                if (!string.IsNullOrEmpty(SerialNumber))
                {
                    List<string> SNRanges = SerialNumberStringHelper.GetSerialNumbersRange(this.SerialNumber);
                    return string.Join(",", SNRanges);
                }
                else
                    return "";
            }
        }

        [NonPersistent]
        [EditorAlias("SysaVelSerialNumberEditor")]
        [System.ComponentModel.DisplayName("Serial No")]
        public string SerialNoCol
        {
            get
            {
                // Shows "Yes" as a marker when the line has any serial number text, otherwise an
                // empty string.
                if (!string.IsNullOrEmpty(this.SerialNumber))
                    return "Yes";
                else
                    return "";
            }
        }
        #endregion // ISerialNumber

        #region IDetailBase
        string IDetailBase.ReferenceNo
        {
            // The reference number is read from the master stock take.
            get { return this.StockTake.ReferenceNo; }
        }
        #endregion

        #region IMultiLocation
        StockLocations IMultiLocation.StockLocation
        {
            get
            {
                return this.StockTake.StockLocation;
            }
            set
            {
                // Writing the location through this interface changes the master's StockLocation,
                // which every line of that stock take uses for its balance.
                this.StockTake.StockLocation = value;
            }
        }
        #endregion

        #region IBatchNo
        /// <summary>
        /// Required on save only when IsBatchNoRequired is set, and disabled while there is no
        /// stock or the stock does not use batch numbers.
        /// </summary>
        [Persistent("StockBatchNumberId")]
        [RuleRequiredField("StockTakeDetails_StockBatchNumber_Required", DefaultContexts.Save, TargetCriteria = "IsBatchNoRequired")]
        [DataSourceCriteriaProperty("StockBatchNumberCriteria")]
        [Appearance("StockBatchNumber", Enabled = false, Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False")]
        [System.ComponentModel.DisplayName("Batch No")]
        [SysaVelModule2Member(Sys.ModuleValue2.FnB)]
        [NonCloneable]
        [EditorAlias("StockBatchNumberPropertyEditor")]
        [ExcelTemplateMember]
        [ImmediatePostData]
        public StockBatchNumbers StockBatchNumber
        {
            get { return GetPropertyValue<StockBatchNumbers>("StockBatchNumber"); }
            set { SetPropertyValue("StockBatchNumber", value); }
        }
        [Browsable(false)]
        public CriteriaOperator StockBatchNumberCriteria
        {
            get
            {
                // The batch lookup criteria come from the helper for the current stock, so they
                // change when Stock changes.
                return StockBatchNumberHelper.GetStockBatchNumberCriteria(Session, this.Stock);
            }
        }
        [NonPersistent]
        [ImmediatePostData]
        [Browsable(false)]
        public bool IsBatchNoRequired
        {
            // Plain field with no change notification; it only drives the save-time required rule
            // on StockBatchNumber.
            get { return _IsBatchNoRequired; }
            set { _IsBatchNoRequired = value; }
        }
        #endregion

        #region "IStockDetailWithUOM"
        decimal IStockDetailWithUOM.UnitPrice
        {
            // Read-only view of the same _UnitPrice that IStockTransactionItem.UnitPrice sets.
            get { return _UnitPrice; }
        }
        #endregion

        #region "IPackingUOM"

        [ModelDefault("AllowEdit", "False")]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [DbType("decimal(28,2)"), XafDisplayName("P UOM 1")]
        public decimal PackingUOM1
        {
            // Outside load, save and invalidation, the box count is recomputed from Qty and the
            // UOMs. That live value is returned when it differs from the stored field; otherwise
            // the stored value is returned.
            get
            {
                if (!((IXPInvalidateableObject)this).IsInvalidated && !IsSaving && !IsLoading)
                {
                    decimal val = GetDisplayPacking(1);
                    if (val != fPackingUOM1)
                        return val;
                }
                return fPackingUOM1;
            }
            set
            {
                SetPropertyValue<decimal>("PackingUOM1", ref fPackingUOM1, value);
            }
        }

        [ModelDefault("AllowEdit", "False")]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [DbType("decimal(28,2)"), XafDisplayName("P UOM 2")]
        public decimal PackingUOM2
        {
            // Same pattern as PackingUOM1, but it returns the loose base-unit remainder, or the
            // raw Qty when the stock has at most one active UOM.
            get
            {
                if (!((IXPInvalidateableObject)this).IsInvalidated && !IsSaving && !IsLoading)
                {
                    decimal val = GetDisplayPacking(2);
                    if (val != fPackingUOM2)
                        return val;
                }
                return fPackingUOM2;
            }
            set
            {
                SetPropertyValue<decimal>("PackingUOM2", ref fPackingUOM2, value);
            }
        }

        [ModelDefault("AllowEdit", "False")]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [XafDisplayName("Highest UOM Code")]
        public string HighestUOM
        {
            get
            {
                if (!((IXPInvalidateableObject)this).IsInvalidated && !IsSaving && !IsLoading)
                {
                    // Finds the code of this stock's active UOM with the largest Rate; it is null
                    // when the stock has no active UOM.
                    string val = Session.Query<UOMs>().Where(a => a.Stock == Stock && a.IsActive == true).OrderByDescending(a => a.Rate).Select(a => a.UOMCode).FirstOrDefault();
                    if (val != fHighestPackingUOM)
                        return val;
                }
                return fHighestPackingUOM;
            }
            set
            {
                SetPropertyValue<string>("HighestPackingUOM", ref fHighestPackingUOM, value);
            }
        }

        [ModelDefault("AllowEdit", "False")]
        [SysaVelModule3Member(ModuleValue3.BoxNo)]
        [XafDisplayName("Packing UOM 1")]
        [NonPersistent]
        public string DisplayPackingUOM1
        {
            get
            {
                // The count is cast to int, so any fraction is dropped. Example: 3 boxes with
                // highest UOM code BOX shows "3 BOX"; a count of 0 shows nothing.
                if (PackingUOM1 > 0)
                    return ((int)PackingUOM1) + " " + HighestUOM;
                return "";
            }
        }

        [ModelDefault("AllowEdit", "False")]
        [SysaVelModule3Member(ModuleValue3.BoxNo)]
        [XafDisplayName("Packing UOM")]
        [NonPersistent]
        public string DisplayPackingUOM2
        {
            get
            {
                // A line without a stock shows no unit after the count.
                if (PackingUOM2 > 0)
                    return ((int)PackingUOM2) + " " + this.Stock?.BaseUOM.UOMCode;
                return "";
            }
        }

        /// <summary>
        /// Returns box count (1) or loose units (2) for the current Qty. It runs several queries on
        /// each call and is called from the PackingUOM1 and PackingUOM2 getters.
        /// </summary>
        private decimal GetDisplayPacking(int PackingUOMNo)
        {
            decimal DisplayPacking = new decimal();
            var limitedUOM = Session.Query<UOMs>().Where(a => a.Stock == Stock && a.IsActive == true);
            // Splitting needs at least two active UOMs. With one or none, number 1 stays 0 and
            // number 2 is the unconverted Qty. Example: Qty 5 with a single UOM gives 0 and 5.
            if (limitedUOM.Count() > 1)
            {
                UOMs BaseUOM = this.Stock.BaseUOM;
                UOMs HighestUOM = limitedUOM.OrderByDescending(a => a.Rate).FirstOrDefault();
                // Qty is converted to base units through the line's UOM Rate; without a UOM it is
                // 0. Example: Qty 3 with Rate 12 gives 36 base units. If the highest Rate is
                // 10, that is 3 boxes and 6 loose units.
                decimal QtyInBase = this.UOM == null ? 0 : this.Qty * this.UOM.Rate;
                // The int casts truncate. Example: 36.5 base units with highest Rate 10 gives
                // BoxCount 3 and LooseUnitCount (int)6.5 = 6.
                int BoxCount = (int)(QtyInBase / HighestUOM.Rate);
                int LooseUnitCount = (int)(QtyInBase - (BoxCount * HighestUOM.Rate));
                if (PackingUOMNo == 1)
                    DisplayPacking = BoxCount;
                else
                    DisplayPacking = LooseUnitCount;
            }
            else
                if (PackingUOMNo == 2)
                DisplayPacking = this.Qty;
            return DisplayPacking;
        }

        [XafDisplayName("P UOM"), Browsable(false)]
        [NonPersistent]
        public UOMs PackingUOM
        {
            // Non-persistent packing inputs, kept only in memory for the packing UOM interfaces.
            get { return fPackingUOM; }
            set { SetPropertyValue<UOMs>("PackingUOM", ref fPackingUOM, value); }
        }
        [Browsable(false)]
        [NonPersistent]
        public decimal Packing
        {
            get { return fPacking; }
            set { SetPropertyValue<decimal>("Packing", ref fPacking, value); }
        }
        [XafDisplayName("PQty"), Browsable(false)]
        [NonPersistent]
        public decimal PackingQty
        {
            get { return fPackingQty; }
            set { SetPropertyValue<decimal>("PackingQty", ref fPackingQty, value); }
        }
        [Browsable(false)]
        public string PackingUOMInfo
        {
            // No packing summary is provided; it is always an empty string.
            get { return string.Empty; }
        }

        #endregion
    }

    /// <summary>
    /// Links a stock take adjustment detail to the stock take it was matched against. The
    /// appearance rule targets the listed actions with Visibility set to Show.
    /// </summary>
    [ProcessCurrentObject(false)]
    [Appearance("StockTakeLinks_HiddenActions", AppearanceItemType = "Action", Visibility = ViewItemVisibility.Show, TargetItems = "New;Delete;Save;SaveAndClose;SaveAndNew;PreviousObject,NextObject,Cancel;Resave")]
    public class StockTakeLinks : XPBaseObject
    {
        public StockTakeLinks(Session session)
            : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();

            // As with StockTakeDetails, each new link gets a fresh Guid key at creation.
            Id = Guid.NewGuid();
        }

        [Key(true)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public Guid Id
        {
            get { return GetPropertyValue<Guid>("Id"); }
            set { SetPropertyValue("Id", value); }
        }

        /// <summary>
        /// Read-only in the UI; one side of the association whose other end lives on
        /// StockTakeAdjustmentDetails.
        /// </summary>
        [ModelDefault("AllowEdit", "false")]
        [Association("StockTakeLinksReferencesStockTakeAdjustmentDetails")]
        public StockTakeAdjustmentDetails StockTakeAdjustmentDetail
        {
            get { return GetPropertyValue<StockTakeAdjustmentDetails>("StockTakeAdjustmentDetail"); }
            set { SetPropertyValue("StockTakeAdjustmentDetail", value); }
        }

        /// <summary>
        /// Read-only in the UI and stored in the MatchedStockTakeId column; a plain reference with
        /// no association collection on StockTake.
        /// </summary>
        [ModelDefault("AllowEdit", "false")]
        [Persistent("MatchedStockTakeId")]
        public StockTake MatchedStockTake
        {
            get { return GetPropertyValue<StockTake>("MatchedStockTake"); }
            set { SetPropertyValue("MatchedStockTake", value); }
        }
    }
}
