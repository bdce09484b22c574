/*
 * Defines the stored line item of a stock-in document. Each row holds a stock item, its unit,
 * quantity, unit price and amount, along with location, project, cost centre, serial, batch,
 * packing and transfer data, and links back to its StockIns header through StockIn. Explicit
 * interface members map shared contracts onto the same few properties, so posting, balance,
 * negative-stock, import and transfer code can handle the line generically. OnChanged keeps
 * related values in step: a packing unit fills PackingQty, PackingQty times Packing gives Qty, and
 * Qty with UOM feeds the base-unit quantity of a linked transfer. Packing display values are
 * recomputed from the stock's active units whenever they are read, except while the object is
 * loading, saving or invalidated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using System.Drawing;
using PelriNo.Common;
using PelriNo.BO.BatchNumber;
using PelriNo.BO.Maint;
using PelriNo.Helpers;
using PelriNo.Attributes;
using PelriNo.Sys;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

using PelriNo.Interfaces;

namespace PelriNo.BO.Stock
{
    /// <summary>
    /// When the header has a Project, StockLocation or CostCentre, the matching line field is
    /// greyed and locked. A transfer link locks Stock and TransferLink, a sub-item locks Stock and
    /// UOM, and bundled rows are drawn in bold green in every column.
    /// </summary>
    [Appearance("UseMasterProject",TargetItems="Project",FontColor ="Gray",Criteria="Not IsNull(MasterProject)",Enabled =false)]
    [Appearance("UseMasterLocation", TargetItems = "StockLocation", FontColor = "Gray", Criteria = "Not IsNull(MasterLocation)", Enabled = false)]
    [Appearance("UseMasterCostCentre", TargetItems = "CostCentre", FontColor = "Gray", Criteria = "Not IsNull(MasterCostCentre)", Enabled = false)]
    [Appearance("Disable_Stock_Transferred", "Not IsNull(TransferLink)", Enabled = false, TargetItems = "Stock, TransferLink", FontColor = "Gray")]
    [Appearance("SubItem_Disabled", "IsSubItem = True", Enabled = false, TargetItems = "Stock;UOM", FontColor = "Gray")]
    [Appearance("Bundled_Green", "IsBundled = True", FontColor = "Green", FontStyle = FontStyle.Bold, TargetItems = "*")]
    [ProcessCurrentObject(true)]
    [CopyAliasAttribute("StkDocDtl")]
    [ValidationRules.RuleStockHsnRequired(ValidationRules.StockHsnTargetModule.StocksModule)]
    public class StockInDetails : XPBaseObject,IStockPostingItem,
        IBaseObject, IStockTransactionItem,IStockItemDescription, Sys.Interfaces.IPosition, IReferenceSimple, IMultiLocation,
        ISupportProject, ISupportCostCentre, ISupportAmount, ISupportNetAmount, ISupportTaxExclusiveAmount, IStockItemBase, IDetailBase,
        Interfaces.IMasterDetailObject, Interfaces.IDetailProject, Interfaces.IDetailCostCentre, ISerialNumber, ISerialNumberStockIn,
        Interfaces.INumbering, IStockDetailWithUOM, Interfaces.ISupportZoomIn, Interfaces.IDetailLocation,
        IBatchNoIn, Interfaces.IBatchNo,Interfaces.IStockBalanceByLocation, Interfaces.IInventoryTransferTo,
        Interfaces.IStockBundle,IStockEntriesItem,ISupportGroupFooter, IPackingUOMStock,
        IPackingUOM, Interfaces.IStockInExcelImport, INegativeStockControlItem, INegativeBatchNoItem
    {

        public StockInDetails(Session session) : base(session) { }
        // Runs for newly created lines. It gives each line its own Guid key and starts it
        // explicitly unbundled instead of leaving IsBundled null.
        public override void AfterConstruction()
        {
            Id = Guid.NewGuid();
            IsBundled = false;
            base.AfterConstruction();
        }
        
        Guid IBaseObject.Id { get { return Id; } }
        string IDetailBase.Description { get { return Description; ; } }
        [VisibleInListView(false),VisibleInDetailView(false)]
        string IDetailBase.ReferenceNo { get { return string.Empty; ; } }
        StockLocations IMultiLocation.StockLocation { get { return StockLocation; } set { StockLocation = value; } }

        Stocks IStockItemDescription.Stock { get { return this.Stock; } }

        string IStockItemDescription.Description { get { return Description; } }

        // The setter casts with as, so assigning a master that is not a StockIns sets StockIn to
        // null instead of throwing.
        Interfaces.IMasterObject Interfaces.IMasterDetailObject.MasterObject
        {
            get { return StockIn; } 
            set { StockIn = value as StockIns; }
        }

        // No tax or currency conversion is applied at line level. The net, local and tax-exclusive
        // amounts all return Amount unchanged.
        decimal ISupportNetAmount.NetAmount
        {
            get { return Amount; }
        }

        decimal ISupportNetAmount.NetAmountLocal
        {
            get { return Amount; }
        }

        decimal ISupportAmount.AmountLocal
        {
            get { return Amount; }
        }

        decimal ISupportTaxExclusiveAmount.TaxExclusiveAmount
        {
            get { return Amount; }
        }

        decimal ISupportTaxExclusiveAmount.TaxExclusiveAmountLocal
        {
            get { return Amount; }
        }

        string IReferenceSimple.ReferenceNo
        {
            get { return string.Empty; }
        }

        // Property setters that go through SetPropertyValue land here when a value changes.
        // Assignments made inside this method re-enter it, which chains the packing, quantity and
        // transfer updates together.
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            // Keeps the transfer link's base-unit quantity equal to Qty converted by the unit
            // rate. For example, Qty 3 in a unit of rate 12 gives 36, and with no UOM it becomes
            // 0.
            if (propertyName == "UOM" || propertyName == "Qty")
            {
                if (TransferLink != null)
                {
                    TransferLink.TransferredBaseUnit = UOM == null ? 0 : UOM.Rate * Qty;
                }
            }
            else if (propertyName=="PackingUOM")
            {
                // Picking a packing unit copies its rate into PackingQty, which re-enters
                // OnChanged and recomputes Qty. Clearing the packing unit leaves PackingQty
                // unchanged.
                if (PackingUOM != null)
                    PackingQty = PackingUOM.Rate;
            }
            else if (propertyName == "PackingQty" || propertyName =="Packing")
            {
                // Qty follows PackingQty times Packing: 3 packs at 12 each gives Qty 36. Because
                // setting Qty raises its own change, a linked transfer is updated in the same
                // pass. A Qty typed directly is overwritten the next time either packing field
                // changes.
                Qty = PackingQty * Packing;
            }
            else if (propertyName == "TransferLink")
            {
                // RefTransferFrom mirrors the source document code of the link and is cleared when
                // the link is removed.
                if (TransferLink != null)
                    RefTransferFrom = TransferLink.FromDocCode;
                else
                    RefTransferFrom = null;
            }            
            // The base notification is raised after the handling above, so nested changes it
            // caused have already been announced.
            base.OnChanged(propertyName, oldValue, newValue);
        }

        // Header values used by the Appearance rules on the class. Each returns null when the line
        // has no StockIn.
        [NonPersistent,Browsable(false)]
        public Others.Project MasterProject
        {
            get {
                return StockIn == null ? null : StockIn.Project;
            }
        }

        Others.Project Interfaces.IDetailProject.Project
        {
            get
            {
                return Project;
            }
            set
            {
                Project = value;
            }
        }

        Interfaces.IMasterProject Interfaces.IDetailProject.MasterObject
        {
            get { return StockIn; }
        }

        [NonPersistent, Browsable(false)]
        public CostCentre MasterCostCentre
        {
            get
            {
                return StockIn == null ? null : StockIn.CostCentre;
            }
        }

        CostCentre Interfaces.IDetailCostCentre.CostCentre
        {
            get
            {
                return this.CostCentre;
            }
            set
            {
                this.CostCentre = value;
            }
        }

        Interfaces.IMasterCostCentre Interfaces.IDetailCostCentre.MasterObject
        {
            get { return StockIn; }
        }

        [NonPersistent, Browsable(false)]
        public StockLocations MasterLocation
        {
            get
            {
                return StockIn == null ? null : StockIn.StockLocation;
            }
        }

        StockLocations Interfaces.IDetailLocation.Location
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

        Interfaces.IMasterLocation Interfaces.IDetailLocation.MasterObject
        {
            get { return StockIn; }
        }

        // Posting code treats these lines as stock-in postings whatever the header state.
        StockPostingType IStockTransactionItem.PostingType
        {
            get
            {
                return StockPostingType.StockIn;
            }
        }

        IDocBase ISerialNumber.Doc
        {
            get { return StockIn; }
        }
        // Hidden and read-only serial number type for the line.
        [VisibleInDetailView(false),VisibleInListView(false)]
        [Appearance("StockType", Enabled =false)]
        public StockInOutSerialNoType StockType
        {
            get { return _StockType; }
            set
            {
                SetPropertyValue<StockInOutSerialNoType>("StockType", ref _StockType, value);
            }
        }
        // Loaded on first access rather than with the row, and stored as text of unlimited length.
        // SerialNumberRange expands this value.
        [VisibleInDetailView(false), VisibleInListView(false)]
        [Delayed(true)]
        [Appearance("SerialNumber", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.SERIALNOLOTNO)]
        [Size(-1)]
        public string SerialNumber
        {
            get
            {
                return GetDelayedPropertyValue<string>("SerialNumber");
            }
            set
            {
                SetDelayedPropertyValue<string>("SerialNumber", value);
            }
        }
        [VisibleInDetailView(false), VisibleInListView(false)]
        [Appearance("SerialNumberRef1", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.SERIALNOLOTNO)]
        [Size(-1)]
        public string SerialNumberRef1
        {
            get
            {
                return GetDelayedPropertyValue<string>("SerialNumberRef1");
            }
            set
            {
                SetDelayedPropertyValue<string>("SerialNumberRef1", value);
            }
        }
        [VisibleInDetailView(false), VisibleInListView(false)]
        [Appearance("SerialNumberRef2", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.SERIALNOLOTNO)]
        [Size(-1)]
        public string SerialNumberRef2
        {
            get
            {
                return GetDelayedPropertyValue<string>("SerialNumberRef2");
            }
            set
            {
                SetDelayedPropertyValue<string>("SerialNumberRef2", value);
            }
        }

        // Not stored. Expands the serial text through SerialNumberStringHelper and joins the
        // resulting numbers with commas. A null or empty SerialNumber gives an empty string.
        [NonPersistent]
        [SysaVelModule1Member(ModuleValue.SERIALNOLOTNO)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public string SerialNumberRange
        {
            get
            {
                if(!string.IsNullOrEmpty(SerialNumber))
                {
                    List<string> slNos = SerialNumberStringHelper.GetSerialNumbersRange(SerialNumber);
                    return string.Join(",", slNos);
                }
                return "";
            }
        }

        // Marker column for the serial number editor. It reads "Yes" when the line has any serial
        // text and is empty otherwise, so its value comes from SerialNumber.
        [ImmediatePostData, EditorAlias("SysaVelSerialNumberEditor")]
        [NonPersistent]
        [SysaVelModule1Member(ModuleValue.SERIALNOLOTNO)]
        [DisplayName("Serial No")]

        public string SerialNoCol
        {
            get
            {
                if (!string.IsNullOrEmpty(SerialNumber))
                    return "Yes";
                return "";
            }
            set
            {
                SetPropertyValue<string>("SerialNoCol", value);
            }
        }

        // Required on save only while IsBatchNoRequired is true. It is disabled when no stock is
        // chosen or the stock does not use batch numbers. Choices are filtered by
        // StockBatchNumberCriteria, and the value is not carried over when the line is cloned.
        [Persistent("StockBatchNumberId"), DataSourceCriteriaProperty("StockBatchNumberCriteria"), ExcelTemplateMember]
        [Appearance("StockBatchNumber", Enabled = false, Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False"),DisplayName("Batch No")]
        [ImmediatePostData,NonCloneable]
        [SysaVelModule2Member(ModuleValue2.BATCHNO)]
        [RuleRequiredField("StockInDetails_StockBatchNumber_Required", DefaultContexts.Save, TargetCriteria="IsBatchNoRequired")]
        [EditorAlias("StockBatchNumberPropertyEditor")]
        public StockBatchNumbers StockBatchNumber
        {
            get { return fStockBatchNumber; }
            set
            {
                SetPropertyValue<StockBatchNumbers>("StockBatchNumber", ref fStockBatchNumber, value);
            }
        }

        [Browsable(false)]
        public DevExpress.Data.Filtering.CriteriaOperator StockBatchNumberCriteria
        {
            // Built on each read from the current Stock, so the batch lookup follows any stock
            // change.
            get
            {
                return StockBatchNumberHelper.GetStockBatchNumberCriteria(this.Session, Stock);
            }
        }
        // Plain non-persistent flag read by the StockBatchNumber rule. Nothing in this class sets
        // it, and its setter raises no change notification.
        [Browsable(false),NonPersistent]
        [ImmediatePostData]
        public bool IsBatchNoRequired
        {
            get { return _IsBatchNoRequired; }
            set
            {                
                _IsBatchNoRequired = value;
            }
        }
        [VisibleInDetailView(false), VisibleInListView(false)]
        IDocBase Interfaces.IBatchNo.Doc
        {
            get { return StockIn; }
        }

        string Interfaces.ISupportZoomIn.ZoomInObjectKey
        {
            // Uses the header's Id, so zooming in from a line targets its document. StockIn must
            // be set.
            get { return StockIn.Id.ToString(); }
        }

        Stocks Interfaces.IStockBalanceByLocation.Stock
        {
            get { return this.Stock; }
        }

        Guid Interfaces.IStockBalanceByLocation.DocumentId
        {
            // Returns Guid.Empty when the line has no header.
            get { if (MasterObject is IDocBase) return ((IDocBase)MasterObject).Id; else return Guid.Empty; }
        }

        // These setters let stock-balance code fill in a line. Each one goes through the normal
        // property, so SetQuitity and SetUOM also fire the OnChanged updates.
        void Interfaces.IStockBalanceByLocation.SetMaster(Interfaces.IMasterObject master)
        {
            MasterObject = master;
        }

        void Interfaces.IStockBalanceByLocation.SetLocation(StockLocations location)
        {
            StockLocation = location;
        }

        void Interfaces.IStockBalanceByLocation.SetStock(Stocks stock)
        {
            this.Stock = stock;
        }

        void Interfaces.IStockBalanceByLocation.SetQuitity(decimal qty)
        {
            Qty = qty;
        }

        void Interfaces.IStockBalanceByLocation.SetUOM(UOMs uom)
        {
            UOM = uom;
        }
        // Same as cast as the interface master: a non-StockIns value clears StockIn.
        protected Interfaces.IMasterObject MasterObject
        {
            get { return StockIn; }
            set { StockIn = value as StockIns; }
        }

        // Aggregated, so the link object belongs to this line. It is loaded lazily and not copied
        // on clone, and changing it refreshes RefTransferFrom through OnChanged.
        [Aggregated, VisibleInListView(false), NonCloneable]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        [DisplayName("Transfer From")]
        [Delayed]
        public BO.Inventory.StockTransferLink TransferLink
        {
            get
            {
                return GetDelayedPropertyValue<BO.Inventory.StockTransferLink>("TransferLink");
            }
            set
            {
                SetDelayedPropertyValue<BO.Inventory.StockTransferLink>("TransferLink", value);
            }
        }
        
        // At most 30 characters and read-only in the UI. Within this class it is assigned only
        // from OnChanged when TransferLink changes.
        [VisibleInListView(false), VisibleInDetailView(false), Size(30),NonCloneable]
        [ModelDefault("AllowEdit", "false")]
        [Persistent("RefTransferFrom")]
        public string RefTransferFrom
        {
            get { return fRefTransferFrom; }
            set
            {
                SetPropertyValue<string>("RefTransferFrom", ref fRefTransferFrom, value);
            }
        }

        Interfaces.IInventoryTransferLink Interfaces.IInventoryTransferTo.TransferLink
        {
            get { return TransferLink; }
            // A link of any other type is cast to null and clears TransferLink.
            set { TransferLink = value as BO.Inventory.StockTransferLink; }
        }
        // Nullable, but new lines start at false. Readers through IStockBundle get false for null.
        [VisibleInDetailView(false), VisibleInListView(false),ModelDefault("AllowEdit", "false")]
        public bool? IsBundled
        {
            get 
            { 
                return _IsBundled; 
            }
            set
            {
                SetPropertyValue<bool?>("IsBundled", ref _IsBundled, value);
            }
        }
        // Sub-items have Stock and UOM locked by the class-level appearance rule.
        [VisibleInDetailView(false), VisibleInListView(false), ModelDefault("AllowEdit", "false")]
        public bool IsSubItem
        {
            get
            {
                return _IsSubItem;
            }
            set
            {
                SetPropertyValue<bool>("IsSubItem", ref _IsSubItem, value);
            }
        }
        [Browsable(false)]
        public Guid BundledTransactionId
        {
            get { return _BundledTransactionId; }
            set
            {
                SetPropertyValue("BundledTransactionId", ref _BundledTransactionId, value);
            }
        }
        // Maps the nullable flag to a plain bool: null and false both give false.
        bool Interfaces.IStockBundle.IsBundled
        {
            get
            {
                if (!IsBundled.HasValue)
                    return false;
                else
                    return IsBundled.Value;
            }
        }

        Stocks IStockEntriesItem.Stock
        {
            get { return this.Stock; }
        }

        UOMs IStockEntriesItem.UOM
        {
            get
            {
                return this.UOM;
            }

            set
            {
                this.UOM = value;
            }
        }

        decimal IStockEntriesItem.Price
        {
            get
            {
                return UnitPrice;
            }

            set
            {
                UnitPrice = value;
            }
        }

        IDocBase IStockEntriesItem.Doc
        {
            get
            {
                return this.StockIn;
            }
        }

        // Price lookups identify this line type by a fixed stock-in price type. Price reads and
        // writes UnitPrice.
        BO.Inventory.StockEntriesPriceType IStockEntriesItem.PriceType
        {
            get
            {
                return Inventory.StockEntriesPriceType.SIns;
            }
        }

        decimal INegativeStockControlItem.StockOutQty
        {
            // Stock-in adds stock, so the negative-stock check sees it as a negative outflow: Qty
            // 10 gives StockOutQty -10.
            get => -Qty;
        }

        // Negative-stock checks use the line's own StockLocation, and the header's location when
        // the line has none, which requires StockIn to be set.
        StockLocations INegativeStockControlItem.StockLocation
        {
            get => StockLocation ?? StockIn.StockLocation;
        }

        private StockInOutSerialNoType _StockType;
        private StockBatchNumbers fStockBatchNumber;
        bool _IsBatchNoRequired;
        private string fRefTransferFrom;
        bool? _IsBundled;
        bool _IsSubItem;
        Guid _BundledTransactionId;
        // Stored copies of the packing display values. The getters below prefer freshly computed
        // values outside load and save.
        private decimal fPackingUOM1;
        private decimal fPackingUOM2;
        private string fHighestPackingUOM;
        private DateTime? fStockAgingDate;
        [ModelDefault("AllowEdit", "False"),VisibleInDetailView(false),VisibleInListView(false)]
        [DbType("decimal(28,2)")]
        [XafDisplayName("P UOM 1")]
        public decimal PackingUOM1
        {
            get
            {
                // Outside loading, saving and invalidation, the split is recomputed from the
                // current Qty and units, and the result is returned when it differs from the
                // stored field. The getter never writes the field, so the stored value changes
                // only through the setter.
                if (!((IXPInvalidateableObject)this).IsInvalidated && !IsSaving && !IsLoading)
                {
                    var packing = GetDisplayPacking(1);
                    if (packing != fPackingUOM1)
                        return packing;
                }
                return this.fPackingUOM1;
            }
            set
            {
                SetPropertyValue<decimal>("PackingUOM1", ref fPackingUOM1, value);
            }
        }
        [ModelDefault("AllowEdit", "False"), VisibleInDetailView(false), VisibleInListView(false)]
        [DbType("decimal(28,2)")]
        [XafDisplayName("P UOM 2")]
        public decimal PackingUOM2
        {
            get
            {
                // Same pattern as PackingUOM1, for the remainder left below the largest unit.
                if (!((IXPInvalidateableObject)this).IsInvalidated && !IsSaving && !IsLoading)
                {
                    var packing = GetDisplayPacking(2);
                    if (packing != fPackingUOM2)
                        return packing;
                }
                return this.fPackingUOM2;
            }
            set
            {
                SetPropertyValue<decimal>("PackingUOM2", ref fPackingUOM2, value);
            }
        }
        [ModelDefault("AllowEdit", "False"), VisibleInDetailView(false), VisibleInListView(false)]      
        [XafDisplayName("Highest UOM Code")]
        public string HighestUOM
        {
            get
            {
                if (!((IXPInvalidateableObject)this).IsInvalidated && !IsSaving && !IsLoading)
                {
                    // Code of this stock's active unit with the highest rate, or null when it has
                    // none. It is queried on every read outside load and save.
                    var packing = this.Session.Query<UOMs>().Where(a => a.Stock == Stock && a.IsActive).OrderByDescending(a => a.Rate).Select(a => a.UOMCode).FirstOrDefault();
                    if (packing != fHighestPackingUOM)
                        return packing;
                }
                return this.fHighestPackingUOM;
            }
            set
            {
                SetPropertyValue<string>("HighestPackingUOM", ref fHighestPackingUOM, value);
            }
        }
        [ModelDefault("AllowEdit", "False")]
        [SysaVelModule3Member(ModuleValue3.TABLETONTRACK)]       
        [XafDisplayName("Packing UOM 1")]
        [NonPersistent]       
        public string DisplayPackingUOM1
        {
            get
            {
                // Whole count of the largest unit followed by its code, for example "4" and the
                // code of a rate-12 unit. The int cast drops any fraction, and zero or less shows
                // as empty.
                if (PackingUOM1 > 0)
                    return ((int)PackingUOM1).ToString() + " " + HighestUOM;
                else
                    return "";
                
            } 
        }
        [ModelDefault("AllowEdit", "False")]
        [SysaVelModule3Member(ModuleValue3.TABLETONTRACK)]
        [XafDisplayName("Packing UOM")]
        [NonPersistent]
        public string DisplayPackingUOM2
        {
            get
            {
                // Shows the remainder against the item's base unit. This needs the stock's
                // BaseUOM to be set whenever a stock is set and PackingUOM2 is positive.
                if (PackingUOM2 > 0)
                    return ((int)PackingUOM2).ToString() + " " +  this.Stock?.BaseUOM.UOMCode;
                else
                    return "";
            }
        }

        // Splits the line's base quantity into a count of the stock's largest active unit and a
        // base-unit remainder. PackingUOMNo 1 asks for the count and any other number asks for the
        // remainder. It runs a query per call.
        private decimal GetDisplayPacking(int PackingUOMNo)
        {
            decimal pack;
            pack = 0;
            var uoms = Session.Query<UOMs>().Where(a => a.Stock == Stock && a.IsActive);
            // With two or more active units, for example Qty 50 in a unit of rate 1 with a largest
            // rate of 12: the total is 50, slot 1 gives 4 and slot 2 gives 2.
            if (uoms.Count() > 1)
            {
                var baseUOM = this.Stock.BaseUOM;
                var largestUOM = uoms.OrderByDescending(a => a.Rate).FirstOrDefault();
                // Needs Stock to be set; with no UOM the total is 0. The largest UOM is taken from
                // active units only, so an inactive larger unit never appears in the split.
                var totalQty = this.UOM == null ? 0 : Qty * this.UOM.Rate;                
                // The int casts truncate toward zero, so a fractional remainder such as 2.5 is
                // reported as 2.
                var pUOM = (int)(totalQty / largestUOM.Rate);
                var pUOMStock = (int)(totalQty - (pUOM * largestUOM.Rate));
                if (PackingUOMNo == 1)
                    pack = pUOM;
                else
                    pack = pUOMStock;
                return pack;
            }
            else if (PackingUOMNo == 2)
                pack = this.Qty;
            return pack;
        }        
        // Stored as a date without time.
        [VisibleInDetailView(false), VisibleInListView(false)]
        [SysaVelModule3Member(ModuleValue3.AGING)]
        [DbType("date")]
        public DateTime? StockAgingDate
        {
            get
            {
                return fStockAgingDate;
            }
            set
            {
                SetPropertyValue<DateTime?>("StockAgingDate", ref fStockAgingDate, value);
            }
        }
        Guid fId;
        StockIns fStockIn;
        int fPos;
        String fNumbering;
        Stocks fStock;
        String fDescription;
        String fNote;
        UOMs fUOM;
        UOMs fPackingUOM;
        decimal fPacking;
        decimal fPackingQty;
        decimal fQty;
        decimal fPrice;
        decimal fAmount;
        CostCentre fCostCentre;
        Others.Project fProject;
        StockLocations fStockLocation;
        String fItemTypeCode;
        String fRef1;
        String fRef2;
        String fRef3;
        String fRef4;
        String fRef5;
        
        // Generated key. AfterConstruction also assigns a new Guid for lines created in code.
        [Key(true),VisibleInListView(false),VisibleInDetailView(false)]
        public Guid Id
        {
            get
            {
                return fId;
            }
            set
            {
                SetPropertyValue<Guid>("Id", ref fId, value);
            }
        }
        
        // Owning header. The association lets the header list its lines, and many master lookups
        // above return null until it is set.
        [Persistent("StockInId")]
        [Association("StockInDetailsReferencesStockIns")]
        public StockIns StockIn
        {
            get
            {
                return fStockIn;
            }
            set
            {
                SetPropertyValue<StockIns>("StockIn", ref fStockIn, value);
            }
        }
        
        // Hidden position exposed through IPosition. Numbering below is limited to 5 characters.
        [VisibleInListView(false), VisibleInDetailView(false)]
        public int Pos
        {
            get
            {
                return fPos;
            }
            set
            {
                SetPropertyValue<int>("Pos", ref fPos, value);
            }
        }
        
        [Size(5)]                
        [VisibleInListView(false), VisibleInDetailView(false)]
        public String Numbering
        {
            get
            {
                return fNumbering;
            }
            set
            {
                SetPropertyValue<String>("Numbering", ref fNumbering, value);
            }
        }
        
        // The lookup offers only active stocks with an empty item type code. Choosing a stock
        // posts back immediately so that dependent lookups and appearance rules refresh.
        [Persistent("StockId"), DataSourceCriteria("IsActive And (IsNull(ItemTypeCode) Or ItemTypeCode = '')")]
        [ImmediatePostData, ExcelTemplateMember]
        public Stocks Stock
        {
            get
            {
                return fStock;
            }
            set
            {
                SetPropertyValue<Stocks>("Stock", ref fStock, value);
                // Only user or code edits reach this branch; loading and saving skip it. Clearing
                // the stock resets the line's description, quantity, price, units and packing.
                // Choosing a new stock leaves those fields as they were.
                if(!IsLoading && !IsSaving)
                {
                    if (value == null)
                    {
                        this.Description = string.Empty;
                        this.Qty = 0;
                        this.UnitPrice = 0;
                        this.UOM = null;
                        this.PackingUOM = null;
                        decimal pacing, packingQty;
                        pacing = 0;
                        packingQty = 0;
                        // Setting Packing re-enters OnChanged and recomputes Qty as PackingQty
                        // times 0, so Qty stays 0.
                        this.Packing = pacing;
                        this.PackingQty = packingQty;
                    }
                    
                }
            }
        }
        
        [Size(250), ExcelTemplateMember]
        public String Description
        {
            get
            {
                return fDescription;
            }
            set
            {
                SetPropertyValue<String>("Description", ref fDescription, value);
            }
        }
        
        [XafDisplayName("Further Desc"), Size(-1), EditorAlias("RichTextPopopPropertyEditor"), ExcelTemplateMember]
        public String Note
        {
            get
            {
                return fNote;
            }
            set
            {
                SetPropertyValue<String>("Note", ref fNote, value);
            }
        }
        
        // Limited to active units of the line's own stock, required once a stock is chosen, and
        // disabled until then.
        [Persistent("UOMId"), DataSourceCriteria("Stock = '@This.Stock' And IsActive = True")]
        [RuleRequiredField(TargetCriteria = "Not IsNull(Stock)"), ExcelTemplateMember]
        [Appearance("UOM", Enabled = false, Criteria = "IsNull(Stock)")]
        public UOMs UOM
        {
            get
            {
                return fUOM;
            }
            set
            {
                SetPropertyValue<UOMs>("UOM", ref fUOM, value);
            }
        }

        // Same lookup rules as UOM. Choosing one posts back at once so OnChanged can fill
        // PackingQty from its rate.
        [Persistent("PackingUOMId"), DataSourceCriteria("Stock = '@This.Stock' And IsActive = True")]
        [Appearance("PackingUOM", Enabled = false, Criteria = "IsNull(Stock)")]
        [ExcelTemplateMember, ImmediatePostData, XafDisplayName("P UOM")]
        public UOMs PackingUOM
        {
            get
            {
                return fPackingUOM;
            }
            set
            {
                SetPropertyValue<UOMs>("PackingUOM", ref fPackingUOM, value);
            }
        }
        // Number of packing units, stored with 8 decimal places. Changing it recomputes Qty
        // through OnChanged.
        [ImmediatePostData]
        [DbType("decimal(28,8)"),ExcelTemplateMember]
        [EditorAlias("PackingStockPropertyEditor")]
        public decimal Packing
        {
            get
            {
                return fPacking;
            }
            set
            {
                SetPropertyValue<decimal>("Packing", ref fPacking, value);
            }
        }
        // Quantity per packing unit, filled from PackingUOM's rate and read-only in the UI.
        // Changes also recompute Qty.
        [ImmediatePostData, XafDisplayName("PQty"), ModelDefault("AllowEdit", "false")]
        [DbType("decimal(28,8)"), ExcelTemplateMember]
        [EditorAlias("PackingQtyStockPropertyEditor")]
        public decimal PackingQty
        {
            get
            {
                return fPackingQty;
            }
            set
            {
                SetPropertyValue<decimal>("PackingQty", ref fPackingQty, value);
            }
        }
        [VisibleInListView(false), VisibleInDetailView(false), NonPersistent]
        public string PackingUOMInfo
        {
            get
            {
                // Empty unless both a stock and a packing unit are set. Otherwise it reads like "3
                // <packing code> x 12 <base code>", using the stock's BaseUOM.
                if(this.Stock != null && PackingUOM != null)
                {
                    // Decimal places come from system settings and default to 0. The N format also
                    // adds group separators.
                    int packingDecimalPoint = SystemData.GetSystemData<int>(Session, "PackingDecimalPointInStock", 0);
                    int packingQtyDecimalPoint = SystemData.GetSystemData<int>(Session, "PackingQtyDecimalPointInStock", 0);
                    return Packing.ToString(string.Format("N{0}", packingDecimalPoint)) + " " + PackingUOM.UOMCode + " x " + PackingQty.ToString(string.Format("N{0}", packingQtyDecimalPoint)) + " " + this.Stock.BaseUOM.UOMCode;
                }
                else
                    return "";
            }
        }
        
        // Rejected on save when negative, rounded by QtyRounding, and disabled until a stock is
        // chosen. Changes also update a linked transfer through OnChanged.
        [Appearance("Qty", Enabled = false, Criteria = "IsNull(Stock)")]
        [ImmediatePostData, PelriNo.Sys.Attributes.Rounding(typeof(PelriNo.Common.QtyRounding)), ExcelTemplateMember]
        [EditorAlias("QtyPropertyEditor")]
        [RuleValueComparison(DefaultContexts.Save, ValueComparisonType.GreaterThanOrEqual, 0,CustomMessageTemplate ="Negative Qty is not allow.")]
        public decimal Qty
        {
            get
            {
                return fQty;
            }
            set
            {
                SetPropertyValue<decimal>("Qty", ref fQty, value);
            }
        }
        
        // Stored in the Price column, rounded by PriceRounding, and disabled until a stock is
        // chosen.
        [Persistent("Price"), Appearance("UnitPrice", Enabled = false, Criteria = "IsNull(Stock)")]
        [ImmediatePostData, PelriNo.Sys.Attributes.Rounding(typeof(PelriNo.Common.PriceRounding)), PelriNo.Sys.Attributes.UnitCostMember, ExcelTemplateMember]
        [EditorAlias("PricePropertyEditor")]
        public decimal UnitPrice
        {
            get
            {
                return fPrice;
            }
            set
            {
                SetPropertyValue<decimal>("UnitPrice", ref fPrice, value);
            }
        }
        
        // Read-only. Declared as UnitPrice times Qty through CurrencyCalculator, and returned
        // as-is by every amount contract on this line.
        [PelriNo.Sys.Attributes.UnitCostMember]
        [CalculatedValue(typeof(PelriNo.Calculators.CurrencyCalculator), "UnitPrice * Qty")]
        [ModelDefault("AllowEdit", "false")]
        public decimal Amount
        {
            get
            {
                return fAmount;
            }
            set
            {
                SetPropertyValue<decimal>("Amount", ref fAmount, value);
            }
        }
        
        // Only active cost centres are offered. The field is locked when the header has a cost
        // centre.
        [Persistent("CostCentreId"), ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        public CostCentre CostCentre
        {
            get
            {
                return fCostCentre;
            }
            set
            {
                SetPropertyValue<CostCentre>("CostCentre", ref fCostCentre, value);
            }
        }
        
        // Only active projects are offered, and a project must be chosen once the line has a
        // stock. The field is locked when the header has a project.
        [Persistent("ProjectId"), ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        [ValidationRules.RuleCompulsorySelectDetailProject(TargetCriteria ="Not IsNull(Stock)")]
        public Others.Project Project
        {
            get
            {
                return fProject;
            }
            set
            {
                SetPropertyValue<Others.Project>("Project", ref fProject, value);
            }
        }
        
        // Shown as "Location" and must be chosen once the line has a stock. It is locked when the
        // header has a location.
        [DisplayName("Location"), Persistent("StockLocationId"), ExcelTemplateMember]
        [ValidationRules.RuleCompulsorySelectDetailLocation(TargetCriteria = "Not IsNull(Stock)")]
        public StockLocations StockLocation
        {
            get
            {
                return fStockLocation;
            }
            set
            {
                SetPropertyValue<StockLocations>("StockLocation", ref fStockLocation, value);
            }
        }
        
        // Hidden, at most 20 characters.
        [Size(20), VisibleInListView(false), VisibleInDetailView(false)]
        public String ItemTypeCode
        {
            get
            {
                return fItemTypeCode;
            }
            set
            {
                SetPropertyValue<String>("ItemTypeCode", ref fItemTypeCode, value);
            }
        }
        
        // Hidden free-text references, each limited to 50 characters.
        [Size(50), VisibleInListView(false), VisibleInDetailView(false)]
        public String Ref1
        {
            get
            {
                return fRef1;
            }
            set
            {
                SetPropertyValue<String>("Ref1", ref fRef1, value);
            }
        }
        
        [Size(50), VisibleInListView(false), VisibleInDetailView(false)]
        public String Ref2
        {
            get
            {
                return fRef2;
            }
            set
            {
                SetPropertyValue<String>("Ref2", ref fRef2, value);
            }
        }
        
        [Size(50), VisibleInListView(false), VisibleInDetailView(false)]
        public String Ref3
        {
            get
            {
                return fRef3;
            }
            set
            {
                SetPropertyValue<String>("Ref3", ref fRef3, value);
            }
        }
        
        [Size(50), VisibleInListView(false), VisibleInDetailView(false)]
        public String Ref4
        {
            get
            {
                return fRef4;
            }
            set
            {
                SetPropertyValue<String>("Ref4", ref fRef4, value);
            }
        }
        
        [Size(50), VisibleInListView(false), VisibleInDetailView(false)]
        public String Ref5
        {
            get
            {
                return fRef5;
            }
            set
            {
                SetPropertyValue<String>("Ref5", ref fRef5, value);
            }
        }
    }
}
